/*
 * Represents one technology button in the arcade tree. Start finds the button and halo children,
 * records the position that arrows are drawn from, and calls UpdateElement. UpdateElement decodes
 * category, type, stat and tier from the first four digits of ID, registers the element with
 * TechTreeArcadeUIManager, and sets the halo and availability from ArcadeTechManager. A click
 * opens the details panel through the UI manager, and the panel calls ActivateHalo after research.
 * Hover shows a name tooltip or, when the tier is locked in arcade or sandbox mode, an unlock
 * hint.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArcadeTechElement : MonoBehaviour
{
    /////// DESCRIPTORS
    // ID reference
    public string ID;
    // Direct script assign
    public int category;
    public int stat;
    public int tier;
    public int type;

    /////// GAMEOBJECTS
    // Children
    public GameObject starsContainer;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public Button thisButton;
    public Image buttonHalo;

    // Element that must be researched before
    public bool available = true;
    /// <summary>
    /// LinesDrawer uses this single successor only when nextOnesInLine is empty.
    /// </summary>
    public ArcadeTechElement nextInLine;
    /// <summary>
    /// LinesDrawer draws one arrow to each successor in this list.
    /// </summary>
    public List<ArcadeTechElement> nextOnesInLine;

    // Position in the UI layout
    public Vector3 layoutPosition;

    // Bool to check if lower tier has been unlocked
    public bool previousTierUnlockAchieved;

    // Start is called before the first frame update
    void Start()
    {     
        // Iterating a Transform visits its direct children; the button and halo are found by exact
        // GameObject name.
        foreach(Transform child in GetComponentInChildren<Transform>())
        {          
            if(child.gameObject.name == "TechnologyButton")
            {
                thisButton = child.gameObject.GetComponent<Button>();
            }
            else if(child.gameObject.name == "ResearchedHalo")
            {
                buttonHalo = child.gameObject.GetComponent<Image>();            
            }
        }
        // Captured once in Start; LinesDrawer draws arrows between these positions.
        layoutPosition = transform.position;
        UpdateElement();

        MouserPointerHandler.mph.AddMouseTracker(thisButton.gameObject, OnPointerEnter, OnPointerExit);
        thisButton.onClick.AddListener(() => ClickOnTech());
    }

    /// <summary>
    /// Can be rerun through UpdateArcadeTechElements to refresh state; the ContainsKey checks stop
    /// repeated runs from adding duplicates.
    /// </summary>
    public void UpdateElement()
    {
        try
        {
            // ID digits map by position: "1023" gives category 1, type 0, stat 2 and tier 3.
            category = int.Parse(ID[0].ToString());
            type = int.Parse(ID[1].ToString());
            stat = int.Parse(ID[2].ToString());
            tier = int.Parse(ID[3].ToString());

            if (starsContainer != null)
            {
                starsContainer.SetActive(false);
            }

            // allTechElements only holds categories 0 to 2, so any other category digit throws
            // here and lands in the catch.
            if (!TechTreeArcadeUIManager._ttUI.allTechElements[category].ContainsKey(ID))
            {
                TechTreeArcadeUIManager._ttUI.allTechElements[category].Add(ID, this);
            }

            if (!TechTreeArcadeUIManager._ttUI.techElements.ContainsKey(ID))
            {
                TechTreeArcadeUIManager._ttUI.techElements.Add(ID, this);
            }

            if (ArcadeTechManager._atm != null)
            {
                if (ArcadeTechManager._atm.IsResearched(ID))
                {
                    // Normal techs, no levels
                    if (!ArcadeTechManager._atm.allTechs[ID].hasLevels)
                    {
                        // A random sprite from tickedHalos is picked on each refresh.
                        buttonHalo.sprite = TechTreeArcadeUIManager._ttUI.tickedHalos[Random.Range(0, TechTreeArcadeUIManager._ttUI.tickedHalos.Count)];
                        buttonHalo.gameObject.SetActive(true);
                        buttonHalo.color = new Color(1f, 1f, 1f, 1f);
                    }
                    // Tech with possible upgrades, researched only show on level 3
                    else
                    {
                        // Levelled techs show the halo only once they reach level 3.
                        if (ArcadeTechManager._atm.CurrentTowerAbilityLevel(ID) == 3)
                        {
                            buttonHalo.gameObject.SetActive(true);
                            buttonHalo.color = new Color(1f, 1f, 1f, 1f);
                        }
                        else
                        {
                            buttonHalo.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    buttonHalo.gameObject.SetActive(false);
                }

                // Unlock new tiers or set this tech but cannot be reserched
                if (ArcadeTechManager._atm.UnlockedTier(category) >= tier)
                {                 
                    // Clearing the material and tint restores the normal look that the locked
                    // branch replaces.
                    thisButton.image.material = null;
                    previousTierUnlockAchieved = true;

                    available = true;
                    thisButton.enabled = true;

                    thisButton.image.color = Color.white;
                }
                else
                {
                    previousTierUnlockAchieved = false;
                    available = false;
                    thisButton.enabled = false;

                    // Locked tiers get techsMaterials[1] and a fixed tint, and the disabled Button
                    // ignores clicks.
                    thisButton.image.material = TechTreeArcadeUIManager._ttUI.techsMaterials[1];
                    thisButton.image.color = new Color32(188, 136, 25, 255);                  
                }
            }

        }
        catch (System.Exception e)
        {
            // A failure is only logged, and the remaining steps are skipped for this element.
            Debug.Log(e);
        }
    }

    private void ClickOnTech()
    {
        AudioController.Play("UIClick");
        TechTreeArcadeUIManager._ttUI.OpenTechDetails(ID);
    }

    /// <summary>
    /// Called by the details panel after research; it picks a random ticked sprite, as the
    /// researched branch of UpdateElement does.
    /// </summary>
    public void ActivateHalo()
    {
        buttonHalo.sprite = TechTreeArcadeUIManager._ttUI.tickedHalos[Random.Range(0, TechTreeArcadeUIManager._ttUI.tickedHalos.Count)];
        buttonHalo.gameObject.SetActive(true);
        buttonHalo.color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // available mirrors the tier check in UpdateElement.
        if (available)
        {
            TechTreeArcadeUIManager._ttUI.ttp.SetTooltip(new string[] { ArcadeTechManager._atm.allTechs[ID].techName, "(Click for details)" }, new bool[] { true, true });
        }
        else
        {
            // A locked element shows no tooltip outside arcade or sandbox mode, or when
            // GlobalGameManager is absent.
            if (GlobalGameManager._manager != null)
            {
                if (GlobalGameManager._manager.isArcade || GlobalGameManager._manager.isSandbox)
                {                 
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip(new string[] { ArcadeTechManager._atm.allTechs[ID].techName, "(Unlock first the previous tier with at least two core technologies)" }, new bool[] { true, true });
                }
            }
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        TechTreeArcadeUIManager._ttUI.ttp.HideTooltip();
    }
}
