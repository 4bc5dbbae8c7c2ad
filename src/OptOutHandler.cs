/*
 * Makes the Button on the same GameObject open the Unity Analytics data privacy page: a click
 * fetches the page URL asynchronously, then opens it, or logs a warning if fetching fails.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;


public class OptOutHandler : MonoBehaviour
{
    private Button thisButton;

    private void Start()
    {
        thisButton = gameObject.GetComponent<Button>();
        thisButton.onClick.AddListener(() => { OpenDataURL(); });

    }
    private static void OnFailure(string reason)
    {
        Debug.LogWarning(string.Format("Failed to get data privacy page URL: {0}", reason));
    }

    // Called after successfully retrieving the URL, as a parameter
    private void OnURLReceived(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenDataURL()
    {
        DataPrivacy.FetchPrivacyUrl(OnURLReceived, OnFailure);
    }
}
