/*
 * Applies a temporary buff or debuff to one tower and later takes it back. A caller binds the
 * effect with InitEffect, then calls ApplyModifiers, which pushes each nonzero stat modifier to
 * the tower under the cause name and sets tower flags; RemoveModifiers undoes the same steps with
 * the same keys. While the game is unpaused, FixedUpdate ends the effect when its timer runs out,
 * when a curse meets magic protection, or when the caster is gone or dead.
 */
using UnityEngine;

public class EffectOnTowers : MonoBehaviour{

	private TowerManager affectedTower;	
	
	public EnemyUnit caster;	
	
	/// <summary>
	/// The tower stores modifiers under this key, and it also selects the two named effects that
	/// block shooting, so removal only matches what was applied if the same string is used.
	/// </summary>
	private string causeName;
	
	public float rangeModifier;	
	public float fireRateModifier;
	public float damageModifier;
	public float armorModifier;	
	public float moralModifier;
	
	public float fireResistanceModifier;	
	public float magicResistanceModifier;
	public float penetrationModifier;
	
		
	public bool hasDuration;
	
	public float duration;
	public float durationTimer;
	
	
	public bool isCurse;
	
	
	public bool causingDamage;
	
	public int damage;
	public int damageType;
	public int damageRate;
	
	public bool isTempleAura;
	
	public bool moralProtection;
	public bool magicProtection;
	
	public float defenseBonus;
	
	public bool blockingShooting;
	
	public void InitEffect(string name, TowerManager tower){
		causeName = name;
		affectedTower = tower;
	}
	
	
	public void ApplyModifiers(){
		if(rangeModifier != 0){
			affectedTower.AddNewModifier("range",causeName,rangeModifier);
		}
		
		if(armorModifier != 0){
			affectedTower.AddNewModifier("armor",causeName,armorModifier);
		}
		
		if(moralModifier != 0){
			affectedTower.AddNewModifier("morale",causeName,moralModifier);
		}
		
		if(fireRateModifier != 0){
			affectedTower.AddNewModifier("fireRate",causeName,fireRateModifier);
		}
		
		if(damageModifier != 0){
			affectedTower.AddNewModifier("damage",causeName,damageModifier);
		}
		
		if(magicResistanceModifier != 0){
			affectedTower.AddNewModifier("magicResistance", causeName,magicResistanceModifier);
		}
		
		if(penetrationModifier != 0){
			affectedTower.AddNewModifier("penetration", causeName,penetrationModifier);
		}
		
		if(fireResistanceModifier != 0){
			affectedTower.AddNewModifier("fireResistance", causeName, fireResistanceModifier);
		}

		// Shooting blocks are counted per source, so one effect ending does not lift a block that
		// another effect still holds.
		if (causeName == "Curse of Ravens"){
			affectedTower.cursesOfRavens++;
			affectedTower.shootingBlocked = true;
		}

		if (causeName == "We, the folks!"){
			affectedTower.weTheFolks++;
			affectedTower.shootingBlocked = true;
		}


		
		// Applying again restarts the full countdown; for example, a duration of 5 gives five
		// seconds of FixedUpdate steps.
		if(hasDuration){
			durationTimer = duration;
		}
		
		if(defenseBonus != 0){
			affectedTower.SetArmorBonus(defenseBonus);
			affectedTower.SetMagicBonus(defenseBonus);
		}
		
					
		if(isTempleAura){
			affectedTower.hasTempleAura = true;
		}
		
		if(moralProtection){
			affectedTower.hasMoralProtection = true;
		}
		
		if(magicProtection){
			affectedTower.hasMagicProtection = true;
		}
		

	}
	
	public void RemoveModifiers(){
		// Unity's overloaded comparison treats a destroyed component as null, so this skips the
		// undo once the effect object is gone.
		if(this != null){
			if(rangeModifier != 0){
				affectedTower.RemoveModifier("range",causeName,rangeModifier);
			}
			
			if(armorModifier != 0){
				affectedTower.RemoveModifier("armor",causeName,armorModifier);
			}
			
			if(moralModifier != 0){
				affectedTower.RemoveModifier("morale",causeName,moralModifier);
			}
			
			if(fireRateModifier != 0){
				affectedTower.RemoveModifier("fireRate",causeName,fireRateModifier);
			}
			
			if(damageModifier != 0){
				affectedTower.RemoveModifier("damage",causeName,damageModifier);
			}
			
			if(magicResistanceModifier != 0){
				affectedTower.RemoveModifier("magicResistance", causeName,magicResistanceModifier);
			}
			
			if(penetrationModifier != 0){
				affectedTower.RemoveModifier("penetration", causeName,penetrationModifier);
			}
			
			if(fireResistanceModifier != 0){
				affectedTower.RemoveModifier("fireResistance", causeName, fireResistanceModifier);
			}

            if (causeName == "Curse of Ravens"){
				affectedTower.cursesOfRavens--;
				// Shooting is unblocked only when both counters reach zero; for example, with one
				// raven curse and one folks effect, ending the curse leaves weTheFolks at 1 and
				// the tower stays blocked.
				if (affectedTower.cursesOfRavens<= 0 && affectedTower.weTheFolks<=0){
					affectedTower.shootingBlocked = false;
				}
				
			}

			if (causeName == "We, the folks!"){
				affectedTower.weTheFolks--;
				if (affectedTower.cursesOfRavens<= 0 && affectedTower.weTheFolks<=0){
					affectedTower.shootingBlocked = false;
				}
			}

			
			
			if(defenseBonus != 0){
				affectedTower.SetArmorBonus(-defenseBonus);
				affectedTower.SetMagicBonus(-defenseBonus);
			}
			
			
						
			if(isTempleAura){
				affectedTower.hasTempleAura = false;
			}	
			
			if(moralProtection){
				affectedTower.hasMoralProtection = false;
			}
			
			if(magicProtection){
				affectedTower.hasMagicProtection = false;
			}
		}
		
	}

	public void AddBlockMagic (){
		if (!magicProtection){
			magicProtection = true;
			affectedTower.hasMagicProtection = true;
		}
	}

	public void AddBlockMoral (){
		if (!moralProtection){
			moralProtection = true;
			affectedTower.hasMoralProtection = true;
		}
	}
	
	/// <summary>
	/// This does not undo stat modifiers, so callers run RemoveModifiers first.
	/// </summary>
	public void RemoveEffect(){	
		if(isCurse){
			affectedTower.isCursed = false;
		}
		Destroy(gameObject);
	}
	
	void FixedUpdate(){
		if(!SpeedManager._sm.isPaused){

			if (isCurse && affectedTower.hasMagicProtection) {
				RemoveModifiers();
				RemoveEffect();
			}

			if(hasDuration){
				durationTimer-= Time.fixedDeltaTime;
				
				if(durationTimer <= 0){
					RemoveModifiers();
					RemoveEffect();
					return;
				}
				
			}else if(!isTempleAura){
				// An effect with no duration that is not a temple aura lasts only while its caster
				// lives; this method never ends a temple aura effect that has no duration.
				if(caster == null || caster.isDead){
					RemoveModifiers();
					RemoveEffect();
				}
			}
		}
		
		
	}
	
}
