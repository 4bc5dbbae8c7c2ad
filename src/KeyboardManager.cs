/*
 * Turns keyboard input into game actions for a battle scene, and sets up the unlocked technology
 * for play that is not driven by a campaign. Start caches the main camera and runs InitAllTechs
 * once. InitAllTechs picks a fixed set of towers, buildings and abilities by map id. Each frame,
 * Update runs the camera pan, speed, special-key and volume handlers only while SpeedManager
 * allows unpausing and the feedback form is closed. Escape is handled separately and closes one
 * open panel per press. All work goes through static singletons such as GameSettings.settings,
 * SpeedManager._sm, MapManager.mm and GUIManager.GUIMain, so each must be set by the time these
 * methods run.
 */
using UnityEngine;
using Vectrosity;

public class KeyboardManager : MonoBehaviour
{
    public bool musicMuted = true;
    public bool soundIsMuted = true;
    /// <summary>
    /// Set once in Start from Camera.main, which returns the first enabled camera tagged
    /// MainCamera, or null if there is none.
    /// </summary>
    Camera mainCamera;
    float bufferSpeed;
    const int orthographicSizeMin = 80;
    const int orthographicSizeMax = 410;
	
	// Use this for initialization
	void Start ()
    {
        mainCamera = Camera.main;
        // Start runs once for this component, before its first Update, so the unlock collections
        // are filled before any key handler here runs.
        InitAllTechs();
	}
    private void MoveCamera()
    {
        # region Camera movement

        // GetKey is true on every frame the key is held, so panning goes on for as long as the key
        // stays down. The four checks are independent. Holding up and right calls KeyboardPan(2)
        // and then KeyboardPan(0) in the same frame, and holding opposite keys sends both.
        if (Input.GetKey(GameSettings.settings.MapLeft()))
        {
            // Direction values passed per key: right 0, up 2, left 4, down 6.
            CameraEffects._cameraEffects.KeyboardPan(4);
        }

        if (Input.GetKey(GameSettings.settings.MapUp()))
        {
            CameraEffects._cameraEffects.KeyboardPan(2);
        }

        if (Input.GetKey(GameSettings.settings.MapDown()))
        {
            CameraEffects._cameraEffects.KeyboardPan(6);
        }

        if (Input.GetKey(GameSettings.settings.MapRight()))
        {
            CameraEffects._cameraEffects.KeyboardPan(0);
        }

        #endregion
    }
    private void ChangeSpeed()
    {
        // GetKeyDown is true only in the frame the key goes down, so holding a speed key changes
        // speed once. These checks are not exclusive. If several speed keys go down in one frame,
        // ChangeSpeed is called for each in the order 0, 1, 2, 3, and the pause toggle runs after
        // them.
        if (Input.GetKeyDown(GameSettings.settings.Speed0()))
        {
            SpeedManager._sm.ChangeSpeed(0);
        }
        if (Input.GetKeyDown(GameSettings.settings.Speed1()))
        {
            SpeedManager._sm.ChangeSpeed(1);
        }
        if (Input.GetKeyDown(GameSettings.settings.Speed2()))
        {
            SpeedManager._sm.ChangeSpeed(2);
        }
        // Speed 3 is bound to F4 directly instead of being read from GameSettings, so changing the
        // bindings in settings does not move it.
        if (Input.GetKeyDown(KeyCode.F4))
        {
            SpeedManager._sm.ChangeSpeed(3);
        }
        if (Input.GetKeyDown(GameSettings.settings.PauseGame()))
        {
            SpeedManager._sm.TogglePause();
        }
    }
    /// <summary>
    /// Fills TechnologyManager's unlock collections with a fixed set for each map id. Each case
    /// writes out its complete list, because C# cases do not fall through. Changing what a tier
    /// unlocks therefore means editing every case that should include it.
    /// </summary>
    void InitAllTechs()
    {
        // Runs only when ArcadeTechManager._atm is null and either the global game manager exists
        // in arcade mode or no campaign is loaded. The null test on GlobalGameManager._manager
        // short-circuits before isArcade is read, so a missing manager moves on to the campaign
        // test. With a campaign loaded and no arcade flag, nothing here changes.
        if (ArcadeTechManager._atm == null && (((GlobalGameManager._manager) != null && GlobalGameManager._manager.isArcade) || CampaignManager.campaign == null))
		{
			// Only the abilities collection is emptied, and each case then adds its named
			// abilities to it. The tower, building and castle-ability collections are not cleared
			// here, so they keep whatever they held before this call.
			TechnologyManager.techCtrl._res.unlockedAbilities.Clear();
			// In arcade play the map id comes from ArcadeManager's map info. Otherwise it is the
			// map the battle loads.
			switch (ArcadeManager._manager == null ? LevelManager._manager.mapToLoad : ArcadeManager._manager.mapInfo.mapID)
			{
			// Map 0 unlocks only the Catapult tower. buildersNumbersMod keeps its earlier value,
			// because cases 0 to 6 never set it.
			case 0:
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				break;
			// Map 0's list plus the Lumberjack building and the Composite Bow tower. Case 6 below
			// has this exact list.
			case 1:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				break;
			// Map 1's list plus the Ballista. Cases 3 and 4/27 repeat this same list.
			case 2:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				break;
			case 3:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				break;
			// Map 27 shares map 4's list through the stacked case labels.
			case 4:case 27:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				break;
			// Worked example: map id 7 lands here. It unlocks three buildings (Lumberjack, Iron
			// Mine, Quarry) and six towers (Catapult, Composite Bow, Ballista, Crossbow, Cannon,
			// Outpost). It also unlocks two abilities, each added with the value 1.
			case 5:case 7:case 9:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
				// unlockedAbilities.Add takes a name and a number. Every call in this method
				// passes either 1 or 3 as that number.
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				break;
			// Identical to case 1.
			case 6:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				break;
			// Extends the 5/7/9 list with the Shrine tower and the Barracks building. It is the
			// first case in the switch to set buildersNumbersMod, here to 1.
			case 16:case 17:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.buildersNumbersMod = 1;
				break;
			// Maps 10 to 12 take the 16/17 list and add the Builder's Tent, the Repeating Ballista
			// and four abilities. Two of those abilities, Boiling Oil and Aim High, get the value
			// 3.
			case 10:case 11:case 12:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
				TechnologyManager.techCtrl._res.buildersNumbersMod = 1;
				break;
			// Builds on maps 10 to 12 with the Repeating Crossbow, the Temple and a first entry in
			// unlockedCastleAbilities, whose Add takes a name only.
			case 13:case 14:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Crossbow");
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
                TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Spiked Moat");
                TechnologyManager.techCtrl._res.buildersNumbersMod = 1;
				break;
			// Adds Bombard and Rangers to the 13/14 list, plus a second castle ability,
			// Headquarters Arrow Towers. buildersNumbersMod stays at 1.
			case 8:case 15:case 22:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombard");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Rangers");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
				TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Spiked Moat");
				TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Arrow Towers");
				TechnologyManager.techCtrl._res.buildersNumbersMod = 1;
				break;
			// Extends the 8/15/22 list with Barrage Fire, Sniper, Critical Hit and Battle Temple,
			// and raises buildersNumbersMod to 3.
			case 18: case 19:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Barrage Fire", 1);
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombard");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Rangers");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Sniper");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Critical Hit", 1);
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Battle Temple");
                TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
				TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Spiked Moat");
				TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Arrow Towers");
				TechnologyManager.techCtrl._res.buildersNumbersMod = 3;
				break;
			// The 18/19 list plus the Bombardier tower and the Cloud of Smoke and Nets abilities,
			// with buildersNumbersMod still at 3.
			case 20:case 21:case 25:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Barrage Fire", 1);
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombard");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Rangers");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Sniper");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombardier");
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Critical Hit", 1);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Cloud of Smoke", 1);
                TechnologyManager.techCtrl._res.unlockedAbilities.Add("Nets", 1);
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Battle Temple");
                TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
				TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Spiked Moat");
				TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Arrow Towers");
				TechnologyManager.techCtrl._res.buildersNumbersMod = 3;
                break;
            // Maps 23 and 24 get the 8/15/22 list plus Sniper, without Barrage Fire, Critical Hit
            // or Battle Temple. They set buildersNumbersMod to 2.
            case 23:
			case 24:
					TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombard");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Crossbow");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Rangers");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Sniper");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
					TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
					TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
					TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
					TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
					TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
					TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
					TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
					TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
					TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
					TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
					TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
					TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Spiked Moat");
					TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Arrow Towers");
					TechnologyManager.techCtrl._res.buildersNumbersMod = 2;
				break;
			// Map 26 unlocks all fifteen towers named in this method, but only the Arrow Towers
			// castle ability and not the Spiked Moat. It is the only case that adds Harpoon. It
			// gives the value 3 to Cloud of Smoke, Barrage Fire, Nets and Critical Hit, where the
			// other cases give 1.
			case 26:
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Barracks");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Builder's Tent");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Iron Mine");
				TechnologyManager.techCtrl._res.unlockedBuildings.Add("Quarry");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Battle Temple");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Outpost");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Composite Bow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Sniper");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Rangers");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Crossbow");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Repeating Ballista");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Cannon");
				TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombard");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Bombardier");
                TechnologyManager.techCtrl._res.unlockedCastleAbilities.Add("Headquarters Arrow Towers");
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Flaming Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Poison Arrows", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Caltrops", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Cloud of Smoke", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Barrage Fire", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Iron Discipline", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Boiling Oil", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Nets", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Harpoon", 1);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Critical Hit", 3);
				TechnologyManager.techCtrl._res.unlockedAbilities.Add("Aim High", 3);
				TechnologyManager.techCtrl._res.buildersNumbersMod = 3;
				break;
			default:
				// Any other id, such as 28 or a negative value, returns with nothing added. The
				// abilities collection was already cleared above, so it stays empty.
				return;
			}
		}
    }
    /// <summary>
    /// Handles single-press shortcuts: the build-menu toggle, three Left Ctrl plus Left Shift
    /// combinations, and number keys 1 to 6 for cooldown abilities. Each trigger key is tested with
    /// GetKeyDown, so each action fires once per press.
    /// </summary>
    private void SpecialKeys()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            // B toggles on buildingMenuPanel_open. When it is false, the dynamic build menu opens
            // at the screen centre; otherwise the menu closes.
            if (GUIManager.GUIMain.buildingMenuPanel_open == false)
            {
                // Dividing by 2f keeps the fraction, so an odd width such as 1365 gives 682.5
                // instead of truncating to 682.
                GUIManager.GUIMain.dynBuildMenu.OpenMenu(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));

                // After opening, the lower-left building and tower menus and both tower panels are
                // closed if they are open, leaving the build menu as the open panel.
                if (LowerLeftUI._ui.buildingsMenuScript.isOpen)
                {
                    LowerLeftUI._ui.CloseBuildings();
                }
                if (LowerLeftUI._ui.towersMenuScript.isOpen)
                {
                    LowerLeftUI._ui.CloseTowers();
                }
                if (GUIManager.GUIMain.towerUIOpen)
                {
                    GUIManager.GUIMain.towerUI.ClosePanel();
                }
                if (GUIManager.GUIMain.towerStackSelectorOpen)
                {
                    GUIManager.GUIMain.towerStackSelector.ClosePanel();
                }
            }
            else
            {
                GUIManager.GUIMain.dynBuildMenu.CloseMenu();
            }
        }

        // The modifiers use GetKey (held) and Z uses GetKeyDown. Holding Left Shift and Left
        // Control and then pressing Z therefore runs this block once; the right-hand modifier keys
        // do not count.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
        {
            MapManager.mm.GameEnded();
            GUIManager.GUIMain.victoryPanel.Victory();
            // StartCoroutine runs the unload on this component over later frames. Unity stops the
            // coroutine if this GameObject is deactivated or destroyed first.
            StartCoroutine(AssetsBundleManager._abm.UnloadAllAssets());
        }

        // Passes 2000 to each of the four resource methods, refreshes the tower panel, then flips
        // ThorMode. Pressing the combination twice turns ThorMode back off, while the resource
        // calls run again on every press.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.T))
        {
            MapManager.mm.Gold(2000);
            MapManager.mm.Wood(2000);
            MapManager.mm.Stone(2000);
            MapManager.mm.Iron(2000);
            GUIManager.GUIMain.UpdateTowerPanel();
            MapManager.mm.ThorMode = !MapManager.mm.ThorMode;
        }
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Space))
        {
            // Debug.Log writes the object's ToString result to the Unity console.
            Debug.Log(BattleModifiersManager._bmm);
        }
        // The && short-circuits, so availableAbilities is only indexed in a frame where the key
        // went down. Key N reads slot N-1 and passes a fixed name; for example, Alpha3 checks slot
        // 2 and uses Pocket money. The array needs at least six entries for key 6 to be read
        // without an index error.
        if (Input.GetKeyDown(KeyCode.Alpha1) && CooldownAbilitiesManager._manager.availableAbilities[0])
        {
            GUIManager.GUIMain.cooldownAbilitiesUI.UseAbility("Double shifts");
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && CooldownAbilitiesManager._manager.availableAbilities[1])
        {
            GUIManager.GUIMain.cooldownAbilitiesUI.UseAbility("Shouting and bullying");
        }
        if (Input.GetKeyDown(KeyCode.Alpha3) && CooldownAbilitiesManager._manager.availableAbilities[2])
        {
            GUIManager.GUIMain.cooldownAbilitiesUI.UseAbility("Pocket money");
        }
        if (Input.GetKeyDown(KeyCode.Alpha4) && CooldownAbilitiesManager._manager.availableAbilities[3])
        {
            GUIManager.GUIMain.cooldownAbilitiesUI.UseAbility("Loot the corpses");
        }
        if (Input.GetKeyDown(KeyCode.Alpha5) && CooldownAbilitiesManager._manager.availableAbilities[4])
        {
            GUIManager.GUIMain.cooldownAbilitiesUI.UseAbility("Throw them everything you have!");
        }
        if (Input.GetKeyDown(KeyCode.Alpha6) && CooldownAbilitiesManager._manager.availableAbilities[5])
        {
            GUIManager.GUIMain.cooldownAbilitiesUI.UseAbility("Call the charge!");
        }
    }
    /// <summary>
    /// Keypad plus and minus each change master volume once per press through GameSettings; holding
    /// either key does not repeat the change.
    /// </summary>
    public void SoundControl()
    {
        if (Input.GetKeyDown(KeyCode.KeypadPlus)) GameSettings.settings.IncreaseMasterVolume();
        if (Input.GetKeyDown(KeyCode.KeypadMinus)) GameSettings.settings.DecreaseMasterVolume();
    }
    /// <summary>
    /// Runs the four input handlers in a fixed order, only while SpeedManager allows unpausing and
    /// no feedback form is open. Escape is checked outside that gate, so it still works whenever
    /// the feedback form is closed.
    /// </summary>
    void Update()
    {
        if (SpeedManager._sm.CanSystemUnpause() && !MapManager.mm.feedbackFormOpen)
        {
            MoveCamera();
            ChangeSpeed();
            SpecialKeys();
            SoundControl();
        }

        // Each Escape press first closes the settings panel, then closes at most one other panel,
        // chosen by the first true test in this chain. Example: with the tower settings panel and
        // the micro tutorial both open, the first press closes the settings panel and a second
        // press closes the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape) && !MapManager.mm.feedbackFormOpen)
        {
            GameSettingsPanelUI._UI.CloseSettings();
            // An active repair tool comes first in the chain, so Escape cancels it before any
            // panel is closed.
            if (MapManager.mm.hasRepairTool)
            {
                LowerLeftUI._ui.CancelRepairTool();
            }
            else if (SpeedManager._sm.towerSettingsPanelOpen)
            {
                TowerSettingsPanel._panel.CloseSettingsPanel();
            }
            else if (MicroTutorial.mt.isOpen)
            {
                MicroTutorial.mt.Close();
            }
            else if (GUIManager.GUIMain.towerEnGUI.open)
            {
                GUIManager.GUIMain.towerEnGUI.ClosePanel();
            }
            else if (GUIManager.GUIMain.buildingsEnGUI.enPanelOpen)
            {
                GUIManager.GUIMain.buildingsEnGUI.ClosePanel();
            }
			else if (SpeedManager._sm.scoutingPanelOpen)
			{
				// Whether this panel is open is read from SpeedManager, but the close goes through
				// ScoutingReportUI.
				ScoutingReportUI._srUI.ClosePanel();
			}
			else if (ScoutingReportUI._srUI.enemyStatsUIManager.open)
			{
				ScoutingReportUI._srUI.enemyStatsUIManager.ClosePanel();
			}
			else if (GUIManager.GUIMain.towerUIOpen)
            {
                // These five GUI flags all lead to CloseAllMenus, so any one of them being set
                // closes the GUIManager menus in a single press.
                GUIManager.GUIMain.CloseAllMenus();
            }
            else if (GUIManager.GUIMain.resourcesUIPanel_open)
            {
                GUIManager.GUIMain.CloseAllMenus();
            }
            else if (GUIManager.GUIMain.constructionSiteUIPanel_open)
            {
                GUIManager.GUIMain.CloseAllMenus();
            }
            else if (GUIManager.GUIMain.barracksUIOpen)
            {
                GUIManager.GUIMain.CloseAllMenus();
            }
            else if (GUIManager.GUIMain.buildingMenuPanel_open)
            {
                GUIManager.GUIMain.CloseAllMenus();
            }
            else if (SpeedManager._sm.exitPanelOpen == false)
            {
                // When no panel in the chain is open, Escape toggles the exit panel based on
                // SpeedManager's exitPanelOpen: closed opens it, open closes it.
                TempExitPanel._tep.OpenPanel();
            }
            else
            {
                TempExitPanel._tep.ClosePanel();
            }
        }
    }
}
