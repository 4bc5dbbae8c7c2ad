/*
 * Drives a marketplace panel where gold is traded for wood, stone or iron in fixed lots of 100,
 * 1000 or 5000. Init wires every buy and sell button to BuyResource or SellResource with a
 * resource code and lot size, and registers hover callbacks with MouserPointerHandler. OpenPanel
 * works out the exchange ratio from the player's province markets and management skill, caches it
 * in exchangeRatio, and fills in prices and balances. Trades and hover previews then use that
 * cached ratio. After each trade the panel re-reads balances from GameDataManager, re-enables or
 * disables buttons, and asks TacticalGUIManager to refresh its own resource display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Init must run before the panel is first opened, since it is the only place button listeners and
/// hover trackers are attached.
/// </summary>
public class MarketplacePanelUI : MonoBehaviour
{
    /// <summary>
    /// Current balances, written by UpdateResources from GameDataManager.
    /// </summary>
    public TextMeshProUGUI goldAmount, woodAmount, stoneAmount, ironAmount;
    /// <summary>
    /// Preview deltas shown beside each balance while an enabled trade button is hovered; empty
    /// when the delta is zero.
    /// </summary>
    public TextMeshProUGUI goldVariation, woodVariation, stoneVariation, ironVariation;
    /// <summary>
    /// totalRatio shows the ratio as "N:1"; the two modifier labels show how much markets and
    /// management subtract from the base of 3. The parents of the modifier labels, not the labels
    /// themselves, are the hover targets.
    /// </summary>
    public TextMeshProUGUI totalRatio, marketsModifier, managementModifier;
    public Button cancelButton;

    /// <summary>
    /// Each resource has three buy and three sell buttons, one per lot size, each paired with a
    /// label showing the gold cost (buy) or gold gain (sell) for that lot.
    /// </summary>
    public Button buy_wood_5000;
    public Button buy_wood_1000;
    public Button buy_wood_100;
    public TextMeshProUGUI buy_wood_5000_goldText;
    public TextMeshProUGUI buy_wood_1000_goldText;
    public TextMeshProUGUI buy_wood_100_goldText;
    public Button sell_wood_5000;
    public Button sell_wood_1000;
    public Button sell_wood_100;
    public TextMeshProUGUI sell_wood_5000_goldText;
    public TextMeshProUGUI sell_wood_1000_goldText;
    public TextMeshProUGUI sell_wood_100_goldText;
    
    public Button buy_stone_5000;
    public Button buy_stone_1000;
    public Button buy_stone_100;
    public TextMeshProUGUI buy_stone_5000_goldText;
    public TextMeshProUGUI buy_stone_1000_goldText;
    public TextMeshProUGUI buy_stone_100_goldText;
    public Button sell_stone_5000;
    public Button sell_stone_1000;
    public Button sell_stone_100;
    public TextMeshProUGUI sell_stone_5000_goldText;
    public TextMeshProUGUI sell_stone_1000_goldText;
    public TextMeshProUGUI sell_stone_100_goldText;

    public Button buy_iron_5000;
    public Button buy_iron_1000;
    public Button buy_iron_100;
    public TextMeshProUGUI buy_iron_5000_goldText;
    public TextMeshProUGUI buy_iron_1000_goldText;
    public TextMeshProUGUI buy_iron_100_goldText;
    public Button sell_iron_5000;
    public Button sell_iron_1000;
    public Button sell_iron_100;
    public TextMeshProUGUI sell_iron_5000_goldText;
    public TextMeshProUGUI sell_iron_1000_goldText;
    public TextMeshProUGUI sell_iron_100_goldText;

    /// <summary>
    /// Dimming overlay opened and closed together with the panel.
    /// </summary>
    public DarkPanelManager darkPanel;
    /// <summary>
    /// Root object that is shown or hidden; it is moved to the origin before being shown.
    /// </summary>
    public GameObject panel;

    /// <summary>
    /// Markets discount, set as a side effect of CalculateRatio and shown in marketsModifier;
    /// always between 0 and 1.7.
    /// </summary>
    private float marketRatio;
    /// <summary>
    /// Management discount, also set by CalculateRatio: the rounded skill/10 value divided by 10.
    /// </summary>
    private float managementRatio;
    /// <summary>
    /// Ratio cached by OpenPanel. Every trade and every hover preview uses it, while UpdateButtons
    /// computes its own. It keeps the value from the last OpenPanel until the panel is opened
    /// again.
    /// </summary>
    private float exchangeRatio;

    /// <summary>
    /// The first delegate argument is the resource code (1 wood, 2 stone, 3 iron) and the second is
    /// the lot size. Both must match the branches in BuyResource and SellResource, or the click
    /// changes nothing.
    /// </summary>
    public void Init()
    {
        buy_wood_5000.onClick.AddListener(delegate {BuyResource(1, 5000); });
        buy_wood_1000.onClick.AddListener(delegate {BuyResource(1, 1000); });
        buy_wood_100.onClick.AddListener(delegate {BuyResource(1, 100); });
        buy_stone_5000.onClick.AddListener(delegate {BuyResource(2, 5000); });
        buy_stone_1000.onClick.AddListener(delegate {BuyResource(2, 1000); });
        buy_stone_100.onClick.AddListener(delegate {BuyResource(2, 100); });
        buy_iron_5000.onClick.AddListener(delegate {BuyResource(3, 5000); });
        buy_iron_1000.onClick.AddListener(delegate {BuyResource(3, 1000); });
        buy_iron_100.onClick.AddListener(delegate {BuyResource(3, 100); });
        sell_wood_5000.onClick.AddListener(delegate {SellResource(1, 5000); });
        sell_wood_1000.onClick.AddListener(delegate {SellResource(1, 1000); });
        sell_wood_100.onClick.AddListener(delegate {SellResource(1, 100); });
        sell_stone_5000.onClick.AddListener(delegate {SellResource(2, 5000); });
        sell_stone_1000.onClick.AddListener(delegate {SellResource(2, 1000); });
        sell_stone_100.onClick.AddListener(delegate {SellResource(2, 100); });
        sell_iron_5000.onClick.AddListener(delegate {SellResource(3, 5000); });
        sell_iron_1000.onClick.AddListener(delegate {SellResource(3, 1000); });
        sell_iron_100.onClick.AddListener(delegate {SellResource(3, 100); });

        // Hover callbacks receive the hovered GameObject, and OnPointerEnter picks its tooltip by
        // that object's name. Each tracked object's name must therefore match a case there, such
        // as "Cancel" or "BW_5000".
        MouserPointerHandler.mph.AddMouseTracker(cancelButton.gameObject, OnPointerEnter, OnPointerExit);
        // The parent rows are tracked so hovering the whole modifier row shows its explanation;
        // they must be named "Management" and "Market" to match OpenPanel's tooltip cases.
        MouserPointerHandler.mph.AddMouseTracker(managementModifier.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(marketsModifier.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_wood_5000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_wood_1000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_wood_100.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_wood_5000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_wood_1000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_wood_100.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_stone_5000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_stone_1000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_stone_100.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_stone_5000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_stone_1000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_stone_100.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_iron_5000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_iron_1000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buy_iron_100.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_iron_5000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_iron_1000.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sell_iron_100.gameObject, OnPointerEnter, OnPointerExit);

        // ClosePanel at the end starts the panel hidden. It also clears the open flag on
        // TacticalGUIManager, hides any tooltip, blanks the previews and plays the click sound.
        cancelButton.onClick.AddListener(delegate {ClosePanel(); });
        panel.transform.position = Vector3.zero;
        ClosePanel();
    }

    /// <summary>
    /// Order matters: UpdateButtons refreshes prices from a freshly computed ratio, then
    /// CalculateRatio runs again to store exchangeRatio and to set the two discount fields that the
    /// next lines format.
    /// </summary>
    public void OpenPanel()
    {
        UpdateResources();
        UpdateButtons();
        UpdateVariationResources(0, 0, 0, 0);
        exchangeRatio = CalculateRatio();
        // The "#.#" format drops a zero decimal, so a ratio of 2.0 reads "2:1" while 2.4 reads
        // "2.4:1".
        totalRatio.text = exchangeRatio.ToString("#.#") + ":1";
        // "#.##" omits the leading zero for values below 1, so the else branch prepends "-0": 0.5
        // becomes "-0.5", and 0 formats as empty, giving "-0". A value above 1, such as 1.7,
        // formats as "-1.7".
        marketsModifier.text = marketRatio > 1f ? "-" + marketRatio.ToString("#.##") : "-0" + marketRatio.ToString("#.##");
        managementModifier.text = managementRatio > 1f ? "-" + managementRatio.ToString("#.##") : "-0" + managementRatio.ToString("#.##");
        panel.transform.position = Vector2.zero;
        darkPanel.Open();
        panel.SetActive(true);
        // ClosePanel clears this flag again.
        TacticalGUIManager.tgm.isMarketplaceUIOpen = true;
    }

    /// <summary>
    /// Recomputes the ratio, writes each button's gold label, and enables a button only if the
    /// player can afford it. Sell buttons need at least the lot size of that resource; buy buttons
    /// need at least the rounded-up gold cost. Example with ratio 2.0: buying 1000 shows "-2000"
    /// and selling 1000 shows "+500". With ratio 2.4, selling 100 shows "+42" because 41.67 is
    /// rounded up.
    /// </summary>
    public void UpdateButtons()
    {
        float ratio = CalculateRatio();
        //Buying buttons
        buy_wood_5000_goldText.text = "-" + Mathf.CeilToInt(5000f * ratio);
        buy_wood_1000_goldText.text = "-" + Mathf.CeilToInt(1000f * ratio);
        buy_wood_100_goldText.text = "-" + Mathf.CeilToInt(100f * ratio);
        sell_wood_5000_goldText.text = "+" + Mathf.CeilToInt(5000f / ratio);
        sell_wood_1000_goldText.text = "+" + Mathf.CeilToInt(1000f / ratio);
        sell_wood_100_goldText.text = "+" + Mathf.CeilToInt(100f / ratio);
        //Selling buttons
        if(GameDataManager._gm.Wood() >= 5000)
        {
            sell_wood_5000.interactable = true;
        }else{
            sell_wood_5000.interactable = false;
        }
        if(GameDataManager._gm.Wood() >= 1000)
        {
            sell_wood_1000.interactable = true;
        }else{
            sell_wood_1000.interactable = false;
        }
        if(GameDataManager._gm.Wood() >= 100)
        {
            sell_wood_100.interactable = true;
        }else{
            sell_wood_100.interactable = false;
        }
        //Buying buttons
        buy_stone_5000_goldText.text = "-" + Mathf.CeilToInt(5000f * ratio);
        buy_stone_1000_goldText.text = "-" + Mathf.CeilToInt(1000f * ratio);
        buy_stone_100_goldText.text = "-" + Mathf.CeilToInt(100f * ratio);
        sell_stone_5000_goldText.text = "+" + Mathf.CeilToInt(5000f / ratio);
        sell_stone_1000_goldText.text = "+" + Mathf.CeilToInt(1000f / ratio);
        sell_stone_100_goldText.text = "+" + Mathf.CeilToInt(100f / ratio);
        //Selling buttons
        if(GameDataManager._gm.Stone() >= 5000)
        {
            sell_stone_5000.interactable = true;
        }else{
            sell_stone_5000.interactable = false;
        }
        if(GameDataManager._gm.Stone() >= 1000)
        {
            sell_stone_1000.interactable = true;
        }else{
            sell_stone_1000.interactable = false;
        }
        if(GameDataManager._gm.Stone() >= 100)
        {
            sell_stone_100.interactable = true;
        }else{
            sell_stone_100.interactable = false;
        }
        //Buying buttons
        buy_iron_5000_goldText.text = "-" + Mathf.CeilToInt(5000f * ratio);
        buy_iron_1000_goldText.text = "-" + Mathf.CeilToInt(1000f * ratio);
        buy_iron_100_goldText.text = "-" + Mathf.CeilToInt(100f * ratio);
        sell_iron_5000_goldText.text = "+" + Mathf.CeilToInt(5000f / ratio);
        sell_iron_1000_goldText.text = "+" + Mathf.CeilToInt(1000f / ratio);
        sell_iron_100_goldText.text = "+" + Mathf.CeilToInt(100f / ratio);
        //Selling buttons
        if(GameDataManager._gm.Iron() >= 5000)
        {
            sell_iron_5000.interactable = true;
        }else{
            sell_iron_5000.interactable = false;
        }
        if(GameDataManager._gm.Iron() >= 1000)
        {
            sell_iron_1000.interactable = true;
        }else{
            sell_iron_1000.interactable = false;
        }
        if(GameDataManager._gm.Iron() >= 100)
        {
            sell_iron_100.interactable = true;
        }else{
            sell_iron_100.interactable = false;
        }
        //Check amounts
        if(GameDataManager._gm.Gold() >= Mathf.CeilToInt(5000f * ratio))
        {
            buy_wood_5000.interactable = true;
            buy_stone_5000.interactable = true;
            buy_iron_5000.interactable = true;
        }else{
            buy_wood_5000.interactable = false;
            buy_stone_5000.interactable = false;
            buy_iron_5000.interactable = false;
        }
        if(GameDataManager._gm.Gold() >= Mathf.CeilToInt(1000f * ratio))
        {
            buy_wood_1000.interactable = true;
            buy_stone_1000.interactable = true;
            buy_iron_1000.interactable = true;
        }else{
            buy_wood_1000.interactable = false;
            buy_stone_1000.interactable = false;
            buy_iron_1000.interactable = false;
        }
        if(GameDataManager._gm.Gold() >= Mathf.CeilToInt(100f * ratio))
        {
            buy_wood_100.interactable = true;
            buy_stone_100.interactable = true;
            buy_iron_100.interactable = true;
        }else{
            buy_wood_100.interactable = false;
            buy_stone_100.interactable = false;
            buy_iron_100.interactable = false;
        }
    }

    /// <summary>
    /// Returns a base of 3 less a markets discount and a management discount. It also stores both
    /// discounts in marketRatio and managementRatio, which is why OpenPanel formats them only after
    /// calling it.
    /// </summary>
    public float CalculateRatio()
    {
        int playerProvinceMarkets = 0;
        // Sums the market value ProvinceAccess reports for every province the player holds; with
        // no provinces the markets discount stays 0.
        foreach(int province in GameDataManager._gm.PlayerProvinces())
        {
            playerProvinceMarkets = playerProvinceMarkets + ProvinceAccess.pa.Market(province);
        }
        // The skill is divided by 10 and rounded here, then divided by 10 again below; for
        // example, management 50 gives 5 and a discount of 0.5.
        int managementSkill = Mathf.RoundToInt(MainCharacterManager._mcm.GetManagement()/10);
        // Each market unit is worth 0.05, capped at 1.7: 10 units give 0.5, while 34 or more give
        // the full 1.7.
        marketRatio = Mathf.Clamp(playerProvinceMarkets * 0.05f, 0f, 1.7f);
        managementRatio = managementSkill/10f;
        // Worked example: 10 market units and management 50 give 3 - 0.5 - 0.5 = 2.0.
        return 3f - marketRatio - managementRatio;
    }

    /// <summary>
    /// Called on open and after each trade, so the labels follow GameDataManager.
    /// </summary>
    public void UpdateResources()
    {
        goldAmount.text = GameDataManager._gm.Gold().ToString();
        woodAmount.text = GameDataManager._gm.Wood().ToString();
        stoneAmount.text = GameDataManager._gm.Stone().ToString();
        ironAmount.text = GameDataManager._gm.Iron().ToString();
    }

    /// <summary>
    /// Arguments are gold, wood, stone, iron. A value of 0 clears the label, 500 shows "(+500)",
    /// and -2000 shows "(-2000)" because the minus sign is already part of the number.
    /// </summary>
    public void UpdateVariationResources(int g, int w, int s, int i)
    {
        if(g == 0){
            goldVariation.text = "";
        }else{
            goldVariation.text = g > 0 ? "(+" + g + ")" : "(" + g + ")";
        }
        if(w == 0){
            woodVariation.text = "";
        }else{
            woodVariation.text = w > 0 ? "(+" + w + ")" : "(" + w + ")";
        }
        if(s == 0){
            stoneVariation.text = "";
        }else{
            stoneVariation.text = s > 0 ? "(+" + s + ")" : "(" + s + ")";
        }
        if(i == 0){
            ironVariation.text = "";
        }else{
            ironVariation.text = i > 0 ? "(+" + i + ")" : "(" + i + ")";
        }
    }

    /// <summary>
    /// Hiding the tooltip and blanking previews here stops a hover state from staying visible when
    /// the panel closes while the pointer is still over a button.
    /// </summary>
    public void ClosePanel()
    {
        AudioController.Play("UIClick");
        darkPanel.Close();
        panel.SetActive(false);
        TacticalGUIManager.tgm.isMarketplaceUIOpen = false;
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        UpdateVariationResources(0, 0, 0, 0);
    }

    /// <summary>
    /// Adds the lot to the chosen resource and takes amount × exchangeRatio gold, rounded up. It
    /// does not check the gold balance itself; that gate is the interactable state set by
    /// UpdateButtons. A resource code outside 1–3 or a lot other than 100, 1000 or 5000 changes
    /// nothing, but the sounds still play and the panel still refreshes.
    /// </summary>
    public void BuyResource(int resource, int amount)
    {
        /*
        1 -> Wood
        2 -> Stone
        3 -> Iron
        */
        AudioController.Play("UIClick");
        AudioController.Play("BuyCoins");

        // Example with exchangeRatio 2.4: buying 100 wood adds 100 wood and removes ceil(240) =
        // 240 gold; buying 1000 removes 2400.
        if(resource == 1)
        {
            if(amount == 1000)
            {
                GameDataManager._gm.Wood(1000);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(1000f * exchangeRatio));
            }
            if(amount == 100)
            {
                GameDataManager._gm.Wood(100);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(100f * exchangeRatio));
            }
            if(amount == 5000)
            {
                GameDataManager._gm.Wood(5000);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(5000f * exchangeRatio));
            }
        }
        if(resource == 2)
        {
            if(amount == 1000)
            {
                GameDataManager._gm.Stone(1000);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(1000f * exchangeRatio));
            }
            if(amount == 100)
            {
                GameDataManager._gm.Stone(100);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(100f * exchangeRatio));
            }
            if(amount == 5000)
            {
                GameDataManager._gm.Stone(5000);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(5000f * exchangeRatio));
            }
        }
        if(resource == 3)
        {
            if(amount == 1000)
            {
                GameDataManager._gm.Iron(1000);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(1000f * exchangeRatio));
            }
            if(amount == 100)
            {
                GameDataManager._gm.Iron(100);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(100f * exchangeRatio));
            }
            if(amount == 5000)
            {
                GameDataManager._gm.Iron(5000);
                GameDataManager._gm.Gold(-Mathf.CeilToInt(5000f * exchangeRatio));
            }
        }
        // Refresh order: balances first, then button states against the new balances, then clear
        // the preview, which would otherwise still show the pre-trade delta. Last comes the main
        // HUD's resource display.
        UpdateResources();
        UpdateButtons();
        UpdateVariationResources(0, 0, 0, 0);
        TacticalGUIManager.tgm.UpdateResources();
    }

    /// <summary>
    /// Mirror of BuyResource: removes the lot from the resource and adds amount / exchangeRatio
    /// gold, rounded up in the player's favour. The resource balance is not checked here;
    /// UpdateButtons disables sell buttons when the balance is below the lot.
    /// </summary>
    public void SellResource(int resource, int amount)
    {
        /*
        1 -> Wood
        2 -> Stone
        3 -> Iron
        */
        AudioController.Play("UIClick");
        AudioController.Play("BuyCoins");

        // Example with exchangeRatio 2.4: selling 100 wood yields ceil(41.67) = 42 gold, and
        // selling 5000 yields ceil(2083.33) = 2084.
        if(resource == 1)
        {
            if(amount == 1000)
            {
                GameDataManager._gm.Wood(-1000);
                GameDataManager._gm.Gold(Mathf.CeilToInt(1000f / exchangeRatio));
            }
            if(amount == 100)
            {
                GameDataManager._gm.Wood(-100);
                GameDataManager._gm.Gold(Mathf.CeilToInt(100f / exchangeRatio));
            }
            if(amount == 5000)
            {
                GameDataManager._gm.Wood(-5000);
                GameDataManager._gm.Gold(Mathf.CeilToInt(5000f / exchangeRatio));
            }
        }
        if(resource == 2)
        {
            if(amount == 1000)
            {
                GameDataManager._gm.Stone(-1000);
                GameDataManager._gm.Gold(Mathf.CeilToInt(1000f / exchangeRatio));
            }
            if(amount == 100)
            {
                GameDataManager._gm.Stone(-100);
                GameDataManager._gm.Gold(Mathf.CeilToInt(100f / exchangeRatio));
            }
            if(amount == 5000)
            {
                GameDataManager._gm.Stone(-5000);
                GameDataManager._gm.Gold(Mathf.CeilToInt(5000f / exchangeRatio));
            }
        }
        if(resource == 3)
        {
            if(amount == 1000)
            {
                GameDataManager._gm.Iron(-1000);
                GameDataManager._gm.Gold(Mathf.CeilToInt(1000f / exchangeRatio));
            }
            if(amount == 100)
            {
                GameDataManager._gm.Iron(-100);
                GameDataManager._gm.Gold(Mathf.CeilToInt(100f / exchangeRatio));
            }
            if(amount == 5000)
            {
                GameDataManager._gm.Iron(-5000);
                GameDataManager._gm.Gold(Mathf.CeilToInt(5000f / exchangeRatio));
            }
        }
        // Same refresh sequence as after a purchase, so the sell buttons disable at once if the
        // remaining balance no longer covers a lot.
        UpdateResources();
        UpdateButtons();
        UpdateVariationResources(0, 0, 0, 0);
        TacticalGUIManager.tgm.UpdateResources();
    }

    public void OnPointerEnter(GameObject hovered)
    {
        string buttonName = hovered.name;
        switch(buttonName)
        {
            case "Cancel":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
            break;
            case "Market":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Markets tiers influence on ratio.");
            break;
            case "Management":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Management skill influence on ratio.");
            break;
            
            case "BW_5000":
                if(buy_wood_5000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 5000 wood units.");
                    // The preview uses the cached exchangeRatio, the same value BuyResource
                    // charges, so the shown delta matches the trade that a click would make.
                    UpdateVariationResources(-Mathf.CeilToInt(5000f * exchangeRatio), 5000, 0, 0);
                }else{
                    // A disabled buy button means gold is below the rounded-up cost tested in
                    // UpdateButtons.
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
                
            break;
            case "BW_1000":
                if(buy_wood_1000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 1000 wood units.");
                    UpdateVariationResources(-Mathf.CeilToInt(1000f * exchangeRatio), 1000, 0, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BW_100":
                if(buy_wood_100.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 100 wood units.");
                    UpdateVariationResources(-Mathf.CeilToInt(100f * exchangeRatio), 100, 0, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BS_5000":
                if(buy_stone_5000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 5000 stone units.");
                    UpdateVariationResources(-Mathf.CeilToInt(5000f * exchangeRatio), 0, 5000, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BS_1000":
                if(buy_stone_1000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 1000 stone units.");
                    UpdateVariationResources(-Mathf.CeilToInt(1000f * exchangeRatio), 0, 1000, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BS_100":
                if(buy_stone_100.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 100 stone units.");
                    UpdateVariationResources(-Mathf.CeilToInt(100f * exchangeRatio), 0, 100, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BI_5000":
                if(buy_iron_5000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 5000 iron units.");
                    UpdateVariationResources(-Mathf.CeilToInt(5000f * exchangeRatio), 0, 0, 5000);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BI_1000":
                if(buy_iron_1000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 1000 iron units.");
                    UpdateVariationResources(-Mathf.CeilToInt(1000f * exchangeRatio), 0, 0, 1000);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;
            case "BI_100":
                if(buy_iron_100.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Buy 100 iron units.");
                    UpdateVariationResources(-Mathf.CeilToInt(100f * exchangeRatio), 0, 0, 100);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough gold.");
                }
            break;

            case "SW_5000":
                if(sell_wood_5000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 5000 wood units.");
                    // Sell previews show positive gold and a negative resource; for example, ratio
                    // 2.0 gives "(+2500)" gold and "(-5000)" wood.
                    UpdateVariationResources(Mathf.CeilToInt(5000f / exchangeRatio), -5000, 0, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough wood.");
                }
            break;
            case "SW_1000":
                if(sell_wood_1000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 1000 wood units.");
                    UpdateVariationResources(Mathf.CeilToInt(1000f / exchangeRatio), -1000, 0, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough wood.");
                }
            break;
            case "SW_100":
                if(sell_wood_100.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 100 wood units.");
                    UpdateVariationResources(Mathf.CeilToInt(100f / exchangeRatio), -100, 0, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough wood.");
                }
            break;
            case "SS_5000":
                if(sell_stone_5000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 5000 stone units.");
                    UpdateVariationResources(Mathf.CeilToInt(5000f / exchangeRatio), 0, -5000, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough stone.");
                }
            break;
            case "SS_1000":
                if(sell_stone_1000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 1000 stone units.");
                    UpdateVariationResources(Mathf.CeilToInt(1000f / exchangeRatio), 0, -1000, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough stone.");
                }
            break;
            case "SS_100":
                if(sell_stone_100.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 100 stone units.");
                    UpdateVariationResources(Mathf.CeilToInt(100f / exchangeRatio), 0, -100, 0);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough stone.");
                }
            break;
            case "SI_5000":
                if(sell_iron_5000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 5000 iron units.");
                    UpdateVariationResources(Mathf.CeilToInt(5000f / exchangeRatio), 0, 0, -5000);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough iron.");
                }
            break;
            case "SI_1000":
                if(sell_iron_1000.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 1000 iron units.");
                    UpdateVariationResources(Mathf.CeilToInt(1000f / exchangeRatio), 0, 0, -1000);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough iron.");
                }
            break;
            case "SI_100":
                if(sell_iron_100.interactable)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Sell 100 iron units.");
                    UpdateVariationResources(Mathf.CeilToInt(100f / exchangeRatio), 0, 0, -100);
                }else{
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough iron.");
                }
            break;
        }
    }

    /// <summary>
    /// Clears both the tooltip and the previews whichever object was left, including the Cancel and
    /// modifier rows, which set no preview.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        UpdateVariationResources(0, 0, 0, 0);
    }
}
