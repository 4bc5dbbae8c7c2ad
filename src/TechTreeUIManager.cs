/*
 * Drives the research tree screen. Once the research scripts manager raises its awake and start
 * events, this script makes itself the single instance, wires the tab, leave, current-research and
 * queue buttons, fills the research header from TechnologyManager and draws the links of category
 * 0. Tech elements are kept per category in allTechElements, and LinesDrawer reads them to build
 * one VectorLine per link between elements. OpenCategory destroys those lines and draws the chosen
 * tab's set. Choosing a tech goes through SetTechForResearch, which starts it at once or, when a
 * research is already running, waits for ConfirmSwap; hover callbacks pick tooltips by the hovered
 * object's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google2u;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Vectrosity;
using I2.Loc;
using Random=UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Setup is split between Start, which only subscribes, and the two managed callbacks, so none of
/// the collections below exist until ResearchScriptsManager raises OnManagerAwake.
/// </summary>
public class TechTreeUIManager : MonoBehaviour 
{
	// Singleton instance
	public static TechTreeUIManager _ttUI;

	// list of the tech elements in scene (the UI scripts)
	public Dictionary<string, TechElement> techElements;
	// identify buildings used for religion tech
	public HashSet<string> religiousBuildings = new HashSet<string>
	{
		"1201",
		"1203",
		"1204",
	};

	// Vector lines
	public Dictionary<int, List<VectorLine>> sceneVectorLines;	// legacy

	// Used to draw the lines between the tech elements
	// Lines on GUI
	[Header("Lines")]
	public Canvas linesCanvas;
	public Material linesMaterial;
	public Texture2D lineTex;		// texture of the lines
	/// <summary>
	/// LinesDrawer draws a random index from 0 to Count minus 1 for every line, so this pool must
	/// hold at least one texture.
	/// </summary>
	public List<Texture2D> linesTextures = new List<Texture2D>();
	/// <summary>
	/// Every line LinesDrawer has made so far, handed to VectorLine.Destroy by ClearLines.
	/// </summary>
	public List<VectorLine> lines = new List<VectorLine>();	// lines created so far

	// Dark background
	[Header("Dark Panel")]
	public DarkPanelManager darkPanel;
	/// <summary>
	/// Lets DarkPanel forward an open or close request only when the state actually changes.
	/// </summary>
	private bool isDarkPanelOpen = false;

	/// <summary>
	/// Keyed by category index and then tech ID; lookups elsewhere take the category from
	/// TechnologyManager's tech data to reach an element's button sprite.
	/// </summary>
	public Dictionary<int, Dictionary<string, TechElement>> allTechElements = new Dictionary<int, Dictionary<string, TechElement>>();

	/// <summary>
	/// Starts at 0, the category ManagedStart draws, and OpenCategory hides this index before
	/// switching.
	/// </summary>
	public int openCategory;

	public List<GameObject> chapterNames;
	public List<Animator> tiersLines;
	public List<Animator> categoryCanvas;
	public List<Canvas> tabElements;
	public Animator linesAnimator;
	public Button tab0, 
				  tab1,
				  tab2;
	public MainMapTooltip ttp;
	public List<Sprite> tickedHalos;
	public List<Material> techsMaterials;

	public ResearchIconsStats icons = new ResearchIconsStats();
	public TextMeshProUGUI rpStored,
						   rpProduction;

	public Button researchingButton;
	public Image researchingTech,
				 researchingProgress;

	public List<Sprite> skillLevels;
    public TechDetailsPanel detailsPanel;
    public DialogBoxUI dialogBox;
	public Button leaveScreen,
				  researchQueueButton;

	/// <summary>
	/// Held between SetTechForResearch and the ConfirmSwap callback, which receives only a bool.
	/// </summary>
	public string techToSetID;
	private void Start()
	{
		// Subscribe to the OnManagerAwake and OnStart events
		ResearchScriptsManager._rsm.OnManagerAwake += ManagedAwake;
		// ManagedStart reads the dictionaries that ManagedAwake creates, so it works only if
		// OnManagerAwake has been raised first.
		ResearchScriptsManager._rsm.OnStart += ManagedStart;

		ttp.InitCall();
	}

	private void ManagedAwake()
	{
		// We only have a single instance of this script
		if (_ttUI == null)
		{
			// A second instance destroys its own GameObject instead, leaving the first one's
			// collections untouched.
			_ttUI = this;

			allTechElements.Add(0, new Dictionary<string, TechElement>());
			allTechElements.Add (1, new Dictionary<string, TechElement> ());
			allTechElements.Add (2, new Dictionary<string, TechElement> ());

			sceneVectorLines = new Dictionary<int, List<VectorLine>>();
			sceneVectorLines.Add(0, new List<VectorLine>());
			sceneVectorLines.Add(1, new List<VectorLine>());
			sceneVectorLines.Add(2, new List<VectorLine>());

			techElements = new Dictionary<string, TechElement>();
		}
		else
			Destroy(this.gameObject);
	}

	private void ManagedStart()
	{
		// Each tab is bound to a fixed index that also selects the entry in tiersLines,
		// categoryCanvas, tabElements and allTechElements.
		tab0.onClick.AddListener(() => {ClickTab(0); });
        tab1.onClick.AddListener(() => {ClickTab(1); });
        tab2.onClick.AddListener(() => {ClickTab(2); });

        leaveScreen.onClick.AddListener(() => {ReturnToMainMap(); });
        // The current research ID is read when the button is clicked, not when the listener is
        // added.
        researchingButton.onClick.AddListener(() => {OpenTechDetails(TechnologyManager.techCtrl.CurrentResearch());});

        // All five tracked objects share the same handlers; OnPointerEnter tells them apart by
        // GameObject name, so the scene names must match its cases.
        MouserPointerHandler.mph.AddMouseTracker(rpProduction.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(rpStored.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(researchingTech.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(leaveScreen.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(researchQueueButton.gameObject, OnPointerEnter, OnPointerExit);
        researchQueueButton.onClick.AddListener(() => { OpenResearchQueue(); });

		// The header is filled before the first lines are drawn for category 0, the value
		// openCategory starts on.
		OnOpeningScreen();
		LinesDrawer(0);
		// Fade out the scene if necessary
		if (LoadingScreensManager.lsm != null)
            LoadingScreensManager.lsm.PrepareScreenOff();
        
		// Start Megler dialogue
        if (GlobalGameManager._manager != null && !GlobalGameManager._manager.isArcade && !GlobalGameManager._manager.isSandbox)
        {
	        // first time
	        if (DialogueUIManager._manager != null)
		    {
		        // The first visit plays a fixed dialogue and records it, so later visits fall
		        // through to the random branch.
		        if (CampaignManager.campaign.FirstVisitToResearch())
		        {
		            DialogueUIManager._manager.OpenDialogue("Megler/1_10", 0);
		            CampaignManager.campaign.FirstVisitToResearchDone();
		        }
		        else if (Random.Range(0, 101) <= 12)
		        {
			        // The integer Range(0, 101) above yields 0 to 100, so 0 to 12 give 13 chances
			        // in 101, about 12.9%; Range(0, 7) then picks 0 to 6, giving keys
			        // RandomMegler_00 to RandomMegler_06.
			        int randSentence = Random.Range(0, 7);
		            DialogueUIManager._manager.OpenDialogue("Megler/RandomMegler_0" + randSentence, 0);
		        }
		    }
        }
        else
        {
			// Without a GlobalGameManager, or in arcade or sandbox mode, the chapter names are
			// hidden, and the tiers line below is hidden as well.
			foreach (GameObject chapter in chapterNames)
			{
				chapter.SetActive(false);
			}
        }      
        
		AudioController.Play("BattleReport");
		
		if(GlobalGameManager._manager != null && !GlobalGameManager._manager.isArcade && !GlobalGameManager._manager.isSandbox)
		{
			tiersLines[0].SetBool ("visible", true);
		}
		else
		{
			tiersLines[0].SetBool ("visible", false);
		}
	}

	/// <summary>
	/// Draws a line from an element to each entry of nextOnesInLine, or, when that list is empty,
	/// to nextInLine if it is set; an element with neither gets no line. Points run from the next
	/// element back to this one, using layoutPosition on linesCanvas.
	/// </summary>
	public void LinesDrawer(int category)
	{
		foreach (TechElement techElement in allTechElements[category].Values)
		{
			if (techElement.nextOnesInLine.Count > 0)
			{
				foreach (TechElement nextTechElement in techElement.nextOnesInLine)
				{
					// A texture is picked at random for each line and written to the shared
					// lineTex field, so redrawing a category gives its links new textures.
					lineTex = linesTextures[Random.Range(0, linesTextures.Count)];

					List<Vector2> points = new List<Vector2>();
					points.Add(nextTechElement.layoutPosition);
					points.Add(techElement.layoutPosition);
					VectorLine line = new VectorLine("Arrow", points, lineTex, 0.08f, LineType.Continuous);

					line.SetCanvas(linesCanvas);
					line.continuousTexture = false;
					line.material = linesMaterial;
					line.joins = Joins.Fill;
					// Recorded before drawing so ClearLines can destroy the line on the next
					// category switch.
					lines.Add(line);
					line.Draw();
				}
			}
			else if (techElement.nextInLine != null)
			{
				// Same construction as the branch above, for the single-successor case.
				lineTex = linesTextures[Random.Range(0, linesTextures.Count)];

				List<Vector2> points = new List<Vector2>();
				points.Add(techElement.nextInLine.layoutPosition);
				points.Add(techElement.layoutPosition);
				VectorLine line = new VectorLine("Arrow", points, lineTex, 0.08f, LineType.Continuous);
				
				line.SetCanvas(linesCanvas);
				line.continuousTexture = false;
				line.material = linesMaterial;
				line.joins = Joins.Fill;
				lines.Add(line);
				line.Draw();
			}
		}
	}

	public void ClearLines()
	{
		// Destroys every line drawn so far, across all categories LinesDrawer has been called for.
		VectorLine.Destroy(lines.ToArray());
	}

	private void DarkPanel(bool val)
	{
		if (val)
		{
			// Open the dark panel
			if (!isDarkPanelOpen)
			{
				darkPanel.Open();
				isDarkPanelOpen = true;
			}
		}
		else
		{
			// Close the dark panel
			if (isDarkPanelOpen)
			{
				darkPanel.Close();
				isDarkPanelOpen = false;
			}
		}
	}

	/// <summary>
	/// Runs as a coroutine from ClickTab. It hides the previous category's tiers line and canvas,
	/// destroys its lines, sets the chosen tab's canvas to sorting order 0 and the others to -2,
	/// then shows the new category and draws its lines. The lines animator is hidden first and made
	/// visible again only after WaitForEndOfFrame.
	/// </summary>
	public IEnumerator OpenCategory(int cat)
	{
		linesAnimator.SetBool("visible", false);
		// Close canvas of prev open cat
		tiersLines[openCategory].SetBool("visible", false);
		categoryCanvas[openCategory].SetBool("visible", false);
		ClearLines();

		// Only 0, 1 and 2 reorder the tab canvases; any other value matches no case.
		switch (cat)
		{
			case 0:
				tabElements[0].sortingOrder = 0;
				tabElements[1].sortingOrder = -2;
				tabElements[2].sortingOrder = -2;
				break;
			case 1:
				tabElements[0].sortingOrder = -2;
				tabElements[1].sortingOrder = 0;
				tabElements[2].sortingOrder = -2;
				break;
			case 2:
				tabElements[0].sortingOrder = -2;
				tabElements[1].sortingOrder = -2;
				tabElements[2].sortingOrder = 0;
				break;
		}

		// Open new category
		openCategory = cat;
		// The tiers line follows the same campaign-only rule as in ManagedStart, while the
		// category canvas is shown in every mode.
		if(GlobalGameManager._manager != null && !GlobalGameManager._manager.isArcade && !GlobalGameManager._manager.isSandbox)
		{
			tiersLines[cat].SetBool ("visible", true);
		}
		categoryCanvas[cat].SetBool ("visible", true);
		LinesDrawer(cat);
		yield return new WaitForEndOfFrame();
		linesAnimator.SetBool("visible", true);
	}

	public void OnOpeningScreen()
	{
		if (TechnologyManager.techCtrl != null)
		{
			string curResearch = TechnologyManager.techCtrl.CurrentResearch();
			// An empty ID means nothing is being researched, so the button is disabled, the icon
			// hidden and the fill reset to 0.
			if(curResearch != "")
			{
				researchingButton.enabled = true;
				researchingTech.gameObject.SetActive(true);
				// The icon copies the tech element's button sprite, found first by the tech's
				// category and then by its ID.
				researchingTech.sprite = allTechElements[TechnologyManager.techCtrl.allTechs[curResearch].category][curResearch].thisButton.image.sprite;
				// Both values are cast to float so the fill is a fraction: 30 points into a
				// 120-point tech gives 0.25.
				researchingProgress.fillAmount = (float)TechnologyManager.techCtrl.CurrentResearchProgress() / (float)TechnologyManager.techCtrl.allTechs[curResearch].rpCost;
			}
			else
			{
				researchingButton.enabled = false;
				researchingTech.gameObject.SetActive(false);
				researchingProgress.fillAmount = 0;
			}
			rpStored.text = TechnologyManager.techCtrl.ResearchPointsStorage().ToString();
			rpProduction.text = TechnologyManager.techCtrl.ResearchProduction().ToString() + "/" + I2.Loc.LocalizationManager.GetTranslation("t.");
		}
	}

	public void ClickTab(int tab)
	{
		AudioController.Play("GenericReport");
		// Started as a coroutine because OpenCategory waits for the end of the frame before
		// showing the lines.
		StartCoroutine(OpenCategory(tab));
	}

	public void OpenTechDetails(string ID)
	{
		darkPanel.Open ();
		detailsPanel.OpenPanel (ID);
	}

	public void ReturnToMainMap()
	{
		AudioController.Play("UIClick");
		
		if (LoadingScreensManager.lsm != null)
		{
			LoadingScreensManager.lsm.ScreenOn("Returning to main map");
		}
        // The loading screen, when present, is shown before the main map load is requested.
        ScenesManager._sm.Load("03_MainMap", 1f);
	}

	public void OpenResearchQueue()
	{
        AudioController.Play("UIClick");
        ResearchQueueUI._manager.OpenQueue();
	}

	/// <summary>
	/// The ID is stored first because the confirmation path completes later in ConfirmSwap. With no
	/// current research the tech is added at once and the header refreshed in place.
	/// </summary>
	public void SetTechForResearch(string ID)
	{
		techToSetID = ID;

		if(TechnologyManager.techCtrl != null)
		{
			if(TechnologyManager.techCtrl.CurrentResearch() != "")
			{
				// ConfirmSwap is passed as the dialog callback and receives the player's choice.
				dialogBox.InitDialog("Mph, you're really sure we must change ze present research? 50% of ze used research points will be lost.", ConfirmSwap);
			}
			else
			{
				// The header is refreshed after AddTechToResearch, so the progress and stored
				// points are read once the new tech has been set.
				TechnologyManager.techCtrl.AddTechToResearch(techToSetID);

			    researchingButton.enabled = true;
				researchingTech.gameObject.SetActive(true);
				researchingTech.sprite = allTechElements[TechnologyManager.techCtrl.allTechs[techToSetID].category][techToSetID].thisButton.image.sprite;

				researchingProgress.fillAmount = (float)TechnologyManager.techCtrl.CurrentResearchProgress() / (float)TechnologyManager.techCtrl.allTechs[techToSetID].rpCost;
				
				rpStored.text = TechnologyManager.techCtrl.ResearchPointsStorage().ToString();
				rpProduction.text = TechnologyManager.techCtrl.ResearchProduction().ToString() + "/" + I2.Loc.LocalizationManager.GetTranslation("t.");
			}
		}
	}

	/// <summary>
	/// Dialog callback from SetTechForResearch: on false nothing changes, on true it repeats the
	/// direct path's update and then opens the details panel for the new tech.
	/// </summary>
	public void ConfirmSwap(bool confirm)
	{
		if (confirm)
		{
			TechnologyManager.techCtrl.AddTechToResearch(techToSetID);
			
		    researchingButton.enabled = true;
			researchingTech.gameObject.SetActive(true);
			researchingTech.sprite = allTechElements[TechnologyManager.techCtrl.allTechs[techToSetID].category][techToSetID].thisButton.image.sprite;

			researchingProgress.fillAmount = (float)TechnologyManager.techCtrl.CurrentResearchProgress() / (float)TechnologyManager.techCtrl.allTechs[techToSetID].rpCost;

			rpStored.text = TechnologyManager.techCtrl.ResearchPointsStorage().ToString();
			rpProduction.text = TechnologyManager.techCtrl.ResearchProduction().ToString() + "/" + I2.Loc.LocalizationManager.GetTranslation("t.");
			detailsPanel.OpenPanel(techToSetID);
		}
	}

    public void OnPointerEnter(GameObject hovered)
    {
		// Cases match the scene names of the tracked objects; any other name leaves the tooltip
		// unchanged.
		switch(hovered.name)
		{
			case "LeaveResearchButton":
				ttp.SetTooltip("Leave research");
				break;
			case "ResearchQueue":
				ttp.SetTooltip("Research Queue");
				break;
			case "Researching":
                // The placeholders #A, #B and #C are filled in order from the array: tech name,
                // current progress and cost.
                if (TechnologyManager.techCtrl != null && TechnologyManager.techCtrl.CurrentResearch() != "")
					ttp.SetTooltip("Researching : #A Progress: #B #C", new string[]{TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].techName, TechnologyManager.techCtrl.CurrentResearchProgress().ToString(), TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost.ToString()});
				break;
			case "ResearchPoints":
				if (TechnologyManager.techCtrl != null)
					ttp.SetTooltip("Available research points: #A#B", new string[]{TechnologyManager.techCtrl.ResearchPointsStorage().ToString(), TechnologyManager.techCtrl._res.maxResearchPoints.ToString()});
				break;
			case "ResearchProduction":
				if (TechnologyManager.techCtrl != null)
					ttp.SetTooltip("Research points per turn: #A", new string[]{TechnologyManager.techCtrl.ResearchProduction().ToString()});
				break;
		}
    }
        
    public void OnPointerExit(GameObject hovered)
    {
        // Every tracked object hides the tooltip on exit, whatever its name.
        ttp.HideTooltip();
    }
}
