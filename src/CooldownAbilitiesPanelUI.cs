/*
 * Builds and drives a panel of six cooldown ability buttons. Init walks abilitiesButtons in order.
 * It shows each button whose position is flagged in the static manager's availableAbilities and
 * wires its click to UseAbility, and it hides the button, overlay, highlight and info object of
 * the rest. It then registers hover callbacks for all six buttons and six info objects. Ability
 * state 0 is treated as ready, 1 as active and anything else as reloading: UseAbility acts only on
 * 0, and the tooltips pick their text from it. UpdatePocketMoney sets the pocketMoneyRequirement
 * flag that OnPointerEnter reads, so the Pocket money tooltip reflects whatever that method last
 * computed.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class CooldownAbilitiesPanelUI : MonoBehaviour
{
    // cosas que necesita el panelUI
    public CooldownAbilitiesManager _manager;
    public AbilitiesIcons iconsDictionary;
    /// <summary>
    /// Keyed by ability name; UseAbility sets the entry's fillAmount to 1 when the ability fires.
    /// </summary>
    public OverlaysImages overlays;
    /// <summary>
    /// Keyed by ability name; only hidden here, for abilities that are not available.
    /// </summary>
    public OverlaysImages highlights;
    /// <summary>
    /// Maps ability name to its button; Init pairs its enumeration order with indexes of
    /// availableAbilities, so the two must list abilities in the same order.
    /// </summary>
    public AbilitiesButtons abilitiesButtons;
    /// <summary>
    /// Keyed by ability name; hidden for unavailable abilities.
    /// </summary>
    public InfoAbilitiesObjects infoObjects;

    //stuff for buttons
    public Button ability0;
    public Button ability1;
    public Button ability2;
    public Button ability3;
    public Button ability4;
    public Button ability5;
    public GameObject infoAbility0;
    public GameObject infoAbility1;
    public GameObject infoAbility2;
    public GameObject infoAbility3;
    public GameObject infoAbility4;
    public GameObject infoAbility5;

    public Image ability0_overlay;
    public Image ability1_overlay;
    public Image ability2_overlay;
    public Image ability3_overlay;
    public Image ability4_overlay;
    public Image ability5_overlay;

    // pocket money check
    private bool pocketMoneyRequirement;

    //initializing panel UI
    public void Init()
    {
        // Position counter pairing each enumerated button with availableAbilities; the third
        // button checked, for example, uses availableAbilities[2].
        int index = 0;

        //Set buttons and check availability
       
            foreach (var button in abilitiesButtons.ToList())
            {
                if (CooldownAbilitiesManager._manager.availableAbilities[index])
                {
                    // Available buttons start non-interactive and greyed at 0.7; within this class
                    // only UpdatePocketMoney turns one (Pocket money) back on.
                    button.Value.gameObject.SetActive(true);
                    button.Value.enabled = false;
                    button.Value.image.color = new Color(.7f, .7f, .7f, 1);
                    // The foreach variable is fresh on each iteration, so every listener captures
                    // its own button key.
                    button.Value.onClick.AddListener(() => {
                        UseAbility(button.Key);
                    });
                }
                else
                {
                    // For an unavailable ability, its overlay, highlight and info object are
                    // hidden along with the button.
                    button.Value.gameObject.SetActive(false);
                    overlays[button.Key].gameObject.SetActive(false);
                    highlights[button.Key].gameObject.SetActive(false);
                    infoObjects[button.Key].SetActive(false);
                }

                index++;
            }


        //Set Hovered
        MouserPointerHandler.mph.AddMouseTracker(ability0.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ability1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ability2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ability3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ability4.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ability5.gameObject, OnPointerEnter, OnPointerExit);


        //Set Hovered for infos
        MouserPointerHandler.mph.AddMouseTracker(infoAbility0, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoAbility1, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoAbility2, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoAbility3, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoAbility4, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoAbility5, OnPointerEnter, OnPointerExit);
    }

    //on button click use ability (animations and stuff
    public void UseAbility(string abName)
    {
        
        // Clicks while the ability is active or reloading do nothing, and no sound plays.
        if (_manager.abilitiesStates[abName] == 0)
        {
            AudioController.Play("UIClick");
            _manager.ActivateAbility(abName);
            // Fills the cooldown overlay fully and greys the button, the same look Init gives at
            // start.
            overlays[abName].fillAmount = 1;

            abilitiesButtons[abName].image.color = new Color(.7f, .7f, .7f, 1);
        }
        
    }

    //Update money ability
    public void UpdatePocketMoney()
    {
        if (CooldownAbilitiesManager._manager.availableAbilities[2]) //index 2 is pocket money
        {
            // The button is refreshed only while the ability is ready; during active or reloading
            // states it keeps its previous look.
            if (_manager.abilitiesStates["Pocket money"] == 0)
            {
                // With a cost of 50, gold 50 enables the button in white and sets the flag, while
                // gold 49 disables it, tints it red and clears the flag.
                if (MapManager.mm.gold >= _manager.cooldownAbilities["Pocket money"].goldCost)
                {
                    abilitiesButtons["Pocket money"].enabled = true;
                    abilitiesButtons["Pocket money"].image.color = Color.white;
                    pocketMoneyRequirement = true;

                }
                else
                {
                    abilitiesButtons["Pocket money"].enabled = false;
                    abilitiesButtons["Pocket money"].image.color = Color.red;
                    pocketMoneyRequirement = false;
                }
            }
        }
    }

    public void OnPointerEnter(GameObject hovered)
    {
         
        // No tooltip is shown while any placement, shouting, fire, repair or balloon mode is
        // active on MapManager.
        if (GUIManager.GUIMain.tooltipsEnabled && !MapManager.mm.buildingTower && !MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier
            && !MapManager.mm.isShouting && !MapManager.mm.isPlacingFixedFire && !MapManager.mm.hasRepairTool && !MapManager.mm.hasBalloonSelected)
        {
            // Digit names select the short status tooltip (ttp); "InfoN" names show the ability's
            // full data through the separate attp tooltip.
            switch (hovered.name)
        {
            case "0":
                if (_manager.abilitiesStates["Double shifts"] == 0)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Double shifts - Ready (1)");
                }
                else if (_manager.abilitiesStates["Double shifts"] == 1)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Double shifts - Active");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Double shifts - Reloading");
                }
        break;

            case "1":
                    
                if (_manager.abilitiesStates["Shouting and bullying"] == 0)
                {
                        GUIManager.GUIMain.ttp.SetTooltip("Shouting and bullying - Ready (2)");
                }
                else if (_manager.abilitiesStates["Shouting and bullying"] == 1)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Shouting and bullying - Active");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Shouting and bullying - Reloading");
                }
        break;

            case "2":
                if (_manager.abilitiesStates["Pocket money"] == 0)
                {
                    if (pocketMoneyRequirement)
                    {
                        // The "#A" in the text is filled from the array, here the gold cost as a
                        // string; both branches also preview that cost in the resources panel,
                        // which OnPointerExit clears.
                        GUIManager.GUIMain.ttp.SetTooltip("Pocket money - Ready ( #A gold) (3)", new string[] { _manager.cooldownAbilities["Pocket money"].goldCost.ToString() });
                        ResourcesPanelUI._ui.UpdateTempCosts(_manager.cooldownAbilities["Pocket money"].goldCost, 0, 0, 0);
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Pocket money - Resources unavailable ( #A gold)", new string[] { _manager.cooldownAbilities["Pocket money"].goldCost.ToString() });
                        ResourcesPanelUI._ui.UpdateTempCosts(_manager.cooldownAbilities["Pocket money"].goldCost, 0, 0, 0);
                    }
                }
                else if (_manager.abilitiesStates["Pocket money"] == 1)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Pocket money - Active");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Pocket money - Reloading");
                }
                break;

            case "3":

                if (_manager.abilitiesStates["Loot the corpses"] == 0)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Loot the corpses - Ready (" + "4" + ")");
                }
                else if (_manager.abilitiesStates["Loot the corpses"] == 1)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Loot the corpses - Active");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Loot the corpses - Reloading");
                }
        break;

            case "4":

                if (_manager.abilitiesStates["Throw them everything you have!"] == 0)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Throw them everything you have! - Ready (" + "5" + ")");
                }
                else if (_manager.abilitiesStates["Throw them everything you have!"] == 1)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Throw them everything you have! - Active");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Throw them everything you have! - Reloading");
                }
        break;

            case "5":
                if (_manager.abilitiesStates["Call the charge!"] == 0)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Call the charge! - Ready (" + "6" + ")");
                }
                else if (_manager.abilitiesStates["Call the charge!"] == 1)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Call the charge! - Active");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Call the charge! - Reloading");
                }
                break;

            // Info tooltips show regardless of the ability's state, unlike the button tooltips
            // above.
            case "Info0":
                GUIManager.GUIMain.attp.SetTooltip(_manager.cooldownAbilities["Double shifts"], false);
                break;

            case "Info1":
                GUIManager.GUIMain.attp.SetTooltip(_manager.cooldownAbilities["Shouting and bullying"], false);
                break;

            case "Info2":
                GUIManager.GUIMain.attp.SetTooltip(_manager.cooldownAbilities["Pocket money"], false);
                break;

            case "Info3":
                GUIManager.GUIMain.attp.SetTooltip(_manager.cooldownAbilities["Loot the corpses"], false);
                break;

            case "Info4":
                GUIManager.GUIMain.attp.SetTooltip(_manager.cooldownAbilities["Throw them everything you have!"], false);
                break;

            case "Info5":
                GUIManager.GUIMain.attp.SetTooltip(_manager.cooldownAbilities["Call the charge!"], false);
                break;
            }
        }

    }

    public void OnPointerExit(GameObject hovered)
    {
        // Both tooltip kinds are hidden whichever element was left, since the method does not
        // check which one it was.
        GUIManager.GUIMain.ttp.HideTooltip();
        GUIManager.GUIMain.attp.HideTooltip();

        // While building a tower or resources or hiring a soldier, the temporary costs are left in
        // place rather than cleared.
        if (!MapManager.mm.buildingTower && !MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier)
        {
            ResourcesPanelUI._ui.CleanTempCosts();
        }
        
    }
}
