/*
 * Routes player selection of towers, resource buildings and bombardiers to MapManager, which holds
 * what is selected, and opens or closes the matching GUIManager panels. All selection state lives
 * in MapManager.mm and GUIManager.GUIMain, so both must exist before any method here is called.
 * SelectBuilding and SelectBombardier clear everything through DeselectAll first, while
 * SelectTower only swaps the tower selection and its panels. The instance becomes the static _sm
 * when the awaken event fires; a later duplicate destroys its own object.
 */
using UnityEngine;
using static EnemyEntity;

public class SelectionManager : MonoBehaviour
{

	public static SelectionManager _sm;
    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // Singleton
        if (_sm == null)
        {
            _sm = this;
        }
        else if (_sm != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Tower
    public void SelectTower(TowerManager tower)
    {
        // Check if another one was selected
        if (MapManager.mm.selectedTower != null)
        {
            // Check if its the same
            if (tower != MapManager.mm.selectedTower)
            {
                // Close any panels
                if (GUIManager.GUIMain.towerStackSelectorOpen)
                {
                    GUIManager.GUIMain.towerStackSelector.ClosePanel();
                }
                // The old tower's panel is closed before MapManager switches the selection and the
                // new tower's panel opens.
                GUIManager.GUIMain.CloseTowerPanel();

                MapManager.mm.SelectTower(tower);
                GUIManager.GUIMain.towerUI.OpenPanel(tower);
            }
            else
            {
                // Clicking the tower that is already selected does nothing, so its panel stays
                // open.
                return;
            }
        }
        else
        {
            MapManager.mm.SelectTower(tower);
            GUIManager.GUIMain.towerUI.OpenPanel(tower);
        }
    }

    // Resource Buildings
    public void HighlightBuilding(ResourceBuildingManager rbm)
    {
        rbm.Highlight();
    }

    public void DehighlightBuilding(ResourceBuildingManager rbm)
    {
        rbm.Dehighlight();
    }

    public void SelectBuilding(ResourceBuildingManager rbm)
    {
        // DeselectAll closes the old selection and its panels before the new building is stored,
        // but it does nothing while a soldier is being hired, a tower or resource building placed,
        // a balloon held or fixed fire placed.
        DeselectAll();
        MapManager.mm.selectedResourcesBuilding = rbm;
        rbm.SelectBuilding();
    }

    // Bombardier
    public void SelectBombardier(BombardierManager bombardier)
    {
        DeselectAll();
        MapManager.mm.SelectBombardier(bombardier);
    }

    // Deselect bombardier
    public void DeselectBombardier()
    {
        MapManager.mm.DeselectBombardier();
    }

    // Deselection
    public void DeselectAll()
    {
        // Check if a tower/resource is actively being placed, deselect is not possible
        if (!MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower && !MapManager.mm.buildingResources && !MapManager.mm.hasBalloonSelected && !MapManager.mm.isPlacingFixedFire)
        {
            // Deselect selected tower
            if (MapManager.mm.selectedTower != null)
            {
                // The panel is closed while MapManager still holds the tower, and only then is the
                // tower deselected.
                GUIManager.GUIMain.CloseTowerPanel();
                MapManager.mm.DeselectTower();
            }

            // Deselect selected resource
            if (MapManager.mm.selectedResourcesBuilding != null)
            {
                // The building is told to deselect before the reference is cleared, since that
                // reference is the only way it is reached here.
                MapManager.mm.selectedResourcesBuilding.DeselectBuilding();
                MapManager.mm.selectedResourcesBuilding = null;

                GUIManager.GUIMain.resourcesUI.ClosePanel();
            }

            // Close building sites
            if (MapManager.mm.selectedSite != null)
            {
                MapManager.mm.DeselectSite();
            }
            // Both kinds of site are cleared through the same DeselectSite call.
            if (MapManager.mm.selectedURSite != null)
            {
                MapManager.mm.DeselectSite();
            }

            // Deselct Bombardier
            if (MapManager.mm.selectedBombardier != null)
            {
                MapManager.mm.DeselectBombardier();
            }

            // Close building menu
            if (GUIManager.GUIMain.buildingMenuPanel_open)
            {
                GUIManager.GUIMain.dynBuildMenu.CloseMenu();
            }
            if (GUIManager.GUIMain.barracksUIOpen)
            {
                GUIManager.GUIMain._barracksUI.ClosePanel();
            }
            if (GUIManager.GUIMain.towerStackSelectorOpen)
            {
                GUIManager.GUIMain.towerStackSelector.ClosePanel();
            }
        }
    }
}
