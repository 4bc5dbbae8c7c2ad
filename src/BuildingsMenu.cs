/*
 * Drives a five-entry build menu for the Lumberjack, Quarry, Iron Mine, Barracks and Builder's
 * Tent. Init wires each build button and its info button to click handlers and hover trackers,
 * refreshes the buttons, then hides the menu. A build click cancels any placement already under
 * way, asks MapManager to start placing the chosen building and closes the menu. An info click
 * opens the encyclopedia panel and leaves the menu open. Unlock checks go to
 * ArcadeTechManager._atm when one exists, and to TechnologyManager.techCtrl otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingsMenu : MonoBehaviour
{
	//Buildings buttons
	public Button buildings0;
	public Button buildings1;
	public Button buildings2;
	public Button buildings3;
	public Button buildings4;

	//Buildings info buttons
	public Button infoB0;
	public Button infoB1;
	public Button infoB2;
	public Button infoB3;
	public Button infoB4;

	/// <summary>
	/// Set only by OpenMenu and CloseMenu in this class.
	/// </summary>
	public bool isOpen;

	/// <summary>
	/// Call once: AddListener and AddMouseTracker run on every call, so a second call would
	/// register every handler again.
	/// </summary>
	public void Init() 
	{
		//Early listeners
		//Building 0
		buildings0.onClick.AddListener(() =>
		{
			// The same building string is used below for unlock checks, tooltips and cost checks,
			// so a rename must change every copy.
			StartBuilding("Lumberjack");
		});

		//Building 1
		buildings1.onClick.AddListener(() =>
		{
			StartBuilding("Quarry");
		});

		//Building 2
		buildings2.onClick.AddListener(() =>
		{
			StartBuilding("Iron Mine");
		});

		//Building 3
		buildings3.onClick.AddListener(() =>
		{
			StartBuilding("Barracks");
		});

		//Building 4
		buildings4.onClick.AddListener(() =>
		{
			StartBuilding("Builder's Tent");
		});

		infoB0.onClick.AddListener(() =>
		{
			OpenEncyclopedia("Lumberjack");
		});

		infoB1.onClick.AddListener(() =>
		{
			OpenEncyclopedia("Quarry");
		});

		infoB2.onClick.AddListener(() =>
		{
			OpenEncyclopedia("Iron Mine");
		});

		infoB3.onClick.AddListener(() =>
		{
			OpenEncyclopedia("Barracks");
		});

		infoB4.onClick.AddListener(() =>
		{
			OpenEncyclopedia("Builder's Tent");
		});

		//Tooltips
		MouserPointerHandler.mph.AddMouseTracker(buildings0.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(buildings1.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(buildings2.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(buildings3.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(buildings4.gameObject, OnPointerEnter, OnPointerExit);

		MouserPointerHandler.mph.AddMouseTracker(infoB0.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(infoB1.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(infoB2.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(infoB3.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(infoB4.gameObject, OnPointerEnter, OnPointerExit);

		// Sets colours and enabled state before the menu is first hidden. OpenMenu runs this
		// again, because resources and research change while the menu is closed.
		UpdateBuildability();
		gameObject.SetActive(false);
	}

	public void OpenMenu() 
	{
		gameObject.SetActive(true);
		UpdateBuildability();
		isOpen = true;
	}

	public void CloseMenu() 
	{
		// Clears any tooltip or temporary cost preview left by the hovered button. Passing null is
		// harmless because OnPointerExit never reads its argument.
		OnPointerExit(null);

		gameObject.SetActive(false);
		isOpen = false;
	}

	public void StartBuilding(string building) 
	{
		AudioController.Play("UIClick");

		// Drops any tower or resource-building placement in progress before a new one starts, so
		// two constructions never run at once.
		if(MapManager.mm.buildingTower)
			MouseManager.mm.DropConstruction();
		if(MapManager.mm.buildingResources)
			MouseManager.mm.DropBuildingConstruction();

		MapManager.mm.InitBuilding(building);

		// Closing after InitBuilding also runs OnPointerExit, which hides the hover tooltip.
		CloseMenu();
	}

	public void OpenEncyclopedia(string building) 
	{
		AudioController.Play("UIClick");

		if(MapManager.mm.buildingTower)
			MouseManager.mm.DropConstruction();
		if(MapManager.mm.buildingResources)
			MouseManager.mm.DropBuildingConstruction();

		// Unlike StartBuilding, this keeps the menu open and only clears the hover state.
		GUIManager.GUIMain.buildingsEnGUI.OpenResourcesPanel(building);

		OnPointerExit(null);
	}

	public void OnPointerEnter(GameObject hovered) 
	{
		switch(hovered.name) 
		{
			case "0":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					// An unlocked building gets the BCttp tooltip keyed by its name. A locked one
					// gets plain ttp text pointing to Research.
					if((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Lumberjack") : ArcadeTechManager._atm.IsBuildingUnlocked("Lumberjack"))
					{
						GUIManager.GUIMain.BCttp.SetTooltip("Lumberjack", true);
					}
					else 
					{
						GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
					}
				}
				break;

			case "1":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					if((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Quarry") : ArcadeTechManager._atm.IsBuildingUnlocked("Quarry"))
					{
						GUIManager.GUIMain.BCttp.SetTooltip("Quarry", true);
					}
					else 
					{
						GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
					}
				}
				break;

			case "2":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					if((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Iron Mine") : ArcadeTechManager._atm.IsBuildingUnlocked("Iron Mine")) 
					{
						GUIManager.GUIMain.BCttp.SetTooltip("Iron Mine", true);
					}
					else 
					{
						GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
					}
				}
				break;

			case "3":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					if((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Barracks") : ArcadeTechManager._atm.IsBuildingUnlocked("Barracks")) 
					{
						// Barracks may be built while MaxBarracksModifier() >= barracksInMap. For
						// example, a modifier of 2 with 2 barracks on the map gives 2 >= 2, which
						// is true, so the build tooltip still shows. UpdateBuildability uses the
						// same comparison.
						if((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap : ArcadeTechManager._atm.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap) 
						{
							GUIManager.GUIMain.BCttp.SetTooltip("Barracks", true);
						}
						else 
						{
							GUIManager.GUIMain.ttp.SetTooltip("Visit Research to build more Barracks");
						}
					}
					else 
					{
						GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
					}
				}
				break;

			case "4":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					if((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Builder's Tent") : ArcadeTechManager._atm.IsBuildingUnlocked("Builder's Tent")) 
					{
						// Only one Builder's Tent may exist, tracked by MapManager's
						// hasBuildersTent flag.
						if(!MapManager.mm.hasBuildersTent) 
						{
							GUIManager.GUIMain.BCttp.SetTooltip("Builder's Tent", true);
						}
						else 
						{
							GUIManager.GUIMain.ttp.SetTooltip("Only one Builder's Tent allowed");
						}
					}
					else 
					{
						GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
					}
				}
				
				break;

			// Info tooltips skip the unlock check, because UpdateBuildability hides info buttons
			// for locked buildings.
			case "Info0":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Lumberjack");
				}
				break;

			case "Info1":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Quarry");
				}
				break;

			case "Info2":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Iron Mine");
				}
				break;

			case "Info3":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Barracks");
				}
				break;

			case "Info4":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Builder's Tent");
				}
				break;

			default:
				break;
		}
	}

	public void OnPointerExit(GameObject hovered) 
	{
		// Keeps the temporary cost preview while a resource building is being placed, and clears
		// it otherwise.
		if(!MapManager.mm.buildingResources)
		{
			ResourcesPanelUI._ui.CleanTempCosts();
		}

		// Both tooltip kinds are hidden, since OnPointerEnter may have shown either one.
		GUIManager.GUIMain.BCttp.HideTooltip();

		GUIManager.GUIMain.ttp.HideTooltip();
	}

	/// <summary>
	/// Works in two passes. The first pass colours each button by affordability: white and enabled,
	/// or red and disabled. The second pass applies lock state and must run second, so a locked
	/// building ends grey and disabled even if affordable. Buttons are disabled through
	/// Button.enabled, which stops clicks while the image stays visible.
	/// </summary>
	public void UpdateBuildability() 
	{
		//Visibility
		//Not buildable if the buildings can no be paid
		//Lumberjack
		
		if(MapManager.mm.CheckResourcesResBuilding("Lumberjack")) 
		{
			buildings0.image.color = new Color(1f, 1f, 1f, 1f);
			buildings0.enabled = true;
		}
		else 
		{
			buildings0.image.color = new Color(0.8f, 0f, 0f, 0.8f);
			buildings0.enabled = false;
		}

		//Quarry
		if(MapManager.mm.CheckResourcesResBuilding("Quarry")) 
		{
			buildings1.image.color = new Color(1f, 1f, 1f, 1f);
			buildings1.enabled = true;
		}
		else 
		{
			buildings1.image.color = new Color(0.8f, 0f, 0f, 0.8f);
			buildings1.enabled = false;
		}

		//Iron Mine
		if(MapManager.mm.CheckResourcesResBuilding("Iron Mine")) 
		{
			buildings2.image.color = new Color(1f, 1f, 1f, 1f);
			buildings2.enabled = true;
		}
		else 
		{
			buildings2.image.color = new Color(0.8f, 0f, 0f, 0.8f);
			buildings2.enabled = false;
		}

		//Barracks
		//Also check if research allows more barracks
		if(MapManager.mm.CheckResourcesResBuilding("Barracks") && ((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap : ArcadeTechManager._atm.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap))
		{
			buildings3.image.color = new Color(1f, 1f, 1f, 1f);
			buildings3.enabled = true;
		}
		else 
		{
			buildings3.image.color = new Color(0.8f, 0f, 0f, 0.8f);
			buildings3.enabled = false;
		}

		//Builders Tent (Only one allowed)
		if(!MapManager.mm.hasBuildersTent && MapManager.mm.CheckResourcesResBuilding("Builder's Tent")) 
		{
			buildings4.image.color = new Color(1f, 1f, 1f, 1f);
			buildings4.enabled = true;
		}
		else
		{
			buildings4.image.color = new Color(0.8f, 0f, 0f, 0.8f);
			buildings4.enabled = false;
		}

		//Check if the buildings are locked or not.
		//Lumberjack
		if(((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Lumberjack") : ArcadeTechManager._atm.IsBuildingUnlocked("Lumberjack"))) 
		{
			// Activation leaves Button.enabled alone, so the affordability result from the first
			// pass still decides clickability.
			buildings0.gameObject.SetActive(true);
			infoB0.gameObject.SetActive(true);
		}
		else 
		{
			// A locked build button stays visible, so hovering it still shows the "Visit Research"
			// tooltip. Its info button is hidden.
			buildings0.enabled = false;
			buildings0.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
			infoB0.gameObject.SetActive(false);
		}

		//Quarry
		if(((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Quarry") : ArcadeTechManager._atm.IsBuildingUnlocked("Quarry")))
		{
			buildings1.gameObject.SetActive(true);
			infoB1.gameObject.SetActive(true);
		}
		else 
		{
			buildings1.enabled = false;
			buildings1.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
			infoB1.gameObject.SetActive(false);
		}

		//Iron Mine
		if(((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Iron Mine") : ArcadeTechManager._atm.IsBuildingUnlocked("Iron Mine")))
		{
			buildings2.gameObject.SetActive(true);
			infoB2.gameObject.SetActive(true);
		}
		else 
		{
			buildings2.enabled = false;
			buildings2.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
			infoB2.gameObject.SetActive(false);
		}

		//Barracks
		if(((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Barracks") : ArcadeTechManager._atm.IsBuildingUnlocked("Barracks")))
		{
			buildings3.gameObject.SetActive(true);
			infoB3.gameObject.SetActive(true);
		}
		else 
		{
			buildings3.enabled = false;
			buildings3.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
			infoB3.gameObject.SetActive(false);
		}

		//Builder's Tent
		if(((ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.IsBuildingUnlocked("Builder's Tent") : ArcadeTechManager._atm.IsBuildingUnlocked("Builder's Tent")))
		{
			buildings4.gameObject.SetActive(true);
			infoB4.gameObject.SetActive(true);
		}
		else 
		{
			buildings4.enabled = false;
			buildings4.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
			infoB4.gameObject.SetActive(false);
		}
	}
}
