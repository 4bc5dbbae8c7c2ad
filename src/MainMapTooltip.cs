using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using I2.Loc;
using TMPro;


/// <summary>
/// Tooltip that shows localized text beside the mouse and moves the panel so it stays inside the
/// screen bounds of the GUI camera, for both camera and overlay canvases.
/// </summary>
public class MainMapTooltip : MonoBehaviour
{
    //Variables that are defined in editor
    public int horizontalPadding = 10;
    public int verticalPadding = 10;
    public Sprite largeTooltip = null;
    public Sprite smallTooltip = null;
    public TextMeshProUGUI thisText = null;
    public HorizontalLayoutGroup hlG = null;
    public RectTransform bgImage = null;
    private Image bgImageSource = null;

    //Private variables
    private bool firstUpdate;
    private bool inside;
    private int canvasMode;
    private RenderMode GUIMode;
    public Camera GUICamera;
    private Vector3 lowerLeft;
    private Vector3 upperRight;
    private float currentYScaleFactor;
    private float currentXScaleFactor;
    private float defaultYOffset;
    private float defaultXOffset;
    private float tooltipRealHeight;
    private float tooltipRealWidth;

    public bool mainMap = false;
    private bool alwaysBelow;

    public void Init()
    {
        // Defers setup until InitCompletedEvent, which the scene manager raises straight after
        // InitAll.
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }
    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    private void InitCall(InitCompletedEvent e)
    {
        if (GUICamera == null)
        {
            GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
        }
        // Expects the canvas two levels up, on the grandparent; the parent is the object that gets
        // shown and hidden.
        GUIMode = transform.parent.parent.GetComponent<Canvas>().renderMode;
        bgImageSource = bgImage.GetComponent<Image>();
        thisText.text = "";
        inside = false;
        HideTooltipVisibility();
        transform.parent.gameObject.SetActive(false);

        // On the main map scene the tooltip registers with the tactical GUI manager, and on other
        // scenes with GUIManager.
        if (SceneManager.GetActiveScene().name == "03_MainMap")
        {
            TacticalGUIManager.tgm.mmttp = this;
        }
        else
        {
            GUIManager.GUIMain.ttp = this;
        }
    }
    /// <summary>
    /// Variant for scenes without the event sequence. It forces camera mode and ignores a missing
    /// GUICamera object, so positioning later needs GUICamera assigned by some other means.
    /// </summary>
    public void InitCall()
    {
        try
        {
            if (GUICamera == null)
            {
                GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
            }
        }
        catch (System.Exception)
        {

        }
        GUIMode = RenderMode.ScreenSpaceCamera;
        bgImageSource = bgImage.GetComponent<Image>();
        thisText.text = "";
        inside = false;
        HideTooltipVisibility();
        transform.parent.gameObject.SetActive(false);
    }

    public void InitScreenSpace()
    {
        GUIMode = RenderMode.ScreenSpaceOverlay;
        bgImageSource = bgImage.GetComponent<Image>();
        inside = false;
        thisText.text = "";
        HideTooltipVisibility();
        transform.parent.gameObject.SetActive(false);
    }
    private void InitDependencies(InitDependenciesEvent e)
    {
        if (SceneManager.GetActiveScene().name == "03_MainMap")
        {
            TacticalGUIManager.tgm.mmttp = this;
        }
        else
        {
            // Unlike InitCall, this guards against a missing GUIManager.
            if (GUIManager.GUIMain != null)
            {
                GUIManager.GUIMain.ttp = this;
            }
        }
    }

    //Tooltip functions:

    public void SetTooltip(string text)
    {
        // Every setter hides the old tooltip first and calls NewTooltip so that bounds and scale
        // are recomputed before positioning; LayoutInit then resizes the panel on the next Update.
        alwaysBelow = false;
        HideTooltip();
        NewTooltip();

        // Localized strings hold a literal backslash followed by n; it is turned into a real line
        // break here.
        thisText.text = LocalizationManager.GetTranslation(text).Replace("\\n", "\n");

        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }

    }
    public void SetTooltipAlreadyTranslated(string text)
    {
        alwaysBelow = false;
        HideTooltip();
        NewTooltip();

        thisText.text = text.Replace("\\n", "\n");

        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }

    }
    public void SetTooltip(string text, params string[] values)
    {
        alwaysBelow = false;
        HideTooltip();
        NewTooltip();
        // Placeholders #A to #D take values 0 to 3, each translated; values beyond the fourth are
        // ignored. Regex.Replace replaces every occurrence, so a repeated #A is filled each time.
        string t = LocalizationManager.GetTranslation(text);
        if (values.Length != 0)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i == 0)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#A", LocalizationManager.GetTranslation(values[0]));
                }
                if (i == 1)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#B", LocalizationManager.GetTranslation(values[1]));
                }
                if (i == 2)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#C", LocalizationManager.GetTranslation(values[2]));
                }
                if (i == 3)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#D", LocalizationManager.GetTranslation(values[3]));
                }

            }
        }

        thisText.text = t.Replace("\\n", "\n");
        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Joins several localized fragments. values are consumed in order across fragments: value i
    /// fills the next placeholder letter only if the current fragment contains it. Example: texts
    /// {"X has #A", " and #B"} with values {"3","5"} gives "X has 3 and 5". translate must be at
    /// least as long as values.
    /// </summary>
    public void SetTooltip(string[] texts, bool[] translate, params string[] values)
    {
        alwaysBelow = false;
        HideTooltip();
        NewTooltip();
        string t = "";
        string finalText = "";
        int currentValue = 0;

        for (int j = 0; j < texts.Length; j++)
        {

            t = LocalizationManager.GetTranslation(texts[j]);
            // Once all values are used, currentValue equals values.Length and later fragments are
            // appended without substitution.
            if (values.Length != 0 && currentValue < values.Length)
            {
                for (int i = currentValue; i < values.Length; i++)
                {
                    if (i < values.Length)
                    {
                        // Only one placeholder letter is matched per step of i, so a fragment
                        // without the expected letter leaves currentValue unchanged and the same
                        // letter is tried against the next fragment.
                        if (currentValue == 0 && t.Contains("#A"))
                        {
                            if (translate[i])
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#A", LocalizationManager.GetTranslation(values[i]));
                            }
                            else
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#A", values[i]);
                            }
                            currentValue++;
                        }
                        else if (currentValue == 1 && t.Contains("#B"))
                        {
                            if (translate[i])
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#B", LocalizationManager.GetTranslation(values[i]));
                            }
                            else
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#B", values[i]);
                            }
                            currentValue++;
                        }
                        else if (currentValue == 2 && t.Contains("#C"))
                        {
                            if (translate[i])
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#C", LocalizationManager.GetTranslation(values[i]));
                            }
                            else
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#C", values[i]);
                            }
                            currentValue++;
                        }
                        else if (currentValue == 3 && t.Contains("#D"))
                        {
                            if (translate[i])
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#D", LocalizationManager.GetTranslation(values[i]));
                            }
                            else
                            {
                                t = System.Text.RegularExpressions.Regex.Replace(t, "#D", values[i]);
                            }
                            currentValue++;
                        }
                    }
                }
            }
            finalText += t;
            
        }

        thisText.text = finalText.Replace("\\n", "\n");
        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }
    }

    public void SetTooltipBelow(string text)
    {
        alwaysBelow = true;
        HideTooltip();
        NewTooltip();

        thisText.text = LocalizationManager.GetTranslation(text).Replace("\\n", "\n");

        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Unlike SetTooltip, these values are inserted untranslated.
    /// </summary>
    public void SetTooltipBelow(string text, string[] values)
    {
        alwaysBelow = true;
        HideTooltip();
        NewTooltip();
        string t = LocalizationManager.GetTranslation(text);
        if (values.Length != 0)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i == 0)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#A", values[0]);
                }
                if (i == 1)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#B", values[1]);
                }
                if (i == 2)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#C", values[2]);
                }
                if (i == 3)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#D", values[3]);
                }

            }
        }

        thisText.text = t.Replace("\\n", "\n");
        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }
    }

    public void UpdateText(string text)
    {
        thisText.text = text.Replace("\\n", "\n");
    }
    /// <summary>
    /// Changes the text in place without resizing or moving the panel.
    /// </summary>
    public void UpdateText(string text, int[] values)
    {
        string t = LocalizationManager.GetTranslation(text);
        if (values.Length != 0)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i == 0)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#A", values[0].ToString());
                }
                if (i == 1)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#B", values[1].ToString());
                }
                if (i == 2)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#C", values[2].ToString());
                }
                if (i == 3)
                {
                    t = System.Text.RegularExpressions.Regex.Replace(t, "#D", values[3].ToString());
                }

            }
        }

        thisText.text = t.Replace("\\n", "\n");

    }
    /// <summary>
    /// Strings are not translated here; each one after the first starts on a new line.
    /// </summary>
    public void SetTooltip(string[] texts)
    {
        // This overload and the next do not reset alwaysBelow, so it keeps the value from the
        // previous call.
        HideTooltip();
        NewTooltip();
        string t = "";
        int count = 0;
        foreach (string text in texts)
        {
            if (count == 0)
            {
                t += string.Format("{0}", text.Replace("\\n", "\n"));
            }
            else
            {
                t += string.Format("{1}{0}", text.Replace("\\n", "\n"), '\n');
            }
            count++;
        }
        thisText.text = t;
        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }
    }
    public void SetTooltip(string text, bool test)
    {
        HideTooltip();
        NewTooltip();

        thisText.text = LocalizationManager.GetTranslation(text).Replace("\\n", "\n");

        switch (GUIMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                OnScreenOverlaySpace();
                break;
            case RenderMode.ScreenSpaceCamera:
                OnScreenSpaceCamera();
                break;
            default:
                break;
        }
    }




    /// <summary>
    /// Clamps the tooltip inside lowerLeft and upperRight, the GUI camera's screen rectangle, by
    /// shifting a copy of the mouse position in viewport space, then places the parent in world
    /// space.
    /// </summary>
    public void OnScreenSpaceCamera()
    {
        Vector3 currentMousePosition = GUICamera.ScreenToViewportPoint(Input.mousePosition);
        float currentYPositionOfMouse;
        float yOffset = 0f;
        float currentPositionOfTooltip = 0f;

        // The right edge is the mouse x plus width times pivot x; with pivot 0.5 and width 300, a
        // mouse at x 1800 on a 1920 wide screen gives 1950, so it shifts left by 30.
        currentPositionOfTooltip = GUICamera.ViewportToScreenPoint(currentMousePosition).x + tooltipRealWidth * bgImage.pivot.x;
        // We do not call the Camera's ViewportToScreenPoint() function for the upperleft corner and the widht and height. Instead,
        // we use the bounds (which I've passed) for the bounds of the scaled down screen. 
        if (currentPositionOfTooltip > upperRight.x)
        {
            float xOffset = upperRight.x - currentPositionOfTooltip;
            Vector3 newMousePos = new Vector3(GUICamera.ViewportToScreenPoint(currentMousePosition).x + xOffset, 0, 0);
            // Also note that in this case the tooltip is to the right of the mouse, so going "up" the screens means a lower x value.
            currentMousePosition.x = GUICamera.ScreenToViewportPoint(newMousePos).x;
        }

        currentPositionOfTooltip = GUICamera.ViewportToScreenPoint(currentMousePosition).x - tooltipRealWidth * bgImage.pivot.x;

        if (currentPositionOfTooltip < lowerLeft.x)
        {
            float xOffset = -(lowerLeft.x - currentPositionOfTooltip);
            Vector3 newMousePos = new Vector3(GUICamera.ViewportToScreenPoint(currentMousePosition).x - xOffset, 0, 0);
            // Again, because we are recentering the mouse position, moving the tooltip to the left (decreasing x) means increasing 
            // the distance from the mousepointer
            currentMousePosition.x = GUICamera.ScreenToViewportPoint(newMousePos).x;
        }

        // Determine if the tooltip is off the TOP of the screen. Once again note that in this case, the pivot is in the middle. Let's just calculate
        // the height as a position as if the pivot is at the top, and then worry about the 
        currentYPositionOfMouse = GUICamera.ViewportToScreenPoint(currentMousePosition).y - ((bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y) - tooltipRealHeight);

        // In below mode the top and bottom checks are skipped and the tooltip is pushed down by
        // 1.6 heights from defaultYOffset.
        if (alwaysBelow)
        {
            yOffset = defaultYOffset - tooltipRealHeight * 1.6f;
            Vector3 newMousePos = new Vector3(currentMousePosition.x, GUICamera.ViewportToScreenPoint(currentMousePosition).y + yOffset, 0);
            currentMousePosition.y = GUICamera.ScreenToViewportPoint(newMousePos).y;
        }
        else
        {
            if (currentYPositionOfMouse > upperRight.y)
            {
                // Calculate the amount of pixels the tooltip is off the top. lowerLeft is zero; use it to subtract the screen coord of the mouse;
                // if the result is positive, the tooltip is off the top of the screen. If the value is negative, set offset to zero. In this case, the pivot is top.
                float tempOffset = upperRight.y - currentYPositionOfMouse;
                yOffset = (bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y);
                // A small overflow, under three quarters of defaultYOffset, flips the tooltip
                // below the cursor instead of nudging it.
                if (tempOffset > defaultYOffset * 0.75f)
                {
                    yOffset = tempOffset;
                }
                else
                {
                    yOffset = defaultYOffset - tooltipRealHeight * 2;
                }

                // Since the panel is off the top, move it down so it is completely on the screen. But also note that the resulting Vector3 must be in 
                // screen pixel positions (that is, (0,Screen.height) is the upper left,not (0,0)), and we need to convert it into a mid-point mouse position. 
                Vector3 newMousePos = new Vector3(currentMousePosition.x, GUICamera.ViewportToScreenPoint(currentMousePosition).y + yOffset, 0);
                currentMousePosition.y = GUICamera.ScreenToViewportPoint(newMousePos).y;
            }
        }
        // Determine if the tooltip is off the BOTTOM of the screen. 
        currentYPositionOfMouse = GUICamera.ViewportToScreenPoint(currentMousePosition).y - ((bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y));

        if (currentYPositionOfMouse < lowerLeft.y)
        {

            // Just like above, but since the tooltip is now off the BOTTOM of the screen rather than the top, the api drops down and the bottom
            // of the tootip is off the screen.
            float tempOffset = lowerLeft.y - currentYPositionOfMouse;
            yOffset = (bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y);

            // The bottom check runs after the top adjustment, so a tooltip taller than the screen
            // ends up moved by both checks.
            if (tempOffset < defaultYOffset * 0.75f - tooltipRealHeight)
            {
                yOffset = tempOffset;
            }
            else
            {
                yOffset = tooltipRealHeight * 2;
            }
            Vector3 newMousePos = new Vector3(currentMousePosition.x, GUICamera.ViewportToScreenPoint(currentMousePosition).y + yOffset, 0);
            currentMousePosition.y = GUICamera.ScreenToViewportPoint(newMousePos).y;
        }

        // In camera mode the viewport point maps to world space, with z forced to 0.
        transform.parent.transform.position = new Vector3(GUICamera.ViewportToWorldPoint(currentMousePosition).x, GUICamera.ViewportToWorldPoint(currentMousePosition).y, 0);
        transform.parent.gameObject.SetActive(true);
        inside = true;
    }

    /// <summary>
    /// Same clamping as the camera version, but the final position stays in screen pixels, as an
    /// overlay canvas expects; GUICamera must still be set for the conversions.
    /// </summary>
    public void OnScreenOverlaySpace()
    {
        Vector3 currentMousePosition = GUICamera.ScreenToViewportPoint(Input.mousePosition);
        float currentYPositionOfMouse;
        float yOffset = 0f;
        float currentPositionOfTooltip = 0f;

        currentPositionOfTooltip = GUICamera.ViewportToScreenPoint(currentMousePosition).x + tooltipRealWidth * bgImage.pivot.x;
        // We do not call the Camera's ViewportToScreenPoint() function for the upperleft corner and the widht and height. Instead,
        // we use the bounds (which I've passed) for the bounds of the scaled down screen. 
        if (currentPositionOfTooltip > upperRight.x)
        {
            float xOffset = upperRight.x - currentPositionOfTooltip;
            Vector3 newMousePos = new Vector3(GUICamera.ViewportToScreenPoint(currentMousePosition).x + xOffset, 0, 0);
            // Also note that in this case the tooltip is to the right of the mouse, so going "up" the screens means a lower x value.
            currentMousePosition.x = GUICamera.ScreenToViewportPoint(newMousePos).x;
        }

        currentPositionOfTooltip = GUICamera.ViewportToScreenPoint(currentMousePosition).x - tooltipRealWidth * bgImage.pivot.x;

        if (currentPositionOfTooltip < lowerLeft.x)
        {
            float xOffset = -(lowerLeft.x - currentPositionOfTooltip);
            Vector3 newMousePos = new Vector3(GUICamera.ViewportToScreenPoint(currentMousePosition).x - xOffset, 0, 0);
            // Again, because we are recentering the mouse position, moving the tooltip to the left (decreasing x) means increasing 
            // the distance from the mousepointer
            currentMousePosition.x = GUICamera.ScreenToViewportPoint(newMousePos).x;
        }

        // Determine if the tooltip is off the TOP of the screen. Once again note that in this case, the pivot is in the middle. Let's just calculate
        // the height as a position as if the pivot is at the top, and then worry about the 
        currentYPositionOfMouse = GUICamera.ViewportToScreenPoint(currentMousePosition).y - ((bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y) - tooltipRealHeight);

        if (currentYPositionOfMouse > upperRight.y)
        {
            // Calculate the amount of pixels the tooltip is off the top. lowerLeft is zero; use it to subtract the screen coord of the mouse;
            // if the result is positive, the tooltip is off the top of the screen. If the value is negative, set offset to zero. In this case, the pivot is top.
            float tempOffset = upperRight.y - currentYPositionOfMouse;
            yOffset = (bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y);
            if (tempOffset > defaultYOffset * 0.75f)
            {
                yOffset = tempOffset;
            }
            else
            {
                yOffset = defaultYOffset - tooltipRealHeight * 2;
            }

            // Since the panel is off the top, move it down so it is completely on the screen. But also note that the resulting Vector3 must be in 
            // screen pixel positions (that is, (0,Screen.height) is the upper left,not (0,0)), and we need to convert it into a mid-point mouse position. 
            Vector3 newMousePos = new Vector3(currentMousePosition.x, GUICamera.ViewportToScreenPoint(currentMousePosition).y + yOffset, 0);
            currentMousePosition.y = GUICamera.ScreenToViewportPoint(newMousePos).y;
        }

        // Determine if the tooltip is off the BOTTOM of the screen. 
        currentYPositionOfMouse = GUICamera.ViewportToScreenPoint(currentMousePosition).y - ((bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y));

        if (currentYPositionOfMouse < lowerLeft.y)
        {

            // Just like above, but since the tooltip is now off the BOTTOM of the screen rather than the top, the api drops down and the bottom
            // of the tootip is off the screen.
            float tempOffset = lowerLeft.y - currentYPositionOfMouse;
            yOffset = (bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y);

            if (tempOffset < defaultYOffset * 0.75f - tooltipRealHeight)
            {
                yOffset = tempOffset;
            }
            else
            {
                yOffset = tooltipRealHeight * 2;
            }
            Vector3 newMousePos = new Vector3(currentMousePosition.x, GUICamera.ViewportToScreenPoint(currentMousePosition).y + yOffset, 0);
            currentMousePosition.y = GUICamera.ScreenToViewportPoint(newMousePos).y;
        }

        transform.parent.transform.position = new Vector3(GUICamera.ViewportToScreenPoint(currentMousePosition).x, GUICamera.ViewportToScreenPoint(currentMousePosition).y, 0);
        transform.parent.gameObject.SetActive(true);
        inside = true;
    }

    //This function hides the Tooltip when the requirements are met.
    public void HideTooltip()
    {
        // Checks whether the Unity object has been destroyed, because it may still be called after
        // the scene is torn down.
        if (this != null)
        {
            transform.parent.gameObject.SetActive(false);
            inside = false;
            HideTooltipVisibility();
        }
    }

    /// <summary>
    /// While the tooltip is shown it is repositioned every frame so it follows the mouse.
    /// </summary>
    private void Update()
    {
        LayoutInit();
        if (inside)
        {
            if (GUIMode == RenderMode.ScreenSpaceCamera)
            {
                OnScreenSpaceCamera();
            }
            else if (GUIMode == RenderMode.ScreenSpaceOverlay)
            {
                OnScreenOverlaySpace();
            }
        }
    }

    /// <summary>
    /// Runs once per new tooltip after the text has been set, so the layout group's preferred size
    /// reflects the new text.
    /// </summary>
    private void LayoutInit()
    {
        if (firstUpdate)
        {
            firstUpdate = false;
            // The background is sized to the text plus padding in canvas units; multiplying by the
            // scale factors gives screen pixels. Example: a height of 50 with a 1080 reference on
            // a 2160 screen gives 100.
            bgImage.sizeDelta = new Vector2(hlG.preferredWidth + (horizontalPadding), hlG.preferredHeight + (verticalPadding));
            defaultYOffset = (bgImage.sizeDelta.y * currentYScaleFactor) * (bgImage.pivot.y);
            defaultXOffset = (bgImage.sizeDelta.x * currentXScaleFactor) * (bgImage.pivot.x);

            tooltipRealHeight = bgImage.sizeDelta.y * currentYScaleFactor;
            tooltipRealWidth = bgImage.sizeDelta.x * currentXScaleFactor;
            // The tooltip stays transparent until the coroutine runs, so the frame drawn before
            // resizing is not seen.
            StartCoroutine(ActivateTooltipVisibility());
        }

    }
    //This funcions sets first update the variable to true and computes the different coordinates for the tooltip bounds.
    private void NewTooltip()
    {
        firstUpdate = true;
        lowerLeft = GUICamera.ViewportToScreenPoint(new Vector3(0, 0, 0));
        upperRight = GUICamera.ViewportToScreenPoint(new Vector3(1, 1, 0));
        // Screen.height and referenceResolution.y are converted to float, so the ratio is not
        // truncated. The root must hold a CanvasScaler.
        currentYScaleFactor = Screen.height / transform.root.GetComponent<CanvasScaler>().referenceResolution.y;
        currentXScaleFactor = Screen.width / transform.root.GetComponent<CanvasScaler>().referenceResolution.x;
    }

    public IEnumerator ActivateTooltipVisibility()
    {
        // Uses real time so that the tooltip still appears while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.05f);

        // Widths up to 200 canvas units use the small sprite; the choice is made after the resize
        // in LayoutInit.
        if (bgImage.sizeDelta.x <= 200)
        {
            bgImageSource.sprite = smallTooltip;
        }
        else
        {
            bgImageSource.sprite = largeTooltip;
        }
        Color tempColor = thisText.color;
        thisText.color = new Color(tempColor.r, tempColor.g, tempColor.b, 1);
        bgImageSource.color = new Color(bgImageSource.color.r, bgImageSource.color.g, bgImageSource.color.b, 0.9f);
        LayoutRebuilder.ForceRebuildLayoutImmediate(bgImage);
    }

    /// <summary>
    /// Only the alpha is set to 0 here; the objects stay active and keep their layout.
    /// </summary>
    public void HideTooltipVisibility()
    {
        Color tempColor = thisText.color;
        thisText.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0);
        bgImageSource.color = new Color(bgImageSource.color.r, bgImageSource.color.g, bgImageSource.color.b, 0);
    }
}
