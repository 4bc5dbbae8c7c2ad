/*
 * Keeps one score keeper alive across scenes, changes the shared score stored in GameDataManager's
 * data, and then pushes the total to a Steam leaderboard. AddToScore scales an amount by game-mode
 * and difficulty multipliers, and AddBattleScore adds it unscaled. FinalScore sums per-province
 * bonuses and passes that sum through AddToScore.
 */
using UnityEngine;

public class CampaignScoreManager : MonoBehaviour
{
	public static CampaignScoreManager _csm;

	public void Awake() {
        // The first instance survives scene loads; a later copy destroys its own GameObject, so
        // the static reference stays on the first instance.
        if (_csm == null) {
            DontDestroyOnLoad(this.gameObject);
            _csm = this;
        } else {
            if (_csm != this) {
                Destroy(this.gameObject);
            }
        }
	}

	public int Score() {
		return GameDataManager._gm.data.score;;
	}

	public void AddToScore(int mod) {
		int mod_ = mod;

		// Campaign mode scales only for tributes, while sandbox adds 0.15 for each enabled option.
		// Each step rounds up with CeilToInt. For example, 10 in a campaign with tributes becomes
		// 12 (11.5 rounded up), then 11 on difficulty 0 (10.2 rounded up) or 15 on difficulty 2
		// (14.4 rounded up).
		if (CampaignManager.campaign.IsCampaignActive()) {
			if (GameDataManager._gm.hasTributes) {
				mod_ = Mathf.CeilToInt(mod_ * 1.15f);
			}
		} else {
			float extra = 0f;

			if (GameDataManager._gm.hasTributes) {
				extra += 0.15f;
			}

			if (GameDataManager._gm.hasRiots) {
				extra += 0.15f;
			}

			mod_ = Mathf.CeilToInt(mod_ * (1f + extra));
		}

		switch (Difficulty.diff.chosenDifficulty) {
			case 0: {
				mod_ = Mathf.CeilToInt(mod_ * 0.85f);
				break;
			}

			case 2: {
				mod_ = Mathf.CeilToInt(mod_ * 1.2f);
				break;
			}

			default: {
				break;
			}
		}



		// The clamp stops the score from going below 0 when a negative amount is larger than the
		// current score.
		GameDataManager._gm.data.score = Mathf.Clamp(GameDataManager._gm.data.score + mod_, 0, int.MaxValue);
		UpdateSteamScore();
	}

	public void AddBattleScore(int mod) {
		GameDataManager._gm.data.score = Mathf.Clamp(GameDataManager._gm.data.score + mod, 0, int.MaxValue);
		UpdateSteamScore();
	}

	public void FinalScore() {
		int killBonus = 0;
		// Each province can add or subtract up to 200: 100 for rebel activity of at most 5 or at
		// least 50, and 100 for authority or happiness at the 75 or 30 thresholds.
		foreach (Province prov in GameDataManager._gm.Provinces().Values) {
			// each province with low rebelliousness gives a bonus, one with high rebelliousness a malus
			if (ProvinceAccess.pa.GetRebelliousActivity(prov.provinceID) <= 5) {
				killBonus += 100;
			} else if (ProvinceAccess.pa.GetRebelliousActivity(prov.provinceID) >= 50) {
				killBonus -= 100;
			}

			// each province with high authority or happiness gives a bonus, one with low values a malus
			if (ProvinceAccess.pa.GetAuthority(prov.provinceID) >= 75 || ProvinceAccess.pa.GetHappiness(prov.provinceID) >= 75) {
				killBonus += 100;
			} else if (ProvinceAccess.pa.GetAuthority(prov.provinceID) <= 30 || ProvinceAccess.pa.GetHappiness(prov.provinceID) <= 30) {
				killBonus -= 100;
			}
		}

		// Because the sum goes through AddToScore, the province total also gets the mode and
		// difficulty multipliers.
		AddToScore(killBonus);
		UpdateSteamScore();
	}

	public void UpdateSteamScore() {
		// Nothing is sent while Steam is not initialized; otherwise the campaign flag picks which
		// leaderboard gets the total.
		if (SteamManager.Initialized && CampaignManager.campaign.IsCampaignActive()) {
			LeaderboardsManager._lm.UpdateCampaignScore(Score());
		}
		if (SteamManager.Initialized && !CampaignManager.campaign.IsCampaignActive()) {
			LeaderboardsManager._lm.UpdateSandboxScore(Score());
		}
	}
}
