using UnityEngine;

/**
 * support manger for the iM prefab, attached to the input script as it is the only
 * script present in the scene that needs the prefab
 */
public class ProvinceInputManager : MonoBehaviour
{
    Texture mouseCursor;                      // Current cursor (real texture that we use to display unity cursor type)

    int screenWidth;
    int screenHeigth;


    // at first, only turn off loading. until it gets fade out do not turn off game!
    void Start()
    {
        // lsm is used without a null check here, so a LoadingScreensManager must already exist
        // when this scene starts.
        LoadingScreensManager.lsm.PrepareScreenOff();
        GetComponent<ProvinceGUIManager>().Init(TacticalMapManager.tmm.selectedProvince);
    }


    /**
     * init the input manager
     */
    public void Init()
    {
        // Screen size is captured once per Init and is not updated if the window is resized later.
        screenWidth = Screen.width;
        screenHeigth = Screen.height;


    }


    /**
     * function to change scene back to main map
     */
    public void LeaveRegion()
    {
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Returning to main map");
        }
        ScenesManager._sm.Load("03_MainMap", 1.0f);
    }

}
