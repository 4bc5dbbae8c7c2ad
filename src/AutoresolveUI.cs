/*
 * Computes and shows the odds of winning a battle without playing it, then rolls the outcome.
 * OpenAutoresolve sums seven parts, clamps the total to 5–95 in victoryChance, derives the star
 * chances and opens the panel. The parts are a base chance from the province's place in mapsOrder,
 * the battle modifier, research, Heimer, officers, scouting and difficulty. The autoresolve button
 * then calls CalculateResults and passes its 0–3 result to the results panel's coroutine. The
 * chances live in fields between these calls, so OpenAutoresolve must run before AutoResolve.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AutoresolveUI : MonoBehaviour
{
	public DarkPanelManager darkPanel;
	public Button autoresolveButton;
	public Button closeButton;
	public GameObject panel;

	/// <summary>
	/// A province's index in this list sets its base chance: each later position costs 2 points.
	/// Awake overwrites any inspector value.
	/// </summary>
	public List<int> mapsOrder;

	int baseValue;
	int battleModifiersValue;
	int researchValue;
	int heimerValue;
	int officersValue;
	int scoutingValue;
	int difficultyValue;
	int oneStarChance;
	int twoStarsChance;
	int threeStarsChance;
	int victoryChance;

	public TextMeshProUGUI baseValueTMP;
	public TextMeshProUGUI battleModifierValueTMP;
	public TextMeshProUGUI researchValueTMP;
	public TextMeshProUGUI heimerValueTMP;
	public TextMeshProUGUI officersValueTMP;
	public TextMeshProUGUI scoutingValueTMP;
	public TextMeshProUGUI difficultyValueTMP;
	public TextMeshProUGUI victoryChanceTMP;
	public TextMeshProUGUI oneStar;
	public TextMeshProUGUI twoStars;
	public TextMeshProUGUI threeStars;

	public AutoresolveResultsPanelUI resultsPanel;

	/// <summary>
	/// Set by OpenAutoresolve before the base chance is computed, so the riot bonus applies to that
	/// call.
	/// </summary>
	bool isRiot = false;

	private void Awake()
	{
		mapsOrder = new List<int> {
			0,
			1,
			4,
			6,
			2,
			3,
			5,
			7,
			9,
			16,
			17,
			10,
			11,
			12,
			13,
			14,
			8,
			22,
			15,
			23,
			24,
			19,
			18,
			20,
			21,
			25
		};
	}

	void Start()
    {
		autoresolveButton.onClick.AddListener(() =>
		{
			AutoResolve();
		});

		closeButton.onClick.AddListener(() =>
		{
			CancelAutoresolve();
		});

		panel.transform.position = Vector2.zero;
		panel.SetActive(false);
	}

	public int BaseVictoryChance(int province)
	{
		// In a riot the bonus is 30, 20 or 15 for difficulty 0, 1 or 2, and nothing otherwise.
		int bonus = 0;
		if (isRiot)
		{
			switch (Difficulty.diff.chosenDifficulty)
			{
				case 0:
					bonus += 30;
					break;
				case 1:
					bonus += 20;
					break;
				case 2:
					bonus += 15;
					break;
				default:
					break;
			}
		}
		// Provinces with a stored battle result add BattleResultsModifier and are capped at 90;
		// others are capped at 80. Index 15 or later adds 10 or 5. Example: index 4 with no result
		// and no riot gives 65 − 8 = 57; index 20 gives 65 − 40 + 5 = 30.
		if (GameDataManager._gm.data.battleResults.ContainsKey(province))
		{
			if (mapsOrder.IndexOf(province) >= 15)
			{
				// The inner clamp keeps the index part within 0–65 before the modifier and bonus
				// are added.
				return Mathf.RoundToInt(Mathf.Clamp((Mathf.Clamp((65f - (float)mapsOrder.IndexOf(province) * 2f), 0f, 65f) + 10f + GameDataManager._gm.BattleResultsModifier(province) + (float)bonus), 0f, 90f));
			}
			else
			{
				return Mathf.RoundToInt(Mathf.Clamp((Mathf.Clamp((65f - (float)mapsOrder.IndexOf(province) * 2f), 0f, 65f) + GameDataManager._gm.BattleResultsModifier(province) + (float)bonus), 0f, 90f));
			}
		}
		else
		{
			if (mapsOrder.IndexOf(province) >= 15)
			{
				return Mathf.RoundToInt(Mathf.Clamp((65f - ((float)mapsOrder.IndexOf(province) * 2f) + 5f + (float)bonus), 0f, 80f));
			}
			else
			{
				return Mathf.RoundToInt(Mathf.Clamp((65f - ((float)mapsOrder.IndexOf(province) * 2f) + (float)bonus), 0f, 80f));
			}
		}
	}

	public int BattleModifier()
	{
		return Mathf.Clamp(GameDataManager._gm.CurrentBattle().modifier, -50, 35);
	}

	public int Research()
	{
		float unlockModifier = TechnologyManager.techCtrl._res.unlocksBattleBonus;
		float upgradesModifier = TechnologyManager.techCtrl._res.upgradesBattleBonus;
		// Two tech bonuses plus 2, clamped to 0–45, so the value is never negative and is shown
		// with a plus sign.
		return Mathf.RoundToInt(Mathf.Clamp(unlockModifier + upgradesModifier + 2, 0f, 45f));
	}

	public int Heimer(int province)
	{
		// With an HQ the two character modifiers plus 5 are rounded; without one the value is a
		// flat −10.
		if (ProvinceAccess.pa.HasHQ(province))
		{
			return Mathf.RoundToInt(MainCharacterManager._mcm.TcDamageMod() + MainCharacterManager._mcm.LdAuthorityMod() + 5);
		}
		return -10;
	}

	public int Officers()
	{
		int value = 0;
		int amount = GameDataManager._gm.GetBoardOfficers().Count;
		// Value starts at amount − 3, a one-point penalty per seat short of three. Each filled
		// seat (not −1) adds rank + 1. Example: seats [−1, rank 2, rank 0] give 0 + 3 + 1 = 4.
		value -= 3 - amount;
		for (int i = 0; i < amount; i++)
		{
			if (GameDataManager._gm.GetBoardOfficers()[i] != -1)
			{
				value += GameDataManager._gm.GetOfficer(GameDataManager._gm.GetBoardOfficers()[i]).rank + 1;
			}
		}
		return value;
	}

	public int Scouting()
	{
		int province;
		// For hostile battles the attacking province is checked, otherwise the defending one; a
		// scouted defense gives +5, else −5.
		if (GameDataManager._gm.CurrentBattle().hostile)
		{
			province = GameDataManager._gm.CurrentBattle().attackingProvince;
		}
		else
		{
			province = GameDataManager._gm.CurrentBattle().defendingProvince;
		}

		if (ProvinceAccess.pa.ProvinceDefenseScouted(province))
		{
			return 5;
		}
		else
		{
			return -5;
		}
	}

	public void ChancesStarsFromTotal()
	{
		// Three stars take the points above 75 (up to 25), two stars the points above 40 (up to
		// 35), one star the chance up to 40 (at least 5). Example: victoryChance 80 gives 5, 35
		// and 40.
		threeStarsChance = Mathf.Clamp(Mathf.Max(victoryChance - 75, 0), 0, 25);
		twoStarsChance = Mathf.Clamp(Mathf.Max(victoryChance - 40, 0), 0, 35);
		oneStarChance = Mathf.Clamp(Mathf.Min(victoryChance, 40), 5, 40);

		oneStar.text = oneStarChance + "%";
		twoStars.text = twoStarsChance + "%";
		threeStars.text = threeStarsChance + "%";
	}

	public int DifficultyValue()
	{
		// Difficulty 0 adds 12, 2 subtracts 10, others add nothing.
		switch (Difficulty.diff.chosenDifficulty)
		{
			case 0:
				return 12;
			case 1:
				return 0;
			case 2:
				return -10;
			default:
				return 0;
		}
	}

	public void OpenAutoresolve(int province, bool riot)
	{
		isRiot = riot;
		baseValue = BaseVictoryChance(province);
		battleModifiersValue = BattleModifier();
		researchValue = Research();
		heimerValue = Heimer(province);
		officersValue = Officers();
		scoutingValue = Scouting();
		difficultyValue = DifficultyValue();

		baseValueTMP.text = baseValue.ToString() + "%";
		// Positive values get an explicit plus; negatives carry their own sign and zero shows as
		// "0%".
		battleModifierValueTMP.text = battleModifiersValue > 0 ? "+" + battleModifiersValue.ToString() + "%" : battleModifiersValue.ToString() + "%";
		researchValueTMP.text = "+" + researchValue.ToString() + "%";
		heimerValueTMP.text = heimerValue > 0 ? "+" + heimerValue.ToString() + "%" : heimerValue.ToString() + "%";
		officersValueTMP.text = officersValue > 0 ? "+" + officersValue.ToString() + "%" : officersValue.ToString() + "%";
		scoutingValueTMP.text = scoutingValue > 0 ? "+" + scoutingValue.ToString() + "%" : scoutingValue.ToString() + "%";
		difficultyValueTMP.text = difficultyValue > 0 ? "+" + difficultyValue.ToString() + "%" : difficultyValue.ToString() + "%";
		victoryChance = Mathf.Clamp(baseValue + battleModifiersValue + researchValue + scoutingValue + heimerValue + officersValue + difficultyValue, 5, 95);
		victoryChanceTMP.text = victoryChance.ToString() + "%";

		ChancesStarsFromTotal();
		darkPanel.Open();
		panel.SetActive(true);
	}

	public void AutoResolve()
	{
		int result = CalculateResults();
		StartCoroutine(resultsPanel.StartShow(result));
	}

	public void CancelAutoresolve()
	{
		darkPanel.Close();
		panel.SetActive(false);
	}

	public int CalculateResults()
	{
		// Random.Range with ints excludes the upper bound, so the roll is 1–99. Luck lowers it,
		// then it is clamped to 1–100; a lower die is better.
		int die = Mathf.Clamp((UnityEngine.Random.Range(1, 100) - MainCharacterManager._mcm.GetLuck()), 1, 100);

		// A die above victoryChance is a defeat and takes 500 from the score when a score manager
		// exists. A win adds 500. Among wins, the first threeStarsChance values give 3 and the
		// next twoStarsChance give 2. Example (80, 5, 35): die 1–5 gives 3, 6–40 gives 2, 41–80
		// gives 1, 81 and above gives 0. oneStarChance plays no part in the roll.
		if (die > victoryChance)
		{
			if (CampaignScoreManager._csm != null)
			{
				CampaignScoreManager._csm.AddToScore(-500);
			}
			return 0;
		}
		else
		{
			if (CampaignScoreManager._csm != null)
			{
				CampaignScoreManager._csm.AddToScore(500);
			}
			if (die <= threeStarsChance)
			{
				return 3;
			}
			else if (die > threeStarsChance && die <= (twoStarsChance + threeStarsChance))
			{
				return 2;
			}
			else
			{
				return 1;
			}
		}
	}
}
