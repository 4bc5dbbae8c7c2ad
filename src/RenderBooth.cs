/*
 * Captures an officer preview into a Texture2D using a booth object that renders into a
 * RenderTexture. BoothOn and BoothOff toggle the booth. The GenerateOfficerTexture coroutine sets
 * up the preview, then waits for the end of the frame so the preview is drawn before its pixels
 * are read back and handed to the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RenderBooth : MonoBehaviour
{
    public static RenderBooth _booth;
    
    public GameObject boothObject;
    public Texture2D toStore;
    public RenderTexture myRenderableTexture;
    public RawImage tester;
    public OfficerPreviewElement targetOfficer;

    private void Awake()
    {
        if (_booth == null)
        {
            _booth = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
 

    public void BoothOn()
    {
        boothObject.SetActive(true);
    }

    public void BoothOff()
    {
        // Hides the preview's governor and board frames before switching the booth off.
        targetOfficer.governorFrame.SetActive(false);
        targetOfficer.boardFrame.SetActive(false);
        boothObject.SetActive(false);
    }

    /// <summary>
    /// Takes an officer and captures an officer snapshot
    /// </summary>
    /// <param name="off">Captured officer</param>
    /// <param name="displayMode">Display mode of the preview</param>
    /// <param name="result">returns texture 2d</param>
    /// <returns>Co-routine</returns>
    public IEnumerator GenerateOfficerTexture(Officer off, int displayMode, System.Action<Texture2D> result)
    {
        toStore = null;
        targetOfficer.Init(off, displayMode);
        yield return new WaitForEndOfFrame();
        // ReadPixels copies from the active RenderTexture, so this must be set first; it stays
        // active afterwards.
        RenderTexture.active = myRenderableTexture;
        toStore = new Texture2D(myRenderableTexture.width, myRenderableTexture.height);
        toStore.ReadPixels(new Rect(0, 0, toStore.width, toStore.height), 0, 0);
        toStore.Apply();
        result(toStore);
        yield return null;

    }

}
