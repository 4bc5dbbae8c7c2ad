/*
 * Starts the battle scene in a fixed order from one coroutine. The first instance's Awake launches
 * it: first every listed manager registers itself and AwakenCompletedEvent fires. It then waits
 * for the props asset bundle and then the map asset bundle to finish loading. Only after that are
 * the managers' Init methods called and InitCompletedEvent fires. Last come the InitDependencies
 * calls and InitDependenciesEvent. The public mapDataInitialized flag stays false until the map
 * bundle is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleMapScriptsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance removes itself, so only one init sequence runs.
    /// </summary>
    public static BattleMapScriptsManager _battleMapScriptsManager;
    public LevelManager _levelManager;
    public TempPlayerManager _tempPlayerManager;
    public MainBuildingManager _mainBuildingManager;
    public PathsShower _pathShower;
    public MapManager _mapManager;
    public GridManager _gridManager;
    public GUIManager _guiManager;
    public AStarManager _aStarManager;
    public XMLsManager _xmlsManager;
    public EnemiesManager _enemiesManager;
    public MouseManager _mouseManager;
    public MouserPointerHandler _mousePointerHandler;
    public SelectionManager _selectionManager;
    public TechnologyManager _techManager;
    public CooldownAbilitiesManager _cooldownManager;
    public SoundsManager _soundManager;
    public Difficulty _diffManager;
    public SoldierUnitsManager _soldierUnitsManager;
    public GeneralMagicManager _gmm;
    public MainMapTooltip _mainMapTooltip;
    public PropsManager _propsManager;
    public BattleModifiersManager _bmm;
    public GameSettings _gs;
    public AssetsBundleManager _abm;
    public TowerAbilitiesManager _tam;
    public ScoutingManager _sm;
    public SpeedManager _spm;
    public HQManager _hqm;
    public BattleInfoManager _bim;
    public VFXManager _vfx;
    public DialogBoxUI _dbx;

    /// <summary>
    /// Becomes true only once LevelManager has a map bundle, right before InitAll runs.
    /// </summary>
    public bool mapDataInitialized = false;

    void Awake()
    {
        // Destroy(this) removes only this component, not its GameObject, so a duplicate never
        // starts a second InitScripts.
        if (_battleMapScriptsManager == null)
        {
            _battleMapScriptsManager = this;
            StartCoroutine(InitScripts());
        }
        else
        {
            Destroy(this);
        }
    }
    void RegisterAll()
    {
        _xmlsManager.RegisterToManager();
        // Battle modifiers register only when no PlayerManager.playerControl exists yet.
        if (PlayerManager.playerControl == null)
        {
            _bmm.RegisterToManager();
        }
        // When a GameSettings.settings already exists, this scene's settings object is destroyed
        // and the existing one is kept.
        if (GameSettings.settings == null)
            _gs.RegisterToManager();
        else
            Destroy(_gs.gameObject);
        _diffManager.RegisterToManager();
        // The tech manager registers only if it is assigned, its object is active in the hierarchy
        // and no ArcadeTechManager exists; otherwise an assigned one is destroyed.
        if (_techManager != null && ArcadeTechManager._atm == null && _techManager.gameObject.activeInHierarchy)
            _techManager.RegisterToManager();
        else if (_techManager != null)
            Destroy(_techManager.gameObject);
        // Uses activeSelf, the object's own flag; InitAll applies the same check so registration
        // and Init stay paired.
        if(_bim.gameObject.activeSelf)
            _bim.RegisterToManager();
        _tempPlayerManager.RegisterToManager();
        _levelManager.RegisterToManager();
        _mainBuildingManager.RegisterToManager();
        _mapManager.RegisterToManager();
        _gridManager.RegisterToManager();
        _guiManager.RegisterToManager();
        _enemiesManager.RegisterToManager();
        _mouseManager.RegisterToManager();
        _mousePointerHandler.RegisterToManager();
        _cooldownManager.RegisterToManager();
        _soundManager.RegisterToManager();
        _soldierUnitsManager.RegisterToManager();
        _selectionManager.RegisterToManager();
        _gmm.RegisterToManager();
        _abm.RegisterToManager();
        _sm.RegisterToManager();
        _spm.RegisterToManager();
        _tam.RegisterToManager();
        _hqm.RegisterToManager();
        _vfx.RegisterToManager();
    }
    /// <summary>
    /// Called only after the map bundle is loaded, so any Init here can rely on the loaded map.
    /// </summary>
    void InitAll()
    {
        _tempPlayerManager.Init();
        // Skipped when BattleModifiersManager._bmm is already set.
        if (BattleModifiersManager._bmm == null)
            _bmm.Init();
        // Reads GameSettings.settings, so a settings object must exist by now; settings carried
        // over as already initialized are not reset.
        if (!GameSettings.settings.alreadyInitialized)
            _gs.Init();
        _levelManager.Init();
        _gridManager.Init();
        _aStarManager.Init();
        _propsManager.Init();
        _diffManager.Init();
        _soundManager.Init();
        _mainBuildingManager.Init();
        _mapManager.Init();
        _cooldownManager.Init();
        _abm.Init();
        if (_bim.gameObject.activeSelf)
            _bim.Init();
        _guiManager.Init();
        _mouseManager.Init();
        _mainMapTooltip.Init();
        _soldierUnitsManager.Init();
        _mainMapTooltip.Init();
        _tam.Init();
        _sm.Init();
        _spm.Init();
        _hqm.Init();
        _vfx.Init();
        _dbx.Init();
    }
    /// <summary>
    /// Third phase, run after InitCompletedEvent, so these calls see every manager already
    /// initialized.
    /// </summary>
    void InitAllDependencies()
    {
        _mapManager.InitDependencies();
        _aStarManager.InitDependencies();
        _hqm.InitDependencies();
        _dbx.InitDependencies();
        // The loading screen is prepared to turn off only when one exists, as the very last init
        // step.
        if (LoadingScreensManager.lsm != null)
            LoadingScreensManager.lsm.PrepareScreenOff();
    }

    public IEnumerator InitScripts()
    {
        RegisterAll();
        EventManager.Instance.TriggerEvent(new AwakenCompletedEvent());
        // Polls once per frame until the "props" bundle reports loaded; the map load does not
        // start before that.
        StartCoroutine(AssetsBundleManager._abm.LoadMapProps());
        while (!AssetsBundleManager._abm.CheckIfLoaded("props"))
            yield return null;
        StartCoroutine(AssetsBundleManager._abm.LoadMap(LevelManager._manager.mapToLoad));
        // No timeout: if _mapAssetBundle stays null, the coroutine keeps yielding and InitAll
        // never runs.
        while (LevelManager._manager._mapAssetBundle == null)
        {
            mapDataInitialized = false;
            yield return null;
        }
        mapDataInitialized = true;
        InitAll();
        EventManager.Instance.TriggerEvent(new InitCompletedEvent());
        InitAllDependencies();
        EventManager.Instance.TriggerEvent(new InitDependenciesEvent());
    }
}
