/*
 * Shows a flame, poison or oil visual on an enemy, parented to that enemy's sprite and scaled by
 * the ability that applied it. IsOiled and IsNotOiled resize it afterwards, and Deactivate hides
 * it and detaches it again.
 */
using UnityEngine;

public class FlamePoisonVisuals : MonoBehaviour, EffectOfAbility
{
    public TowerAbilityIDs ID;
    public EnemyUnit target;
    public bool isActive;

    public void Activate(EnemyUnit target, TowerAbilityIDs ID)
    {
        this.target = target;
        this.ID     = ID;
        transform.SetParent(target.unitSpriteTransform);
        // Offsets the visual by -1 on z in the sprite's local space, with no x or y offset.
        transform.localPosition = new Vector3(0f, 0f, -1f);
        switch (ID)
        {
            case TowerAbilityIDs.POISON_ARROW:
                transform.localScale = new Vector3(3f, 3f, 3f);
                break;
            case TowerAbilityIDs.FLAMING_ARROW:
                // A flaming-arrow visual is 4 units wide, or 10 if the target is already oiled.
                // IsOiled and IsNotOiled switch between these same two sizes later. An ID without
                // a case keeps whatever scale the object already had.
                if (!target.isOiled)
                {
                    transform.localScale = new Vector3(4f, 4f, 4f);
                }
                else
                {
                    transform.localScale = new Vector3(10f, 10f, 10f);
                }
                break;
            case TowerAbilityIDs.BOILING_OIL:
                transform.localScale = new Vector3(1f, 1f, 1f);
                break;
        }
        isActive = true;
        gameObject.SetActive(true);
    }
    public void Activate(EffectOnUnit target)
    {
        transform.SetParent(target.transform);
        transform.localPosition = new Vector3(0f, 0f, -1f);
        isActive = true;
        gameObject.SetActive(true);
    }

    public void IsOiled()
    {
        transform.localScale = new Vector3(10f, 10f, 10f);
    }
    public void IsNotOiled()
    {
        transform.localScale = new Vector3(4f, 4f, 4f);
    }

    public void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
        // Unparenting after hiding stops the object from following, or being removed with, the
        // enemy it was attached to.
        transform.SetParent(null);
    }
}
