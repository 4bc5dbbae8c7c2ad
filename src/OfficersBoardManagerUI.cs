using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The board screen: one seat per board slot, the board's damage, range, fire rate and morale
/// totals and its perks. Clicking a seat selects it and opens the officers list in board mode
/// (displayMode 2); the officer picked there is placed in selectedSlot, replacing the one seated
/// there when swapping is set. BoardManager pushes totals, perks and seats here while the screen
/// is open.
/// </summary>
public class OfficersBoardManagerUI : MonoBehaviour
{
    public Animator panelAnimator;
    public DarkPanelManager darkPanel;
    public Button closeButton;

    public List<Button> seats;
    public List<GameObject> seatOutlines;
    public List<OfficerPreviewElement> seatOfficers;

    public TextMeshProUGUI damage;
    public TextMeshProUGUI range;
    public TextMeshProUGUI fireRate;
    public TextMeshProUGUI morale;
    /// <summary>
    /// Colour of the totals while an officer's effect is previewed.
    /// </summary>
    public Color previewColor = new Color(255f / 255f, 232f / 255f, 135f / 255f);

    public List<PerkModifierElementUI> perksElements;

    /// <summary>
    /// The seat the officers list fills. -1 until a seat is clicked.
    /// </summary>
    public int selectedSlot = -1;
    /// <summary>
    /// True when the selected seat already has an officer, who is removed before the new one sits.
    /// </summary>
    public bool swapping = false;

    private bool initialized = false;
    private Color totalsColor;
    // Damage, range, fire rate and morale as last sent by BoardManager.
    private int[] totals = new int[4];

    private void Init()
    {
        for (int i = 0; i < seats.Count; i++)
        {
            int slot = i;
            seats[i].onClick.AddListener(() => SelectSlot(slot));
            seatOutlines[i].SetActive(false);
        }
        closeButton.onClick.AddListener(() => ClosePanel());
        foreach (PerkModifierElementUI pme in perksElements)
        {
            pme.SetPointerHandler();
        }
        totalsColor = damage.color;
        initialized = true;
    }

    /// <summary>
    /// boardUIOpen is set before asking BoardManager for an update, because BoardManager only
    /// refreshes an open screen.
    /// </summary>
    public void OpenPanel()
    {
        if (!initialized)
        {
            Init();
        }
        TacticalGUIManager.tgm.boardUIOpen = true;
        gameObject.SetActive(true);
        panelAnimator.SetBool("open", true);
        darkPanel.Open();
        BoardManager._bm.UpdateUI();
    }

    public void ClosePanel()
    {
        if (TacticalGUIManager.tgm.officersScrollUIOpen)
        {
            TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
        }
        OutlineOff(selectedSlot);
        ResetPreviewMods();
        TacticalGUIManager.tgm.boardUIOpen = false;
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        panelAnimator.SetBool("open", false);
        darkPanel.Close();
    }

    public void SelectSlot(int slot)
    {
        OutlineOff(selectedSlot);
        selectedSlot = slot;
        int offId;
        swapping = BoardManager._bm.slotsPerID.TryGetValue(slot, out offId) && offId != -1;
        seatOutlines[slot].SetActive(true);
        TacticalGUIManager.tgm.officersScrollUI.OpenPanel(2);
    }

    /// <summary>
    /// Slots outside the seats, such as -1 when no seat was selected, are ignored.
    /// </summary>
    public void OutlineOff(int slot)
    {
        if (slot >= 0 && slot < seatOutlines.Count)
        {
            seatOutlines[slot].SetActive(false);
        }
    }

    /// <summary>
    /// Shows the totals the board would have with this officer in the selected seat, taking out
    /// the officer who would be replaced.
    /// </summary>
    public void PreviewMods(Officer off)
    {
        int[] preview = new int[] { totals[0] + off.damageModifier, totals[1] + off.rangeModifier,
            totals[2] + off.fireRateModifier, totals[3] + off.moralModifier };
        int seated;
        if (swapping && BoardManager._bm.slotsPerID.TryGetValue(selectedSlot, out seated) && seated != -1)
        {
            Officer replaced = GameDataManager._gm.GetOfficer(seated);
            preview[0] -= replaced.damageModifier;
            preview[1] -= replaced.rangeModifier;
            preview[2] -= replaced.fireRateModifier;
            preview[3] -= replaced.moralModifier;
        }
        ShowTotals(preview, previewColor);
    }

    public void ResetPreviewMods()
    {
        if (initialized)
        {
            ShowTotals(totals, totalsColor);
        }
    }

    public void UpdateTotals(int damage, int range, int fireRate, int morale)
    {
        totals = new int[] { damage, range, fireRate, morale };
        ShowTotals(totals, totalsColor);
    }

    /// <summary>
    /// Fills the perk elements in order and hides the ones left over. Perks beyond the number of
    /// elements are not shown.
    /// </summary>
    public void UpdatePerks(List<KeyValuePairStringInt> perks)
    {
        for (int i = 0; i < perksElements.Count; i++)
        {
            if (i < perks.Count)
            {
                perksElements[i].gameObject.SetActive(true);
                perksElements[i].Init(perks[i].Key, perks[i].Value);
            }
            else
            {
                perksElements[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// An empty seat, or one whose slot holds -1, hides its officer card.
    /// </summary>
    public void UpdateOfficers()
    {
        for (int i = 0; i < seatOfficers.Count; i++)
        {
            int offId;
            if (BoardManager._bm.slotsPerID.TryGetValue(i, out offId) && offId != -1)
            {
                seatOfficers[i].gameObject.SetActive(true);
                seatOfficers[i].Init(GameDataManager._gm.GetOfficer(offId), 2);
            }
            else
            {
                seatOfficers[i].gameObject.SetActive(false);
            }
        }
    }

    private void ShowTotals(int[] values, Color color)
    {
        damage.text = TotalText(values[0]);
        range.text = TotalText(values[1]);
        fireRate.text = TotalText(values[2]);
        morale.text = TotalText(values[3]);
        damage.color = range.color = fireRate.color = morale.color = color;
    }

    /// <summary>
    /// Same format as the battle panel: "+5%", "-5%", or "-" for no bonus.
    /// </summary>
    private string TotalText(int value)
    {
        if (value > 0)
        {
            return "+" + value + "%";
        }
        if (value < 0)
        {
            return value + "%";
        }
        return "-";
    }
}
