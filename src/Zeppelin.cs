/*
 * Runs a zeppelin enemy's bombing and crash on top of its EnemyUnit. InitZeppelin has to run
 * first: it builds two reusable bombs, fills the bomb timer and records the reload bar's full
 * width. Each FrameLoop call then either counts down to the next drop or, once Die has set
 * crashing, lowers the sprite and pulls in the shadow. ExplosiveDeath and Explode make the final
 * blast, and ExplosiveDeath also destroys the zeppelin's GameObject.
 */
using UnityEngine;

public class Zeppelin : MonoBehaviour
{
    public Animator shadowAnimator;
    public Animator spriteAnimator;

    public Transform shadowTransform;
    public Transform spriteTransform;

    public int zppelingState;

    public EnemyUnit baseEnemy;

    public Transform reloadBar;
    float reloadBarFullSize;
    /// <summary>
    /// Seconds between drops; bombTimer counts down from this value.
    /// </summary>
    public float bombingRate = 4;
    public float bombTimer;

    public bool bombingReady = false;
    public bool attacking = false;
    public bool hasThrown = false;
    public bool crashing = false;

    public GameObject bombPrefab;
    /// <summary>
    /// Reusable bombs: at most two can be active at once, and a drop while both are busy is
    /// skipped.
    /// </summary>
    public ZeppelinBomb bomb0;
    public ZeppelinBomb bomb1;

    public void InitZeppelin()
    {
        GameObject bmb = Instantiate(bombPrefab);
        bomb0 = bmb.GetComponent<ZeppelinBomb>();
        bomb0.Init(this);
        bomb0.Deactivate();
        bmb = Instantiate(bombPrefab);
        bomb1 = bmb.GetComponent<ZeppelinBomb>();
        bomb1.Init(this);
        bomb1.Deactivate();
        bombTimer = bombingRate;
        reloadBarFullSize = reloadBar.localScale.x;
    }

    /// <summary>
    /// Sets the bar width to full × (1 − bombTimer / bombingRate) before the decrement; for
    /// example, a rate of 4 and a timer of 1 give 75% width. When the timer reaches zero it is
    /// refilled and a bomb drops, so drops repeat every bombingRate seconds if this runs once per
    /// physics step.
    /// </summary>
    public void BombReloadTimer()
    {

        reloadBar.localScale = new Vector3(reloadBarFullSize - (reloadBarFullSize * (bombTimer / bombingRate)), reloadBar.localScale.y, reloadBar.localScale.z);
        bombTimer -= Time.fixedDeltaTime;
        if (bombTimer <= 0)
        {
            bombTimer = bombingRate;
            DropBomb();
        }
    }

    public void DropBomb()
    {
        // The sound plays even when both bombs are busy and nothing drops.
        AudioController.Play("BalloonShot", baseEnemy.unitTransform.position, null);
        // bomb0 is used first; the bomb starts 2 units further along z than the sprite and also
        // receives the unit's own position.
        if (!bomb0.isActive)
            bomb0.DropBomb(new Vector3(spriteTransform.position.x, spriteTransform.position.y, spriteTransform.position.z + 2), baseEnemy.transform.position);
        else if (!bomb1.isActive)
            bomb1.DropBomb(new Vector3(spriteTransform.position.x, spriteTransform.position.y, spriteTransform.position.z + 2), baseEnemy.transform.position);
    }

    public void FrameLoop()
    {
        // During a crash the bomb timer stops and only the falling motion runs.
        if (crashing)
        {
            SpriteDepthPosition();
            Crashing();
        }
        else
        {
            BombReloadTimer();
        }
    }


    /// <summary>
    /// Sets the sprite's local z to the negated grid cell of the unit's y position, minus 154.
    /// </summary>
    public void SpriteDepthPosition()
    {
        spriteTransform.localPosition = new Vector3(spriteTransform.localPosition.x, spriteTransform.localPosition.y,
             -GridManager.gm.GetCellByY(baseEnemy.unitTransform.position.y) - 154);
    }

    public void ChangeSpriteDirection(int direction)
    {
        spriteAnimator.SetInteger("Direction", direction);
    }

    /// <summary>
    /// Marks the unit dead and switches FrameLoop into crash mode; the death triggers start the
    /// sprite and shadow animations.
    /// </summary>
    public void Die()
    {
        baseEnemy.isDead = true;
        crashing = true;
        spriteAnimator.SetTrigger("death");
        shadowAnimator.SetTrigger("death");
    }

    public void Crashing()
    {
        // The sprite drops 2 local units per call, while the shadow moves toward its local origin
        // at 150 units per second of fixed time.
        spriteTransform.localPosition = new Vector3(spriteTransform.localPosition.x, spriteTransform.localPosition.y - 2, spriteTransform.localPosition.z);
        shadowTransform.localPosition = Vector3.MoveTowards(shadowTransform.localPosition, Vector3.zero, Time.fixedDeltaTime * 150);
    }

    /// <summary>
    /// Puts baseEnemy.targetItem at a local offset chosen by direction; any other direction leaves
    /// it where it was.
    /// </summary>
    public void PositionTargetItem()
    {
        switch (baseEnemy.unitDirection)
        {
            case 0:
                baseEnemy.targetItem.localPosition = new Vector3(55, 140, 0);
                break;
            case 2:
                baseEnemy.targetItem.localPosition = new Vector3(0, 160, 0);
                break;
            case 4:
                baseEnemy.targetItem.localPosition = new Vector3(-80, 140, 0);
                break;
            case 6:
                baseEnemy.targetItem.localPosition = new Vector3(0, 55, 0);
                break;
        }
    }

    /// <summary>
    /// Spawns a new bomb at the unit, explodes it at once and marks it exploded, then destroys this
    /// GameObject; the two reusable bombs are not used here.
    /// </summary>
    public void ExplosiveDeath()
    {
        AudioController.Play("WoodTowerCollapse", transform);
        GameObject expl = Instantiate(bombPrefab, baseEnemy.unitTransform.position, Quaternion.identity);
        expl.GetComponent<ZeppelinBomb>().Init(this);
        expl.GetComponent<ZeppelinBomb>().Explode();
        expl.GetComponent<ZeppelinBomb>().exploded = true;
        Destroy(gameObject);
    }

    public void Explode()
    {
        // Takes a large explosion effect from VFXManager, places it at the sprite and plays the
        // sound at the effect's position.
        VFX vfx = VFXManager._manager.GetELargeExplosion();
        vfx.SetVFX(spriteTransform.position);
        vfx.Activate();
        AudioController.Play("BigExplosion", vfx.transform);
    }
}
