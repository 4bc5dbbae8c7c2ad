/*
 * Shows the main character's rank, experience, four distributable skills plus luck, relations with
 * five factions and six cooldown abilities, and runs the level-up point distribution. Init and
 * InitDependencies each register a one-time event handler: the InitCompletedEvent handler wires
 * the buttons, and the InitDependenciesEvent handler registers this panel with TacticalGUIManager,
 * adds hover trackers and loads the cooldown ability data. During a level up, PlusSkill and
 * MinusSkill move single points between the pool and per-skill pending counters on
 * GameDataManager's Heimer() data, and UpdateModSkill redraws the touched skill. ConfirmLevelUp
 * hands the pending points to MainCharacterManager and redraws through OpenPanel, while the two
 * private flags decide whether ClosePanel closes at once or asks first. Skills are addressed by
 * index: 0 leadership, 1 tactics, 2 empathy, 4 management and 5 luck, which has an info panel
 * only.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// MonoBehaviour whose UI references are all assigned in the inspector; it reads and writes game
/// state only through the GameDataManager, MainCharacterManager, TacticalGUIManager and XMLsManager
/// singletons.
/// </summary>
public class HeimerPanelUI : MonoBehaviour
{
	//This is the main panel animator but also the animator for the main animator in the scene
	public Animator mainAnimator;
	//Diplomacy panel of Heimer's personal panel
	public Animator diplomacyAnimator;
	/// <summary>
	/// Flipped by ToggleDiplomacy and set back to false by InitCall and by every branch that closes
	/// the main panel.
	/// </summary>
	public bool diplomacyOpen;
	/// <summary>
	/// Opened together with the main panel in OpenPanel and closed on each path that closes it.
	/// </summary>
	public DarkPanelManager darkPanel;
	//Command Skill Description panel (tooltip)
	public AbilitiesTooltip atp;
	//Scriptable Object with the sprites of abilities
	//Sprites should be loaded already apon game starting
	public AbilitiesIconsDict abilitiesIcons;

	//Dictionary that points to XML file configuration
	public Dictionary<string, CooldownAbilityStats> cooldownAbilities = new Dictionary<string, CooldownAbilityStats>();

	//Main Buttons
	public Button diplomacyButton;
	/// <summary>
	/// Runs ClosePanel, which during an unfinished level up shows a dialog instead of closing.
	/// </summary>
	public Button closeButton;

	//Info about Rank and Experience the "Level"
	public TextMeshProUGUI rank;
	/// <summary>
	/// Filled as the translated "Experience:" label followed by current/next, for example
	/// "Experience: 30/120".
	/// </summary>
	public TextMeshProUGUI experience;
	/// <summary>
	/// Its fillAmount is set in OpenPanel to experience divided by experienceToNext.
	/// </summary>
	public Image expBar;
	//If Level up is true then show the next texts
	public bool levelUp;
	/// <summary>
	/// Active only while Heimer().levelUp is true; OpenPanel toggles it on each open.
	/// </summary>
	public RectTransform pointsToDistributeBox;
	/// <summary>
	/// Always written as remaining/maximum, for example "3/5", by OpenPanel and by every case of
	/// UpdateModSkill.
	/// </summary>
	public TextMeshProUGUI pointsToDistribute;
	//Level Up Buttons
	public Button plusLeadership;
	/// <summary>
	/// Each minus button is shown only while its skill has at least one pending point and the pool
	/// is below its maximum, so a point can be taken back only after it was spent.
	/// </summary>
	public Button minusLeadership;
	/// <summary>
	/// Its GameObject name must be "leadershipInfo", because the hover handlers match objects by
	/// name; the other info images need "tacticsInfo", "empathyInfo", "managementInfo" and
	/// "InfoLuck".
	/// </summary>
	public Image infoLeadership;
	public TextMeshProUGUI leadership;
	public Button plusTactics;
	public Button minusTactics;
	public Image infoTactics;
	public TextMeshProUGUI tactics;
	public Button plusEmpathy;
	public Button minusEmpathy;
	public Image infoEmpathy;
	public TextMeshProUGUI empathy;
	public Button plusManagement;
	public Button minusManagement;
	public Image infoManagement;
	public TextMeshProUGUI management;
	/// <summary>
	/// Luck has no plus or minus buttons; it only has a text and an info image that opens the info
	/// panel at index 5.
	/// </summary>
	public TextMeshProUGUI luck;
	public Image infoLuck;
	//Info button in the bottom left corner
	public Button infoButton;
	//COnfirm Level up to save changes
	public Button confirmLevelUp;	

	//Boolean to check that levelUp is complete - all points distributed
	bool levelUpComplete;
	//Boolean to check Level up is confirmed - hence saved
	bool levelUpConfirmed;

	//Relations
	public TextMeshProUGUI relationsWithFolks;
	/// <summary>
	/// The parents of these texts, not the texts themselves, are the hover targets, and their names
	/// must be "Population", "Army", "Church", "Krovan" and "Crown" for the tooltips to appear.
	/// </summary>
	public TextMeshProUGUI relationsWithArmy;
	public TextMeshProUGUI relationsWithChurch;
	public TextMeshProUGUI relationsWithKrovan;
	public TextMeshProUGUI relationsWithCrown;

	//InfoPanel That info about Skillss is Open
	public Animator infoPanel;
	/// <summary>
	/// Filled by OpenInfoPanel from the localization tables just before the info panel animator
	/// opens.
	/// </summary>
	public TextMeshProUGUI infoTitle;
	public TextMeshProUGUI infoText;

    /// <summary>
    /// These images must be named "ab1" to "ab6" for the hover handlers; UpdateCooldownAbilities
    /// tints each one white when the ability is owned and a translucent grey otherwise.
    /// </summary>
    public Image ab1;
    public Image ab2;
    public Image ab3;
    public Image ab4;
    public Image ab5;
    public Image ab6;

    /// <summary>
    /// Runs when InitCompletedEvent fires and attaches click listeners. Each call adds one more
    /// listener to every button, so a second run would make a single click act twice.
    /// </summary>
    private void InitCall(InitCompletedEvent e)
    {
        // Starts with diplomacy closed so the first click on the diplomacy button opens it.
        diplomacyOpen = false;
        diplomacyButton.onClick.AddListener(() => {
            ToggleDiplomacy();
        });

        closeButton.onClick.AddListener(() => {
            ClosePanel();
        });

        //Level Up skills
        confirmLevelUp.onClick.AddListener(() => {
            // ConfirmLevelUp has no guard of its own; the button is only shown once every point is
            // placed, which keeps a confirm from running with points left over.
            ConfirmLevelUp();
        });

        //leadership +/- buttons
        plusLeadership.onClick.AddListener(() => {
            PlusSkill(0);
        });
        minusLeadership.onClick.AddListener(() => {
            MinusSkill(0);
        });

        //tactics +/- buttons
        plusTactics.onClick.AddListener(() => {
            PlusSkill(1);
        });
        minusTactics.onClick.AddListener(() => {
            MinusSkill(1);
        });

        //empathy +/- buttons
        plusEmpathy.onClick.AddListener(() => {
            PlusSkill(2);
        });
        minusEmpathy.onClick.AddListener(() => {
            MinusSkill(2);
        });

        //management +/- buttons
        plusManagement.onClick.AddListener(() => {
            // Management uses index 4, matching the management cases in UpdateModSkill, PlusSkill,
            // MinusSkill and OpenInfoPanel; no button here sends index 3.
            PlusSkill(4);
        });
        minusManagement.onClick.AddListener(() => {
            MinusSkill(4);
        });
    }

    /// <summary>
    /// Only registers InitCall for InitCompletedEvent, so none of the buttons respond until that
    /// event has been raised.
    /// </summary>
    public void Init()
    {
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    /// <summary>
    /// Public entry point that registers the private overload below for InitDependenciesEvent; the
    /// registration is all it does.
    /// </summary>
    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// Runs once InitDependenciesEvent fires. It makes this panel reachable as
    /// TacticalGUIManager.tgm.heimerUI, hooks the sixteen hover targets to OnPointerEnter and
    /// OnPointerExit, and starts loading the cooldown ability data.
    /// </summary>
    void InitDependencies(InitDependenciesEvent e)
    {
        //And now that TacticalGUIManager is in the correct scene we can load it
        TacticalGUIManager.tgm.heimerUI = this;
        //Add the mouse trackers for Info Buttons - Skills
        MouserPointerHandler.mph.AddMouseTracker(infoLeadership.gameObject, OnPointerEnter, OnPointerExit);
        // All sixteen trackers share the same two callbacks, which tell the targets apart only by
        // GameObject name.
        MouserPointerHandler.mph.AddMouseTracker(infoTactics.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoEmpathy.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoManagement.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoLuck.gameObject, OnPointerEnter, OnPointerExit);

        //Add mouse trackers for diplomacy boxes
        MouserPointerHandler.mph.AddMouseTracker(relationsWithFolks.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(relationsWithArmy.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(relationsWithChurch.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(relationsWithKrovan.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(relationsWithCrown.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

        //Add mouse trackers for abilities
        MouserPointerHandler.mph.AddMouseTracker(ab1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ab2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ab3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ab4.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ab5.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ab6.gameObject, OnPointerEnter, OnPointerExit);

        // OnPointerEnter reads cooldownAbilities with the dictionary indexer, so each of the six
        // ability names must be present as a key before an ability image is hovered, or the lookup
        // throws KeyNotFoundException.
        XMLsManager._manager.LoadXMLCooldownAbilities(true);
    }

    void Update()
    {
        
        
    }
    /// <summary>
    /// Sets the tint of all six ability images from MainCharacterManager ownership checks;
    /// OpenPanel calls it on each open, so the tints reflect ownership at the moment the panel
    /// opened.
    /// </summary>
    private void UpdateCooldownAbilities()
    {
        // The order ab1 to ab6 here matches the ability names OpenPanel's hover handler looks up:
        // double shifts, shouting, pocket money, loot, throw them, call the charge.
        if (MainCharacterManager._mcm.HasDoubleShifts())
        {
            ab1.color = Color.white;
        }
        else
        {
            // Owned abilities are drawn untinted; unowned ones are drawn in mid grey with alpha
            // 208 of 255, so they stay visible but look dimmed.
            ab1.color = new Color32(128, 128, 128, 208);
        }

        if (MainCharacterManager._mcm.HasShouting())
        {
            ab2.color = Color.white;
        }
        else
        {
            ab2.color = new Color32(128, 128, 128, 208);
        }

        if (MainCharacterManager._mcm.HasPocketMoney())
        {
            ab3.color = Color.white;
        }
        else
        {
            ab3.color = new Color32(128, 128, 128, 208);
        }

        if (MainCharacterManager._mcm.HasLoot())
        {
            ab4.color = Color.white;
        }
        else
        {
            ab4.color = new Color32(128, 128, 128, 208);
        }

        if (MainCharacterManager._mcm.HasThrowThem())
        {
            ab5.color = Color.white;
        }
        else
        {
            ab5.color = new Color32(128, 128, 128, 208);
        }

        if (MainCharacterManager._mcm.HasCallTheCharge())
        {
            ab6.color = Color.white;
        }
        else
        {
            ab6.color = new Color32(128, 128, 128, 208);
        }
    }


    /// <summary>
    /// Opens the panel and redraws every value from current game state. ConfirmLevelUp also calls
    /// it to refresh the view after applying points, so it must be safe to run while the panel is
    /// already open.
    /// </summary>
    public void OpenPanel()
    {
        AudioController.Play("GenericReport");

        //Open main panel
        mainAnimator.SetBool("open", true);
        // The dark backdrop opens with the panel and is closed again on each close path.
        darkPanel.Open();

        //Load points to distribute
        pointsToDistribute.text = GameDataManager._gm.Heimer().pointsToDistribute.ToString() + "/" + GameDataManager._gm.Heimer().maxPointsToDistribute.ToString();

        //Load rank and experience
        rank.text = GameDataManager._gm.Heimer().rank.ToString();
        // The label part goes through LocalizationManager; the numbers are appended as they are.
        experience.text = LocalizationManager.GetTranslation("Experience:") + " " + GameDataManager._gm.Heimer().experience + "/" + GameDataManager._gm.Heimer().experienceToNext;
        // The casts make this a floating-point division, so 30 experience of 120 gives a fill of
        // 0.25.
        expBar.fillAmount = (float)GameDataManager._gm.Heimer().experience / (float)GameDataManager._gm.Heimer().experienceToNext;

        //Load leadership from Main Character Manager. [Heimer is main character]
        leadership.text = Mathf.Clamp(MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.Heimer().pointsToLeadership + GameDataManager._gm.LeadershipModifierRE(), 0, 100) + "%";

        //Load empathy from Main Character Manager. [Heimer is main character]
        empathy.text = Mathf.Clamp(MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.Heimer().pointsToEmpathy + GameDataManager._gm.EmpathyModifierRE(), 0, 100) + "%";

        //Load tactics from Main Character Manager. [Heimer is main character]
        tactics.text = Mathf.Clamp(MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics, 0, 100) + "%";

        //Load management from Main Character Manager. [Heimer is main character]
        management.text = Mathf.Clamp(MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement + GameDataManager._gm.ManagementModifierRE(), 0, 100) + "%";

        //Load luck from Main Character Manager. [Heimer is main character]
        luck.text = (MainCharacterManager._mcm.GetLuck() + GameDataManager._gm.LuckModifierRE()) + "%";

        // The skill texts above are base value plus pending points plus, for leadership, empathy
        // and management, the modifier, clamped to 0..100; base 95, pending 3 and modifier 5 would
        // show "100%". The confirm button appears only when a level up is still open and PlusSkill
        // has already marked all points placed; levelUpComplete is a field of this panel, so it
        // survives closing and reopening.
        if (GameDataManager._gm.Heimer().levelUp && levelUpComplete)
        {
            confirmLevelUp.gameObject.SetActive(true);
        }
        else
        {
            confirmLevelUp.gameObject.SetActive(false);
        }

        //if Level up is possible
        if (GameDataManager._gm.Heimer().levelUp == false)//If it's not possible then deactivate "+" Objects for levelup
        {
            // With no level up pending, the points box and all eight plus and minus buttons are
            // hidden.
            pointsToDistributeBox.gameObject.SetActive(false);
            plusLeadership.gameObject.SetActive(false);
            minusLeadership.gameObject.SetActive(false);
            plusEmpathy.gameObject.SetActive(false);
            minusEmpathy.gameObject.SetActive(false);
            plusTactics.gameObject.SetActive(false);
            minusTactics.gameObject.SetActive(false);
            plusManagement.gameObject.SetActive(false);
            minusManagement.gameObject.SetActive(false);
        }
        else
        {
            // A level up is pending, so the points box is shown and each button is decided on its
            // own below.
            pointsToDistributeBox.gameObject.SetActive(true);
            // A plus button needs the base skill plus pending points below 100 and at least one
            // point left to spend.
            if (MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.Heimer().pointsToLeadership < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
            {
                plusLeadership.gameObject.SetActive(true);
            }
            else
            {
                plusLeadership.gameObject.SetActive(false);
            }

            // Same rule as leadership: base plus pending must stay under 100 and the pool must
            // hold a point.
            if (MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.Heimer().pointsToEmpathy < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
            {
                plusEmpathy.gameObject.SetActive(true);
            }
            else
            {
                plusEmpathy.gameObject.SetActive(false);
            }

            if (MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
            {
                plusTactics.gameObject.SetActive(true);
            }
            else
            {
                plusTactics.gameObject.SetActive(false);
            }

            if (MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
            {
                plusManagement.gameObject.SetActive(true);
            }
            else
            {
                plusManagement.gameObject.SetActive(false);
            }

            // A minus button needs pending points on this skill and a pool below its maximum. With
            // a maximum of 5 and 5 still unspent, no minus button shows at all.
            if (MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.Heimer().pointsToLeadership > 0 && GameDataManager._gm.Heimer().pointsToLeadership > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
            {
                minusLeadership.gameObject.SetActive(true);
            }
            else
            {
                minusLeadership.gameObject.SetActive(false);
            }

            if (MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.Heimer().pointsToEmpathy > 0 && GameDataManager._gm.Heimer().pointsToEmpathy > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
            {
                minusEmpathy.gameObject.SetActive(true);
            }
            else
            {
                minusEmpathy.gameObject.SetActive(false);
            }

            if (MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics > 0 && GameDataManager._gm.Heimer().pointsToTactics > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
            {
                minusTactics.gameObject.SetActive(true);
            }
            else
            {
                minusTactics.gameObject.SetActive(false);
            }

            if (MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement > 0 && GameDataManager._gm.Heimer().pointsToManagement > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
            {
                minusManagement.gameObject.SetActive(true);
            }
            else
            {
                minusManagement.gameObject.SetActive(false);
            }
        }

        // Ability tints are refreshed on each open, so ownership gained while the panel was closed
        // shows the next time it opens.
        UpdateCooldownAbilities();

        // ConfirmLevelUp sets levelUpConfirmed to true and then calls this method, which clears it
        // again. Closing still works after a confirm because levelUp is false by then, so
        // ClosePanel takes its plain branch.
        levelUpConfirmed = false;
    }

    /// <summary>
    /// Shows help for the hovered object, picked by its GameObject name: faction names show a text
    /// tooltip, info images open the info panel with their skill index, and ability images show the
    /// ability tooltip. Names not listed do nothing.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Army":
                // Faction tooltips go through the shared tooltip on TacticalGUIManager, not
                // through atp.
                TacticalGUIManager.tgm.mmttp.SetTooltip("Relations with the Army");
                break;
            case "Church":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Relations with the Church");
                break;
            case "Crown":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Relations with the Crown");
                break;
            case "Krovan":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Relations with the Krovan");
                break;
            case "Population":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Relations with the Population");
                break;

            case "leadershipInfo":
                // The indices passed here match the cases of OpenInfoPanel: 0, 1, 2, 4 and 5.
                OpenInfoPanel(0);
                break;
            case "tacticsInfo":
                OpenInfoPanel(1);
                break;
            case "empathyInfo":
                OpenInfoPanel(2);
                break;
            case "managementInfo":
                OpenInfoPanel(4);
                break;
            case "InfoLuck":
                OpenInfoPanel(5);
                break;

            case "ab1":
                // The keys must match the ability names in cooldownAbilities exactly, including
                // case and punctuation, or the indexer throws.
                atp.SetTooltip(cooldownAbilities["Double shifts"], true);
                break;
            case "ab2":
                atp.SetTooltip(cooldownAbilities["Shouting and bullying"], true);
                break;
            case "ab3":
                atp.SetTooltip(cooldownAbilities["Pocket money"], true);
                break;
            case "ab4":
                atp.SetTooltip(cooldownAbilities["Loot the corpses"], true);
                break;
            case "ab5":
                atp.SetTooltip(cooldownAbilities["Throw them everything you have!"], true);
                break;
            case "ab6":
                atp.SetTooltip(cooldownAbilities["Call the charge!"], true);
                break;
        }
    }

    /// <summary>
    /// Undoes OnPointerEnter by name: faction names hide the shared tooltip, info names close the
    /// info panel, and ability names hide atp. Names not listed are ignored.
    /// </summary>
    private void OnPointerExit(GameObject hovered)
    {
        switch (hovered.name)
        {

            case "InfoAnger":
                CloseInfoPanel();
                break;

            case "InfoDrunkenness":
                CloseInfoPanel();
                break;

            case "Army":
                // Faction tooltips were shown on mmttp, so they are hidden there and not on atp.
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                break;
            case "Church":
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                break;
            case "Crown":
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                break;
            case "Krovan":
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                break;
            case "Population":
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                break;

            case "leadershipInfo":
                // CloseInfoPanel also hides atp, so leaving an info image hides the ability
                // tooltip too.
                CloseInfoPanel();
                break;
            case "tacticsInfo":
                CloseInfoPanel();
                break;
            case "empathyInfo":
                CloseInfoPanel();
                break;
            case "selfControlInfo":
                CloseInfoPanel();
                break;
            case "managementInfo":
                CloseInfoPanel();
                break;
            case "InfoLuck":
                CloseInfoPanel();
                break;

            case "ab1": 
                atp.HideTooltip();
                break;
            case "ab2":
                atp.HideTooltip();
                break;
            case "ab3":
                atp.HideTooltip();
                break;
            case "ab4":
                atp.HideTooltip();
                break;
            case "ab5":
                atp.HideTooltip();
                break;
            case "ab6":
                atp.HideTooltip();
                break;
        }
    }

    //Close all main panels
    public void ClosePanel()
    {
        // While a level up is open, the panel closes at once only if every point is placed and
        // confirmed. Otherwise a dialog asks first and closing is left to ConfirmCloseLevelUp.
        if (GameDataManager._gm.Heimer().levelUp)
        {
            if (levelUpComplete && levelUpConfirmed)
            {
                // Closing also collapses the diplomacy subpanel and clears heimerOpen on
                // TacticalGUIManager.
                mainAnimator.SetBool("open", false);
                darkPanel.Close();
                diplomacyOpen = false;
                diplomacyAnimator.SetBool("open", false);
                TacticalGUIManager.tgm.heimerOpen = false;
            }
            else
            {
                // The dialog calls ConfirmCloseLevelUp with the player's answer; nothing closes
                // until that callback runs with true.
                TacticalGUIManager.tgm.dialogBox.InitDialog("To make the skill points effective you have to distribute them all and confirm. Close anyway?", ConfirmCloseLevelUp);
            }
        }
        else
        {
            mainAnimator.SetBool("open", false);
            darkPanel.Close();
            diplomacyOpen = false;
            diplomacyAnimator.SetBool("open", false);
            TacticalGUIManager.tgm.heimerOpen = false;
        }
        // These run on every call, including when only the dialog was shown, so the ability
        // tooltip is hidden and both sounds play either way.
        atp.HideTooltip();
        AudioController.Play("UIClick");
        AudioController.Play("GenericReport");

    }

    /// <summary>
    /// Closes the panel only on a true answer. Pending points stay in the pointsTo counters and the
    /// pool keeps its value, so OpenPanel shows them again next time. On false the panel stays open
    /// unchanged.
    /// </summary>
    public void ConfirmCloseLevelUp(bool confirm)
    {
        if (confirm)
        {
            AudioController.Play("UIClick");
            mainAnimator.SetBool("open", false);
            darkPanel.Close();
            diplomacyOpen = false;
            diplomacyAnimator.SetBool("open", false);
            TacticalGUIManager.tgm.heimerOpen = false;
        }
    }

    /// <summary>
    /// Each call flips the diplomacy subpanel. The relation values are read only when it opens, so
    /// changes made while it is open show after it is closed and opened again.
    /// </summary>
    public void ToggleDiplomacy()
    {
        AudioController.Play("UIClick");

        if (diplomacyOpen)
        {
            diplomacyOpen = false;
            diplomacyAnimator.SetBool("open", false);
        }
        else
        {
            diplomacyOpen = true;
            diplomacyAnimator.SetBool("open", true);

            //Add real values to relations. Name is "Side with"
            relationsWithArmy.text = GameDataManager._gm.Heimer().relationsWithArmy + "%";
            relationsWithCrown.text = GameDataManager._gm.Heimer().relationsWithCrown + "%";
            relationsWithChurch.text = GameDataManager._gm.Heimer().relationsWithChurch + "%";
            relationsWithFolks.text = GameDataManager._gm.Heimer().relationsWithFolks + "%";
            relationsWithKrovan.text = GameDataManager._gm.Heimer().relationsWithKrovan + "%";
        }
    }

    /// <summary>
    /// Applies a finished level up. It first ends the level up, then moves each skill's pending
    /// points into MainCharacterManager and zeroes them, and finally redraws through OpenPanel.
    /// With pending leadership 2 and tactics 0, only AddToLeadership(2) runs.
    /// </summary>
    public void ConfirmLevelUp()
    {
        AudioController.Play("UIClick");
        // Cleared so the next level up must again be filled completely before the confirm button
        // returns.
        levelUpComplete = false;
        // Must be cleared before the OpenPanel call at the end, so the redraw hides the points box
        // and all plus and minus buttons.
        GameDataManager._gm.Heimer().levelUp = false;

        //Add points to the skills
        if (GameDataManager._gm.Heimer().pointsToLeadership > 0)
        {
            // The pending counter is zeroed right after the transfer, so a second confirm would
            // add nothing.
            MainCharacterManager._mcm.AddToLeadership(GameDataManager._gm.Heimer().pointsToLeadership);
            GameDataManager._gm.Heimer().pointsToLeadership = 0;
        }

        if (GameDataManager._gm.Heimer().pointsToTactics > 0)
        {
            MainCharacterManager._mcm.AddToTactics(GameDataManager._gm.Heimer().pointsToTactics);
            GameDataManager._gm.Heimer().pointsToTactics = 0;
        }

        if (GameDataManager._gm.Heimer().pointsToEmpathy > 0)
        {
            MainCharacterManager._mcm.AddToEmpathy(GameDataManager._gm.Heimer().pointsToEmpathy);
            GameDataManager._gm.Heimer().pointsToEmpathy = 0;
        }

        if (GameDataManager._gm.Heimer().pointsToManagement > 0)
        {
            MainCharacterManager._mcm.AddToManagement(GameDataManager._gm.Heimer().pointsToManagement);
            GameDataManager._gm.Heimer().pointsToManagement = 0;
        }

        // Hidden at once; OpenPanel would also hide it, because levelUp is now false.
        confirmLevelUp.gameObject.SetActive(false);

        //stop blinking ;) Show Heimer is level up!
        TacticalGUIManager.tgm.BlinkingHeimer(false);

        // Set here but cleared again by the OpenPanel call that follows.
        levelUpConfirmed = true;

        // Redraws the texts with the new base values and no pending points.
        OpenPanel();
    }

    /// <summary>
    /// Redraws one skill after a point moves: the pool text, that skill's value text, and its own
    /// plus and minus buttons. Other skills' buttons are left as they are, so PlusSkill and
    /// MinusSkill adjust those themselves afterwards. Any index other than 0, 1, 2 or 4 changes
    /// nothing.
    /// </summary>
    public void UpdateModSkill(int skill)
    {
        switch (skill)
        {
            case 0:
                // The pool text is rewritten in every case because each point move changes the
                // pool.
                pointsToDistribute.text = GameDataManager._gm.Heimer().pointsToDistribute.ToString() + "/" + GameDataManager._gm.Heimer().maxPointsToDistribute.ToString();
                leadership.text = Mathf.Clamp(MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.LeadershipModifierRE() + GameDataManager._gm.Heimer().pointsToLeadership, 0, 100) + "%";
                // As in OpenPanel, the upper limit here counts the pending points, so plus hides
                // once base plus pending reaches 100.
                if (MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.Heimer().pointsToLeadership < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
                {
                    plusLeadership.gameObject.SetActive(true);
                }
                else
                {
                    plusLeadership.gameObject.SetActive(false);
                }

                // Same three-part test as OpenPanel, so the buttons look the same whether reached
                // by opening or by clicking.
                if (MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.Heimer().pointsToLeadership > 0 && GameDataManager._gm.Heimer().pointsToLeadership > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
                {
                    minusLeadership.gameObject.SetActive(true);
                }
                else
                {
                    minusLeadership.gameObject.SetActive(false);
                }
                break;

            case 1:
                pointsToDistribute.text = GameDataManager._gm.Heimer().pointsToDistribute.ToString() + "/" + GameDataManager._gm.Heimer().maxPointsToDistribute.ToString();
                // The tactics text adds no modifier, the same as in OpenPanel.
                tactics.text = Mathf.Clamp(MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics, 0, 100) + "%";
                if (MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
                {
                    plusTactics.gameObject.SetActive(true);
                }
                else
                {
                    plusTactics.gameObject.SetActive(false);
                }

                if (MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics > 0 && GameDataManager._gm.Heimer().pointsToTactics > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
                {
                    minusTactics.gameObject.SetActive(true);
                }
                else
                {
                    minusTactics.gameObject.SetActive(false);
                }
                break;

            case 2:
                pointsToDistribute.text = GameDataManager._gm.Heimer().pointsToDistribute.ToString() + "/" + GameDataManager._gm.Heimer().maxPointsToDistribute.ToString();
                empathy.text = Mathf.Clamp(MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.EmpathyModifierRE() + GameDataManager._gm.Heimer().pointsToEmpathy, 0, 100) + "%";
                if (MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.Heimer().pointsToEmpathy < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
                {
                    plusEmpathy.gameObject.SetActive(true);
                }
                else
                {
                    plusEmpathy.gameObject.SetActive(false);
                }

                if (MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.Heimer().pointsToEmpathy > 0 && GameDataManager._gm.Heimer().pointsToEmpathy > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
                {
                    minusEmpathy.gameObject.SetActive(true);
                }
                else
                {
                    minusEmpathy.gameObject.SetActive(false);
                }
                break;

            // Management is case 4, the index its buttons pass in.
            case 4:
                
                pointsToDistribute.text = GameDataManager._gm.Heimer().pointsToDistribute.ToString() + "/" + GameDataManager._gm.Heimer().maxPointsToDistribute.ToString();
                management.text = Mathf.Clamp(MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement + GameDataManager._gm.ManagementModifierRE(), 0, 100) + "%";
                if (MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement < 100 && GameDataManager._gm.Heimer().pointsToDistribute > 0)
                {
                    plusManagement.gameObject.SetActive(true);
                }
                else
                {
                    plusManagement.gameObject.SetActive(false);
                }

                if (MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement > 0 && GameDataManager._gm.Heimer().pointsToManagement > 0 && GameDataManager._gm.Heimer().pointsToDistribute < GameDataManager._gm.Heimer().maxPointsToDistribute)
                {
                    minusManagement.gameObject.SetActive(true);
                }
                else
                {
                    minusManagement.gameObject.SetActive(false);
                }
                break;
        }        
    }

    /// <summary>
    /// Spends one point from the pool on the given skill. The method does not check the pool
    /// itself; the plus buttons are only visible while the pool is above zero, and that is what
    /// keeps it from going negative.
    /// </summary>
    public void PlusSkill(int skill)
    {
        AudioController.Play("UIClick");
        switch (skill)
        {
            case 0:
                GameDataManager._gm.Heimer().pointsToLeadership+= 1;
                GameDataManager._gm.Heimer().pointsToDistribute-= 1;
                break;

            case 1:
                GameDataManager._gm.Heimer().pointsToTactics+= 1;
                GameDataManager._gm.Heimer().pointsToDistribute-= 1;
                break;

            case 2:
                GameDataManager._gm.Heimer().pointsToEmpathy+= 1;
                GameDataManager._gm.Heimer().pointsToDistribute-= 1;
                break;

            case 4:
                GameDataManager._gm.Heimer().pointsToManagement+= 1;
                GameDataManager._gm.Heimer().pointsToDistribute-= 1;
                break;
        }

        // Redraws the clicked skill before the pool check below, so when the pool hits zero the
        // check overrides the plus buttons of every skill, not just this one.
        UpdateModSkill(skill);

        // With a pool of 3, the third click brings it to 0; the level up is then marked complete,
        // confirm is offered, and every plus button is hidden.
        if (GameDataManager._gm.Heimer().pointsToDistribute == 0)
        {
            // Any new distribution needs a fresh confirm before ClosePanel will close without
            // asking.
            levelUpConfirmed = false;
            confirmLevelUp.gameObject.SetActive(true);
            levelUpComplete = true;
            plusEmpathy.gameObject.SetActive(false);
            plusLeadership.gameObject.SetActive(false);
            plusTactics.gameObject.SetActive(false);
            plusManagement.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns one pending point of the given skill to the pool, then redraws that skill. The minus
    /// buttons are shown only while that skill has pending points, which keeps its counter from
    /// dropping below zero.
    /// </summary>
    public void MinusSkill(int skill)
    {
        AudioController.Play("UIClick");

        switch (skill)
        {
            case 0:
                GameDataManager._gm.Heimer().pointsToLeadership-= 1;
                GameDataManager._gm.Heimer().pointsToDistribute+= 1;
                break;

            case 1:
                GameDataManager._gm.Heimer().pointsToTactics-= 1;
                GameDataManager._gm.Heimer().pointsToDistribute+= 1;
                break;

            case 2:
                GameDataManager._gm.Heimer().pointsToEmpathy-= 1;
                GameDataManager._gm.Heimer().pointsToDistribute+= 1;
                break;

            case 3:
                GameDataManager._gm.Heimer().pointsToSelfControl-= 1;
                GameDataManager._gm.Heimer().pointsToDistribute+= 1;
                break;

            case 4:
                GameDataManager._gm.Heimer().pointsToManagement-= 1;
                GameDataManager._gm.Heimer().pointsToDistribute+= 1;
                break;
        }

        // Redraws the clicked skill first; the block below then deals with state shared by all
        // skills.
        UpdateModSkill(skill);

        // With points back in the pool, the level up counts as incomplete again, and every plus
        // button is reshown unless that skill has reached its limit.
        if (GameDataManager._gm.Heimer().pointsToDistribute > 0)
        {
            confirmLevelUp.gameObject.SetActive(false);
            levelUpComplete = false;
            levelUpConfirmed = false;
            // The pool is known to be above zero here, so only the 100 limit decides: empathy at
            // base 98 with 2 pending stays hidden, and at 1 pending it shows.
            plusEmpathy.gameObject.SetActive(MainCharacterManager._mcm.GetEmpathy() + GameDataManager._gm.Heimer().pointsToEmpathy < 100);
            plusLeadership.gameObject.SetActive(MainCharacterManager._mcm.GetLeadership() + GameDataManager._gm.Heimer().pointsToLeadership < 100);
            plusTactics.gameObject.SetActive(MainCharacterManager._mcm.GetTactics() + GameDataManager._gm.Heimer().pointsToTactics < 100);
            plusManagement.gameObject.SetActive(MainCharacterManager._mcm.GetManagement() + GameDataManager._gm.Heimer().pointsToManagement < 100);
        }
    }

    /// <summary>
    /// Fills the info panel for a skill index and opens it. The title comes from
    /// TacticalGUIManager.tgm.skillsDescriptions at that same index, so that list needs an entry at
    /// every index used, up to 5 for luck. For any other index the panel opens with its previous
    /// text.
    /// </summary>
    public void OpenInfoPanel(int skill)
    {
        switch (skill)
        {
            case 0:
                // The entry's Key is passed to LocalizationManager as a translation term, not
                // shown as it is.
                infoTitle.text = LocalizationManager.GetTranslation(TacticalGUIManager.tgm.skillsDescriptions[skill].Key);
                infoText.text = LocalizationManager.GetTranslation("LEADERSHIP_DESC");
                break;

            case 1:
                infoTitle.text = LocalizationManager.GetTranslation(TacticalGUIManager.tgm.skillsDescriptions[skill].Key);
                infoText.text = LocalizationManager.GetTranslation("TACTICS_DESC");
                break;

            case 2:
                infoTitle.text = LocalizationManager.GetTranslation(TacticalGUIManager.tgm.skillsDescriptions[skill].Key);
                infoText.text = LocalizationManager.GetTranslation("EMPATHY_DESC");
                break;

            case 4:
                infoTitle.text = LocalizationManager.GetTranslation(TacticalGUIManager.tgm.skillsDescriptions[skill].Key);
                infoText.text = LocalizationManager.GetTranslation("MANAGEMENT_DESC");
                break;

            case 5:
                infoTitle.text = LocalizationManager.GetTranslation(TacticalGUIManager.tgm.skillsDescriptions[skill].Key);
                infoText.text = LocalizationManager.GetTranslation("LUCK_DESC");
                break;
        }
        // Runs after the switch, so the panel opens even if no case matched.
        infoPanel.SetBool("open", true);
    }

    /// <summary>
    /// Closes the info panel and also hides the ability tooltip; OnPointerExit calls it when the
    /// pointer leaves any skill info image.
    /// </summary>
    public void CloseInfoPanel()
    {
        infoPanel.SetBool("open", false);
        atp.HideTooltip();
    }
} 
