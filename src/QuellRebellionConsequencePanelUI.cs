/*
 * Shows the outcome of a rebellion-quelling attempt: a success or failure header plus up to seven
 * icon-and-text slots describing the effects. OpenSuccess and OpenFailure each pick a soft or hard
 * layout and fill the slots with sprites from Ico._i and text built from fixed base numbers. Each
 * then sets the animator's open flag and opens the dark background panel, and ClosePanel reverses
 * those two steps. The panel only displays values; nothing here changes game state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuellRebellionConsequencePanelUI : MonoBehaviour
{

	public Button closePanel;
	public GameObject successImage;
	public TextMeshProUGUI successText;

	public GameObject failureImage;
	public TextMeshProUGUI failureText;
	
	/// <summary>
	/// There are seven reusable slots, paired by number: modifierN_img holds the icon and
	/// modifierN_txt holds its value.
	/// </summary>
	public Image modifier0_img;
	public Image modifier1_img;
	public Image modifier2_img;
	public Image modifier3_img;
	public Image modifier4_img;
	public Image modifier5_img;
	public Image modifier6_img;
	public TextMeshProUGUI modifier0_txt;
	public TextMeshProUGUI modifier1_txt;
	public TextMeshProUGUI modifier2_txt;
	public TextMeshProUGUI modifier3_txt;
	public TextMeshProUGUI modifier4_txt;
	public TextMeshProUGUI modifier5_txt;
	public TextMeshProUGUI modifier6_txt;

	public DarkPanelManager darkPanel;

	public Animator panelAnimator;

	// Use this for initialization
	void Start()
	{
		// The close button is wired once in Start, and both Open methods rely on this listener
		// rather than adding their own.
		closePanel.onClick.AddListener(() => { ClosePanel(); });
	}

	/// <summary>
	/// With soft set, six slots are shown and the gold cost sits in slot 3. Otherwise five slots
	/// are shown, with slots 3 and 5 hidden. Every branch sets the active state of all seven slots,
	/// because a slot left on by an earlier opening would otherwise still show.
	/// </summary>
	public void OpenSuccess(bool soft)
	{

		successImage.SetActive(true);
		successText.gameObject.SetActive(true);
		failureImage.SetActive(false);
		failureText.gameObject.SetActive(false);


		if (soft)
		{

			//SPRITES
			modifier0_img.sprite = Ico._i.provinceStats["Rebellion"];
			// Each displayed number passes its base value through PositiveEffect or
			// NegativeEffect. The "+" is added here only where the code concatenates it; every
			// other entry shows whatever sign the call returns.
			modifier0_txt.text = TacticalMapManager.tmm.PositiveEffect(-5) + "%";
			modifier2_img.sprite = Ico._i.provinceStats["Happiness"];
			modifier2_txt.text = "+" + TacticalMapManager.tmm.PositiveEffect(5) + "%";
			modifier4_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS];
			modifier4_txt.text = "+" + TacticalMapManager.tmm.PositiveEffect(3) + "%";
			modifier6_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.ARMY];
			modifier6_txt.text = TacticalMapManager.tmm.NegativeEffect(-5) + "%";
			modifier1_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.CROWN];

			modifier1_txt.text = TacticalMapManager.tmm.NegativeEffect(-5) + "%";

			modifier0_img.gameObject.SetActive(true);
			modifier0_txt.gameObject.SetActive(true);
			modifier1_img.gameObject.SetActive(true);
			modifier1_txt.gameObject.SetActive(true);
			modifier2_img.gameObject.SetActive(true);
			modifier2_txt.gameObject.SetActive(true);
			modifier3_img.gameObject.SetActive(true);
			modifier3_txt.gameObject.SetActive(true);
			modifier4_img.gameObject.SetActive(true);
			modifier4_txt.gameObject.SetActive(true);
			modifier6_img.gameObject.SetActive(true);
			modifier6_txt.gameObject.SetActive(true);
			modifier3_img.sprite = Ico._i.resources["Gold"];
			// The gold cost is a fixed string and is not computed from game data.
			modifier3_txt.text = "-200";



			modifier5_img.gameObject.SetActive(false);
			modifier5_txt.gameObject.SetActive(false);
		}

		else
		{
			modifier0_img.sprite = Ico._i.provinceStats["Rebellion"];
			modifier0_txt.text = TacticalMapManager.tmm.PositiveEffect(-10) + "%";
			modifier1_img.sprite = Ico._i.provinceStats["Authority"];
			modifier1_txt.text = "+" + TacticalMapManager.tmm.PositiveEffect(5) + "%";
			modifier2_img.sprite = Ico._i.provinceStats["Happiness"];
			modifier2_txt.text = "+" + TacticalMapManager.tmm.NegativeEffect(-5) + "%";
			modifier4_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS];
			modifier4_txt.text = TacticalMapManager.tmm.NegativeEffect(-5) + "%";
			modifier6_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.ARMY];
			modifier6_txt.text = TacticalMapManager.tmm.PositiveEffect(5) + "%";

			modifier0_img.gameObject.SetActive(true);
			modifier0_txt.gameObject.SetActive(true);
			modifier1_img.gameObject.SetActive(true);
			modifier1_txt.gameObject.SetActive(true);
			modifier2_img.gameObject.SetActive(true);
			modifier2_txt.gameObject.SetActive(true);
			modifier4_img.gameObject.SetActive(true);
			modifier4_txt.gameObject.SetActive(true);
			modifier6_img.gameObject.SetActive(true);
			modifier6_txt.gameObject.SetActive(true);
			// Hard success hides slots 3 and 5, so a gold cost left over from a previous soft
			// success does not linger.
			modifier3_img.gameObject.SetActive(false);
			modifier5_img.gameObject.SetActive(false);


			modifier3_txt.gameObject.SetActive(false);
			modifier5_txt.gameObject.SetActive(false);
		}



		// The animator flag is set first and the dark overlay opened second; ClosePanel clears
		// both in the same order.
		panelAnimator.SetBool("open", true);

		darkPanel.Open();
	}

	/// <summary>
	/// Both failure layouts show only slots 0, 2 and 4 and hide the rest. Slot 4 uses
	/// event-seriousness icon 0 with the fixed text 10% for soft, and icon 1 with 15% for hard.
	/// </summary>
	public void OpenFailure(bool soft)
	{

		successImage.SetActive(false);
		successText.gameObject.SetActive(false);
		failureImage.SetActive(true);
		failureText.gameObject.SetActive(true);

		if (soft)
		{
			modifier0_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.ARMY];
			modifier0_txt.text = TacticalMapManager.tmm.NegativeEffect(-2) + "%";
			modifier2_img.sprite = Ico._i.resources["Gold"];
			modifier2_txt.text = "-200";
			modifier4_img.sprite = Ico._i.eventsSeriousness[0];
			modifier4_txt.text = "10%";

			modifier0_img.gameObject.SetActive(true);
			modifier0_txt.gameObject.SetActive(true);
			modifier1_img.gameObject.SetActive(false);
			modifier1_txt.gameObject.SetActive(false);
			modifier2_img.gameObject.SetActive(true);
			modifier2_txt.gameObject.SetActive(true);
			modifier3_img.gameObject.SetActive(false);
			modifier3_txt.gameObject.SetActive(false);
			modifier4_img.gameObject.SetActive(true);
			modifier4_txt.gameObject.SetActive(true);
			modifier5_img.gameObject.SetActive(false);
			modifier5_txt.gameObject.SetActive(false);
			modifier6_img.gameObject.SetActive(false);
			modifier6_txt.gameObject.SetActive(false);
		}

		else
		{
			modifier0_img.sprite = Ico._i.provinceStats["Happiness"];
			modifier0_txt.text = TacticalMapManager.tmm.NegativeEffect(-5) + "%";
			modifier2_img.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS];
			modifier2_txt.text = TacticalMapManager.tmm.NegativeEffect(-5) + "%";
			modifier4_img.sprite = Ico._i.eventsSeriousness[1];
			modifier4_txt.text = "15%";

			modifier0_img.gameObject.SetActive(true);
			modifier0_txt.gameObject.SetActive(true);
			modifier1_img.gameObject.SetActive(false);
			modifier1_txt.gameObject.SetActive(false);
			modifier2_img.gameObject.SetActive(true);
			modifier2_txt.gameObject.SetActive(true);
			modifier3_img.gameObject.SetActive(false);
			modifier3_txt.gameObject.SetActive(false);
			modifier4_img.gameObject.SetActive(true);
			modifier4_txt.gameObject.SetActive(true);
			modifier5_img.gameObject.SetActive(false);
			modifier5_txt.gameObject.SetActive(false);
			modifier6_img.gameObject.SetActive(false);
			modifier6_txt.gameObject.SetActive(false);
		}



		panelAnimator.SetBool("open", true);

		darkPanel.Open();
	}

	public void ClosePanel()
	{

		panelAnimator.SetBool("open", false);

		darkPanel.Close();
	}
}
