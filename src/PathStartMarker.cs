/*
 * Places a clickable UI marker near the spawn point of a scouted path. It shows that path's icon
 * and an arrow tinted by path type and turned to the path's first direction. ScoutingManager keeps
 * one per path and calls SetMarker when the path is fully scouted, SetScale when the camera zooms,
 * and Deactivate to hide it. Hovering shows a tooltip for the path, and clicking opens the
 * scouting report once scouting is over.
 */
using UnityEngine;
using UnityEngine.UI;

public class PathStartMarker : MonoBehaviour
{
    public Image pathIcon;
    public Image arrowImage;

    public Transform arrowTransform;
    private int type, path;
    public Button button;
    private Vector3 startLocalScale;
    private float startWorldHeight;

    private void Awake()
    {
        startWorldHeight = 820f; // height of Camera when local scale was set
        startLocalScale = new Vector3(0.5f, 0.5f, 1f);
    }
    
    void Start()
    {
        MouserPointerHandler.mph.AddMouseTracker(gameObject, OnPointerEnter,
            OnPointerExit);
        button.onClick.AddListener(delegate { OpenReport(); });
    }

    public void OpenReport()
    {
        // Clicks before the report is marked over are ignored, with no sound.
        if (ScoutingReportUI._srUI.scoutingOver)
        {
            AudioController.Play("UIClick");
            AudioController.Play("GenericReport");
            ScoutingReportUI._srUI.OpenPanel();
        }
    }

    private void OnPointerEnter(GameObject hovered)
    {
        GUIManager.GUIMain.scTtp.SetTooltip(path);
    }

    private void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.scTtp.HideTooltip();
    }

    public void SetMarker(int path)
    {
        this.path = path;
        
        type = EnemiesManager._enemiesManager.paths[path].type;

        // pathIcons is indexed by path type, so it needs an entry for every type that occurs.
        pathIcon.sprite = ScoutingManager._sm.pathIcons[type];
        switch (type)
        {
            case 0:
                arrowImage.color = Color.red;
                break;
            case 1:
            case 2:
            case 3:
                arrowImage.color = Color.yellow;
                break;
            case 4:
            case 5:
                arrowImage.color = Color.green;
                break;
            case 6:
                arrowImage.color = Color.blue;
                break;

        }

        transform.position = EnemiesManager._enemiesManager.paths[path].spawnPoint;

        // Only the path's first direction orients the arrow; codes other than 0, 2, 4 and 6 keep
        // the arrow's previous rotation and leave the marker exactly on the spawn point.
        int arrowDirection = EnemiesManager._enemiesManager.paths[path].directions[0];

        switch (arrowDirection)
        {
            case 0: // up
                arrowTransform.localRotation = Quaternion.AngleAxis(-90f, new Vector3(0f, 0f, 1f));
                // Integer Random.Range excludes its upper bound, so for code 0 the marker shifts
                // 30 to 49 units toward negative x, -9 to 10 in y, and always 130 toward negative
                // z.
                transform.position -= (new Vector3(30f + UnityEngine.Random.Range(0, 20),
                    UnityEngine.Random.Range(-10, 10), 130f));
                break;
            case 2: // right
                arrowTransform.localRotation = Quaternion.AngleAxis(0f, new Vector3(0f, 0f, 1f));
                transform.position -= (new Vector3(UnityEngine.Random.Range(-10, 10),
                    30f + UnityEngine.Random.Range(0, 20), 130f));
                break;
            case 4: // down
                arrowTransform.localRotation = Quaternion.AngleAxis(90f, new Vector3(0f, 0f, 1f));
                transform.position -= (new Vector3(-30f + UnityEngine.Random.Range(0, 20),
                    UnityEngine.Random.Range(-10, 10), 130f));
                break;
            case 6: // left
                arrowTransform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0f, 0f, 1f));
                transform.position -= (new Vector3(UnityEngine.Random.Range(-10, 10),
                    -30f + UnityEngine.Random.Range(0, 20), 130f));
                break;
        }

        gameObject.SetActive(true);
        SetScale();
    }

    public void SetScale()
    {
        float currHeight = 2f * Camera.main.orthographicSize;

        // Scale follows camera height: orthographic size 410 gives height 820 and scale 0.5, while
        // size 820 doubles it to 1; z is scaled by the same ratio.
        transform.localScale = startLocalScale * (currHeight / startWorldHeight);
    }

    /// <summary>
    /// Hides the path tooltip too, in case the pointer was over the marker when it disappears.
    /// </summary>
    public void Deactivate()
    {
        GUIManager.GUIMain.scTtp.HideTooltip();
        gameObject.SetActive(false);
    }
}
