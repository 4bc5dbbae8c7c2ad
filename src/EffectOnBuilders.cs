/*
 * Holds one effect on a builder. ApplyModifiers pushes the stat modifiers and flags onto the
 * builder, and RemoveModifiers takes each back with the opposite sign, so InitEffect must set the
 * builder first. Each unpaused physics step ends the effect when an untimed, non-aura effect loses
 * its caster, when a curse meets a magic-protected builder, or when the duration runs out. Timed
 * effects also deal periodic damage.
 */
using System;
using UnityEngine;

public class EffectOnBuilders : MonoBehaviour
{
    public Builder affectedBuilder;

    public float healthModifier;
    public float speedModifier;
    public float armorModifier;
    public float moralModifier;

    public bool hasDuration;
    public float duration;
    public float durationTimer;

    public bool isCurse; //Means that is setted by enemy units abilities

    public bool causingDamage;
    public int damage; //In case of causing dots
    public int damageType;
    public float damageRate;
    public bool blockingMovement;

    public int healthBefore;
    public int healthDiff;

    public bool isTempleAura; //If it is temple aura it means its duration can decay if the caster dies. Building effects are all made as temple aura

    public bool moralProtection;
    public bool magicProtection;
    public float defenseBonus;

    //Runtime Vars
    public float damageTimer;
    public EnemyUnit caster;

    public void InitEffect(Builder builder)
    {
        affectedBuilder = builder;	
    }

    public void ApplyModifiers()
    {
        if(healthModifier != 0)
        {
            // The health change is measured: 100 before and 80 after gives healthDiff 20, which
            // RemoveModifiers adds back to currHealth and health.
            healthBefore = affectedBuilder.health;
            affectedBuilder.SetHealthModifier(healthModifier);
            affectedBuilder.UpdateHealth();
            healthDiff = healthBefore - affectedBuilder.health;
        }

        if(speedModifier != 0)
        {
            affectedBuilder.SetSpeedModifier(speedModifier);
        }

        if (armorModifier != 0)
        {
            affectedBuilder.SetArmorModifier(armorModifier);
        }

        if (moralModifier != 0)
        {
            affectedBuilder.SetMoralModifier(moralModifier);
        }

        if (defenseBonus != 0)
        {
            // A single defenseBonus raises both the armor and the magic bonus.
            affectedBuilder.SetArmorBonus(defenseBonus);
            affectedBuilder.SetMagicBonus(defenseBonus);
        }

        if (isTempleAura)
        {
            affectedBuilder.hasTempleAura = true;
        }

        if (moralProtection)
        {
            affectedBuilder.hasMoralProtection = true;
        }

        if (magicProtection)
        {
            affectedBuilder.hasMagicProtection = true;
        }
    }

    public void RemoveModifiers()
    {
        if (healthModifier != 0)
        {
            affectedBuilder.SetHealthModifier(-healthModifier);
            // Adding healthDiff back undoes the change measured in ApplyModifiers. A modifier that
            // raised health leaves a negative diff, which is therefore subtracted.
            affectedBuilder.currHealth += healthDiff;
            affectedBuilder.health += healthDiff;
            affectedBuilder.UpdateHealth();
        }

        if (speedModifier != 0)
        {
            affectedBuilder.SetSpeedModifier(-speedModifier);
        }

        
        if (armorModifier != 0)
        {
            affectedBuilder.SetArmorModifier(-armorModifier);
        }

        if (moralModifier != 0)
        {
            affectedBuilder.SetMoralModifier(-moralModifier);
        }

        if (defenseBonus != 0)
        {
            affectedBuilder.SetArmorBonus(-defenseBonus);
            affectedBuilder.SetMagicBonus(-defenseBonus);
        }
        

        if (isTempleAura)
        {
            affectedBuilder.hasTempleAura = false;
        }

        if (moralProtection)
        {
            affectedBuilder.hasMoralProtection = false;
        }

        if (magicProtection)
        {
            affectedBuilder.hasMagicProtection = false;
        }
    }

    /// <summary>
    /// Sets the protection once, on both this effect and the builder, so RemoveModifiers later
    /// clears the builder's flag.
    /// </summary>
    public void AddBlockMagic()
    {
        if (!magicProtection)
        {
            magicProtection = true;
            affectedBuilder.hasMagicProtection = true;
        }
    }

    public void AddBlockMoral()
    {
        if (!moralProtection)
        {
            moralProtection = true;
            affectedBuilder.hasMoralProtection = true;
        }
    }

    public void RemoveEffect()
    {
        // A curse clears the builder's cursed flag before the effect's GameObject is destroyed.
        // Any exception from the destroy call is ignored.
        if (isCurse)
        {
            affectedBuilder.cursed = false;
        }

        try
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }
        catch (Exception)
        {

        }
    }

    public void ContinuousDamage()
    {
        // damageTimer counts down in fixed steps and refills to damageRate after each hit, so
        // damageRate 2 deals damage every 2 seconds. If it starts at 0, the first hit lands on the
        // first step.
        damageTimer = damageTimer - Time.fixedDeltaTime;
        if (damageTimer <= 0)
        {
            affectedBuilder.DealDamage(damage, damageType);
            damageTimer = damageRate;
        }
    }

    private void FixedUpdate()
    {
        if (!SpeedManager._sm.isPaused)
        {
            if (!isTempleAura)
            {
                // Effects that are neither aura nor timed end as soon as the caster is missing or
                // dead.
                if (caster == null || caster.isDead)
                {
                    if (!hasDuration)
                    {
                        RemoveModifiers();
                        RemoveEffect();
                    }
                }
            }

            if (affectedBuilder == null || affectedBuilder.isDead)
            {
                // Destroy(this) removes only this component, not the GameObject.
                Destroy(this);
            }

            if(isCurse && affectedBuilder.hasMagicProtection)
            {
                RemoveModifiers();
                RemoveEffect();
            }

            if (hasDuration)
            {
                durationTimer = durationTimer - Time.fixedDeltaTime;
                if (durationTimer <= 0)
                {
                    RemoveModifiers();
                    RemoveEffect();
                }

                // Periodic damage only ticks for timed effects.
                if (causingDamage)
                {
                    ContinuousDamage();
                }
            }
        }
    }
}
