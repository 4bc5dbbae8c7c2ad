/*
 * Keeps a single loading-screen overlay alive across scene loads. FadeIn opens it through the
 * animator's open bool and shows a random tip with a loading message; LoadingFinished then swaps
 * that message for a click prompt. After that, Update closes the screen through FadeOut on any key
 * or mouse button. finishedLoading gates the close, so input during loading is ignored, and isOpen
 * keeps LoadingFinished from acting on a closed screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class TempLoadingScreen : MonoBehaviour
{
    public static TempLoadingScreen _manager;
    public Animator loadingScreenAnimator;
    public GameObject loadingText, clickText;
    public TextMeshProUGUI tipText;
    public bool isOpen, finishedLoading;
    public List<string> tips;

    private void Awake()
    {      // If there is not already an instance of TempLoadingScreen, set it to this.
        // The first instance survives scene changes; any later copy, such as one in a freshly
        // loaded scene, destroys itself so _manager stays the original.
        if (_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            _manager = this;
        }
        //If an instace already exists, destory whatever this object is to enforce the singleton.
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Tips are appended at runtime to whatever the list already holds, giving 21 built-in entries
    /// on an otherwise empty list.
    /// </summary>
    void Start()
    {
        tips.Add("Use Ballistas and Repeating Ballistas on straight path segments with the Fixed Fire option active.");
        tips.Add("Scout towers (and Rangers towers) allow you to detect incoming enemies and hidden enemies.");
        tips.Add("Catapult towers can be easily distracted by fast enemies. Try using the Fixed Fire option.");
        tips.Add("Crossbow towers are far more resistent to fire than Guards towers. Useful if Sappers are ruining your life.");
        tips.Add("Don't build all your towers around bottlenecks. Unless they do cause area damage.");
        tips.Add("If you are often low on money, try using the cooldown ability \"Loot the Corpses\" or the Temple's \"A Coin For a Soul\". You can also skip waiting time between waves.");
        tips.Add("If you do pour Boiling Oil on and enemy and then shoot him with a Flaming Arrow, you will deal far more damage.");
        tips.Add("Don't buy resources buildings in the first few rounds, you won't need them yet.");
        tips.Add("If your towers are far away from the Headquarter, consider building a Builder's Tent.");
        tips.Add("Remember that Catapults, Cannons and Bombards are slow and don't shoot flying enemies.");
        tips.Add("Resources are produced only as long as there are enemies in map (or during the Scout phase).");
        tips.Add("You can change your Towers behavior from their own Settings menu.");
        tips.Add("Use the mouse wheel to zoom in and out, and click and drag the mouse wheel (or use WASD) to pan the view.");
        tips.Add("Use F1 to F3 to change the game speed.");
        tips.Add("Use the right mouse click to access the quick building menu.");
        tips.Add("Don't focus all your towers on bottlenecks. Unless they do cause area damage.");
        tips.Add("Upgrading a tower to the next Tier does also fully repair it. Do the math...");
        tips.Add("Your infantry doesn't deal the highest damage but can take some before dying. Make sure you have some towers supporting them.");
        tips.Add("Use \"Double Shifts\" to boost the productivity of your resources buildings for a while.");
        tips.Add("We run out of useful strategy tips but we still had to write one more, so you got this.");
        tips.Add("Endow your towers with the \"Aim High\" special ability to deal 75% more damage to flying enemies.");
    }

    /// <summary>
    /// As an iterator, its body only runs when driven, for example by StartCoroutine, and every
    /// state change happens in the first step before the single yield.
    /// </summary>
    public IEnumerator FadeIn()
    {
        finishedLoading = false;
        clickText.SetActive(false);
        loadingText.SetActive(true);
        // Random.Range with integers excludes the upper bound, so with 21 tips the index falls
        // between 0 and 20.
        tipText.text = tips[Random.Range(0, tips.Count)];
        loadingScreenAnimator.SetBool("open", true);
        isOpen = true;
        yield return null;
    }

    public void LoadingFinished()
    {
        // Calls made while the screen is closed are ignored, so a late LoadingFinished cannot show
        // the click prompt on a hidden screen.
        if (isOpen)
        {
            finishedLoading = true;
            clickText.SetActive(true);
            loadingText.SetActive(false);
        }
    }

    public void FadeOut()
    {
        finishedLoading = false;
        clickText.SetActive(false);
        loadingText.SetActive(false);
        loadingScreenAnimator.SetBool("open", false);
        isOpen = false;
    }

    void Update()
    {
        // Input.anyKey is true while any key or mouse button is held, not only on a new press.
        if (finishedLoading && Input.anyKey)
        {
            FadeOut();
        }
    }
}
