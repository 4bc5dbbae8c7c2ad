using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip that lists enemy names and counts for one path, follows the mouse while shown, and is
/// shifted so it stays inside the GUI camera's screen.
/// </summary>
public class ScoutTooltip : MonoBehaviour
{
    private bool inside;
    public RectTransform tooltipTransform;
    public RectTransform containerTransform;
    public Camera GUICamera;
    public Dictionary<string, int> amountOfUnitsPerPath;
    public List<TooltipElement> enemiesElements;

    private int path;
    private int size;
    private Vector2 tooltipSize;
    private Vector3 lowerLeft;
    private Vector3 upperRight;
    private float currentScaleFactor;
    private float tooltipRealHeight, tooltipRealWidth;
    private float defaultYOffset, defaultXOffset;
    public float xPivot, yPivot;

    // Start is called before the first frame update
    void Start(){
        xPivot = tooltipTransform.pivot.x;
        yPivot = tooltipTransform.pivot.y;
        inside = false;
        containerTransform.gameObject.SetActive(false);
    }

    public void SetTooltip(int path){
        this.path = path;
        if(EnemiesManager._enemiesManager.amountOfUnitsPerPath != null)
            if(EnemiesManager._enemiesManager.amountOfUnitsPerPath.ContainsKey(path)){
                int loggedElements = 0;
                // Each key takes the next element in order, so there must be at least as many
                // elements as enemy types on the path, or the index runs past the list.
                foreach(string enemyName in EnemiesManager._enemiesManager.amountOfUnitsPerPath[path].Keys){
                    enemiesElements[loggedElements].Active(enemyName,EnemiesManager._enemiesManager.amountOfUnitsPerPath[path][enemyName]);
                    loggedElements++;
                }
            }

        
        inside = true;
        // Layout values must be computed before positioning, since OnScreenSpaceCamera reads the
        // real sizes and offsets.
        SetupLayout();
        containerTransform.gameObject.SetActive(true);
        OnScreenSpaceCamera();
    }

    public void SetupLayout(){
        tooltipSize = tooltipTransform.sizeDelta;
        lowerLeft = GUICamera.ViewportToScreenPoint(new Vector3(0, 0, 0));
        upperRight = GUICamera.ViewportToScreenPoint(new Vector3(1, 1, 0));
        // Scale from reference to real pixels, e.g. a 1920-wide screen with a 960 reference gives
        // 2, so a 200x100 tooltip covers 400x200 pixels.
        currentScaleFactor = (Screen.width / transform.root.GetComponent<CanvasScaler>().referenceResolution.x);
        tooltipRealHeight = tooltipSize.y * currentScaleFactor;
        tooltipRealWidth = tooltipSize.x * currentScaleFactor;
        defaultYOffset = tooltipSize.y * currentScaleFactor * yPivot;
        defaultXOffset = tooltipSize.x * currentScaleFactor * xPivot;
    }

    public void HideTooltip()
    {
        // Unity overrides equality, so this is false once the component is destroyed, and hiding
        // then touches no destroyed objects.
        if (this != null)
        {
            containerTransform.gameObject.SetActive(false);
            inside = false;

            foreach (TooltipElement te in enemiesElements)
            {
                te.Deactivate();
            }
        }
    }

    public void OnScreenSpaceCamera(){
        Vector3 point = GUICamera.ScreenToViewportPoint(Input.mousePosition);
        float borderCoordinate;
        
        float y = 0;
        float offsetDistance = 0;

        // Horizontal layout check - the tooltip goes out of the right-most side of the screen
        borderCoordinate = GUICamera.ViewportToScreenPoint(point).x +  tooltipRealWidth * (1 - xPivot);
        // The right edge is the pointer x plus the scaled width times one minus the x pivot; any overflow is
        // a negative offset that moves the point left by that amount.
        if (borderCoordinate > upperRight.x){
            offsetDistance = upperRight.x - borderCoordinate;
            Vector3 offsetWC = new Vector3( GUICamera.ViewportToScreenPoint(point).x + offsetDistance, 0, 0); //convert new position to Viewport space
            point.x = GUICamera.ScreenToViewportPoint(offsetWC).x;
        }
        // Horizontal layout check - the tooltip goes out of the left-most side of the screen
        borderCoordinate = GUICamera.ViewportToScreenPoint(point).x -  tooltipRealWidth * xPivot;
        if (borderCoordinate < lowerLeft.x){
            offsetDistance = -(lowerLeft.x - borderCoordinate);
            Vector3 offsetWC = new Vector3( GUICamera.ViewportToScreenPoint(point).x - offsetDistance, 0, 0); //convert new position to Viewport space
            point.x = GUICamera.ScreenToViewportPoint(offsetWC).x;
        }

        // Vertical layout check - the tooltip goes out of the upper side of the screen
        borderCoordinate = GUICamera.ViewportToScreenPoint(point).y - (tooltipRealHeight * yPivot - tooltipRealHeight);
        // An overflow larger than the default pivot offset is used as the shift; otherwise the
        // tooltip is shifted by its pivot offset minus 1.15 of its height.
        if (borderCoordinate > upperRight.y){
            float tempDO = upperRight.y - borderCoordinate;
            y = tooltipRealHeight * yPivot;
            if(tempDO > defaultYOffset)
                y = tempDO;
            else{
                y = defaultYOffset - tooltipRealHeight * 1.15f;
            }

            Vector3 offsetWC = new Vector3(point.x, GUICamera.ViewportToScreenPoint(point).y + y, 0); //convert new position to Viewport space
            point.y = GUICamera.ScreenToViewportPoint(offsetWC).y;
        }

        // Vertical layout check - the tooltip goes out of the lower side of the screen
        borderCoordinate = GUICamera.ViewportToScreenPoint(point).y - tooltipRealHeight * yPivot;
        if (borderCoordinate < lowerLeft.y){
            float tempDO = lowerLeft.y - borderCoordinate;
            y = tooltipRealHeight * yPivot;
            // The shift is taken as is only when it is below 0.75 of the pivot offset minus the
            // height; otherwise it is shifted up by 0.15 of the height.
            if(tempDO < defaultYOffset*0.75 - tooltipRealHeight)
                y = tempDO;
            else{
                y = tooltipRealHeight * 0.15f;
            }

            Vector3 offsetWC = new Vector3(point.x, GUICamera.ViewportToScreenPoint(point).y + y, 0); //convert new position to Viewport space
            point.y = GUICamera.ScreenToViewportPoint(offsetWC).y;
        }

        // Only x and y come from the camera; z is fixed at 0.
        containerTransform.position = new Vector3(GUICamera.ViewportToWorldPoint(point).x, GUICamera.ViewportToWorldPoint(point).y, 0);

    }

    // Update is called once per frame
    void Update()
    {
        // Repositions every frame only while shown, so it tracks the pointer.
        if(inside){
            OnScreenSpaceCamera();
        }
    }
}
