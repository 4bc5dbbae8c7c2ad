/*
 * Forwards unit action events to the EnemyUnit and to its type-specific scripts: the hussar, tank
 * and zeppelin scripts and the active ability. The unit type is told apart by comparing unitName
 * with "Hussar" or "Musketeer". Shot effects move the smokePuff animator to an offset for the
 * current direction, then set its direction integer and its shoot trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnitActions : MonoBehaviour
{
    public EnemyUnit unit;
    public Animator smokePuff;

    public void Death()
    {
        unit.UnitDeath();
    }

    public void EndAttack()
    {
        // A hussar ends an attack by restoring its speed and gallop instead of returning to idle.
        if (unit.unitName == "Hussar")
        {
            unit.hussarScript.RestoreSpeed();
            unit.hussarScript.RestoreGallop();
        }
        else
            unit.AttackToIdle();
    }

    public void CauseDamage()
    {
        if (unit.unitName == "Hussar")
        {
            unit.hussarScript.DealDamage();
        }
        else
        {
            unit.CauseDamage();
        }
    }

    /// <summary>
    /// The order is sound, puff moved for unitDirection, puff animation, then damage through
    /// unit.CauseDamage; a direction with no case keeps the previous puff position.
    /// </summary>
    public void SkirmisherShot()
    {
        AudioController.Play("MusketShot", unit.unitTransform);

        switch (unit.unitDirection)
        {
            case (0):
                smokePuff.transform.localPosition = new Vector3(2.1f, 1.65f, -0.1f);
                break;
            case (2):
                smokePuff.transform.localPosition = new Vector3(0.1f, 3.16f, -0.1f);
                break;
            case (4):
                smokePuff.transform.localPosition = new Vector3(-2.2f, 1.73f, -0.1f);
                break;
            case (6):
                smokePuff.transform.localPosition = new Vector3(0, 0.22f, -0.1f);
                break;
        }

        smokePuff.SetInteger("direction", unit.unitDirection);
        smokePuff.SetTrigger("shoot");

        unit.CauseDamage();
    }

    public void Shoot()
    {
        // Every unit type runs unit.Shoot first; the name checks below only add effects.
        unit.Shoot();

        if (unit.unitName == "Musketeer")
        {
            switch (unit.unitDirection)
            {
                case (0):
                    smokePuff.transform.localPosition = new Vector3(1.5f, 0.8f, 0.1f);
                    break;
                case (2):
                    smokePuff.transform.localPosition = new Vector3(0.25f, 2.3f, 0.1f);
                    break;
                case (4):
                    smokePuff.transform.localPosition = new Vector3(-1.5f, 1, 0.1f);
                    break;
                case (6):
                    smokePuff.transform.localPosition = new Vector3(-0.22f, -0.35f, 0.1f);
                    break;
            }

            smokePuff.SetInteger("direction", unit.unitDirection);
            smokePuff.SetTrigger("shoot");
        }

        // A hussar also plays the shot sound here, and calls ShootTower after the puff.
        if (unit.unitName == "Hussar")
        {

            switch (unit.unitDirection)
            {
                case (0):
                    smokePuff.transform.localPosition = new Vector3(16, 19, -0.1f);
                    break;
                case (2):
                    smokePuff.transform.localPosition = new Vector3(5, 36, -0.1f);
                    break;
                case (4):
                    smokePuff.transform.localPosition = new Vector3(-14.5f, 28, -0.1f);
                    break;
                case (6):
                    smokePuff.transform.localPosition = new Vector3(-4.8f, 10.5f, 0.1f);
                    break;
            }

            AudioController.Play("MusketShot", unit.unitTransform);
            smokePuff.SetInteger("direction", unit.unitDirection);
            smokePuff.SetTrigger("shoot");

            unit.hussarScript.ShootTower();
        }
    }

    public void SpecialAbility()
    {
        // Needs activeAbility to be set; the ability's delegate decides the effect.
        unit.activeAbility.delegateEffect.Invoke();
    }

    public void SpecialAbilityEnd()
    {
        unit.activeAbility.EndSpecialAction();
    }

    public void EndOfRotation()
    {
        // Ends a tank's TURNING phase.
        unit.tankScript.RotationOver();
    }

    public void ZeppelinExplosion()
    {
        unit.zeppelinScript.Explode();
    }

    public void ZeppelinDeath()
    {
        unit.zeppelinScript.ExplosiveDeath();
    }
}
