using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Chapter intro panel kept as a single instance in _panel; it types out the chapter description
/// and waits for a click to close.
/// </summary>
public class NewChapterPanel : MonoBehaviour
{
    public int currentChapter = 1;

    public Animator chapterAnimator;

    public Image chapterImage;

    public TextMeshProUGUI chapterTitle; //The title of the chapter
    public TextMeshProUGUI chapterSubtitle; //the subtitle of the chapter

    public TextMeshProUGUI chapterText; //the description of the chapter
    public GameObject clickToContinue;

    bool clickable = false;
    public bool panelOpen = false;

    
    
    int totalCharacters; //it is based on the total of characters, depending on the languge

    public static NewChapterPanel _panel;

    private void Awake()
    {
        if (_panel == null)
        {
            _panel = this;
        }
        else if (_panel != this)
        {
            // A second copy destroys itself so _panel keeps pointing at the first one.
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// chapter is zero-based here: it indexes chapters directly, while currentChapter and the
    /// "CH_n_..." keys use chapter + 1, so chapter 0 reads "CH_1_SUB".
    /// </summary>
    public void OpenChapter(int chapter)
    {

        chapterTitle.text = I2.Loc.LocalizationManager.GetTranslation(CampaignManager.campaign.chapters[chapter].chapterName);
        currentChapter = (chapter + 1);
        chapterSubtitle.text = I2.Loc.LocalizationManager.GetTranslation("CH_" + (chapter + 1) + "_SUB");
        chapterText.text = I2.Loc.LocalizationManager.GetTranslation("CH_" + (chapter + 1) + "_DESC");

        // The typing length comes from the translated string, so it differs per language;
        // rich-text tags in it count as characters here.
        totalCharacters = I2.Loc.LocalizationManager.GetTranslation("CH_" + (chapter + 1) + "_DESC").Length;

        Sprite chapterPanelImage = Resources.Load<Sprite>("ChapterImages/Chapter" + (chapter + 1));

        chapterImage.sprite = chapterPanelImage;
        chapterAnimator.SetBool("open", true);
        // Clicks are blocked until StartClickable enables them, so the click that opened the panel
        // cannot close it at once.
        clickable = false;
        clickToContinue.SetActive(false);


        StartCoroutine(StartClickable());
        StartCoroutine(StartTyping());

        panelOpen = true;

    }


    public void CloseChapterPanel()
    {
        clickable = false;
        clickToContinue.SetActive(false);
        chapterAnimator.SetBool("open", false);
        panelOpen = false;

        if(PrereleaseManager.pr != null)
        {
            // Closing after chapter 5 ends the prerelease build, but only when a PrereleaseManager
            // exists.
            if( currentChapter == 5) //means he has completed his chapter
            {
                DemoUI.demo.PreReleaseOver(); //end of demo
            }
        }


    }

    public void StartChapter()
    {
        StartCoroutine(ChapterStart());

    }

    /// <summary>
    /// The half-second wait lets the close animation run before chapter 1's dialogue opens.
    /// </summary>
    public IEnumerator ChapterStart()
    {
        yield return new WaitForSeconds(0.5f);

        switch (currentChapter)
        {
            case 1:

                    GameDataManager._gm.IsFirstdialog(true); // So he doesn't jump to the second dialog automatically and finish the dialog in advance
                    // Holding Space while the panel closes skips the opening dialogue.
                    if ( ! Input.GetKey(KeyCode.Space)) { DialogueUIManager._manager.OpenDialogue("Turg/1_0", 0); } // Not if clicked through

                break;

            case 2:

                break;

            case 3:

                break;

            case 4:

                break;

            case 5:

                break;



        }


    }

    /// <summary>
    /// Clicking becomes possible 2.5 seconds after opening, even if typing is still running.
    /// </summary>
    public IEnumerator StartClickable()
    {

        yield return new WaitForSeconds(2.5f);

        clickable = true;
        clickToContinue.SetActive(true);

    }

    private void Update()
    {
        if(clickable == true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                //we close automatically the panel
                CloseChapterPanel();

            }
        }
    }

    public bool visible;
    public bool controller;

    /// <summary>
    /// Reveals one more character every 0.015 s; a 200-character text takes about 3 s, then the
    /// loop waits 1.5 s and stops.
    /// </summary>
    public IEnumerator StartTyping()
    {
 
        int totalVisibile = totalCharacters; // Get # of Visible Character in text object

        int counter = 0;

        visible = true;

        while (visible )
        {

            // The modulo keeps the count between 0 and totalVisibile, but the break below stops
            // the loop before it can wrap back to 0.
            int countVisibleCharacter = counter % (totalVisibile + 1);

            chapterText.maxVisibleCharacters = countVisibleCharacter; // How many characters should TextMeshPro display?

            // Once the last character has been revealed, wait 1.5 seconds and stop.
            if (countVisibleCharacter >= totalVisibile)
            {
                yield return new WaitForSeconds(1.5f);
                // When controller is set, the text is hidden again after it has been fully shown.
                if(controller)
                {
                    chapterText.maxVisibleCharacters = 0;
                }
                break;

            }
            
                counter += 1;

            yield return new WaitForSeconds(0.015f);

        }

    }

}
