using UnityEngine;

/*
 * This script contains the Sapper's animation event actions
 */
public class SapperActions : MonoBehaviour
{
    /// <summary>
    /// Bomb prefab spawned on the unit when its death explosion plays.
    /// </summary>
    public GameObject bomb;
    public Sprite deadSprite;
    public EnemyUnit unit;

    /// <summary>
    /// Animation event: the bomb is built at the unit's own position and the sapper is then
    /// removed.
    /// </summary>
    public void Explosion()
    {
        // Instantiate the bomb
        UnitBomb thrownBomb = Instantiate(bomb, unit.unitTransform.position, Quaternion.identity).GetComponent<UnitBomb>();

        // and initiate it
        thrownBomb.Init(unit, Vector3.zero, unit.unitDamage, unit.unitDamageType, unit.unitDirection, false, true);

        GameObject newEnemyCorpse = Instantiate(unit.corpsePrefab, unit.unitSpriteTransform.position, Quaternion.identity);
        // Corpse is spawned before DeathDetails destroys the sapper's object.
        newEnemyCorpse.GetComponent<CorpseManager>().InitCorpse(deadSprite, unit.spriteSizes, true);

        // change its behavior to let him know he's willing to go to the next sequence
        unit.sapperScript.DeathDetails();
    }

    /// <summary>
    /// Animation event fired when the planting clip ends, so the bomb throw follows the animation.
    /// </summary>
    public void PlantingCompleted()
    {
        unit.sapperScript.BombPlanted();
    }
}
