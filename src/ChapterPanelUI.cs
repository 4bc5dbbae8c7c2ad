/*
 * Plays the campaign intro video with timed subtitles on first load, then hands over to the first
 * chapter dialogue and map music; it also plays the outro with its own subtitles and returns to
 * the main menu when it ends. Start decides whether the intro runs and hooks the video events; the
 * first Update while introActive prepares the player, prepareCompleted starts playback, and either
 * the video's end or a key press after the skip prompt closes the panel. introActive and
 * outroActive gate every pending subtitle coroutine, so clearing them drops subtitles not yet
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using TMPro;
using I2.Loc;

public class ChapterPanelUI : MonoBehaviour
{
    public Text mainScrollText;
    public RectTransform mainScrollTextRectTransform;
    public float textHeigth;
    /// <summary>
    /// Makes Update prepare the intro video and start the skip timer only once.
    /// </summary>
    public bool firstLoading = true;
    public Animator chapterPanelAnimator;
    public GameObject clickToSkip;
    public bool introActive = false;
    public bool outroActive = false;
    /// <summary>
    /// Becomes true 5 seconds into the intro and stays true; only then does a key press skip.
    /// </summary>
    public bool skippable = false;

    public VideoPlayer player;
    public VideoPlayer outroPlayer;

    public TextMeshProUGUI subtitleText;
    public TextMeshProUGUI subtitleOutro;

    public void PlayVideo(VideoPlayer vp)
    {
        player.Play();
    }

    /// <summary>
    /// Hooked to the intro player's loopPointReached in Start, so it runs when the video reaches
    /// its end.
    /// </summary>
    public void EndOfIntro(VideoPlayer vp)
    {
        StartCoroutine(FirstDialogue());
        chapterPanelAnimator.SetBool("close", true);
        TacticalMapManager.tmm.audioManager.StartMainMapMusic();
        introActive = false;
    }

    /// <summary>
    /// Prepares the intro video only while the intro is still running.
    /// </summary>
    public void FadeInFinished()
    {
        if (introActive)
        {
            player.Prepare();
        }
    }

    void Start()
    {
        if (CampaignManager.campaign.IsCampaignActive())
        {
            // The intro runs only for an active campaign on the first load; every branch then
            // clears the first-loading flag so later loads skip it.
            if (GameDataManager._gm.FirstLoading())
            {
                // Disable F12
                TacticalMapManager.tmm.feedbackForm.F12toSubmit.SetActive(false);
                if (LoadingScreensManager.lsm != null)
                {
                    LoadingScreensManager.lsm.ScreenOff();
                }
                // Hooked before Update calls Prepare, so prepareCompleted reaches PlayVideo and
                // the video's end reaches EndOfIntro.
                player.loopPointReached += EndOfIntro;
                player.prepareCompleted += PlayVideo;
                textHeigth = mainScrollTextRectTransform.sizeDelta.y;
                clickToSkip.gameObject.SetActive(false);
                skippable = false;
                introActive = true;
                gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                chapterPanelAnimator.SetBool("active", true);
                // Each delay is counted in seconds from this call, not from the start of playback.
                StartCoroutine(PlaySubtitle("INTRO_0", 1.18f));
                StartCoroutine(PlaySubtitle("INTRO_1", 7.26f));
                StartCoroutine(PlaySubtitle("INTRO_2", 14.29f));
                StartCoroutine(PlaySubtitle("INTRO_3", 19.26f));
                StartCoroutine(PlaySubtitle("INTRO_4", 26.17f));
                StartCoroutine(PlaySubtitle("INTRO_5", 32.05f));
                StartCoroutine(PlaySubtitle("INTRO_6", 38.28f));
                StartCoroutine(PlaySubtitle("INTRO_7", 46.28f));
                StartCoroutine(PlaySubtitle("INTRO_8", 54.04f));
                StartCoroutine(PlaySubtitle("INTRO_9", 60.11f));
                StartCoroutine(PlaySubtitle("INTRO_10", 70.08f));
                StartCoroutine(PlaySubtitle("INTRO_11", 78.09f));
                StartCoroutine(PlaySubtitle("INTRO_12", 85.05f));
            }
            else
            {
                introActive = false;
            }
            GameDataManager._gm.FirstLoading(false);
            PrepareOutro();
        }
        else
        {
            GameDataManager._gm.FirstLoading(false);
            introActive = false;
        }
    }

    /// <summary>
    /// Shows the skip prompt after 5 seconds and allows skipping; HideSkip hides the prompt 5
    /// seconds later, but skippable stays true.
    /// </summary>
    public IEnumerator Skip()
    {
        yield return new WaitForSeconds(5);
        clickToSkip.gameObject.SetActive(true);
        skippable = true;
        StartCoroutine(HideSkip());
    }

    public IEnumerator HideSkip()
    {
        yield return new WaitForSeconds(5);
        clickToSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Yields once so chapter 0 opens on a later frame rather than inside the caller.
    /// </summary>
    public IEnumerator FirstDialogue()
    {
        yield return new WaitForSeconds(0);
        NewChapterPanel._panel.OpenChapter(0);
    }

    private void Update()
    {
        if (introActive)
        {
            // Does what EndOfIntro does and also shows F12toSubmit again.
            if (skippable && Input.anyKeyDown)
            {
                chapterPanelAnimator.SetBool("close", true);
                TacticalMapManager.tmm.audioManager.StartMainMapMusic();
                introActive = false;
                StartCoroutine(FirstDialogue());
                TacticalMapManager.tmm.feedbackForm.F12toSubmit.SetActive(true);
            }

            if (firstLoading)
            {
                firstLoading = false;
                player.Prepare();
                StartCoroutine(Skip());
            }
        }
    }

    public void PrepareOutro ()
    {
        outroPlayer.loopPointReached += OutroIsOver;
    }

    /// <summary>
    /// outroActive is set before the subtitle coroutines start because PlaySubtitleOutro returns at
    /// once when it is false.
    /// </summary>
    public void PlayOutro()
    {
        TacticalMapManager.tmm.audioManager.ExitAnyPlayMode();
        chapterPanelAnimator.SetTrigger("outro");
        outroActive = true;

        // Disable F12
        TacticalMapManager.tmm.feedbackForm.F12toSubmit.SetActive(false);

        StartCoroutine(PlaySubtitleOutro("OUTRO_1", 2f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_2", 8.2f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_3", 16.01f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_4", 24.11f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_5", 32.21f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_6", 42.07f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_7", 49.28f));
        StartCoroutine(PlaySubtitleOutro("OUTRO_8", 56.28f));
        StartCoroutine(PlaySubtitleOutro("FINAL_THANKS_1", 63f));
        StartCoroutine(PlaySubtitleOutro("FINAL_THANKS_2", 67.08f));
        StartCoroutine(PlaySubtitleOutro("", 77.18f));
    }

    public void OutroIsOver(VideoPlayer vp)
    {
        outroActive = false;
        TacticalMapManager.tmm.ReturnToMainMenu();
    }

    public IEnumerator SkipOutro()
    {
        yield return new WaitForSeconds(5);
        clickToSkip.gameObject.SetActive(true);
        skippable = true;
        StartCoroutine(HideOutroSkip());
    }

    public IEnumerator HideOutroSkip()
    {
        yield return new WaitForSeconds(5);
        clickToSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// introActive is checked before and after the wait, so a skip or end of intro in between
    /// leaves the text unchanged; the text is also left alone while the subtitle component is
    /// inactive.
    /// </summary>
    public IEnumerator PlaySubtitle (string subtitle, float when)
    {
        if (introActive)
        {
            yield return new WaitForSeconds(when);
            if (introActive)
            {
                if (subtitleText.isActiveAndEnabled)
                {
                    subtitleText.text = I2.Loc.LocalizationManager.GetTranslation(subtitle);
                }
            }
        }
    }

    public IEnumerator PlaySubtitleOutro(string subtitle, float when)
    {
        if (outroActive)
        {
            yield return new WaitForSeconds(when);
            if (outroActive)
            {
                if (subtitleOutro.isActiveAndEnabled)
                {
                    subtitleOutro.text = I2.Loc.LocalizationManager.GetTranslation(subtitle);
                }
            }
        }
    }
}
