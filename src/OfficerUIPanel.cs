/*
 * Drives the officer detail panel on the tactical map. OpenPanel fills it from one Officer: names,
 * motto, star bars, faction, rank and trait rows. It switches between a hiring layout and a
 * management layout. Each button opens the shared dialog box, and its Confirm callback acts
 * through the officer manager, then either reopens the panel to redraw it or closes it. Flags set
 * in OpenPanel, plus the closing flag, are read later by the hover handler to choose tooltip text.
 * Trait descriptions are toggled through ToggleTrait, OpenTrait and CloseTrait, which share
 * traitOpen and openTrait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using I2.Loc;

/// <summary>
/// Start and OpenPanel use every public reference below without a null check, so each one must be
/// set before the object starts.
/// </summary>
public class OfficerUIPanel : MonoBehaviour
{
	public Button closeButton;
	public Button goToProvinceButton;
	public Button hireButton;
	public Button fireButton;
	public Button executeButton;
	public Button bribeButton;
	public Button investigateButton;

	public Button prioritiesQueuesButton;

	//Main UI
	public Image faction;
	public Image rank;
	public TextMeshProUGUI officerName;
	public TextMeshProUGUI hiringCost;
	public TextMeshProUGUI motto;
	public RectTransform provinceHUD;
	public TextMeshProUGUI province;

	//Skillbars
	public RectTransform damage;
	public RectTransform range;
	public RectTransform fireRate;
	public RectTransform moral;
	/// <summary>
	/// OpenPanel indexes each star list from 0 to 4, so each list needs at least five entries, and
	/// each entry needs an Image component.
	/// </summary>
	public List<RectTransform> damageStars;
	public List<RectTransform> rangeStars;
	public List<RectTransform> fireRateStars;
	public List<RectTransform> moralStars;

	public RectTransform military;
	public RectTransform social;
	public RectTransform economy;
	public RectTransform loyalty;
	public List<RectTransform> militaryStars;
	public List<RectTransform> socialStars;
	public List<RectTransform> economyStars;
	public List<RectTransform> loyaltyStars;

	/// <summary>
	/// Shown in place of the loyalty stars while the officer's loyalty is not revealed.
	/// </summary>
	public Image loyaltyUnknownMarker;

	/// <summary>
	/// Set by OpenPanel and read by every button and tooltip handler, so those handlers assume
	/// OpenPanel has already run.
	/// </summary>
	public Officer officer;
	public Sprite starFull;
    public Sprite starEmpty;

    //traits lists
    public List<TraitUIElement> traitsElements;
    /// <summary>
    /// Pool of modifier rows filled by position in OpenTrait; it needs at least as many rows as the
    /// largest modifier list of any feat.
    /// </summary>
    public List<TraitModifierUIElement> modifiersElements;
    public RectTransform traitsScrollPanel;

    public Animator thisAnimator;

	public DarkPanelManager darkenPanel;

	public Button nextOfficer;
	public Button previousOfficer;

    public OfficerPortraitManager portraitManager;

    /// <summary>
    /// OpenPanel resets this to false, so code that marks the officer as a former enemy must set
    /// it, and formerProvince, after calling OpenPanel. ConfirmHiring reads both.
    /// </summary>
    public bool formerEnemy;
	public int formerProvince;

    /// <summary>
    /// These four flags are computed in OpenPanel and only read by OnPointerEnter, so the tooltips
    /// reflect the state at the last open, not the live gold count.
    /// </summary>
    private bool maxReached;
    private bool notEnoughLeadership;
    private bool noGold;

    private bool noGoldToBribe;

    /// <summary>
    /// True from ClosePanel until the next OpenPanel; OnPointerEnter shows no tooltips while it is
    /// set, e.g. during the closing animation.
    /// </summary>
    private bool closing;


    /// <summary>
    /// Hover trackers report the hovered GameObject, and OnPointerEnter picks the tooltip by that
    /// object's name. Renaming any of these objects silently drops its tooltip through the default
    /// case.
    /// </summary>
    void Start ()
    {
        // Adding listeners to buttons
        closeButton.onClick.AddListener(delegate { ClosePanel();});
		MouserPointerHandler.mph.AddMouseTracker (faction.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (rank.gameObject, OnPointerEnter, OnPointerExit);
		// The tracker sits on the text's parent, so the parent object is the one that must be
		// named "HiringCost".
		MouserPointerHandler.mph.AddMouseTracker (hiringCost.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (closeButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (military.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (social.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (economy.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (loyalty.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (damage.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (range.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (fireRate.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (moral.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (hireButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (fireButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (executeButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (investigateButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker (bribeButton.gameObject, OnPointerEnter, OnPointerExit);

        // Each button only opens a confirmation dialog; the real action happens in the matching
        // Confirm callback.
        hireButton.onClick.AddListener(delegate { HireOfficer(); });
        fireButton.onClick.AddListener(delegate { FireOfficer(); });
        executeButton.onClick.AddListener(delegate {ExecuteOfficer();});
		investigateButton.onClick.AddListener(delegate {InvestigateOfficer();});
		bribeButton.onClick.AddListener(delegate { BribeOfficer(); });

        MouserPointerHandler.mph.AddMouseTracker(nextOfficer.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(previousOfficer.gameObject, OnPointerEnter, OnPointerExit);
        nextOfficer.onClick.AddListener(delegate { NextOfficer(); });
        previousOfficer.onClick.AddListener(delegate { PreviousOfficer(); });

		MouserPointerHandler.mph.AddMouseTracker(prioritiesQueuesButton.gameObject, OnPointerEnter, OnPointerExit);
		prioritiesQueuesButton.onClick.AddListener(delegate { OpenPriorities(); });
        
        //Initializing traits lists
        foreach (TraitUIElement o in traitsElements) {
            o.Init();
        }

        foreach (TraitModifierUIElement o in modifiersElements)
        {
            o.Init();
        }

        // Starts with no description shown; CloseTrait also resets the text to empty.
        traitText.text = "";
    }

	/// <summary>
	/// The panel closes first, so its darkening and tooltip are cleared before the province panel
	/// and its priority queue open. The button is only active for governors, so officer.province
	/// names a governed province.
	/// </summary>
	public void OpenPriorities()
	{
		ClosePanel ();
		TacticalGUIManager.tgm.provinceGUI.OpenPanel (officer.province);
		TacticalGUIManager.tgm.provinceGUI.OpenPrioritiesQueue ();
	}

    //Open the Officer panel, differentiating between hiring new officers and swtiching between them (differentiating by the provided officer so we know who to show)
    public void OpenPanel(bool hiring, Officer off)
    {
		AudioController.Play ("GenericReport");
		darkenPanel.Open ();

		// Cleared on every open, including the reopen inside ConfirmHiring, which is why
		// ConfirmHiring copies it first.
		formerEnemy = false;
		TacticalGUIManager.tgm.officerUIOpen = true;

		// Clears any open trait description and hides all trait rows left over from the previous
		// officer before they are refilled below.
		if (traitsElements.Count > 0) {
			CloseTrait ();

			foreach (TraitUIElement o in traitsElements) {
				o.Deactivate ();
			}
		}


        officer = off;

		officer.FirstMeeting ();

		// Each name part is translated separately, then joined with a single space.
		string familyName = LocalizationManager.GetTranslation (officer.name);
		familyName += " ";
		familyName += LocalizationManager.GetTranslation (officer.familyName);

        officerName.text = familyName;
        hiringCost.text = officer.hiringCost.ToString();
        string oname = LocalizationManager.GetTranslation(officer.motto);
		// Char plus string concatenates as strings, so the motto is wrapped in double quotes.
		oname = '"' + oname + '"';
		motto.text = oname;

        // Only governors show the province label and the priorities button; the province name is
        // looked up by ID, then translated.
        if (officer.isGovernor)
        {
            provinceHUD.gameObject.SetActive(true);
            province.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(officer.province));
			prioritiesQueuesButton.gameObject.SetActive (true);
        }
        else
        {
            provinceHUD.gameObject.SetActive(false);
			prioritiesQueuesButton.gameObject.SetActive (false);
        }


    //Working out modifiers and display
    for (int i = 0; i < 5; i++)
        {
            //Damage stars
            if (i < officer.maxStars)
            {
                // Seven of the bars follow the same rule for slot i from 0 to 4: a slot is visible
                // only when i < maxStars, and it is full when the stat's star count is greater
                // than i. For example, maxStars 4 with damageStars 2 gives slots 0 and 1 full, 2
                // and 3 empty, and 4 hidden.
                damageStars[i].gameObject.SetActive(true);
                if (officer.damageStars > i)
                {
                    damageStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    damageStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                damageStars[i].gameObject.SetActive(false);
            }

            //Range stars
            if (i < officer.maxStars)
            {
                rangeStars[i].gameObject.SetActive(true);
                if (officer.rangeStars > i)
                {
                    rangeStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    rangeStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                rangeStars[i].gameObject.SetActive(false);
            }

            //FireRate stars
            if (i < officer.maxStars)
            {
                fireRateStars[i].gameObject.SetActive(true);
                if (officer.fireRateStars > i)
                {
                    fireRateStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    fireRateStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                fireRateStars[i].gameObject.SetActive(false);
            }

            //Moral stars
            if (i < officer.maxStars)
            {
                moralStars[i].gameObject.SetActive(true);
                if (officer.moralStars > i)
                {
                    moralStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    moralStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                moralStars[i].gameObject.SetActive(false);
            }

            //Military stars
            if (i < officer.maxStars)
            {
                militaryStars[i].gameObject.SetActive(true);
                if (officer.militaryStars > i)
                {
                    militaryStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    militaryStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                militaryStars[i].gameObject.SetActive(false);
            }

            //Economy stars
            if (i < officer.maxStars)
            {
                economyStars[i].gameObject.SetActive(true);
                if (officer.economyStars > i)
                {
                    economyStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    economyStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                economyStars[i].gameObject.SetActive(false);
            }

            //Social stars
            if (i < officer.maxStars)
            {
                socialStars[i].gameObject.SetActive(true);
                if (officer.socialStars > i)
                {
                    socialStars[i].GetComponent<Image>().sprite = starFull;
                }
                else
                {
                    socialStars[i].GetComponent<Image>().sprite = starEmpty;
                }
            }
            else
            {
                socialStars[i].gameObject.SetActive(false);
            }

			//Loyalty
			if (officer.loyaltyRevealed)
			{
				// The loyalty bar follows the same rule, but only once loyalty is revealed.
				if (i < officer.maxStars)
				{
					loyaltyStars[i].gameObject.SetActive(true);
					if (officer.loyaltyStars > i)
					{
						loyaltyStars[i].GetComponent<Image>().sprite = starFull;
					}
					else
					{
						loyaltyStars[i].GetComponent<Image>().sprite = starEmpty;
					}
				}
				else
				{
					loyaltyStars[i].gameObject.SetActive(false);
				}
			}
			else
			{
				// When loyalty is unknown, all five slots are hidden and the marker below is shown
				// instead.
				loyaltyStars[i].gameObject.SetActive(false);
			}
        }

		if (!officer.loyaltyRevealed)
		{
			loyaltyUnknownMarker.gameObject.SetActive (true);
		}
		else
		{
			loyaltyUnknownMarker.gameObject.SetActive (false);
		}

		//Faction, ranks and traits
		faction.gameObject.SetActive (true);
		// Maps the faction string to a logo. "People" uses the FOLKS logo, and "None" hides the
		// icon.
		switch (officer.faction)
		{
			case "Crown":
				faction.sprite = Ico._i.diplomacyLogos [DiplomacyFaction.CROWN];
				break;
			case "Army":
				faction.sprite = Ico._i.diplomacyLogos [DiplomacyFaction.ARMY];
				break;
			case "Church":
				faction.sprite = Ico._i.diplomacyLogos [DiplomacyFaction.CHURCH];
				break;
			case "People":
				faction.sprite = Ico._i.diplomacyLogos [DiplomacyFaction.FOLKS];
				break;
			case "Krovan":
				faction.sprite = Ico._i.diplomacyLogos [DiplomacyFaction.KROVAN];
				break;
			case "None":
				faction.gameObject.SetActive (false);
				break;
			// Any other string leaves the sprite from the previous officer; the icon was made
			// active above.
			default:
				break;
		}
		// Takes the Value of the entry at index officer.rank, so rank must be a valid index into
		// officersRank.
		rank.sprite = Ico._i.officersRank [officer.rank].Value;

        int i2 = 0;
        // Rows are filled in the dictionary's enumeration order. Each row receives its index,
        // which it passes back through ToggleTrait.
        foreach (OfficerFeat o in officer.officerFeats.Values)
        {
            traitsElements[i2].Activate(o, i2);
            i2++;
        }

		// Sets the scroll content to 165 wide and 30 per trait, e.g. 3 traits give a height of 90.
		traitsScrollPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (165, i2  * 30);

        //Enable/Disable buttons and hiring costs
        if (hiring)
        {
            fireButton.gameObject.SetActive(false);
			executeButton.gameObject.SetActive (false);
            bribeButton.gameObject.SetActive(false);
			investigateButton.gameObject.SetActive (false);
            hireButton.gameObject.SetActive(true);

            //Determine hiring restrictions
            noGold = officer.hiringCost > GameDataManager._gm.Gold();
            // With the gold check above, these decide whether hiring is allowed. All three are
            // kept for the hire-button tooltip.
            notEnoughLeadership = !officer.CheckLeadershipToHire();
            // For example, with 4 player officers and a limit of 4, the limit counts as reached.
            maxReached = GameDataManager._gm.GetPlayerOfficers().Count >= MainCharacterManager._mcm.LdMaxOfficers();

            // Any single restriction blocks hiring. The Button component itself is disabled, so
            // clicks are ignored, and it is tinted grey.
            if (noGold || maxReached || notEnoughLeadership)
            {
                hireButton.enabled = false;
                hireButton.GetComponent<Image>().color = Color.gray;
            }
            else
            {
                hireButton.enabled = true;
                hireButton.GetComponent<Image>().color = Color.white;
            }

            // Browsing is only for officers already in the player's list, so it is hidden while
            // hiring.
            nextOfficer.gameObject.SetActive(false);
            previousOfficer.gameObject.SetActive(false);

        }
        else
        {
            fireButton.gameObject.SetActive(true);
			executeButton.gameObject.SetActive (true);
            bribeButton.gameObject.SetActive(true);
			investigateButton.gameObject.SetActive (true);
            hireButton.gameObject.SetActive(false);

            nextOfficer.gameObject.SetActive(true);
            previousOfficer.gameObject.SetActive(true);

            // Kept for the bribe tooltip, and also used to grey out the button.
            noGoldToBribe = officer.GetBribe() > GameDataManager._gm.Gold();

            if (noGoldToBribe)
            {
                bribeButton.enabled = false;
                bribeButton.GetComponent<Image>().color = Color.gray;
            }
            else
            {
                bribeButton.enabled = true;
                bribeButton.GetComponent<Image>().color = Color.white;
            }


			// Investigation is blocked once loyalty is known or while an investigation is running;
			// the tooltip uses the same two conditions in the same order.
			if (officer.loyaltyRevealed || officer.underInvestigation)
			{
				investigateButton.enabled = false;
				investigateButton.GetComponent<Image>().color = Color.gray;
			}
			else
			{
				investigateButton.enabled = true;
				investigateButton.GetComponent<Image>().color = Color.white;
			}

            // This overrides the activation just above: with one officer or none there is nothing
            // to browse.
            if (GameDataManager._gm.GetPlayerOfficers().Count > 1)
            {
                nextOfficer.gameObject.SetActive(true);
                previousOfficer.gameObject.SetActive(true);
            }
            else
            {
                nextOfficer.gameObject.SetActive(false);
                previousOfficer.gameObject.SetActive(false);
            }
        }

        // The portrait is drawn last, from the officer set above.
        portraitManager.Init(officer);

        // The animator's "open" bool plays the panel in. Clearing closing re-enables tooltips.
        thisAnimator.SetBool("open", true);
        closing = false;
    }

    //Switch to the next officer in the array
    public void NextOfficer()
    {
        //If we only have one officer there is nothing to display
		if (GameDataManager._gm.GetPlayerOfficers().Count > 1) {
			// Steps forward through the player's officer ID list and wraps around. With three
			// officers, position 2 goes to position 0.
			int currentPos = GameDataManager._gm.GetPlayerOfficers () .IndexOf (officer.ID);
			
			if (currentPos == GameDataManager._gm.GetPlayerOfficers().Count - 1)
			{
				OpenPanel (false, GameDataManager._gm.GetOfficer (GameDataManager._gm.GetPlayerOfficers()[0]));
			}
			else
			{
				OpenPanel (false, GameDataManager._gm.GetOfficer (GameDataManager._gm.GetPlayerOfficers()[currentPos + 1]));
			}
		}
    }

	public void PreviousOfficer()
	{
		//If we only have one officer there is nothing to display
		if (GameDataManager._gm.GetPlayerOfficers().Count > 1)
		{
			int currentPos = GameDataManager._gm.GetPlayerOfficers().IndexOf(officer.ID);

			// Steps backward and wraps: position 0 goes to the last position, e.g. index 2 in a
			// list of three.
			if (currentPos == 0)
			{
				OpenPanel(false, GameDataManager._gm.GetOfficer(GameDataManager._gm.GetPlayerOfficers()[GameDataManager._gm.GetPlayerOfficers().Count - 1]));
			}
			else
			{
				OpenPanel(false, GameDataManager._gm.GetOfficer(GameDataManager._gm.GetPlayerOfficers()[currentPos - 1]));

			}
		}
	}

	public void HireOfficer() {
		// The string array fills the #A, #B and #C placeholders in order. The dialog calls
		// ConfirmHiring with the player's choice.
		TacticalGUIManager.tgm.dialogBox.InitDialog("Do you want to hire #A #B for #C gold?", 
			new string[]  {officer.name,  officer.familyName, officer.hiringCost.ToString()}, ConfirmHiring);
	}

	public void ConfirmHiring(bool confirm)
	{
		if (confirm)
		{
			//We spend the gold on that functions.
			TacticalMapManager.tmm.officerManager.HireOfficer (officer);
			// Copied before OpenPanel, which resets formerEnemy to false.
			bool wasFormerEnemy = formerEnemy;

			// Reopens in management mode, so the hire button gives way to fire, execute, bribe and
			// investigate buttons for the newly hired officer.
			TacticalGUIManager.tgm.officerUI.OpenPanel (false, officer);
			TacticalGUIManager.tgm.UpdateResources ();

			if (wasFormerEnemy)
			{
				// A hired former enemy becomes governor of formerProvince again, but only when
				// that province is not burning.
				if(!ProvinceAccess.pa.IsBurning(formerProvince))
				{
					GameDataManager._gm.GetProvince (formerProvince).AssignGovernor (officer);
					officer.isGovernor = true;
					officer.province = formerProvince; 
				}

			}

			//Pop
			GameDataManager._gm.EmptyTurnOfficer ();

			//Deactivate new officers tracker
			TacticalGUIManager.tgm.DeactivateNewOfficer ();
		}
	}

    //Bribing the officer raises loyalty
    public void BribeOfficer()
    {          
		// The dialog shows half the hiring cost and a duration of 5 plus leadership divided by 10,
		// rounded up. For example, leadership 37 gives 3.7, rounded up to 4, so 9 turns.
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, do you want to bribe the officer for #A gold? (+20% Loyalty for #B turns)",
			new string[] {Mathf.CeilToInt(officer.hiringCost / 2).ToString(), (5 + Mathf.CeilToInt(MainCharacterManager._mcm.GetLeadership()/ 10.0f)).ToString()}, ConfirmBribing);
    }

    public void ConfirmBribing(bool confirm)
    {
        if (confirm)
        {
			//We spend the gold on that functions.
			officer.Bribe();

			// Reopening recomputes noGoldToBribe and the button states against the reduced gold.
			TacticalGUIManager.tgm.officerUI.OpenPanel (false, officer);
			TacticalGUIManager.tgm.UpdateResources ();
        }
    }

    //Firing the officer removes him from the list.
    public void FireOfficer()
    {
		// Picks one of four texts: governor or not, and loyalty at most 50 or above. The 50
		// threshold matches the defection check in ConfirmFireOfficer.
		if (officer.isGovernor)
		{
			if (officer.GetLoyalty () <= 50) {
				TacticalGUIManager.tgm.dialogBox.InitDialog (
					"Sir, officer #A is the current governor of #B. Do you want to fire him anyway? (There is a good chance that the disloyal bastard will join the enemy ranks).",
					new string[] { officer.familyName, ProvinceAccess.pa.GetName (officer.province) }, ConfirmFireOfficer);
			} 
			else
			{
				TacticalGUIManager.tgm.dialogBox.InitDialog (
					"Sir, officer #A is the current governor of #B. Do you want to fire him anyway?",
					new string[] { officer.familyName, ProvinceAccess.pa.GetName (officer.province)}, ConfirmFireOfficer);
			}
		}
		else
		{
			if (officer.GetLoyalty () <= 50) {
				TacticalGUIManager.tgm.dialogBox.InitDialog (
					"Sir, do you want to permanently fire officer #A? (There is a good chance that the disloyal bastard will join the enemy ranks).",
					new string[] { officer.familyName }, ConfirmFireOfficer);
			} 
			else
			{
				TacticalGUIManager.tgm.dialogBox.InitDialog (
					"Sir, do you want to permanently fire officer #A?",
					new string[] { officer.familyName }, ConfirmFireOfficer);
			}
		}
    }

	public void ConfirmFireOfficer(bool confirm)
	{
		if (confirm)
		{
			//We fire them.
			TacticalMapManager.tmm.officerManager.FireOfficer(officer);

			// The panel closes after the firing, and the province panel is redrawn only if it is
			// already open, so its governor display updates.
			TacticalGUIManager.tgm.officerUI.ClosePanel();

			if (TacticalGUIManager.tgm.provincePanelOpen)
			{
				TacticalGUIManager.tgm.provinceGUI.OpenPanel (TacticalGUIManager.tgm.provinceGUI.provinceID);
			}


			//Should the officer be disloyal, there is a chance he will go to another province as a governor (if there is any without one) and flag it to his faction, also stealing your gold
			if (officer.GetLoyalty () <= 50) {
				// Range with int bounds returns 1 to 100, so with loyalty 40 any roll from 40 to
				// 100 defects: a 61% chance. Lower loyalty means a higher chance.
				if (UnityEngine.Random.Range (1, 101) >= officer.GetLoyalty ()) {
					foreach (Province p in GameDataManager._gm.Provinces().Values)
					{
						// The officer takes the first province in enumeration order whose owner is
						// not 1 and whose governorID is -1. If no province matches, no province
						// changes, but the gold below is still taken.
						if (p.provinceOwner != 1 && p.governorID == -1) {
							p.AssignGovernor (officer);

							// Owner 0 sets the faction to "People"; any other owner sets it to
							// "Krovan".
							if (p.provinceOwner == 0) {
								officer.faction = "People";
							} else {
								officer.faction = "Krovan";
							}

							break;
						}
					}

					//Steal gold
					int goldStolen = Mathf.CeilToInt (GameDataManager._gm.Gold() * (UnityEngine.Random.Range (5, 11) / 100.0f));

					// The int range 5 to 11 gives 5 to 10 percent of current gold, rounded up. For
					// example, 1000 gold at 7 percent loses 70.
					GameDataManager._gm.Gold (-goldStolen);
					TacticalGUIManager.tgm.UpdateResources ();

					// A news item is added with a short and a long text, each with its own
					// placeholder array.
					TacticalMapManager.tmm.AddNews (1, "Officer #A betrayed you!", 
						new string[] { officer.familyName }, "Officer #A betrayed you and run with #B gold",
						new string[] { officer.familyName, goldStolen.ToString()});
				}
			}
		}
	}

	//Shit hits the fan
	public void ExecuteOfficer()
	{
		// The dialog calls ConfirmExecute with the player's choice.
		TacticalGUIManager.tgm.dialogBox.InitDialog (
			"Sir, shall we arrest and execute officer #A? Your other officers will shit their breeches and be more reliable for a while, but the officer's faction will not be happy.",
			new string[] { officer.familyName },  ConfirmExecute);
	}

	//Excute the officer and deal with nasty consequences
	public void ConfirmExecute(bool confirm)
	{
		if (confirm)
		{
			TacticalMapManager.tmm.officerManager.ExecuteOfficer (officer);
		
			// As with firing, the panel closes and the province panel is redrawn only if it is
			// open.
			TacticalGUIManager.tgm.officerUI.ClosePanel ();

			if (TacticalGUIManager.tgm.provincePanelOpen)
			{
				TacticalGUIManager.tgm.provinceGUI.OpenPanel (TacticalGUIManager.tgm.provinceGUI.provinceID);
			}
		}
	}

	//Activate a gamble to raise loyalty knowledge
	public void InvestigateOfficer()
	{
		// The success chance comes from the officer manager and fills #B as a number.
		TacticalGUIManager.tgm.dialogBox.InitDialog (
			"Sir, shall we investigate officer #A? (Success chance #B%). In case of failure he will not be happy should he find out.",
			new string[] {officer.familyName, TacticalMapManager.tmm.officerManager.InvestigationSuccessChance(officer).ToString()},  ConfirmInvestigate);
	}

	public void ConfirmInvestigate(bool confirm)
	{
		if (confirm)
		{
			TacticalMapManager.tmm.officerManager.StartInvestigation (officer);

			// Reopens to redraw the buttons and loyalty display for the officer's new state.
			TacticalGUIManager.tgm.officerUI.OpenPanel (false, officer);
		}
	}

    //Closing it it's not usually used but if provinces are changed for some other reason
    public void ClosePanel()
    {
        // Set first, so hover events during the closing animation show no tooltips.
        closing = true;
        TacticalGUIManager.tgm.officerUIOpen = false;

        CloseTrait();

        foreach (TraitUIElement o in traitsElements)
        {
            o.Deactivate();
        }

        // Plays the close animation; the panel object is not deactivated here.
        thisAnimator.SetBool("open", false);

		darkenPanel.Close ();

		// Hides any tooltip left showing from a hovered control.
		TacticalGUIManager.tgm.mmttp.HideTooltip ();
    }

    //Toggle traits descriptions
    public int openTrait = -1;

    public RectTransform traitsBlock;
    /// <summary>
    /// Shows the open trait's description in quotes, or is empty when no trait is open.
    /// </summary>
    public TextMeshProUGUI traitText;

    //Control toggling on and off and passing info to the TraitElements
    public void ToggleTrait(OfficerFeat trait, int index)
    {
        //If we were already open, something is open
        if (traitOpen)
        {
            //And we opened another or something else is open
            if (index != openTrait)
            {
                // A different row was clicked while one was open: close the old one, then open the
                // new one and remember its index.
                CloseTrait();

                OpenTrait(trait);
                openTrait = index;
            }
            else //We tried to close the one already open
            { 
                // The open row was clicked again, so it closes and openTrait returns to -1.
                CloseTrait();
                openTrait = -1;
            }
        }
        else
        {
            // Nothing is open. traitOpen, not openTrait, decides this, since CloseTrait leaves
            // openTrait unchanged.
            OpenTrait(trait);
            openTrait = index;
        }
    }

    //Open the specified trait description
    public void OpenTrait(OfficerFeat trait)
    {
        // Callers close the previous trait first, so the modifier rows filled below start out
        // deactivated.
        traitOpen = true;
        traitText.text = "\"" + trait.description + "\"";

        //List out modifiers
        int i = 0;
        // Modifiers are looked up by featID in the shown officer's feats, so the trait must belong
        // to that officer.
        foreach (FeatDescriptor modifier in officer.officerFeats[trait.featID].intModifiers)
        {
            modifiersElements[i].Activate(modifier.modName, modifier.featName, modifier.modValue);
            i++;
        }
    }

    /// <summary>
    /// True while a description is shown. ToggleTrait reads it, OpenTrait sets it, and CloseTrait
    /// clears it.
    /// </summary>
    public bool traitOpen;
    public void CloseTrait()
    {
		// Called from OpenPanel, ClosePanel and ToggleTrait; it also hides any tooltip.
		TacticalGUIManager.tgm.mmttp.HideTooltip ();
        traitOpen = false;

        //Hide modifiers
        foreach (TraitModifierUIElement o in modifiersElements)
        {
            o.Deactivate();
        }

        traitText.text = "";
    }

	/// <summary>
	/// The tooltip is chosen by the hovered object's name, so the names set in Start's trackers
	/// must match these case labels.
	/// </summary>
	private void OnPointerEnter(GameObject hovered)
	{
		string mod = "";

		// No tooltip is shown while the panel is closing.
		if (!closing)
		{
			switch (hovered.name)
			{
			case "Rank":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Rank: #A", new string[]{ officer.rankTitle });
				break;
			
			case "Faction":
				// The "People" faction is shown as "Folks"; other factions are shown as stored.
				if (officer.faction != "People") {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Faction: #A", new string[]{ officer.faction }); 
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Faction: #A", new string[]{ "Folks" });
				}
				break;

			case "HiringCost":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Hiring cost");
				break;

			case "Damage":
				// Only positive modifiers get a "+". Negative values keep their own minus sign,
				// and zero shows as "0%". For example, 15 shows "+15%" and -10 shows "-10%".
				if (officer.damageModifier > 0)
					mod = "+"; 
				else
					mod = "";
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Damage modifier: #A", new string[]{ mod + officer.damageModifier + "%" });
				break;

			case "Range":
				if (officer.rangeModifier > 0)
					mod = "+"; 
				else
					mod = "";
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Range modifier: #A", new string[]{mod + officer.rangeModifier + "%"});
				break;

			case "FireRate":
				if (officer.fireRateModifier > 0)
					mod = "+"; 
				else
					mod = "";
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Fire rate modifier: #A", new string[]{mod + officer.fireRateModifier + "%"});
				break;

			case "Moral":
				if (officer.moralModifier > 0)
					mod = "+";
				else
					mod = "";
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Moral modifier: #A", new string[]{mod + officer.moralModifier + "%"});
				break;

			case "Military":
				if (officer.militaryModifier > 0)
					mod = "+"; 
				else
					mod = "";
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Military modifier: #A", new string[]{mod + officer.militaryModifier + "%"});
				break;

			case "Social":
				if (officer.socialModifier > 0)
					mod = "+";
				else
					mod = "";
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Social modifier: #A", new string[]{mod + officer.socialModifier + "%"});
				break;

			case "Economy":
				if (officer.economyModifier > 0)
					mod = "+"; 
				else
					mod = ""; 
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Economy modifier: #A", new string[]{mod + officer.economyModifier + "%"});
				break;

			case "Loyalty":
				int loyal = officer.GetLoyalty ();

				if (officer.loyaltyRevealed)
				{
					if (officer.loyalty > 0)
						mod = "+";
					else
						mod = "";
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Officer loyalty: #A", new string[]{mod + officer.loyalty + "%"});
				} 
				else 
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Officer loyalty unknown");
				}

					break;

			case "HireOfficer":
				// Only the first blocking reason is shown, in this order: gold, then leadership,
				// then the officer limit.
				if (noGold) {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("You don't have #A gold to hire...", new string[]{ officer.hiringCost.ToString ()});
				} else if (notEnoughLeadership) {
					// The leadership figure shown depends only on whether the rank is 1.
					if(officer.rank == 1)
						TacticalGUIManager.tgm.mmttp.SetTooltip ("The officer's rank requires a stronger leader...Leadership #A%", new string[]{ "30"});
					else
						TacticalGUIManager.tgm.mmttp.SetTooltip ("The officer's rank requires a stronger leader...Leadership #A%", new string[]{ "50"});
				} else if (maxReached)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip ("You already have too many officers (#A). Increase your leadership first.", new string[]{ GameDataManager._gm.Heimer().maxOfficers.ToString()});
				}
				else {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Hire officer for #A gold pieces.", new string[]{ officer.hiringCost.ToString () });
				}
				break;

			case "ExecuteOfficer":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Arrest and execute officer.");
				break;

			case "BribeOfficer":
				// The bribe amount is taken live from GetBribe, while the choice of message uses
				// the flag from the last OpenPanel.
				if (noGoldToBribe) {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Not enough money to bribe officer (#A gold)", new string[]{ officer.GetBribe ().ToString () });
				} else {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Bribe officer for #A gold pieces", new string[]{ officer.GetBribe ().ToString () });
				}
				break;

			case "InvestigateOfficer":
				// Checked in the same order that disables the investigate button in OpenPanel.
				if (officer.loyaltyRevealed) {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("We already know almost everything about this officer.");
				} else if (officer.underInvestigation) {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Officer already under investigation.");
				} else {
					TacticalGUIManager.tgm.mmttp.SetTooltip ("Investigate officer");
				}
				break;

			case "FireOfficer":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Fire this officer");
				break;

			case "CloseButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Close");
				break;
			
			// No tracker for "CloseFeat" is registered in Start; the case only fires if another
			// object with that name uses this handler.
			case "CloseFeat":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Close");
				break;
					
			case "NextOfficer":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Next officer");
				break;

			case "PreviousOfficer":
				TacticalGUIManager.tgm.mmttp.SetTooltip ("Previous officer");
				break;

			case "PriorityQueuesButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Open Governor's building priority queue");
				break;

			default:
				break;
			}
		}
	}

	private void OnPointerExit(GameObject hovered)
	{
		// Leaving any tracked control hides the tooltip, whichever one was shown.
		TacticalGUIManager.tgm.mmttp.HideTooltip ();
	}

	// Update is called once per frame
	void Update ()
    {

    }
}
