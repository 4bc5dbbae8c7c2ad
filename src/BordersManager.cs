using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the province borders on the main map. borders is indexed by province ID, like the
/// province sprite lists, and is drawn on bordersCanvas, which has to render through the camera of
/// whichever map is on show.
/// </summary>
public class BordersManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance; it is assigned only after AwakenCompletedEvent.
    /// </summary>
    public static BordersManager _manager;

    public List<Image> borders;
    /// <summary>
    /// Border colour per map: 0 for the hand-painted map, 1 for the colour map.
    /// </summary>
    public List<Color> bordersColors;
    public Canvas bordersCanvas;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        StartCoroutine(ShowVisibleBorders());
    }

    public void BordersColor(int map)
    {
        foreach (Image border in borders)
        {
            border.color = bordersColors[map];
        }
    }

    public void ChangeCamera(Camera mapCamera)
    {
        bordersCanvas.worldCamera = mapCamera;
    }

    /// <summary>
    /// Waits one frame, so owners changed just before are in place, then shows the border of every
    /// province the player can see. With borders turned off in the settings all are hidden.
    /// </summary>
    public IEnumerator ShowVisibleBorders()
    {
        yield return null;

        bool bordersVisible = GameSettings.settings.IsProvincesBordersVisible();
        for (int i = 0; i < borders.Count; i++)
        {
            borders[i].gameObject.SetActive(bordersVisible && IsBorderShown(i));
        }
    }

    /// <summary>
    /// The player's provinces always show their border. Other provinces follow the same rule as
    /// the province sprites: exposed or next to the player, and unlocked in a campaign or available
    /// otherwise; seeProvinceBorders 2 hides them all.
    /// </summary>
    private bool IsBorderShown(int province)
    {
        if (ProvinceAccess.pa.BelongsToPlayer(province))
        {
            return true;
        }
        if (PlayerConfigManager.config.seeProvinceBorders == 2)
        {
            return false;
        }
        if (!(GameDataManager._gm.GetProvince(province).exposed || ProvinceAccess.pa.ProvinceHasPlayerNeighbor(province)))
        {
            return false;
        }
        return CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(province) : CampaignManager.campaign.IsProvinceAvailable(province);
    }
}
