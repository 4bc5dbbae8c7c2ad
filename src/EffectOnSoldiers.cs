/*
 * Holds one effect on a soldier, in the same way as the builder version. ApplyModifiers pushes the
 * damage, speed, health, armor, morale and magic resistance modifiers, plus the protection and
 * martyrdom flags, onto the soldier. RemoveModifiers reverses each with the opposite sign, so
 * InitEffect must set the soldier first. While the game is not paused, FixedUpdate ends the effect
 * when an untimed, non-aura effect loses its caster, when a curse meets magic protection, or when
 * the duration elapses, and it ticks periodic damage for timed effects.
 */
using System;
using UnityEngine;

public class EffectOnSoldiers : MonoBehaviour
{
    public SoldierManager affectedSoldier;

    public float damageModifier;
    public float speedModifier;
    public float healthModifier;
    public float armorModifier;
    public float magicModifier;
    public float moralModifier;

    public float armorBonus;
    public float magicResistanceBonus;

    public bool hasDuration;
    public float duration;
    public float durationTimer;

    public bool causingDamage;
    public int damage; //In case of causing dots
    public int damageType;
    public float damageRate;
    public bool blockingMovement;

    public bool blockingAttacks;

    public int healthBefore;
    public int healthDiff;

    public bool isCurse; //Means that is set by enemy units abilities
    public bool isTempleAura; //If it is temple aura it means its duration can decay if the caster dies. Building effects are all made as temple aura

    public bool moralProtection;
    public bool magicProtection;
    public float defenseBonus;

    public bool hasMartyrdom;

    //Runtime Vars
    public float damageTimer;
    public EnemyUnit caster;

    public void InitEffect(SoldierManager targetUnit)
    {
        affectedSoldier = targetUnit;
    }

    public void ApplyModifiers()
    {
        if(healthModifier != 0)
        {
            // The health change is measured: health 50 before and 60 after gives healthDiff -10,
            // so removal adds -10 back to currentHealth and health.
            healthBefore = affectedSoldier.health;
            affectedSoldier.SetHealthModifier(healthModifier);
            affectedSoldier.UpdateHealth();
            healthDiff = healthBefore - affectedSoldier.health;
        }

        if(damageModifier != 0)
        {
            affectedSoldier.SetDamageModifier(damageModifier);
        }

        if(speedModifier != 0)
        {
            affectedSoldier.SetSpeedModifier(speedModifier);
        }

        if (armorModifier != 0)
        {
            affectedSoldier.SetArmorModifier(armorModifier);
        }

        if (moralModifier != 0)
        {
            affectedSoldier.SetMoralModifier(moralModifier);
        }

        // The magic modifier is applied here and taken back in RemoveModifiers.
        if (magicModifier != 0)
        {
            affectedSoldier.SetMagicResistanceModifier(magicModifier);
        }

        if(defenseBonus != 0)
        {
            // A single defenseBonus raises both the armor and the magic bonus.
            affectedSoldier.SetArmorBonus(defenseBonus);
            affectedSoldier.SetMagicBonus(defenseBonus);
        }

        if (isTempleAura)
        {
            affectedSoldier.hasTempleAura = true;
        }

        if (moralProtection)
        {
            affectedSoldier.hasMoralProtection = true;
        }

        if (magicProtection)
        {
            affectedSoldier.hasMagicProtection = true;
        }

        // Martyrdom is only a flag on the soldier; it is cleared when the effect is removed.
        if (hasMartyrdom)
        {
            affectedSoldier.hasMartyrdom = true;
        }
    }

    public void RemoveModifiers()
    {
        // The whole reversal sits in a try, so a failure is logged instead of thrown and every
        // step after the failing one is skipped.
        try
        {
            if (healthModifier != 0)
            {
                affectedSoldier.SetHealthModifier(-healthModifier);
                affectedSoldier.currentHealth += healthDiff;
                affectedSoldier.health += healthDiff;
                affectedSoldier.UpdateHealth();
            }

            if (damageModifier != 0)
            {
                affectedSoldier.SetDamageModifier(-damageModifier);
            }

            if (speedModifier != 0)
            {
                affectedSoldier.SetSpeedModifier(-speedModifier);
            }

            if (armorModifier != 0)
            {
                affectedSoldier.SetArmorModifier(-armorModifier);
            }

            if (moralModifier != 0)
            {
                affectedSoldier.SetMoralModifier(-moralModifier);
            }

            if (magicModifier != 0)
            {
                affectedSoldier.SetMagicResistanceModifier(-magicModifier);
            }

            if (defenseBonus != 0)
            {
                affectedSoldier.SetArmorBonus(-defenseBonus);
                affectedSoldier.SetMagicBonus(-defenseBonus);
            }

            if (isTempleAura)
            {
                affectedSoldier.hasTempleAura = false;
            }

            if (moralProtection)
            {
                affectedSoldier.hasMoralProtection = false;
            }

            if (magicProtection)
            {
                affectedSoldier.hasMagicProtection = false;
            }

            if (hasMartyrdom)
            {
                affectedSoldier.hasMartyrdom = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public void RemoveEffect()
    {
        // Curses clear the soldier's cursed flag, then the effect's whole GameObject is destroyed.
        if (isCurse)
        {
            affectedSoldier.cursed = false;
        }
        Destroy(gameObject);
    }

    public void AddBlockMagic()
    {
        // Sets the flag once, on both the effect and the soldier, so RemoveModifiers clears the
        // soldier's flag when the effect ends.
        if (!magicProtection)
        {
            magicProtection = true;
            affectedSoldier.hasMagicProtection = true;
        }
    }

    public void AddBlockMoral()
    {
        if (!moralProtection)
        {
            moralProtection = true;
            affectedSoldier.hasMoralProtection = true;
        }
    }

    public void AddMartyrDom()
    {
        // Same pattern as the protection flags: the first call marks both the effect and the
        // soldier, and later calls change nothing.
        if (!hasMartyrdom)
        {
            hasMartyrdom = true;
            affectedSoldier.hasMartyrdom = true;
        }
    }

    public void ContinuousDamage()
    {
        // damageTimer counts down in fixed steps and refills to damageRate after each hit:
        // damageRate 0.5 hits twice per second. If it starts at 0, the first hit lands on the
        // first step.
        damageTimer = damageTimer - Time.fixedDeltaTime;
        if (damageTimer <= 0)
        {
            affectedSoldier.TakeDamage(damage, damageType);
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

            if (affectedSoldier == null)
            {
                // Destroy(this) removes only this component, not the GameObject.
                Destroy(this);
            }

            if (isCurse && affectedSoldier.hasMagicProtection)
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
                    // Returning here means no damage tick happens on the step the effect expires.
                    return;
                }

                // Periodic damage only ticks for timed effects that are still running.
                if (causingDamage)
                {
                    ContinuousDamage();
                }
            }
        }
    }
}
