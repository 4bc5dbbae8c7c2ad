/*
 * Attaches one status effect to an enemy unit, covering stat modifiers, flags, damage over time
 * and visuals. InitEffect binds the unit and, for tower abilities, marks the unit's state flag,
 * stores this effect on the unit and takes a visual from the source ability's pool; UpdateEffect
 * refreshes it when the ability hits again. ApplyModifiers and RemoveModifiers are paired, so each
 * nonzero modifier added by one is subtracted by the other. While unpaused, FixedUpdate checks the
 * source, runs the countdown and periodic damage, and removes the effect when needed.
 */
using UnityEngine;
using System;

public class EffectOnUnit : MonoBehaviour {
	
	private EnemyUnit affectedUnit;
	
	public TowerManager castingTower;
	public EnemyUnit castingUnit;

	public TowerAbilityIDs abilityID;
	
	public EffectOfAbility vfx;
	
	public bool unitSource;
	public bool noSource;
	
	public float damageModifier;
	public float speedModifier;
	
	public float rangeModifier;
	public float healthModifier;
	public float armorModifier;
	public float magicModifier;
	
	public float sizeModifier;
	
	/// <summary>
	/// These record how far unitHealth fell when the health modifier was applied, so
	/// RemoveModifiers can give the same amount back.
	/// </summary>
	public int healthBefore;
	public int healthDiff;
	
	
	public bool hasDuration;
	
	public float duration;

	public bool continuousDamage;
	public float damageTimer;
	
	public int damage;
	public int damageType;
	public float damageRate = 1;
	
	public bool removesHiding;
	public bool increasedKillGold;
	
	public int sourceAbilityID;
	
	public bool isTempleCurse;
	
	public bool hasRevealHiddenEnemy;
	public bool hasEnhancedGoldOnDeath;
	public bool hasBlockMagic;
	
	public bool isHandler;

	public bool cantUseMagicSkills;
	public bool immuneToFriendlyMagic;


	/// <summary>
	/// Extra fraction of fire damage while the burning unit is also oiled: 0 normally and 1 when
	/// oiled, which doubles each burn tick in Damage.
	/// </summary>
	public float fireDamageModifier = 0;
	bool enemyWasOiled = false;
	
	
	public TowerNet attachedNet;

	public void InitEffect(EnemyUnit unit){
		affectedUnit = unit;
	}
	
	/// <summary>
	/// Registers this effect on the unit under the ability's flag and field; poison, fire and oil
	/// pull a visual from the source tower's ability pool, while nets and smoke get none here. Oil
	/// on a unit that is already burning raises that burn's fire modifier at once.
	/// </summary>
	public void InitEffect(EnemyUnit unit, TowerManager sourceTower, TowerAbilityIDs ability){
		affectedUnit = unit;
		abilityID = ability;
		switch (abilityID){
		case TowerAbilityIDs.POISON_ARROW:
			unit.isPoisoned = true;
			unit.poisonedEffect = this;
			vfx = sourceTower.abilities[TowerAbilityIDs.POISON_ARROW].GetPoisonFromPool();
			break;
		case TowerAbilityIDs.FLAMING_ARROW:
			unit.isBurning = true;
			unit.burningEffect = this;
			vfx = sourceTower.abilities[TowerAbilityIDs.FLAMING_ARROW].GetFlameFromPool();
			break;
		case TowerAbilityIDs.NETS:
			unit.isEntangled = true;
			unit.netEffect = this;
			break;
		case TowerAbilityIDs.CLOUD_OF_SMOKE:
			unit.isInSmoke = true;
			unit.smokeEffect = this;
			break;
		case TowerAbilityIDs.BOILING_OIL:
			unit.isOiled = true;
			unit.oiledEffect = this;
			vfx = sourceTower.abilities[TowerAbilityIDs.BOILING_OIL].GetOilFromPool();
            if (affectedUnit.isBurning && affectedUnit.burningEffect != null) {
                affectedUnit.burningEffect.fireDamageModifier = 1;
               ((FlamePoisonVisuals)affectedUnit.burningEffect.vfx).IsOiled();
            }
            break;
			
		}
		if (vfx != null){
			vfx.Activate(unit,ability);
		}
		
	}
	
	
	/// <summary>
	/// The duration is reset to the ability's current value rather than added to. For fire, the oil
	/// bonus is chosen again from the unit's oiled flag, and the achievement manager is told of
	/// each oiled burn.
	/// </summary>
	public void UpdateEffect(TowerManager sourceTower, TowerAbilityIDs ability){
		switch (abilityID){
		case TowerAbilityIDs.POISON_ARROW:
			 duration = sourceTower.abilities [TowerAbilityIDs.POISON_ARROW].Duration ();
			break;
		case TowerAbilityIDs.FLAMING_ARROW:
			 duration = sourceTower.abilities [TowerAbilityIDs.FLAMING_ARROW].Duration ();
                if (affectedUnit.isOiled){
                    fireDamageModifier = 1;
                    ((FlamePoisonVisuals)vfx).IsOiled();
                    if (AchievementsManager._manager != null) {
                        AchievementsManager._manager.Burn();
                    }
                }
                else{
                    fireDamageModifier = 0;
                    ((FlamePoisonVisuals)vfx).IsNotOiled();
                }
			break;
		case TowerAbilityIDs.NETS:
			 duration = sourceTower.abilities [TowerAbilityIDs.NETS].Duration ();
			break;
		case TowerAbilityIDs.BOILING_OIL:
			 duration = sourceTower.abilities [TowerAbilityIDs.BOILING_OIL].Duration ();
			if (affectedUnit.isBurning && affectedUnit.burningEffect != null) {
				affectedUnit.burningEffect.fireDamageModifier = 1;
					((FlamePoisonVisuals)affectedUnit.burningEffect.vfx).IsOiled();
			}
			break;
            
		}
	}
	
	
	public void ApplyModifiers(){
		if(healthModifier != 0){
			// For example, health 100 falling to 80 after UpdateHealth gives healthDiff 20.
			healthBefore = affectedUnit.unitHealth;
			
			affectedUnit.SetHealthModifier(healthModifier);
			affectedUnit.UpdateHealth();
			
			healthDiff = healthBefore - affectedUnit.unitHealth;
			
			
		}
		
		// Handler effects skip this path; their damage modifier is set further down, only once
		// however many handlers overlap.
		if(!isHandler && damageModifier != 0){
			affectedUnit.SetDamageModifier(damageModifier);
		}
		
		if(speedModifier != 0){
			affectedUnit.SetSpeedModifier(speedModifier);
			affectedUnit.UpdateSpeeds();
			affectedUnit.ModifyAnimationSpeed();
		}
		
		if(rangeModifier != 0){
			affectedUnit.SetRangeModifier(rangeModifier);
			affectedUnit.UpdateRangeCollider();
		}
		
		if(armorModifier != 0){
			affectedUnit.SetArmorModifier(armorModifier);
		}
		
		if(magicModifier != 0){
			affectedUnit.SetMagicResistanceModifier(magicModifier);
		}
		
		if(sizeModifier != 0){
			affectedUnit.SetSizeModifier(sizeModifier);
			affectedUnit.UpdateSpriteSize();
		}
		
		if(isTempleCurse){
			affectedUnit.hasTempleCurse = true;
		}
		
		if(hasEnhancedGoldOnDeath){
			affectedUnit.hasEnhancedGoldOnDeath = true;
		}
		
		if(hasRevealHiddenEnemy){
			affectedUnit.hasRevealHidden = true;
		}
		
		if(hasBlockMagic){
			affectedUnit.hasBlockMagic = true;
		}
		
		// Handlers are reference counted: only the first one in the area sets the damage modifier,
		// and each one increments handlers. With two handlers the modifier is set once and taken
		// back only when the count falls to zero in RemoveModifiers.
		if(isHandler){
			if(!affectedUnit.hasHandlerInArea){
				affectedUnit.SetDamageModifier(damageModifier);
			}
			affectedUnit.handlers++;
			affectedUnit.hasHandlerInArea = true;
		}
		
		affectedUnit.CheckMalusAndBonus();
		
	}
	
	public void RemoveModifiers(){
		
		if(healthModifier != 0){
			
			affectedUnit.SetHealthModifier(-healthModifier);
			// The health taken on apply is added back to both current and total health before
			// recalculating; healthDiff 20 restores 20 points to each.
			affectedUnit.currentHealth += healthDiff;
			affectedUnit.unitHealth += healthDiff;
            affectedUnit.UpdateHealth();
		}

        if (speedModifier != 0) {
            affectedUnit.SetSpeedModifier(-speedModifier);
            affectedUnit.UpdateSpeeds();
            affectedUnit.ModifyAnimationSpeed();
        }

        // Reverses the range modifier added in ApplyModifiers.
        if (rangeModifier != 0) {

            affectedUnit.SetRangeModifier(-rangeModifier);
            affectedUnit.UpdateRangeCollider();

        }
		

		
		if(armorModifier != 0){
			affectedUnit.SetArmorModifier(-armorModifier);
		}
		
		if(magicModifier != 0){
			affectedUnit.SetMagicResistanceModifier(-magicModifier);
		}
		
		if(damageModifier != 0 && !isHandler){
			affectedUnit.SetDamageModifier(-damageModifier);
		}
		
		if(sizeModifier != 0){
			affectedUnit.SetSizeModifier(-sizeModifier);
			affectedUnit.UpdateSpriteSize();
		}
		
		if(isTempleCurse){
			affectedUnit.hasTempleCurse = false;
		}
		
		if(hasEnhancedGoldOnDeath){
			affectedUnit.hasEnhancedGoldOnDeath = false;
		}
		
		if(hasRevealHiddenEnemy){
			affectedUnit.hasRevealHidden = false;
		}
		
		if(hasBlockMagic){
			affectedUnit.hasBlockMagic = false;
		}
		
		if(isHandler){
			affectedUnit.handlers--;
			if(affectedUnit.handlers <= 0){
				affectedUnit.hasHandlerInArea = false;
				if(damageModifier != 0){
					affectedUnit.SetDamageModifier(-damageModifier);
				}
			}
			
		}
		
		
		affectedUnit.CheckMalusAndBonus();
		
	}
	
	public void RemoveEffect(){
        // Any exception during unit cleanup is logged, and the game object is still destroyed
        // below.
        try {
			
		if(isTempleCurse){
			affectedUnit.hasTempleCurse = false;
		}


			if (vfx != null) {
				vfx.Deactivate ();
			}



            switch (abilityID)
            {
                case TowerAbilityIDs.POISON_ARROW:

					affectedUnit.isPoisoned = false;
                    break;

                case TowerAbilityIDs.FLAMING_ARROW:

					affectedUnit.isBurning = false;
                    break;

                case TowerAbilityIDs.NETS:

					affectedUnit.isEntangled = false;
					attachedNet.Deactivate();
                    break;

                case TowerAbilityIDs.CLOUD_OF_SMOKE:
					affectedUnit.isInSmoke = false;
                    break;

                // When oil ends, a running burn drops back to normal damage and its visual
                // switches back.
                case TowerAbilityIDs.BOILING_OIL:
					affectedUnit.isOiled = false;
					if (affectedUnit.isBurning && affectedUnit.burningEffect != null) {
						affectedUnit.burningEffect.fireDamageModifier = 0;
						((FlamePoisonVisuals)affectedUnit.burningEffect.vfx).IsNotOiled();
					}
                    break;

            }

        } catch(Exception e) {
            Debug.Log("Exception in removing effect");
            Debug.Log(e);
        }
		if(gameObject != null){
			Destroy(gameObject);
		}
		
	}
	
	public void Timer(){
		
		
		// duration is counted down in place, so it holds the remaining time, and UpdateEffect
		// resets it.
		duration-= Time.fixedDeltaTime;
		if(duration <= 0){
			RemoveModifiers();
			RemoveEffect();
			Destroy(this);
		}
	}
	
	
	public void Damage(){
		if (continuousDamage){
			damageTimer+= Time.fixedDeltaTime;
			// damageTimer collects physics step time and deals one hit per damageRate seconds,
			// then restarts at zero; with the default rate of 1 the unit is hit once a second.
			// Fire hits are rounded up, so damage 5 with modifier 1 deals CeilToInt(10) = 10.
			if(damageTimer >= damageRate){
				damageTimer = 0;
				if(abilityID != TowerAbilityIDs.FLAMING_ARROW){
					affectedUnit.DealDamage(damage, damageType,0);
				} else {
					affectedUnit.DealDamage(Mathf.CeilToInt(damage*(1+fireDamageModifier)), damageType,0);
				}
			}
		}
	}
	
	void FixedUpdate(){
		if(!SpeedManager._sm.isPaused){
			// The source kind decides what ends the effect early: a unit source must stay alive, a
			// tower source must exist and not be inactive, and an effect with no source ends only
			// by duration or by the unit dying.
			if (unitSource){
				if(castingUnit == null || castingUnit.isDead){
					RemoveModifiers();
					RemoveEffect();
					return;
				}
				
				if(!affectedUnit.isDead){
					if(hasDuration){
						Timer();
					}
					
					Damage();
					
					
				}else{
					RemoveModifiers();
					RemoveEffect();
				}
			
			}else if(noSource){
				if(!affectedUnit.isDead){
					if(hasDuration){
						Timer();
					}
					
					Damage();
					
					
				}else{
					RemoveModifiers();
					RemoveEffect();
				}
			
			
			}else{
				
				if(castingTower == null || castingTower.towerState == TowerStates.TOWERSTATE_INACTIVE|| affectedUnit.isDead){
					RemoveModifiers();
					RemoveEffect();
					return;
				}	
				
				if(!affectedUnit.isDead){
					if(hasDuration){
						Timer();
					}
					
					Damage();
					
					
				}else{
					RemoveModifiers();
					RemoveEffect();
				}
				
			}
		}
		
		
	}
}
