/*
 * Holds the UI references for one dialogue entry: the speaker name and label, the main text and
 * its image, and four option texts, each with a mood image. Start is empty, so none of these are
 * filled in here.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueEntryElement : MonoBehaviour
{

    public Text speakerName;

    public RectTransform speakerLabel;

    DialogueEntry thisEntry;

    public int side;

    public Text mainText;
    public Image mainLie;
    public Text opt1;
    public Image opt1Mood;
    public Text opt2;
    public Image opt2Mood;
    public Text opt3;
    public Image opt3Mood;
    public Text opt4;
    public Image opt4Mood;


    public RectTransform entryPanel;

    public CanvasGroup thisCanvas;

    DialogueUIManager dman;

    private void Start() {
        
    }

}
