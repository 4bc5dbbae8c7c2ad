/*
 * Shows one objective row: a translated task line that is struck through with a tick when
 * accomplished, or plain without the tick otherwise. Either Activate sets isActive and shows the
 * object, and Deactivate reverses both, so a panel can hide every row and reveal only the ones it
 * fills.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;



public class ObjectiveEntry : MonoBehaviour
{
    public bool isActive = false;

    public TextMeshProUGUI objectiveText;

    public GameObject tick;

    /// <summary>
    /// Progress is joined straight after the translation, so callers supply their own leading
    /// space, as in " (2/3)". The accomplished branch adds one more space in front of it.
    /// </summary>
    public void Activate(string text, string progress, bool accomplished)
    {
        if (accomplished == true)
        {
            objectiveText.text = I2.Loc.LocalizationManager.GetTranslation(text) + " " + progress;
            objectiveText.fontStyle = FontStyles.Strikethrough;
            tick.SetActive(true);        
        }
        else
        {
            objectiveText.text = I2.Loc.LocalizationManager.GetTranslation(text) + progress;
            objectiveText.fontStyle = FontStyles.Normal;
            tick.SetActive(false);        
        }

        isActive = true;
        this.gameObject.SetActive(true);
    }

    public void Activate(string text, bool accomplished)
    {
        if (accomplished == true)
        {

            objectiveText.text = I2.Loc.LocalizationManager.GetTranslation(text);
            objectiveText.fontStyle = FontStyles.Strikethrough;
            tick.SetActive(true);              
        }
        else
        {
            objectiveText.text = I2.Loc.LocalizationManager.GetTranslation(text);
            objectiveText.fontStyle = FontStyles.Normal;
            tick.SetActive(false);        
        }

        isActive = true;
        this.gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        isActive = false;
        this.gameObject.SetActive(false);

    }



}
