/*
 * Shows a modal panel with a picture and a text describing the result of an action. It animates
 * the panel and a dark backdrop through their "open" bool parameters, and mirrors the open state
 * into TacticalGUIManager.tgm.consequencesOpen so that other tactical code can test it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ActionConsequencesUI : MonoBehaviour
{
    public Image mainPicture;

    public TextMeshProUGUI mainText;

    public Button closeButton;


    public Animator darkPanel;
    public Animator thisAnimator;


    // Use this for initialization
    void Start()
    {
        // The close button drives the same closing path as any external call to ClosePanel.
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
    }

    public void OpenPanel(string text, Sprite image)
    {
        mainPicture.sprite = image;
        mainText.text = text;

        darkPanel.SetBool("open", true);
        thisAnimator.SetBool("open", true);

        TacticalGUIManager.tgm.consequencesOpen = true;
    }

    public void ClosePanel()
    {
        darkPanel.SetBool("open", false);
        thisAnimator.SetBool("open", false);
        TacticalGUIManager.tgm.consequencesOpen = false;
    }
}
