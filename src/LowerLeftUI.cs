/*
 * Lower-left panel singleton whose three buttons toggle the buildings menu, the towers menu and
 * the repair tool. InitUI wires clicks and hover tooltips, then initialises the resources panel
 * and both menus. Each opening path closes the other two: opening either menu closes the other one
 * and cancels repair, and starting repair closes both menus and the dynamic build menu. Each
 * opening path also deactivates the shouting marker. Hover tooltips read the current open or
 * active state, so their label flips between an open and a close wording.
 */
using UnityEngine;
using UnityEngine.UI;

public class LowerLeftUI : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later instance destroys only this component, not its GameObject.
    /// </summary>
    public static LowerLeftUI _ui;

    public Button buildBuildings;
    public Button buildTowers;
    public Button repairTool;

    public ResourcesPanelUI resourcesUI;

    /// <summary>
    /// Changed only by StartRepairTool and CancelRepairTool, which also switch the repair marker on
    /// and off to match.
    /// </summary>
    public bool repairIsActive;
    public BuildingsMenu buildingsMenuScript;
    public TowersMenu towersMenuScript;

    // Aun no hacemos nada con estos
    public Button tower0;
    public Button tower1;
    public Button tower2;
    public Button tower3;

    private void Awake()
    {
        if (_ui == null)
        {
            _ui = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void InitUI()
    {
        //Asignations

        //Open BuildingMenu
        buildBuildings.onClick.AddListener(() =>
        {
            ToggleBuildings();
        });

        //Open TowerMenu
        buildTowers.onClick.AddListener(() =>
        {
            ToggleTowers();
        });

        //Toggle repair tool
        repairTool.onClick.AddListener(() =>
        {
            ToggleRepairTool();
        });

        // The hover handler switches on the names "BuildBuildings", "BuildTowers" and
        // "RepairButton", so the GameObjects must carry those names.
        MouserPointerHandler.mph.AddMouseTracker(buildBuildings.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildTowers.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(repairTool.gameObject, OnPointerEnter, OnPointerExit);

        resourcesUI.InitResourcesUI();
        buildingsMenuScript.Init();
        towersMenuScript.Init();
    }

    #region BuildingMenu behaviour

    public void OpenBuildings()
    {
        if (!buildingsMenuScript.isOpen)
        {
            // CloseAllMenus runs both before and after the other menus and repair are shut.
            GUIManager.GUIMain.CloseAllMenus();

            // The open flag is set here explicitly before OpenMenu, whereas OpenTowers leaves its
            // flag to the menu script.
            buildingsMenuScript.isOpen = true;
            buildingsMenuScript.OpenMenu();

            if (towersMenuScript.isOpen)
            {
                CloseTowers();
            }

            if (repairIsActive)
            {
                CancelRepairTool();
            }

            GUIManager.GUIMain.CloseAllMenus();
            // Clears both the shouting and the repair markers, so no targeting marker stays
            // visible while the menu is open.
            GUIManager.GUIMain.screamingHeimer.DeactivateMarker();
            MainBuildingManager._mbm.repairToolMarker.DeactivateRepairMarker();
        }
    }

    public void CloseBuildings()
    {
        if (buildingsMenuScript.isOpen)
        {
            buildingsMenuScript.CloseMenu();
        }
    }

    public void ToggleBuildings()
    {
        AudioController.Play("UIClick");
        if (!buildingsMenuScript.isOpen)
        {
            OpenBuildings();
        }
        else
        {
            CloseBuildings();
        }
        // The tooltip is hidden because its "Close" or "Buildings" text no longer matches the new
        // state.
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    #endregion

    #region TowerMenu behaviour

    public void OpenTowers()
    {
        if (!towersMenuScript.isOpen)
        {
            GUIManager.GUIMain.CloseAllMenus();
            towersMenuScript.OpenMenu();

            if (buildingsMenuScript.isOpen)
            {
                CloseBuildings();
            }

            if (repairIsActive)
            {
                CancelRepairTool();
            }

            // The dynamic build menu panel is also shut when the towers menu opens.
            if (GUIManager.GUIMain.buildingMenuPanel_open)
            {
                GUIManager.GUIMain.dynBuildMenu.CloseMenu();
            }
            GUIManager.GUIMain.screamingHeimer.DeactivateMarker();
            MainBuildingManager._mbm.repairToolMarker.DeactivateRepairMarker();
        }
    }

    public void CloseTowers()
    {
        if (towersMenuScript.isOpen)
        {
            towersMenuScript.CloseMenu();
        }
    }

    public void ToggleTowers()
    {
        AudioController.Play("UIClick");
        if (!towersMenuScript.isOpen)
        {
            OpenTowers();
        }
        else
        {
            CloseTowers();
        }
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    #endregion
    

    // Si se hace algun cambio durante el modo de seleccion (como robar en el caso del pocket money) actualizamos la interfaz
    public void UpdateMenus()
    {
        // Only menus that are open refresh their buildability; closed ones are skipped.
        if (buildingsMenuScript.isOpen)
        {
            buildingsMenuScript.UpdateBuildability();
        }
        if (towersMenuScript.isOpen)
        {
            towersMenuScript.UpdateBuildability();
        }
    }


    #region RepairTool
    public void StartRepairTool()
    {
        // Runs on every call, even when repair is already active and nothing else changes.
        GUIManager.GUIMain.screamingHeimer.DeactivateMarker();

        //We are basically activating a Marker and repairToolMode so we repair instead of trowing geyser
        if (!repairIsActive)
        {
            MainBuildingManager._mbm.repairToolMarker.ActivateRepairMarker();

            repairIsActive = true;

            if (buildingsMenuScript.isOpen)
            {
                CloseBuildings();
            }

            if (towersMenuScript.isOpen)
            {
                CloseTowers();
            }

            if (GUIManager.GUIMain.buildingMenuPanel_open)
            {
                GUIManager.GUIMain.dynBuildMenu.CloseMenu();
            }
        }
    }

    public void CancelRepairTool()
    {
        if (repairIsActive == true)
        {
            MainBuildingManager._mbm.repairToolMarker.DeactivateRepairMarker();

            //And the repairToolMode
            repairIsActive = false;
        }
    }

    public void ToggleRepairTool()
    {
        AudioController.Play("UIClick");
        if (!repairIsActive)
        {
            StartRepairTool();
        }
        else
        {
            CancelRepairTool();
        }
        // Unlike the menu toggles, which hide the tooltip, this one re-runs the hover handler so
        // the text switches between "Repair tool" and "Cancel Repair tool" without the pointer
        // moving.
        OnPointerEnter(repairTool.gameObject); // esto sirve para ponerle el tooltip bien
    }

    #endregion

    #region Tooltips and infopanel
    public void OnPointerEnter(GameObject hovered)
    {

        // Any other name falls through without setting a tooltip.
        switch (hovered.name)
        {
            case "BuildBuildings":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if (buildingsMenuScript.isOpen)
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Close");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Buildings");
                    }
                }
                break;

            case "BuildTowers":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if (towersMenuScript.isOpen)
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Close");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Towers");
                    }
                }
                break;

            case "RepairButton":

                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if (repairIsActive)
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Cancel Repair tool");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Repair tool");
                    }
                }
                break;
        }


    }

    public void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.HideTooltip();

    }

    #endregion
}
