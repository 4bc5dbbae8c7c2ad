/*
 * Drives the arcade tech tree screen and serves as the singleton that elements, the details panel
 * and the tooltip reach through _ttUI. Awake creates the per-category element dictionaries, which
 * each ArcadeTechElement registers into during its Start. Tab clicks run OpenCategory, which hides
 * the open category, sets the tab canvas order, and clears and redraws arrows from each element's
 * successors. OpenTechDetails and ResearchTech connect element clicks and the details panel to
 * ArcadeTechManager and refresh the stored-points label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vectrosity;

[System.Serializable]
public class ArcadeResearchIconsStats : SerializableDictionary<string, Sprite>
{

}

public class TechTreeArcadeUIManager : MonoBehaviour
{
    // Get TechTree Manager data
    public static TechTreeArcadeUIManager _ttUI;

    // Arrow textures and originals & instantiated
    public List<Texture2D> linesTextures = new List<Texture2D>();
    /// <summary>
    /// Every arrow drawn by LinesDrawer is appended here for ClearLines to destroy.
    /// </summary>
    public List<VectorLine> lines = new List<VectorLine>();

    // Buttons
    public Dictionary<string, ArcadeTechElement> techElements;
    /// <summary>
    /// Keyed by category 0 to 2, then by ID; Awake adds the three inner dictionaries, so an element
    /// with any other category digit cannot register.
    /// </summary>
    public Dictionary<int, Dictionary<string, ArcadeTechElement>> allTechElements = new Dictionary<int, Dictionary<string, ArcadeTechElement>>();

    // Arrows stuff
    public Dictionary<int, List<VectorLine>> sceneVectorLines;

    [Header("Lines")]
    public Canvas linesCanvas;
    public Material linesMaterial;
    public Texture2D lineTex;

    // Dark panel
    [Header("Dark Panel")]
    public DarkPanelManager darkPanel;
    /// <summary>
    /// Tracks the dark panel so that DarkPanel opens or closes it only when the state changes.
    /// </summary>
    private bool isDarkPanelOpen;

    // Buttons tabs
    public int openCategory;
    public List<Animator> tiersLines;
    public List<Animator> categoryCanvas;
    public List<Canvas> tabElements;
    public Animator linesAnimator;
    public Button tab0;
    public Button tab1;
    public Button tab2;

    // Tooltip
    public MainMapTooltip ttp;

    // Halos sprites
    public List<Sprite> tickedHalos;

    // Techs materials
    public List<Material> techsMaterials;

    // Research points stored
    public TextMeshProUGUI rpStored;

    // Icons
    public ResearchIconsStats icons = new ResearchIconsStats();

    // Skill levels images
    public List<Sprite> skillLevels;

    // Details Panel
    public ArcadeTechDetailsPanel detailsPanel;
    public Button leaveScreen;

    // Animator
    public Animator arcadeResearchCanvasAnimator;

    /// <summary>
    /// ID of the last tech passed to ResearchTech.
    /// </summary>
    public string techToSetID;

    private void Awake()
    {
        // singleton
        if (_ttUI == null)
        {
            // A second instance destroys its own GameObject, so only the first keeps _ttUI and the
            // dictionaries.
            _ttUI = this;

            // Initialize dictionary of dictionaries
            allTechElements.Add(0, new Dictionary<string, ArcadeTechElement>());
            allTechElements.Add(1, new Dictionary<string, ArcadeTechElement>());
            allTechElements.Add(2, new Dictionary<string, ArcadeTechElement>());

            sceneVectorLines = new Dictionary<int, List<VectorLine>>();
            sceneVectorLines.Add(0, new List<VectorLine>());
            sceneVectorLines.Add(1, new List<VectorLine>());
            sceneVectorLines.Add(2, new List<VectorLine>());

            techElements = new Dictionary<string, ArcadeTechElement>();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        tab0.onClick.AddListener(() => ClickTab(0));
        tab1.onClick.AddListener(() => ClickTab(1));
        tab2.onClick.AddListener(() => ClickTab(2));
        leaveScreen.onClick.AddListener(() => CloseArcadeResearch());

        /////////   TOOLTIPS    //////
        MouserPointerHandler.mph.AddMouseTracker(rpStored.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(leaveScreen.gameObject, OnPointerEnter, OnPointerExit);

        rpStored.text = ArcadeTechManager._atm.ResearchPointsStorage().ToString();
        ttp.InitScreenSpace();
    }

    // Update is called once per frame
    void Update()
    {
        // Holding both Shift keys and pressing 0 adds 5 research points, refreshes the label and
        // saves the arcade data immediately.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.Alpha0))
        {    
            ArcadeManager._manager._data.researchPoints += 5;
            rpStored.text = ArcadeTechManager._atm.ResearchPointsStorage().ToString();
            ArcadeManager._manager.SaveArcadeData();
        }
    }

    /// <summary>
    /// Reruns UpdateElement on every element of the category, so halos and tier locks reflect the
    /// manager's current state.
    /// </summary>
    public void UpdateArcadeTechElements(int category)
    {
        foreach(ArcadeTechElement tech in allTechElements[category].Values)
        {
            tech.UpdateElement();
        }
    }

    // Tech arrows 
    public void LinesDrawer(int category)
    {
        // Each arrow runs from the successor's layoutPosition to this element's, with a random
        // texture from linesTextures; nextInLine is used only when nextOnesInLine is empty.
        foreach (ArcadeTechElement tech in allTechElements[category].Values)
        {
            if (tech.nextOnesInLine.Count > 0)
            {
                foreach (ArcadeTechElement nextTech in tech.nextOnesInLine)
                {
                    lineTex = linesTextures[Random.Range(0, linesTextures.Count)];
                    List<Vector2> points = new List<Vector2>
                    {
                        nextTech.layoutPosition,
                        tech.layoutPosition
                    };
                    // 10 is the line width; the texture mode, shared material and joins are set
                    // before the line is drawn.
                    var line = new VectorLine("Arrow", points, lineTex, 10f, LineType.Continuous);

                    line.SetCanvas(linesCanvas);

                    line.continuousTexture = false;
                    line.material = linesMaterial;
                    line.joins = Joins.Fill;

                    lines.Add(line);
                    line.Draw();
                }
            }
            else if(tech.nextInLine != null)
            {
                lineTex = linesTextures[Random.Range(0, linesTextures.Count)];
                List<Vector2> points = new List<Vector2>
                {
                    tech.nextInLine.layoutPosition,
                    tech.layoutPosition
                };
                var line = new VectorLine("Arrow", points, lineTex, 10f, LineType.Continuous);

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
        // Destroys every line recorded in lines.
        VectorLine.Destroy(lines.ToArray());
    }

    private void DarkPanel(bool val)
    {
        if (val)
        {
            if (!isDarkPanelOpen)
            {
                darkPanel.Open();
                isDarkPanelOpen = true;
            }
        }
        else
        {
            if (isDarkPanelOpen)
            {
                darkPanel.Close();
                isDarkPanelOpen = false;
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine; cat must be 0 to 2 because tiersLines, categoryCanvas and
    /// allTechElements are indexed by it.
    /// </summary>
    public IEnumerator OpenCategory(int cat)
    {
        linesAnimator.SetBool("visible", false);
        tiersLines[openCategory].SetBool("visible", false);
        categoryCanvas[openCategory].SetBool("visible", false);
        // Old arrows are removed before the new category draws its own.
        ClearLines();

        // The chosen tab's canvas gets sorting order 0 and the others get -2, which puts the
        // chosen tab in front.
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

        openCategory = cat;
        
        tiersLines[cat].SetBool("visible", true);
        categoryCanvas[cat].SetBool("visible", true);
        LinesDrawer(cat);

        // The lines animator is made visible again only after this frame ends, once LinesDrawer
        // has run.
        yield return new WaitForEndOfFrame();

        linesAnimator.SetBool("visible", true);
    }

    /// <summary>
    /// Hides whatever category was open and resets to category 0 without drawing lines; the screen
    /// itself appears through the canvas animator's "open" flag.
    /// </summary>
    public void OpenArcadeResearch()
    {
        tiersLines[openCategory].SetBool("visible", false);
        categoryCanvas[openCategory].SetBool("visible", false);
        openCategory = 0;
        ClearLines();
        arcadeResearchCanvasAnimator.SetBool("open", true);

        AudioController.Play("BattleReport");
    }

    public void CloseArcadeResearch()
    {
        AudioController.Play("UIClick");
        arcadeResearchCanvasAnimator.SetBool("open", false);
        // The research check coroutine runs on this component, so it stops if this object is
        // disabled or destroyed.
        StartCoroutine(ArcadeUIManager._manager.CheckResearch());
    }

    public void ClickTab(int tab)
    {
        AudioController.Play("GenericReport");
        StartCoroutine(OpenCategory(tab));
    }

    /// <summary>
    /// Opens the dark panel directly, bypassing the isDarkPanelOpen flag; the details panel's
    /// ClosePanel closes it.
    /// </summary>
    public void OpenTechDetails(string ID)
    {
        darkPanel.Open();
        detailsPanel.OpenPanel(ID);
    }

    /// <summary>
    /// Without ArcadeTechManager nothing is researched, but the ID is still recorded.
    /// </summary>
    public void ResearchTech(string ID)
    {
        techToSetID = ID;
        if (ArcadeTechManager._atm != null)
        {
            ArcadeTechManager._atm.ResearchTech(ID);
            rpStored.text = ArcadeTechManager._atm.ResearchPointsStorage().ToString();
        }
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // Matches hovered object names; names not listed leave the tooltip unchanged.
        switch(hovered.name)
        {
            case "LeaveResearchButton":
                ttp.SetTooltip("Leave research");
                break;
            case "ResearchQueue":
                ttp.SetTooltip("Research Queue");
                break;
            case "ResearchPoints":
                ttp.SetTooltip("Research points");
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        ttp.HideTooltip();
    }
}
