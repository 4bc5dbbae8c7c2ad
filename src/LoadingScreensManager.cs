/*
 * Drives a loading-screen overlay that persists across scenes through the static lsm reference. A
 * ScreenOn overload resets the UI, picks a random quote or tip, and raises the animator's load
 * flag. Update then polls ScenesManager._sm to show progress, and once loading is done, any key
 * press calls ScreenOff, which clears that flag. PrepareScreenOff swaps the loading animation for
 * a blinking continue prompt. Quotes are built in Awake or after InitCompletedEvent and must exist
 * before a ScreenOn call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;

public class LoadingScreensManager : MonoBehaviour
{
    /// <summary>
    /// The live instance. Awake and AwakeCall keep the first instance and destroy any later copy.
    /// </summary>
    public static LoadingScreensManager lsm;
    public bool loadingCompleted;
    public GameObject canvas;
    public GameObject container;
    public Animator loadingAnimator;
    /// <summary>
    /// Pairs of author label and localization key. The author label is used only in UpdateQuote to
    /// choose the portrait and the localized name.
    /// </summary>
    public List<KeyValuePair<string, string>> quotes;
    public List<string> tips;
    public TextMeshProUGUI quoteUI;
    public TextMeshProUGUI authorUI;
    public TextMeshProUGUI tipUI;

    public Image character;
    public Image background;

    public TextMeshProUGUI loadingText;
    public TextMeshProUGUI loadingPercentage;

    public GameObject clickToContinue;
    public GameObject loadingAnimation;
    public bool screenActive;
    public Image eirLogo;
    public Sprite classicLogo;
    public Sprite chineseLogo;
    public bool alreadyInitialized;
    public GameObject quotePanel;
    public GameObject tipsPanel;

    public void LogoUpdate(bool isChinese)
    {
        if (isChinese)
        {
            eirLogo.sprite = chineseLogo;
        }
        else
        {
            eirLogo.sprite = classicLogo;
        }
    }

    public void RegisterToManager()
    {
        // AwakeCall runs once, on the next AwakenCompletedEvent, and applies the same
        // single-instance check again.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void Awake()
    {

        // The first instance survives scene loads, hides the canvas and fills quotes. A later
        // duplicate destroys its own GameObject, so the first instance keeps its state.
        if (lsm == null)
        {
            DontDestroyOnLoad(this.gameObject);
            lsm = this;
            canvas.SetActive(false);
            container.SetActive(true);
            alreadyInitialized = true;
            InitQuotes();
        }
        else if (lsm != this)
        {
            Destroy(gameObject);
        }

    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (lsm == null)
        {
            DontDestroyOnLoad(this.gameObject);
            lsm = this;
        }
        else if (lsm != this)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        // InitCall runs once, on InitCompletedEvent, hiding the canvas and rebuilding quotes.
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        canvas.SetActive(false);
        alreadyInitialized = true;
        InitQuotes();
    }

    // Update is called once per frame
    void Update()
    {
        if (ScenesManager._sm != null)
        {
            if (ScenesManager._sm.isLoading && ScenesManager._sm.loadingProgress != null)
            {
                // The shown value is the rounded progress percentage plus 10. For example,
                // progress 0.5 shows 60%, and 0.9 already shows 100%.
                loadingPercentage.text = (Mathf.Round(ScenesManager._sm.loadingProgress.progress * 100) + 10) + "%";
            }

            // Dismissal needs loading to be finished, a non-null progress object that reports
            // done, and a key pressed on this frame.
            if (!ScenesManager._sm.isLoading && ScenesManager._sm.loadingProgress != null && ScenesManager._sm.loadingProgress.isDone && Input.anyKeyDown)
            {
                ScreenOff();
            }
        }
    }

    public void ScreenOn(string text)
    {
        loadingText.text = LocalizationManager.GetTranslation(text);
        // The logo changes only for the exact language name "Chinese (Simplified)". The other
        // overload leaves the logo as it was.
        LogoUpdate(LocalizationManager.CurrentLanguage == "Chinese (Simplified)");
        loadingPercentage.text = "0%";
        screenActive = true;
        UpdateQuote();
        clickToContinue.SetActive(false);
        loadingAnimation.SetActive(true);
        canvas.SetActive(true);
        loadingCompleted = false;
        // Clearing loadingProgress stops a finished earlier load from meeting the dismissal check
        // in Update and closing the new screen at once.
        ScenesManager._sm.loadingProgress = null;
        StartCoroutine(LoadingScreenOn(0.0f));
    }

    /// <summary>
    /// Unlike the other overload, this one shows the text untranslated, keeps the previous
    /// percentage and logo, and delays the animator by time seconds.
    /// </summary>
    public void ScreenOn(string text, float time)
    {
        loadingText.text = text;
        UpdateQuote();
        screenActive = true;
        canvas.SetActive(true);
        clickToContinue.SetActive(false);
        loadingAnimation.SetActive(true);
        loadingCompleted = false;
        ScenesManager._sm.loadingProgress = null;
        StartCoroutine(LoadingScreenOn(time));
    }

    /// <summary>
    /// Waits time seconds, then sets the animator's load bool. The callers activate the canvas
    /// before starting this.
    /// </summary>
    public IEnumerator LoadingScreenOn(float time)
    {
        yield return new WaitForSeconds(time);
        loadingAnimator.SetBool("load", true);
    }

    public void PrepareScreenOff()
    {
        loadingCompleted = true;
        clickToContinue.SetActive(true);
        // Resetting the trigger first drops any pending blink, so a repeated call does not leave
        // an extra trigger queued.
        clickToContinue.GetComponent<Animator>().ResetTrigger("blink");
        clickToContinue.GetComponent<Animator>().SetTrigger("blink");
        loadingAnimation.SetActive(false);
    }

    public void ScreenOff()
    {

        clickToContinue.SetActive(false);
        loadingAnimation.SetActive(false);
        // Without an active canvas, nothing animates out. ScreenOff(float) starts the coroutine in
        // every case.
        if (canvas.activeSelf)
        {
            StartCoroutine(LoadingScreenOff(0.0f));
        }
    }

    public void ScreenOff(float time)
    {
        StartCoroutine(LoadingScreenOff(time));
    }

    /// <summary>
    /// Clears the load flag and screenActive but leaves the canvas active. DeactivateObject is the
    /// method that hides it.
    /// </summary>
    public IEnumerator LoadingScreenOff(float time)
    {
        yield return new WaitForSeconds(time);
        loadingAnimator.SetBool("load", false);
        screenActive = false;
    }

    public void DeactivateObject()
    {
        canvas.SetActive(false);
    }

    void InitQuotes()
    {
        // The list is recreated on each call, so InitCall replaces the entries rather than
        // appending to them. It ends with 17 pairs, QUOTE_0 to QUOTE_16.
        quotes = new List<KeyValuePair<string, string>>();

        string author;
        string quoteKey;

        //HEIMER
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_0";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_1";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_2";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));        
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_3";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_4";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_5";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_6";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_7";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_8";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        author = "Sgt. Hans Heimer";
        quoteKey = "QUOTE_9";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        //TURG
        author = "Corporal Frederick Turg";
        quoteKey = "QUOTE_10";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Corporal Frederick Turg";
        quoteKey = "QUOTE_11";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        //VUNSTENBERG
        author = "Scouts Sgt. Mathias Vunstenberg";
        quoteKey = "QUOTE_12";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Scouts Sgt. Mathias Vunstenberg";
        quoteKey = "QUOTE_13";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));
        author = "Scouts Sgt. Mathias Vunstenberg";
        quoteKey = "QUOTE_14";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        //MEGLER
        author = "Engineer Chief Gottfried Megler";
        quoteKey = "QUOTE_15";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

        author = "Engineer Chief Gottfried Megler";
        quoteKey = "QUOTE_16";
        quotes.Add(new KeyValuePair<string, string>(author,quoteKey));

    }

    public void UpdateQuote()
    {
        // Random.Range with int arguments excludes the upper bound, so this yields 0 or 1, an even
        // split between quote and tip.
        if (Random.Range(0,2) == 0)
        {
            quotePanel.SetActive(true);
            tipsPanel.SetActive(false);
            // Covers every index of quotes, which InitQuotes must already have filled.
            int a = Random.Range(0,quotes.Count);
            KeyValuePair<string,string> c = quotes[a];
            KeyValuePair<string,string> b = new KeyValuePair<string, string>(c.Key,LocalizationManager.GetTranslation(c.Value));
            quoteUI.text = "\"" + b.Value + "\"";
            // Author labels must match the InitQuotes strings exactly. Each match sets the
            // portrait, the localized name and the position, then returns. A label with no match
            // keeps the previous portrait and name.
            if (b.Key == "Engineer Chief Gottfried Megler")
            {
                character.sprite = Resources.Load<Sprite>("Characters/Megler");
                authorUI.text = LocalizationManager.GetTranslation("MEGLER_NAME");
                character.GetComponent<RectTransform>().anchoredPosition = new Vector2(-560,-550);
                return;
            }

            if (b.Key == "Scouts Sgt. Mathias Vunstenberg")
            {
                character.sprite = Resources.Load<Sprite>("Characters/Vunstenberg");
                authorUI.text = LocalizationManager.GetTranslation("VUNSTENBERG_NAME");
                character.GetComponent<RectTransform>().anchoredPosition = new Vector2(-490,-565);
                return;
            }

            if (b.Key == "Corporal Frederick Turg")
            {
                character.sprite = Resources.Load<Sprite>("Characters/Turg");
                authorUI.text = LocalizationManager.GetTranslation("TURG_NAME");
                character.GetComponent<RectTransform>().anchoredPosition = new Vector2(-540,-540);
                return;
            }

            if (b.Key == "Sgt. Hans Heimer")
            {
                character.sprite = Resources.Load<Sprite>("Characters/Heimer");
                authorUI.text = LocalizationManager.GetTranslation("HEIMER_NAME");
                character.GetComponent<RectTransform>().anchoredPosition = new Vector2(-620,-450);
                return;
            }

        }
        else
        {
            quotePanel.SetActive(false);
            tipsPanel.SetActive(true);
            // Tip keys run from TIPS_0 to TIPS_33, because the upper bound 34 is excluded.
            tipUI.text = "\"" + LocalizationManager.GetTranslation("TIPS_" + Random.Range(0,34)) + "\"";
        }
    }
}
