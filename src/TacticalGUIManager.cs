/*
 * Runs the tactical map's on-screen interface: it holds references to the map's panels, each
 * paired with a public flag saying whether it is open, and it wires the bottom-bar buttons, hover
 * tooltips, resource counters, research widget and turn button. Start-up takes three event-driven
 * steps registered as one-shot listeners: AwakenCompletedEvent claims the static singleton,
 * InitDependenciesEvent wires buttons and mouse trackers, and InitCompletedEvent connects the
 * remaining buttons and sets the day/night sun. Later, other code calls the public update, toggle
 * and blinking methods to keep the bar in step with game state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using System.Xml;

/// <summary>
/// Single scene-wide manager reached through the static tgm field; the flag fields are read by
/// IsDarkScreenOn, the toggles and the tooltips, but of the panel flags this class itself writes
/// only heimerOpen.
/// </summary>
public class TacticalGUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by AwakeCall; InitCall, NextTurn and the hover handlers go through it, so
    /// AwakenCompletedEvent must be handled before those run.
    /// </summary>
    public static TacticalGUIManager tgm;

    [Header("Provinces and Settlements")]
    public ProvincePanelGUI provinceGUI;
    public bool provincePanelOpen = false;
    public ProvinceInteractionPanelUI provincePanelUI;
    public bool provincePanelUIOpen = false;
    public SettlementPanelUI settlementUI;
    public bool settlementPanelOpen = false;
    public ViewSettlementPanel viewSettlementPanel;
    public bool viewSettlementPanelOpen = false;
    public StatDetailsPanelUI statDetailsUI;
    public bool statDetailsPanelOpen = false;
    public QuellRebellionPanelUI quellRebellionUI;
    public bool quellRebellionPanelOpen = false;
    public ProvincesLabelsUI labelsUI;
    public RectTransform provincesUILabels;
    public bool labelsVisible = false;
    public ResearchQueuePreview researchQueuePreview;


    [Header("Actions and Battles")]
    public ActionConsequencesUI consequencesUI;
    public bool consequencesOpen = false;
    public BattlePanelUI battleUI;
    public bool battleUIOpen = false;
    public DeclareAttackPanel dap;
    public bool declareAttackOpen = false;
    public BattleCostsPanel battleCostsUI;
    public bool battleCostsOpen = false;
    public ActionWarningPanelUI actionWarningUI;
    public bool actionWarningUIOpen = false;
    public OngoingActionPanelUI ongoingUI;
    public bool ongoingUIOpen = false;
    public FullBattlePanel fullBattlePanelUI;
    public bool fullBattlePanelOpen = false;
    public BattleConsequencesUI battleConsequencesUI;
    public bool battleConsequencesUIPanelOpen = false;

    [Header("Events")]
    public int openEvent = 0;
    public EventPanelUI eventGUI;
    public bool eventPanelOpen = false;
    public RandomEventPanelUI randomEventGUI;
    public bool randomEventPanelOpen = false;
    public RandomEventsBarUI eventsBar;

    [Header("Espionage and News")]
    private bool urgentNews = false;
    public NewsPanelManager newsUI;
    public bool newsUIOpen = false;
    public EspionagePanelUI espionageUI;
    public bool espionageOpen = false;
    public ScoutReportPanelUI scoutUI;
    public bool scoutReportOpen = false;
    public EventPreventionPanelUI evPrevUI;
    public bool evPrevUIOpen = false;

    [Header("Officers")]
    public Button officersButton;
    public Button boardButton;
    public Button newOfficerButton;
    public OfficersBoardManagerUI boardUI;
    public bool boardUIOpen = false;
    public OfficerUIPanel officerUI;
    public bool officerUIOpen = false;
    public OfficersScrollPanelUI officersScrollUI;
    public bool officersScrollUIOpen = false;

    [Header("LowerUI")]
    public Button encyclopediaButton;
    public Button summaryButton;
    public bool summaryOpen = false;

    [Header("Marketplace and Tributes")]
    public TributesUIManager tributeUI;
    public bool tributeUIOpen = false;
    public TributesTimerUIManager tributeTimerUI;
    public MarketplacePanelUI marketplacePanelUI;
    public bool isMarketplaceUIOpen = false;
    public Button marketplaceButton;

    [Header("Dialogs")]
    public bool dialogueOpen = false; 

    [Header("Heimer")]
    public HeimerPanelUI heimerUI;
    public bool heimerOpen = false;
    [Header("Turn")]
    public Button nextTurn;
    public TextMeshProUGUI currentTurn;

    [Header("Various")]
    public MainMapTooltip mmttp;
    public MainMapCostTooltip mmcttp;

    public DialogBoxUI dialogBox;
    public bool dialogOpen = false;

    public ScrollingMessageUI scrollUI;
    public bool scrollUIOpen = false;

    public Button objectivesButton;
    public ObjectivesPanelUI objectivesPanel;
    public bool objectivesPanelOpen;

    /// <summary>
    /// True when at least one of twelve listed panels is open (province, battle consequences,
    /// event, scout report, espionage, board, officer, Heimer, dialog, objectives, summary, event
    /// prevention); other open flags such as news, marketplace or dialogueOpen do not count.
    /// </summary>
    public bool IsDarkScreenOn()
    {
        return provincePanelOpen || battleConsequencesUIPanelOpen || eventPanelOpen || scoutReportOpen || espionageOpen || boardUIOpen || officerUIOpen || heimerOpen || dialogOpen || objectivesPanelOpen || summaryOpen || evPrevUIOpen;
    }

    /// <summary>
    /// The candidate-officer button is interactable exactly when GameDataManager has a turnOfficer;
    /// the same check is repeated at the end of the InitDependenciesEvent handler.
    /// </summary>
    public void CheckNewOfficer()
    {
        if (GameDataManager._gm.turnOfficer != null)
        {
            ActivateNewOfficer();
        }
        else
        {
            DeactivateNewOfficer();
        }
    }
    public void ActivateNewOfficer()
    {
        newOfficerButton.interactable = true;
    }
    public void DeactivateNewOfficer()
    {
        newOfficerButton.interactable = false;
    }
    /// <summary>
    /// Guarded so a click with no candidate does nothing rather than opening the officer panel with
    /// null.
    /// </summary>
    public void OpenNewOfficer()
    {
        if (GameDataManager._gm.turnOfficer != null)
        {
            officerUI.OpenPanel(true, GameDataManager._gm.turnOfficer);
        }
    }


    public void OpenSummary()
    {
        ProvinceSummaryUI._manager.Open();
    }

    public void OpenMarketplace()
    {
        marketplacePanelUI.OpenPanel();
    }
    public void CloseMarketplace()
    {
        marketplacePanelUI.ClosePanel();
    }
    /// <summary>
    /// Enables the marketplace button if any player province reports Market above zero; the loop
    /// stops at the first such province, and with no player provinces the button stays disabled.
    /// </summary>
    public void MarketplaceButtonUpdate()
    {
        bool _marketExists = false;
        foreach (int _pr in GameDataManager._gm.PlayerProvinces())
        {
            if(ProvinceAccess.pa.Market(_pr) > 0)
            {
                _marketExists = true;
                break;   
            }
        }
        if(_marketExists == true)
        {
            marketplaceButton.interactable = true;
        }
        else
        {
            marketplaceButton.interactable = false;
        }
    }


    /// <summary>
    /// Opens the objectives panel on the campaign's currently unlocked chapter.
    /// </summary>
    public void OpenObjectivesPanel()
    {
        objectivesPanel.OpenPanel(CampaignManager.campaign._data.unlockedChapter);
    }

    [Header("Lower Left Bar")]
    [Header("Lower Right Bar")]
    public Image currentResearch;
    public Image currentResearchProgress;
    public RiotTimerUI riotTimerUI;
    /// <summary>
    /// Does nothing while TechnologyManager.techCtrl is null; an empty CurrentResearch id hides
    /// both the icon and the progress bar.
    /// </summary>
    public void UpdateResearchInProgress()
    {
        if(TechnologyManager.techCtrl != null)
        {
            if(TechnologyManager.techCtrl.CurrentResearch() == "")
            {
                currentResearch.gameObject.SetActive(false);
                currentResearchProgress.gameObject.SetActive(false);
            }
            else
            {
                currentResearch.gameObject.SetActive(true);
                currentResearchProgress.gameObject.SetActive(true);
                // The icon sprite is loaded from Resources under "Research/" followed by the
                // research id, so each researchable tech needs a sprite at that path.
                currentResearch.sprite = Resources.Load<Sprite>("Research/"+TechnologyManager.techCtrl.CurrentResearch());
                // Fill is progress divided by the tech's rpCost as floats, e.g. 30 points into a
                // 120-point tech gives 0.25; both operands are cast so the division isn't integer
                // division that would yield 0.
                currentResearchProgress.fillAmount = (float)TechnologyManager.techCtrl.CurrentResearchProgress() / (float)TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost;
            }
        }
    }

    [Header("Tutorial")]
    public Button tutorialButton;
    public void OpenTutorial()
    {
        MicroTutorial.mt.Open(false, true);
    }

    public MilitaryLabelsManager mlm;

    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;
    public TextMeshProUGUI goldTemp;
    public TextMeshProUGUI woodTemp;
    public TextMeshProUGUI stoneTemp;
    public TextMeshProUGUI ironTemp;

    public TextMeshProUGUI researchProduction;
    public TextMeshProUGUI researchTotal;

    /// <summary>
    /// Maps a skill id to its (name, description) pair; filled by LoadXMLSkills.
    /// </summary>
    public Dictionary<int, KeyValuePair<string,string>> skillsDescriptions;
    /// <summary>
    /// Rebuilds the dictionary from scratch each call by parsing the SargeSkills text asset: each
    /// child of the document's first node is one skill, and its id, name and description children
    /// are picked out by element name.
    /// </summary>
    public void LoadXMLSkills()
    {
        skillsDescriptions = new Dictionary<int, KeyValuePair<string,string>>();
        TextAsset _xmldoc = (TextAsset)Resources.Load("TacticalMap/DataFiles/SargeSkills");
        XmlDocument _xmlDoc = new XmlDocument();
        // With the resolver cleared, the parser does not fetch external DTDs or entities while
        // loading the asset text.
        _xmlDoc.XmlResolver = null;
        _xmlDoc.LoadXml(_xmldoc.text);        
        XmlNodeList _itemList = _xmlDoc.FirstChild.ChildNodes;
        // These locals are declared outside the loop, so a skill lacking one of the three elements
        // keeps the previous skill's value for it; a missing id therefore repeats the last id and
        // Add throws on the duplicate key.
        int _idArmy = 0;
        string _nameArmy = "";
        string _descriptionArmy = "";
        foreach(XmlNode _skill in _itemList)
        {
            foreach(XmlNode _data in _skill.ChildNodes)
            {
                    switch(_data.Name)
                    {
                        case "id":
                            // int.Parse throws a FormatException if an id's text is not a whole
                            // number, which stops the whole load.
                            _idArmy = int.Parse(_data.InnerText);
                        break;
                        case "name":
                            _nameArmy = _data.InnerText;
                        break;
                        case "description":
                           // The asset stores line breaks as the two characters backslash and n;
                           // they are turned into real newlines here.
                           _descriptionArmy = _data.InnerText.Replace("\\n", "\n");
                        break;
                    }                        
            }
            skillsDescriptions.Add(_idArmy, new KeyValuePair<string, string>(_nameArmy, _descriptionArmy));
        }
    }

    /// <summary>
    /// Subscribes AwakeCall once; this must be called before AwakenCompletedEvent is raised or the
    /// singleton is never assigned.
    /// </summary>
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    public void Init()
    {        
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }
    
    /// <summary>
    /// First instance to handle the event becomes tgm; any later instance destroys its own
    /// GameObject so only one manager stays alive.
    /// </summary>
    void AwakeCall(AwakenCompletedEvent e)
    {
        if (tgm == null)
        {
            tgm = this;
        }
        else if (tgm != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Registers the one-shot InitDependenciesEvent handler and immediately initialises the child
    /// panels, so the panels are ready before that event wires buttons that open them.
    /// </summary>
    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);

        statDetailsUI.Init();
        provinceGUI.Init();
        espionageUI.Init();
        quellRebellionUI.Init();
        evPrevUI.Init();
        battleConsequencesUI.Init();
        riotTimerUI.Init();
        tributeTimerUI.Init();
        tributeUI.Init();
    }
    /// <summary>
    /// Runs once on InitDependenciesEvent: attaches click listeners and hover trackers, loads skill
    /// texts, and refreshes resources, research, turn button, events bar and marketplace button.
    /// </summary>
    void InitDependencies(InitDependenciesEvent e)
    {
        // Each tracker routes hover in and out to OnPointerEnter/OnPointerExit, which pick the
        // tooltip by the GameObject's name, so the tracked objects' names must match the switch
        // cases there.
        MouserPointerHandler.mph.AddMouseTracker(nextTurn.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(heimerPanel.gameObject, OnPointerEnter, OnPointerExit);

        newsButton.onClick.AddListener(() => ToggleNews());
        MouserPointerHandler.mph.AddMouseTracker(newsButton.gameObject, OnPointerEnter, OnPointerExit);
        researchButton.onClick.AddListener(() => TacticalMapManager.tmm.ResearchCenter());
        MouserPointerHandler.mph.AddMouseTracker(researchButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(turgButton.gameObject, OnPointerEnter, OnPointerExit);
        attackButton.onClick.AddListener(() => ToggleShowAttacks());
        MouserPointerHandler.mph.AddMouseTracker(attackButton.gameObject, OnPointerEnter, OnPointerExit);

        // Skills are loaded here, after the singleton exists and before any panel lookup that
        // reads skillsDescriptions from this handler onward.
        LoadXMLSkills();
        UpdateResources();       
        MouserPointerHandler.mph.AddMouseTracker(officersButton.gameObject, OnPointerEnter, OnPointerExit);
        officersButton.onClick.AddListener(() => officersScrollUI.OpenPanel(0));
        MouserPointerHandler.mph.AddMouseTracker(boardButton.gameObject, OnPointerEnter, OnPointerExit);
        boardButton.onClick.AddListener(() => boardUI.OpenPanel());
        MouserPointerHandler.mph.AddMouseTracker(summaryButton.gameObject, OnPointerEnter, OnPointerExit);
        summaryButton.onClick.AddListener(() => OpenSummary());

        MouserPointerHandler.mph.AddMouseTracker(currentResearch.gameObject, OnPointerEnter, OnPointerExit);
        // The tracker sits on the text's parent object, so the hover name matched in
        // OnPointerEnter is the parent's name rather than the text's.
        MouserPointerHandler.mph.AddMouseTracker(researchProduction.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(researchTotal.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(tutorialButton.gameObject, OnPointerEnter, OnPointerExit);
        tutorialButton.onClick.AddListener(() => OpenTutorial());

        UpdateNewTurnButton();
        // Starts with the objectives badge and blinking switched off.
        BlinkingObjectives(false);

        UpdateResearchInProgress();

        // Shows the turn number once at start-up; this class does not update it again.
        currentTurn.text = GameDataManager._gm.GetCurrentTurn().ToString();

        
        
        eventsBar.Init();
        

        newOfficerButton.onClick.AddListener(() => OpenNewOfficer());
        MouserPointerHandler.mph.AddMouseTracker(newOfficerButton.gameObject, OnPointerEnter, OnPointerExit);

        marketplacePanelUI.Init();

        marketplaceButton.onClick.AddListener(() => OpenMarketplace());
        MouserPointerHandler.mph.AddMouseTracker(marketplaceButton.gameObject, OnPointerEnter, OnPointerExit);
        MarketplaceButtonUpdate();

        if (GameDataManager._gm.turnOfficer != null)
        {
            ActivateNewOfficer();
        }
        else
        {
            DeactivateNewOfficer();
        }
    }
    /// <summary>
    /// Runs once on InitCompletedEvent: connects the end-turn, Heimer and espionage buttons, sets
    /// up the objectives button, clears the cost previews and sets the sun animator for day or
    /// night.
    /// </summary>
    void InitCall(InitCompletedEvent e)
    {
        nextTurn.onClick.AddListener(() => NextTurn());

        heimerPanel.onClick.AddListener(() => ToggleHeimer());
        turgButton.onClick.AddListener(() => OpenEspionagePanel());

        // In sandbox mode the objectives button is hidden and gets no listener; when
        // GlobalGameManager._manager is absent the game is treated as non-sandbox and the button
        // is shown and wired.
        if (GlobalGameManager._manager != null)
        {
            if (GlobalGameManager._manager.isSandbox == true)
            {
                objectivesButton.gameObject.SetActive(false);
            }
            else
            {
                MouserPointerHandler.mph.AddMouseTracker(objectivesButton.gameObject, OnPointerEnter, OnPointerExit);
                objectivesButton.gameObject.SetActive(true);
                objectivesButton.onClick.AddListener(() => OpenObjectivesPanel());
            }
        }
        else
        {
            MouserPointerHandler.mph.AddMouseTracker(objectivesButton.gameObject, OnPointerEnter, OnPointerExit);
            objectivesButton.gameObject.SetActive(true);
            objectivesButton.onClick.AddListener(() => OpenObjectivesPanel());
        }
        
        ResetTempCosts();
        
        // The Heimer button blinks if Heimer has a pending level-up at start.
        tgm.BlinkingHeimer(GameDataManager._gm.Heimer().levelUp);

        // Both animator flags are set together so the sun starts on the correct day or night
        // state.
        if(GameDataManager._gm.IsDay()){
            GeoManager._gm.sunUIAnimator.SetBool("startDay",true);
            GeoManager._gm.sunUIAnimator.SetBool("day",true);
        }else{
            GeoManager._gm.sunUIAnimator.SetBool("startDay",false);
            GeoManager._gm.sunUIAnimator.SetBool("day",false);
        }
    }


    /// <summary>
    /// Writes the four resource counts, stored research points and per-turn research production,
    /// then refreshes the research widget; unlike UpdateResearchInProgress it reads
    /// TechnologyManager.techCtrl without a null check, so that controller must exist.
    /// </summary>
    public void UpdateResources()
    {
        gold.text = GameDataManager._gm.Gold().ToString();
        wood.text = GameDataManager._gm.Wood().ToString();
        stone.text = GameDataManager._gm.Stone().ToString();
        iron.text = GameDataManager._gm.Iron().ToString();
        researchTotal.text = TechnologyManager.techCtrl.ResearchPointsStorage().ToString();
        // Production is shown as the number, a slash and the localized "t." term from I2
        // Localization.
        researchProduction.text = TechnologyManager.techCtrl.ResearchProduction().ToString() +"/"+ LocalizationManager.GetTranslation("t.");
        UpdateResearchInProgress();
    }
    /// <summary>
    /// Shows a pending change beside each resource: positive values get an explicit plus, e.g. 5
    /// becomes "(+5)"; negatives keep their own minus sign, e.g. -3 becomes "(-3)"; zero clears the
    /// label.
    /// </summary>
    public void SetTempCosts(int g , int w, int s, int i)
    {
        if(g > 0)
        {
            goldTemp.text = "(+" + g + ")";
        }
        else if (g < 0)
        {
            goldTemp.text = "(" + g + ")";
        }
        else
        {
            goldTemp.text = "";
        }
        if (w > 0)
        {
            woodTemp.text = "(+" + w + ")";
        }
        else if (w < 0)
        {
            woodTemp.text = "(" + w + ")";
        }
        else
        {
            woodTemp.text = "";
        }
        if (s > 0)
        {
            stoneTemp.text = "(+" + s + ")";
        }
        else if (s < 0)
        {
            stoneTemp.text = "(" + s + ")";
        }
        else
        {
            stoneTemp.text = "";
        }
        if (i > 0)
        {
            ironTemp.text = "(+" + i + ")";
        }
        else if (i < 0)
        {
            ironTemp.text = "(" + i + ")";
        }
        else
        {
            ironTemp.text = "";
        }
    }
    /// <summary>
    /// Clears all four preview labels by passing zeros.
    /// </summary>
    public void ResetTempCosts()
    {
        SetTempCosts(0, 0, 0, 0);
    }

    public void CheckForSettings()
    {
        CheckProvincesVisualisation();
        CheckBordersVisualisation();
    }
    /// <summary>
    /// Flips heimerOpen before opening or closing the panel, so the flag always reflects the last
    /// toggle made here.
    /// </summary>
    public void ToggleHeimer()
    {
        if (heimerOpen == true)
        {
            heimerOpen = false;
            heimerUI.ClosePanel();
        }
        else
        {
            heimerOpen = true;
            heimerUI.OpenPanel();
        }
    }

    public void DeactivateTurnButton()
    {
        nextTurn.interactable = false;
    }
    public void ActivateTurnButton()
    {
        nextTurn.interactable = true;
    }
    /// <summary>
    /// All actions solved gives a white, clickable button with no attack blinking; otherwise it is
    /// greyed out (0.3 grey at 0.8 alpha), disabled, the attack button blinks and urgentNews is set
    /// for the military tooltip.
    /// </summary>
    public void UpdateNewTurnButton()
    {
        if (GameDataManager._gm.AllActionsSolved()==true)
        {
            nextTurn.image.color = new Color(1, 1, 1, 1.0f);
            nextTurn.enabled = true;
            nextTurn.interactable = true;
            // Hides the tooltip so text chosen for the previous button state is not left on
            // screen.
            OnPointerExit(nextTurn.gameObject);
            BlinkingAttack(false);
            urgentNews = false;
        }
        else
        {
            nextTurn.image.color = new Color(0.3f, 0.3f, 0.3f, 0.8f);
            nextTurn.enabled = false;
            nextTurn.interactable = false;
            OnPointerExit(nextTurn.gameObject);
            BlinkingAttack(true);
            urgentNews = true;
        }
        

        // Checked after the action check so an active tribute blocking the turn greys and disables
        // the button even when all actions are solved; urgentNews and blinking are left as the
        // first check set them.
        if(GameDataManager._gm.TributeActive() && GameDataManager._gm.TurnBlockedByTribute())
        {
            nextTurn.image.color = new Color(0.3f, 0.3f, 0.3f, 0.8f);
            nextTurn.enabled = false;
            nextTurn.interactable = false;
            OnPointerExit(nextTurn.gameObject);
        }
    }
    
    public Button showProvinceUI;
    public RectTransform provincesUIticker;
    
    /// <summary>
    /// Reads IsProvincesUIVisible to decide the direction and writes the new value through
    /// SetProvincesBordersVisible, showing or hiding the ticker with it.
    /// </summary>
    public void ToggleProvincesVisualization()
    {

        if (GameSettings.settings.IsProvincesUIVisible())
        {
            GameSettings.settings.SetProvincesBordersVisible(false);
            provincesUIticker.gameObject.SetActive(false);
            labelsUI.Hide();
        }
        else
        {
            // Labels are shown again only while the province interaction panel is closed; with
            // that panel open, turning the setting on updates the ticker but leaves the labels
            // hidden.
            if (provincePanelUIOpen == false)
            {
                GameSettings.settings.SetProvincesBordersVisible(true);
                provincesUIticker.gameObject.SetActive(true);
                labelsUI.Show();
            }
            else
            {
                GameSettings.settings.SetProvincesBordersVisible(true);
                provincesUIticker.gameObject.SetActive(true);
            }
        }


    }
    /// <summary>
    /// Applies the saved setting to the labels; hiding also deactivates the labels' GameObject,
    /// while the show path calls Show without reactivating it here.
    /// </summary>
    public void CheckProvincesVisualisation()
    {
        if (GameSettings.settings.IsProvincesUIVisible())
        {
            labelsUI.Show();
        }
        else
        {
            labelsUI.Hide();
            labelsUI.gameObject.SetActive(false);
        }
    }

    public Button showBorders;
    public RectTransform bordersTicker;

    /// <summary>
    /// Flips the same setting pair as ToggleProvincesVisualization, then redraws borders so the map
    /// matches it.
    /// </summary>
    public void ToggleShowBorders()
    {
        if (GameSettings.settings.IsProvincesUIVisible())
        {
            GameSettings.settings.SetProvincesBordersVisible(false);
        }
        else
        {
            GameSettings.settings.SetProvincesBordersVisible(true);
        }
        TacticalMapManager.tmm.RefreshBorders();
    }
    public void CheckBordersVisualisation()
    {
        TacticalMapManager.tmm.RefreshBorders();
        GameSettings.settings.IsProvincesUIVisible();
    }

    public Button randomEventsButton;
    public Animator randomEventsButtonAnimator;
    public RectTransform randomEventsPanel;
    

    public Button heimerPanel;
    public Animator heimerAnimator;
    public Image heimerNotification;
    public Button turgButton;
    public Animator turgAnimator;
    public Image turgNotification;
    public Button newsButton;
    public Animator newsAnimator;
    public Image newsNotification;
    public Button researchButton;
    public Animator researchAnimator;
    public Image researchNotification;
    public Button attackButton;
    public Animator attackAnimator;
    public Image attackNotification;
    public Animator objectivesAnimator;
    public Image objectivesNotification;

    /// <summary>
    /// Both branches refresh the tooltip by leaving and re-entering the button, because the "News"
    /// tooltip text depends on newsUIOpen; this method does not set newsUIOpen, so the toggle only
    /// alternates if that flag tracks the panel's state.
    /// </summary>
    public void ToggleNews()
    {
        if(newsUIOpen == true)
        {
            newsUI.ClosePanel();
            OnPointerExit(newsButton.gameObject);
            OnPointerEnter(newsButton.gameObject);
            BlinkingNews(false);
        }
        else
        {
            newsUI.OpenPanel();
            OnPointerExit(newsButton.gameObject);
            OnPointerEnter(newsButton.gameObject);
            BlinkingNews(false);
        }
    }

    /// <summary>
    /// Same pattern as ToggleNews for the ongoing-actions panel, keyed on ongoingUIOpen, whose
    /// value picks the "Military" tooltip text.
    /// </summary>
    public void ToggleShowAttacks()
    {
        if (ongoingUIOpen == true )
        {
            ongoingUI.ClosePanel();
            OnPointerExit(attackButton.gameObject);
            OnPointerEnter(attackButton.gameObject);
        }
        else
        {
            ongoingUI.OpenPanel();
            OnPointerExit(attackButton.gameObject);
            OnPointerEnter(attackButton.gameObject);
        }
    }

    /// <summary>
    /// Ends the active marker, hides player labels and shows the gauntlet cursor, then disables the
    /// turn button before TacticalMapManager.NewTurn so it cannot be pressed again while the turn
    /// is processed.
    /// </summary>
    public void NextTurn()
    {
        TacticalMapManager.tmm.asm.EndMarker();
        tgm.mlm.HidePlayerLabels();
        TacticalMouseManager.tmh.ShowGauntledCursor();
        nextTurn.interactable = false;
        TacticalMapManager.tmm.NewTurn();


        // Panels still open across the turn are refreshed: news is cleared and reloaded, and the
        // Heimer panel gets OpenPanel called again.
        if (newsUIOpen == true)
        {
            newsUI.ClearNews();
            newsUI.RefreshNews();            
        }

        if(heimerOpen == true)
        {
            heimerUI.OpenPanel();
        }
    }

    /// <summary>
    /// Re-evaluates the turn button after a 1.5-second delay; the button only becomes clickable if
    /// UpdateNewTurnButton finds no pending actions or tribute block.
    /// </summary>
    public void EnableTurnButton()
    {
        StartCoroutine(ActivateButton());
    }

    public IEnumerator ActivateButton()
    {
        yield return new WaitForSeconds(1.5f);
        UpdateNewTurnButton();
    }
    /// <summary>
    /// Picks the tooltip by the hovered GameObject's name; a name with no case shows nothing, so
    /// renaming a tracked object in the scene silently drops its tooltip.
    /// </summary>
    void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "RandomEventsButton":
                tgm.mmttp.SetTooltip("Random Event");
                break;
            case "ObjectivesButton":
                tgm.mmttp.SetTooltip("Chapter progress report, Sir!");
                break;
            case "OfficersButton":
                tgm.mmttp.SetTooltip("Inspect your officers");
                break;
            case "SummaryButton":
                tgm.mmttp.SetTooltip("Provinces overview");
                break;
            case "BoardButton":
                tgm.mmttp.SetTooltip("Officers battle board");
                break;
            case "NextTurnButton":
                if(GameDataManager._gm.AllActionsSolved() == true)
                    tgm.mmttp.SetTooltip("End Turn");
                else
                    tgm.mmttp.SetTooltip("You still have pending mandatory actions to complete");
                break;
            case "TutorialButton":
                tgm.mmttp.SetTooltip("Demo Tutorial Help");
                break;
            case "newOfficerButton":
                if (newOfficerButton.interactable == true)
                {
                    tgm.mmttp.SetTooltip("Candidate Officer available Will leave at the end of the turn");
                }
                else
                {
                    tgm.mmttp.SetTooltip("No candidate Officer available");
                }
                break;
            case "Heimer":
                tgm.mmttp.SetTooltip("Sgt. Heimer, Aye that's me.");
                break;
            case "Espionage":
                tgm.mmttp.SetTooltip("Scouts Sgt. Matthias Vunstenberg - Espionage");
                break;
            case "Research":
                tgm.mmttp.SetTooltip("Chief Engineer Gottfried Megler - Research");
                break;
            case "News":
                if (newsUIOpen == true)
                {
                    tgm.mmttp.SetTooltip("Hide the damn news!");
                }
                else
                {
                    tgm.mmttp.SetTooltip("Is there any good news for once?");
                }
                break;
            case "MarketplaceButton":
                if (marketplaceButton.interactable == true)
                {
                    tgm.mmttp.SetTooltip("Open the marketplace.");
                }
                else
                {
                    tgm.mmttp.SetTooltip("You didn't build any market yet in your provinces.");
                }
                break;
            case "Military":
                if (ongoingUIOpen == true)
                {
                    tgm.mmttp.SetTooltip("Close that damn panel!");
                }
                else
                {
                    if (!urgentNews)
                        tgm.mmttp.SetTooltip("Show attack and scouting actions");
                    else
                        tgm.mmttp.SetTooltip("Urgent attack and scouting news!");
                }
                break;
            case "CurrentResearch":
                // Tooltip placeholders #A, #B and #C are filled from the string array in order:
                // tech name, current progress and its rpCost; hovering also opens the research
                // queue preview, which OnPointerExit closes.
                if ((TechnologyManager.techCtrl != null) && (TechnologyManager.techCtrl.CurrentResearch() != ""))
                {
                    mmttp.SetTooltip("Researching : #A Progress: #B #C", new string[] { TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].techName, TechnologyManager.techCtrl.CurrentResearchProgress().ToString(), TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost.ToString() });
                    researchQueuePreview.ShowPanel();
                }
                break;
            case "ResearchPoints":
                if (TechnologyManager.techCtrl != null)
                    mmttp.SetTooltip("Available research points: #A#B", new string[] { TechnologyManager.techCtrl.ResearchPointsStorage().ToString(), TechnologyManager.techCtrl._res.maxResearchPoints.ToString() });
                break;
            case "ResearchPointsProduction":
                if (TechnologyManager.techCtrl != null)
                    mmttp.SetTooltip("Research points per turn: #A", new string[] { TechnologyManager.techCtrl.ResearchProduction().ToString() });
                break;
        }


    }

    /// <summary>
    /// Always hides the tooltip; the research queue preview is closed only when leaving the
    /// CurrentResearch object, matching where it was opened.
    /// </summary>
    void OnPointerExit(GameObject hovered)
    {

        tgm.mmttp.HideTooltip();

        if(hovered.name == "CurrentResearch")
        {
            researchQueuePreview.HidePanel();
        }
    }

    /// <summary>
    /// The animator's "deactivated" bool is the inverse of active; the same pattern is used by the
    /// spy, research, attack and news buttons below.
    /// </summary>
    public void ToggleHeimerButton(bool active)
    {
        if (active == true)
        {
            heimerAnimator.SetBool("deactivated", false);
        }
        else
        {
            heimerAnimator.SetBool("deactivated", true);
        }
    }
    /// <summary>
    /// Blinking and the notification badge are switched together, so the badge shows only while the
    /// button blinks; the other Blinking methods follow the same rule.
    /// </summary>
    public void BlinkingHeimer(bool blink)
    {
        if (blink == true)
        {
            heimerAnimator.SetBool("blinking", true);
            heimerNotification.gameObject.SetActive(true);
        }
        else
        {
            heimerAnimator.SetBool("blinking", false);
            heimerNotification.gameObject.SetActive(false);
        }
    }

    public void ToggleSpyButton(bool active)
    {
        if (active == true)
        {
            turgAnimator.SetBool("deactivated", false);
        }
        else
        {
            turgAnimator.SetBool("deactivated", true);
        }
    }
    public void BlinkingSpy(bool blink)
    {
        if (blink == true)
        {
            turgAnimator.SetBool("blinking", true);
            turgNotification.gameObject.SetActive(true);
        }
        else
        {
            turgAnimator.SetBool("blinking", false);
            turgNotification.gameObject.SetActive(false);
        }
    }

    public void OpenEspionagePanel()
    {
        espionageUI.OpenPanel();
    }

    public void ToggleResearchButton(bool active)
    {
        if (active == true)
        {
            researchAnimator.SetBool("deactivated", false);
        }
        else
        {
            researchAnimator.SetBool("deactivated", true);
        }
    }
    public void BlinkingResearch(bool blink)
    {
        if (blink == true)
        {
            researchAnimator.SetBool("blinking", true);
            researchNotification.gameObject.SetActive(true);
        }
        else
        {
            researchAnimator.SetBool("blinking", false);
            researchNotification.gameObject.SetActive(false);
        }
    }

    public void ToggleAttackButton(bool active)
    {
        if (active == true)
        {
            attackAnimator.SetBool("deactivated", false);
        }
        else
        {
            attackAnimator.SetBool("deactivated", true);
        }
    }
    public void BlinkingAttack(bool blink)
    {
        if (blink == true)
        {
            attackAnimator.SetBool("blinking", true);
            attackNotification.gameObject.SetActive(true);
        }
        else
        {
            attackAnimator.SetBool("blinking", false);
            attackNotification.gameObject.SetActive(false);
        }
    }
    
    public void ToggleNewsButton(bool active)
    {
        if (active == true)
        {
            newsAnimator.SetBool("deactivated", false);
        }
        else
        {
            newsAnimator.SetBool("deactivated", true);
        }
    }
    public void BlinkingNews(bool blink)
    {
        if (blink == true)
        {
            newsAnimator.SetBool("blinking", true);            
            newsNotification.gameObject.SetActive(true);
        }
        else
        {
            newsAnimator.SetBool("blinking", false);
            newsNotification.gameObject.SetActive(false);
        }
    }
    public void BlinkingObjectives(bool blink)
    {
        if (blink == true)
        {
            objectivesAnimator.SetBool("blinking", true);
            objectivesNotification.gameObject.SetActive(true);
        }
        else
        {
            objectivesAnimator.SetBool("blinking", false);
            objectivesNotification.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Chapter panel reference, held here for other code; this class does not use it.
    /// </summary>
    public ChapterPanelUI chapterUI;

    /// <summary>
    /// Public flag held for other code; this class never reads or sets it.
    /// </summary>
    public bool assignGovernor = false;
}
