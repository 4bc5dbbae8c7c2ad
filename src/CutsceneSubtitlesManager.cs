/*
 * Shows localized cutscene subtitles: the coroutine checks the intro flag once at its start, waits
 * the given seconds, then writes the key's translation into the intro text.
 */
using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine;

public class CutsceneSubtitlesManager : MonoBehaviour
{
    public TextMeshProUGUI introText;
    public TextMeshProUGUI outroText;
    public bool isIntroActive;
    public bool isOutroActive;

    public void StartIntro() {}

    public IEnumerator NewSubtitle(string subtitle, float time)
    {
        if (!isIntroActive)
        {
            yield break;
        }

        yield return new WaitForSeconds(time);

        introText.text = LocalizationManager.GetTranslation(subtitle);
    }
}
