/*
 * Drives a research-queue panel that shows the tech being researched and up to five queued techs,
 * each with an icon, an estimated turn count and a cancel button, plus a detail panel for
 * whichever tech is hovered. Opening the panel, by the Return key or OpenQueue, recomputes
 * research production from provinces with owner 1, rebuilds the queue view and fills the detail
 * panel with the current research. The cancel buttons either drop the current research, promote
 * the queue head to current, or remove one queued entry; when progress would be lost a dialog asks
 * first, with ConfirmSwap and ConfirmCancel as its callbacks. Hover handling dispatches on
 * GameObject names, so scene objects must carry exactly the names in the switch cases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using UnityEngine.Events;

public class ResearchQueueUI : MonoBehaviour
{
    //SINGLETON
    private void Awake()
    {
        if (_manager == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Every Return press runs the full refresh in OpenQueue, even while the panel is already open.
    /// </summary>
    void Update()
    {
        //OPEN QUEUE
        if (Input.GetKeyDown(KeyCode.Return))
        {
            OpenQueue();
        }
    }

    public ResearchQueueManager queueManager;
    public static ResearchQueueUI _manager;
    public GameObject contentPanel;
    public Button closeButton;
    public DarkPanelManager darkPanel;
    //CURRENT RESEARCH
    public TextMeshProUGUI currentResearchName;
    public TextMeshProUGUI currentResearchDescription;
    public TextMeshProUGUI currentResearchBenefit;
    public TextMeshProUGUI currentResearchRPCost;
    public TextMeshProUGUI currentResearchProgress;
    public Image currentResearchIcon;
    /// <summary>
    /// The queued icon, time and cancel lists are parallel and indexed by queue position 0 to 4;
    /// Start and UpdateQueue index exactly five entries, so each list needs at least five elements.
    /// </summary>
    public List<Image> queuedResearchesIcons;
    public TextMeshProUGUI currentResearchTime;
    public List<TextMeshProUGUI> queuedResearchesTimes;
    public Button cancelCurrentResearchButton;
    public List<Button> cancelQueuedResearchesButtons;
    //TOTAL RESEARCH TIME
    public List<int> turnsDurations;

    /// <summary>
    /// Sum of research from provinces whose owner is 1, set by ResearchProduction and used as the
    /// divisor for every turn estimate.
    /// </summary>
    int totalResearchProduction;

    //QUEUE BUTTON
    public TextMeshProUGUI currentResearch;

    //HOVERED PANEL
    public TextMeshProUGUI researchName;
    public TextMeshProUGUI researchDescription;
    public TextMeshProUGUI researchCost;
    public Image benefitIcon;
    public TextMeshProUGUI researchBenefit;

    /// <summary>
    /// Running turn total: UpdateQueue sets it from the current research, then adds each queued
    /// tech's turns so later slots show cumulative times.
    /// </summary>
    int totalResearchTurns;

    private void Start()
    {
        //CLOSE QUEUE ON CLICK
        closeButton.onClick.AddListener(delegate { CloseQueue(); });
        //CANCEL CURRENT RESEARCH ON CLICK
        cancelCurrentResearchButton.onClick.AddListener(delegate { RemoveCurrentlyResearched(); });
        //EVENTS FOR TOOLTIPS
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(currentResearchIcon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelCurrentResearchButton.gameObject, OnPointerEnter, OnPointerExit);
        //EVENTS FOR TOOLTIPS
        for (int i = 0; i < 5; i++)
        {
            MouserPointerHandler.mph.AddMouseTracker(queuedResearchesIcons[i].gameObject, OnPointerEnter, OnPointerExit);
            MouserPointerHandler.mph.AddMouseTracker(cancelQueuedResearchesButtons[i].gameObject, OnPointerEnter, OnPointerExit);
        }
        // Each button gets its own listener with a literal index, so it removes the entry in its
        // own slot.
        cancelQueuedResearchesButtons[0].onClick.AddListener(delegate { RemoveFromQueue(0); });
        cancelQueuedResearchesButtons[1].onClick.AddListener(delegate { RemoveFromQueue(1); });
        cancelQueuedResearchesButtons[2].onClick.AddListener(delegate { RemoveFromQueue(2); });
        cancelQueuedResearchesButtons[3].onClick.AddListener(delegate { RemoveFromQueue(3); });
        cancelQueuedResearchesButtons[4].onClick.AddListener(delegate { RemoveFromQueue(4); });

        // Production is computed once before first use; OpenQueue recomputes it because province
        // ownership can change between openings.
        ResearchProduction();

        //THINGS TO DO BEFORE START
        contentPanel.transform.position = Vector2.zero;
        contentPanel.SetActive(false);
        darkPanel.Close();
    }

    /// <summary>
    /// Resets the total, then adds GetResearch for each province owned by 1; provinces yielding 4,
    /// 0 and 6 give 10.
    /// </summary>
    public void ResearchProduction()
    {
        totalResearchProduction = 0;
        foreach (Province p in GameDataManager._gm.Provinces().Values)
        {
            if (p.provinceOwner == 1)
            {
                totalResearchProduction += ProvinceAccess.pa.GetResearch(p.provinceID);
            }
        }
    }

    /// <summary>
    /// Fills the hover detail panel for tech ID; an empty ID shows placeholders, and isCurrent only
    /// decides whether the currentResearch label is shown.
    /// </summary>
    public void UpdatePanel(bool isCurrent, string ID)
    {
        //RESEARCH QUEUE UPDATING
        if (ID != "") //WHEN A TECH IS HOVERED
        {
            //NAME AND DESCRIPTION
            if (isCurrent) //CURRENT RESEARCH
            {
                currentResearch.gameObject.SetActive(true);
            }
            else //OTHER TECH
            {
                currentResearch.gameObject.SetActive(false);
            }
            researchName.text = LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].techName);
            // The translated description may contain "#A", which is replaced with the translated
            // tech name.
            researchDescription.text = LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].description).Replace("#A", LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].techName));
            //COST
            if (TechnologyManager.techCtrl.allTechs[ID].hasLevels)
            {
                researchCost.text = TechnologyManager.techCtrl.allTechs[ID].rpCosts[0].ToString();
            }
            else
            {
                researchCost.text = TechnologyManager.techCtrl.allTechs[ID].rpCost.ToString();
            }
          
            //BENEFIT
                if (TechnologyManager.techCtrl.allTechs[ID].value != -100)
                {
                    // Values strictly between -1 and 1 are shown as rounded percentages, e.g. 0.15
                    // gives "+15%" and -0.254 gives "-25%"; zero gets "+0%".
                    if (TechnologyManager.techCtrl.allTechs[ID].value < 1f && TechnologyManager.techCtrl.allTechs[ID].value > -1f)
                    {
                         if (TechnologyManager.techCtrl.allTechs[ID].value < 0f)
                        {
                        researchBenefit.text = Mathf.RoundToInt(TechnologyManager.techCtrl.allTechs[ID].value* 100f).ToString() + "%";
                        }
                        else 
                        {
                            researchBenefit.text = "+" + Mathf.RoundToInt(TechnologyManager.techCtrl.allTechs[ID].value * 100f).ToString() + "%";
                        }

                    }
                    else
                    {
                        // Larger magnitudes are shown as raw numbers, with "+" added for positive
                        // ones, e.g. 3 gives "+3"; negatives already carry their minus sign.
                        if (TechnologyManager.techCtrl.allTechs[ID].value < 0f)
                        {
                        researchBenefit.text = TechnologyManager.techCtrl.allTechs[ID].value.ToString();
                        }
                        else 
                        {
                            researchBenefit.text = "+" + TechnologyManager.techCtrl.allTechs[ID].value.ToString();
                        }
                    }
                    benefitIcon.gameObject.SetActive(true);
                    // The benefit icon is picked from TechTreeUIManager's icons by the tech's
                    // techClass.
                    benefitIcon.sprite = TechTreeUIManager._ttUI.icons[TechnologyManager.techCtrl.allTechs[ID].techClass];
                }
                else
                {
                    benefitIcon.gameObject.SetActive(false);
                    researchBenefit.text = LocalizationManager.GetTranslation("Unlock #A").Replace("#A", LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].techName));
                }
               
            
        }
        else
        {
            // With no tech, the fields show dashes and the currentResearch label stays visible.
            currentResearch.gameObject.SetActive(true);
            researchName.text = "-";
            researchDescription.text = "-";
            researchCost.text = "-";
            benefitIcon.gameObject.SetActive(false);
            researchBenefit.text = "";
        }
    }

    //RESEARCH QUEUE

    public void UpdateQueue()
    {
        // Rebuilds every icon, time label and cancel button from the current research and the
        // research queue.
        turnsDurations = new List<int>();
        
        //CURRENTLY RESEARCHED
        if (TechnologyManager.techCtrl.CurrentResearch() != "")
        {
            currentResearchIcon.gameObject.SetActive(true);
            currentResearchIcon.sprite = Resources.Load<Sprite>("Research/" + TechnologyManager.techCtrl.CurrentResearch());
            currentResearchProgress.text = TechnologyManager.techCtrl.CurrentResearchProgress() + "/" + TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost;
            //TIME
                if (totalResearchProduction > 0)
                {
                    int currentTurns = 0;
                    // Remaining turns are ceil((rpCost - progress) / production): cost 100,
                    // progress 30 and production 20 give 70 / 20 = 3.5, rounded up to 4.
                    totalResearchTurns = Mathf.CeilToInt((TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost - TechnologyManager.techCtrl.CurrentResearchProgress()) / (float)totalResearchProduction);
                    // The estimate is converted to doubled turns: in the day phase 4 becomes 4*2-1
                    // = 7, otherwise 4*2-2 = 6.
                    if (GameDataManager._gm.IsDay())
                    {
                        currentTurns = totalResearchTurns * 2 - 1;
                    }
                    else
                    {
                        currentTurns = totalResearchTurns * 2 - 2;
                    }
                    currentResearchTime.text = currentTurns + " " + LocalizationManager.GetTranslation("t.");
                    turnsDurations.Add(currentTurns);
                }
                else
                {
                    currentResearchTime.text = "-";
                }
            cancelCurrentResearchButton.gameObject.SetActive(true);
        }
        else
        {
            currentResearchIcon.gameObject.SetActive(false);
            currentResearchTime.text = "-";
            cancelCurrentResearchButton.gameObject.SetActive(false);
        }
        //QUEUE
        for (int i = 0; i < 5; i++)
        {
            // Slot i is filled only if the queue holds more than i items; ToArray lists the queue
            // front first, so slot 0 is the next tech to be researched.
            if (GameDataManager._gm.data.researchQueue.Count > i)
            {
                queuedResearchesIcons[i].sprite = Resources.Load<Sprite>("Research/" + GameDataManager._gm.data.researchQueue.ToArray()[i]);
                //TIMES
                    int queuedTurns = 0;
                    if (totalResearchProduction > 0)
                    {
                        // Each queued tech adds ceil(rpCost / production) to the running total:
                        // continuing the example, cost 50 at production 20 adds 3, giving 7 and 13
                        // turns by day.
                        totalResearchTurns += Mathf.CeilToInt((float)TechnologyManager.techCtrl.allTechs[GameDataManager._gm.data.researchQueue.ToArray()[i].ToString()].rpCost / (float)totalResearchProduction);
                        if (GameDataManager._gm.IsDay())
                        {
                            queuedTurns = totalResearchTurns * 2 - 1;
                        }
                        else
                        {
                            queuedTurns = totalResearchTurns * 2 - 2;
                        }
                        queuedResearchesTimes[i].text = queuedTurns + " " + LocalizationManager.GetTranslation("t.");
                        turnsDurations.Add(queuedTurns);
                    }
                    else
                    {
                        queuedResearchesTimes[i].text = "-";
                    }
                cancelQueuedResearchesButtons[i].gameObject.SetActive(true);
                queuedResearchesIcons[i].gameObject.SetActive(true);

            }
            else
            {
                // Empty slots hide their icon and cancel button and show a dash.
                queuedResearchesIcons[i].gameObject.SetActive(false);
                queuedResearchesTimes[i].text = "-";
                cancelQueuedResearchesButtons[i].gameObject.SetActive(false);
            }
        }
    }

    //OPEN QUEUE FROM RESEARCH BUTTON
    public void OpenQueue()
    {
        // Production must be recomputed before UpdateQueue because the turn estimates divide by
        // it; the detail panel then defaults to the current research.
        AudioController.Play("BattleReport");
        ResearchProduction();
        UpdateQueue();
        UpdatePanel(true, TechnologyManager.techCtrl.CurrentResearch());
        contentPanel.SetActive(true);
        darkPanel.Open();
    }

    //CLOSE QUEUE FROM CLOSE BUTTON
    public void CloseQueue()
    {
        AudioController.Play("UIClick");
        contentPanel.SetActive(false);
        darkPanel.Close();
        // The tooltip is hidden too, so it does not remain visible after the panel closes.
        TechTreeUIManager._ttUI.ttp.HideTooltip();
    }

    //CANCEL CURRENT RESEARCH
    public void RemoveCurrentlyResearched()
    {
        // There are four outcomes: with an empty queue the current research is dropped, otherwise
        // the queue head replaces it, and in both cases a confirmation dialog comes first when
        // progress is above zero.
        AudioController.Play("UIClick");
        //IF NOTHING IN QUEUE : CANCEL CURRENT RESEARCH
        if (GameDataManager._gm.data.researchQueue.Count <= 0)
        {
            if (TechnologyManager.techCtrl.CurrentResearchProgress() > 0)
            {
                TechTreeUIManager._ttUI.dialogBox.InitDialog("Mph, shall we really stop researching zis and lose all ze progress made so far?", ConfirmCancel);
            }
            else
            {
                TechnologyManager.techCtrl.RemoveTechFromResearch();
                currentResearchIcon.gameObject.SetActive(false);
                currentResearchTime.text = "-";
                cancelCurrentResearchButton.gameObject.SetActive(false);
            }
        }
        //ELSE : TAKE FIRST ON QUEUE AND PUT AS CURRENT
        else
        {
            if (TechnologyManager.techCtrl.CurrentResearchProgress() > 0)
            {
                TechTreeUIManager._ttUI.dialogBox.InitDialog("Mph, you're really sure we must change ze present research? 50% of ze used research points will be lost.", ConfirmSwap);
            }
            else
            {
                // Without progress the swap happens at once: the queue head is dequeued and handed
                // to TechTreeUIManager as the tech to set.
                TechTreeUIManager._ttUI.techToSetID = GameDataManager._gm.data.researchQueue.Dequeue().ToString();
                TechTreeUIManager._ttUI.ConfirmSwap(true);
                currentResearchIcon.gameObject.SetActive(true);
                currentResearchIcon.sprite = Resources.Load<Sprite>("Research/" + TechnologyManager.techCtrl.CurrentResearch());
                // This label gets the undoubled turn count, but the UpdateQueue call at the end of
                // this method rewrites the time labels.
                currentResearchTime.text = Mathf.CeilToInt((TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost - TechnologyManager.techCtrl.CurrentResearchProgress()) / (float)totalResearchProduction).ToString() + " " + LocalizationManager.GetTranslation("t.");
                cancelCurrentResearchButton.gameObject.SetActive(true);
            }
        }
        // This runs in every case, including while a dialog is still waiting, so until the user
        // answers the view shows the unchanged state.
        TechTreeUIManager._ttUI.ttp.HideTooltip();
        UpdateQueue();
    }
    //REMOVE FROM QUEUE IF CANCEL BUTTON PRESSED
    public void RemoveFromQueue(int index)
    {
        // The halo is turned off before DequeueAsset, because after removal this index refers to a
        // different tech; the index is valid only for a filled slot.
        TechTreeUIManager._ttUI.techElements[GameDataManager._gm.data.researchQueue.ToArray()[index]].UpdateHalo(false);
        TechTreeUIManager._ttUI.ttp.HideTooltip();
        queueManager.DequeueAsset(index);
        UpdateQueue();
        AudioController.Play("UIClick");
    }
    /// <summary>
    /// Dialog callback for swapping the current research; a false answer changes nothing.
    /// </summary>
    public void ConfirmSwap(bool confirm)
    {
        if (confirm)
        {
            // The old current tech's halo must be cleared before ConfirmSwap, since
            // CurrentResearch returns the new tech afterwards.
            TechTreeUIManager._ttUI.techElements[TechnologyManager.techCtrl.CurrentResearch()].UpdateHalo(false);
            TechTreeUIManager._ttUI.techToSetID = GameDataManager._gm.data.researchQueue.Dequeue().ToString();
            TechTreeUIManager._ttUI.ConfirmSwap(true);
            currentResearchIcon.gameObject.SetActive(true);
            currentResearchIcon.sprite = Resources.Load<Sprite>("Research/" + TechnologyManager.techCtrl.CurrentResearch());
            currentResearchTime.text = Mathf.CeilToInt((TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].rpCost - TechnologyManager.techCtrl.CurrentResearchProgress()) / (float)totalResearchProduction).ToString() + " " + LocalizationManager.GetTranslation("t.");
            cancelCurrentResearchButton.gameObject.SetActive(true);

            // After the swap, the stored research points label is refreshed and the new current
            // tech gets its halo.
            TechTreeUIManager._ttUI.rpStored.text = TechnologyManager.techCtrl.ResearchPointsStorage().ToString();
            TechTreeUIManager._ttUI.techElements[TechnologyManager.techCtrl.CurrentResearch()].UpdateHalo(true);
            UpdateQueue();
        }
    }
    /// <summary>
    /// Dialog callback for dropping the current research while the queue is empty; a false answer
    /// changes nothing.
    /// </summary>
    public void ConfirmCancel(bool confirm)
    {
        if (confirm)
        {
            // The halo is cleared while CurrentResearch still returns the tech being dropped.
            TechTreeUIManager._ttUI.techElements[TechnologyManager.techCtrl.CurrentResearch()].UpdateHalo(false);
            TechnologyManager.techCtrl.RemoveTechFromResearch();
            currentResearchIcon.gameObject.SetActive(false);
            currentResearchTime.text = "-";
            cancelCurrentResearchButton.gameObject.SetActive(false);

            // The tech tree's researching indicator and progress bar are reset, and the detail
            // panel falls back to dashes.
            TechTreeUIManager._ttUI.researchingTech.gameObject.SetActive(false);
            TechTreeUIManager._ttUI.researchingProgress.fillAmount = 0;
            TechTreeUIManager._ttUI.rpStored.text = TechnologyManager.techCtrl.ResearchPointsStorage().ToString();
            UpdatePanel(true, "");
        }
    }

    /// <summary>
    /// Shows the tech's techName key as a tooltip; for the current slot the ID is ignored and
    /// CurrentResearch is read, then the detail panel is refilled.
    /// </summary>
    public void HoveredTech(bool isCurrent, string ID)
    {
        if (isCurrent)
        {
            TechTreeUIManager._ttUI.ttp.SetTooltip(TechnologyManager.techCtrl.allTechs[TechnologyManager.techCtrl.CurrentResearch()].techName);
        }
        else
        {
            TechTreeUIManager._ttUI.ttp.SetTooltip(TechnologyManager.techCtrl.allTechs[ID].techName);
        }
        UpdatePanel(isCurrent, ID);
    }
    /// <summary>
    /// Leaving a queued icon restores the detail panel to the current research; leaving the current
    /// icon changes nothing, since the panel already shows it.
    /// </summary>
    public void LeaveTech(bool isCurrent)
    {
        if (!isCurrent)
        {
            UpdatePanel(true, TechnologyManager.techCtrl.CurrentResearch());
        }
    }

    //When the mouse hovers a tooltip enabled button
    public void OnPointerEnter(GameObject hovered)
    {
        // Dispatches on the hovered object's name; TechIcon_n reads the nth queue entry, so it
        // relies on slot n being filled.
        switch (hovered.name)
        {
            case "TechIcon_Current":
                HoveredTech(true, TechnologyManager.techCtrl.CurrentResearch());
                break;
            case "TechIcon_0":
                HoveredTech(false, GameDataManager._gm.data.researchQueue.ToArray()[0].ToString());
                break;
            case "TechIcon_1":
                HoveredTech(false, GameDataManager._gm.data.researchQueue.ToArray()[1].ToString());
                break;
            case "TechIcon_2":
                HoveredTech(false, GameDataManager._gm.data.researchQueue.ToArray()[2].ToString());
                break;
            case "TechIcon_3":
                HoveredTech(false, GameDataManager._gm.data.researchQueue.ToArray()[3].ToString());
                break;
            case "TechIcon_4":
                HoveredTech(false, GameDataManager._gm.data.researchQueue.ToArray()[4].ToString());
                break;
            // Every cancel button shares the same tooltip text.
            case "CancelResearch_Current":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Remove from Research Queue");
                break;
            case "CancelResearch_0":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Remove from Research Queue");
                break;
            case "CancelResearch_1":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Remove from Research Queue");
                break;
            case "CancelResearch_2":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Remove from Research Queue");
                break;
            case "CancelResearch_3":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Remove from Research Queue");
                break;
            case "CancelResearch_4":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Remove from Research Queue");
                break;
            case "CloseButton":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Close");
                break;
        }
    }
    /// <summary>
    /// Only the tech icons restore the detail panel on exit.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "TechIcon_Current":
                LeaveTech(true);
                break;
            case "TechIcon_0":
                LeaveTech(false);
                break;
            case "TechIcon_1":
                LeaveTech(false);
                break;
            case "TechIcon_2":
                LeaveTech(false);
                break;
            case "TechIcon_3":
                LeaveTech(false);
                break;
            case "TechIcon_4":
                LeaveTech(false);
                break;
        }
        // The tooltip is hidden for every tracked object that the pointer leaves, including ones
        // with no case.
        TechTreeUIManager._ttUI.ttp.HideTooltip();
    }
}
