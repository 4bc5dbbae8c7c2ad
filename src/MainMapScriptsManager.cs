using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sets up every main map manager and script in three passes from Start, raising an event after
/// each pass so listeners can act once the previous stage is complete.
/// </summary>
public class MainMapScriptsManager : MonoBehaviour
{
    //Managers
    public GameSettings _gs = null;                         //This object holds the settings for the game.
    public GameDataManager _gdm = null;                     //This object holds information about the game. 
    public PersistencyManager _pm = null;
    public BordersManager _bm = null;
    public Difficulty dm = null;                            //This object holds the information about the difficulty.
    public Ico _i = null;
    public MainCharacterManager _mcm = null;

    //Scripts
    public ProvinceAccess pa = null;
    public MainMapScriptsManager sm = null;
    public MouserPointerHandler mph = null;
    public AttackPathsManager apm = null;
    public ProvincesLabelsUI pl = null;
    public PlayerManager pm = null;
    public TacticalMapManager tmm = null;
    public TacticalGUIManager tgm = null;
    public AttackScoutingManager asm = null;
    public DialogBoxUI dbUI = null;
    public MainMapTooltip mmttp = null;
    public MainMapCostTooltip mmcttp = null;
    public ViewSettlementPanel vsp = null;
    public MilitaryLabelsManager mlm = null;
    public DialogueUIManager dUI = null;
    public HeimerPanelUI hUI = null;
    public RandomEventsManager rem = null;
    public CampaignManager cm = null;
    public MainMapData mmd = null;
    public GeoManager gm = null;
    public ProvinceSpritesManager psm = null;
    public TacticalMouseManager tmsm = null;
    public MainMapTutorial mmt = null;
    public XMLsManager _xmlm = null;
    public BattleModifiersManager _bmm = null;
    public ScenesManager _sm = null;
    public LoadingScreensManager _lsm = null;

    private static MainMapScriptsManager instance = null;

    //This function ensures that only one instance of this component exists, so if it appears again we need to delete it.
    private void Awake()
    {
        // The check reads a static field shared by every copy, so a second copy is removed.
        if (instance == null)
        {
            instance = this;
            sm = this;
        }
        else
        {
            // Only this component is removed; the GameObject and its other components stay in the
            // scene.
            Destroy(this);
        }
    }
    //This function registers every object to the managers (the RegisterToManager() function).
    private void RegisterAll()
    {
        _i.RegisterToManager();
        // Managers whose objects are inactive are destroyed rather than registered, so InitAll
        // must not reach them through their static instances unless another copy registered
        // earlier.
        if (dm.gameObject.activeInHierarchy)
        {
            dm.RegisterToManager();
        }
        else
        {
            Destroy(dm.gameObject);
        }
        if (_pm.gameObject.activeInHierarchy)
        {
            _pm.RegisterToManager();
        }
        else
        {
            Destroy(_pm.gameObject);
        }
        if (_gs.gameObject.activeInHierarchy)
        {
            _gs.RegisterToManager();
        }
        else
        {
            Destroy(_gs.gameObject);
        }
        if (_gdm.gameObject.activeInHierarchy)
        {
            _gdm.RegisterToManager();
        }
        else
        {
            Destroy(_gdm.gameObject);
        }
        if (_mcm.gameObject.activeInHierarchy)
        {
            _mcm.RegisterToManager();
        }
        else
        {
            Destroy(_mcm.gameObject);
        }
        // The loading screens manager registers only when no other instance has claimed the static
        // slot, so a copy kept from an earlier scene wins over this one.
        if (_lsm != null && LoadingScreensManager.lsm == null)
        {
            _lsm.RegisterToManager();
        }
        if (_sm.gameObject.activeInHierarchy)
        {
            _sm.RegisterToManager();
        }
        else
        {
            Destroy(_sm.gameObject);
        }
        if (cm != null && cm.gameObject.activeInHierarchy)
        {
            cm.RegisterToManager();
        }
        else if (cm != null)
        {
            Destroy(cm.gameObject);
        }
        // tmm is registered twice in this list; RegisterToManager has to tolerate being called
        // again.
        tmsm.RegisterToManager();
        tmm.RegisterToManager();
        dUI.RegisterToManager();
        _bm.RegisterToManager();
        mmd.RegisterToManager();
        pa.RegisterToManager();
        gm.RegisterToManager();
        psm.RegisterToManager();
        pm.RegisterToManager();
        pl.RegisterToManager();
        mph.RegisterToManager();
        apm.RegisterToManager();
        tmm.RegisterToManager();
        tgm.RegisterToManager();
        mmt.RegisterToManager();

        // The XML manager is registered only once per run; later loads of this scene keep the
        // first one.
        if (XMLsManager._manager == null)
        {
            _xmlm.RegisterToManager();
        }
        _bmm.RegisterToManager();
    }
    //This function inits every script found in the var declaration, ensuring that when the main map scene is loaded there are not NullPointerException errors.
    private void InitAll()
    {
        // These managers are guarded by their own initialized flags, so loading the scene again
        // does not re-run Init on instances that survived from before.
        if (Difficulty.diff != null && !Difficulty.diff.initialized)
        {
            dm.Init();
        }

        if (!GameSettings.settings.alreadyInitialized)
        {
            _gs.Init();
        }

        if (!GameDataManager._gm.alreadyInitialized)
        {
            _gdm.Init();
        }

        // The static lsm is read here, so this needs a registered instance whenever _lsm is set,
        // either from this scene or one kept from earlier.
        if(_lsm != null && !LoadingScreensManager.lsm.alreadyInitialized)
        {
            _lsm.Init();
        }

        if (!BattleModifiersManager._bmm.isInitialized)
        {
            _bmm.Init();
        }


        // The remaining scripts are initialised unconditionally on every scene load.
        mmd.Init();
        tmsm.Init();
        if (cm!=null && !CampaignManager.campaign.alreadyInitialized)
        {
            cm.Init();
        }
        pm.Init();
        apm.Init();
        tmm.Init();
        tgm.Init();
        dbUI.Init();
        mmttp.Init();
        mmcttp.Init();
        mlm.Init();
        vsp.Init();
        dUI.Init();
        hUI.Init();
        pl.Init();
        rem.Init();
        asm.Init();
        gm.Init();
        psm.Init();
        mmt.Init();
        _bm.Init();
    }
    //This function inits every script found in the var declaration only if they are dependant from each other, 
    //which leads us to two separate functions to avoid null reference or Unity errors.
    private void InitAllDependencies()
    {
        // Runs only after every Init has finished, so each script can look up other managers
        // without depending on the order within InitAll.
        tmm.InitDependencies();
        tgm.InitDependencies();
        dbUI.InitDependencies();
        mmttp.InitDependencies();
        mmcttp.InitDependencies();
        mlm.InitDependencies();
        vsp.InitDependencies();
        dUI.InitDependencies();
        hUI.InitDependencies();
        pl.InitDependencies();
        gm.InitDependencies();
        psm.InitDependencies();
    }
    // Start is called before the first frame update
    void Start()
    {
        // The order is fixed: register, then init, then dependencies. Each event fires only after
        // its pass, so listeners added during InitAll receive InitCompletedEvent.
        RegisterAll();
        EventManager.Instance.TriggerEvent(new AwakenCompletedEvent());
        InitAll();
        EventManager.Instance.TriggerEvent(new InitCompletedEvent());
        InitAllDependencies();
        EventManager.Instance.TriggerEvent(new InitDependenciesEvent());
    }

    // Update is called once per frame
    void Update()
    {

    }
}
