using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll list of the player's officers, one OfficerPreviewPlaceholder per officer. displayMode 0
/// inspects an officer, 1 picks a governor for the selected province and 2 picks a board member
/// for boardUI.selectedSlot. Each entry shows a snapshot taken in the RenderBooth for that mode;
/// snapshots are reused until the officer changes.
/// </summary>
public class OfficersScrollPanelUI : MonoBehaviour
{
    public Animator panelAnimator;
    public Button closeButton;
    /// <summary>
    /// Pooled entries. When the player has more officers than entries, new ones are made from
    /// previewPrefab under content.
    /// </summary>
    public List<OfficerPreviewPlaceholder> officersPreviews;
    public GameObject previewPrefab;
    public RectTransform content;

    /// <summary>
    /// Officer ID to the index of its entry in officersPreviews, for the list built last. It stays
    /// empty until the panel has been opened once.
    /// </summary>
    public Dictionary<int, int> IDsToIndices = new Dictionary<int, int>();
    /// <summary>
    /// Set when every snapshot is out of date, for example after a rank up; the next opening
    /// takes them again.
    /// </summary>
    public bool toBeRefreshed = false;

    private int displayMode = 0;
    private bool initialized = false;
    private Coroutine filling;
    /// <summary>
    /// Snapshots by display mode, then by officer ID.
    /// </summary>
    private Dictionary<int, Texture2D>[] snapshots = new Dictionary<int, Texture2D>[]
    {
        new Dictionary<int, Texture2D>(), new Dictionary<int, Texture2D>(), new Dictionary<int, Texture2D>()
    };

    /// <summary>
    /// Runs on the first opening, once the mouse handler exists, because PreInit may only be called
    /// once per entry.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < officersPreviews.Count; i++)
        {
            officersPreviews[i].PreInit(i);
        }
        closeButton.onClick.AddListener(() => ClosePanel());
        initialized = true;
    }

    public void OpenPanel(int displayMode)
    {
        if (!initialized)
        {
            Init();
        }
        if (toBeRefreshed)
        {
            foreach (Dictionary<int, Texture2D> modeSnapshots in snapshots)
            {
                modeSnapshots.Clear();
            }
            toBeRefreshed = false;
        }
        this.displayMode = displayMode;
        TacticalGUIManager.tgm.officersScrollUIOpen = true;
        gameObject.SetActive(true);
        panelAnimator.SetBool("open", true);

        if (filling != null)
        {
            StopCoroutine(filling);
        }
        filling = StartCoroutine(FillList());
    }

    public void ClosePanel()
    {
        if (filling != null)
        {
            StopCoroutine(filling);
            filling = null;
            if (RenderBooth._booth != null)
            {
                RenderBooth._booth.BoothOff();
            }
        }
        TacticalGUIManager.tgm.officersScrollUIOpen = false;
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        panelAnimator.SetBool("open", false);
    }

    /// <summary>
    /// Maps every officer to its entry first, so IDsToIndices is complete at once, then fills the
    /// entries in the order of the player's officer list, taking the missing snapshots on the way.
    /// </summary>
    private IEnumerator FillList()
    {
        List<int> officers = new List<int>(GameDataManager._gm.GetPlayerOfficers());

        IDsToIndices = new Dictionary<int, int>();
        for (int i = 0; i < officers.Count; i++)
        {
            if (i == officersPreviews.Count)
            {
                OfficerPreviewPlaceholder preview = Instantiate(previewPrefab, content).GetComponent<OfficerPreviewPlaceholder>();
                preview.PreInit(i);
                officersPreviews.Add(preview);
            }
            IDsToIndices[officers[i]] = i;
        }
        for (int i = officers.Count; i < officersPreviews.Count; i++)
        {
            officersPreviews[i].Deactivate();
        }

        for (int i = 0; i < officers.Count; i++)
        {
            Texture2D snapshot = null;
            if (!snapshots[displayMode].TryGetValue(officers[i], out snapshot))
            {
                yield return StartCoroutine(TakeSnapshot(officers[i], displayMode, (texture) => snapshot = texture));
            }
            officersPreviews[i].Activate(officers[i], snapshot, displayMode);
        }
        filling = null;
    }

    /// <summary>
    /// Without a RenderBooth in the scene the snapshot stays null and the entry shows no picture.
    /// </summary>
    private IEnumerator TakeSnapshot(int offId, int mode, System.Action<Texture2D> result)
    {
        Texture2D snapshot = null;
        if (RenderBooth._booth != null)
        {
            RenderBooth._booth.BoothOn();
            yield return StartCoroutine(RenderBooth._booth.GenerateOfficerTexture(GameDataManager._gm.GetOfficer(offId), mode, (texture) => snapshot = texture));
            RenderBooth._booth.BoothOff();
        }
        snapshots[mode][offId] = snapshot;
        result(snapshot);
    }

    /// <summary>
    /// Called before a fired or dead officer leaves the player's list: his entry is hidden until
    /// the list is built again. His index stays, for the board that unseats him next.
    /// </summary>
    public void RemoveOfficer(int id)
    {
        foreach (Dictionary<int, Texture2D> modeSnapshots in snapshots)
        {
            modeSnapshots.Remove(id);
        }
        if (IDsToIndices.ContainsKey(id))
        {
            officersPreviews[IDsToIndices[id]].Deactivate();
        }
    }

    /// <summary>
    /// The officer's card changed, for example his loyalty was revealed. His snapshots are dropped,
    /// and while the list is open his entry is taken again at once.
    /// </summary>
    public void UpdateOfficerCO(int id)
    {
        foreach (Dictionary<int, Texture2D> modeSnapshots in snapshots)
        {
            modeSnapshots.Remove(id);
        }
        if (TacticalGUIManager.tgm.officersScrollUIOpen && filling == null && IDsToIndices.ContainsKey(id))
        {
            StartCoroutine(RefreshOfficer(id));
        }
    }

    private IEnumerator RefreshOfficer(int id)
    {
        Texture2D snapshot = null;
        yield return StartCoroutine(TakeSnapshot(id, displayMode, (texture) => snapshot = texture));
        if (IDsToIndices.ContainsKey(id))
        {
            officersPreviews[IDsToIndices[id]].Activate(id, snapshot, displayMode);
        }
    }
}
