/*
 * Drives an orthographic map camera: zoom toward the cursor, drag, keyboard and edge panning,
 * province centering, and a cross-fade between a parchment camera and a 3D color camera. The zoom
 * methods only set targetOrtho and a direction flag. LateUpdate then eases orthographicSize toward
 * targetOrtho each frame and swaps maps when targetOrtho crosses mapSwapPoint. Every zoom
 * recomputes normalizedScale, which scales the dragging speed and the pan bounds that all movement
 * clamps to. Each fade repoints mainCamera, so later methods act on whichever map is shown, and a
 * tutorial camera is kept in step while the tutorial runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using CameraTransitions;
using DG.Tweening;

public class CameraEffects : MonoBehaviour
{
    // Instance.
    public static CameraEffects _cameraEffects;

    /// <summary>
    /// The camera that every zoom and pan method moves; each fade coroutine repoints it to the
    /// parchment or the 3D camera.
    /// </summary>
    public Camera mainCamera;
    /// <summary>
    /// When true, map-swap fades are skipped, and zoom steps update the audio listener and the
    /// scouting markers instead.
    /// </summary>
    public bool isBattleMap;
    /// <summary>
    /// True while the 3D color camera is shown; each fade coroutine sets it at the end of the frame
    /// it was started in.
    /// </summary>
    public bool isColorMap;
    // Hand Painted Map Variables.
    public Camera handPaintedMapCamera;

    // 3D Map Variables.
    public Camera colorMapCamera;

    /// <summary>
    /// Mirrors the main camera's size and position while MainMapTutorial reports an active
    /// tutorial.
    /// </summary>
    public Camera tutorialCamera;

    // Information about Transitions.
    public CameraTransition cameraTransition;
    /// <summary>
    /// Its IsRunning flag stops LateUpdate from starting a new fade while one is still running.
    /// </summary>
    public CameraTransitionsAssistant transitionsAssistant;

    // Camera Constraints.
    public int orthographicSizeMin;
    /// <summary>
    /// Every normalizedScale computation divides by max minus min, so the two values must differ.
    /// </summary>
    public int orthographicSizeMax;

    /// <summary>
    /// Full pan bounds at the closest zoom. They are scaled by (1 - normalizedScale), so they
    /// shrink toward the origin as the camera zooms out and collapse to it at orthographicSizeMax.
    /// </summary>
    public Vector2 lowerLeft;
    public Vector2 upperRight;

    /// <summary>
    /// Pan bounds for the current zoom, written by Init, ZoomIn, ZoomOut and RestoreCamera and read
    /// by every pan method.
    /// </summary>
    public Vector2 maxLowerLeft;
    public Vector2 maxUpperRight;

    // Coordinates calculated during runtime.

    private Vector3 cameraPos;

    // Camera zooming variables.
    public float zoomSpeed;
    /// <summary>
    /// Size that LateUpdate eases toward. It also decides which map is shown, so the map can swap
    /// before the camera's actual size has finished changing.
    /// </summary>
    public float targetOrtho;
    /// <summary>
    /// LateUpdate uses smoothSpeed * 100 as the Lerp fraction per frame, and Mathf.Lerp clamps that
    /// fraction to 1.
    /// </summary>
    public float smoothSpeed;
    /// <summary>
    /// At or below this targetOrtho the 3D map is shown; above it the parchment map is shown.
    /// </summary>
    public float mapSwapPoint;

    // Camera zooming flags.
    public bool zoomOut;
    public bool zoomIn;
    public bool moveToMouse;
    /// <summary>
    /// 0 at orthographicSizeMin and 1 at orthographicSizeMax; with min 10 and max 110, a size of 60
    /// gives 0.5.
    /// </summary>
    public float normalizedScale;
    public Vector3 moveCameraTo;

    // Camera location constraints.
    private float minX;
    /// <summary>
    /// Holds the same values as maxLowerLeft and maxUpperRight; CenteringProvince clamps with these
    /// fields.
    /// </summary>
    private float minY;
    private float maxX;
    private float maxY;

    // Camera dragging variables.
    public float draggingSpeed;
    /// <summary>
    /// draggingSpeed is interpolated between these two by normalizedScale, so panning is faster
    /// when zoomed out.
    /// </summary>
    public float minScaleSpeed;
    public float maxScaleSpeed;
    private float oldNormalizedScale;
    private Vector3 offsetCamera;

    public float scaleFactor;

    // Audio.
    public AudioListenerContoller aLC;

    /// <summary>
    /// Flags the slower zoom started by ZoomInHack, which LateUpdate runs separately from zoomIn.
    /// </summary>
    private bool zoomInHack;
    private bool centeringProvince;
    private Vector3 provincePosition;
    private float currentZoomSpeed;

    /// <summary>
    /// 1, or 2 while Left Shift is held; it multiplies drag, keyboard and edge pan speeds.
    /// </summary>
    private float speedUp = 1f;

    /// <summary>
    /// Keeps the first instance as _cameraEffects and destroys the whole GameObject of any later
    /// one.
    /// </summary>
    void Awake()
    {
        // Get the instance.
        if (_cameraEffects == null)
        {
            _cameraEffects = this;
        }
        else if (_cameraEffects != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {

    }

    /// <summary>
    /// Must run before any panning, because the pan bounds stay at zero until a zoom computation
    /// fills them. Copying the current size into targetOrtho makes LateUpdate's map-swap check
    /// compare against the real size.
    /// </summary>
    public void Init(bool newMap)
    {
        // Set the initial zoomsize of the camera to target.
        targetOrtho = mainCamera.orthographicSize;

        // Calculate initial normalized scale and initial dragspeed.
        normalizedScale = (targetOrtho - orthographicSizeMin) / (orthographicSizeMax - orthographicSizeMin);
        draggingSpeed = minScaleSpeed + (maxScaleSpeed - minScaleSpeed) * normalizedScale;

        // Calculate the map boundaries with the current scale.
        minX = (1 - normalizedScale) * lowerLeft.x;
        minY = (1 - normalizedScale) * lowerLeft.y;
        maxX = (1 - normalizedScale) * upperRight.x;
        maxY = (1 - normalizedScale) * upperRight.y;
        maxLowerLeft = new Vector2(minX, minY);
        maxUpperRight = new Vector2(maxX, maxY);

        // Starts the tutorial camera on the same view as the main camera.
        tutorialCamera.orthographicSize = mainCamera.orthographicSize;
        tutorialCamera.transform.position = mainCamera.transform.position;
    }
    /// <summary>
    /// Waits for the end of the frame, then matches the parchment camera's size and position to the
    /// 3D camera so the cross-fade lines up. It runs the fade and makes the parchment camera the
    /// one all later moves apply to.
    /// </summary>
    public IEnumerator Fade3DtoParchment()
    {
        yield return new WaitForEndOfFrame();
        isColorMap = false;

        // Get current settings for camera.
        handPaintedMapCamera.orthographicSize = colorMapCamera.orthographicSize;
        handPaintedMapCamera.transform.position = colorMapCamera.transform.position;

        // Set fade transition options.
        transitionsAssistant.cameraA = colorMapCamera;
        transitionsAssistant.cameraB = handPaintedMapCamera;

        // Execute the actual fade transition.
        transitionsAssistant.ExecuteTransition();

        // Set hand painted map as the focused map.
        mainCamera = handPaintedMapCamera;

        // Fetch the camera position for later use and logic.
        cameraPos = mainCamera.transform.position;

        // Change borders
        BordersManager._manager.BordersColor(0);
        // BordersManager gets 0 here and 1 in FadeParchmentTo3D, and is then pointed at the new
        // camera.
        BordersManager._manager.ChangeCamera(mainCamera);
    }
    /// <summary>
    /// Mirror of Fade3DtoParchment with the two cameras swapped.
    /// </summary>
    public IEnumerator FadeParchmentTo3D()
    {
        yield return new WaitForEndOfFrame();
        isColorMap = true;

        // Get current settings for camera.
        colorMapCamera.orthographicSize = handPaintedMapCamera.orthographicSize;
        colorMapCamera.transform.position = handPaintedMapCamera.transform.position;

        // Set fade transition options.
        transitionsAssistant.cameraA = handPaintedMapCamera;
        transitionsAssistant.cameraB = colorMapCamera;

        // Execute the actual fade transition.
        transitionsAssistant.ExecuteTransition();

        // Set 3D map as the focused map.
        mainCamera = colorMapCamera;

        // Fetch the camera position for later use and logic.
        cameraPos = mainCamera.transform.position;


        // Change borders
        BordersManager._manager.BordersColor(1);
        BordersManager._manager.ChangeCamera(mainCamera);

    }
    /// <summary>
    /// Raises the target size by zoomSpeed, clamped to the zoom range. LateUpdate does the actual
    /// resize, but the bounds, drag speed and camera shift are computed now from the target.
    /// </summary>
    public void ZoomOut()
    {
        // Enable camera Zoom Out.
        zoomOut = true;

        // Clamp the target zoom.
        targetOrtho = Mathf.Clamp(mainCamera.orthographicSize + zoomSpeed, orthographicSizeMin, orthographicSizeMax);

        normalizedScale = (targetOrtho - orthographicSizeMin) / (orthographicSizeMax - orthographicSizeMin);

        // Calculate new dragspeed and map boundaries for the target search.
        draggingSpeed = minScaleSpeed + (maxScaleSpeed - minScaleSpeed) * normalizedScale;

        minX = (1 - normalizedScale) * lowerLeft.x;
        minY = (1 - normalizedScale) * lowerLeft.y;
        maxX = (1 - normalizedScale) * upperRight.x;
        maxY = (1 - normalizedScale) * upperRight.y;
        maxLowerLeft = new Vector2(minX, minY);
        maxUpperRight = new Vector2(maxX, maxY);

        // Get the mouse screen to world point.
        Vector3 mousePos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Set new offset.
        offsetCamera = mousePos - mainCamera.transform.position - (mousePos - mainCamera.transform.position) / (mainCamera.orthographicSize / targetOrtho); 

        // offsetCamera works out to d * (1 - targetOrtho / orthographicSize), where d is the
        // cursor's offset from the camera; shifting by it keeps the world point under the cursor
        // in place once the zoom finishes. Zooming out from 40 to 50 gives d * -0.25, which moves
        // the camera away from the cursor. The result is clamped to the new bounds.
        mainCamera.transform.position = new Vector3(Mathf.Clamp(mainCamera.transform.position.x + offsetCamera.x, maxLowerLeft.x, maxUpperRight.x), 
                                                    Mathf.Clamp(mainCamera.transform.position.y + offsetCamera.y, maxLowerLeft.y, maxUpperRight.y), 
                                                    mainCamera.transform.position.z);
    }
    /// <summary>
    /// Same steps as ZoomOut with the size lowered; zooming in from 50 to 40 gives an offset of d *
    /// 0.2, a fifth of the way toward the cursor.
    /// </summary>
    public void ZoomIn()
    {
        // Enable camera Zoom In.
        zoomIn = true;

        // Clamp the target zoom.
        targetOrtho = Mathf.Clamp(mainCamera.orthographicSize - zoomSpeed, orthographicSizeMin, orthographicSizeMax);

        normalizedScale = (targetOrtho - orthographicSizeMin) / (orthographicSizeMax - orthographicSizeMin);

        // Calculate new dragspeed and map boundaries for the target search.
        draggingSpeed = minScaleSpeed + (maxScaleSpeed - minScaleSpeed) * normalizedScale;

        minX = ((1 - normalizedScale) * lowerLeft.x);
        minY = ((1 - normalizedScale) * lowerLeft.y);
        maxX = ((1 - normalizedScale) * upperRight.x);
        maxY = ((1 - normalizedScale) * upperRight.y);
        maxLowerLeft = new Vector2(minX, minY);
        maxUpperRight = new Vector2(maxX, maxY);

        // Get the mouse screen to world point.
        Vector3 mousePos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Set new offset.
        offsetCamera = mousePos - mainCamera.transform.position - (mousePos - mainCamera.transform.position) / (mainCamera.orthographicSize / targetOrtho); 

        mainCamera.transform.position = new Vector3(Mathf.Clamp(mainCamera.transform.position.x + offsetCamera.x, maxLowerLeft.x, maxUpperRight.x), 
                                                    Mathf.Clamp(mainCamera.transform.position.y + offsetCamera.y, maxLowerLeft.y, maxUpperRight.y), 
                                                    mainCamera.transform.position.z);
    }
    /// <summary>
    /// Hides the cursor and targets size 60 without clamping it or recomputing drag speed or
    /// bounds. LateUpdate eases toward 60 only while the current size is above it; on arrival, or
    /// at once if already at or below 60, it shows the cursor again.
    /// </summary>
    public void ZoomInHack()
    {
        zoomInHack = true;

        Cursor.visible = false;

        // Set the target zoom.
        targetOrtho = 60;        
    }

    /// <summary>
    /// Movement scales with draggingSpeed, speedUp and the mouse axis delta, doubled, and with the
    /// display height over the window height; a 720-pixel window on a 1080-pixel display moves 1.5
    /// times as far. Subtracting the velocity makes the map follow the mouse.
    /// </summary>
    public void DragMap()
    {
        // Calculate the velocity of the dragging.
        float velocityY = draggingSpeed * speedUp * Input.GetAxis("Mouse Y") * 2f * ((float)Screen.currentResolution.height / (float) Screen.height);
        float velocityX = draggingSpeed * speedUp * Input.GetAxis("Mouse X") * 2f * ((float)Screen.currentResolution.height / (float) Screen.height);


        // Clamp the camera position.
        mainCamera.transform.position = new Vector3(Mathf.Clamp(mainCamera.transform.position.x - velocityX, maxLowerLeft.x, maxUpperRight.x), Mathf.Clamp(mainCamera.transform.position.y - velocityY, maxLowerLeft.y, maxUpperRight.y), mainCamera.transform.position.z);

        // Keeps the tutorial camera over the same spot while the tutorial runs.
        if (MainMapTutorial._mmt != null && MainMapTutorial._mmt.tutorialActive)
        {
            tutorialCamera.transform.position = mainCamera.transform.position;
        }
    }

    /// <summary>
    /// Moves at most (unscaledDeltaTime * 190) * (1 + normalizedScale) * speedUp per call toward
    /// the clamped point one direction-step away. The unscaled time keeps the pan working when time
    /// is scaled, and the pan runs up to twice as fast fully zoomed out. A direction with any NaN
    /// component is ignored.
    /// </summary>
    public void EdgeOfScreenPan(Vector3 direction)
    {
        // Recomputed from the camera's actual size, which can still lag targetOrtho during a zoom;
        // the bounds are not recomputed here.
        normalizedScale = (mainCamera.orthographicSize - orthographicSizeMin) / (orthographicSizeMax - orthographicSizeMin);

        if (!float.IsNaN(direction.x) && !float.IsNaN(direction.y) && !float.IsNaN(direction.z))
        {
            if (SpeedManager._sm.isPaused)
            {

                mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, new Vector3(Mathf.Clamp(mainCamera.transform.position.x + direction.x * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.x, maxUpperRight.x), Mathf.Clamp(mainCamera.transform.position.y + direction.y * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.y, maxUpperRight.y), mainCamera.transform.position.z), (Time.unscaledDeltaTime * 190) * (1f + normalizedScale) * speedUp);
            
            }
            else
            { 
                mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, new Vector3(Mathf.Clamp(mainCamera.transform.position.x + direction.x * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.x, maxUpperRight.x), Mathf.Clamp(mainCamera.transform.position.y + direction.y * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.y, maxUpperRight.y), mainCamera.transform.position.z), (Time.unscaledDeltaTime * 190) * (1f + normalizedScale) * speedUp);
            }
        }
    }

    /// <summary>
    /// Steps one axis by draggingSpeed * speedUp times the resolution ratio, clamped to the bounds.
    /// Only the codes 0, 2, 4 and 6 move the camera; any other value moves nothing.
    /// </summary>
    public void KeyboardPan(int dir)
    {
        // Right;
        if (dir == 0)
        {
            mainCamera.transform.position = new Vector3(Mathf.Clamp(mainCamera.transform.position.x + draggingSpeed * speedUp * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.x, maxUpperRight.x), mainCamera.transform.position.y, mainCamera.transform.position.z);
        }
        // Up.
        if (dir == 2)
        {
            mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, Mathf.Clamp(mainCamera.transform.position.y + draggingSpeed * speedUp * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.y, maxUpperRight.y), mainCamera.transform.position.z);
        }
        // Left.
        if (dir == 4)
        {
            mainCamera.transform.position = new Vector3(Mathf.Clamp(mainCamera.transform.position.x - draggingSpeed * speedUp * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.x, maxUpperRight.x), mainCamera.transform.position.y, mainCamera.transform.position.z);
        }
        // Down.
        if (dir == 6)
        {
            mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, Mathf.Clamp(mainCamera.transform.position.y - draggingSpeed * speedUp * ((float)Screen.currentResolution.height / (float)Screen.height), maxLowerLeft.y, maxUpperRight.y), mainCamera.transform.position.z);
        }


        if (MainMapTutorial._mmt != null && MainMapTutorial._mmt.tutorialActive)
        {
            tutorialCamera.transform.position = mainCamera.transform.position;
        }
    }

    /// <summary>
    /// Applies a saved size and position at once, clamping the size to the zoom range and using the
    /// position as given, then recomputes drag speed and bounds. It picks the map from the actual
    /// size, while targetOrtho is left as it was and LateUpdate's own swap check keeps using it.
    /// </summary>
    public void RestoreCamera(Vector3 position, float orthoSize, bool abrupt)
    {
        mainCamera.orthographicSize = Mathf.Clamp(orthoSize, orthographicSizeMin, orthographicSizeMax);

        // While the tutorial is active its camera mirrors the main camera.
        if (MainMapTutorial._mmt != null && MainMapTutorial._mmt.tutorialActive)
        {
            tutorialCamera.orthographicSize = mainCamera.orthographicSize;
            tutorialCamera.transform.position = mainCamera.transform.position;
        }

        normalizedScale = (mainCamera.orthographicSize - orthographicSizeMin) / (orthographicSizeMax - orthographicSizeMin);

        // Calculate new dragspeed and map boundaries for the target search.
        draggingSpeed = minScaleSpeed + (maxScaleSpeed - minScaleSpeed) * normalizedScale;

        minX = (1 - normalizedScale) * lowerLeft.x;
        minY = (1 - normalizedScale) * lowerLeft.y;
        maxX = (1 - normalizedScale) * upperRight.x;
        maxY = (1 - normalizedScale) * upperRight.y;
        maxLowerLeft = new Vector2(minX, minY);
        maxUpperRight = new Vector2(maxX, maxY);


        mainCamera.transform.position = position;

        if (!isBattleMap)
        {
            // Starts a fade only when the other map is currently shown.
            if (mainCamera.orthographicSize <= mapSwapPoint)
            {
                if (!isColorMap)
                {
                    StartCoroutine(FadeParchmentTo3D());
                }
            }
            else if (isColorMap)
            {
                StartCoroutine(Fade3DtoParchment());
            }
        }
    }

    /// <summary>
    /// Only records the target; LateUpdate moves the camera there over later frames, and only when
    /// this is not the battle map.
    /// </summary>
    public void CenterProvinceOnCamera(Vector3 provincePosition)
    {
        this.provincePosition = provincePosition;
        centeringProvince = true;
    }

    void CenteringProvince()
    {
        // The target is clamped to the current bounds, so a province near the edge ends up as
        // close as the bounds allow.
        Vector3 targetPos = new Vector3(Mathf.Clamp(provincePosition.x, minX, maxX), Mathf.Clamp(provincePosition.y, minY, maxY), mainCamera.transform.position.z);

        if (Vector3.Distance(mainCamera.transform.position, targetPos) >= 0.1f)
        {
            // Steps at most fixedDeltaTime * 500 per frame, which is 10 units with a 0.02 fixed
            // timestep. Centering ends once the camera is within 0.1 units.
            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, new Vector3(targetPos.x, targetPos.y, mainCamera.transform.position.z), Time.fixedDeltaTime * 500);
        }
        else
        {
            centeringProvince = false;
        }
    }

    /// <summary>
    /// Runs after all Update calls each frame. It sets speedUp, triggers map fades, advances
    /// province centering and steps any active zoom toward targetOrtho.
    /// </summary>
    void LateUpdate()
    {
        if (Input.GetKey(KeyCode.LeftShift))
        {
            speedUp = 2f;
        }
        else
        {
            speedUp = 1f;
        }
        

        // Parchment to 3D transition logic.
        if (!isBattleMap)
        {
            // isColorMap flips at the end of the frame the fade starts, so in the next frame this
            // check no longer matches; IsRunning blocks a second fade while one is still running.
            if (isColorMap && targetOrtho > mapSwapPoint)
            {
                if (!transitionsAssistant.IsRunning)
                {
                    StartCoroutine(Fade3DtoParchment());
                }
            }

            if (!isColorMap && targetOrtho <= mapSwapPoint)
            {
                if (!transitionsAssistant.IsRunning)
                {
                    StartCoroutine(FadeParchmentTo3D());
                }
            }

            if (centeringProvince)
            {
                CenteringProvince();
            }
        }

        // Zooming In towards targetOrtho.
        if (zoomIn)
        {
            // Smooth and continuous zoom in.
            if (mainCamera.orthographicSize - targetOrtho >= .1)
            {
                // With smoothSpeed 0.002 the fraction is 0.2, so a size of 50 eased toward 40
                // becomes 48, then 46.4; stepping stops once within 0.1 of the target.
                mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, targetOrtho, smoothSpeed * 100);

                if (isBattleMap)
                {
                    // Audio - Update AudioListenerController.
                    aLC.UpdateMyPos(mainCamera.orthographicSize);
                }

                // If we are in tutorial, then adjust tutorial camera too.
                if (MainMapTutorial._mmt != null && MainMapTutorial._mmt.tutorialActive == true)
                {
                    tutorialCamera.orthographicSize = mainCamera.orthographicSize;
                    tutorialCamera.transform.position = mainCamera.transform.position;
                }

                // Scouting markers are rescaled only while the size is above the minimum.
                if (isBattleMap && mainCamera.orthographicSize > orthographicSizeMin)
                {
                    ScoutingManager._sm.ZoomMarkers();
                }
            }
            else
            {
                // Delimit the zoom in factor to reached target.
                zoomIn = false;
            }
        }

        // Zooming In towards targetOrtho.
        if (zoomInHack)
        {
            // Smooth and continuous zoom in.
            if (mainCamera.orthographicSize - targetOrtho >= .1)
            {
                // Uses Time.deltaTime as the fraction, a slower ease; at 60 frames per second each
                // frame closes about 1/60 of the remaining gap.
                mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, targetOrtho, Time.deltaTime);

                if (isBattleMap)
                {
                    // Audio - Update AudioListenerController.
                    aLC.UpdateMyPos(mainCamera.orthographicSize);
                }

                // If we are in tutorial, then adjust tutorial camera too.
                if (MainMapTutorial._mmt != null && MainMapTutorial._mmt.tutorialActive == true)
                {
                    tutorialCamera.orthographicSize = mainCamera.orthographicSize;
                    tutorialCamera.transform.position = mainCamera.transform.position;
                }

                if (isBattleMap && mainCamera.orthographicSize > orthographicSizeMin)
                {
                    ScoutingManager._sm.ZoomMarkers();
                }
            }
            else
            {
                // Delimit the zoom in factor to reached target.
                zoomInHack = false;

                // Shows the cursor that ZoomInHack hid.
                Cursor.visible = true;
            }
        }

        // Zooming Out towards targetOrtho.
        if (zoomOut)
        {
            // Smooth and continuous zoom out.
            if (targetOrtho - mainCamera.orthographicSize >= .1)
            {
                mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, targetOrtho, smoothSpeed * 100);

                if (isBattleMap)
                {
                    // Audio - Update AudioListenerController.
                    aLC.UpdateMyPos(mainCamera.orthographicSize);
                }

                // If we are in tutorial, then adjust tutorial camera too.
                if (MainMapTutorial._mmt != null && MainMapTutorial._mmt.tutorialActive == true)
                {
                    tutorialCamera.orthographicSize = mainCamera.orthographicSize;
                    tutorialCamera.transform.position = mainCamera.transform.position;
                }

                // Here the markers are rescaled only while the size is below the maximum.
                if (isBattleMap && mainCamera.orthographicSize < orthographicSizeMax)
                {
                    ScoutingManager._sm.ZoomMarkers();
                }
                
            }
            else
            {
                // Delimit the zoom out factor to reached target.
                zoomOut = false;
            }
        }
    }
}
