/*
 * Shows one news item in a list. InitNewsElement copies a News object's fields, picks the category
 * icon, and decides whether the province row and go-to button appear. It also sets openProvince,
 * which GoToProvince and the button tooltip read later. Start registers hover callbacks on the
 * icon and button through MouserPointerHandler.mph and sends button clicks to GoToProvince.
 * Activate and Deactivate switch the GameObject and isActive together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NewsElement : MonoBehaviour
{
    public bool isActive;

    // Associated UI objects
    public Image categoryIcon;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI provinceText;
    public Button goToProvince;

    // Associated News
    public bool global;
    public int province;
    public int category;
    public RebelliousEvent rebEv;
    public RandomEvent ranEv;

    // For the tooltip
    public string newsText;

    /// <summary>
    /// Every path in InitNewsElement sets this. When true, clicks open a province panel. When
    /// false, they open the random event panel for ranEv.
    /// </summary>
    private bool openProvince = true;

    /// <summary>
    /// Runs after Awake, so MouserPointerHandler.mph is expected to be set by then.
    /// </summary>
    void Start()
    {
        // For tooltip
        MouserPointerHandler.mph.AddMouseTracker(categoryIcon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(goToProvince.gameObject, OnPointerEnter, OnPointerExit);

        // ON CLICK FOR THE GO TO PROVINCE
        goToProvince.onClick.AddListener(() => {
            GoToProvince();
        });
    }

    public void Activate()
    {
        this.gameObject.SetActive(true);
        isActive = true;
    }

    public void Deactivate()
    {
        this.gameObject.SetActive(false);
        isActive = false;
    }

    public void InitNewsElement(News element)
    {
        // Set its data
        newsText = element.newsText;
        global = element.global;
        province = element.province;
        rebEv = element.rebEv;
        ranEv = element.ranEv;
        category = element.category;

        // UI Elements
        titleText.text = I2.Loc.LocalizationManager.GetTranslation(element.newsTitle);
       

        // Random events take their icon from ranEv.positive: 0 negative, 1 positive, 2 mixed. Any
        // other value leaves the current sprite in place. Other news uses newsIcons indexed by
        // category.
        if(ranEv != null)
        {
            switch (ranEv.positive)
            {
                case 0:
                    categoryIcon.sprite = Ico._i.randomEvents[RandomEventType.NEGATIVE];
                    break;

                case 1:
                    categoryIcon.sprite = Ico._i.randomEvents[RandomEventType.POSITIVE];
                    break;

                case 2:
                    categoryIcon.sprite = Ico._i.randomEvents[RandomEventType.MIXED];
                    break;
                default:
                    break;
            }

            
            if (global)
            {
                // Disable province text and toggle button
                provinceText.transform.parent.gameObject.SetActive(false);
                goToProvince.gameObject.SetActive(false);
                openProvince = false;
            }
            else
            {
                // Show province text
                provinceText.transform.parent.gameObject.SetActive(true);
                // With several affected provinces and random expansion, there is no single
                // province to go to. So the row lists names and the button is hidden. With another
                // expansion method, only the current province is shown and can be opened.
                if (ranEv.effectiveAffectedProvinces > 1)
                {
                    if(ranEv.expansionMethod == (int)ExpansionMethods.Random)
                    {
                        string provinces = "";
                        for (int i = 0; i < 2; i++)
                        {
                            if (i == 1)
                            {
                                provinces += ", " + I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(ranEv.provincesAffected[i]));
                            }
                            else
                            {
                                provinces += I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(ranEv.provincesAffected[i]));

                            }
                        }

                        // This reads the first two entries of provincesAffected, so it expects at
                        // least two ids. Example: with 5 affected provinces the text becomes "A,
                        // B,... (3)", where 3 is 5 minus the two names shown.
                        provinceText.text = provinces + ",... (" + (ranEv.effectiveAffectedProvinces - 2) + ")";

                        // Hide the toggle button
                        goToProvince.gameObject.SetActive(false);
                        openProvince = false;
                    }
                    else
                    {
                        provinceText.text = I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(ranEv.currentProvince));
                        goToProvince.gameObject.SetActive(true);
                        openProvince = true;
                    }  
                }
                else if(ranEv.effectiveAffectedProvinces == 1)
                {
                    provinceText.text = I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(ranEv.currentProvince));
                    goToProvince.gameObject.SetActive(true);
                    openProvince = true;
                }
                else
                {
                    // Hide the province text
                    provinceText.transform.parent.gameObject.SetActive(false);
                    // With no affected province, the name row is hidden but the button stays
                    // visible. openProvince is false, so a click opens the random event panel.
                    goToProvince.gameObject.SetActive(true);
                    openProvince = false;
                }                   
            }
        }
        else
        {
            // Show category icon
            categoryIcon.sprite = Ico._i.newsIcons[category].Value;
            // A province of -1 means the news has no location, so the row and button are hidden.
            if(element.province != -1)
            {
                provinceText.transform.parent.gameObject.SetActive(true);
                goToProvince.gameObject.SetActive(true);
                openProvince = true;

                // Find its name 
                provinceText.text = I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(element.province));
            }
            else
            {
                provinceText.transform.parent.gameObject.SetActive(false);
                goToProvince.gameObject.SetActive(false);
                openProvince = false;
            }
        }
    }

    public void GoToProvince()
    {
        if (openProvince)
        {
            // Player provinces open the player's province GUI. Any other province opens the
            // generic province panel.
            if (GameDataManager._gm.IsPlayerProvince(province))
            {
                TacticalGUIManager.tgm.provinceGUI.OpenPanel(province);

            }
            else
            {
                TacticalGUIManager.tgm.provincePanelUI.OpenPanel(province);
            }
        }
        else
        {
            TacticalGUIManager.tgm.randomEventGUI.OpenPanel(ranEv);
        }
    }

    // TOOLTIP TRIGGERS
    public void OnPointerEnter(GameObject hovered)
    {
        // The tooltip is chosen by the hovered GameObject's name, so the icon and button objects
        // must be named "Category" and "GoToProvince". Other names show nothing.
        switch (hovered.name)
        {
            case "Category":
                TacticalGUIManager.tgm.mmttp.SetTooltip(newsText);
                break;

            case "GoToProvince":

                // Check if it is a rand event, and take that into account
                if(!openProvince && ranEv != null)
                {
                    // The button tooltip names the event when the click will open the event panel.
                    // Otherwise it names the province.
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Open #A", ranEv.name);

                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Go to #A", ProvinceAccess.pa.GetName(province));
                }
                
                break;

            default:
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        // Leaving either tracked object hides the shared tooltip, whichever one was hovered.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        }
}
