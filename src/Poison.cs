/*
 * Applies a poison effect to one enemy. It deals scaled damage at fixed intervals, credits kills
 * and experience to the source tower, fades the target's sprite between green and white, and
 * removes itself when its time runs out. The duration, damage, colour and follow methods are
 * public and step their timers by Time.deltaTime. FixedUpdate only destroys the effect when the
 * target is gone and play is not paused.
 */
using UnityEngine;

public class Poison : MonoBehaviour
{
    private bool active;
    private float duration, damageRate, damage;
    private float timerDuration, timerDamageRate, timerColor;
    private bool upColor;
    private EnemyUnit targetScript;
    private TowerManager sourceTower;
    public SpriteRenderer targetSprite;
    private MapManager mainMapController;
    private GameObject poisonSplash;
    private GameObject poisonSplashInstance;

    public void InitializePoison(float damage, float duration, float damageRate, EnemyUnit targetScript, SpriteRenderer sprite, TowerManager sourceTower)
    {
        poisonSplash = (GameObject)Resources.Load("Buildings/SpecialAbilities/PoisonSplash");
        mainMapController = GameObject.Find("MapManager").GetComponent<MapManager>();

        this.duration = duration;
        // Damage is raised by the battle bonus, so 10 with a bonus of 0.5 gives 15 per tick.
        this.damage = damage * (1f + BattleModifiersManager._bmm.bonusPoisonDamage);
        // The stored rate is the reciprocal of the argument, and the first countdown below uses
        // it as well.
        this.damageRate = 1f / damageRate;

        // A rate of 2 gives a tick every 0.5 seconds, with the first tick 0.5 seconds after
        // initialisation.
        timerDuration = duration;
        timerDamageRate = this.damageRate;

        this.targetScript = targetScript;
        this.sourceTower = sourceTower;

        targetSprite = targetScript.unitSpriteRenderer;

        active = true;

        timerColor = 0f;
        upColor = true;

        targetScript.isPoisoned = true;
    }

    public void PoisonDurationUpdate()
    {
        timerDuration -= Time.deltaTime;

        if (timerDuration <= 0f)
        {
            active = false;
            targetSprite.color = new Color(1f, 1f, 1f, 1f);
            targetScript.isPoisoned = false;
            Destroy(gameObject, 0.1f);
        }
    }
    public void PoisonDamage()
    {
        timerDamageRate -= Time.deltaTime;

        if (timerDamageRate <= 0f)
        {
            poisonSplashInstance = Instantiate(poisonSplash, targetSprite.transform.position, Quaternion.identity);
            Destroy(poisonSplashInstance, 1.5f);

            // A false result from DealDamage is counted as a kill and credited to the source tower
            // together with the unit's experience value.
            if (!targetScript.isDead)
            {
                var result = targetScript.DealDamage(damage, 3, 0.0f);
                if (!result)
                {
                    sourceTower.AddKill();
                    sourceTower.GetExperience(targetScript.unitExpValue);
                }
            }

            // The timer restarts at the full interval, so any overshoot past zero is dropped.
            timerDamageRate = damageRate;
        }
    }

    public void FlickeringColor()
    {
        if (active)
        {
            float r, b;

            if (upColor)
            {
                timerColor += Time.deltaTime;
                if (timerColor >= 1f)
                {
                    upColor = false;
                }

                // timerColor ramps from 0 to 1 and back, about one second each way. Both branches
                // give r = b = timerColor, so the sprite fades between green and white.
                r = Mathf.Lerp(0f, 1f, timerColor);
                b = Mathf.Lerp(0f, 1f, timerColor);
                targetSprite.color = new Color(r, 1f, b, 1f);
            }
            else
            {
                timerColor -= Time.deltaTime;
                if (timerColor <= 0f)
                {
                    upColor = true;
                }

                r = Mathf.Lerp(1f, 0f, 1f - timerColor);
                b = Mathf.Lerp(1f, 0f, 1f - timerColor);
                targetSprite.color = new Color(r, 1f, b, 1f);
            }
        }
    }

    public void FollowTarget()
    {
        transform.position = targetSprite.transform.position;
    }


    private void FixedUpdate()
    {
        if (!SpeedManager._sm.isPaused)
        {
            if (targetScript == null)
            {
                if (targetSprite != null) targetSprite.color = new Color(1f, 1f, 1f, 1f);
                // Unity's == reports a destroyed target as null. The cast to object checks the
                // actual reference, so the flag is still cleared on a target that was destroyed
                // but is still referenced.
                if ((object)targetScript != null) targetScript.isPoisoned = false;
                Destroy(gameObject);
            }
        }
    }
} // class
