/*
 * Fills a pre-battle summary panel from the current battle and several global managers, then turns
 * the player's choice into launching the battle scene, surrendering, auto-resolving, or forcing a
 * win or loss through buttons that stay hidden until a key chord reveals them. OpenPanel stores
 * the current battle in thisBattle and then runs the Set* methods in a fixed order.
 * SetBattleModifiers comes first because it calls BattleModifiersManager.InitModifier, and later
 * steps read that manager's fields such as modifierClass and moralModifier. SetProvinces records
 * playerProvince, which OpenAutoResolve passes on later. Start wires the buttons and hover
 * tracking, so OnPointerEnter chooses a tooltip by the hovered object's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Every method below reads thisBattle, so OpenPanel has to run before any Set* method, button
/// handler or tooltip that uses it.
/// </summary>
public class FullBattlePanel : MonoBehaviour
{
    //Battle
    [Header ("Battle")]
    public TextMeshProUGUI battleTitle;
    public TextMeshProUGUI battleDescription;
    public Image battleImage;
    //Heimer
    [Header ("Heimer")]
    public GameObject heimerPortrait;
    public TextMeshProUGUI heimerDamage;
    public TextMeshProUGUI heimerMorale;
    //battleboard
    [Header ("BattleBoard")]
    public List<OfficerPortraitManager> boardPortraits;
    /// <summary>
    /// UpdatePerks always walks indices 0 to 14, so this list needs at least fifteen entries.
    /// </summary>
    public List<PerkModifierElementUI> perksElements;
    public TextMeshProUGUI boardDamage;
    public TextMeshProUGUI boardRange;
    public TextMeshProUGUI boardFirerate;
    public TextMeshProUGUI boardMorale;
    public RectTransform perksContentsPanels;
    //Provinces and Modifiers
    [Header ("ProvincesAndModifiers")]
    public Image enemyLogo;
    public Image playerLogo;
    public Image enemySettlements;
    public Image playerSettlement;
    public string enemyName;
    public TextMeshProUGUI battleModifiers;
    public TextMeshProUGUI battleMorale;
    public TextMeshProUGUI battleHealth;
    public TextMeshProUGUI battleTimer;
    public TextMeshProUGUI battleEnemiesSpeed;
    public RectTransform enemiesContentsPanels;
    //Towers and Soldiers
    [Header ("TowersAndSoldiers")]
    public TextMeshProUGUI totalDamage;
    public TextMeshProUGUI totalRange;
    public TextMeshProUGUI totalFirerate;
    public TextMeshProUGUI totalMorale;
    public TextMeshProUGUI totalHealth;
    //Economy
    [Header ("TotalEconomy")]
    public TextMeshProUGUI totalGold;
    public TextMeshProUGUI totalWood;
    public TextMeshProUGUI totalStone;
    public TextMeshProUGUI totalIron;
    //Enemies
    [Header ("TotalEnemies")]
    public TextMeshProUGUI enemiesTimer;
    public TextMeshProUGUI enemiesSpeed;
    //The shared data
    public Battle thisBattle;
    public DarkPanelManager darkPanel;
    public Button declareAttack;
    public Button declareSurrender;
    /// <summary>
    /// Start hides this button and the lose button. Only the key chord in Update shows them again.
    /// </summary>
    public Button winButton;
    public Button loseButton;
    public Button closeButton;
    public Button goToBoardButton;
    public Button autoresolveButton;
    public AutoresolveUI autoresolveUI;
    /// <summary>
    /// Written only by SetProvinces. It holds the province treated as the player's side of the
    /// current battle.
    /// </summary>
    public int playerProvince;
    public void OpenAutoResolve()
    {
        // playerProvince comes from the most recent SetProvinces call, so this assumes the panel
        // has been opened for the current battle.
        autoresolveUI.OpenAutoresolve(playerProvince, thisBattle.riot);
    }
    void Start()
    {
        // Start runs once for the component's lifetime, even though the panel is later toggled
        // active and inactive, so these listeners are added exactly once.
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        declareAttack.onClick.AddListener(delegate { DeclareAttack(); });
        declareSurrender.onClick.AddListener(delegate { DeclareSurrender(); });
        autoresolveButton.onClick.AddListener(delegate { OpenAutoResolve(); });
        MouserPointerHandler.mph.AddMouseTracker(declareAttack.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(declareSurrender.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(autoresolveButton.gameObject, OnPointerEnter, OnPointerExit);
        // For these value labels the tracker is registered on the label's parent rather than on
        // the text itself. OnPointerEnter switches on the hovered object's name, so those parent
        // objects must carry names such as "TotalGold" or "BattleMorale" for a tooltip to appear.
        MouserPointerHandler.mph.AddMouseTracker(enemiesTimer.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(enemiesSpeed.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalGold.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalWood.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalStone.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalIron.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(heimerDamage.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(heimerMorale.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(boardDamage.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(boardRange.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(boardFirerate.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(boardMorale.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(enemyLogo.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(playerLogo.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(battleModifiers.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(battleMorale.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(battleHealth.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(battleTimer.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(battleEnemiesSpeed.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalDamage.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalRange.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalFirerate.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalMorale.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalHealth.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        // In the tooltip switch, the objects named Officer_1, Officer_2 and Officer_3 map to board
        // slots 0, 1 and 2.
        MouserPointerHandler.mph.AddMouseTracker(boardPortraits[0].gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(boardPortraits[1].gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(boardPortraits[2].gameObject, OnPointerEnter, OnPointerExit);

        // The win and lose handlers are wired here but the buttons start hidden. They appear only
        // after the Update key chord.
        winButton.onClick.AddListener(delegate { Win(); });
        loseButton.onClick.AddListener(delegate { Lose(); });
        winButton.gameObject.SetActive(false);
        loseButton.gameObject.SetActive(false);
        foreach (PerkModifierElementUI pme in perksElements)
        {
            pme.SetPointerHandler();
        }
        // The panel is moved onto its anchor and then deactivated, so it stays invisible until
        // OpenPanel activates it.
        this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.gameObject.SetActive(false);
    }
    void Update()
    {
        // All three conditions are needed: both shift keys held down, and L pressed on this exact
        // frame. Once shown, the win and lose buttons stay visible because nothing in this class
        // hides them again. Update only runs while the panel is active.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.L))
        {
            winButton.gameObject.SetActive(true);
            loseButton.gameObject.SetActive(true);
        }
    }
    public void OpenPanel()
    {
        // The call order below matters. SetBattleModifiers initialises the modifier manager, and
        // SetBattleFlavor and SetTotals then read its fields.
        thisBattle = GameDataManager._gm.CurrentBattle();
        SetBattleModifiers();
        SetBattleFlavor();
        SetHeimer();
        SetBoard();
        SetProvinces();
        SetTotals();
        darkPanel.Open();
        this.gameObject.SetActive(true);
        // This flag is set after the panel becomes active and cleared again in ClosePanel.
        TacticalGUIManager.tgm.fullBattlePanelOpen = true;
        // The autoresolve button is hidden only when a campaign is active and the defending
        // province is 25. In every other case it is shown, which resets any earlier hiding.
        if (CampaignManager.campaign.IsCampaignActive())
        {
            if (thisBattle.defendingProvince == 25)
            {
                autoresolveButton.gameObject.SetActive(false);
            }
            else
            {
                autoresolveButton.gameObject.SetActive(true);
            }
        }
        else
        {
            autoresolveButton.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Reverses OpenPanel's visible effects. It also hides any tooltip the hover handlers left
    /// showing.
    /// </summary>
    public void ClosePanel()
    {
        darkPanel.Close();
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        this.gameObject.SetActive(false);
        TacticalGUIManager.tgm.fullBattlePanelOpen = false;
    }
    public void SetBattleModifiers()
    {
        // Buckets the raw modifier into a class from -3 to 3. For example, -30 and -25 give -3,
        // -10 gives -2, -5 gives -1, 10 gives 1, 11 gives 2, and 26 gives 3. Exactly 0 matches no
        // branch and keeps the class at 0.
        int modifierClass = 0;
        if (thisBattle.modifier <= -25){
            modifierClass = -3;
        }else if (thisBattle.modifier > -25 && thisBattle.modifier <= -10){
            modifierClass = -2;
        }else if (thisBattle.modifier > -10 && thisBattle.modifier < 0){
            modifierClass = -1;
        }else if (thisBattle.modifier > 0 && thisBattle.modifier <= 10){
            modifierClass = 1;
        }else if (thisBattle.modifier > 10 && thisBattle.modifier <= 25){
            modifierClass = 2;
        }else if (thisBattle.modifier > 25){
            modifierClass = 3;
        }
        BattleModifiersManager._bmm.InitModifier(modifierClass);
        // A plus sign is added only for positive values, and negatives carry their own minus.
        // Unlike the other labels, a zero modifier prints as "0%" rather than a dash.
        string modifierPrefix = "";
        if (thisBattle.modifier > 0)
        {
            modifierPrefix = "+";
        }else{
            modifierPrefix = "";
        }
        // Picks the province on the other side from the player's. It is the attacking province in
        // a hostile battle and the defending one otherwise, which mirrors how SetHeimer picks the
        // player's province.
        int scoutingCampaign;
        if (thisBattle.hostile)
        {
            scoutingCampaign = thisBattle.attackingProvince;
        }
        else
        {
            scoutingCampaign = thisBattle.defendingProvince;
        }
        if (ProvinceAccess.pa.ProvinceDefenseScouted(scoutingCampaign))
        {
            battleModifiers.text = modifierPrefix + thisBattle.modifier.ToString() + "%";
            // The manager's modifiers are treated as fractions and scaled to percent. For example,
            // 0.15 shows as "+15%" and -0.2 as "-20%", while zero shows a dash.
            if (BattleModifiersManager._bmm.moralModifier != 0)
            {
                if (BattleModifiersManager._bmm.moralModifier > 0)
                {
                    battleMorale.text = "+" + (BattleModifiersManager._bmm.moralModifier * 100f) + "%";
                }else{
                    battleMorale.text = (BattleModifiersManager._bmm.moralModifier * 100f) + "%";
                }
            }else{
                battleMorale.text = "-";
            }
            if (BattleModifiersManager._bmm.healthModifier != 0)
            {
                if (BattleModifiersManager._bmm.healthModifier > 0)
                {
                    battleHealth.text = "+" + (BattleModifiersManager._bmm.healthModifier * 100f) + "%";
                }else{
                    battleHealth.text = (BattleModifiersManager._bmm.healthModifier * 100f) + "%";
                }
            }else{
                battleHealth.text = "-";
            }
            if (BattleModifiersManager._bmm.enemiesSpeedModifier != 0)
            {
                if (BattleModifiersManager._bmm.enemiesSpeedModifier > 0)
                {
                    battleEnemiesSpeed.text = "+" + (BattleModifiersManager._bmm.enemiesSpeedModifier * 100f) + "%";
                }else{
                    battleEnemiesSpeed.text = (BattleModifiersManager._bmm.enemiesSpeedModifier * 100f) + "%";
                }
            }else{
                battleEnemiesSpeed.text = "-";
            }
            if (BattleModifiersManager._bmm.timeBetweenWavesModifier != 0)
            {
                if (BattleModifiersManager._bmm.timeBetweenWavesModifier > 0)
                {
                    battleTimer.text = "+" + (BattleModifiersManager._bmm.timeBetweenWavesModifier * 100f) + "%";
                }else{
                    battleTimer.text = (BattleModifiersManager._bmm.timeBetweenWavesModifier * 100f) + "%";
                }
            }else{
                battleTimer.text = "-";
            }
        }
        else
        {
            // Without scouting, every battle-modifier label shows "?". The modifier class was
            // still sent to InitModifier above.
            battleModifiers.text = "?";
            battleMorale.text = "?";
            battleHealth.text = "?";
            battleEnemiesSpeed.text = "?";
            battleTimer.text = "?";
        }
    }
    public void SetBattleFlavor()
    {
        if (thisBattle.riot)
        {
            // The province name returned by GetName is itself passed through translation, so it
            // acts as a localization key.
            battleTitle.text = LocalizationManager.GetTranslation("Riot in:") + " " + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(thisBattle.defendingProvince));
        }
        else
        {
            battleTitle.text = LocalizationManager.GetTranslation("Battle for:") + " " + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(thisBattle.defendingProvince));
        }
        // The description key is built from the manager's modifierClass. For example, class -2
        // gives "ODDS_-2" and class 0 gives "ODDS_0", so one translation is needed for each class
        // value.
        if (ProvinceAccess.pa.ProvinceDefenseScouted(thisBattle.defendingProvince))
        {
            battleDescription.text = LocalizationManager.GetTranslation("ODDS_" + BattleModifiersManager._bmm.modifierClass);
        }
        else
        {
            battleDescription.text = LocalizationManager.GetTranslation("ODDS_UNKNOWN");
        }
    }
    public void SetHeimer()
    {
        // The player's province is the defending one when the battle is hostile and the attacking
        // one otherwise.
        int playerProv;
        if (thisBattle.hostile)
        {
            playerProv = thisBattle.defendingProvince;
        }
        else
        {
            playerProv = thisBattle.attackingProvince;
        }
        // With an HQ in the player's province, the manager's isHeimerInCommand flag is set and the
        // two main-character modifiers are shown. For example, an authority modifier of 5 shows
        // "+5%", -3 shows "-3%", and 0 shows "-". Without an HQ the flag is cleared and both
        // labels show dashes.
        if (ProvinceAccess.pa.HasHQ(playerProv))
        {
            BattleModifiersManager._bmm.isHeimerInCommand = true;
            heimerPortrait.SetActive(true);
            int authorityMod = MainCharacterManager._mcm.LdAuthorityMod();
            if (authorityMod > 0)
            {
                heimerMorale.text = "+" + authorityMod + "%";
            }else if (authorityMod < 0){
                heimerMorale.text = authorityMod + "%";
            }else{
                heimerMorale.text = "-";
            }
            int tractionMod = MainCharacterManager._mcm.TcDamageMod();
            if (tractionMod > 0)
            {
                heimerDamage.text = "+" + tractionMod + "%";
            }else{
                if (tractionMod < 0)
                {
                    heimerDamage.text = tractionMod + "%";
                }else{
                    heimerDamage.text = "-";
                }
            }
        }
        else
        {
            BattleModifiersManager._bmm.isHeimerInCommand = false;
            heimerPortrait.SetActive(false);
            heimerMorale.text = "-";
            heimerDamage.text = "-";
        }
    }
    public void SetBoard()
    {
        // The four board totals are read once here and only formatted below. SetTotals reads them
        // again separately.
        int dm = BoardManager._bm.GetTotalDamage();
        int rm = BoardManager._bm.GetTotalRange();
        int fm = BoardManager._bm.GetTotalFireRate();
        int mm = BoardManager._bm.GetTotalMorale();
        // There are always exactly three slots, and -1 marks an empty one. For example, board
        // officers {4, -1, 7} show portraits 0 and 2, filled with officers 4 and 7, and hide
        // portrait 1.
        for (int i = 0; i < 3; i++)
        {
            if (GameDataManager._gm.GetBoardOfficers()[i] != -1)
            {
                boardPortraits[i].gameObject.SetActive(true);
                boardPortraits[i].GetComponent<OfficerPortraitManager>().Init(GameDataManager._gm.GetOfficer(GameDataManager._gm.GetBoardOfficers()[i]));
            }
            else
            {
                boardPortraits[i].gameObject.SetActive(false);
            }
        }
        // Each label follows the same pattern: a plus sign before positive values, the value's own
        // minus for negatives, and a dash for zero. For example, 12 shows as "+12%".
        if ( dm > 0)
        {
            boardDamage.text = "+" + dm + "%";
        }else if (dm < 0){
            boardDamage.text = dm + "%";
        }
        else{
            boardDamage.text = "-";
        }
        if ( rm > 0)
        {
            boardRange.text = "+" + rm + "%";
        }else if (rm < 0){
            boardRange.text = rm + "%";
        }
        else{
            boardRange.text = "-";
        }
        if ( fm > 0)
        {
            boardFirerate.text = "+" + fm + "%";
        }else if (fm < 0){
            boardFirerate.text = fm + "%";
        }
        else{
            boardFirerate.text = "-";
        }
        if ( mm > 0)
        {
            boardMorale.text = "+" + mm + "%";
        }else if (mm < 0){
            boardMorale.text = mm + "%";
        }
        else{
            boardMorale.text = "-";
        }
        // The perk list shows at most fifteen entries, the size fixed in UpdatePerks.
        UpdatePerks(BoardManager._bm.ReturnAllPerks());
    }
    public void SetProvinces()
    {
        // In a riot, both settlement images come from the defending province, and the attacking
        // province is recorded as the player's.
        if (thisBattle.riot)
        {
            enemyLogo.sprite = Ico._i.Faction(Faction.REBELS);
            playerSettlement.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(thisBattle.defendingProvince));
            enemySettlements.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(thisBattle.defendingProvince));
            enemyLogo.sprite = Ico._i.Faction(Faction.PLAYER);
            playerProvince = thisBattle.attackingProvince;
        }
        else
        {
            // When the battle is hostile, the enemy is the attacker and the player holds the
            // defending province. Otherwise the roles swap. The enemy logo always follows the
            // owner of the enemy-side province.
            if (thisBattle.hostile)
            {
                enemySettlements.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(thisBattle.attackingProvince));
                playerSettlement.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(thisBattle.defendingProvince));
                enemyLogo.sprite = Ico._i.Faction(ProvinceAccess.pa.GetOwner(thisBattle.attackingProvince));
                playerProvince = thisBattle.defendingProvince;
            }
            else
            {
                playerSettlement.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(thisBattle.attackingProvince));
                enemySettlements.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(thisBattle.defendingProvince));
                enemyLogo.sprite = Ico._i.Faction(ProvinceAccess.pa.GetOwner(thisBattle.defendingProvince));
                playerProvince = thisBattle.attackingProvince;
            }
        }
    }
    public void SetTotals()
    {
        // Damage and morale add the main character's modifiers to the board totals, while range
        // and fire rate come from the board only. For example, board damage 10 with a damage
        // modifier of -5 shows "+5%".
        int dm = BoardManager._bm.GetTotalDamage() + MainCharacterManager._mcm.TcDamageMod();
        int rm = BoardManager._bm.GetTotalRange();
        int fm = BoardManager._bm.GetTotalFireRate();
        int mm = BoardManager._bm.GetTotalMorale() + MainCharacterManager._mcm.LdAuthorityMod();
        int hm;

        bool scouting = false;
        int attacking;
        // This uses the same opposing-province choice as SetBattleModifiers, so the two panels
        // agree on whether scouting applies.
        if (thisBattle.hostile)
        {
            attacking = thisBattle.attackingProvince;
        }
        else
        {
            attacking = thisBattle.defendingProvince;
        }
        // The battle morale modifier is folded into the total only when the opposing side is
        // scouted. The cast truncates toward zero, so 0.157 adds 15.
        if (ProvinceAccess.pa.ProvinceDefenseScouted(attacking))
        {
            scouting = true;
            mm += (int)(BattleModifiersManager._bmm.moralModifier * 100f);
        }

        // The health total comes from the battle modifier alone, is scaled to percent, and is
        // shown whether or not the opposing side is scouted.
        hm = (int)(BattleModifiersManager._bmm.healthModifier * 100f);
        if (dm > 0)
        {
            totalDamage.text = "+" + dm + "%";
        }else if (dm < 0){
            totalDamage.text = dm + "%";
        }else{
            totalDamage.text = "-";
        }
        if (rm > 0)
        {
            totalRange.text = "+" + rm + "%";
        }else if (rm < 0){
            totalRange.text = rm + "%";
        }else{
            totalRange.text = "-";
        }
        if (fm > 0)
        {
            totalFirerate.text = "+" + fm + "%";
        }else if (fm < 0){
            totalFirerate.text = fm + "%";
        }else{
            totalFirerate.text = "-";
        }
        // When the opposing side is unscouted, "/+?" is appended to every morale case, including
        // zero. For example, 12 shows "+12%/+?" and 0 shows "-/+?".
        if (mm > 0)
        {
            totalMorale.text = "+" + mm + "%";
            if (!scouting)
            {
                totalMorale.text += "/" + "+?";
            }
        }else if (mm < 0)
        {
            totalMorale.text = mm + "%";
            if (!scouting)
            {
                totalMorale.text += "/" + "+?";
            }
        }else{
            totalMorale.text = "-";
            if (!scouting)
            {
                totalMorale.text += "/" + "+?";
            }
        }
        if (hm > 0)
        {
            totalHealth.text = "+" + hm + "%";
        }else if (hm < 0)
        {
            totalHealth.text = hm + "%";
        }else{
            totalHealth.text = "-";
        }
        
        // Gold is a fractional modifier shown as a truncated percent. The other three resources
        // are integer bonuses, each summed from the battle modifier, the board data modifier (cast
        // to int, so truncated) and the technology bonus.
        int gm = (int)(BattleModifiersManager._bmm.goldModifier * 100);
        int woodm = BattleModifiersManager._bmm.woodBonus + (int)GameDataManager._gm.GetBoardData().loggingCampModifier + TechnologyManager.techCtrl.WoodProductionBonus();
        int stonem = BattleModifiersManager._bmm.stoneBonus + (int)GameDataManager._gm.GetBoardData().quarryModifier + TechnologyManager.techCtrl.StoneProductionBonus();
        int ironm = BattleModifiersManager._bmm.ironBonus + (int)GameDataManager._gm.GetBoardData().mineModifier + TechnologyManager.techCtrl.IronProductionBonus();
        if (gm != 0)
        {
            if (gm > 0)
            {
                totalGold.text =  "+" + gm + "%";
            }else{
                totalGold.text =  gm + "%";
            }
        }else{
            totalGold.text = "-";
        }
        if (woodm != 0)
        {
            if (woodm > 0)
            {
                // Shown as an amount per interval. The interval is 4 seconds times (1 + the
                // resource timer modifier), taken from ArcadeTechManager when its instance exists
                // and from TechnologyManager otherwise. For example, woodm 3 with a modifier of
                // -0.25 gives 4 × 0.75 = 3, so the label reads "+3/3" followed by the translated
                // seconds suffix.
                totalWood.text =  "+" + woodm + "/" 
                    + ((4f * (1 + ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier()))).ToString("#.#")) 
                    + " " + LocalizationManager.GetTranslation("s.");
            }else{
                totalWood.text =  woodm + "/" + 
                    ((4f * (1 + ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier()))).ToString("#.#")) 
                     + " " + LocalizationManager.GetTranslation("s.");
            }
        }else{
            totalWood.text = "-";
        }
        if (stonem != 0)
        {
            if (stonem > 0)
            {
                totalStone.text =  "+" + stonem + "/" 
                    + ((4f * (1 + ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier()))).ToString("#.#")) 
                    + " " + LocalizationManager.GetTranslation("s.");
            }else{
                totalStone.text =  stonem + "/" 
                    + ((4f * (1 + ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier()))).ToString("#.#")) 
                     + " " + LocalizationManager.GetTranslation("s.");
            }
        }else{
            totalStone.text = "-";
        }
        if (ironm != 0)
        {
            if (ironm > 0)
            {
                totalIron.text =  "+" + ironm + "/" 
                    + ((4f * (1 + ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier()))).ToString("#.#")) 
                    + " " + LocalizationManager.GetTranslation("s.");
            }else{
                totalIron.text =  ironm + "/" 
                    + ((4f * (1 + ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier()))).ToString("#.#")) 
                     + " " + LocalizationManager.GetTranslation("s.");
            }
        }else{
            totalIron.text = "-";
        }
        // The enemy timer and speed use the same opposing-province scouting test as the morale
        // total. Unscouted battles show "?" for both.
        int provinceDefendingOrAttacking;
        if (thisBattle.hostile)
        {
            provinceDefendingOrAttacking = thisBattle.attackingProvince;
        }
        else
        {
            provinceDefendingOrAttacking = thisBattle.defendingProvince;
        }
        if (ProvinceAccess.pa.ProvinceDefenseScouted(provinceDefendingOrAttacking))
        {
            // The fractions are scaled and truncated to whole percents. For example, 0.25 shows as
            // "+25%" and -0.1 as "-10%".
            int btm = (int)(BattleModifiersManager._bmm.timeBetweenWavesModifier * 100);
            int wsm = (int)(BattleModifiersManager._bmm.enemiesSpeedModifier * 100);
            if (btm > 0)
            {
                enemiesTimer.text = "+" + btm + "%";
            }else if (btm < 0){
                enemiesTimer.text = btm + "%";
            }
            else{
                enemiesTimer.text = "-";
            }
            if ( wsm > 0)
            {
                enemiesSpeed.text = "+" + wsm + "%";
            }else if (wsm < 0){
                enemiesSpeed.text = wsm + "%";
            }
            else{
                enemiesSpeed.text = "-";
            }
        }
        else
        {
            enemiesTimer.text = "?";
            enemiesSpeed.text = "?";
        }
    }
    /// <summary>
    /// The game data is saved before the launch coroutine changes province state and starts loading
    /// the battle scene.
    /// </summary>
    public void DeclareAttack(){
        GameDataManager._gm.SaveGameData();
        StartCoroutine(LaunchBattle());
    }
    public IEnumerator LaunchBattle()
    {
        // Only non-riot battles add thisBattle.costs as loot to the defending province's
        // resources. Every launch restores the attacking province's military from thisBattle.asa
        // and clears its attacking flag.
        if (!thisBattle.riot)
        {
            GameDataManager._gm.GetProvince(thisBattle.defendingProvince).provinceResources.AddBattleLoot(thisBattle.costs);
        }
        GameDataManager._gm.GetProvince(thisBattle.attackingProvince).RestoreMilitary(thisBattle.asa);
        GameDataManager._gm.GetProvince(thisBattle.attackingProvince).attacking = false;
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        // Battle modifiers are updated and camera data stored before the map choice below and the
        // scene load.
        BattleModifiersManager._bmm.UpdateBattleModifiers();
        GameDataManager._gm.StoreCameraData();

        TacticalMapManager.tmm.audioManager.ExitAnyPlayMode();
        // With a GlobalGameManager present, the defending province's own map and snow setting are
        // used only if that province is listed in availableMaps. Otherwise map 26 is used with no
        // snow. Without that manager, the defending province is always used as the map.
        if (GlobalGameManager._manager != null)
        {
            if (GlobalGameManager._manager.availableMaps.Contains(thisBattle.defendingProvince))
            {
                BattleModifiersManager._bmm.hasSnow = GameDataManager._gm.Provinces()[thisBattle.defendingProvince].snow;
                BattleModifiersManager._bmm.chosenMap = thisBattle.defendingProvince;
            }else{
                BattleModifiersManager._bmm.hasSnow = false;
                BattleModifiersManager._bmm.chosenMap = 26;
            }
        }else{
            BattleModifiersManager._bmm.hasSnow = GameDataManager._gm.Provinces()[thisBattle.defendingProvince].snow;
            BattleModifiersManager._bmm.chosenMap = thisBattle.defendingProvince;
        }
        // Yields for one frame before the loading screen and the scene load start.
        yield return 0;
        if (LoadingScreensManager.lsm != null)
        {
            // The province name comes from CurrentBattle() here rather than from thisBattle. The
            // loading screen is optional, and the scene loads without it when none exists.
            LoadingScreensManager.lsm.ScreenOn(LocalizationManager.GetTranslation("Entering battle in") + " " + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince)));    
        }
        ScenesManager._sm.Load("04_BattleMap", 2f);
    }
    /// <summary>
    /// Opens a confirmation dialog. ConfirmSurrender receives the player's answer as a bool.
    /// </summary>
    public void DeclareSurrender(){
        TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are we gonna surrender for real, Sir!?", ConfirmSurrender);
    }
    public void ConfirmSurrender(bool confirm)
    {
        // A false answer leaves everything unchanged. A confirmed surrender closes the panel
        // first, clears the attacker's flag, restores its military from thisBattle.asa, and then
        // reports the surrender with the battle's hostile flag.
        if (confirm)
        {
            ClosePanel();
            GameDataManager._gm.GetProvince(thisBattle.attackingProvince).attacking = false;
            GameDataManager._gm.GetProvince(thisBattle.attackingProvince).RestoreMilitary(thisBattle.asa);
            TacticalGUIManager.tgm.mmttp.HideTooltip();
            TacticalMapManager.tmm.asm.Surrender(thisBattle.hostile);
        }
    }
    /// <summary>
    /// Closes this panel first, so the dark panel and the open flag are reset before the board
    /// panel opens.
    /// </summary>
    public void GoToBoard()
    {
        ClosePanel();
        TacticalGUIManager.tgm.boardUI.OpenPanel();
    }
    public void OnPointerEnter(GameObject hovered)
    {
        // When tooltips are turned off in settings, hovering does nothing. A hovered object whose
        // name matches no case also gets no tooltip.
        if (GameSettings.settings.GetTooltipActive())
        {
            switch (hovered.name)
            {
                //Buttons
                case "AttackButton":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Aye, late for talkin'. Here we fight!");
                    break;
                case "SurrenderButton":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Flee and live to fight another day!");
                    break;
                case "CloseButton":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
                    break;
                case "GoToBoardButton":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Go to Battleboard");
                    break;
                //Heimer
                case "HeimerDamage":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Heimer damage modifier");
                    break;
                case "HeimerMorale":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Heimer morale modifier");
                    break;
                //Provinces
                case "EnemyLogo":
                    // Looks up the owner of the enemy-side province, chosen the same way as in
                    // SetProvinces, and compares it with REBELS cast to int to pick one of two
                    // texts.
                    if (thisBattle.hostile)
                    {
                        if (ProvinceAccess.pa.GetOwner(thisBattle.attackingProvince) == (int)Faction.REBELS)
                        {
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Rebel forces");
                        }else{
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Krovan Kingdom");
                        }
                    }else{
                        if (ProvinceAccess.pa.GetOwner(thisBattle.defendingProvince) == (int)Faction.REBELS)
                        {
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Rebel forces");
                        }else{
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Krovan Kingdom");
                        }
                    }
                    break;
                case "PlayerLogo":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Principality of Koth");
                    break;
                case "AutoresolveButton":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Autoresolve battle");
                    break;
                //Battleboard
                case "BoardDamage":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battleboard damage modifier");
                    break;
                case "BoardRange":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battleboard range modifier");
                    break;
                case "BoardFireRate":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battleboard fire rate modifier");
                    break;
                case "BoardMorale":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battleboard morale modifier");
                    break;
                //Battle Modifiers
                case "BattleModifiers":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battle modifiers difference");
                    break;
                case "BattleMorale":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battle morale modifier");
                    break;
                case "BattleHealth":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Battle health modifier");
                    break;
                case "BattleTimer":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Modifier to time between waves");
                    break;
                case "BattleSpeed":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Enemy units speed modifier");
                    break;
                //Total Modifiers
                case "TotalDamage":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Total damage modifier");
                    break;
                case "TotalRange":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Total range modifier");
                    break;
                case "TotalFireRate":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Total fire rate modifier");
                    break;
                case "TotalMorale":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Total morale modifier");
                    break;
                case "TotalHealth":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Total health modifier");
                    break;
                case "TotalWavesTimer":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Modifier to time between waves");
                    break;
                case "TotalSpeed":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Enemy units speed modifier");
                    break;
                //Portraits from Battleboard
                case "Officer_3":
                    // Officer_N reads slot N-1 from slotsPerID. An empty slot has no key, so no
                    // tooltip is shown for it.
                    if (BoardManager._bm.slotsPerID.ContainsKey(2))
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Off. #A", GameDataManager._gm.GetOfficer(BoardManager._bm.slotsPerID[2]).familyName);
                    }
                    break;
                case "Officer_2":
                    if (BoardManager._bm.slotsPerID.ContainsKey(1))
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Off. #A", GameDataManager._gm.GetOfficer(BoardManager._bm.slotsPerID[1]).familyName);
                    }
                    break;
                case "Officer_1":
                    if (BoardManager._bm.slotsPerID.ContainsKey(0))
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Off. #A", GameDataManager._gm.GetOfficer(BoardManager._bm.slotsPerID[0]).familyName);
                    }
                    break;
                //Economy
                case "TotalGold":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Starting gold modifier");
                    break;
                case "TotalWood":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Wood bonus to production");
                    break;
                case "TotalStone":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Stone bonus to production");
                    break;
                case "TotalIron":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Iron bonus to production");
                    break;
            }
        }
    }
    public void OnPointerExit(GameObject hovered)
    {
        // Hiding follows the same settings check as showing, so turning tooltips off while one is
        // visible leaves it shown until something else hides it.
        if (GameSettings.settings.GetTooltipActive())
        {
            TacticalGUIManager.tgm.mmttp.HideTooltip();
        }
    }
    public void UpdatePerks(List<KeyValuePairStringInt> modifiers)
    {
        // Walks a fixed fifteen elements. For example, with 4 modifiers, elements 0 to 3 are
        // filled and shown and 4 to 14 are hidden. Modifiers beyond the fifteenth are never
        // displayed.
        for (int i = 0; i < 15; i++)
        {
            if (i <= (modifiers.Count - 1))
            {
                perksElements[i].gameObject.SetActive(true);
                perksElements[i].Init(modifiers[i].Key, modifiers[i].Value);
            }
            else
            {
                perksElements[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Writes the result directly into CurrentBattle(): victory 2, and a star count from
    /// Random.Range(1, 4), which yields 1, 2 or 3 because the integer maximum is exclusive. The
    /// attacker's military is restored only for non-riot battles before the result is handed to
    /// ComingFromBattle.
    /// </summary>
    public void Win()
    {
        ClosePanel();
        GameDataManager._gm.CurrentBattle().victory = 2;
        GameDataManager._gm.CurrentBattle().stars = Random.Range(1, 4);
        GameDataManager._gm.GetProvince(thisBattle.attackingProvince).attacking = false;
        if (!thisBattle.riot)
        {
            GameDataManager._gm.GetProvince(thisBattle.attackingProvince).RestoreMilitary(thisBattle.asa);
        }
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        GameDataManager._gm.ComingFromBattle(true);
    }
    /// <summary>
    /// Records a loss as victory 0 with stars -1. Unlike Win, this always restores the attacking
    /// province's military from thisBattle.asa, riot or not.
    /// </summary>
    public void Lose()
    {
        ClosePanel();
        GameDataManager._gm.CurrentBattle().victory = 0;
        GameDataManager._gm.CurrentBattle().stars = -1;
        GameDataManager._gm.GetProvince(thisBattle.attackingProvince).attacking = false;
        GameDataManager._gm.GetProvince(thisBattle.attackingProvince).RestoreMilitary(thisBattle.asa);
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        GameDataManager._gm.ComingFromBattle(true);
    }
}
