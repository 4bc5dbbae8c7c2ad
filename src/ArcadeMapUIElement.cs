/*
 * One pooled entry of the arcade map list: it shows a map's name, preview and medals, sends clicks
 * to the UI manager, and toggles a lock overlay. Init runs once per element before any Activate
 * and leaves it hidden and inactive. Activate fills it from a MapInfo and shows it. Deactivate
 * only hides it and clears isActive so the pool can reuse it.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArcadeMapUIElement : MonoBehaviour
{
    int mapIndex;
    public TextMeshProUGUI mapName;
    public Image mapPicture;

    public GameObject goldMedal;
    public GameObject silverMedal;
    public GameObject bronzeMedal;

    public Button elementButton;
    public ArcadeUIManager uiManager;

    /// <summary>
    /// ArcadeUIManager.ActivateMapElement reads this to find a free element. Init, Activate and
    /// Deactivate set it together with the GameObject's active state.
    /// </summary>
    public bool isActive;
    public MapInfo infoMap;

    public GameObject lockedPanel;

    public void Init (ArcadeUIManager uiManager)
    {
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        isActive = false;
        gameObject.SetActive(false);

        elementButton.onClick.AddListener( () => ChooseMap());

        this.uiManager = uiManager;
    }

    public void ChooseMap()
    {
        uiManager.SelectMap(infoMap);
    }

    public void Activate(MapInfo mapInfo)
    {
        mapName.text = mapInfo.mapName;
        mapIndex = mapInfo.mapID;
        infoMap = mapInfo;
        // Without a loaded preview the picture keeps the sprite it already had, which on a reused
        // element is the previous map's.
        if (AssetsBundleManager._abm.mapPreviews.ContainsKey(mapIndex))
        {
            mapPicture.sprite = AssetsBundleManager._abm.mapPreviews[mapIndex];
        }

        // Medals are hidden first, then switched on for this map, so a reused element never
        // shows the last map's medals.
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        // Each medal needs three or more stars on its own difficulty: easy gives bronze,
        // intermediate silver, hard gold.
        if (ArcadeManager._manager.MapResults(mapIndex).maxStarsEasy >= 3)
        {
            bronzeMedal.SetActive(true);
        }

        if (ArcadeManager._manager.MapResults(mapIndex).maxStarsIntermediate >= 3)
        {
            silverMedal.SetActive(true);
        }

        if (ArcadeManager._manager.MapResults(mapIndex).maxStarsHard >= 3)
        {
            goldMedal.SetActive(true);
        }
        
        isActive = true;
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);        
    }

    public void Unlock(bool value)
    {
        lockedPanel.SetActive(!value);
    }
}
