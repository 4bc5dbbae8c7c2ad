using UnityEngine;
using Vectrosity;
using TMPro;

/// <summary>
/// This Class is responsable for each dynamic label that appears next to each province in the tacticalmap
/// </summary>
public class MilitaryLabelsElement : MonoBehaviour
{
    public GameObject attackLabel;
    public GameObject defenseLabel;
    public GameObject espionageLabel;

    public GameObject attackIncoming;
    public GameObject attackOutgoing;
    public GameObject espionageIncoming;
    public GameObject espionageOutgoing;

    public TextMeshProUGUI attack;
    public TextMeshProUGUI defense;
    public TextMeshProUGUI espionage;

    public int provinceID;

    /// <summary>
    /// The animator's "fadeIn" bool drives both fading in and fading out; visible mirrors it so the
    /// manager can fade out only the shown labels.
    /// </summary>
    public Animator fadeAnimator;

    public bool visible = false;

    /// <summary>
    /// Handles each dynamic label consequent modification (ATK and DEF)
    /// </summary>
    /// <param name="valueAttack">Attack value to move</param>
    /// <param name="valueDefense">Defense value to move</param>
    public void ModLabel(int valueAttack, int valueDefense)
    {
        // If positive, paint it green
        // if not paint it red
        if (valueAttack > 0)
        {
            // Any strictly positive modifier is shown green; zero counts as negative and is shown
            // red.
            attack.color = new Color32(0, 133, 12, 255);
        }
        else
        {
            attack.color = new Color32(133, 0, 0, 255);
        }

        // Same procedure as above
        if (valueDefense > 0)
        {
            defense.color = new Color32(0, 133, 12, 255);
        }
        else
        {
            defense.color = new Color32(133, 0, 0, 255);
        }

        //Calculate each attack and defense value of the current province among with the indicated modifiers
        attack.text = Mathf.Clamp(ProvinceAccess.pa.GetAttack(provinceID) + valueAttack, 0, 100) + "%";
        // The shown value is clamped to 0..100, e.g. a base attack of 90 with a +20 modifier reads
        // "100%", and 10 with -30 reads "0%".
        defense.text = Mathf.Clamp(ProvinceAccess.pa.GetDefense(provinceID) + valueDefense, 0, 100) + "%";
    }

    /// <summary>
    /// Restore the defult values for each label and color, if any value was modfied beforehand
    /// </summary>
    public void Restore()
    {
        // Put each color in default color, which is black
        attack.color = Color.black;
        // Restore shows the raw province values without clamping, unlike ModLabel.
        defense.color = Color.black;

        // Repaint the current ATK and DEF values of the province
        attack.text = ProvinceAccess.pa.GetAttack(provinceID) + "%";
        defense.text = ProvinceAccess.pa.GetDefense(provinceID) + "%";
    }

    /// <summary>
    /// Method to inizialize the label, and inser it in the database of labels
    /// </summary>
    public void InitLabel()
    {
        // Insert reference to itself in the lable manager dictionary
        gameObject.transform.parent.GetComponent<MilitaryLabelsManager>().militaryLabels.Add(int.Parse(gameObject.name), this);

    }

    /// <summary>
    /// Activate and show the attack label
    /// </summary>
    public void ActivateAttack()
    {
        // Put on the label the actual atk and def values for the current province
        attack.text = ProvinceAccess.pa.GetAttack(provinceID) + "%";
        // The defence text is refreshed even though only the attack dial is shown, so switching
        // views later shows current values.
        defense.text = ProvinceAccess.pa.GetDefense(provinceID) + "%";

        // The arrows are set both ways on every activation, so a flag left from a previous view is
        // cleared.
        if(GameDataManager._gm.GetProvince(provinceID).incomingAttack.Count > 0)
        {
            attackIncoming.gameObject.SetActive(true);
        }
        else
        {
            attackIncoming.gameObject.SetActive(false);
        }

        if (GameDataManager._gm.GetProvince(provinceID).outgoingAttack.Count > 0)
        {
            attackOutgoing.gameObject.SetActive(true);
        }
        else
        {
            attackOutgoing.gameObject.SetActive(false);
        }

        // Enable the attack dial, disable others
        attackLabel.SetActive(true);
        defenseLabel.SetActive(false);
        espionageLabel.SetActive(false);

        // Start fadeIn animation
        fadeAnimator.SetBool("fadeIn", true);
        // Set after the fade starts so HidePlayerLabels sees this label as shown.
        visible = true;
    }

    /// <summary>
    /// Activate and show the reinforcements label
    /// </summary>
    public void ActivateReinforcements()
    {
        // Put on the label the actual atk and def values for the current province
        attack.text = ProvinceAccess.pa.GetAttack(provinceID) + "%";
        defense.text = ProvinceAccess.pa.GetDefense(provinceID) + "%";

        if (GameDataManager._gm.GetProvince(provinceID).incomingAttack.Count > 0)
        {
            attackIncoming.gameObject.SetActive(true);
        }
        else
        {
            attackIncoming.gameObject.SetActive(false);
        }

        if (GameDataManager._gm.GetProvince(provinceID).outgoingAttack.Count > 0)
        {
            attackOutgoing.gameObject.SetActive(true);
        }
        else
        {
            attackOutgoing.gameObject.SetActive(false);
        }

        // Enable the attack and defense dials, disable the espionage one
        attackLabel.SetActive(true);
        defenseLabel.SetActive(true);
        espionageLabel.SetActive(false);

        // Start fadeIn animation
        fadeAnimator.SetBool("fadeIn", true);
        visible = true;
    }

    /// <summary>
    /// Activate and show the espionage label
    /// </summary>
    public void ActivateScout()
    {
        // Put on the label the actual espionage value for the current province
        espionage.text = ProvinceAccess.pa.GetEspionage(provinceID) + "%";

        // Only the scout lists decide the espionage arrows; attack arrows keep whatever state they
        // had.
        if (GameDataManager._gm.GetProvince(provinceID).incomingScout.Count > 0)
        {
            espionageIncoming.gameObject.SetActive(true);
        }
        else
        {
            espionageIncoming.gameObject.SetActive(false);
        }

        if (GameDataManager._gm.GetProvince(provinceID).outgoingScout.Count > 0)
        {
            espionageOutgoing.gameObject.SetActive(true);
        }
        else
        {
            espionageOutgoing.gameObject.SetActive(false);
        }

        


        // Enable the espionage dial, disable others
        attackLabel.SetActive(false);
        defenseLabel.SetActive(false);
        espionageLabel.SetActive(true);

        // Start fadeIn animation
        fadeAnimator.SetBool("fadeIn", true);
        visible = true;
    }

    /// <summary>
    /// Fades out without deactivating anything; the dials keep their last active state until the
    /// next Activate call.
    /// </summary>
    public void HideLabel()
    {
        // Start the fadeOut animation
        fadeAnimator.SetBool("fadeIn", false);
        visible = false;
    }
}
