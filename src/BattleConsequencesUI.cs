/*
 * Shows the victory screen where the player occupies or pillages a conquered province. Init wires
 * the buttons and hover trackers and must run before OpenPanel. OpenPanel reads the current
 * battle, builds the header and computes both loot arrays from the defending province's resources,
 * showing the occupy figures. Hovering pillage swaps in the plunder figures and blood overlays;
 * hovering occupy or leaving either button restores them. Each button conquers the defending
 * province with its pillage flag and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleConsequencesUI : MonoBehaviour
{
	public DarkPanelManager darkPanel;
	public TextMeshProUGUI headerText;
	public Button occupyButton;
	public Button pillageButton;
	public GameObject blood0;
	public GameObject blood1;
	public GameObject blood2;
	public GameObject blood3;

	public GameObject consequencesPanel;
	public GameObject contentPanel;
	public TextMeshProUGUI gold;
	public TextMeshProUGUI wood;
	public TextMeshProUGUI stone;
	public TextMeshProUGUI iron;

	private Battle thisBattle;
	/// <summary>
	/// Set in OpenPanel: loot from Loot(false) for occupying, plunderLoot from Loot(true) for
	/// pillaging. Both are read by index 0–3 as gold, wood, stone and iron.
	/// </summary>
	private int[] loot;
	private int[] plunderLoot;

	public void Init()
	{		
		occupyButton.onClick.AddListener(() =>
		{
			Occupy();
		});

		pillageButton.onClick.AddListener(() =>
		{
			Pillage();
		});

		contentPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		contentPanel.gameObject.SetActive(false);
		MouserPointerHandler.mph.AddMouseTracker(occupyButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(pillageButton.gameObject, OnPointerEnter, OnPointerExit);
	}

	public void OpenPanel()
	{
		thisBattle = GameDataManager._gm.CurrentBattle();
		
		headerText.text = I2.Loc.LocalizationManager.GetTranslation("Victory in #A").Replace("#A", I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(thisBattle.defendingProvince)));

		
		// If Loot throws, the province's resources are replaced with a new ProvinceResources and
		// both arrays are computed once more; a second failure is not caught.
		try
		{
			loot = GameDataManager._gm.GetProvince(thisBattle.defendingProvince).provinceResources.Loot(false);
			plunderLoot = GameDataManager._gm.GetProvince(thisBattle.defendingProvince).provinceResources.Loot(true);
		}
		catch (System.Exception)
		{
			GameDataManager._gm.GetProvince(thisBattle.defendingProvince).provinceResources = new ProvinceResources(thisBattle.defendingProvince);
			loot = GameDataManager._gm.GetProvince(thisBattle.defendingProvince).provinceResources.Loot(false);
			plunderLoot = GameDataManager._gm.GetProvince(thisBattle.defendingProvince).provinceResources.Loot(true);
		}


		gold.text = loot[0].ToString();
		wood.text = loot[1].ToString();
		stone.text = loot[2].ToString();
		iron.text = loot[3].ToString();


		// Tells the tactical GUI the panel is open; ClosePanel clears it.
		TacticalGUIManager.tgm.battleConsequencesUIPanelOpen = true;
		contentPanel.gameObject.SetActive(true);
		darkPanel.Open();
		
	}

	public void ClosePanel()
	{
		contentPanel.gameObject.SetActive(false);
		blood0.SetActive(false);
		blood1.SetActive(false);
		blood2.SetActive(false);
		blood3.SetActive(false);
		consequencesPanel.gameObject.SetActive(false);
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		TacticalGUIManager.tgm.battleConsequencesUIPanelOpen = false;
		// Puts the occupy figures back and hides the overlays so the panel closes in its normal
		// state.
		HidePreviewPillage();
		darkPanel.Close();
	}

	public void Occupy()
	{
		// The second argument selects pillage: false here, true in Pillage. The panel closes after
		// the conquest call.
		TacticalMapManager.tmm.asm.Conquer(thisBattle.defendingProvince, false);
		ClosePanel();
	}

	public void Pillage()
	{
		TacticalMapManager.tmm.asm.Conquer(thisBattle.defendingProvince, true);
		ClosePanel();
	}

	public void PreviewPillage()
	{
		gold.text = plunderLoot[0].ToString();
		wood.text = plunderLoot[1].ToString();
		stone.text = plunderLoot[2].ToString();
		iron.text = plunderLoot[3].ToString();
		blood0.SetActive(true);
		blood1.SetActive(true);
		blood2.SetActive(true);
		blood3.SetActive(true);
		consequencesPanel.gameObject.SetActive(true);
	}

	public void HidePreviewPillage()
	{
		gold.text = loot[0].ToString();
		wood.text = loot[1].ToString();
		stone.text = loot[2].ToString();
		iron.text = loot[3].ToString();
		blood0.SetActive(false);
		blood1.SetActive(false);
		blood2.SetActive(false);
		blood3.SetActive(false);
		consequencesPanel.gameObject.SetActive(false);
		
	}

	public void OnPointerEnter(GameObject hovered)
	{
		// Buttons are matched by GameObject name, so they must be named exactly "PillageButton"
		// and "OccupyButton"; any other name does nothing.
		switch (hovered.name)
		{
			case "PillageButton":
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Pillage the province!");
					PreviewPillage();
					break;
				}
			case "OccupyButton":
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Occupy without bloodshed");
					HidePreviewPillage();
					break;
				}
		}
	}

	public void OnPointerExit(GameObject hovered)
	{
		// Any exit hides the tooltip and returns to the occupy figures.
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		HidePreviewPillage();
	}
}
