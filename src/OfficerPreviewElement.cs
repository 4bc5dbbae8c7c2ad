/*
 * Fills an officer preview card. Init passes the officer to the portrait, then shows the governor
 * stats frame, the board stats frame or both, according to its mode argument, and writes the shown
 * frames' text from the officer's values.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OfficerPreviewElement : MonoBehaviour
{
    /// <summary>
    /// Init reads its own displayMode parameter and never writes this field.
    /// </summary>
    public int displayMode = 0; // 0 panel, 1 governor, 2 board
    public Image rank;
    public Image faction;
    public Image role;
    public OfficerPortraitManager portrait;
    public GameObject governorFrame;
    public TextMeshProUGUI military;
    public TextMeshProUGUI social;
    public TextMeshProUGUI production;
    public TextMeshProUGUI loyalty;
    public GameObject boardFrame;
    public TextMeshProUGUI damage;
    public TextMeshProUGUI range;
    public TextMeshProUGUI fireRate;
    public TextMeshProUGUI morale;

    /// <summary>
    /// Mode 0 shows both frames, 1 only the governor frame, and any other value only the board
    /// frame. A hidden frame is not refreshed, so its text keeps whatever was last written.
    /// </summary>
    public void Init(Officer off, int displayMode)
    {
        portrait.Init(off);
        if(displayMode == 0)
        {
            governorFrame.SetActive(true);
            GovernorFrame(off);
            boardFrame.SetActive(true);
            BoardFrame(off);
        }
        else if(displayMode == 1)
        {
            governorFrame.SetActive(true);
            GovernorFrame(off);
            boardFrame.SetActive(false);
        }
        else
        {
            governorFrame.SetActive(false);
            boardFrame.SetActive(true);
            BoardFrame(off);
        }
        role.gameObject.SetActive(false);
    }

    public void GovernorFrame(Officer off)
    {
        // Values of zero or below are shown as "+0%", so a modifier of -3 reads the same as none,
        // while 12 reads "+12%".
        if(off.militaryModifier > 0)
        {
            military.text = "+" + off.militaryModifier + "%";
        }
        else
        {
            military.text = "+0%";
        }
        if (off.socialModifier > 0)
        {
            social.text = "+" + off.socialModifier + "%";
        }
        else
        {
            social.text = "+0%";
        }
        if (off.economyModifier > 0)
        {
            production.text = "+" + off.economyModifier + "%";
        }
        else
        {
            production.text = "+0%";
        }
        // Loyalty is printed without a plus sign and only once revealed; otherwise "?" stands in
        // its place.
        if (off.loyaltyRevealed)
        {
            loyalty.text = off.GetLoyalty() + "%";
        }
        else
        {
            loyalty.text = "?";
        }
    }

    public void BoardFrame(Officer off)
    {
        // Star counts are printed directly as percentages, so 2 damage stars show "+2%".
        if (off.damageStars > 0)
        {
            damage.text = "+" + off.damageStars + "%";
        }
        else
        {
            damage.text = "+0%";
        }
        if (off.rangeStars > 0)
        {
            range.text = "+" + off.rangeStars + "%";
        }
        else
        {
            range.text = "+0%";
        }
        if (off.fireRateStars > 0)
        {
            fireRate.text = "+" + off.fireRateStars + "%";
        }
        else
        {
            fireRate.text = "+0%";
        }
        if (off.moralStars > 0)
        {
            morale.text = "+" + off.moralStars + "%";
        }
        else
        {
            morale.text = "+0%";
        }
    }

    
}
