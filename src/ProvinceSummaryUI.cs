using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton panel listing provinces in a fixed pool of entries. Player provinces always come
/// first, then every non-player province, one entry slot each.
/// </summary>
public class ProvinceSummaryUI : MonoBehaviour {
    // General UI
    public Button filterKoth;
    public Button filterKrovan;
    public Button filterUnknown;
    public Button filterRebels;
    public Button gold;
    public Button wood;
    public Button stone;
    public Button iron;
    public Button attack;
    public Button defense;
    public Button espionage;
    public Button authority;
    public Button rebellion;
    public Button happiness;
    public Button population;
    public Button food;
    public Button research;

    /// <summary>
    /// Indexed by (int)ProvinceSorting in RefreshList, so the order of this list must match the
    /// enum's numeric values.
    /// </summary>
    public List<RectTransform> arrows;

    public RectTransform goldArrow;
    public RectTransform woodArrow;
    public RectTransform stoneArrow;
    public RectTransform ironArrow;
    public RectTransform attackArrow;
    public RectTransform defenseArrow;
    public RectTransform espionageArrow;
    public RectTransform authorityArrow;
    public RectTransform rebellionArrow;
    public RectTransform happinessArrow;
    public RectTransform populationArrow;
    public RectTransform foodArrow;
    public RectTransform researchArrow;

    public Button closeButton;

    public DarkPanelManager darkPanel;

    /// <summary>
    /// Needs at least as many entries as player plus non-player provinces, because every province
    /// takes a slot even when its entry is hidden.
    /// </summary>
    public List<ProvinceSummaryUIEntry> provinceEntries;

    // Panel management
    public static ProvinceSummaryUI _manager;
    /// <summary>
    /// While this is None, RefreshList uses the unsorted order and shows no arrow.
    /// </summary>
    public ProvinceSorting sorting = ProvinceSorting.None;
    /// <summary>
    /// Sort keeps this flag when switching to a different column, so a new column starts in
    /// whatever direction was last used.
    /// </summary>
    public bool descendingSorting = false; // False means it's sorting upwards

    /// <summary>
    /// All four filters start shown. UpdateButtons turns these flags into the enlarged or shrunk
    /// look of each filter button.
    /// </summary>
    private bool kothVisible = true;
    private bool rebelVisible = true;
    private bool krovanVisible = true;
    private bool unknownVisible = true;

    // ==============
    // MAIN FUNCTIONS
    // ==============

    private void Awake() {
        // Establish the singleton
        if (_manager == null) {
            _manager = this;
        } else if (_manager != this) {
            Destroy(this.gameObject); // If there's already one, destroy anything added
        }
    }

    // Start is called before the first frame update
    void Start() {
        // The universal button presses
        closeButton.onClick.AddListener(() => { Close(); });
        filterKoth.onClick.AddListener(() => { FilterKoth(); });
        filterKrovan.onClick.AddListener(() => { FilterKrovan(); });
        filterRebels.onClick.AddListener(() => { FilterRebels(); });
        filterUnknown.onClick.AddListener(() => { FilterUnknown(); });

        // Add trackers
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(filterKoth.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(filterKrovan.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(filterRebels.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(filterUnknown.gameObject, OnPointerEnter, OnPointerExit);

        // The sorting buttons
        gold.onClick.AddListener(() => { Sort(ProvinceSorting.Gold); });
        wood.onClick.AddListener(() => { Sort(ProvinceSorting.Wood); });
        stone.onClick.AddListener(() => { Sort(ProvinceSorting.Stone); });
        iron.onClick.AddListener(() => { Sort(ProvinceSorting.Iron); });
        attack.onClick.AddListener(() => { Sort(ProvinceSorting.Attack); });
        defense.onClick.AddListener(() => { Sort(ProvinceSorting.Defense); });
        espionage.onClick.AddListener(() => { Sort(ProvinceSorting.Espionage); });
        authority.onClick.AddListener(() => { Sort(ProvinceSorting.Authority); });
        rebellion.onClick.AddListener(() => { Sort(ProvinceSorting.Rebellion); });
        happiness.onClick.AddListener(() => { Sort(ProvinceSorting.Happiness); });
        population.onClick.AddListener(() => { Sort(ProvinceSorting.Population); });
        food.onClick.AddListener(() => { Sort(ProvinceSorting.Food); });
        research.onClick.AddListener(() => { Sort(ProvinceSorting.Research); });

        // Add trackers
        MouserPointerHandler.mph.AddMouseTracker(gold.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(wood.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(stone.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(iron.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(attack.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(defense.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(espionage.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(authority.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(rebellion.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(happiness.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(population.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(food.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(research.gameObject, OnPointerEnter, OnPointerExit);

        // Turn off the interface
        Close();

        // Center the pane
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    // Update is called every frame
    void Update() {
        
    }

    // =================
    // UTILITY FUNCTIONS
    // =================

    // The interface is Closed so set the visibility to false and clear the tooltip
    public void Close() {
        gameObject.SetActive(false);
        OnPointerExit(null);
        darkPanel.Close();
        // Keeps the tactical GUI's open flag in step with this panel. Open sets it back to true.
        TacticalGUIManager.tgm.summaryOpen = false;
    }

    // A filter was toggled
    public void FilterKoth() {
        // 1. Flip the visibility
        kothVisible = !kothVisible;

        // 2. Update the buttons
        UpdateButtons();

        // 3. Refresh the list
        RefreshList();

        // 4. Update the MMTP
        OnPointerEnter(filterKoth.gameObject);
    }

    public void FilterKrovan() {
        // 1. Flip the visibility
        krovanVisible = !krovanVisible;

        // 2. Update the filter buttons
        UpdateButtons();

        // 3. Refresh the list
        RefreshList();

        // 4. Update the MMTP
        OnPointerEnter(filterKrovan.gameObject);
    }

    public void FilterUnknown() {
        // 1. Flip the visibility
        unknownVisible = !unknownVisible;

        // 2. Update the filter buttons
        UpdateButtons();

        // 3. Refresh the list
        RefreshList();

        // 4. Update the MMTP
        OnPointerEnter(filterUnknown.gameObject);
    }

    public void FilterRebels() {
        // 1. Flip the visibility
        rebelVisible = !rebelVisible;

        // 2. Update the filter buttons
        UpdateButtons();

        // 3. Refresh the list
        RefreshList();

        // 4. Update the MMTP
        OnPointerEnter(filterRebels.gameObject);
    }

    /// <summary>
    /// A shown filter is drawn at 60x60 in full white. A hidden one shrinks to 50x50 and is tinted
    /// to 80% grey and 80% alpha.
    /// </summary>
    public void UpdateButtons() {
        // 1. Process the koth toggle
        if (kothVisible) {
            filterKoth.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
            filterKoth.image.color = Color.white;
        } else {
            filterKoth.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            filterKoth.image.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }

        // 2. Process the krovan toggle
        if (krovanVisible) {
            filterKrovan.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
            filterKrovan.image.color = Color.white;
        } else {
            filterKrovan.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            filterKrovan.image.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }

        if (unknownVisible) {
            filterUnknown.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
            filterUnknown.image.color = Color.white;
        } else {
            filterUnknown.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            filterUnknown.image.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }
 
        if (rebelVisible) {
            filterRebels.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
            filterRebels.image.color = Color.white;
        } else {
            filterRebels.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            filterRebels.image.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }
    }

    // =======================
    // PRIMARY UTILITY METHODS
    // =======================

    // Opens
    public void Open() {
        // Button looks are reapplied on every open, because the filter flags survive between
        // openings.
        UpdateButtons();
        darkPanel.Open();
        gameObject.SetActive(true);
        // The list fills 0.15 seconds after the panel becomes visible, and this happens on every
        // open. Invoke finds the method by its string name, so renaming RefreshList breaks it
        // silently.
        Invoke("RefreshList", 0.15f);
        TacticalGUIManager.tgm.summaryOpen = true;
    }

    /// <summary>
    /// Clicking the active column flips the direction. Clicking another column only changes the
    /// column.
    /// </summary>
    public void Sort(ProvinceSorting sort) {
        if (sorting == sort) {
            descendingSorting = !descendingSorting;
        } else {
            sorting = sort;
        }
        // The list is rebuilt even when only the direction changed, so the arrow and the row order
        // stay in step.
        RefreshList();
    }

    public void RefreshList() {
        // Establish a counter so that we know which Entries to access
        int entryIndex = 0;

        // We are doing an unsorted list of provinces
        if (sorting == ProvinceSorting.None) {
            // 1a. Turn off all the arrows
            foreach (RectTransform arrow in arrows) {
                // In the unsorted view every arrow is hidden, because no column is active.
                arrow.gameObject.SetActive(false);
            }

            // 1b. Init all the player's provinces
	        foreach (int pro in GameDataManager._gm.PlayerProvinces()) {
		        Province p = GameDataManager._gm.GetProvince(pro);
                // The own-provinces filter controls whether all player provinces are shown or
                // hidden together.
                if (kothVisible) {
                    provinceEntries[entryIndex].Init(p.provinceID);
                } else {
                    provinceEntries[entryIndex].Hide();
                }

                entryIndex++;
            }

            // 2a. Go through all the provinces that are not owned by the player
            foreach (int pro in GameDataManager._gm.NonPlayerProvinces()) {
                // 2b. If the province is "showable" and "visible"
                if ((GameDataManager._gm.GetProvince(pro).exposed || ProvinceAccess.pa.ProvinceHasPlayerNeighbor(pro))
                    && (CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(pro) : CampaignManager.campaign.IsProvinceAvailable(pro))) {
                    // 3a. If it's scouted, show regardless of the scout level, assuming it's being filtered out through the scout filter
                    if (GameDataManager._gm.GetProvince(pro).scoutingResults.scoutedStatus > 0) {
                        // 9a. Check to see if its owner is a Rebel and if its visibility is allowed
                        int kingdom = ProvinceAccess.pa.GetOwner(pro);

                        // 10a. Check to see if its owner is a Rebel and if its visibility is allowed
                        if (kingdom == 0) {
                            if (rebelVisible) {
                                provinceEntries[entryIndex].Init(pro);
                            } else {
                                provinceEntries[entryIndex].Hide();
                            }
                            // 10b. Check to see if its owner is a Krovan and if its visibility is allowed
                        } else if (kingdom == 2) {
                            if (krovanVisible) {
                                provinceEntries[entryIndex].Init(pro);
                            } else {
                                provinceEntries[entryIndex].Hide();
                            }
                        }
                        // 8a. Otherwise, it's not scouted so check the unknownVisible flag
                    } else {
                        if (unknownVisible) {
                            provinceEntries[entryIndex].Init(pro);
                        } else {
                            provinceEntries[entryIndex].Hide();
                        }
                    }
                    // 7a. If it's neither visible nor showable, hide it
                } else {
                    provinceEntries[entryIndex].Hide();
                }
                entryIndex++;
            }
            // 3b. We are doing a specific sorting
        } else {
            // 6a. Go through every arrow for this version of the list and turn off any that aren't being used
            foreach (RectTransform arrow in arrows) {
                arrow.gameObject.SetActive(false);
            }

            // 7a. Turn on the one for this list
            arrows[(int)sorting].gameObject.SetActive(true);

            // 7b. Check to see if we're sorting in descending order
            if (!descendingSorting) {
                arrows[(int)sorting].localRotation = Quaternion.Euler(0, 0, 180f);
            } else {
                arrows[(int)sorting].localRotation = Quaternion.Euler(0, 0, 0);
            }

            // 8a. Go through each province
            foreach (int pro in GameDataManager._gm.SortedPlayerProvinces(sorting, descendingSorting)) {
                Province p = GameDataManager._gm.GetProvince(pro);

                if (kothVisible) {
                    provinceEntries[entryIndex].Init(p.provinceID);
                } else {
                    provinceEntries[entryIndex].Hide();
                }
                entryIndex++;
            }

            // 2a. Go through all the provinces that are not owned by the player
            foreach (int pro in GameDataManager._gm.NonPlayerProvinces()) {
                // 9a. Take the provinces that are exposed, or that border the player
                if (GameDataManager._gm.GetProvince(pro).exposed || ProvinceAccess.pa.ProvinceHasPlayerNeighbor(pro)) {
                    // 10a. Check that the province is unlocked in the campaign, or available otherwise
                    if (CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(pro) : CampaignManager.campaign.IsProvinceAvailable(pro)) {
                        if (GameDataManager._gm.GetProvince(pro).scoutingResults.scoutedStatus > 0) {
                            // 9a. Check to see if its owner is a Rebel and if its visibility is allowed
                            int kingdom = ProvinceAccess.pa.GetOwner(pro);

                            // 12a. Check to see if its owner is a Rebel and if its visibility is allowed
                            if (kingdom == 0) {
                                if (rebelVisible) {
                                    provinceEntries[entryIndex].Init(pro);
                                } else {
                                    provinceEntries[entryIndex].Hide();
                                }
                                // 12b. Check to see if its owner is a Krovan and if its visibility is allowed
                            } else if (kingdom == 2) {
                                if (krovanVisible) {
                                    provinceEntries[entryIndex].Init(pro);
                                } else {
                                    provinceEntries[entryIndex].Hide();
                                }
                            }
                            // 10a. Otherwise, it's not scouted so check the unknownVisible flag
                        } else {
                            if (unknownVisible) {
                                provinceEntries[entryIndex].Init(pro);
                            } else {
                                provinceEntries[entryIndex].Hide();
                            }
                        }
                        // 9a. If it's neither visible nor showable, hide it
                    } else {
                        provinceEntries[entryIndex].Hide();
                    }
                    // 8a. Otherwise, just hide the entry
                } else {
                    provinceEntries[entryIndex].Hide();
                }
                entryIndex++;
            }
        }
    }

    // ===============
    // MMTP CONTAINERS
    // ===============

    // All the tooltips for this UI panel
    // ==================================

    private void OnPointerEnter(GameObject hovered) {
        // The case strings must equal the scene GameObject names exactly. A name with no matching
        // case leaves the previous tooltip in place.
        switch (hovered.name) {
            case "CloseButton":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
                break;
            case "KrovanFilter":
                if (krovanVisible) {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Krovan provinces");
                } else {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Show Krovan provinces");
                }
                break;
            case "KothFilter":
                if (kothVisible) {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Hide your provinces");
                } else {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Show your provinces");
                }
                break;
            case "UnknownFilter":
                if (unknownVisible) {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Hide unknown provinces");
                } else {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Show unknown provinces");
                }
                break;
            case "RebelFilter":
                if (rebelVisible) {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Hide Rebel provinces");
                } else {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Show Rebel provinces");
                }
                break;
            case "Gold":
                // The stat tooltips pass two lines, each flagged true, plus an empty third array.
                // The five cases above use the single-string overload.
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Gold production", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Wood":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Wood production", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Stone":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Stone production", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Iron":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Iron production", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Attack":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Attack", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Defense":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Defense", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Espionage":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Espionage", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Authority":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Authority", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Rebellion":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Rebellion", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Happiness":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Happiness", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Population":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Population", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Food":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Food", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
            case "Research":
                TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { "Research points", "Click to sort" },
                                                            new bool[] { true, true },
                                                            new string[] { });
                break;
        }
    }

    /// <summary>
    /// The same call serves every tracked button, so leaving any one of them clears whatever
    /// tooltip is showing.
    /// </summary>
    private void OnPointerExit(GameObject hovered) {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
