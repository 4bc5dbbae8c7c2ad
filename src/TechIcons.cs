/*
 * Shows and hides a hover tooltip for tech tree stat icons. At startup each icon registers its own
 * GameObject with the shared MouserPointerHandler.mph tracker, passing OnPointerEnter and
 * OnPointerExit as callbacks. On enter, the hovered object's name picks a fixed label, and on exit
 * the tooltip is hidden. On every call, whether ArcadeTechManager._atm is set decides whether the
 * arcade or the regular tech tree UI manager's ttp gets the request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Attach to each icon object; its GameObject name must match one of the case labels below, or
/// hovering it shows no text.
/// </summary>
public class TechIcons : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Relies on MouserPointerHandler.mph already being assigned when Start runs; the callbacks
        // receive a GameObject and read only its name.
        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, OnPointerEnter, OnPointerExit);
    }

    /// <summary>
    /// Coroutine form of the same registration that waits one second of scaled game time before
    /// adding the tracker; it does nothing unless started with StartCoroutine.
    /// </summary>
    IEnumerator InitTooltip()
    {
        yield return new WaitForSeconds(1f);
        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, OnPointerEnter, OnPointerExit);
        
    }

    /// <summary>
    /// Turns the hovered object's name into a display label and sends it to the active tech tree
    /// UI's tooltip; names are compared exactly, so any difference in case or spelling falls
    /// through to default.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    { 
        // A non-null arcade tech manager selects the arcade UI manager's tooltip; both branches
        // list the same names and texts, so a new icon needs a case added in each.
        if(ArcadeTechManager._atm != null)
        {
            switch (hovered.name)
            {
                // Tower upgrades: six icons, each passing a plain text label straight to
                // SetTooltip.
                case "TechIcon_TowerDamage":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Towers Damage");
                    break;
                case "TechIcon_TowerRange":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Towers Range");
                    break;
                case "TechIcon_TowerFireRate":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Towers Fire rate");
                    break;
                case "TechIcon_TowerArmor":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Towers Armor");
                    break;
                case "TechIcon_TowerHealth":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Towers Health");
                    break;
                case "TechIcon_TowerBuildingCosts":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Towers Building Costs");
                    break;

                case "TechIcon_SoldiersDamage":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Soldiers Damage");
                    break;
                // The soldier health, speed and armor icons also cover builders, so their labels
                // say so; for example, hovering TechIcon_MenSpeed in arcade mode sets "Soldiers
                // and Builders Speed".
                case "TechIcon_SoldiersHealth":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Soldiers and Builders Health");
                    break;
                case "TechIcon_MenSpeed":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Soldiers and Builders Speed");
                    break;
                case "TechIcon_SoldiersArmor":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Soldiers and Builders Armor");
                    break;

                // Builder-related icons: building time, number of available builders and builder
                // respawn time.
                case "TechIcon_BuildingTime":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Building Time");
                    break;
                case "TechIcon_WorkersNumber":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Available Builders");
                    break;
                case "TechIcon_BuildersRespawn":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Builders Respawn Time");
                    break;

                // Resource production icons for wood, stone and iron, plus the production timer.
                case "TechIcon_WoodProduction":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Wood Production");
                    break;
                case "TechIcon_StoneProduction":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Stone Production");
                    break;
                case "TechIcon_IronProduction":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Iron Production");
                    break;
                case "TechIcon_ResourcesTimer":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Resources Production Timer");
                    break;

                // Castle icons are shown as the Battle Headquarters in the tooltip text.
                case "TechIcon_CastleHealth":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Battle Headquarters Health");
                    break;
                case "TechIcon_CastleArmor":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Battle Headquarters Armor");
                    break;

                // TechIcon_BuildingCosts is the general construction cost, separate from
                // TechIcon_TowerBuildingCosts above.
                case "TechIcon_BuildingCosts":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Buildings Construction Cost");
                    break;

                case "TechIcon_BarracksNumber":
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Maximum Barracks Number");
                    break;


                // Unrecognised names set no tooltip, though OnPointerExit still calls HideTooltip
                // for them.
                default:
                    break;
            }
        }
        else
        {
            // Non-arcade branch: the same mapping, sent to TechTreeUIManager._ttUI.ttp instead.
            switch (hovered.name)
            {
                case "TechIcon_TowerDamage":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Towers Damage");
                    break;
                case "TechIcon_TowerRange":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Towers Range");
                    break;
                case "TechIcon_TowerFireRate":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Towers Fire rate");
                    break;
                case "TechIcon_TowerArmor":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Towers Armor");
                    break;
                case "TechIcon_TowerHealth":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Towers Health");
                    break;
                case "TechIcon_TowerBuildingCosts":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Towers Building Costs");
                    break;

                case "TechIcon_SoldiersDamage":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Soldiers Damage");
                    break;
                case "TechIcon_SoldiersHealth":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Soldiers and Builders Health");
                    break;
                case "TechIcon_MenSpeed":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Soldiers and Builders Speed");
                    break;
                case "TechIcon_SoldiersArmor":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Soldiers and Builders Armor");
                    break;

                case "TechIcon_BuildingTime":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Building Time");
                    break;
                case "TechIcon_WorkersNumber":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Available Builders");
                    break;
                case "TechIcon_BuildersRespawn":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Builders Respawn Time");
                    break;

                case "TechIcon_WoodProduction":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Wood Production");
                    break;
                case "TechIcon_StoneProduction":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Stone Production");
                    break;
                case "TechIcon_IronProduction":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Iron Production");
                    break;
                case "TechIcon_ResourcesTimer":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Resources Production Timer");
                    break;

                case "TechIcon_CastleHealth":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Battle Headquarters Health");
                    break;
                case "TechIcon_CastleArmor":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Battle Headquarters Armor");
                    break;

                case "TechIcon_BuildingCosts":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Buildings Construction Cost");
                    break;

                case "TechIcon_BarracksNumber":
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Maximum Barracks Number");
                    break;


                default:
                    break;
            }
        }
        
    }

    /// <summary>
    /// Hides the tooltip whatever the hovered name is; the arcade check is evaluated again here
    /// rather than remembered from OnPointerEnter.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        if (ArcadeTechManager._atm != null)
        {
            TechTreeArcadeUIManager._ttUI.ttp.HideTooltip();
        }
        else
        {
            TechTreeUIManager._ttUI.ttp.HideTooltip();
        }
    }
}
