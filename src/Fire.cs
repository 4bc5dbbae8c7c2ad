/*
 * Damage-over-time effect bound to one enemy: InitializeFlame must run first to set the target,
 * its sprite and the source tower, after which each FixedUpdate counts down the lifetime, tints
 * the sprite and deals damage at a fixed interval. The target's isBurning flag makes a second
 * flame on a burning enemy destroy itself, and OnDestroy restores the sprite to white.
 */
using UnityEngine;

public class Fire : MonoBehaviour
{
    private float duration;
    private float damageRate;
    private float damage;
    private float diminshing;
    private float timerDuration;
    private float timerDamageRate;
    private float timerColor;
    private bool upColor; 
    private EnemyUnit targetScript;
    private TowerManager sourceTower;
    public SpriteRenderer targetSprite;
    private MapManager mainMapController;

    public void InitializeFlame(float damage, float duration, float damageRate, EnemyUnit targetScript, SpriteRenderer sprite, TowerManager sourceTower, float dim)
    {
        mainMapController = GameObject.Find("MapManager").GetComponent<MapManager>();
        this.duration = duration;
        // The bonus is applied once at creation: 10 damage with bonusFireDamage 0.25 becomes 12.5
        // per tick.
        this.damage = damage * (1f + BattleModifiersManager._bmm.bonusFireDamage);
        this.damageRate = damageRate;
        diminshing = dim;
        timerDuration = duration;
        timerDamageRate = damageRate;
        this.targetScript = targetScript;
        this.sourceTower = sourceTower;
        targetSprite = sprite.GetComponent<SpriteRenderer>();
        timerColor = 0;
        upColor = true;

        // If the target already burns, this new flame removes itself and the existing one keeps
        // its own timers.
        if (targetScript.isBurning)
        {
            Destroy(gameObject);
        }
        else
        {
            targetScript.isBurning = true;
        }
    }

    /// <summary>
    /// Updates the duration of the flame and destroys it when ended
    /// </summary>
    public void FireDurationUpdate()
    {
        timerDuration -= Time.fixedDeltaTime;
        if (timerDuration <= 0)
        {
            targetSprite.color = new Color(1, 1, 1, 1);
            targetScript.isBurning = false;
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Deal the damage every x seconds
    /// </summary>
    public void FireDamage()
    {
        timerDamageRate -= Time.fixedDeltaTime;
        if (timerDamageRate <= 0)
        {
            // A false result from DealDamage is treated as a kill, crediting the source tower with
            // the kill and the target's experience value.
            if (!targetScript.DealDamage(this.damage, 1, 0))
            {
                sourceTower.AddKill();
                sourceTower.GetExperience(targetScript.unitExpValue);
            }
            timerDamageRate = damageRate;
        }
    }

    /// <summary>
    /// Makes the color of the object flichering with the flames
    /// </summary>
    public void FlickeringColor()
    {
        float flS;
        float flM;

        if (upColor)
        {
            // The timer moves 2 × fixedDeltaTime per step; at 0.02 that is 0.04, so each half of
            // the pulse lasts 25 steps, half a second.
            timerColor += Time.fixedDeltaTime * 2;
            if (timerColor >= 1)
            {
                upColor = false;
            }
            flS = Mathf.Lerp(0, 1, timerColor);
            flM = Mathf.Lerp(0, 1, timerColor);
            // Mathf.Lerp(0, 1, t) equals t clamped to 0..1, so red stays full while green and blue
            // follow the timer, fading the sprite between white and red.
            targetSprite.color = new Color(1, flS, flM, 1);

        }
        else
        {
            timerColor -= Time.fixedDeltaTime * 2;
            if (timerColor <= 0)
            {
                upColor = true;
            }

            // Lerp(1, 0, 1 - t) also equals t, so both branches give the same colour for the same
            // timer value.
            flS = Mathf.Lerp(1, 0, 1 - timerColor);
            flM = Mathf.Lerp(1, 0, 1 - timerColor);
            targetSprite.color = new Color(1, flS, flM, 1);
        }
    }

    /// <summary>
    /// Follows the movement of the target object
    /// </summary>
    public void FollowTarget()
    {
    }

    void FixedUpdate()
    {
        if (targetScript != null)
        {
            if (targetScript.isDead == false)
            {
                // Destroy is deferred to the end of the frame, so after the lifetime runs out the
                // remaining steps still run once; OnDestroy then resets the colour.
                FireDurationUpdate();
                FlickeringColor();
                FireDamage();
                FollowTarget();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (targetSprite != null)
        {
            targetSprite.color = new Color(1, 1, 1, 1);
        }
    }
}
