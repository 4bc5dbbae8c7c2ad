using UnityEngine;
using System.Collections;

/*
 * This script contains all Skirmisher abilities
 * ------ Active: Infiltration -------
 * effect: effectivelly disappears the unit (turns it to asset but the collider stays)
 */
public class Skirmisher : MonoBehaviour
{
    public EnemyUnit unit;

    public SkirmisherState state;

    /// <summary>
    /// Counts down only while infiltrating and is reset to the full duration on entry and exit.
    /// </summary>
    public float timer = 35;

    /// <summary>
    /// 35 s of infiltration at the fixed step is 1750 updates at 0.02 s.
    /// </summary>
    float infiltrateDuration = 35;
    /// <summary>
    /// Applied as -0.4 on entry and +0.4 on exit, so the two calls must stay paired or the speed
    /// drifts.
    /// </summary>
    float speedModifier = 0.4f;

    public void InfiltrateTimer()
    {
        if (unit.infiltrating)
        {
            // Uses the fixed step, so FrameLoop must be driven from a fixed-rate loop.
            timer -= Time.fixedDeltaTime;
            if (timer <= 0)
            {
                EndInfiltration();
            }
        }
    }

    public void EnterInfiltration()
    {
        unit.infiltrating = true;
        // Clears the ability so it is not triggered again while running.
        unit.activeAbility = null;
        timer = infiltrateDuration;

        // A detected unit keeps its look and speed and stays targeted even though infiltrating is
        // set.
        if (!unit.unitDetected)
        {

            unit.unitAnimator.SetBool("infiltrating", true);
            // Grey at alpha 200 marks the infiltrating look; UnsuspendInfiltration reapplies the
            // same colour.
            unit.unitSpriteRenderer.color = new Color32(197, 197, 197, 200); ;
            unit.SetSpeedModifier(-speedModifier);

            // Forget this enemy
            foreach (TowerManager tower in unit.towersInAreaOf)
            {
                // Dropping the lock makes towers pick a new target instead of following this unit.
                if (tower.targetEnemy == unit)
                    tower.targetEnemy = null;
            }
        }
    }

    public void EndInfiltration()
    {
        unit.infiltrating = false;
        unit.activeAbility = null;      
        timer = infiltrateDuration;

        // Undoes only what EnterInfiltration applied, which also depended on not being detected.
        if (!unit.unitDetected)
        {
            unit.unitAnimator.SetBool("infiltrating", false);
            unit.unitSpriteRenderer.color = Color.white;
            unit.SetSpeedModifier(speedModifier);

            // Toggling the collider makes towers register the unit again.
            StartCoroutine(ColliderRevealed());
        }
    }

    // Behavior for when the unit has entered a tile with special effect on it
    public void SuspendInfiltration()
    {
        // change its animation to appear again
        unit.unitAnimator.SetBool("infiltrating", false);

        // Also change its color back to normal
        unit.unitSpriteRenderer.color = Color.white;

        // Change its speed back to normal as well
        unit.SetSpeedModifier(speedModifier);


        // Forget this enemy
        foreach (TowerManager tower in unit.towersInAreaOf)
        {
            // Towers drop their lock here too, then the collider refresh lets them pick the unit
            // up again.
            if (tower.targetEnemy == unit)
                tower.targetEnemy = null;
        }

        // Refresh the collider so the towers pick the unit up again
        StartCoroutine(ColliderRevealed());
    }

    // Behavior for when the unit is not on an effect anymore
    public void UnsuspendInfiltration()
    {
        // Change its animation to look like its infiltrating again
        unit.unitAnimator.SetBool("infiltrating", true);

        // Change its color back to "infiltrate color"
        unit.unitSpriteRenderer.color = new Color32(197, 197, 197, 200);

        // Change its speed back to "infiltrate speed"
        unit.SetSpeedModifier(-speedModifier);

        // Refresh the collider
        StartCoroutine(ColliderRevealed());
    }

    /// <summary>
    /// Disable, wait one physics step, re-enable: this makes trigger exit and enter events fire so
    /// towers re-evaluate the unit.
    /// </summary>
    public IEnumerator ColliderRevealed()
    {
        // first disable the collider
        unit.unitCollider.gameObject.SetActive(false);
        // wait one frame for towers to unlock him
        yield return new WaitForFixedUpdate();
        // reactivate it
        unit.unitCollider.gameObject.SetActive(true);
    }



    /// <summary>
    /// Per-step entry point; only the timer needs ticking.
    /// </summary>
    public void FrameLoop()
    {
        InfiltrateTimer();
    }
}
