/*
 * Lists game news in a panel, filtered by seven category toggles and a show-all toggle. Start
 * registers this manager with TacticalGUIManager, wires each button's click and hover callbacks,
 * and fills a pool of news elements, which must exist before OpenPanel, RefreshNews or ClearNews
 * run. Each toggle flips visibility flags, then RefreshCategories syncs the button animators and
 * RefreshNews clears the pool and refills one element per visible news entry. Hover callbacks
 * build tooltip text from the same flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; // Required when Using UI elements.
using UnityEngine.UI.Extensions;
using System;
using DG.Tweening;
using Michsky.UI.ModernUIPack;

public class NewsPanelManager : MonoBehaviour
{
    public Scrollbar bar;
    public Button closePanel;
    public Animator closeButtonAnimator;
    public Button foodNews;
    public Animator foodAnimator;
    public Button rebelliousNews;
    public Animator rebelliousAnimator;
    public Button happinessNews;
    public Animator happinessAnimator;
    public Button militaryNews;
    public Animator militaryAnimator;
    public Button settlementNews;
    public Animator settlementAnimator;
    public Button randomEventNews;
    public Animator randomEventsAnimator;
    public Button researchNews;
    public Animator researchAnimator;
    public Button showAll;
    public Animator showAllAnimator;
    public RectTransform newsPanel;
    public Animator panelAnimator;
    /// <summary>
    /// Set by ClearNews to the number of pooled elements it deactivated, not to the number of news
    /// shown; e.g. 6 spawned plus 2 added later gives 8.
    /// </summary>
    public int oldNumberOfNews;
    public GameObject newsPrefab;
    /// <summary>
    /// Created in SpawnNewsElements and grown by GetNewsElement; nothing here removes elements from
    /// it.
    /// </summary>
    public List<NewsElement> newsElements;
    /// <summary>
    /// The visibility flags start true, so every category shows on first open. The category index
    /// used by Start, ToggleCategory and RefreshNews is 0 food, 1 rebellious, 2 happiness, 3
    /// military, 4 settlements, 5 random event, 6 research.
    /// </summary>
    bool foodVisible = true;
    bool rebelliousVisible = true;
    bool happinessVisible = true;
    bool militaryVisible = true;
    bool settlementsVisible = true;
    bool randomEventVisible = true;
    bool researchVisible = true;
    /// <summary>
    /// Set only by ToggleViewAll; toggling a single category leaves it unchanged.
    /// </summary>
    bool showAllVisible = true;

    public void SpawnNewsElements()
    {
        newsElements = new List<NewsElement>();
        for (int i = 0; i < 6; i++)//news panel will always have 6, so spawn a new one for each one you want, then turn them off.
        {
            GameObject temp = Instantiate(newsPrefab);
            newsElements.Add(temp.GetComponent<NewsElement>());
            // SetParent keeps the world transform by default, so local position and scale are
            // reset afterwards to put each element at the panel origin at unit scale.
            temp.transform.SetParent(newsPanel.transform);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            temp.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first pooled element whose isActive is false. If none is free, it instantiates
    /// one more, sets it up the same way as SpawnNewsElements and adds it to the pool before
    /// returning it inactive.
    /// </summary>
    public NewsElement GetNewsElement()//find an available element in the pool
    {    
        foreach(NewsElement element in newsElements)
        {
            if(!element.isActive)
                return element;
        }    
        GameObject getAnother = Instantiate(newsPrefab);
        NewsElement newElement = getAnother.GetComponent<NewsElement>();
        newsElements.Add(newElement);
        getAnother.transform.SetParent(newsPanel.transform);
        getAnother.transform.localPosition = Vector3.zero;
        getAnother.transform.localScale = Vector3.one;
        getAnother.SetActive(false);
        return newElement;//if the pool is full, spawn a new one and add it to the pool
    }

    void Start()
    {
        // Reads the TacticalGUIManager.tgm and MouserPointerHandler.mph statics, so both must be
        // set before this Start runs.
        TacticalGUIManager.tgm.newsUI = this;

        closePanel.onClick.AddListener(() => ClosePanel());
        MouserPointerHandler.mph.AddMouseTracker(closePanel.gameObject, OnPointerEnter, OnPointerExit);

        // The index passed here must match the cases in ToggleCategory and RefreshNews.
        foodNews.onClick.AddListener(() => ToggleCategory(0));
        MouserPointerHandler.mph.AddMouseTracker(foodNews.gameObject, OnPointerEnter, OnPointerExit);

        rebelliousNews.onClick.AddListener(() => ToggleCategory(1));
        MouserPointerHandler.mph.AddMouseTracker(rebelliousNews.gameObject, OnPointerEnter, OnPointerExit);

        happinessNews.onClick.AddListener(() => ToggleCategory(2));
        MouserPointerHandler.mph.AddMouseTracker(happinessNews.gameObject, OnPointerEnter, OnPointerExit);

        militaryNews.onClick.AddListener(() => ToggleCategory(3));
        MouserPointerHandler.mph.AddMouseTracker(militaryNews.gameObject, OnPointerEnter, OnPointerExit);

        settlementNews.onClick.AddListener(() => ToggleCategory(4));
        MouserPointerHandler.mph.AddMouseTracker(settlementNews.gameObject, OnPointerEnter, OnPointerExit);

        randomEventNews.onClick.AddListener(() => ToggleCategory(5));
        MouserPointerHandler.mph.AddMouseTracker(randomEventNews.gameObject, OnPointerEnter, OnPointerExit);

        researchNews.onClick.AddListener(() => ToggleCategory(6));
        MouserPointerHandler.mph.AddMouseTracker(researchNews.gameObject, OnPointerEnter, OnPointerExit);

        showAll.onClick.AddListener(() => ToggleViewAll());
        MouserPointerHandler.mph.AddMouseTracker(showAll.gameObject, OnPointerEnter, OnPointerExit);

        // The pool is filled last, so OpenPanel or RefreshNews called before Start would meet a
        // null newsElements list.
        SpawnNewsElements();
    }

    /// <summary>
    /// Marks the panel open on TacticalGUIManager, turns off the news blinking, rebuilds the list,
    /// starts the opening animation, then re-applies every button state through the coroutine.
    /// </summary>
    public void OpenPanel()
    {
        TacticalGUIManager.tgm.newsUIOpen = true;
        TacticalGUIManager.tgm.BlinkingNews(false);
        RefreshNews();
        panelAnimator.SetBool("opening", true);
        StartCoroutine(UpdateAllCategories());
    }

    /// <summary>
    /// Sets the show-all flag and all seven category flags to the opposite of the current show-all
    /// flag, so mixed states collapse: with only food hidden and showAllVisible still true, one
    /// click hides every category.
    /// </summary>
    public void ToggleViewAll()
    {
        if(showAllVisible)
        {
            showAllVisible = false;
            foodVisible = false;
            rebelliousVisible = false;
            happinessVisible = false;
            militaryVisible = false;
            settlementsVisible = false;
            randomEventVisible = false;
            researchVisible = false;
            showAllAnimator.SetBool("deactivate", true);
        }
        else
        {
            showAllVisible = true;
            foodVisible = true;
            rebelliousVisible = true;
            happinessVisible = true;
            militaryVisible = true;
            settlementsVisible = true;
            randomEventVisible = true;
            researchVisible = true;
            showAllAnimator.SetBool("deactivate", false);
        }
        // Passing the show-all button updates its tooltip between hide and show while the pointer
        // is still over it.
        OnPointerEnter(showAll.gameObject);
        // RefreshCategories does not touch showAllAnimator, which is why it is set directly above.
        RefreshCategories();
        RefreshNews();
    }

    /// <summary>
    /// Waits 0.1 seconds, then sets every button animator's "deactivate" bool to the inverse of its
    /// flag, including show-all, unlike RefreshCategories.
    /// </summary>
    public IEnumerator UpdateAllCategories()
    {
        yield return new WaitForSeconds(0.1f);
        showAllAnimator.SetBool("deactivate", !showAllVisible);
        foodAnimator.SetBool("deactivate", !foodVisible);
        rebelliousAnimator.SetBool("deactivate", !rebelliousVisible);
        happinessAnimator.SetBool("deactivate", !happinessVisible);
        militaryAnimator.SetBool("deactivate", !militaryVisible);
        settlementAnimator.SetBool("deactivate", !settlementsVisible);
        randomEventsAnimator.SetBool("deactivate", !randomEventVisible);
        researchAnimator.SetBool("deactivate", !researchVisible);
    }

    /// <summary>
    /// Clears the pool, then for each entry from GameDataManager._gm.GetNews() maps its Key to a
    /// category flag and fills and activates a pooled element when that flag is true. A key outside
    /// 0 to 6 leaves shouldShow false, so that entry never shows.
    /// </summary>
    public void RefreshNews()
    {
        ClearNews();
        int select = 0;
        foreach(KeyValuePairIntNews news in GameDataManager._gm.GetNews())
        {
            bool shouldShow = false;
            switch(news.Key)
            {
                case 0: shouldShow = foodVisible;break;
                case 1: shouldShow = rebelliousVisible;break;
                case 2: shouldShow = happinessVisible;break;
                case 3: shouldShow = militaryVisible;break;
                case 4: shouldShow = settlementsVisible;break;
                case 5: shouldShow = randomEventVisible;break;
                case 6: shouldShow = researchVisible;break;
            }

            if(shouldShow)
            {
                NewsElement element = GetNewsElement();
                element.InitNewsElement(news.Value);
                element.Activate();
                select++;
            }           
        }
        newsPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivates every pooled element regardless of its state, hides the panel until RefreshNews
    /// shows it again, and resets the scrollbar value to 0.
    /// </summary>
    public void ClearNews()
    {
        oldNumberOfNews = 0;
        foreach(NewsElement element in newsElements)
        {
            element.Deactivate();
            oldNumberOfNews++;
        }
        newsPanel.gameObject.SetActive(false);
        bar.value = 0;
    }

    /// <summary>
    /// Only clears the open flag and the animator bool; pooled elements keep their content until
    /// the next RefreshNews.
    /// </summary>
    public void ClosePanel()
    {
        TacticalGUIManager.tgm.newsUIOpen = false;
        panelAnimator.SetBool("opening", false);
    }

    /// <summary>
    /// Sets each category animator's "deactivate" bool to the inverse of its flag; the show-all
    /// button is left as it is.
    /// </summary>
    public void RefreshCategories()
    {
        if(foodVisible)
            foodAnimator.SetBool("deactivate", false);
        else
            foodAnimator.SetBool("deactivate", true);
        if(rebelliousVisible)
            rebelliousAnimator.SetBool("deactivate", false);
        else
            rebelliousAnimator.SetBool("deactivate", true);
        if(happinessVisible)
            happinessAnimator.SetBool("deactivate", false);
        else
            happinessAnimator.SetBool("deactivate", true);
        if(militaryVisible)
            militaryAnimator.SetBool("deactivate", false);
        else
            militaryAnimator.SetBool("deactivate", true);
        if(settlementsVisible)
            settlementAnimator.SetBool("deactivate", false);
        else
            settlementAnimator.SetBool("deactivate", true);
        if(randomEventVisible)
            randomEventsAnimator.SetBool("deactivate", false);
        else
            randomEventsAnimator.SetBool("deactivate", true);
        if(researchVisible)
            researchAnimator.SetBool("deactivate", false);
        else
            researchAnimator.SetBool("deactivate", true);
    }

    /// <summary>
    /// Flips one category flag and updates that button's tooltip; an index outside 0 to 6 matches
    /// no case, yet categories and news are still refreshed.
    /// </summary>
    public void ToggleCategory(int cat)
    {
        switch(cat)
        {
            case 0: 
                foodVisible = !foodVisible;
                OnPointerEnter(foodNews.gameObject);
                break;
            case 1: 
                rebelliousVisible = !rebelliousVisible;
                OnPointerEnter(rebelliousNews.gameObject);
                break;
            case 2: 
                happinessVisible = !happinessVisible;
                OnPointerEnter(happinessNews.gameObject);
                break;
            case 3: 
                militaryVisible = !militaryVisible;
                OnPointerEnter(militaryNews.gameObject);
                break;
            case 4: 
                settlementsVisible = !settlementsVisible;
                OnPointerEnter(settlementNews.gameObject);
                break;
            case 5: 
                randomEventVisible = !randomEventVisible;
                OnPointerEnter(randomEventNews.gameObject);
                break;
            case 6: 
                researchVisible = !researchVisible;
                OnPointerEnter(researchNews.gameObject);
                break;
        }       
        RefreshCategories();
        RefreshNews();
    }


    // This function is called when the mouse enters the GUI element
    public void OnPointerEnter(GameObject hovered)
    {
        // Dispatches on the GameObject name, so the button objects must be named exactly as these
        // cases; any other name sets no tooltip. "Authority" reads the happiness flag and its
        // tooltip says "Social".
        switch (hovered.name) {

        case "Food":
            if(foodVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Food news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Food news");
            break;
        case "Rebellion":
            if(rebelliousVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Rebellion news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Rebellion news");
            break;
        case "Authority":
            if(happinessVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Social news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Social news");
            break;
        case "Research":
            if(researchVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Research news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Research news");
            break;
        case "Settlements":
            if(settlementsVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Settlements news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Settlements news");
            break;
        case "Military":
            if(militaryVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Military news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Military news");
            break;
        case "RandomEvents":
            if(randomEventVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Random Events news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show Random Events news");
            break;
        case "ShowAll":
            if(showAllVisible)
                TacticalGUIManager.tgm.mmttp.SetTooltip("Hide all news");
            else
                TacticalGUIManager.tgm.mmttp.SetTooltip("Show all news");
            break;
        case "CloseButton":
            TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
            closeButtonAnimator.SetBool("mouseOver", true);
            break;
        }
    }
    public void OnPointerExit(GameObject hovered)
    {
        // Hides the tooltip for every tracked button; only the close button has an animator state
        // to reset.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        if(hovered.name == "CloseButton")
            closeButtonAnimator.SetBool("mouseOver", false);
    }
}
