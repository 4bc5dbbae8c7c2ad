/*
 * Runs the strategic map. This singleton MonoBehaviour registers three EventManager callbacks
 * (awake, init, dependencies) that build id-keyed lookups of settlement, event and scroll objects,
 * create or reload settlement sprites with their smoke and lights, place the headquarters, and
 * seed events and officers. NewTurn then runs a fixed sequence over officers, event prevention,
 * research and every province. Inside each player province, food, stability, rebellion rolls,
 * detection, production and construction run in an order where later steps read values the earlier
 * ones just wrote. Settlement type changes read settlementsStats and swap the previous type's
 * modifiers for the new one's, while HQ moves add or remove one shared set of nine modifiers.
 * Messages are queued as localized news through the AddNews overloads, and Update finishes
 * post-battle work once per return from a battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Xml;
using Random = UnityEngine.Random;
using System.Linq;
using I2.Loc;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

public class TacticalMapManager : MonoBehaviour
{

    /// <summary>
    /// Shared singleton reference, set by AwakeCall to the first instance that handles the awake
    /// event. Later instances destroy their own GameObject, so other code always reaches the first
    /// manager through this field.
    /// </summary>
    static public TacticalMapManager tmm;

    //Managers
    public OfficersManager officerManager;
    public ActionConsequencesManager cM;
    public AssetsManager am;
    public AttackScoutingManager asm;
    public RandomEventsManager rem;

    public AudioManager audioManager;

    //Local Search
    public Province selectedProvince;

    //Feedback
    public bool feedbackFormOpen = false;
    public EasyFeedback.FeedbackForm feedbackForm;

    private XmlDocument eventsDiagram;
    private XmlReader diagramReader;

    //XMLs
    private XmlDocument provincesDiagram;
    private XmlReader provincesReader;
    //Statistics Descriptions
    public Dictionary<int, string> statsDescriptions;

    //Map3DObject
    public GameObject map3DObject;

    //Provinces UI Object
    public ProvincesLabelsUI provincesLabels;

    //Provinces Sprites
    public Dictionary<int, GameObject> provincesSprites;

    //Settlements Sprites
    public Dictionary<int, GameObject> provincesSettlements;

    //ProvinceSettlement Scroll Sprites
    public Dictionary<string,GameObject> provinceScrollSettlementsSprites;
    /// <summary>
    /// Animators of the scroll settlements' upgrade arrows, keyed by the arrow's parent object name
    /// rather than its own name. When an arrow is a direct child of a scroll settlement sprite, its
    /// key matches that sprite's key in provinceScrollSettlementsSprites.
    /// </summary>
    public Dictionary<string, Animator> provinceScrollSettlementsUpgradeArrows;
    /// <summary>
    /// Root of the scroll settlement sprites and arrows. InitCall walks it and all its descendants
    /// and sorts them by tag into the two dictionaries above.
    /// </summary>
    public GameObject scrollSettlementsContainer;

    //Events Positions
    public Dictionary<int, GameObject> provincesEventsPositions;

    //Borders Sprites
    public Dictionary<int,List<GameObject>> provincesBorders;
    public Transform bordersParent;

    //Provinces 3D position
    public Dictionary<int, Vector3> provincesPosition;

    //Rebellious Events
    //Low, Medium, High, Devastating
    public List<List<RebelliousEvent>> rebelliousEvents;
    //Random Events
    //Positive, Negative
    public List<RandomEvent> positiveRandomEvents;
    public List<RandomEvent> negativeRandomEvents;

    //HQ
    public GameObject hqMarker;
    public HeimerHQ hqMods;
    /// <summary>
    /// Marker anchor points indexed directly by province id in RelocateHQVisuals, so the list needs
    /// an entry at every id that can hold the headquarters.
    /// </summary>
    public List<Transform> hqPositions;
    /// <summary>
    /// Pending relocation shared between two calls. StartRelocatingHQMarker stores the path length
    /// and target, and ConfirmRelocate reads them back. A second request made before confirming
    /// overwrites both values.
    /// </summary>
    public int relocTime = 0;
    public int relocTarget;

    public Province currentProvince;

    //Riot timer
    public RiotTimerManager riotTimerManager;

    //Officers
    public List<int> officersToRemove;

    //Events
    public bool eventsToPrevent = false;

    //Battle Costs
    public Dictionary<int, BattleCosts> battleCosts;
    public int[] currentBattleCosts;

    //Lights
    public Dictionary<int, List<SettlementLight>> settlementsLights;

    //Modifiers
    int scoutingNightBonus = 15;
    /// <summary>
    /// Amount added as the night-time modifier in NightModifiersForAllProvinces.
    /// </summary>
    int rebelliousNightBonus = 4;

    //Number of different settlements
    int numberOfHamlets = 3;
    /// <summary>
    /// Sprite variant counts per settlement type. InitSettlement draws Range(1, count + 1), so 2
    /// villages yields Village01 or Village02. Every such name needs a sprite, a matching _NM
    /// normal map and entries in smokeSources and lightSources.
    /// </summary>
    int numberOfVillages = 2;
    int numberOfTowns = 3;
    int numberOfCamps = 3;
    int numberOfForts = 3;
    int numberOfFortresses = 2;

    //Scales
    float noSettlementScale = 0.2f;
    /// <summary>
    /// Local X/Y scale per settlement type. InitSettlement and RestoreSettlement both use it, so a
    /// newly built settlement and a reloaded one of the same type get the same size.
    /// </summary>
    float hamletScale = 0.2f;
    float villageScale = 0.21f;
    float townScale = 0.35f;
    float campScale = 0.15f;
    float fortScale = 0.33f;
    float fortressScale = 0.4f;

    //Growth
    int chancePopulationChange = 50;
    /// <summary>
    /// Base percent chances used by EvaluateFood before foodStatus and luck shift them.
    /// </summary>
    int chanceHappinessChange = 50;

    //Populations
    int populationIncrease;
    /// <summary>
    /// Last population and happiness amounts applied by EvaluateFood. They are fields rather than
    /// locals and are overwritten on each roll.
    /// </summary>
    int happinessIncrease;

    //Particles
    public Dictionary<string,List<Vector2>> smokeSources;
    /// <summary>
    /// Local offsets of smoke emitters and lights per sprite base name, filled by InitSmokeSouces
    /// and InitLightSources. Keys carry no _snow suffix because every lookup strips it with
    /// Split('_')[0].
    /// </summary>
    public Dictionary<string,List<Vector2>> lightSources;

    /// <summary>
    /// Settlement definitions keyed by settlement type: -1 for no settlement, 0 to 5 for the built
    /// types. Loaded from XML in InitCall and read for costs, population bounds, building time and
    /// modifiers.
    /// </summary>
    public Dictionary<int,SettlementClass> settlementsStats;

    /// <summary>
    /// Destroyed together with persistentUIObjects in CloseAllAndExit.
    /// </summary>
    public GameObject handlersObject;

    public GameObject persistentUIObjects;
    
    /// <summary>
    /// Registers AwakeCall for the awake-completed event; the singleton is chosen there, not when
    /// this method runs.
    /// </summary>
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// Registers InitCall for the init-completed event; nothing in InitCall runs until that event
    /// is raised.
    /// </summary>
    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    void AwakeCall(AwakenCompletedEvent e)
    {
        // The first manager to reach this point becomes the singleton. A duplicate, for example
        // from a reloaded scene, destroys its own GameObject so tmm never has two candidates.
        if (tmm == null)
        {
            tmm = this;
            
        }
        else if (tmm != this)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Builds the map scene's runtime state: audio, lookup dictionaries, XML data, officers, riot
    /// and tribute UI, particle offset tables and the settlement sprites. Many steps branch on
    /// FirstLoading. A fresh game creates settlements and unlocks starting content, while a reload
    /// restores the camera and rebuilds settlement sprites from saved sprite names.
    /// </summary>
    void InitCall(InitCompletedEvent e)
    {
        GameObject audioPlayer;
        // The audio object is found by tag on each init. The tag must exist, or GetComponent is
        // called on a null reference.
        audioPlayer = GameObject.FindGameObjectWithTag("AudioManager");
        audioManager = audioPlayer.GetComponent<AudioManager>();

        // Game-load audio setup runs only when the scene was not entered from the main menu.
        if (!PersistencyManager._manager.comingFromMainMenu)
        {
            audioManager.onGameLoad();
            audioManager.GetDefaultSettings();
        }

        // On a fresh game the map music starts only outside the campaign. On a return from battle
        // it always restarts.
        if (GameDataManager._gm.FirstLoading())
        {

            audioManager.onMainMapLoad();

            if (CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive())
            {
                audioManager.StartMainMapMusic();
            }
        }

        if (GameDataManager._gm.ComingFromBattle())
        {
            audioManager.onMainMapLoad();
            audioManager.StartMainMapMusic();
        }

        Cursor.visible = true;

        // The dictionaries are rebuilt on every init. The child scans below therefore start from
        // empty, and their Add calls cannot collide with entries left over from an earlier scene.
        provincesEventsPositions = new Dictionary<int, GameObject>();
        provincesSprites = new Dictionary<int, GameObject>();
        // Four tiers in this order: low, medium, high, critical. CheckRebellionEvent and
        // GenerateRebelliousEvent index this list by tier number, so the order of these Add calls
        // matters.
        rebelliousEvents = new List<List<RebelliousEvent>>();
        List<RebelliousEvent> lowRebelliousEvents = new List<RebelliousEvent>();
        rebelliousEvents.Add(lowRebelliousEvents);
        List<RebelliousEvent> mediumRebelliousEvents = new List<RebelliousEvent>();
        rebelliousEvents.Add(mediumRebelliousEvents);
        List<RebelliousEvent> highRebelliousEvents = new List<RebelliousEvent>();
        rebelliousEvents.Add(highRebelliousEvents);
        List<RebelliousEvent> critRebelliousEvents = new List<RebelliousEvent>();
        rebelliousEvents.Add(critRebelliousEvents);
        positiveRandomEvents = new List<RandomEvent>();
        negativeRandomEvents = new List<RandomEvent>();
        // Settlement stats must be loaded before the settlement scan below, which calls
        // InitSettlement and reads settlementsStats by type.
        settlementsStats = XMLsManager._manager.LoadSettlementsXMLData();
        statsDescriptions = XMLsManager._manager.LoadXMLStatsDescription();
        provincesSettlements = new Dictionary<int, GameObject>();
        provinceScrollSettlementsSprites = new Dictionary<string, GameObject>();
        provinceScrollSettlementsUpgradeArrows = new Dictionary<string, Animator>();
        battleCosts = new Dictionary<int, BattleCosts>();
        
        XMLsManager._manager.LoadXmlBattleCosts();

        // Officers And Ranks
        officerManager.InitOfficersStructures();

        am.Init();

        provincesBorders = new Dictionary<int, List<GameObject>>();

        // Only a fresh game generates the start province and reads provinces and technologies from
        // XML.
        if (GameDataManager._gm.FirstLoading())
        {
            // GlobalGameManager is optional. Without it, no start province is generated before the
            // provinces XML is read.
            if (GlobalGameManager._manager != null)
            {
                GlobalGameManager._manager.GenerateStartProvince();
            }

            XMLsManager._manager.LoadXmlProvinces();
            XMLsManager._manager.LoadXMLTechnologies();

        }
        else
        {
            // A reload skips the XML reads and instead puts the camera back from the saved
            // position and size.
            CameraEffects._cameraEffects.RestoreCamera(GameDataManager._gm.GetCameraPosition(), GameDataManager._gm.GetCameraSize(), true);
        }

        // Riot timer length depends on difficulty only in a fresh sandbox game: 0 gives 22, 1
        // gives 15, 2 gives 10. Any other value keeps the stored duration.
        if (GameDataManager._gm.FirstLoading() && !CampaignManager.campaign.IsCampaignActive())
        {

            switch (Difficulty.diff.chosenDifficulty)
            {
                case 0:
                    GameDataManager._gm.data.timerDuration = 22;
                    break;
                case 1:
                    GameDataManager._gm.data.timerDuration = 15;
                    break;
                case 2:
                    GameDataManager._gm.data.timerDuration = 10;
                    break;
                default:
                    break;
            }

            // Both timers are switched on here only for a fresh sandbox game. Campaign games and
            // reloads keep whatever state was stored.
            GameDataManager._gm.ActivateRiotTimer();
            GameDataManager._gm.ActivateTribute();

        }

        if (CampaignManager.campaign != null)
        {
            // Sandbox shows the riot panel according to whether the timer is active, and always
            // shows the tribute counter.
            if (!CampaignManager.campaign.IsCampaignActive())
            {
                TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(GameDataManager._gm.IsRiotTimerActive());
                TacticalGUIManager.tgm.tributeTimerUI.ShowTributesCounter(true);
            }
            else
            {
                // In the campaign, the riot panel call in this block is followed by the riot-timer
                // block below, which always calls ShowTimerPanel again. The panel's final state
                // therefore comes from that block; only the hidden tribute counter in the else
                // branch stays as set here.
                if (GameDataManager._gm.TributeActive())
                {
                    TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(true);
                }
                else
                {
                    TacticalGUIManager.tgm.tributeTimerUI.ShowTributesCounter(false);
                }

                // The riot panel stays hidden once riotsAreOver is set, even while the timer is
                // still active.
                if (GameDataManager._gm.IsRiotTimerActive())
                {
                    if (CampaignManager.campaign._data.riotsAreOver)
                    {
                        TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(false);
                    }
                    else
                    {
                        TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(true);
                    }
                }
                else
                {
                    TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(false);
                }

            }
        }

        // Modifier, turn display and tribute counter are refreshed after the panels' visibility is
        // decided, for both fresh and reloaded games.
        riotTimerManager.CalculateModifier();
        TacticalGUIManager.tgm.riotTimerUI.UpdateTurn(GameDataManager._gm.TurnsToRiot(), GameDataManager._gm.TotalTimerTurns());

        TacticalGUIManager.tgm.tributeTimerUI.UpdateTributesCounter();

        // The offset tables are filled before the settlement scan. InitSettlement and
        // RestoreSettlement both end in AttachSmoke, which reads smokeSources.
        InitSmokeSouces();
        InitLightSources();
        AttackPathsManager.apm.InitArcs();

        // GetComponentsInChildren without an includeInactive argument returns only active objects,
        // so inactive event anchors or settlements are not registered.
        Transform[] allTransforms = map3DObject.GetComponentsInChildren<Transform>();
        provincesPosition = new Dictionary<int,Vector3>();

        foreach (Transform elem in allTransforms)
        {
            if (elem.gameObject.tag == "EventPosition")
            {
                // Event anchors and settlements are keyed by their parent's name parsed as an int,
                // so those parents must carry the numeric province id. A non-numeric name throws
                // FormatException, and a repeated id makes Add throw.
                int id = int.Parse(elem.parent.gameObject.name);
                provincesEventsPositions.Add(id, elem.gameObject);
            }

            if (elem.gameObject.tag == "regionSettlement")
            {
                int id = int.Parse(elem.parent.gameObject.name);
                provincesSettlements.Add(id, elem.gameObject);

                // On a fresh game, InitSettlement with initTime true sets population to the type's
                // minimum and draws a random sprite variant. On a reload, RestoreSettlement reuses
                // the saved sprite name and InitSettlementNormals applies the same bump map again.
                if (GameDataManager._gm.FirstLoading())
                {
                    InitSettlement(id, ProvinceAccess.pa.GetSettlementType(id), true);
                    
                }
                else
                {
                    RestoreSettlement(id, ProvinceAccess.pa.GetSettlementType(id));
                    InitSettlementNormals(id);
                }
            }

        }

        // GetComponentsInChildren also returns the container's own transform, so the container
        // itself is tested against both tags.
        foreach (Transform elem in scrollSettlementsContainer.GetComponentsInChildren<Transform>())
        {
            
            if (elem.tag == "ScrollSettlement")
            {
                // Scroll sprites are keyed by their own object name and arrows by their parent's
                // name; a repeated name makes Add throw.
                provinceScrollSettlementsSprites.Add(elem.gameObject.name, elem.gameObject);
            }

            if (elem.tag == "UpgradeArrow")
            {
                provinceScrollSettlementsUpgradeArrows.Add(elem.parent.name, elem.gameObject.GetComponent<Animator>());
            }
        }

        // A fresh HeimerHQ supplies the amounts that RelocateHQMarker adds as headquarters
        // modifiers in InitDependencies.
        hqMods = new HeimerHQ();

        if (GameDataManager._gm.FirstLoading())
        {
            // Each province's LateInit runs as a coroutine, so it can finish over later frames
            // rather than before InitCall returns.
            foreach (Province province in GameDataManager._gm.Provinces().Values)
            {
                StartCoroutine(province.LateInit());
                
            }

            // A new sandbox game starts with two technologies, one tower and one building already
            // unlocked.
            if (!CampaignManager.campaign.IsCampaignActive())
            {
                //Prepare Sandbox
                TechnologyManager.techCtrl._res.unlockedTechnologies.Add("0101");
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
                TechnologyManager.techCtrl._res.unlockedTechnologies.Add("2101");
                TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
            }
        }

        // Accessed through the static tmm, which AwakeCall set to this instance.
        tmm.feedbackForm.F12toSubmit.SetActive(true);

    }

    /// <summary>
    /// Registers the third setup stage. Its handler uses state built by InitCall, such as
    /// provincesSettlements, provincesSprites and lightSources.
    /// </summary>
    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// Third stage. It places the camera and HQ, creates lights, research totals and per-province
    /// resources, and loads the event XML. On a fresh game it also recruits starting officers. It
    /// ends by refreshing the main character's bonuses.
    /// </summary>
    void InitDependencies(InitDependenciesEvent e)
    {
        if (GameDataManager._gm.FirstLoading())
        {
            rem.GenerateTurnOfNextEvent();
            // Fresh games open on a fixed camera size and position. With the tutorial running, the
            // tutorial camera copies the main camera so both frame the same view.
            Camera.main.orthographicSize = 175;
            Camera.main.transform.position = new Vector3(240, -40, -570);
            if (MainMapTutorial._mmt.tutorialActive)
            {
                CameraEffects._cameraEffects.tutorialCamera.orthographicSize = CameraEffects._cameraEffects.mainCamera.orthographicSize;
                CameraEffects._cameraEffects.tutorialCamera.transform.position = CameraEffects._cameraEffects.mainCamera.transform.position;
            }

            // RelocateHQMarker both moves the marker and adds the HQ modifiers, which a fresh game
            // needs once. A reload only repositions and shows the marker.
            RelocateHQMarker(GameDataManager._gm.GetHQProvince());

            // The fresh game is saved as soon as it is set up, but only when a SaveLoadManager
            // exists.
            if(SaveLoadManager._slm != null)
            {
                GameDataManager._gm.SaveGameData();
            }

        }
        else
        {
            RelocateHQVisuals(GameDataManager._gm.GetHQProvince());
            ShowHQMarker();
        }

        // LoadLights reads each province's settlementSpriteName, which the settlement scan in
        // InitCall set or restored.
        LoadLights();
        InitResearchProduction();

        // A fresh game gives every province a new ProvinceResources. A reload instead has asm
        // restore each province's burning-settlement state.
        foreach (KeyValuePair<int,Province> provincePair in GameDataManager._gm.Provinces())
        {
            if (GameDataManager._gm.FirstLoading())
            {
                provincePair.Value.provinceResources = new ProvinceResources(provincePair.Key);

            }
            else
            {
                asm.RestoreBurningSettlement(provincePair.Key);
            }

        }

        // The event pools are filled only here, after InitCall created the empty tier lists.
        // CheckRebellionEvent and GenerateRebelliousEvent draw from them.
        XMLsManager._manager.LoadXmlEvents("RebelliousEvents");
        XMLsManager._manager.LoadXmlRandomEvents("RandomEvents");

        if(GameDataManager._gm.FirstLoading())
        {
            Officer nOf;
            // The loop runs 3 minus difficulty times: difficulty 0 gives 3 officers, 1 gives 2 and
            // 2 gives 1. Each officer gets Range(0, 2) as its argument, which is 0 or 1.
            for (int i = 0; i <= 2 - Difficulty.diff.chosenDifficulty; i++)
            {
                nOf = officerManager.GenerateRandomOfficer(Random.Range(0,2));
                officerManager.AddOfficerToRanks(nOf);
            }

            // A campaign-start analytics event with no parameters, sent only for fresh games.
            AnalyticsResult analyticsResult = Analytics.CustomEvent("CampaignStart", new Dictionary<string, object>()
            {
            });

        }

        cM.Init();

        CameraEffects._cameraEffects.Init(true);

        // The tutorial is offered once. Both flags are cleared whether or not TutorialActivated
        // lets it start, so it is not offered again on a later load.
        if (GameDataManager._gm.data.tutorialActive && !GameDataManager._gm.data.mainMapTutorialShowed && GameDataManager._gm.data.openWhenBackFromMegler)
        {
            if (GameDataManager._gm.TutorialActivated())
            {
                MainMapTutorial._mmt.StartTutorial();
            }
            
            GameDataManager._gm.data.mainMapTutorialShowed = true;
            GameDataManager._gm.data.openWhenBackFromMegler = false;
        }

        // The loading screen is told to turn off only after setup has finished.
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.PrepareScreenOff();
        }

        // Character bonuses are recomputed last, after officers and provinces are in place.
        GameDataManager._gm.Heimer().RefreshLeadershipBonuses();
        GameDataManager._gm.Heimer().RefreshEmpathyBonuses();
        GameDataManager._gm.Heimer().RefreshMaxOfficers();
        GameDataManager._gm.Heimer().RefreshManagementBonuses();
        GameDataManager._gm.Heimer().RefreshTacticsBonuses();

    }

    /// <summary>
    /// Asks the player through the dialog box; ConfirmTutorial receives the answer.
    /// </summary>
    public void SandboxTutorial()
    {
        TacticalGUIManager.tgm.dialogBox.InitDialog("Do you want to activate the tutorial?", ConfirmTutorial);
    }

    /// <summary>
    /// Starts the tutorial only on a yes; a no does nothing.
    /// </summary>
    public void ConfirmTutorial(bool val)
    {
        if (val)
        {
            MainMapTutorial._mmt.StartTutorial();
        }
    }

    /// <summary>
    /// Only closes the marker's animation and leaves the object active. ShowHQMarker reactivates
    /// the object and reopens the animation.
    /// </summary>
    public void HideHQMarker()
    {
        hqMarker.GetComponent<Animator>().SetBool("open", false);
    }

    public void ShowHQMarker()
    {
        hqMarker.SetActive(true);
        hqMarker.GetComponent<Animator>().SetBool("open", true);
    }

    /// <summary>
    /// Makes a province the headquarters. It moves and shows the marker, stores the province as the
    /// HQ and adds nine "Headquarters" modifiers keyed (stat, 6, 5). RemoveHQ and ConfirmRelocate
    /// remove exactly these nine stat ids, so any stat added here needs a matching removal in both
    /// places.
    /// </summary>
    public void RelocateHQMarker(int province) {
        
        RelocateHQVisuals(province);

        ShowHQMarker();
        // The HQ id is stored before the modifiers are added; ProvinceAccess receives its own HQ
        // flag at the same time.
        GameDataManager._gm.SetHQProvince(province);
        ProvinceAccess.pa.SetHQ(province, true);

        Province(province).AddModifier(province, 7, 6, 5, hqMods.authorityModifier, "Headquarters",1);
        Province(province).AddModifier(province, 4, 6, 5, hqMods.militaryModifier, "Headquarters",1);
        Province(province).AddModifier(province, 5, 6, 5, hqMods.militaryModifier, "Headquarters",1);
        Province(province).AddModifier(province, 8, 6, 5, hqMods.rebelliousModifier, "Headquarters",1);
        Province(province).AddModifier(province, 0, 6, 5, hqMods.productionModifier, "Headquarters",1);
        Province(province).AddModifier(province, 1, 6, 5, hqMods.productionModifier, "Headquarters",1);
        Province(province).AddModifier(province, 2, 6, 5, hqMods.productionModifier, "Headquarters",1);
        Province(province).AddModifier(province, 3, 6, 5, hqMods.productionModifier, "Headquarters",1);
        // Unlike the other eight, this amount depends on the main character's management at the
        // moment the HQ arrives: 10 plus CeilToInt of management divided by 10.
        Province(province).AddModifier(province, 11, 6, 5, 10+Mathf.CeilToInt((MainCharacterManager._mcm.GetManagement()/10)), "Headquarters",1);

    }

    //NEW
    public void StartRelocatingHQMarker(int province){
        // Relocation takes as many turns as the path from the current HQ to the target. When
        // PathLength returns -1, everything stays unchanged and no dialog opens.
        int pathLength = 0;
        pathLength = AttackPathsManager.apm.PathLength(province, GameDataManager._gm.GetHQProvince());
        if (pathLength != -1) {
            HideHQMarker();
            // Stored here because ConfirmRelocate receives only the yes/no answer.
            relocTime = pathLength;
            relocTarget = province;
            string dialogString = "Do you want to move your headquarter to this province? Turns needed: #A";
            // #A in the dialog text is replaced by the turn count.
            TacticalGUIManager.tgm.dialogBox.InitDialog(dialogString, new string[] {pathLength.ToString()}, ConfirmRelocate);
        }

    }

    /// <summary>
    /// On yes, starts the relocation action and strips the HQ modifiers from the current HQ at
    /// once, while GetHQProvince still names the old province. The target gets its modifiers only
    /// when the action completes and AddActionReady calls RelocateHQMarker. On no, the marker
    /// hidden in StartRelocatingHQMarker is shown again.
    /// </summary>
    public void ConfirmRelocate(bool relocate) {

        if (relocate)
        {
            // asm receives the target, the current HQ and the stored path length as the number of
            // turns.
            asm.StartRelocationHQ(relocTarget, GameDataManager._gm.GetHQProvince(), relocTime);
            TacticalGUIManager.tgm.ongoingUI.OpenPanel();
            // The HQ flag and modifiers leave the old province before the move completes, so this
            // class gives no province the HQ bonuses while the move is under way.
            ProvinceAccess.pa.SetHQ(GameDataManager._gm.GetProvince(GameDataManager._gm.GetHQProvince()).provinceID, false);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(4, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(5, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(7, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(8, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(0, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(1, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(2, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(3, 6, 5);
            Province(GameDataManager._gm.GetHQProvince()).RemoveModifier(11, 6, 5);
            // The relocate button is disabled once a move has started.
            TacticalGUIManager.tgm.provinceGUI.relocateButton.interactable = false;
        }
        else
        {
            ShowHQMarker();
        }
    }

    /// <summary>
    /// Clears the HQ flag and removes the nine modifiers RelocateHQMarker added; the marker itself
    /// is left untouched.
    /// </summary>
    public void RemoveHQ(int province) {
        ProvinceAccess.pa.SetHQ(province, false);
        Province(province).RemoveModifier(4, 6, 5);
        Province(province).RemoveModifier(5, 6, 5);
        Province(province).RemoveModifier(7, 6, 5);
        Province(province).RemoveModifier(8, 6, 5);
        Province(province).RemoveModifier(0, 6, 5);
        Province(province).RemoveModifier(1, 6, 5);
        Province(province).RemoveModifier(2, 6, 5);
        Province(province).RemoveModifier(3, 6, 5);
        Province(province).RemoveModifier(11, 6, 5);
    }

    /// <summary>
    /// Reparents the marker to the province's sprite and moves it to that province's anchor. Both
    /// provincesSprites and hqPositions need an entry for the id.
    /// </summary>
    public void RelocateHQVisuals(int province) {
        hqMarker.transform.SetParent(provincesSprites[province].transform);
        hqMarker.transform.localPosition = hqPositions[province].localPosition;
    }

    /// <summary>
    /// Updates ownership visuals for provinces the player can see: exposed ones, or ones bordering
    /// a player province. In the campaign only unlocked provinces qualify; in sandbox, available
    /// ones. Borders are then redrawn in a coroutine.
    /// </summary>
    public void RefreshBorders()
    {

        foreach (Province prov in GameDataManager._gm.Provinces().Values)
        {
            if (prov.exposed || ProvinceAccess.pa.ProvinceHasPlayerNeighbor(prov.provinceID))
            {
                if((CampaignManager.campaign.IsCampaignActive())?(CampaignManager.campaign.ProvinceUnlocked(prov.provinceID)):(CampaignManager.campaign.IsProvinceAvailable(prov.provinceID)))
                {
                    // The 2D animator gets both the owner value and the changeOwner trigger; the
                    // 3D animator gets only the owner value.
                    ProvinceSpritesManager._manager.provincesSpritesAnimators[prov.provinceID].SetInteger("owner", prov.provinceOwner);
                    ProvinceSpritesManager._manager.provincesSpritesAnimators[prov.provinceID].SetTrigger("changeOwner");

                    ProvinceSpritesManager._manager.provincesSpritesAnimators3D[prov.provinceID].SetInteger("owner", prov.provinceOwner);
                }
                
            }
            
        }
        
        // Border display is refreshed for all provinces after the ownership updates, not per
        // province.
        StartCoroutine(BordersManager._manager.ShowVisibleBorders());

    }

    //NEW
    public void ShowReinforcementsPath(int target, int source)
    {
        // Delegates to the path finder, passing target first and source second.
        AttackPathsManager.apm.PathFind(target, source);

    }

    //NEW
    public void AbortKrovanAttack(AttackScoutAction thisAction)
    {
        // Removes the action globally and from its source province, then restores that province's
        // troops and clears its attacking flag.
        GameDataManager._gm.RemoveAction(thisAction.actionID);
        GameDataManager._gm.GetProvince(thisAction.sourceProvince).RemoveAction(thisAction);

        if (TacticalGUIManager.tgm.ongoingUIOpen)
        {
            // The panel is refreshed while it still lists other actions. If this was the only
            // action shown, the panel closes instead.
            if(TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
            {
                TacticalGUIManager.tgm.ongoingUI.RefreshElements();
            }
            else
            {
                TacticalGUIManager.tgm.ongoingUI.ClosePanel();
            }
            
        }

        GameDataManager._gm.GetProvince(thisAction.sourceProvince).RestoreMilitary(thisAction);
        GameDataManager._gm.GetProvince(thisAction.sourceProvince).attacking = false;
    }
    //NEW
    public void AddActionReady(AttackScoutAction elem)
    {
        // Called when an action completes. A military attack marks the turn as having unsolved
        // actions, and scouting is resolved at once. HQ moves and reinforcements complete through
        // their own handlers. Every action is then recorded as ready and the turn button is
        // updated.
        if (!elem.movingHQ && !elem.sendingReinforcements)
        {

            if (elem.type == ScoutModel.ActionType.MILITARY)
            {
                // RemoveActionReady sets AllActionsSolved back to true once the ready list is
                // empty.
                GameDataManager._gm.AllActionsSolved(false);
            }
            else
            {
                asm.Scouting(elem);
            }

        }
        else
        {
            if (elem.movingHQ)
            {
                // The HQ move finishes here: RelocateHQMarker adds the HQ modifiers at the target
                // province.
                RelocateHQMarker(elem.targetProvince);
            }
            else if (elem.sendingReinforcements)
            {
                asm.ReinforcementsArrived(elem);
            }
        }

        // Ready ids accumulate in GameDataManager until RemoveActionReady takes them out again.
        GameDataManager._gm.AddReadyAction(elem.actionID);
        TacticalGUIManager.tgm.UpdateNewTurnButton();

        elem.ready = true;

        // Non-military actions are flagged old as soon as they are ready; military ones are not.
        if (elem.type != ScoutModel.ActionType.MILITARY)
        {
            elem.isOld = true;
        }

    }

    /// <summary>
    /// Drops one ready action. When none remain, the turn is marked as having all actions solved.
    /// </summary>
    public void RemoveActionReady(int actionID)
    {
        GameDataManager._gm.RemoveReadyAction(actionID);

        if (GameDataManager._gm.GetReadyActions().Count <= 0)
        {
            GameDataManager._gm.AllActionsSolved(true);
        }

        TacticalGUIManager.tgm.UpdateNewTurnButton();
    }

    //NEW
    public void NewTurnForProvinces()
    {
        // Runs the per-turn update for every province. Each province has its own try/catch, so an
        // exception is logged and the loop moves on to the next province instead of ending the
        // turn.
        foreach (Province prov in GameDataManager._gm.Provinces().Values)
        {
            try
            {
                // A province still flagged with a headquarters that is no longer the stored HQ
                // loses the HQ modifiers here.
                if (prov.hasHeadQuarter && prov.provinceID != GameDataManager._gm.GetHQProvince())
                {
                    RemoveHQ(prov.provinceID);
                }

                int i = prov.provinceID;

                asm.CheckBurningSettlements(i);

                // Applied to every province, owned or not, so the night modifier follows the
                // current time of day everywhere.
                NightModifiersForAllProvinces(GameDataManager._gm.IsDay(), prov);

                // Owner 1 is the player. Only these provinces get growth, events, production and
                // construction; the others only run their building coroutine and their resource
                // turn.
                if (prov.provinceOwner == 1)
                {

                    GameDataManager._gm.Provinces()[prov.provinceID].HasProblematicReinforcements();

                    //NEW
                    if (!GameDataManager._gm.data.playerProvinces.Contains(prov.provinceID))
                    {
                        // Keeps playerProvinces in step with ownership by adding each id once;
                        // this loop never removes ids.
                        GameDataManager._gm.data.playerProvinces.Add(prov.provinceID);
                    }

                    // The new-settlement flag is used once. The next turn clears it and destroys
                    // children named Fireworks(Clone), and any failure during that cleanup is only
                    // logged.
                    if (prov.newSettlement)
                    {
                        prov.newSettlement = false;
                        try
                        {
                            Transform[] allChildren = provincesSettlements[i].GetComponentsInChildren<Transform>();

                            for (int j = 0; j < allChildren.Count(); j++)
                            {
                                if (allChildren[j].name == "Fireworks(Clone)")
                                {
                                    Destroy(allChildren[j].gameObject);
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            Debug.Log(ex);
                        }

                    }

                    //NEW
                    if (prov.settlementUnderConstruction)
                    {
                        // Construction finishes when the counter reaches 0. The settlement then
                        // becomes the type that was paid for.
                        prov.buildingTime = prov.buildingTime - 1;
                        if (prov.buildingTime <= 0)
                        {
                            prov.settlementUnderConstruction = false;
                            BuildSettlement(prov.provinceID, prov.settlementTypeUnderConstruction);
                        }
                    }

                    // Step order matters. Events set their modifiers before food and stability
                    // read the stats, EvaluateRegionStability sets the chance that
                    // CalculateRebellionIncrease uses, and CheckRebellionEvent sets newEvent,
                    // which ProvinceInternalSecurityInfo acts on in the same turn.
                    prov.CheckTimedModifiers();
                    ProvinceAccess.pa.UpdateGuardCounter(prov.provinceID);
                    NewTurnForProvinceEvents(prov.provinceID);
                    EvaluateFood(prov.provinceID);
                    EvaluateRegionStability(prov.provinceID);
                    CalculateRebellionIncrease(prov.provinceID);
                    CheckRebellionEvent(prov.provinceID);

                    ProvinceInternalSecurityInfo(prov.provinceID);
                    // Production and the quelling countdown run after all of this turn's stat
                    // changes.
                    ProvinceProduction(prov.provinceID);
                    TurnForQuelling(prov.provinceID);

                    // Open panels for this province are reopened so they show the values just
                    // computed.
                    if (TacticalGUIManager.tgm.provincePanelOpen && TacticalGUIManager.tgm.provinceGUI.provinceID == prov.provinceID)
                    {
                        TacticalGUIManager.tgm.provinceGUI.OpenPanel(prov.provinceID);
                        if (TacticalGUIManager.tgm.statDetailsPanelOpen)
                        {
                            TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(prov.provinceID, TacticalGUIManager.tgm.statDetailsUI.statName.text);
                        }

                    }

                    if (TacticalGUIManager.tgm.eventPanelOpen && TacticalGUIManager.tgm.provinceGUI.provinceID == prov.provinceID)
                    {
                        // The open event panel closes if its event was removed during this turn;
                        // otherwise it is reopened with the current data.
                        if (!prov.rebelliousEvents.ContainsKey(TacticalGUIManager.tgm.openEvent))
                        {
                            TacticalGUIManager.tgm.eventGUI.ClosePanel();
                        }
                        else
                        {
                            TacticalGUIManager.tgm.eventGUI.OpenEventPanel(prov.rebelliousEvents[TacticalGUIManager.tgm.openEvent].rebEvent);
                        }

                    }

                    if (TacticalGUIManager.tgm.settlementPanelOpen)
                    {

                        TacticalGUIManager.tgm.settlementUI.OpenPanel(TacticalGUIManager.tgm.settlementUI.settlementType, TacticalGUIManager.tgm.settlementUI.settlementProvinceID, TacticalGUIManager.tgm.settlementUI.upgradeMode);
                    }

                    prov.CheckTurnBuilding();

                    // ProvinceResources is created on demand when missing. In that case NewTurn is
                    // not called for it this turn.
                    if (prov.provinceResources == null)
                    {
                        prov.provinceResources = new ProvinceResources(prov.provinceID);
                    }
                    else
                    {
                        prov.provinceResources.NewTurn();
                    }

                }

                else
                {
                    // Non-player provinces: the enemy building check runs as a coroutine and may
                    // finish in later frames.
                    StartCoroutine(prov.CheckEnemyProvinceTurnBuilding());
                    if (prov.provinceResources == null)
                    {
                        prov.provinceResources = new ProvinceResources(prov.provinceID);
                    }
                    else
                    {
                        prov.provinceResources.NewTurn();
                    }
                }
            }
            catch(Exception e)
            {
                // The first message points the player to the F11 report key; the exception itself
                // goes to the log.
                Debug.Log("Use F11 to report this bug to the developers");
                Debug.Log(e);
            }

        }
    }

    /// <summary>
    /// Advances the game one turn. ClearNews runs first, so only news produced by the steps below
    /// is shown. The day/night switch comes before anything that checks IsDay, and provinces update
    /// before the turn counter increases.
    /// </summary>
    public void NewTurn()
    {
        //NEW
        ClearNews();

        //Notifications, burning towns and spies
        TacticalGUIManager.tgm.BlinkingObjectives(false);
        TacticalGUIManager.tgm.BlinkingSpy(false);

        //Turn count 
        GeoManager._gm.ChangeDayTime();

        //Officer shows up
        GameDataManager._gm.EmptyTurnOfficer();
        // The previous turn's officer offer is cleared before officers are checked.
        TacticalGUIManager.tgm.DeactivateNewOfficer();

        CheckOfficers();

        officerManager.CheckUnderInvestigation();

        // Prevention attempts queued last turn resolve before the province loop, so a prevented
        // event is already gone when its province's events advance.
        CheckEventPrevention();

        rem.CheckGlobalEvents();
        rem.CheckLocalEvents();

        // Research updates before random events and the province loop, and does work only on night
        // turns.
        UpdateResearchProduction();

        rem.CheckEventOccurrence();

        // Last turn's detections are cleared before the province loop records new ones in
        // ProvinceInternalSecurityInfo.
        GameDataManager._gm.ClearDetectedEvents();

        // Troops and scouts with no matching actions are returned before provinces update.
        CheckTroopsAndScouts();

        NewTurnForProvinces();

        // The counter advances after the province loop, so the officer, campaign, demo and Krovan
        // checks below see the new turn number.
        GameDataManager._gm.IncreaseCurrentTurn();
        TacticalGUIManager.tgm.currentTurn.text = GameDataManager._gm.GetCurrentTurn().ToString();

        // Attacks advance after the new turn number is set.
        asm.UpdateAttacks();

        //Riot Timer

        riotTimerManager.NewTurn();
        TributesManager._manager.NewTurn();

        // Labels refresh in a coroutine and may finish over later frames.
        StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());

        TacticalGUIManager.tgm.EnableTurnButton();

        // Turns 8 and 12 always bring an officer. turnLastOfficer is updated only in the random
        // branch, so these two turns do not reset the bonus below.
        if (GameDataManager._gm.GetCurrentTurn() == 8 || GameDataManager._gm.GetCurrentTurn() == 12)
        {
            OfficersManager._ofMan.NewOfficerShowsUp();
        }
        else
        {

            // The bonus is 40 percent of the turns since the last random officer, rounded: 10
            // turns gives 4. With luck 5, Clamp(roll - 5 - 4, 0, 100) <= 4 passes for rolls 0 to
            // 13, a 14 in 100 chance.
            int randomOfficerTurnAgain = Mathf.RoundToInt((GameDataManager._gm.GetCurrentTurn() - GameDataManager._gm.data.turnLastOfficer) * 0.4f);
            if (Mathf.Clamp(Random.Range(0, 100) - MainCharacterManager._mcm.GetLuck() - randomOfficerTurnAgain, 0, 100) <= 4)
            {
                GameDataManager._gm.data.turnLastOfficer = GameDataManager._gm.GetCurrentTurn();
                OfficersManager._ofMan.NewOfficerShowsUp();
            }
        }

        if (CampaignManager.campaign.IsCampaignActive())
        {
            CampaignManager.campaign.CheckTurn(GameDataManager._gm.GetCurrentTurn());
        }

        // A sandbox game with a DemoManager present ends at turn 25.
        if (DemoManager.demo != null && !CampaignManager.campaign.IsCampaignActive() && GameDataManager._gm.GetCurrentTurn() == 25)
        {
            DemoUI.demo.DemoOver();
            
        }

        //NEW
        if (CampaignManager.campaign.IsCampaignActive())
        {
            // Campaign only: the Krovan attack check runs after the campaign's own turn check.
            GameDataManager._gm.CheckTurnForKrovanAttack();

        }

        // Sandbox only: checks the conquer-all achievement.
        if (!CampaignManager.campaign.IsCampaignActive())
        {
            CheckIfSandboxConqueredAll();
        }

    }

    /// <summary>
    /// Calls CheckTurn on each of the player's officers. Ids with no officer are dropped from the
    /// list returned by GetPlayerOfficers.
    /// </summary>
    public void CheckOfficers()
    {
        List<int> officerIds;
        officerIds = GameDataManager._gm.GetPlayerOfficers();
        // The loop runs backwards so RemoveAt never shifts an element that has not yet been
        // visited.
        for (int i = officerIds.Count - 1; i >= 0; i--)
        {
            if (GameDataManager._gm.GetOfficer(officerIds[i]) != null)
            {
                GameDataManager._gm.GetOfficer(officerIds[i]).CheckTurn();
            }
            else
            {
                Debug.Log("Removed unexisting officer");
                officerIds.RemoveAt(i);
            }

        }

    }

    // NEW
    public void ProvinceInternalSecurityInfo(int provinceID)
    {

        // Only a province that received an event in this turn's CheckRebellionEvent can be
        // detected.
        if (GameDataManager._gm.GetProvince(provinceID).newEvent)
        {

            int espionageCheck = ProvinceAccess.pa.GetEspionage(provinceID);
            int randomCheck = Random.Range(0, 101);
            // Detection score is espionage plus luck, minus a roll of 0 to 100, plus 10. For
            // example, espionage 30, luck 5 and roll 40 give 5, a vague detection.
            int detState = (espionageCheck + MainCharacterManager._mcm.GetLuck()) - randomCheck + 10;

            // The HQ province gets +15. The same roll as above then gives 20, a pretty good
            // detection.
            if (ProvinceAccess.pa.HasHQ(provinceID))
            {
                detState = detState + 15;
            }

            // Bands: below 0 records nothing, 0 to 14 is vague, 15 to 34 pretty good, 35 and up
            // good. Each recorded detection stores lastEventID with its band and lights the spy
            // icon.
            if (detState >= 0)
            {
                if (detState >= 0 && detState < 15)
                {
                    TacticalGUIManager.tgm.BlinkingSpy(true);
                    GameDataManager._gm.AddDetectedEvent(provinceID, new KeyValuePairIntInt(GameDataManager._gm.GetProvince(provinceID).lastEventID, (int)DetectionState.DETECTVAGUE));
                }
                else if (detState >= 15 && detState < 35)
                {
                    TacticalGUIManager.tgm.BlinkingSpy(true);
                    GameDataManager._gm.AddDetectedEvent(provinceID, new KeyValuePairIntInt(GameDataManager._gm.GetProvince(provinceID).lastEventID, (int)DetectionState.DETECTPRETTYGOOD));
                }
                else if (detState >= 35)
                {
                    TacticalGUIManager.tgm.BlinkingSpy(true);
                    GameDataManager._gm.AddDetectedEvent(provinceID, new KeyValuePairIntInt(GameDataManager._gm.GetProvince(provinceID).lastEventID, (int)DetectionState.DETECTGOOD));
                }

            }

        }

    }

    // NEW
    public void PreventRebelliousEvent(RebelliousEvent rebEv, int eventID, int province, int detState)
    {
        // Hands the event and detection level to the dialogue manager before opening the
        // prevention dialogue.
        DialogueUIManager._manager.rebEv = rebEv;
        DialogueUIManager._manager.rebEvID = eventID;
        DialogueUIManager._manager.rebEvProvince = province;
        DialogueUIManager._manager.detectionState = detState;

        DialogueUIManager._manager.OpenDialogue("Gameplay/EventPrevention_01",3);

    }
    /// <summary>
    /// Takes the same inputs but opens the prevention panel directly instead of the dialogue.
    /// </summary>
    public void PreventRebelliousEventUI(RebelliousEvent rebEv, int eventID, int province, int detState)
    {
        TacticalGUIManager.tgm.evPrevUI.OpenPanel(rebEv, eventID, province, detState);
    }

    /// <summary>
    /// Resolves every queued prevention attempt once per turn. Each entry maps a province to the
    /// checked stat ("empathy" or "leadership") and the key of the event in that province's
    /// rebelliousEvents. A passed check removes the event and rewards the player; a failed one
    /// raises rebellious activity and lowers authority, leaving the event in place.
    /// </summary>
    public void CheckEventPrevention()
    {

        // Ids are only collected during the loop and removed after it, because removing from a
        // dictionary while foreach walks it throws.
        List<int> idsToRemove = new List<int>();

        foreach (KeyValuePair<int, KeyValuePairStringInt> preventions in GameDataManager._gm.GetEventsPrevention())
        {
            idsToRemove.Add(preventions.Key);
            // A stat name other than "empathy" or "leadership" gets no roll, but its entry is
            // still removed below.
            if (preventions.Value.Key == "empathy")
            {
                // CheckOnStat performs the roll for the named stat; its odds are set there.
                if (MainCharacterManager._mcm.CheckOnStat("empathy"))
                {
                    if ((AchievementsManager._manager != null))
                    {
                        AchievementsManager._manager.PreventEvent();
                    }

                    // The event's name is read before the Remove calls below. Once the key is
                    // removed, these lookups would throw.
                    EspionageNews espNews = new EspionageNews();
                    espNews.eventName = GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name;
                    espNews.completed = true;
                    espNews.success = true;
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.atteptingPrevention = false;
                    espNews.province = preventions.Key;
                    MainMapData._dataStorage.espionageNews.Add(espNews);

                    AddNews(1, "#A successfully avoided", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name }, "#A has been successfully avoided in #B", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name, ProvinceAccess.pa.GetName(preventions.Key) });
                    // The event is marked over, its template id leaves eventsHappening so the same
                    // event can be rolled again later, and it is deleted from the province's
                    // events.
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.isOver = true;
                    GameDataManager._gm.GetProvince(preventions.Key).eventsHappening.Remove(GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.eventID);
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents.Remove(preventions.Value.Value);

                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("Happiness", 2));
                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("RebelliousActivity", -2));
                    // Success gives +5 happiness and -5 rebellious activity.
                    ProvinceAccess.pa.AddToHappiness(preventions.Key, 5);
                    ProvinceAccess.pa.AddToRebelliousActivity(preventions.Key, -5);

                    TacticalGUIManager.tgm.BlinkingSpy(true);
                    // Range(2, 5) grants 2, 3 or 4 experience, because the int maximum is
                    // exclusive.
                    MainCharacterManager._mcm.AddExperience(Random.Range(2, 5));

                    if (CampaignScoreManager._csm != null)
                    {
                        CampaignScoreManager._csm.AddBattleScore(100);
                    }

                }
                else
                {
                    // Failure: +5 rebellious activity and -5 authority. The event stays, and only
                    // its prevention flag is cleared.
                    ProvinceAccess.pa.AddToRebelliousActivity(preventions.Key, 5);
                    ProvinceAccess.pa.AddToAuthority(preventions.Key, -5);

                    EspionageNews espNews = new EspionageNews();
                    espNews.eventName = GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name;
                    espNews.completed = true;
                    espNews.success = false;
                    espNews.province = preventions.Key;

                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("Authority", -2));
                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("RebelliousActivity", 2));
                    MainMapData._dataStorage.espionageNews.Add(espNews);

                    AddNews(1, "Failed to prevent #A", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name }, "#A happens in #B despite your attempts to prevent it", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name, ProvinceAccess.pa.GetName(preventions.Key) });
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.atteptingPrevention = false;
                    TacticalGUIManager.tgm.BlinkingSpy(true);
                }
            } 
            else if (preventions.Value.Key == "leadership")
            {
                // Same outcomes as the empathy branch, with leadership as the checked stat and
                // provinceName used in the news text.
                if (MainCharacterManager._mcm.CheckOnStat("leadership"))
                {
                    if ((AchievementsManager._manager != null))
                    {
                        AchievementsManager._manager.PreventEvent();
                    }

                    EspionageNews espNews = new EspionageNews();
                    espNews.eventName = GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name;
                    espNews.completed = true;
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.atteptingPrevention = false;
                    espNews.success = true;
                    espNews.province = preventions.Key;
                    MainMapData._dataStorage.espionageNews.Add(espNews);

                    AddNews(1, "#A successfully avoided", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name }, "#A has been successfully avoided in #B", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name, GameDataManager._gm.GetProvince(preventions.Key).provinceName });
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.isOver = true;
                    GameDataManager._gm.GetProvince(preventions.Key).eventsHappening.Remove(GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.eventID);
                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents.Remove(preventions.Value.Value);

                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("Happiness", 2));
                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("RebelliousActivity", -2));
                    ProvinceAccess.pa.AddToHappiness(preventions.Key, 5);
                    ProvinceAccess.pa.AddToRebelliousActivity(preventions.Key, -5);

                    TacticalGUIManager.tgm.BlinkingSpy(true);
                    MainCharacterManager._mcm.AddExperience(Random.Range(2, 5));

                    if (CampaignScoreManager._csm != null)
                    {
                        CampaignScoreManager._csm.AddBattleScore(100);
                    }
                }
                else
                {
                    ProvinceAccess.pa.AddToRebelliousActivity(preventions.Key, 5);
                    ProvinceAccess.pa.AddToAuthority(preventions.Key, -5);

                    EspionageNews espNews = new EspionageNews();
                    espNews.eventName = GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name;
                    espNews.completed = true;

                    GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.atteptingPrevention = false;
                    espNews.success = false;
                    espNews.province = preventions.Key;

                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("Authority", -2));
                    espNews.notificationsEffects.Add(new KeyValuePair<string, int>("RebelliousActivity", 2));
                    MainMapData._dataStorage.espionageNews.Add(espNews);

                    AddNews(1, "Failed to prevent #A", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name }, "#A happens in #B despite your attempts", new string[] { GameDataManager._gm.GetProvince(preventions.Key).rebelliousEvents[preventions.Value.Value].rebEvent.name, GameDataManager._gm.GetProvince(preventions.Key).provinceName });
                    TacticalGUIManager.tgm.BlinkingSpy(true);
                }
            }
            
        }

        // Every processed prevention is cleared, whatever its outcome.
        foreach (int id in idsToRemove)
        {
            GameDataManager._gm.RemoveProvincePrevention(id);
        }

    }

    //OK
    public void NightModifiersForAllProvinces(bool dayTime, Province prov) {

        //NEW
        if (dayTime)
        {
            // Day removes the night modifier keyed (8, 6, 1); night adds it again with the same
            // key and rebelliousNightBonus.
            prov.RemoveModifier(8, 6, 1);
        }
        else
        {
            prov.AddModifier(prov.provinceID, 8, 6, 1, rebelliousNightBonus, "Night modifier", 1);
        }

    }

    //OK
    public bool CheckGold(int val)
    {
        // Affordable when the stock is at least val, so holding exactly the amount passes.
        if (val > GameDataManager._gm.Gold())
        {
            return false;
        }

        return true;
    }
    //OK
    public bool CheckWood(int val)
    {
        if (val > GameDataManager._gm.Wood())
        {
            return false;
        }

        return true;
    }
    //OK
    public bool CheckStone(int val)
    {
        if (val > GameDataManager._gm.Stone())
        {
            return false;
        }

        return true;
    }
    //OK
    public bool CheckIron(int val)
    {
        if (val > GameDataManager._gm.Iron())
        {
            return false;
        }

        return true;
    }
    // NEW
    public void ProvinceProduction(int province)
    {
        // Production is added only on turns where IsDay is false; the resource display is
        // refreshed either way.
        if (!GameDataManager._gm.IsDay())
        {
            // Gold, Wood, Stone and Iron with an argument change the stock by that amount;
            // spending code passes negative values.
            GameDataManager._gm.Gold(ProvinceAccess.pa.GetGoldProduction(province));
            GameDataManager._gm.Wood(ProvinceAccess.pa.GetWoodProduction(province));
            GameDataManager._gm.Stone(ProvinceAccess.pa.GetStoneProduction(province));
            GameDataManager._gm.Iron(ProvinceAccess.pa.GetIronProduction(province));
        }

        TacticalGUIManager.tgm.UpdateResources();
    }
    // NEW
    public bool CheckResources(int gold, int wood, int stone, int iron)
    {
        // Checks each resource in turn and returns at the first shortfall.
        if (!CheckGold(gold))
            return false;
        if (!CheckWood(wood))
            return false;
        if (!CheckStone(stone))
            return false;
        if (!CheckIron(iron))
            return false;

        return true;
    }
    // NEW
    public void SpendResources(int gold, int wood, int stone, int iron)
    {
        // Deducts all four only when all are affordable. Otherwise nothing is deducted, and the
        // void return gives the caller no signal, so CheckResources is the way to learn the
        // outcome.
        if (CheckResources(gold, wood, stone, iron))
        {
            GameDataManager._gm.Gold(-gold);
            GameDataManager._gm.Wood(-wood);
            GameDataManager._gm.Stone(-stone);
            GameDataManager._gm.Iron(-iron);
        }
        TacticalGUIManager.tgm.UpdateResources();
    }
    // NEW
    public bool CheckSettlementCost(int type)
    {

        // Costs come from settlementsStats for the type, and a type missing from the table throws
        // KeyNotFoundException. The strict less-than means holding exactly the cost is enough.
        if (GameDataManager._gm.Gold() < this.settlementsStats[type].goldCost)
        {
            return false;
        }

        if (GameDataManager._gm.Wood() < this.settlementsStats[type].woodCost)
        {
            return false;
        }

        if (GameDataManager._gm.Stone() < this.settlementsStats[type].stoneCost)
        {
            return false;
        }

        if (GameDataManager._gm.Iron() < this.settlementsStats[type].ironCost)
        {
            return false;
        }

        return true;

    }
    // NEW
    public bool CheckSettlementGold(int type)
    {

        // Checks a single resource against the type's cost with the same rule as
        // CheckSettlementCost.
        if (GameDataManager._gm.Gold() < this.settlementsStats[type].goldCost)
        {
            return false;
        }

        return true;

    }
    // NEW
    public bool CheckSettlementWood(int type)
    {

        if (GameDataManager._gm.Wood() < this.settlementsStats[type].woodCost)
        {
            return false;
        }

        return true;

    }
    // NEW
    public bool CheckSettlementStone(int type)
    {

        if (GameDataManager._gm.Stone() < this.settlementsStats[type].stoneCost)
        {
            return false;
        }

        return true;

    }
    // NEW
    public bool CheckSettlementIron(int type)
    {

        if (GameDataManager._gm.Iron() < this.settlementsStats[type].ironCost)
        {
            return false;
        }

        return true;

    }

    //NEW METHOD
    public void InitSettlementsLights()
    {
        GameObject settlementLightPrefab = Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/SettlementLight");
        foreach (KeyValuePair<int, GameObject> setllementLight in provincesSettlements)
        {
            if (ProvinceAccess.pa.IsExposed(setllementLight.Key))
            {
                if ((CampaignManager.campaign.IsCampaignActive()) ? (CampaignManager.campaign.ProvinceUnlocked(setllementLight.Key)) : true)
                {
                }

            }

        }

    }

    public void ToggleSettlementsLights(bool on)
    {
        if (on)
        {
            GameObject settlementLightPrefab = Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/SettlementLight");
            foreach (KeyValuePair<int, GameObject> setllementLight in provincesSettlements)
            {
                if (ProvinceAccess.pa.IsExposed(setllementLight.Key))
                {
                    if ((CampaignManager.campaign.IsCampaignActive()) ? (CampaignManager.campaign.ProvinceUnlocked(setllementLight.Key)) : true)
                    {
                    }

                }

            }
        }
        
    }

    /// <summary>
    /// CHECK POPULATION
    /// </summary>
    //NEW
    public void EvaluateFood(int province)
    {
        // Food balance drives growth. Surplus production, or zero balance with stored surplus, may
        // raise population and happiness. A deficit may shrink population, downgrade the
        // settlement or lose the province. Exact balance with no surplus changes nothing.
        int foodProduction = ProvinceAccess.pa.GetFoodProduction(province);
        int foodRequiredProduction = ProvinceAccess.pa.GetRequiredFoodProduction(province);
        // Positive means more food than required; for example, production 12 and requirement 9
        // give 3.
        int foodStatus = foodProduction - foodRequiredProduction;
        int calculationURH = 0;

        // Zero balance counts as growth only with stored food surplus; otherwise calculationURH
        // stays 0 and neither branch below runs.
        if (foodStatus > 0)
        {
            calculationURH = 1;
        }
        else if (foodStatus == 0)
        {
            //CHECK IF FOODSURPLUS IS > 0
            if (ProvinceAccess.pa.GetFoodSurplus(province) > 0)
            {
                calculationURH = 1;
            }
            else
            {
                calculationURH = 0;
            }

        }
        else
        {
            calculationURH = -1;
        }

        if (calculationURH == 1)
        {

            // Growth roll: Range(0, 100) < 50 + 3 * foodStatus + luck. With foodStatus 3 and luck
            // 5, any roll below 64 grows the population.
            if (Random.Range(0, 100) < (chancePopulationChange) + (foodStatus * 3) + MainCharacterManager._mcm.GetLuck())
            {

                int pop = ProvinceAccess.pa.GetPopulation(province);
                int maxPop = ProvinceAccess.pa.GetMaxPopulation(province);
                int popToIncrease = 0;

                // The growth step is a tenth of the population rounded up, capped by the room
                // left. Pop 45 with max 60 gives 5; pop 58 with max 60 gives 2.
                if (Mathf.CeilToInt(pop / 10f) <= maxPop - pop)
                {
                    popToIncrease = Mathf.CeilToInt(pop / 10f);

                }
                else
                {
                    popToIncrease = maxPop - pop;

                }

                if (popToIncrease > 0)
                {
                    // The int Range excludes its maximum, so a step of 5 adds 1 to 4 people.
                    // Range(1, 1) returns 1.
                    populationIncrease = Random.Range(1, popToIncrease);
                    ProvinceAccess.pa.ModifyPopulation(populationIncrease, province);

                }
                else if (ProvinceAccess.pa.GetSettlementType(province) != 2 && ProvinceAccess.pa.GetSettlementType(province) != 5)
                {
                    // Population is already at the maximum. Settlement types other than 2 and 5
                    // become upgradable; types 2 and 5 get a max-level note instead.
                    GameDataManager._gm.Provinces()[province].canUpgradeSettlement = true;
                    AddNews(4, province, "Food abundance - Settlement upgradable", "Abundance of food in the province of #A. The settlement can now be upgraded.", new EffectModifier("settlement", 1), new string[] { ProvinceAccess.pa.GetName(province) });

                }
                else
                {
                    AddNews(4, province, "Food abundance - Settlement already reached max. level", "Abundance of food in the province of #A. The settlement already reached the maximum level.", new string[] { ProvinceAccess.pa.GetName(province) });
                }

            }

            // The happiness roll is separate from the growth roll, so both, one or neither can
            // happen in a turn.
            if (Random.Range(0, 100) < (chanceHappinessChange) + (foodStatus * 3) + MainCharacterManager._mcm.GetLuck())
            {
                int h = ProvinceAccess.pa.GetHappiness(province);
                int happToIncrease = 0;

                // Happiness gained from food is up to 3, never more than the room left to 100.
                if (h < 100)
                {
                    if (3 <= 100 - h)
                    {
                        happToIncrease = 3;
                    }
                    else
                    {
                        happToIncrease = 100 - h;
                    }

                    // Range(1, 3) gives 1 or 2 and Range(1, 2) gives 1, so one growth roll adds at
                    // most 2 happiness.
                    happinessIncrease = Random.Range(1, happToIncrease);

                    ProvinceAccess.pa.AddToHappiness(province, happinessIncrease);

                }

            }

        }
        else if (calculationURH != 0)
        {

            // The starvation chance is clamped to 10..100: 50 - 5 * foodStatus - luck. foodStatus
            // -4 with luck 5 gives 65.
            if (Random.Range(0, 100) < Mathf.Clamp((chancePopulationChange) - (foodStatus * 5) - MainCharacterManager._mcm.GetLuck(), 10, 100))
            {

                int pop = ProvinceAccess.pa.GetPopulation(province);
                int popToDecrease = 0;

                bool isMinPop = false;
                bool isNoPop = false;

                // A tenth of the population rounded up, never more than the population itself: pop
                // 23 gives 3.
                popToDecrease = Mathf.Min(Mathf.CeilToInt(ProvinceAccess.pa.GetPopulation(province) / 10f), ProvinceAccess.pa.GetPopulation(province));
                // This trial draw only decides whether a loss would reach zero or drop below the
                // minimum. The loss actually applied later is a separate draw.
                int popToIncrease = Random.Range(1, popToDecrease);

                // Three outcomes. Staying at or above the minimum allows a plain loss, dropping
                // below the minimum allows a downgrade roll, and reaching zero loses the province.
                if (ProvinceAccess.pa.GetPopulation(province) - popToIncrease > 0)
                {
                    if (ProvinceAccess.pa.GetPopulation(province) - popToIncrease >= ProvinceAccess.pa.GetMinPopulation(province))
                    {
                        isMinPop = false;

                    }
                    else
                    {
                        isMinPop = true;
                    }
                }
                else
                {
                    isMinPop = false;
                    isNoPop = true;
                }

                if (popToDecrease > 0 && !isMinPop && !isNoPop)
                {
                    // The applied loss is a fresh Range(1, popToDecrease), so pop 23 loses 1 or 2.
                    // Any pending upgrade permission is also withdrawn.
                    populationIncrease = -Random.Range(1, popToDecrease);
                    ProvinceAccess.pa.ModifyPopulation(populationIncrease, province);
                    GameDataManager._gm.Provinces()[province].canUpgradeSettlement = false;

                    AddNews(0, province, "Starvation - Population decreased", "Lack of food in province #A, Population decreased by #B.", new EffectModifier("population", populationIncrease), new string[] { ProvinceAccess.pa.GetName(province), populationIncrease.ToString() });
                }

                // Downgrade chance is 50 - 2 * foodStatus - luck; foodStatus -4 with luck 5 gives
                // 53, compared against a roll of 0 to 99.
                int downgradeCheck = (50) - (2 * foodStatus) - MainCharacterManager._mcm.GetLuck();
                int randChance = Random.Range(0, 100);

                if (isMinPop && randChance < downgradeCheck)
                {
                    //NEW

                    if (GameDataManager._gm.Provinces()[province].settlementType != -1)
                    {
                        // A downgrade also removes population and smoke before InitSettlement
                        // redraws the lower type. InitSettlement with initTime false swaps the
                        // settlement modifiers.
                        populationIncrease = -Random.Range(1, popToDecrease);
                        ProvinceAccess.pa.ModifyPopulation(populationIncrease, province);
                        RemoveSmoke(province);

                        // Type minus one would turn a Military type 3 (the Camp folder in
                        // InitSettlement) into type 2 (Town), so it drops to -1, no settlement,
                        // instead.
                        if ((ProvinceAccess.pa.GetSettlementClass(province).category == "Military") && ProvinceAccess.pa.GetSettlementType(province) == 3)
                        {
                            InitSettlement(province, -1, false);
                        }
                        else
                        {
                            InitSettlement(province, ProvinceAccess.pa.GetSettlementType(province) - 1, false);
                        }

                        // The assets cap is lowered after the settlement type has changed.
                        ProvinceAccess.pa.LoweredAssetsCap(province);

                        AddNews(4, province, "Settlement downgraded", "Due to starvation in the province of #A, the settlement has been downgraded.", new EffectModifier("settlement", -1), new string[] { ProvinceAccess.pa.GetName(province) });
                    }

                }

                // Population would reach zero: LoseProvinceToEnemy is called with 0 and the loss
                // is reported.
                if (isNoPop)
                {
                    ProvinceAccess.pa.LoseProvinceToEnemy(province, 0);
                    AddNews(4, province, "Province lost", "Due to starvation in the province of #A, the population completely disappeared and we lost contact with the province.", new EffectModifier("settlement", -1), new string[] { ProvinceAccess.pa.GetName(province) });
                }

            }

            // Unhappiness roll: Range(0, 100) < 50 - 3 * foodStatus - luck. It then removes 1 to 4
            // happiness, or less when happiness is below 5.
            if (Random.Range(0, 100) < (chanceHappinessChange) - (foodStatus * 3) - MainCharacterManager._mcm.GetLuck())
            {
                int h = ProvinceAccess.pa.GetHappiness(province);
                int happToIncrease = 0;

                if (h > 0)
                {
                    if (h >= 5)
                    {
                        happToIncrease = 5;
                    }
                    else
                    {
                        happToIncrease = h;
                    }

                    happinessIncrease = Random.Range(1, happToIncrease);
                    ProvinceAccess.pa.AddToHappiness(province, -happinessIncrease);
                }

            }

        }

    }

    /// <summary>
    /// Applies the bump map on a reload from the saved sprite name. InitCall calls it right after
    /// RestoreSettlement.
    /// </summary>
    public void InitSettlementNormals(int province)
    {

        // Renderer.material returns this renderer's own material instance, so these keyword and
        // texture changes affect only this settlement.
        Material newMat = provincesSettlements[province].GetComponent<SpriteRenderer>().material;
        newMat.EnableKeyword("_EMISSION");
        newMat.EnableKeyword("_NORMALMAP");
        newMat.SetFloat("_BumpScale", 0.3f);
        provincesSettlements[province].GetComponent<SpriteRenderer>().material = newMat;

        int type = ProvinceAccess.pa.GetSettlementType(province);
        string spriteName = ProvinceAccess.pa.GetSettlementSpriteName(province);

        // The type picks the folder, and the normal map file is the sprite name plus _NM. An
        // unknown type leaves the texture unchanged.
        switch (type)
        {
            case -1:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/NoSettlement/" + spriteName + "_NM"));
                break;
            case 0:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Hamlet/" + spriteName + "_NM"));
                break;
            case 1:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Village/" + spriteName + "_NM"));
                break;
            case 2:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Town/" + spriteName + "_NM"));
                break;
            case 3:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Camp/" + spriteName + "_NM"));
                break;
            case 4:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Fort/" + spriteName + "_NM"));
                break;
            case 5:
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Fortress/" + spriteName + "_NM"));
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Sets a province's settlement to a type. It copies stats and population bounds, draws a
    /// random sprite variant (with _snow in snowy provinces), and sets scale, sprite and normal
    /// map. It then adds smoke, swaps modifiers and applies the difficulty's population rule.
    /// initTime true is for a fresh map; false changes an existing settlement.
    /// </summary>
    public void InitSettlement(int province, int type, bool initTime)
    {
        int prevType = 0;

        // The old type must be read before settlementType is overwritten below, because
        // RemoveSettlementModifiers needs it.
        if (!initTime)
        {
            prevType = ProvinceAccess.pa.GetSettlementType(province);
        }

        // An unknown type throws KeyNotFoundException here, before any visual change.
        GameDataManager._gm.Provinces()[province].settlementClass = settlementsStats[type];

        string spriteName = "";
        int numb = 0;

        GameDataManager._gm.Provinces()[province].populationMin = settlementsStats[type].minPopulation;
        GameDataManager._gm.Provinces()[province].populationMax = settlementsStats[type].maxPopulation;

        // At init time the stored settlementType is left as it is and population starts at the
        // type's minimum. On a change, the type is stored and population is kept unless the
        // difficulty rule below sets it.
        if (initTime)
        {
            GameDataManager._gm.Provinces()[province].population = settlementsStats[type].minPopulation;

        }
        else
        {
            GameDataManager._gm.Provinces()[province].settlementType = type;
        }

        Material newMat = provincesSettlements[province].GetComponent<SpriteRenderer>().material;
        newMat.EnableKeyword("_EMISSION");
        newMat.EnableKeyword("_NORMALMAP");
        newMat.SetFloat("_BumpScale", 0.3f);
        provincesSettlements[province].GetComponent<SpriteRenderer>().material = newMat;

        // Each case draws a variant. With numberOfHamlets 3, Range(1, 4) gives 1 to 3 and a name
        // like Hamlet02, or Hamlet02_snow in snow.
        switch (type)
        {
            case -1:
                provincesSettlements[province].SetActive(true);
                spriteName = "NoSettlement";

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                // settlementSpriteName keeps the full file name for RestoreSettlement, smoke and
                // lights. The local spriteName is then replaced by the display name that ends up
                // in settlementName.
                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(noSettlementScale, noSettlementScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/NoSettlement/" + spriteName);

                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/NoSettlement/" + spriteName + "_NM"));

                spriteName = "No settlement";
                break;
            case 0:

                provincesSettlements[province].SetActive(true);

                numb = UnityEngine.Random.Range(1, numberOfHamlets + 1);
                spriteName = "Hamlet0" + numb;

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(hamletScale, hamletScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Hamlet/" + spriteName);

                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Hamlet/" + spriteName + "_NM"));

                spriteName = "Hamlet";

                break;
            case 1:

                provincesSettlements[province].SetActive(true);

                numb = UnityEngine.Random.Range(1, numberOfVillages + 1);
                spriteName = "Village0" + numb;

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(villageScale, villageScale, 1f);

                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Village/" + spriteName);
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Village/" + spriteName + "_NM"));

                spriteName = "Village";

                break;
            case 2:

                provincesSettlements[province].SetActive(true);

                numb = UnityEngine.Random.Range(1, numberOfTowns + 1);
                spriteName = "Town0" + numb;

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(townScale, townScale, 1f);

                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Town/" + spriteName);
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Town/" + spriteName + "_NM"));

                spriteName = "Town";

                break;
            case 3:

                provincesSettlements[province].SetActive(true);

                numb = UnityEngine.Random.Range(1, numberOfCamps + 1);
                spriteName = "Camp0" + numb;

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(campScale, campScale, 1f);

                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Camp/" + spriteName);
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Camp/" + spriteName + "_NM"));

                spriteName = "Camp";

                break;
            case 4:

                provincesSettlements[province].SetActive(true);

                numb = UnityEngine.Random.Range(1, numberOfForts + 1);
                spriteName = "Fort0" + numb;

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(fortScale, fortScale, 1f);

                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Fort/" + spriteName);
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Fort/" + spriteName + "_NM"));

                spriteName = "Fort";

                break;
            case 5:

                provincesSettlements[province].SetActive(true);

                numb = UnityEngine.Random.Range(1, numberOfFortresses + 1);
                spriteName = "Fortress0" + numb;

                if (ProvinceAccess.pa.HasSnow(province))
                {
                    spriteName = spriteName + "_snow";
                }

                GameDataManager._gm.Provinces()[province].settlementSpriteName = spriteName;

                provincesSettlements[province].transform.localScale = new Vector3(fortressScale, fortressScale, 1f);

                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Fortress/" + spriteName);
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Fortress/" + spriteName + "_NM"));

                spriteName = "Fortress";

                break;
            default:
                break;
        }

        // Smoke is added only for exposed provinces, and in the campaign only for unlocked ones.
        if (ProvinceAccess.pa.IsExposed(province))
        {
            if (CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(province) : true)
            {
                AttachSmoke(province);
            }
        }

        GameDataManager._gm.Provinces()[province].settlementName = spriteName;

        // On a change, the previous type's modifiers come off before the new ones go on. If old
        // and new type are the same, reversing this order would strip the modifiers just added.
        if (!initTime)
        {

            RemoveSettlementModifiers(settlementsStats[prevType], province);
        }

        ApplySettlementModifiers(settlementsStats[type], province);

        // Difficulty can override population. "Max" or "Min" sets it to that bound of the new type
        // plus populationMod, replacing the minimum set at init time; any other value leaves
        // population alone.
        string difficulty = Difficulty.diff.mods.populationBase;
        switch (difficulty)
        {
            case "Max":
                GameDataManager._gm.Provinces()[province].population = settlementsStats[type].maxPopulation + Difficulty.diff.mods.populationMod;
                break;
            case "Min":
                GameDataManager._gm.Provinces()[province].population = settlementsStats[type].minPopulation + Difficulty.diff.mods.populationMod;
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// restore settlement after loading game file
    /// </summary>
    /// <param name="province">province id</param>
    /// <param name="type">settlement type</param>
    public void RestoreSettlement(int province, int type)
    {

        // Same material setup as InitSettlement, but the sprite path comes from the type's folder
        // and the saved sprite name. No random variant is drawn, so a loaded game keeps its look.
        Material newMat = provincesSettlements[province].GetComponent<SpriteRenderer>().material;
        newMat.EnableKeyword("_EMISSION");
        newMat.EnableKeyword("_NORMALMAP");
        newMat.SetFloat("_BumpScale", 0.3f);
        provincesSettlements[province].GetComponent<SpriteRenderer>().material = newMat;

        switch (type)
        {
            case -1:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(noSettlementScale, noSettlementScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/NoSettlement/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/NoSettlement/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            case 0:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(hamletScale, hamletScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Hamlet/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Hamlet/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            case 1:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(villageScale, villageScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Village/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Village/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            case 2:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(townScale, townScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Town/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Town/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            case 3:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(campScale, campScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Camp/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Camp/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            case 4:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(fortScale, fortScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Fort/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Fort/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            case 5:
                provincesSettlements[province].SetActive(true);
                provincesSettlements[province].transform.localScale = new Vector3(fortressScale, fortressScale, 1f);
                provincesSettlements[province].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Settlements/Fortress/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
                newMat.SetTexture("_BumpMap", Resources.Load<Texture>("Settlements/Fortress/" + ProvinceAccess.pa.GetSettlementSpriteName(province) + "_NM"));
                break;
            default:
                break;
        }
        // Unlike InitSettlement, smoke is attached here without checking exposure or campaign
        // unlocks.
        AttachSmoke(province);
    }
    //NEW
    public void InitSmokeSouces()
    {

        // Offsets are in the settlement object's local space, and AttachSmoke places them at z
        // -15. Keys must cover every sprite base name InitSettlement can produce except
        // NoSettlement.
        smokeSources = new Dictionary<string, List<Vector2>>();

        smokeSources.Add("Camp01", new List<Vector2>());
        smokeSources["Camp01"].Add(new Vector2(0.3f, 0));

        smokeSources.Add("Camp02", new List<Vector2>());
        smokeSources["Camp02"].Add(new Vector2(0.3f, 0));

        smokeSources.Add("Camp03", new List<Vector2>());
        smokeSources["Camp03"].Add(new Vector2(0.3f, 0));

        smokeSources.Add("Fort01", new List<Vector2>());
        smokeSources["Fort01"].Add(new Vector2(-1.9f, 0));

        smokeSources.Add("Fort02", new List<Vector2>());
        smokeSources["Fort02"].Add(new Vector2(2.95f, 0.3f));

        smokeSources.Add("Fort03", new List<Vector2>());
        smokeSources["Fort03"].Add(new Vector2(2.95f, 0.3f));

        // Several entries list more sources than one settlement can show; AttachSmoke uses at most
        // three per settlement.
        smokeSources.Add("Fortress01", new List<Vector2>());
        smokeSources["Fortress01"].Add(new Vector2(4.2f, 1.25f));
        smokeSources["Fortress01"].Add(new Vector2(-3.1f, 1.7f));
        smokeSources["Fortress01"].Add(new Vector2(0.4f, 1.4f));

        smokeSources.Add("Fortress02", new List<Vector2>());
        smokeSources["Fortress02"].Add(new Vector2(4.2f, 1.25f));
        smokeSources["Fortress02"].Add(new Vector2(-3.1f, 1.7f));
        smokeSources["Fortress02"].Add(new Vector2(0.4f, 1.4f));

        smokeSources.Add("Hamlet01", new List<Vector2>());
        smokeSources["Hamlet01"].Add(new Vector2(0.8f, 2.2f));
        smokeSources["Hamlet01"].Add(new Vector2(-0.8f, 0.1f));
        smokeSources["Hamlet01"].Add(new Vector2(-1.9f, 1.7f));
        smokeSources["Hamlet01"].Add(new Vector2(1.9f, 0.3f));

        smokeSources.Add("Hamlet02", new List<Vector2>());
        smokeSources["Hamlet02"].Add(new Vector2(2.5f, 1.3f));
        smokeSources["Hamlet02"].Add(new Vector2(-2f, 1f));
        smokeSources["Hamlet02"].Add(new Vector2(-0.5f, -0.2f));

        smokeSources.Add("Hamlet03", new List<Vector2>());
        smokeSources["Hamlet03"].Add(new Vector2(-0.7f, 0.1f));
        smokeSources["Hamlet03"].Add(new Vector2(-0.4f, 2.4f));

        smokeSources.Add("Village01", new List<Vector2>());
        smokeSources["Village01"].Add(new Vector2(-0.3f, 3.9f));
        smokeSources["Village01"].Add(new Vector2(2.1f, 3.3f));
        smokeSources["Village01"].Add(new Vector2(5.35f, 1.75f));
        smokeSources["Village01"].Add(new Vector2(1.3f, -0.5f));
        smokeSources["Village01"].Add(new Vector2(-3f, -1.3f));
        smokeSources["Village01"].Add(new Vector2(-6f, 0.35f));

        smokeSources.Add("Village02", new List<Vector2>());
        smokeSources["Village02"].Add(new Vector2(-5.9f, 0.8f));
        smokeSources["Village02"].Add(new Vector2(4.7f, 1.26f));
        smokeSources["Village02"].Add(new Vector2(-0.4f, 4f));
        smokeSources["Village02"].Add(new Vector2(2.8f, 2.4f));
        smokeSources["Village02"].Add(new Vector2(0.35f, -1.45f));
        smokeSources["Village02"].Add(new Vector2(-2.6f, -1.4f));

        smokeSources.Add("Village03", new List<Vector2>());
        smokeSources["Village03"].Add(new Vector2(-5.9f, 0.8f));
        smokeSources["Village03"].Add(new Vector2(4.7f, 1.26f));
        smokeSources["Village03"].Add(new Vector2(-0.4f, 4f));
        smokeSources["Village03"].Add(new Vector2(2.8f, 2.4f));
        smokeSources["Village03"].Add(new Vector2(0.35f, -1.45f));
        smokeSources["Village03"].Add(new Vector2(-2.6f, -1.4f));

        smokeSources.Add("Town01", new List<Vector2>());
        smokeSources["Town01"].Add(new Vector2(-7.75f, 0));
        smokeSources["Town01"].Add(new Vector2(-2.05f, -0.8f));
        smokeSources["Town01"].Add(new Vector2(-0.55f, 2f));
        smokeSources["Town01"].Add(new Vector2(2.3f, -0.6f));
        smokeSources["Town01"].Add(new Vector2(5.25f, -0.1f));
        smokeSources["Town01"].Add(new Vector2(7.5f, 1.5f));
        smokeSources["Town01"].Add(new Vector2(1.1f, -3.6f));

        smokeSources.Add("Town02", new List<Vector2>());
        smokeSources["Town02"].Add(new Vector2(1.15f, -0.2f));
        smokeSources["Town02"].Add(new Vector2(3.1f, -0.06f));
        smokeSources["Town02"].Add(new Vector2(3.25f, 2f));
        smokeSources["Town02"].Add(new Vector2(1.4f, 2.5f));
        smokeSources["Town02"].Add(new Vector2(-1f, 2.8f));
        smokeSources["Town02"].Add(new Vector2(-3.45f, 0.9f));

        smokeSources.Add("Town03", new List<Vector2>());
        smokeSources["Town03"].Add(new Vector2(-6.7f, 1.4f));
        smokeSources["Town03"].Add(new Vector2(-2.75f, 1.5f));
        smokeSources["Town03"].Add(new Vector2(0.6f, 1.75f));
        smokeSources["Town03"].Add(new Vector2(2.9f, 1.5f));
        smokeSources["Town03"].Add(new Vector2(6.1f, 1.5f));
        smokeSources["Town03"].Add(new Vector2(1.7f, -0.1f));
        smokeSources["Town03"].Add(new Vector2(0.75f, -2.35f));

    }

    /// <summary>
    /// Local light offsets per sprite base name, placed by AttachLights at z -1. Like smokeSources,
    /// there is no NoSettlement entry, and callers skip that name.
    /// </summary>
    public void InitLightSources()
    {
        lightSources = new Dictionary<string, List<Vector2>>();

        lightSources.Add("Camp01", new List<Vector2>());
        lightSources["Camp01"].Add(new Vector2(0.3f, 0f));

        lightSources.Add("Camp02", new List<Vector2>());
        lightSources["Camp02"].Add(new Vector2(0.3f, 0f));

        lightSources.Add("Camp03", new List<Vector2>());
        lightSources["Camp03"].Add(new Vector2(0.3f, 0f));

        lightSources.Add("Fort01", new List<Vector2>());
        lightSources["Fort01"].Add(new Vector2(3.6f, 1.35f));
        lightSources["Fort01"].Add(new Vector2(-2.9f, 1.1f));
        lightSources["Fort01"].Add(new Vector2(2.5f, -0.5f));

        lightSources.Add("Fort02", new List<Vector2>());
        lightSources["Fort02"].Add(new Vector2(2.5f, -0.4f));
        lightSources["Fort02"].Add(new Vector2(1.7f, 2f));
        lightSources["Fort02"].Add(new Vector2(-2.8f, -0.5f));

        lightSources.Add("Fort03", new List<Vector2>());
        lightSources["Fort03"].Add(new Vector2(2.5f, -0.4f));
        lightSources["Fort03"].Add(new Vector2(-2.8f, -0.5f));

        lightSources.Add("Fortress01", new List<Vector2>());
        lightSources["Fortress01"].Add(new Vector2(-1.5f, -0.6f));
        lightSources["Fortress01"].Add(new Vector2(2.9f, 1.9f));
        lightSources["Fortress01"].Add(new Vector2(-2.25f, 1.75f));

        lightSources.Add("Fortress02", new List<Vector2>());
        lightSources["Fortress02"].Add(new Vector2(-1.5f, -0.6f));
        lightSources["Fortress02"].Add(new Vector2(2.9f, 1.9f));

        lightSources.Add("Hamlet01", new List<Vector2>());
        lightSources["Hamlet01"].Add(new Vector2(0.2f, 0f));

        lightSources.Add("Hamlet02", new List<Vector2>());
        lightSources["Hamlet02"].Add(new Vector2(0.2f, 0f));

        lightSources.Add("Hamlet03", new List<Vector2>());
        lightSources["Hamlet03"].Add(new Vector2(0.2f, 0f));

        lightSources.Add("Village01", new List<Vector2>());
        lightSources["Village01"].Add(new Vector2(1.9f, 1.2f));
        lightSources["Village01"].Add(new Vector2(-5f, 0.5f));

        lightSources.Add("Village02", new List<Vector2>());
        lightSources["Village02"].Add(new Vector2(-0.4f, 2.1f));
        lightSources["Village02"].Add(new Vector2(-5.55f, 0.8f));

        lightSources.Add("Village03", new List<Vector2>());
        lightSources["Village03"].Add(new Vector2(-0.4f, 2.1f));
        lightSources["Village03"].Add(new Vector2(-5.55f, 0.8f));

        lightSources.Add("Town01", new List<Vector2>());
        lightSources["Town01"].Add(new Vector2(2.5f, 2.8f));
        lightSources["Town01"].Add(new Vector2(-3.2f, 0.5f));
        lightSources["Town01"].Add(new Vector2(2.9f, 1.25f));

        lightSources.Add("Town02", new List<Vector2>());
        lightSources["Town02"].Add(new Vector2(1.6f, -0.1f));
        lightSources["Town02"].Add(new Vector2(-4f, -1.6f));
        lightSources["Town02"].Add(new Vector2(-1.3f, 1.3f));

        lightSources.Add("Town03", new List<Vector2>());
        lightSources["Town03"].Add(new Vector2(6.35f, 1.35f));
        lightSources["Town03"].Add(new Vector2(2.4f, -0.7f));
        lightSources["Town03"].Add(new Vector2(-2.5f, 1.5f));

    }

    //NEW
    public void SwitchOnLights(int provinceID)
    {
        // On night turns, switches on every light of each exposed province, in the campaign only
        // unlocked ones. In daytime nothing happens.
        if (!GameDataManager._gm.IsDay())
        {

            foreach (KeyValuePair<int, List<SettlementLight>> provinceLight in settlementsLights)
            {

                if (ProvinceAccess.pa.IsExposed(provinceLight.Key))
                {

                    // The campaign filter allows only unlocked provinces; sandbox allows every
                    // exposed one.
                    if ((CampaignManager.campaign.IsCampaignActive()) ? (CampaignManager.campaign.ProvinceUnlocked(provinceLight.Key)) : true)
                    {
                        foreach (SettlementLight spl in provinceLight.Value)
                        {
                            spl.SwitchOn();
                        }
                    }

                }
            }
        }
    }

    //NEW
    public void SwitchOffLights(int provinceID)
    {

        // Switches off the lights of exposed provinces, in the campaign only unlocked ones,
        // whatever the time of day. Lights of other provinces are left as they are.
        foreach (KeyValuePair<int, List<SettlementLight>> provinceLight in settlementsLights)
        {

            if (ProvinceAccess.pa.IsExposed(provinceLight.Key))
            {
                if ((CampaignManager.campaign.IsCampaignActive()) ? (CampaignManager.campaign.ProvinceUnlocked(provinceLight.Key)) : true)
                {
                    foreach (SettlementLight spl in provinceLight.Value)
                    {
                        spl.SwitchOff();
                    }
                }
                
            }
        }
    }

    //NEW
    public void RemoveSmoke(int provinceID)
    {

        // GetComponentsInChildren includes the settlement object itself. Every transform among
        // them tagged Smoke is destroyed.
        Transform[] allChildren = provincesSettlements[provinceID].GetComponentsInChildren<Transform>();
        
        int allChildrenCount = allChildren.Count();
        List<int> idsToRemove = new List<int>();

        for (int i = 0; i < allChildrenCount; i++)
        {
            if (allChildren[i].tag == "Smoke")
            {
                idsToRemove.Add(i);
            }
        }

        // Indexes are collected first and destroyed after the scan. Destroy takes effect at the
        // end of the frame.
        foreach (int id in idsToRemove)
        {
            Destroy(allChildren[id].gameObject);
        }

    }

    //NEW
    public void ActivateSmoke(int provinceID)
    {

    }

    //NEW
    public void DeactivateSmoke(int provinceID)
    {

    }

    //NEW
    public void LoadLights()
    {
        // Rebuilds the light table from scratch, attaching one light per offset of each province's
        // sprite base name. Provinces without a settlement get none. It needs lightSources from
        // InitLightSources.
        settlementsLights = new Dictionary<int, List<SettlementLight>>();

        foreach (Province prov in GameDataManager._gm.Provinces().Values)
        {
            // Split('_')[0] drops a _snow suffix, so Town01_snow uses Town01's offsets.
            string settlementName = prov.settlementSpriteName.Split('_')[0];
            if (settlementName != "NoSettlement")
            {
                // lightSources must contain the base name, or the lookup throws
                // KeyNotFoundException.
                foreach (Vector2 position in lightSources[settlementName])
                {
                    AttachLights(prov.provinceID, position);
                }
            }
        }

    }

    /// <summary>
    /// Attaches lights for one province using its current sprite base name.
    /// </summary>
    public void ProvinceLights(int provinceID)
    {
        string settlementName = ProvinceAccess.pa.GetSettlementSpriteName(provinceID).Split('_')[0];
        foreach (Vector2 position in lightSources[settlementName])
        {
            AttachLights(provinceID, position);
        }

    }

    //NEW
    public void RemoveLights()
    {

        // Tells each light to remove itself, then drops the province's entry. Provinces without
        // lights are skipped by the ContainsKey check.
        foreach (Province prov in GameDataManager._gm.Provinces().Values)
        {
            if (settlementsLights.ContainsKey(prov.provinceID))
            {
                foreach (SettlementLight light in settlementsLights[prov.provinceID])
                {
                    light.RemoveLight();
                }

                settlementsLights.Remove(prov.provinceID);
            }
        }
    }

    //NEW
    public void AttachLights(int provinceID, Vector2 position)
    {
        // Instantiates one light prefab under the settlement at the given offset and registers it
        // in settlementsLights. Its starting state follows the same rule as SwitchOnLights: on
        // only at night in exposed, unlocked provinces.
        if (ProvinceAccess.pa.GetSettlementSpriteName(provinceID).Split('_')[0] != "NoSettlement")
        {
            GameObject lightPrefab = Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/SettlementLight");
            GameObject instLight = Instantiate(lightPrefab);

            instLight.transform.SetParent(provincesSettlements[provinceID].transform);
            instLight.transform.localScale = Vector2.one;
            // z -1 in local space moves the light toward the camera, which sits at negative z.
            instLight.transform.localPosition = new Vector3(position.x, position.y, -1);

            SettlementLight settlementLight = instLight.gameObject.GetComponent<SettlementLight>();

            // The first light of a province creates that province's list.
            if (settlementsLights.ContainsKey(provinceID))
            {
                settlementsLights[provinceID].Add(settlementLight);
            }
            else
            {
                settlementsLights.Add(provinceID, new List<SettlementLight>());
                settlementsLights[provinceID].Add(settlementLight);
            }

            if (ProvinceAccess.pa.IsExposed(provinceID))
            {
                if (CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(provinceID) : true)
                {
                    if (!GameDataManager._gm.IsDay())
                    {
                        settlementLight.SwitchOn();
                    }
                    else
                    {
                        settlementLight.SwitchOff();
                    }
                } else
                {
                    settlementLight.SwitchOff();
                }
            } else
            {
                settlementLight.SwitchOff();
            }

        }

    }

    /// <summary>
    /// Switches the lights of exposed, unlocked provinces on or off without checking the time of
    /// day.
    /// </summary>
    public void LightsToggle(bool on)
    {
        foreach (Province prov in GameDataManager._gm.Provinces().Values)
        {
            if (prov.exposed)
            {
                if ((CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(prov.provinceID) : true))
                {
                    if (settlementsLights.ContainsKey(prov.provinceID))
                    {
                        foreach (SettlementLight light in settlementsLights[prov.provinceID])
                        {
                            if (on)
                            {
                                light.SwitchOn();
                            }
                            else
                            {
                                light.SwitchOff();
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Adds 1 to 3 white smoke emitters at offsets from smokeSources, each with random particle
    /// settings. Settlements named NoSettlement get none.
    /// </summary>
    public void AttachSmoke(int provinceID)
    {

        int smkMaxCount = 3; // Set in the workflow to balance
        int smkLength = 3;

        int numberOfSources;

        // The _snow suffix is stripped so snowy variants share offsets with their plain ones.
        string localsName = ProvinceAccess.pa.GetSettlementSpriteName(provinceID).Split('_')[0];

        if (localsName != "NoSettlement")
        {
            GameObject smoke = Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/WhiteSmoke");

            HashSet<int> usedPositions = new HashSet<int>();

            numberOfSources = smokeSources[localsName].Count;

            // The count is capped at the number of sources. Camp01 has one source, so it always
            // gets exactly one emitter; Town01 has seven, so it gets 1 to 3.
            if (numberOfSources < smkMaxCount)
            {
                smkLength = numberOfSources;
            }

            // Range(1, smkLength + 1) makes smkLength itself a possible result.
            int smkAmount = UnityEngine.Random.Range(1, smkLength + 1);

            for (int i = 0; i < smkAmount; i++)
            {
                int randomSource = UnityEngine.Random.Range(0, numberOfSources);
                if (!usedPositions.Contains(randomSource))
                {
                    GameObject sm = Instantiate(smoke, Vector3.zero, Quaternion.identity);
                    sm.transform.parent = provincesSettlements[provinceID].transform;
                    sm.transform.localPosition = new Vector3(smokeSources[localsName][randomSource].x, smokeSources[localsName][randomSource].y, -15);
                    // Each emitter is rotated 270 degrees on X and placed at z -15 relative to the
                    // settlement.
                    sm.transform.Rotate(270, 0, 0);

                    ParticleSystem particles = sm.GetComponent<ParticleSystem>();

                    // The int ranges exclude their maximum: lifetime 5 to 7, size 2 to 3, rotation
                    // 0 to 90. The float speed range includes both ends.
                    int lifeTime = Random.Range(5, 8);
                    float startSpeed = Random.Range(0f, 0.01f);
                    int startSize = Random.Range(2, 4);
                    int rotation = Random.Range(0, 91);

                    particles.startLifetime = lifeTime;
                    particles.startSpeed = startSpeed;
                    particles.startSize = startSize;
                    particles.startRotation = rotation;

                }
                else
                {
                    i--;
                }

            }
        }

    }

    /// <summary>
    /// Pays for and starts construction: stores type and building time on the province and deducts
    /// all four costs at once. Returns false with nothing changed when any cost is not covered.
    /// NewTurnForProvinces counts buildingTime down and calls BuildSettlement.
    /// </summary>
    public bool StartBuildingSettlement(int province, int type)
    {
        if (CheckSettlementCost(type))
        {
            // buildingTime is copied from the type's stats. A value of 3 makes the settlement
            // appear on the third following turn.
            GameDataManager._gm.Provinces()[province].buildingTime = settlementsStats[type].buildingTime;
            GameDataManager._gm.Provinces()[province].settlementUnderConstruction = true;
            GameDataManager._gm.Provinces()[province].settlementTypeUnderConstruction = type;
            GameDataManager._gm.Gold(-settlementsStats[type].goldCost);
            GameDataManager._gm.Wood(-settlementsStats[type].woodCost);
            GameDataManager._gm.Stone(-settlementsStats[type].stoneCost);
            GameDataManager._gm.Iron(-settlementsStats[type].ironCost);
            TacticalGUIManager.tgm.UpdateResources();

            return true;

        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Finishes construction. It redraws the settlement as the new type through InitSettlement,
    /// which also swaps modifiers. It then resets the upgrade flag, marks the settlement as new,
    /// grants experience, spawns fireworks and posts news.
    /// </summary>
    public void BuildSettlement(int province, int type)
    {
        RemoveSmoke(province);
        InitSettlement(province, type, false);
        AttachSmoke(province);
        GameDataManager._gm.Provinces()[province].canUpgradeSettlement = false;
        GameDataManager._gm.Provinces()[province].newSettlement = true;
        // Range(3, 7) grants 3 to 6 experience.
        MainCharacterManager._mcm.AddExperience(Random.Range(3, 7));

        GameObject firecracker = Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/FireWorks");

        // Fireworks spawn 10 units above the settlement and 10 units toward negative z, then are
        // parented to it.
        Vector3 particlesPos = new Vector3(provincesSettlements[province].transform.position.x, provincesSettlements[province].transform.position.y + 10, provincesSettlements[province].transform.position.z - 10);

        GameObject parts = Instantiate(firecracker, particlesPos, Quaternion.identity);
        parts.transform.SetParent(provincesSettlements[province].transform);

        // Achievements are given for types 2 and 5, and campaign score rises by 100 when a score
        // manager exists.
        if ((AchievementsManager._manager != null))
        {

            if (type == 2)
            {
                AchievementsManager._manager.BuildTown();
            }

            if (type == 5)
            {
                AchievementsManager._manager.BuildFortress();
            }
        }

        if (CampaignScoreManager._csm != null)
        {
            CampaignScoreManager._csm.AddToScore(100);
        }

        AddNews(4, province, "Settlement upgraded!", "The settlement in the province of #A has been upgrade to #B", new EffectModifier("settlement", 1), new string[] { ProvinceAccess.pa.GetName(province), ProvinceAccess.pa.GetSettlementName(province) });

    }

    /// <summary>
    /// Copies the seven settlement modifier values onto the province's fields only; unlike
    /// ApplySettlementModifiers, it adds no modifier entries.
    /// </summary>
    public void ApplySettlement(int province, int type)
    {
        GameDataManager._gm.Provinces()[province].settlementAuthorityModifier = settlementsStats[type].settlementAuthorityModifier;
        GameDataManager._gm.Provinces()[province].settlementAttackModifier = settlementsStats[type].settlementAttackModifier;
        GameDataManager._gm.Provinces()[province].settlementDefenseModifier = settlementsStats[type].settlementDefenseModifier;
        GameDataManager._gm.Provinces()[province].settlementGoldModifier = settlementsStats[type].settlementGoldModifier;
        GameDataManager._gm.Provinces()[province].settlementWoodModifier = settlementsStats[type].settlementWoodModifier;
        GameDataManager._gm.Provinces()[province].settlementStoneModifier = settlementsStats[type].settlementStoneModifier;
        GameDataManager._gm.Provinces()[province].settlementIronModifier = settlementsStats[type].settlementIronModifier;
    }

    /// <summary>
    /// Logs name, type, category, description and the four costs of every loaded settlement.
    /// </summary>
    public void DebugSettlements()
    {

        foreach (SettlementClass sett in settlementsStats.Values)
        {
            Debug.Log(sett.name + " - " + sett.type + " - " + sett.category);
            Debug.Log(sett.description);
            Debug.Log("Gold : " + sett.goldCost);
            Debug.Log("Wood : " + sett.woodCost);
            Debug.Log("Stone : " + sett.stoneCost);
            Debug.Log("Iron : " + sett.ironCost);

        }

    }

    /// <summary>
    /// Swaps data only: class, type, sprite name and modifiers. No sprite, smoke or light changes.
    /// The previous type is read first because RemoveSettlementModifiers looks it up in
    /// settlementsStats.
    /// </summary>
    public void NewSettlement(SettlementClass settlement, int province)
    {
        int prevType = ProvinceAccess.pa.GetSettlementType(province);
        GameDataManager._gm.Provinces()[province].settlementClass = settlement;
        GameDataManager._gm.Provinces()[province].settlementType = settlement.type;
        GameDataManager._gm.Provinces()[province].settlementSpriteName = settlement.name;

        RemoveSettlementModifiers(settlementsStats[prevType], province);
        // Removal runs before applying. If the old and new type are the same, the opposite order
        // would strip the modifiers just added.
        ApplySettlementModifiers(settlement, province);

    }

    /// <summary>
    /// It removes the modifiers related to the settlement
    /// </summary>
    /// <param name="settlement">the settlement</param>
    /// <param name="province">the provinceId</param>
    public void RemoveSettlementModifiers(SettlementClass settlement, int province)
    {
        // Removes the seven settlement modifiers keyed (stat, 3, type). This must mirror
        // ApplySettlementModifiers, and the settlement passed must have the type the modifiers
        // were added with.
        Province(province).RemoveModifier(0, 3, settlement.type);
        Province(province).RemoveModifier(1, 3, settlement.type);
        Province(province).RemoveModifier(2, 3, settlement.type);
        Province(province).RemoveModifier(3, 3, settlement.type);
        Province(province).RemoveModifier(4, 3, settlement.type);
        Province(province).RemoveModifier(5, 3, settlement.type);

        //NEW
        Province(province).RemoveModifier(7, 3, settlement.type);
    }
    
    /// <summary>
    /// It adds modifiers related to the settlement
    /// </summary>
    /// <param name="settlement">the settlement</param>
    /// <param name="province">the provinceId</param>
    public void ApplySettlementModifiers(SettlementClass settlement, int province)
    {
        // Sets population bounds and adds seven modifiers keyed (stat, 3, settlement type) for
        // stat ids 0 to 5 and 7, each also copied to a settlement field. Population itself is not
        // clamped to the new bounds here.
        Province(province).populationMin = settlement.minPopulation;
        Province(province).populationMax = settlement.maxPopulation;

        Province(province).settlementGoldModifier = settlement.settlementGoldModifier;
        Province(province).AddModifier(province, 0, 3, settlement.type, settlement.settlementGoldModifier, settlement.name, 1);

        Province(province).settlementWoodModifier = settlement.settlementWoodModifier;
        Province(province).AddModifier(province, 1, 3, settlement.type, settlement.settlementWoodModifier, settlement.name, 1);

        Province(province).settlementStoneModifier = settlement.settlementStoneModifier;
        Province(province).AddModifier(province, 2, 3, settlement.type, settlement.settlementStoneModifier, settlement.name, 1);

        Province(province).settlementIronModifier = settlement.settlementIronModifier;
        Province(province).AddModifier(province, 3, 3, settlement.type, settlement.settlementIronModifier, settlement.name, 1);

        //NEW
        Province(province).settlementAuthorityModifier = settlement.settlementAuthorityModifier;
        Province(province).AddModifier(province, 7, 3, settlement.type, settlement.settlementAuthorityModifier, settlement.name, 1);

        Province(province).settlementAttackModifier = settlement.settlementAttackModifier;
        Province(province).AddModifier(province, 4, 3, settlement.type, settlement.settlementAttackModifier, settlement.name, 1);

        Province(province).settlementDefenseModifier = settlement.settlementDefenseModifier;
        Province(province).AddModifier(province, 5, 3, settlement.type, settlement.settlementDefenseModifier, settlement.name, 1);

    }

    // NEW
    public void InitResearchProduction()
    {
        // Research production is the sum of GetResearch over player-owned provinces (owner 1).
        int res = 0;

        foreach (Province prov in GameDataManager._gm.Provinces().Values)
        {
            if (prov.provinceOwner == 1)
            {
                res = res + ProvinceAccess.pa.GetResearch(prov.provinceID);
            }
        }

        TechnologyManager.techCtrl.SetResearchProduction(res);
    }

    // NEW
    public void UpdateResearchProduction()
    {
        // Night turns only. Empties the points buffer, recomputes production from player
        // provinces, adds it as this turn's points and then advances research.
        if (!GameDataManager._gm.IsDay())
        {

            TechnologyManager.techCtrl.EmptyResearchPointsBuffer();

            int res = 0;

            foreach (Province prov in GameDataManager._gm.Provinces().Values)
            {
                if (prov.provinceOwner == 1)
                {
                    res = res + ProvinceAccess.pa.GetResearch(prov.provinceID);
                }
            }
            TechnologyManager.techCtrl.SetResearchProduction(res);

            TechnologyManager.techCtrl.AddResearchPointsPerTurn(res);

            TechnologyManager.techCtrl.NewTurn();
        }
    }

    /// <summary>
    /// Stores camera data, shows the loading screen when one exists and loads the research scene.
    /// </summary>
    public void ResearchCenter()
    {

        GameDataManager._gm.StoreCameraData();

        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Research center");
        }
        ScenesManager._sm.Load("05_Research", 1f);

    }

    //NEW
    public IEnumerator SecondDialogue()
    {
        // These coroutines open a fixed dialogue after a short delay (0.5 s, or 1 s for
        // IntroduceMegler_Dialog), so the caller can start them and return at once.
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("Ludolf/1_1", 5);
    }

    //NEW
    public IEnumerator ThirdDialogue()
    {
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("Turg/1_2", 0);

    }
    public IEnumerator ThirdDialogue_Lost()
    {
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("Turg/1_2_lost", 0);
    }

    public IEnumerator IntroduceMegler_Dialog()
    {
        yield return new WaitForSeconds(1f);
        DialogueUIManager._manager.OpenDialogue("Turg/1_3", 0);
    }

    public IEnumerator FinalBattleLost()
    {
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("General/5_8", 0);
    }
    public IEnumerator FinalBattleWon()
    {
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("General/5_7", 0);
    }
    //NEW
    public IEnumerator FinalTalkVunstenberg()
    {
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("Mathias/5_9", 0);
    }

    //NEW
    public IEnumerator FinalTalkTurg()
    {
        yield return new WaitForSeconds(0.5f);
        DialogueUIManager._manager.OpenDialogue("Turg/5_10", 0);
    }

    public IEnumerator FinalCutscene()
    {
        yield return new WaitForSeconds(0.5f);
        TacticalGUIManager.tgm.chapterUI.PlayOutro();
    }

    //NEW
    public void TurnForQuelling(int province)
    {

        // Called once per player province each turn; the quell methods below set the same value
        // back to 8 with SetTurnsToQuell.
        ProvinceAccess.pa.UpdateTurnsToQuell(province);

    }

    //NEW
    public void EvaluateRegionStability(int province)
    {

        // Sets the province's chance for rebellious activity to grow, ceil(100 - authority / 1.4 -
        // happiness / 2), then shifts it by governor faction, folk relations and neighbour owners.
        // Authority 70 and happiness 40 give 100 - 50 - 20 = 30.
        int authority = ProvinceAccess.pa.GetAuthority(province);
        int happiness = ProvinceAccess.pa.GetHappiness(province);

        ProvinceAccess.pa.SetRebellionIncreasingChance(province, Mathf.CeilToInt(100 - (authority / 1.4f) - (happiness / 2f)));
        

        // A governor of the "People" faction lowers the chance by 3.
        if (ProvinceAccess.pa.GetGovernor(province) != null && ProvinceAccess.pa.GetGovernor(province).faction == "People")
        {
            ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, -3);
        }

        
        // Relations above 75 give -3, 51 to 75 give -1, below 10 give +3, 10 to 24 give +1, and 25
        // to 50 change nothing.
        if (GameDataManager._gm.Heimer().relationsWithFolks > 75)
        {
            ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, -3);     
        }
        else if (GameDataManager._gm.Heimer().relationsWithFolks > 50)
        {
            ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, -1);
        }
        else if (GameDataManager._gm.Heimer().relationsWithFolks < 10)
        {
            ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, 3);
        }
        else if (GameDataManager._gm.Heimer().relationsWithFolks < 25)
        {
            ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, 1);
        }

        // Tracks ids already counted, so a neighbour listed twice counts only once.
        List<int> closeRebellionCheck = new List<int>(); 

        foreach (int neighborsNeighbor in ProvinceAccess.pa.GetNeighbors(province))
        {

            if (!closeRebellionCheck.Contains(neighborsNeighbor))
            {
                closeRebellionCheck.Add(neighborsNeighbor);

                int owner = ProvinceAccess.pa.GetOwner(neighborsNeighbor);

                // Per neighbour: player-owned -3, owner 0 +1, owner 2 +2, any other owner nothing.
                // Two player neighbours and one owner-2 neighbour lower the chance by 4.
                if (owner == 1)
                {
                    ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, -3);

                }
                else if (owner == 0)
                {
                    ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, 1);
                }
                else if (owner == 2)
                {
                    ProvinceAccess.pa.ChangeRebellionIncreasingChance(province, 2);
                }
            }

        }

    }

    public void CalculateRebellionIncrease(int province)
    {
        // check = roll (0 to 99) - chance + luck. At -5 or less rebellious activity rises, above 0
        // it falls, and from -4 to 0 nothing happens. Chance 30, luck 5 and roll 10 give -15, a
        // rise.
        int activeRebCheck = Random.Range(0, 100) - ProvinceAccess.pa.GetRebellionIncreasingChance(province) + MainCharacterManager._mcm.GetLuck();

        if (activeRebCheck <= -5)
        {
            // The rise is Range(1, max) with max exclusive, so a max of 6 gives 1 to 5.
            ProvinceAccess.pa.SetRebellionIncrease(province, Random.Range(1, ProvinceAccess.pa.GetMaxRebellionIncrease(province)));
            ProvinceAccess.pa.AddToRebelliousActivity(province, ProvinceAccess.pa.GetRebellionIncrease(province));
        }
        else if (activeRebCheck > 0)
        {
            // With authority 50, Range(1, 5) gives 1 to 4, and the +1 makes the drop 2 to 5.
            int rebReduction = Random.Range(1, Mathf.CeilToInt(ProvinceAccess.pa.GetAuthority(province) / 10f)) + 1;
            ProvinceAccess.pa.AddToRebelliousActivity(province, -rebReduction);
        }

    }

    //NEW
    public void CheckRebellionEvent(int province)
    {

        // eventCheck = roll (0 to 99) - (activity - luck) + round(folk relations / 10). Roll 20,
        // activity 60, luck 5 and relations 30 give 20 - 55 + 3 = -32.
        int eventCheck = Random.Range(0, 100) - (ProvinceAccess.pa.GetRebelliousActivity(province)-MainCharacterManager._mcm.GetLuck())+Mathf.RoundToInt(GameDataManager._gm.Heimer().relationsWithFolks/10f);

        int seriousness = -1;

        // A non-negative check clears newEvent for this turn.
        if (eventCheck >= 0)
        {
            Province(province).newEvent = false;
        }
        else
        {

            // A negative check adds an event on 76 rolls in 100 (0 to 75), with the tier set by
            // how low the check went: -1 to -25 low, -26 to -45 medium, -46 to -65 high, below -65
            // critical. The -32 above lands in medium.
            if (Random.Range(0, 100) <= 75)
            {
                if (eventCheck < 0 && eventCheck >= -25)
                {
                    int eventRoll;
                    // Range(0, Count) picks any index in the tier, so the tier list must not be
                    // empty.
                    eventRoll = Random.Range(0, rebelliousEvents[RebelliousLevelType.LOW].Count);
                    seriousness = AddRebelliousEvent(province, rebelliousEvents[RebelliousLevelType.LOW][eventRoll]);
                }
                else if (eventCheck < -25 && eventCheck >= -45)
                {
                    int eventRoll;
                    eventRoll = Random.Range(0, rebelliousEvents[RebelliousLevelType.MEDIUM].Count);
                    seriousness = AddRebelliousEvent(province, rebelliousEvents[RebelliousLevelType.MEDIUM][eventRoll]);
                }
                else if (eventCheck < -45 && eventCheck >= -65)
                {
                    int eventRoll;
                    eventRoll = Random.Range(0, rebelliousEvents[RebelliousLevelType.HIGH].Count);
                    seriousness = AddRebelliousEvent(province, rebelliousEvents[RebelliousLevelType.HIGH][eventRoll]);
                }
                else
                {
                    int eventRoll;
                    eventRoll = Random.Range(0, rebelliousEvents[RebelliousLevelType.CRITICAL].Count);
                    seriousness = AddRebelliousEvent(province, rebelliousEvents[RebelliousLevelType.CRITICAL][eventRoll]);

                }

                // AddRebelliousEvent returns -1 when that event is already running; newEvent and
                // lastEventID then keep their earlier values.
                if (seriousness != -1)
                {
                    Province(province).newEvent = true;
                    Province(province).lastEventID = seriousness;
                }
            }

        }

    }

    //NEW
    public bool ProvinceHasEvent(int province, String eventName)
    {
        // Matches on the event's name, not its id.
        foreach (EventAndDuration var in Province(province).rebelliousEvents.Values)
        {
            if (var.rebEvent.name == eventName)
            {
                return true;
            }
        }

        return false;
    }

    //NEW
    public int AddRebelliousEvent(int province, RebelliousEvent ev)
    {
        // One instance per event template per province. eventsHappening holds template eventIDs
        // and blocks a second copy until the running one ends or is prevented.
        if (Province(province).eventsHappening.Contains(ev.eventID))
        {
            return -1;
        }
        
        Province(province).eventsHappening.Add(ev.eventID);

        // The pool entry is cloned, and the clone is what the province stores and changes. Its ID
        // is (int)Time.time plus a random 0 to 99999, used as the key in rebelliousEvents and in
        // the event's modifier keys.
        RebelliousEvent randomRebEvent = new RebelliousEvent();
        randomRebEvent.Clone(ev);
        randomRebEvent.ID = (int)Time.time + Random.Range(0, 100000);

        foreach (EffectModifier evEffect in randomRebEvent.effects)
        {
            switch (evEffect.effectName)
            {
                // Only a "duration" effect registers the event in rebelliousEvents, with that
                // value as its countdown and activated false; the next NewTurnForProvinceEvents
                // starts it.
                case "duration":
                    int val = evEffect.effectValue;
                    randomRebEvent.duration = val;
                    randomRebEvent.activated = false;
                    Province(province).rebelliousEvents.Add(randomRebEvent.ID, new EventAndDuration(val, randomRebEvent));
                    break;
                default:
                    break;
            }
        }

        // The clone's ID is returned even when no duration effect registered it.
        return randomRebEvent.ID;
    }

    //NEW
    public void NewTurnForProvinceEvents(int province)
    {
        // Advances every event in a province. A new event applies its one-time effects and is
        // activated; an active one counts down and ends once its countdown drops below zero, and
        // its modifiers are then removed. Removal and countdown wait until after the loop because
        // the dictionary cannot change while foreach walks it.
        List<int> toDelete = new List<int>();
        List<int> toDecrease = new List<int>();

        // Per-turn modifiers are reset before events add theirs.
        Province(province).ResetTurnMods();

        foreach (int ev in Province(province).rebelliousEvents.Keys)
        {

            KeyValuePair<int, RebelliousEvent> rebellion;

            // The countdown is read as stored for a new event and one lower for an active one.
            // With duration 2, the first turn reads 2 and activates, the second reads 0 and
            // continues, and the third reads -1 and ends, so the effects last two turns.
            if (!Province(province).rebelliousEvents[ev].rebEvent.activated)
            {

                rebellion = new KeyValuePair<int, RebelliousEvent>(Province(province).rebelliousEvents[ev].duration, Province(province).rebelliousEvents[ev].rebEvent);
            }
            else
            {
                rebellion = new KeyValuePair<int, RebelliousEvent>(Province(province).rebelliousEvents[ev].duration - 1, Province(province).rebelliousEvents[ev].rebEvent);

            }

            // Below zero means over: news is posted, the template id is freed, the activity
            // counter drops and the modifiers are removed.
            if (rebellion.Key < 0)
            {

                RebelliousEvent rebEv = rebellion.Value;

                AddNews(1, "#A is over", new string[] { rebEv.name }, "#A is now over in the province of #B", province, new string[] { rebEv.name, ProvinceAccess.pa.GetName(province) });

                Province(province).eventsHappening.Remove(rebEv.eventID);

                toDelete.Add(ev);

                // activeEvents drops here on end and rises on activation below, so it counts
                // events that have been activated and not yet ended.
                Province(province).activeEvents--;

                RemoveEventEffects(rebEv, province);

            }
            else
            {

                RebelliousEvent rebEv = rebellion.Value;
                // The EventAndDuration countdown drops once after the loop; rebEv.duration, the
                // event's own copy, drops only on turns after activation.
                toDecrease.Add(ev);
                
                if (rebEv.activated)
                {
                    rebEv.duration--;
                }

                // Modifier effects are added only on the activation turn, keyed (stat, 0, event
                // ID) so RemoveEventEffects can find them. Asset destruction, riots and the
                // governor attempt also fire only then, and "resources" applies its value to stats
                // 1, 2 and 3 together.
                foreach (EffectModifier evEffect in rebEv.effects)
                {
                    switch (evEffect.effectName)
                    {
                        case "authority":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 7, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "food":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 11, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "happiness":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 9, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "rebellious_activity":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 8, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "resources":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 1, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            Province(province).AddModifier(province, 2, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            Province(province).AddModifier(province, 3, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "research":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 12, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "wood_production":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 1, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "stone_production":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 2, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "iron_production":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 3, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        case "gold":
                            if (rebEv.activated)
                            {
                                break;
                            }
                            Province(province).AddModifier(province, 0, 0, rebEv.ID, evEffect.effectValue, rebEv.name,1);
                            break;
                        // Asset effects destroy a named asset; "destruction" destroys effectValue
                        // random assets.
                        case "laboratory":
                            if (!rebEv.activated)
                            {
                                Province(province).DestroySpecificAsset("Laboratory",-1);
                            }
                            break;

                        case "destruction":
                            if (!rebEv.activated)
                            {
                                Province(province).DestroyRandomAssets(evEffect.effectValue);
                            }
                            break;
                        case "logging_camp":
                            if (!rebEv.activated)
                            {

                                Province(province).DestroySpecificAsset("Logging Camp",-1);
                            }
                            break;
                        case "quarry":
                            if (!rebEv.activated)
                            {
                                Province(province).DestroySpecificAsset("Quarry",-1);
                            }
                            break;
                        case "iron_mine":
                            if (!rebEv.activated)
                            {
                                Province(province).DestroySpecificAsset("Iron Mine",-1);
                            }
                            break;
                        case "combat":
                            if (!rebEv.activated)
                            {
                                // asm.StartRiot is called once, on activation.
                                asm.StartRiot(province);
                            }
                            break;

                        // With no governor id, a lucky-escape note is posted. Otherwise
                        // TryAndHangGovernor decides between a hanging and an escape, and each
                        // outcome is reported as news with the event attached.
                        case "governor":
                            if (!rebEv.activated && ProvinceAccess.pa.GetGovernor(province)!=null)
                            {
                                if (Province(province).governorID == -1)
                                {
                                    AddNews(1, "No governor to hang", new string[] { }, "The rebels wanted to hang our governor in #A, but luckily couldn't find any!", province, rebEv, new string[] { ProvinceAccess.pa.GetName(province)});
                                }
                                else if(officerManager.TryAndHangGovernor(ProvinceAccess.pa.GetGovernor(province)))
                                {
                                    AddNews(1, "The governor was hanged in #A", new string[] {ProvinceAccess.pa.GetName(province) }, "A promising political career ends here.", province, rebEv, new string[] {});
                                }
                                else
                                {
                                    AddNews(1, "Governor escaped the gallows in #A", new string[] { ProvinceAccess.pa.GetName(province) }, "Governor in now safe in our headquarters.", province, rebEv, new string[] { });
                                }
                                
                            }
                            break;

                        default:
                            break;
                    }

                }

                // Activation news is posted once, after the effects, and the activated flag keeps
                // the one-time effects from repeating.
                if (!rebEv.activated)
                {
                    AddNews(1, rebEv.name, new string [] {}, "#A began in the province of #B", province, rebEv, new string[] { rebEv.name,ProvinceAccess.pa.GetName(province) });
                    rebEv.activated = true;
                    Province(province).activeEvents++;
                }

            }

        }

        foreach (int toDel in toDelete)
        {
            Province(province).rebelliousEvents.Remove(toDel);
        }

        // Runs after the removals. An id is in toDecrease or toDelete, never both, so every key
        // here still exists.
        foreach (int toDecr in toDecrease)
        {
            Province(province).rebelliousEvents[toDecr].duration--;
        }

    }

    //NEW
    public void RemoveEventEffects(RebelliousEvent ev, int province)
    {
        // Removes every modifier the activation added, using the same (stat, 0, event ID) keys.
        // "combat", "governor" and asset effects have nothing to undo.
        foreach (EffectModifier evEffect in ev.effects)
        {
            switch (evEffect.effectName)
            {
                case "authority":
                    Province(province).RemoveModifier(7, 0, ev.ID);
                    break;
                case "food":
                    Province(province).RemoveModifier(11, 0, ev.ID);
                    break;
                case "happiness":
                    Province(province).RemoveModifier(9, 0, ev.ID);
                    break;
                case "rebellious_activity":
                    Province(province).RemoveModifier(8, 0, ev.ID);
                    break;
                case "resources":
                    Province(province).RemoveModifier(1, 0, ev.ID);
                    Province(province).RemoveModifier(2, 0, ev.ID);
                    Province(province).RemoveModifier(3, 0, ev.ID);
                    break;
                case "research":
                    Province(province).RemoveModifier(12, 0, ev.ID);
                    break;

                case "wood_production":
                    Province(province).RemoveModifier(1, 0, ev.ID);
                    break;
                case "stone_production":
                    Province(province).RemoveModifier(2, 0, ev.ID);
                    break;
                case "iron_production":
                    Province(province).RemoveModifier(3, 0, ev.ID);
                    break;
                case "gold":
                    Province(province).RemoveModifier(0, 0, ev.ID);
                    break;
                case "combat":
                    break;
                case "governor":
                    break;

                default:
                    break;
            }
            // Set inside the loop, so an event with no effects is not marked over here.
            ev.isOver = true;
        }
    }

    //NEW
    public void AddNews(int cat, string title, string news, params string[] newsValues)
    {
        // The title is stored as given, untranslated. The text is translated and its #A to #D
        // placeholders are replaced, in order, by the translated values. Values past the fourth
        // are ignored, and a missing value leaves its placeholder in the text.
        News nN = new News();
        nN.newsTitle = title;
        nN.category = cat;
        // Global: not tied to a province.
        nN.global = true;
        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;
        // Stored under its category; BlinkingNews flags the news button.
        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);
    }

    //NEW
    public void AddNews(int cat, string title, string[] titleValues, string news, params string[] newsValues)
    {
        // Translates the title and fills its #A to #D from titleValues, then does the same for the
        // text with newsValues. The news is global.
        News nN = new News();

        string localize0 = LocalizationManager.GetTranslation(title);

        if (titleValues.Length != 0)
        {
            for (int i = 0; i < titleValues.Length; i++)
            {
                if (i == 0)
                {
                    localize0 = Regex.Replace(localize0, "#A", LocalizationManager.GetTranslation(titleValues[0]));
                }

                if (i == 1)
                {
                    localize0 = Regex.Replace(localize0, "#B", LocalizationManager.GetTranslation(titleValues[1]));
                }

                if (i == 2)
                {
                    localize0 = Regex.Replace(localize0, "#C", LocalizationManager.GetTranslation(titleValues[2]));
                }

                if (i == 3)
                {
                    localize0 = Regex.Replace(localize0, "#D", LocalizationManager.GetTranslation(titleValues[3]));
                }
            }
        }

        nN.newsTitle = localize0;
        nN.category = cat;
        nN.global = true;

        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;
        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);

    }
    //NEW
    public void AddNews(int cat, int province, string title, string news, string[] newsValues)
    {
        // Province-scoped news with a raw, untranslated title.
        News nN = new News();
        nN.province = province;
        nN.newsTitle = title;
        nN.category = cat;
        nN.global = false;

        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;
        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);
    }
    //NEW
    public void AddNews(int cat, int province, string title, string news, EffectModifier mod, string[] newsValues)
    {
        News nN = new News();
        nN.province = province;
        nN.newsTitle = title;
        nN.category = cat;
        nN.global = false;
        // Carries one effect modifier along with the news.
        nN.modifiers.Add(mod);
        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;
        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);

    }

    //NEW
    public void AddNews(int cat, string title, string news, int province, params string[] newsValues)
    {
        // Province-scoped counterpart of the first overload.
        News nN = new News();
        nN.newsTitle = title;
        nN.category = cat;
        nN.global = false;
        nN.province = province;

        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;
        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);
    }

    //NEW
    public void AddNews(int cat, string title, string[] titleValues, string news, int province, string[] newsValues)
    {
        // Both title and text are translated and filled; the news is province-scoped.
        News nN = new News();

        string localize0 = LocalizationManager.GetTranslation(title);

        if (titleValues.Length != 0)
        {
            for (int i = 0; i < titleValues.Length; i++)
            {
                if (i == 0)
                {
                    localize0 = Regex.Replace(localize0, "#A", LocalizationManager.GetTranslation(titleValues[0]));
                }

                if (i == 1)
                {
                    localize0 = Regex.Replace(localize0, "#B", LocalizationManager.GetTranslation(titleValues[1]));
                }

                if (i == 2)
                {
                    localize0 = Regex.Replace(localize0, "#C", LocalizationManager.GetTranslation(titleValues[2]));
                }

                if (i == 3)
                {
                    localize0 = Regex.Replace(localize0, "#D", LocalizationManager.GetTranslation(titleValues[3]));
                }
            }
        }

        nN.newsTitle = localize0;
        nN.category = cat;
        nN.global = false;
        nN.province = province;

        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;
        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);
    }

    //NEW
    public void AddNews(int cat, string title, string[] titleValues, string news, int province, RebelliousEvent reb, string[] newsValues)
    {
        // Attaches the rebellious event and copies all of its effects into the news modifiers.
        News nN = new News();

        string localize0 = LocalizationManager.GetTranslation(title);

        if (titleValues.Length != 0)
        {
            for (int i = 0; i < titleValues.Length; i++)
            {
                if (i == 0)
                {
                    localize0 = Regex.Replace(localize0, "#A", LocalizationManager.GetTranslation(titleValues[0]));
                }

                if (i == 1)
                {
                    localize0 = Regex.Replace(localize0, "#B", LocalizationManager.GetTranslation(titleValues[1]));
                }

                if (i == 2)
                {
                    localize0 = Regex.Replace(localize0, "#C", LocalizationManager.GetTranslation(titleValues[2]));
                }

                if (i == 3)
                {
                    localize0 = Regex.Replace(localize0, "#D", LocalizationManager.GetTranslation(titleValues[3]));
                }
            }
        }

        nN.newsTitle = localize0;
        nN.category = cat;
        nN.global = false;
        nN.province = province;

        if (reb != null)
        {
            nN.rebEv = reb;
        }

        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;

        // reb.effects is read here, so callers must pass a non-null event.
        foreach (EffectModifier eff in reb.effects)
        {
            nN.modifiers.Add(eff);
        }

        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);
    }
    //NEW
    public void AddNews(int cat, string title, string[] titleValues, string news, bool globaly, int province, RandomEvent rev, params string[] newsValues)
    {
        // Random-event version. The caller picks global or province scope, and the event's effects
        // are copied the same way, so a non-null event is needed.
        News nN = new News();

        string localize0 = LocalizationManager.GetTranslation(title);

        if (titleValues.Length != 0)
        {
            for (int i = 0; i < titleValues.Length; i++)
            {
                if (i == 0)
                {
                    localize0 = Regex.Replace(localize0, "#A", LocalizationManager.GetTranslation(titleValues[0]));
                }

                if (i == 1)
                {
                    localize0 = Regex.Replace(localize0, "#B", LocalizationManager.GetTranslation(titleValues[1]));
                }

                if (i == 2)
                {
                    localize0 = Regex.Replace(localize0, "#C", LocalizationManager.GetTranslation(titleValues[2]));
                }

                if (i == 3)
                {
                    localize0 = Regex.Replace(localize0, "#D", LocalizationManager.GetTranslation(titleValues[3]));
                }
            }
        }

        nN.newsTitle = localize0;
        nN.category = cat;
        nN.global = globaly;
        nN.province = province;

        if (rev != null)
        {
            nN.ranEv = rev;
        }

        string localize1 = LocalizationManager.GetTranslation(news);

        if (newsValues.Length != 0)
        {
            for (int i = 0; i < newsValues.Length; i++)
            {
                if (i == 0)
                {
                    localize1 = Regex.Replace(localize1, "#A", LocalizationManager.GetTranslation(newsValues[0]));
                }

                if (i == 1)
                {
                    localize1 = Regex.Replace(localize1, "#B", LocalizationManager.GetTranslation(newsValues[1]));
                }

                if (i == 2)
                {
                    localize1 = Regex.Replace(localize1, "#C", LocalizationManager.GetTranslation(newsValues[2]));
                }

                if (i == 3)
                {
                    localize1 = Regex.Replace(localize1, "#D", LocalizationManager.GetTranslation(newsValues[3]));
                }
            }
        }

        nN.newsText = localize1;

        foreach (EffectModifier eff in rev.effects)
        {
            nN.modifiers.Add(eff);
        }

        GameDataManager._gm.AddNews(new KeyValuePairIntNews(cat, nN));
        TacticalGUIManager.tgm.BlinkingNews(true);
    }

    /// <summary>
    /// Clears espionage news and the news list; NewTurn calls this first.
    /// </summary>
    public void ClearNews()
    {
        MainMapData._dataStorage.espionageNews.Clear();
        GameDataManager._gm.ClearNews();
    }

    //NEW 
    public void GenerateRebelliousEvent(int province, int seriousness)
    {

        // Picks a random event of the given tier (0 low to 3 critical) and flags it as new, like
        // CheckRebellionEvent. A duplicate returns -1 and changes nothing.
        int eventRoll;
        eventRoll = Random.Range(0, rebelliousEvents[seriousness].Count);
        int evID = AddRebelliousEvent(province, rebelliousEvents[seriousness][eventRoll]);
        if (evID != -1)
        {
            Province(province).newEvent = true;
            Province(province).lastEventID = evID;
        }

    }

    // NEW
    public bool QuellProvinceRebellionSoft(int province)
    {

        // Soft quelling applies only below 50 rebellious activity. At 50 or more it returns false
        // without cost, cooldown or roll.
        if (ProvinceAccess.pa.GetRebelliousActivity(province) < 50)
        {
            ProvinceAccess.pa.SetTurnsToQuell(province, 8);

            // Succeeds when a roll of 0 to 99 is at most empathy + luck + happiness / 10, where
            // the integer division turns 47 into 4. Both outcomes cost 200 gold.
            if (Random.Range(0, 100) <= MainCharacterManager._mcm.GetEmpathy() + MainCharacterManager._mcm.GetLuck() + Mathf.CeilToInt(ProvinceAccess.pa.GetHappiness(province) / 10))
            {
                // Success raises happiness and folk relations and lowers activity and army and
                // crown relations, all scaled by the difficulty helpers.
                GameDataManager._gm.Gold(-200);
                TacticalGUIManager.tgm.UpdateResources();
                ProvinceAccess.pa.AddToHappiness(province, PositiveEffect(5));
                ProvinceAccess.pa.AddToRebelliousActivity(province, PositiveEffect(-5));
                MainCharacterManager._mcm.ModifyRelationsArmy(NegativeEffect(-5));
                MainCharacterManager._mcm.ModifyRelationsCrown(NegativeEffect(-5));
                MainCharacterManager._mcm.ModifyRelationsFolks(PositiveEffect(3 ));
                MainCharacterManager._mcm.AddExperience(Random.Range(2, 5));
                if (CampaignScoreManager._csm != null)
                {
                    CampaignScoreManager._csm.AddToScore(100);
                }
                return true;
            }
            else
            {
                MainCharacterManager._mcm.ModifyRelationsArmy(NegativeEffect(-2));
                ProvinceAccess.pa.AddToRebelliousActivity(province, NegativeEffect(10));
                GameDataManager._gm.Gold(-200);
                TacticalGUIManager.tgm.UpdateResources();
                // On failure, rolls 0 to 20 (21 in 100) spawn a low-tier event.
                if (Random.Range(0, 100) <= 20)
                {
                    GenerateRebelliousEvent(province, 0);
                }
                //Lost Battle
                MainCharacterManager._mcm.AddExperience(1);
                return false;
            }

        }

        return false;
    }

    /// <summary>
    /// Always sets the value to 8, then rolls against leadership + luck + authority / 10. Success
    /// raises authority and lowers activity at the cost of happiness and crown and folk relations.
    /// Failure raises activity and has a 26 in 100 chance of a low or medium event from Range(0,
    /// 2).
    /// </summary>
    public bool QuellProvinceRebellionIntermediate(int province)
    {
        int rand = Random.Range(0, 100);
        ProvinceAccess.pa.SetTurnsToQuell(province, 8);

        if (rand <= MainCharacterManager._mcm.GetLeadership() + MainCharacterManager._mcm.GetLuck() + Mathf.CeilToInt(ProvinceAccess.pa.GetAuthority(province) / 10))
        {
            //Success
            ProvinceAccess.pa.AddToHappiness(province, NegativeEffect(-5));
            ProvinceAccess.pa.AddToAuthority(province, PositiveEffect(5));
            ProvinceAccess.pa.AddToRebelliousActivity(province, PositiveEffect(-10));
            MainCharacterManager._mcm.ModifyRelationsArmy(5);
            MainCharacterManager._mcm.ModifyRelationsCrown(NegativeEffect(-5));
            MainCharacterManager._mcm.ModifyRelationsFolks(NegativeEffect(-5));
            MainCharacterManager._mcm.AddExperience(Random.Range(2, 5));
            if (CampaignScoreManager._csm != null)
            {
                CampaignScoreManager._csm.AddToScore(100);
            }

            return true;
        }
        else
        {
            //Lost Battle
            ProvinceAccess.pa.AddToHappiness(province, NegativeEffect(-5));
            MainCharacterManager._mcm.ModifyRelationsFolks(-5);
            ProvinceAccess.pa.AddToRebelliousActivity(province, NegativeEffect(15));
            if (Random.Range(0, 100) <= 25)
            {
                GenerateRebelliousEvent(province, Random.Range(0, 2));
            }
            MainCharacterManager._mcm.AddExperience(1);

            return false;
        }
    }

    /// <summary>
    /// Sets the quell value and grants experience before the attack on the player's own province
    /// starts.
    /// </summary>
    public void QuellProvinceRebellionHard(int province)
    {
        ProvinceAccess.pa.SetTurnsToQuell(province, 8);

        MainCharacterManager._mcm.AddExperience(1);

        asm.AttackYourOwnProvince(province, false);
    }

    //NEW
    public void BackFromQuellingBattle(int province, bool victory)
    {
        // Applies the result of a quelling battle. Victory trades happiness and folk relations for
        // authority, lower activity and better army and crown relations. Defeat costs happiness
        // and folk relations, raises activity, and has a 51 in 100 chance of an event of tier 1 or
        // 2 from Range(1, 3).
        if (victory)
        {
            ProvinceAccess.pa.AddToHappiness(province, NegativeEffect(-10));
            ProvinceAccess.pa.AddToAuthority(province, PositiveEffect(10));
            ProvinceAccess.pa.AddToRebelliousActivity(province, PositiveEffect(-15));
            MainCharacterManager._mcm.ModifyRelationsArmy(PositiveEffect(8));
            MainCharacterManager._mcm.ModifyRelationsCrown(PositiveEffect(8));
            MainCharacterManager._mcm.ModifyRelationsFolks(NegativeEffect(-5));
            MainCharacterManager._mcm.AddExperience(Random.Range(1, 3));
            if (CampaignScoreManager._csm != null)
            {
                CampaignScoreManager._csm.AddToScore(100);
            }

        }
        else
        {
            ProvinceAccess.pa.AddToHappiness(province, NegativeEffect(-10));
            ProvinceAccess.pa.AddToRebelliousActivity(province, NegativeEffect(10));
            MainCharacterManager._mcm.ModifyRelationsFolks(-10);
            if (Random.Range(0, 100) <= 50)
            {
                GenerateRebelliousEvent(province, Random.Range(1, 3));
            }

        }
    }

    //NEW
    public void CheckIfSandboxConqueredAll()
    {
        // The sandbox achievement needs 26 or more player provinces.
        if(GameDataManager._gm.PlayerProvinces().Count >= 26)
        {
            if ((AchievementsManager._manager != null))
            {
                AchievementsManager._manager.ConquerAllMapSandbox();
            }
        }

    }

    /// <summary>
    /// Returns troops or scouts whose actions no longer exist. A province with troops out that is
    /// attacking but has no unfinished friendly military action gets its military restored. A
    /// province with scouts out that is scouting but has no scouting action gets its scouts
    /// restored.
    /// </summary>
    public void CheckTroopsAndScouts()
    {

        foreach (int prID in GameDataManager._gm.PlayerProvinces())
        {
            if (GameDataManager._gm.Provinces()[prID].hasTroopsOut)
            {
                bool keepChecking = false;

                // An unfinished friendly action is military, not hostile and not ready.
                if (GameDataManager._gm.GetProvince(prID).attacking)
                {
                    foreach (int action in GameDataManager._gm.GetProvince(prID).ongoingActions)
                    {
                        AttackScoutAction act = GameDataManager._gm.GetAction(action);

                        // An action that cannot be read, such as a null returned by GetAction, is
                        // skipped and does not keep the troops out.
                        try
                        {
                            if (act.type == ScoutModel.ActionType.MILITARY && !act.hostile && !act.ready)
                            {
                                keepChecking = true;
                            }
                        }
                        catch (Exception e)
                        {

                        }

                    }

                    if (!keepChecking)
                    {

                        GameDataManager._gm.GetProvince(prID).RestoreMilitaryEmergency();

                    }

                }

            }

            if (GameDataManager._gm.Provinces()[prID].hasScoutsOut)
            {
                bool keepChecking = false;

                if (GameDataManager._gm.GetProvince(prID).scouting)
                {

                    foreach (int action in GameDataManager._gm.GetProvince(prID).ongoingActions)
                    {
                        AttackScoutAction act = GameDataManager._gm.GetAction(action);

                        try
                        {
                            // Any scouting action, ready or not, keeps the scouts out.
                            if (act.type == ScoutModel.ActionType.SCOUTING)
                            {
                                keepChecking = true;

                            }
                        }
                        catch (Exception e)
                        {

                        }

                    }

                    if (!keepChecking)
                    {

                        GameDataManager._gm.GetProvince(prID).RestoreScoutsEmergency();
                    }

                }
            }

        }

    }

    /// <summary>
    /// Destroys the persistent managers, the UI and this manager before leaving the map. Destroy is
    /// deferred to the end of the frame, so code after this call still runs.
    /// </summary>
    public void CloseAllAndExit()
    {
        Destroy(handlersObject);
        Destroy(persistentUIObjects);

        Destroy(GameDataManager._gm.gameObject);
        Destroy(CampaignManager.campaign.gameObject);

        Destroy(TechnologyManager.techCtrl.gameObject);

        Destroy(this.gameObject);

    }

    /// <summary>
    /// Shortcut for GameDataManager's province lookup, used throughout this class.
    /// </summary>
    public Province Province(int province)
    {
        return GameDataManager._gm.GetProvince(province);
    }

    /// <summary>
    /// Saves, shows the loading screen when one exists, destroys the persistent objects and loads
    /// the main menu scene. Saving runs first, while GameDataManager is still in place.
    /// </summary>
    public void ReturnToMainMenu()
    {
        GameDataManager._gm.SaveGameData();

        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Return to Main menu");
        }
        CloseAllAndExit();
        ScenesManager._sm.Load("01_MainMenu", 1f);
    }

    /// <summary>
    /// Saves before quitting.
    /// </summary>
    public void ExitGame()
    {
        GameDataManager._gm.SaveGameData();
        Application.Quit();
    }

    /// <summary>
    /// Checks every frame for a return from battle. The flag is cleared right after saving, so this
    /// block runs once per battle.
    /// </summary>
    private void Update()
    {
        /* Save when coming from battle */
        if (GameDataManager._gm.ComingFromBattle())
        {
            if (SaveLoadManager._slm != null)
            {
                GameDataManager._gm.SaveGameData();
            }

            GameDataManager._gm.ComingFromBattle(false);

            // The first tutorial battle in the campaign only triggers a won or lost dialogue;
            // every other battle goes through BattleResults.
            if (CampaignManager.campaign.IsCampaignActive() && GameDataManager._gm.IsFirstTutorial())
            {
                GameDataManager._gm.IsFirstTutorial(false);
                if (GameDataManager._gm.CurrentBattle().victory != (int)BattleOutcome.PLAYERDEFEAT)
                {
                    StartCoroutine(ThirdDialogue());
                }
                else
                {
                    StartCoroutine(ThirdDialogue_Lost());
                }

            }
            else
            {
                asm.BattleResults();
            }

            if (CampaignManager.campaign.IsCampaignActive())
            {

                // Campaign dialogues triggered by the number of player provinces or by the
                // defending province of the last battle, each guarded by a campaign flag.
                if (GameDataManager._gm.PlayerProvinces().Count == 3 && CampaignManager.campaign.FirstDialogBaron())
                {
                    CampaignManager.campaign.FirstDialogBaronDone();
                    DialogueUIManager._manager.OpenDialogue("Baron/1_6", 0);
                }

                // A follow-up is scheduled 4 to 6 turns ahead by Range(4, 7).
                if (GameDataManager._gm.CurrentBattle().defendingProvince == 16 && !CampaignManager.campaign.FirstDialogWithGriselda())
                {
                    DialogueUIManager._manager.OpenDialogue("Griselda/2_3", 0);
                    CampaignManager.campaign.FirstDialogWithGriseldaDone();
                    CampaignManager.campaign.TurnDialogAboutGriselda(GameDataManager._gm.GetCurrentTurn() + Random.Range(4, 7));
                }

                if (GameDataManager._gm.CurrentBattle().defendingProvince == 17 && !CampaignManager.campaign.DialogAboutGliders())
                {
                    DialogueUIManager._manager.OpenDialogue("Mathias/2_9", 0);
                    CampaignManager.campaign.DialogAboutGlidersDone();
                    // A follow-up is scheduled 5 to 7 turns ahead by Range(5, 8).
                    CampaignManager.campaign.TurnDialogWithGeneral(GameDataManager._gm.GetCurrentTurn() + Random.Range(5, 8));
                }

                if (GameDataManager._gm.CurrentBattle().defendingProvince == 18 || GameDataManager._gm.CurrentBattle().defendingProvince == 19)
                {
                    if (CampaignManager.campaign.DialogAboutTanks())
                    {
                        // tcId is the turn number within the chapter that starts at
                        // chapterTurnZero[4]. If that turn already has a dialogue, this one is
                        // pushed to the next turn instead of opening now.
                        int tcId = GameDataManager._gm.GetCurrentTurn() - CampaignManager.campaign._data.chapterTurnZero[4];

                        if (CampaignManager.campaign._data.turnsWithDialogs_ChapterFive.Contains(tcId))
                        {
                            CampaignManager.campaign._data.turnsWithDialogs_ChapterFive.Add(tcId + 1);
                            CampaignManager.campaign._data.turnDialogAboutTanks = tcId + 1;
                        }
                        else
                        {
                            DialogueUIManager._manager.OpenDialogue("Mathias/5_1", 0);
                            CampaignManager.campaign.DialogAboutTanksDone();
                        }

                    }
                }

                if (GameDataManager._gm.CurrentBattle().defendingProvince == 21 && !CampaignManager.campaign.RumpiltzOccupied())
                {
                    int tcId = GameDataManager._gm.GetCurrentTurn() - CampaignManager.campaign._data.chapterTurnZero[4];

                    // Same one-turn postponement as above when the current chapter turn already
                    // holds a dialogue.
                    if (CampaignManager.campaign._data.turnsWithDialogs_ChapterFive.Contains(tcId))
                    {
                        CampaignManager.campaign._data.turnsWithDialogs_ChapterFive.Add(tcId + 1);
                        CampaignManager.campaign._data.turnDialogAboutSabotage = tcId + 1;
                    }
                    else
                    {
                        DialogueUIManager._manager.OpenDialogue("Mathias/5_1_bis", 0);
                        CampaignManager.campaign.RumpiltzOccupiedDone();
                        CampaignManager.campaign.MetTank();
                        AddNews(3, "New Chapter objective added", "Look at the objectives panel for more details", new string[] { });
                    }

                }

                // Final battle: campaign completion is recorded whatever the outcome. A victory
                // adds the win and, depending on campaign flags, the Invictus and BardsSong
                // achievements, and each outcome starts its closing dialogue.
                if (GameDataManager._gm.CurrentBattle().defendingProvince == 25)
                {
                    if ((AchievementsManager._manager != null))
                    {
                        AchievementsManager._manager.FinishCampaign(Difficulty.diff.chosenDifficulty);
                    }

                    if (GameDataManager._gm.CurrentBattle().victory == (int)BattleOutcome.PLAYERVICTORY)
                    {
                        
                        if ((AchievementsManager._manager != null))
                        {
                            AchievementsManager._manager.WinFinalBattle();

                            if (CampaignManager.campaign._data.invictus)
                            {
                                AchievementsManager._manager.Invictus();
                            }

                            if (CampaignManager.campaign._data.unskipped)
                            {
                                AchievementsManager._manager.BardsSong();
                            }
                        }

                        StartCoroutine(FinalBattleWon());
                    }
                    else
                    {
                        StartCoroutine(FinalBattleLost());
                    }
                }
            }

        }
    }

    /// <summary>
    /// Scales a value by the difficulty's negativeImpact percent and rounds up. 10 with 20 percent
    /// gives 12; -5 with 10 percent gives -5.5, which rounds up to -5.
    /// </summary>
    public int NegativeEffect(int value)
    {
        return Mathf.CeilToInt(value * (1f + Difficulty.diff.mods.negativeImpact / 100f));
    }

    /// <summary>
    /// Same rule with positiveImpact: 5 with 10 percent gives 5.5, rounded up to 6.
    /// </summary>
    public int PositiveEffect(int value)
    {
        return Mathf.CeilToInt(value * (1f + Difficulty.diff.mods.positiveImpact / 100f));
    }
}
