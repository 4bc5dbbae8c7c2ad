/*
 * Shows a resource production tooltip near the mouse and keeps it inside the camera view. Start
 * caches the GUI camera and the parent canvas's render mode, registers itself as
 * GUIManager.GUIMain.Pttp and hides itself, so it must run before SetTooltip is used. SetTooltip
 * fills texts and sprites for one resource and places the panel. While the inside flag is set,
 * FixedUpdate repeats the placement so the panel follows the cursor until HideTooltip clears it.
 * Filling, placing and hiding only happen when the canvas renders in ScreenSpaceCamera mode.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProductionTooltip : MonoBehaviour 
{
    /// <summary>
    /// Set once the panel has been placed and cleared on hide; gates the per-step repositioning in
    /// FixedUpdate.
    /// </summary>
    bool inside;
    public float width;
    public float height;
    public float yShift;
    public float xShift;

    RenderMode GUIMode;
    Camera GUICamera;
    string resource;

    public Image building;
    public Image production;
    public Image timer;

    public TextMeshProUGUI nameProd;
    public TextMeshProUGUI level;
    public TextMeshProUGUI productionVar;

    MapManager mainMapController;

    public void Start()
    {
        GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
        inside = false;
        xShift = 0;
        // Offsets are subtracted from the mouse position in pixels, so by default the panel is
        // placed 50 pixels below the cursor before clamping.
        yShift = 50;
        GUIMode = transform.parent.GetComponent<Canvas>().renderMode;
        GUIManager.GUIMain.Pttp = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Handles "Wood", "Stone" and "Iron"; any other string keeps the previous texts and sprites
    /// but still shows and positions the panel.
    /// </summary>
    public void SetTooltip(string resType) 
    {
        mainMapController = GUIManager.GUIMain.mainMapController;
        gameObject.SetActive(true);
        resource = resType;
        if (GUIMode == RenderMode.ScreenSpaceCamera)
        {
            int bonus;
            switch (resType)
            {
                case "Wood":
                    nameProd.text = LocalizationManager.GetTranslation("Wood Production");
                    building.sprite = MainBuildingManager._mbm.buildingSprites["Lumberjack"][1];
                    production.sprite = Ico._i.resources["Wood"];
                    level.text = MainBuildingManager._mbm.lumberjacksInMap.ToString();
                    bonus = 0;
                    // The bonus comes from the technology manager when one exists, otherwise from
                    // the arcade tech manager.
                    if (TechnologyManager.techCtrl != null)
                    {
                        bonus = TechnologyManager.techCtrl.WoodProductionBonus();
                    }
                    else
                    {
                        bonus = ArcadeTechManager._atm.WoodProductionBonus();
                    }
                    // Base amount plus battle, tech and map bonuses, over the timer: 2, 1, 0 and 1
                    // with a 5 s timer give "+4/5"; the "#.#" format drops a zero decimal, so 5.0
                    // prints "5" and 2.5 prints "2.5".
                    productionVar.text = "+" + (MapManager.mm.woodAmount + BattleModifiersManager._bmm.woodBonus + bonus + MapManager.mm.woodMapBonus) + "/" + MapManager.mm.woodTimer.ToString("#.#") + LocalizationManager.GetTranslation("s.");

                    break;
                case "Stone":
                    nameProd.text = LocalizationManager.GetTranslation("Stone Production");
                    building.sprite = MainBuildingManager._mbm.buildingSprites["Quarry"][1];
                    production.sprite = Ico._i.resources["Stone"];
                    level.text = MainBuildingManager._mbm.quarriesInMap.ToString();
                    bonus = 0;
                    if (TechnologyManager.techCtrl != null)
                    {
                        bonus = TechnologyManager.techCtrl.StoneProductionBonus();
                    }
                    else
                    {
                        bonus = ArcadeTechManager._atm.StoneProductionBonus();
                    }
                    productionVar.text = "+" + (MapManager.mm.stoneAmount + BattleModifiersManager._bmm.stoneBonus + bonus + MapManager.mm.stoneMapBonus) + "/" + MapManager.mm.stoneTimer.ToString("#.#") + LocalizationManager.GetTranslation("s.");
                    break;
                case "Iron":
                    nameProd.text = LocalizationManager.GetTranslation("Iron Production");
                    building.sprite = MainBuildingManager._mbm.buildingSprites["Iron Mine"][1];
                    production.sprite = Ico._i.resources["Iron"];
                    level.text = MainBuildingManager._mbm.minesInMap.ToString();
                    bonus = 0;
                    if (TechnologyManager.techCtrl != null)
                    {
                        bonus = TechnologyManager.techCtrl.IronProductionBonus();
                    }
                    else
                    {
                        bonus = ArcadeTechManager._atm.IronProductionBonus();
                    }
                    productionVar.text = "+" + (MapManager.mm.ironAmount + BattleModifiersManager._bmm.ironBonus + bonus + MapManager.mm.ironMapBonus) + "/" + MapManager.mm.ironTimer.ToString("#.#") + LocalizationManager.GetTranslation("s.");
                    break;
            }
            OnScreenSpaceCamera();
        }
    }

    public void HideTooltip() 
    {
        if (GUIMode == RenderMode.ScreenSpaceCamera)
        {
            gameObject.SetActive(false);
            inside = false;
        }
    }

    void FixedUpdate()
    {
        // Runs at the fixed timestep rather than every frame, so the panel trails the cursor at
        // that rate.
        if (inside && GUIMode == RenderMode.ScreenSpaceCamera)
        {
            OnScreenSpaceCamera();
        }
    }

    public void OnScreenSpaceCamera()
    {
        Vector3 TooltipMouse = Input.mousePosition - new Vector3(xShift, yShift, 0);
        Vector3 GUITooltipMouse = GUICamera.ScreenToViewportPoint(TooltipMouse);
        // Size is read on each call, so a panel resized by new text is clamped with its current
        // dimensions, half on each side of its centre.
        width = transform.GetComponent<RectTransform>().sizeDelta[0];
        height = transform.GetComponent<RectTransform>().sizeDelta[1];

        float tmp;
        // The world points of viewport (0,0) and (1,1) bound the view on the low and high side of
        // each axis.
        Vector3 boundUpLeft = GUICamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 boundDownRight = GUICamera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        //Right adjust
        tmp = GUICamera.ViewportToWorldPoint(GUITooltipMouse).x + width / 2;
        if (tmp > boundDownRight.x)
        {
            Vector3 delta = new Vector3(tmp - boundDownRight.x, 0, 0);
            Vector3 newMouse = new Vector3(GUICamera.ViewportToWorldPoint(GUITooltipMouse).x - delta.x, GUITooltipMouse.y, 0);
            GUITooltipMouse.x = GUICamera.WorldToViewportPoint(newMouse).x;
        }
        //Left adjust
        tmp = GUICamera.ViewportToWorldPoint(GUITooltipMouse).x - width / 2;
        if (tmp < boundUpLeft.x)
        {
            Vector3 delta = new Vector3(boundUpLeft.x - tmp, 0, 0);
            Vector3 newMouse = new Vector3(GUICamera.ViewportToWorldPoint(GUITooltipMouse).x + delta.x, GUITooltipMouse.y, 0);
            GUITooltipMouse.x = GUICamera.WorldToViewportPoint(newMouse).x;
        }
        //Up adjust
        tmp = GUICamera.ViewportToWorldPoint(GUITooltipMouse).y + height / 2;
        if (tmp > boundDownRight.y)
        {
            Vector3 delta = new Vector3(0, 35 + height / 2, 0);
            Vector3 newMouse = new Vector3(GUITooltipMouse.x, GUICamera.ViewportToWorldPoint(GUITooltipMouse).y - delta.y, 0);
            GUITooltipMouse.y = GUICamera.WorldToViewportPoint(newMouse).y;
        }
        //Down adjust
        tmp = GUICamera.ViewportToWorldPoint(GUITooltipMouse).y - height / 2;
        if (tmp < boundUpLeft.y)
        {
            Vector3 delta = new Vector3(0, 35 + height / 2, 0);
            Vector3 newMouse = new Vector3(GUITooltipMouse.x, GUICamera.ViewportToWorldPoint(GUITooltipMouse).y + delta.y, 0);
            GUITooltipMouse.y = GUICamera.WorldToViewportPoint(newMouse).y;
        }
        // Z is forced to 0; the panel is activated and the flag set so FixedUpdate keeps tracking
        // it.
        transform.position = new Vector3(GUICamera.ViewportToWorldPoint(GUITooltipMouse).x, GUICamera.ViewportToWorldPoint(GUITooltipMouse).y, 0);
        gameObject.SetActive(true);
        inside = true;
    }
}
