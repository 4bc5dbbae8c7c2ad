/*
 * Runs the player's six timed abilities. Init asks the XML manager for their stats, then builds a
 * cooldown timer for each ability and an effect timer for each one with a duration, and tracks
 * each ability's state as 0 ready, 1 effect running or 2 used and cooling down. RegisterToManager
 * and Init only add listeners, so they must be called before the awaken and init events fire.
 * While the map runs, every physics step starts a CheckCooldownTimers pass that ticks both timer
 * sets, redraws the panel and calls an ability's off branch when its effect ends. ActivateAbility
 * sends a ready ability to its on branch, which applies global modifiers and calls StartAbility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CooldownAbilitiesManager : MonoBehaviour
{
    public AbilitiesIconsDict abilitiesIcons;

    //Abilities data
    public Dictionary<string, CooldownAbilityStats> cooldownAbilities;

    //Timers and states for the abilities
    public Dictionary<string, CooldownTimer> abilitiesCooldownTimers;
    public Dictionary<string, EffectTimer> abilitiesEffectTimers;
    /// <summary>
    /// Per-ability state: 0 means ready to use, 1 means the effect is running, and 2 means used and
    /// cooling down; 2 is also the starting state.
    /// </summary>
    public Dictionary<string, int> abilitiesStates;
    /// <summary>
    /// One flag per ability, matched by position to abilitiesCooldownTimers in the order
    /// CheckCooldownTimers enumerates it. A false flag keeps that timer from ticking, so the
    /// ability never becomes ready.
    /// </summary>
    public List<bool> availableAbilities;

    /// <summary>
    /// Singleton instance, claimed by the first manager that handles the awaken event.
    /// </summary>
    public static CooldownAbilitiesManager _manager;

    public CooldownAbilitiesPanelUI cdUI;

    /// <summary>
    /// Production added by the last Double shifts activation. It is stored so that expiry subtracts
    /// exactly what was added, even if building counts changed in between.
    /// </summary>
    int woodBonus;
    int stoneBonus;
    int ironBonus;

    /// <summary>
    /// Ambient loop started by Throw them everything; it is stopped when that effect ends.
    /// </summary>
    AudioObject throwSFX;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    void AwakeCall(AwakenCompletedEvent e)
    {
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            // A second manager that reaches this point destroys its own GameObject, leaving the
            // first as _manager.
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    void InitCall(InitCompletedEvent e)
    {
        cooldownAbilities = new Dictionary<string, CooldownAbilityStats>();
        abilitiesCooldownTimers = new Dictionary<string, CooldownTimer>();
        abilitiesEffectTimers = new Dictionary<string, EffectTimer>();
        abilitiesStates = new Dictionary<string, int>();
        availableAbilities = new List<bool>();
        // EGX builds, or holding O during init, unlock all six abilities. Otherwise the campaign
        // character decides first, then the arcade tech, and with neither manager present all six
        // are unlocked.
        if (Difficulty.diff.isEGXBuild || Input.GetKey(KeyCode.O))
        {
            availableAbilities.Add(true);
            availableAbilities.Add(true);
            availableAbilities.Add(true);
            availableAbilities.Add(true);
            availableAbilities.Add(true);
            availableAbilities.Add(true);
        }
        else
        {
            if (MainCharacterManager._mcm != null)
            {
                // The order of these Adds fixes which ability each position gates. The Shouting
                // flag also requires Heimer to be in command.
                availableAbilities.Add(MainCharacterManager._mcm.HasDoubleShifts());
                availableAbilities.Add(MainCharacterManager._mcm.HasShouting() && BattleModifiersManager._bmm.isHeimerInCommand);
                availableAbilities.Add(MainCharacterManager._mcm.HasPocketMoney());
                availableAbilities.Add(MainCharacterManager._mcm.HasLoot());
                availableAbilities.Add(MainCharacterManager._mcm.HasThrowThem());
                availableAbilities.Add(MainCharacterManager._mcm.HasCallTheCharge());
            }
            else if (ArcadeTechManager._atm != null)
            {
                availableAbilities.Add(ArcadeTechManager._atm.HasCooldownAbility("Double shifts"));
                availableAbilities.Add(ArcadeTechManager._atm.HasCooldownAbility("Shouting and bullying"));
                availableAbilities.Add(ArcadeTechManager._atm.HasCooldownAbility("Pocket money"));
                availableAbilities.Add(ArcadeTechManager._atm.HasCooldownAbility("Loot the corpses"));
                availableAbilities.Add(ArcadeTechManager._atm.HasCooldownAbility("Throw them everything you have!"));
                availableAbilities.Add(ArcadeTechManager._atm.HasCooldownAbility("Call the charge!"));
            }
            else
            {
                availableAbilities.Add(true);
                availableAbilities.Add(true);
                availableAbilities.Add(true);
                availableAbilities.Add(true);
                availableAbilities.Add(true);
                availableAbilities.Add(true);
            }
        }
       
        LoadAbilitiesData();
        int index = 0;
            // Timers are keyed by abilityName and start full with ready false, while every state
            // starts at 2. Each available ability must therefore cool down once before its first
            // use.
            foreach(CooldownAbilityStats c in cooldownAbilities.Values)
            {
                abilitiesCooldownTimers.Add(c.abilityName, new CooldownTimer(c.abilityName, c.coolDownTime));
                // Only abilities with hasDuration get an effect timer; StartAbility checks for it
                // to choose state 1 or 2.
                if (c.hasDuration)
                {
                abilitiesEffectTimers.Add(c.abilityName, new EffectTimer(c.abilityName, c.duration));
                }
                abilitiesStates.Add(c.abilityName, 2);
                index++;
            }
    }

    public void LoadAbilitiesData()
    {
        XMLsManager._manager.LoadXMLCooldownAbilities(false);
    }

    public IEnumerator CheckCooldownTimers()
    {
        // Runs as a coroutine, so it waits one frame before each running timer loses one
        // fixedDeltaTime.
        yield return null;

        int index = 0;
        foreach(CooldownTimer c in abilitiesCooldownTimers.Values)
        {
            // Unavailable abilities are skipped, so their timers never advance.
            if (availableAbilities[index])
            {
                if (!c.ready)
                {
                    // For example, with a 30 s cooldown the overlay fill is timer/30, which is 0.5
                    // after 15 s. When the timer runs out the fill is set to 0, the button is
                    // re-enabled and the state returns to 0.
                    if (c.UpdateTimer())
                    {
                        //Cooldown ready, update power state 
                        abilitiesStates[c.abilityName] = 0;
                        cdUI.overlays["" + c.abilityName + ""].fillAmount = 0;
                        cdUI.abilitiesButtons["" + c.abilityName + ""].enabled = true;
                        cdUI.abilitiesButtons["" + c.abilityName + ""].image.color = Color.white;
                    }
                    else
                    {
                        cdUI.overlays["" + c.abilityName + ""].fillAmount = (float)(c.timer / c.cooldownTime); //Update cooldown overlay
                    }
                }
            }
            index++;
        }

        // Only active effect timers tick. On expiry the timer has already cleared active and
        // refilled itself, and the switch calls the matching off branch, which ends in
        // StopAbility.
        foreach (EffectTimer e in abilitiesEffectTimers.Values)
        {
            if (e.active)
            {
                if (e.UpdateTimer())
                {
                    switch (e.abilityName)
                    {
                        case "Call the charge!":
                            break;
                        case "Double shifts":
                            DoubleShifts(false);
                            break;
                        case "Pocket money":
                            PocketMoney(false);
                            break;
                        case "Shouting and bullying":
                            ExpireShoutingAndBullying();
                            break;
                        case "Throw them everything you have!":
                            ThrowThemEverything(false);
                            break;
                        case "Loot the corpses":
                            LootTheCorpses(false);
                            break;
                    }
                }
                else
                {
                    // The highlight drains from 1 to 0 over the effect's duration.
                    cdUI.highlights["" + e.abilityName + ""].fillAmount = (float)(e.timer / e.durationTime);
                }
            }
        }
    }

    public void ActivateAbility(string abName)
    {
        GUIManager.GUIMain.attp.HideTooltip();
        // Only abilities in state 0 respond; unknown names and abilities in state 1 or 2 are
        // ignored.
        if (abilitiesStates.ContainsKey(abName))
        {
            if (abilitiesStates[abName] == 0)
            {

                switch (abName)
                {
                    case "Double shifts":
                        DoubleShifts(true);
                        break;
                    case "Pocket money":
                        PocketMoney(true);
                        break;
                    case "Shouting and bullying":
                        // Shouting only enters targeting here; its state stays 0 until Shout
                        // applies the effect.
                        StartShoutingAndBullyingPositioning();
                        break;
                    case "Throw them everything you have!":
                        ThrowThemEverything(true);
                        break;
                    case "Loot the corpses":
                        LootTheCorpses(true);
                        break;
                    case "Call the charge!":
                        // The state is set to 2 before the coroutine starts because CallTheCharge
                        // may wait through a pause before calling StartAbility, and further clicks
                        // are ignored in the meantime.
                        abilitiesStates[abName] = 2;
                        StartCoroutine(CallTheCharge());
                        break;
                }
            }
        }
    }

    public void CheckAvailableAbilities()
    {
    }

    #region Double Shifts
    public void DoubleShifts(bool active)
    {
        string abName = "Double shifts";
        if (active)
        {
            // Each bonus is building count times productionBonus; for example, 3 lumberjacks with
            // a bonus of 2 add 6 to woodMapBonus.
            woodBonus = (MainBuildingManager._mbm.lumberjacksInMap * (cooldownAbilities[abName].productionBonus));
            stoneBonus = (MainBuildingManager._mbm.quarriesInMap * (cooldownAbilities[abName].productionBonus));
            ironBonus = (MainBuildingManager._mbm.minesInMap * (cooldownAbilities[abName].productionBonus));
            MapManager.mm.woodMapBonus = MapManager.mm.woodMapBonus + woodBonus;
            MapManager.mm.stoneMapBonus = MapManager.mm.stoneMapBonus + stoneBonus;
            MapManager.mm.ironMapBonus = MapManager.mm.ironMapBonus + ironBonus;
            StartAbility(abName);
            DoubleShiftSpecialEffects(true);
        }
        else
        {
            MapManager.mm.woodMapBonus = MapManager.mm.woodMapBonus - woodBonus;
            MapManager.mm.stoneMapBonus = MapManager.mm.stoneMapBonus - stoneBonus;
            MapManager.mm.ironMapBonus = MapManager.mm.ironMapBonus - ironBonus;
            StopAbility(abName);
            DoubleShiftSpecialEffects(false);
        }
    }

    public void DoubleShiftSpecialEffects(bool active)
    {
        foreach (ResourceBuildingManager r in MainBuildingManager._mbm.resourceBuildings)
        {
            // Every resource building except Barracks and the Builder's Tent shows the buff
            // effect.
            if (r.buildingName != "Barracks" && r.buildingName != "Builder's Tent")
            {
                r.ToggleBuffFX(active);
            }
        }
    }
    #endregion

    #region PocketMoney
    public void PocketMoney(bool active)
    {
        string abName = "Pocket money";
        // Both modifiers add the battle modifier as a percentage: speedModifier 0.2 with
        // pocketMoneyMod 10 gives 0.3. The off branch recomputes the sum from the values at that
        // moment and subtracts it.
        float speedModifier = cooldownAbilities[abName].speedModifier + BattleModifiersManager._bmm.pocketMoneyMod/100f;
        float buildingModifier = cooldownAbilities[abName].buildingTimeModifier + BattleModifiersManager._bmm.pocketMoneyMod/100f;
        if (active)
        {
            // Without enough gold nothing is charged or applied and the state stays 0, so the
            // player can try again.
            if (MapManager.mm.gold >= cooldownAbilities[abName].goldCost)
            {
                MapManager.mm.Gold(-cooldownAbilities[abName].goldCost);
                MapManager.mm.buildersWorkingModifier = MapManager.mm.buildersWorkingModifier + buildingModifier;
                MapManager.mm.speedModifierBuilders = MapManager.mm.speedModifierBuilders + speedModifier;
                StartAbility(abName);
            }
        }
        else
        {
            MapManager.mm.buildersWorkingModifier = MapManager.mm.buildersWorkingModifier - buildingModifier;
            MapManager.mm.speedModifierBuilders = MapManager.mm.speedModifierBuilders - speedModifier;
            StopAbility(abName);
        }
    }
    #endregion

    #region ThrowThemEverything
    public void ThrowThemEverything(bool active)
    {
        string abName = "Throw them everything you have!";
        // Same percentage pattern: fireRateModifier 0.5 with throwEverythingMod 20 adds 0.7 to the
        // global fire rate.
        float fireRate = cooldownAbilities[abName].fireRateModifier + (BattleModifiersManager._bmm.throwEverythingMod/100f);
        if (active)
        {
            throwSFX = AudioController.Play("RiotAmbient");
            MapManager.mm.globalFireRateModifier = MapManager.mm.globalFireRateModifier + fireRate;
            // An open tower stats panel is refreshed so it shows the changed global fire rate.
            if (GUIManager.GUIMain.towerStatsPanelOpen)
                GUIManager.GUIMain.towerStatsGUI.UpdateFireRate(MapManager.mm.selectedTower);
            StartAbility(abName);
        }
        else
        {
            if(throwSFX!=null)
                throwSFX.Stop();
            MapManager.mm.globalFireRateModifier = MapManager.mm.globalFireRateModifier - fireRate;
            if (GUIManager.GUIMain.towerStatsPanelOpen)
                GUIManager.GUIMain.towerStatsGUI.UpdateFireRate(MapManager.mm.selectedTower);
            StopAbility(abName);
        }
    }
    #endregion

    #region CallTheCharge
    public List<Knight> knightsOnPath;

    public GameObject knightPrefab;

    public int killedByCharge;

    /// <summary>
    /// Counts kills since the last charge began. Every kill from the tenth on calls TheBrave when
    /// an achievements manager exists.
    /// </summary>
    public void AddChargeKill()
    {
        killedByCharge++;
        if (killedByCharge >= 10)
        {
            if (AchievementsManager._manager != null)
            {
                AchievementsManager._manager.TheBrave();
            }
        }
    }

    public IEnumerator CallTheCharge()
    {
        // Waits out any pause, then one more frame, before choosing paths.
        while (SpeedManager._sm.isPaused)
        {
            yield return null;
        }

        yield return null;

        killedByCharge = 0;
        string abName = "Call the charge!";
        List<int> keysWithEnemies = new List<int>();
        List<int> totalKeys = new List<int>();
        List<int> targetPaths = new List<int>();

        // Only standard paths that currently hold enemies are candidates.
        foreach (KeyValuePair<int, int> p in EnemiesManager._enemiesManager.enemiesTotalOnStandardPaths)
        {
            if (p.Value > 0)
            {
                keysWithEnemies.Add(p.Key);
            }
        }

        totalKeys = new List<int>(keysWithEnemies);

        if (ArcadeManager._manager == null)
        {
            // Outside arcade mode the knight count is numberOfKnights, plus LdKnightsNumber when
            // Heimer is in command. Paths are drawn without repeats until each has a knight, then
            // the pool refills: with paths 1 and 2 and three knights, both get one and a random
            // one gets a second.
            for (int i = 0; i < (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.LdKnightsNumber() + (cooldownAbilities[abName].numberOfKnights) : cooldownAbilities[abName].numberOfKnights); i++)
            {
                if (totalKeys.Count <= 0)
                {
                    totalKeys = new List<int>(keysWithEnemies);
                }
                int targetIndex = UnityEngine.Random.Range(0, totalKeys.Count);
                // With no enemy paths the pool is empty, Random.Range(0, 0) returns 0 and this
                // check fails, so no knight spawns. StartAbility still runs and the cooldown
                // begins.
                if (totalKeys.Count > targetIndex)
                {
                    int targetPath = totalKeys[targetIndex];
                    targetPaths.Add(targetPath);
                    totalKeys.Remove(targetPath);
                }
            }
        }
        else
        {
            // Arcade mode uses numberOfKnights alone, with the same path draw.
            for (int i = 0; i < cooldownAbilities[abName].numberOfKnights; i++)
            {
                if (totalKeys.Count <= 0)
                {
                    totalKeys = new List<int>(keysWithEnemies);
                }
                int targetIndex = UnityEngine.Random.Range(0, totalKeys.Count);
                if (totalKeys.Count > targetIndex)
                {
                    int targetPath = totalKeys[targetIndex];
                    targetPaths.Add(targetPath);
                    totalKeys.Remove(targetPath);
                }
            }
        }

        foreach(int path in targetPaths)
        {
            // Each knight spawns in its own coroutine.
            StartCoroutine(SpawnKnight(path));
        }
        StartAbility(abName);
    }

    public IEnumerator SpawnKnight(int path)
    {
        while (SpeedManager._sm.isPaused)
        {
            yield return null;
        }

        // After any pause, each spawn is delayed by a random 0.5 to 0.9 seconds, which staggers
        // the knights.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 0.9f));
        GameObject newKnightObj = Instantiate(knightPrefab);
        Knight knight = newKnightObj.GetComponent<Knight>();
        knight.InitKnight(path);
    }

    #endregion

    #region LootTheCorpses
    public void LootTheCorpses(bool active)
    {
        string abName = "Loot the corpses";
        float lootModifier = cooldownAbilities[abName].bonusLoot;
        if (active)
        {
            MapManager.mm.goldLootModifier = MapManager.mm.goldLootModifier + lootModifier;
            StartAbility(abName);
        }
        else
        {
            MapManager.mm.goldLootModifier = MapManager.mm.goldLootModifier - lootModifier;
            StopAbility(abName);
        }
    }
    #endregion

    #region ShoutingAndBullying
    public BullyingAndShoutingManager bullyMarker;

    /// <summary>
    /// Starts placement only: it shows the marker and sets isShouting, and the effect begins when
    /// Shout is called with targets.
    /// </summary>
    public void StartShoutingAndBullyingPositioning()
    {
            bullyMarker.Activate();
            MapManager.mm.isShouting = true;
            GUIManager.GUIMain.screamingHeimer.ActivateMarker();
    }

    /// <summary>
    /// Cancelling resets the overlay and button colour but leaves abilitiesStates untouched, so the
    /// ability stays ready.
    /// </summary>
    public void CancelShoutingAndBullyingPositioning()
    {
        bullyMarker.Deactivate();
        MapManager.mm.isShouting = false;
        cdUI.overlays["" + "Shouting and bullying" + ""].fillAmount = 0;
        cdUI.abilitiesButtons["" + "Shouting and bullying" + ""].image.color = Color.white;
        GUIManager.GUIMain.screamingHeimer.DeactivateMarker();
    }

    /// <summary>
    /// Targets of the last shout, kept so that ExpireShoutingAndBullying removes the modifiers from
    /// the same units.
    /// </summary>
    List<TowerManager> towerTargets;
    List<SoldierManager> soldierTargets;

    public void Shout(List<TowerManager> towerTargets, List<SoldierManager> soldierTargets)
    {
        this.towerTargets = towerTargets;
        this.soldierTargets = soldierTargets;
        foreach (TowerManager t in towerTargets)
        {
            // Tower modifiers are keyed by stat type and the source name; expiry calls
            // RemoveModifier with the same key and value.
            t.AddNewModifier("morale", "Shouting and bullying", cooldownAbilities["Shouting and bullying"].moralModifier);
            t.AddNewModifier("fireRate", "Shouting and bullying", cooldownAbilities["Shouting and bullying"].fireRateModifier);
            t.AddNewModifier("damage", "Shouting and bullying", cooldownAbilities["Shouting and bullying"].damageModifier);
        }
        foreach(SoldierManager s in soldierTargets)
        {
            // Soldiers get the modifiers directly, and expiry passes the negated values.
            s.SetMoralModifier(cooldownAbilities["Shouting and bullying"].moralModifier);
            s.SetDamageModifier(cooldownAbilities["Shouting and bullying"].damageModifier);
        }
        StartAbility("Shouting and bullying");
        MapManager.mm.isShouting = false;
        AudioController.Play("Curses");
        GUIManager.GUIMain.screamingHeimer.DeactivateMarker();
    }

    public void ExpireShoutingAndBullying()
    {
        // Units destroyed since the shout compare equal to null and are skipped.
        foreach (TowerManager t in towerTargets)
        {
            if (t != null)
            {
                t.RemoveModifier("morale", "Shouting and bullying", cooldownAbilities["Shouting and bullying"].moralModifier);
                t.RemoveModifier("fireRate", "Shouting and bullying", cooldownAbilities["Shouting and bullying"].fireRateModifier);
                t.RemoveModifier("damage", "Shouting and bullying", cooldownAbilities["Shouting and bullying"].damageModifier);
            }
        }

        foreach(SoldierManager s in soldierTargets)
        {
            if (s != null)
            {
                s.SetMoralModifier(-cooldownAbilities["Shouting and bullying"].moralModifier);
                s.SetDamageModifier(-cooldownAbilities["Shouting and bullying"].damageModifier);
            }
        }
        StopAbility("Shouting and bullying");
    }
    #endregion

    public void StartAbility(string abilityName)
    {
        // Arms the cooldown on every activation, so it runs alongside the effect: with a 30 s
        // cooldown and a 10 s effect, the ability is ready again 30 s after activation. Abilities
        // with an effect timer enter state 1 with a full highlight; others go straight to state 2.
        abilitiesCooldownTimers[abilityName].StartTimer();
        if (abilitiesEffectTimers.ContainsKey(abilityName))
        {
            abilitiesEffectTimers[abilityName].StartTimer();
            cdUI.highlights["" + abilityName + ""].gameObject.SetActive(true);
            cdUI.highlights["" + abilityName + ""].fillAmount = 1;
            abilitiesStates[abilityName] = 1; //Change ability state to countdown
        }
        else
        {
            abilitiesStates[abilityName] = 2; //Change ability state to used
        }
    }

    public void StopAbility(string abilityName)
    {
        // Hides the highlight and sets state 2. The cooldown timer keeps running and returns the
        // state to 0 when it elapses.
        cdUI.highlights["" + abilityName + ""].gameObject.SetActive(false);
        abilitiesStates[abilityName] = 2; //Change ability state to used
    }

    private void FixedUpdate()
    {
        if (MapManager.mm.mapStarted)
        {
            // Each physics step while the map runs starts a new CheckCooldownTimers coroutine.
            StartCoroutine(CheckCooldownTimers());
        }
    }
}

#region Cooldown timer
/// <summary>
/// Counts down from cooldownTime in fixed steps. ready starts false, so a new timer is already
/// counting.
/// </summary>
public class CooldownTimer
{
    public string abilityName;
    public bool ready;

    public float cooldownTime;
    public float timer;

    //Number of second to cooldown
    public CooldownTimer(string abilityName, float cooldownTime)
    {
        this.abilityName = abilityName;
        this.cooldownTime = cooldownTime;
        timer = cooldownTime;
    }

    public void StartTimer()
    {
        // Only clears ready, because the timer is already full from construction or from
        // ResetTimer.
        ready = false;
    }

    public void ResetTimer()
    {
        timer = cooldownTime;
        ready = true;
    }

    //Fixed update timer
    public bool UpdateTimer()
    {
        // Returns true on the call that takes the timer to zero or below, after about 50 calls for
        // 1 s at 0.02 s per step. The timer is then left full and ready.
        timer -= Time.fixedDeltaTime;
        if (timer <= 0)
        {
            ready = true;
            ResetTimer();
            return true;
        }
        else
        {
            return false;
        }
    }
}
#endregion

#region Effect timer
/// <summary>
/// Same countdown as CooldownTimer, but it tracks whether the effect is active. Expiry clears
/// active and refills the timer for the next activation.
/// </summary>
public class EffectTimer
{
    public string abilityName;
    public bool active;

    public float durationTime;
    public float timer;

    public EffectTimer(string abilityName, float durationTime)
    {
        this.abilityName = abilityName;
        this.durationTime = durationTime;
        timer = durationTime;
    }

    public void StartTimer()
    {
        active = true;
    }

    public void ResetTimer()
    {
        timer = durationTime;
    }

    //Fixed update timer for effect workout
    public bool UpdateTimer()
    {
        timer -= Time.fixedDeltaTime;
        if (timer <= 0)
        {
            active = false;
            ResetTimer();
            return true;
        }
        else
        {
            return false;
        }
    }
}
#endregion
