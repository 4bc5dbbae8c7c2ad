/*
 * Shows the outcome of an autoresolved battle and writes it back to the campaign state when the
 * player closes it. StartShow runs as a coroutine with a result from 0 to 3. It opens the dark
 * overlay and shows loading icons for 2.5 seconds while an ambient sound plays. It then reveals
 * the defeat banner for 0, or the victory banner with that many stars, and sets the localized
 * message at that index of results. The result is kept so that ClosePanel, wired to the close
 * button, can close both battle panels and call Lose or Win. Start fills results, so it must run
 * before StartShow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AutoresolveResultsPanelUI : MonoBehaviour
{
	public TextMeshProUGUI resultsText;
	/// <summary>
	/// Start appends four keys, one per result value, and each is passed to the localization lookup
	/// as a key rather than shown directly.
	/// </summary>
	public List<string> results;
	public Animator victoryTextAnimator;
	public Animator defeatTextAnimator;
	public GameObject loadingIcons;
	public GameObject resultIcons;
	public DarkPanelManager darkPanel;
	public GameObject contentPanel;
	public Button closeButton;
	public Animator star1;
	public Animator star2;
	public Animator star3;

	public AutoresolveUI autoresolvePanel;
	public FullBattlePanel fullBattlePanel;

	/// <summary>
	/// Last result given to StartShow; in ClosePanel 0 means defeat, and any other value is treated
	/// as a win with that many stars.
	/// </summary>
	int endResult;

	// Start is called before the first frame update
	void Start()
	{
		results.Add("A tragedy Sir! We lost, our towers lie in ruins!");
		results.Add("Well, Sir, at least we survived! We won, anyway!");
		results.Add("Well done Commander. A good battle, the enemy is routed!");
		results.Add("Congratulations Commander. A most glorious victory!");

		closeButton.onClick.AddListener(() =>
		{
			ClosePanel();
		});

		// The panel sits at the origin and stays hidden until StartShow activates it.
		contentPanel.transform.position = Vector2.zero;
		contentPanel.SetActive(false);
	}

	public IEnumerator StartShow(int result)
	{
		endResult = result;

		darkPanel.Open();
		contentPanel.SetActive(true);
		resultIcons.SetActive(false);
		loadingIcons.SetActive(true);

		// Both banners are hidden first, so only the one chosen after the wait is visible, even
		// when the panel was shown before.
		defeatTextAnimator.gameObject.SetActive(false);
		victoryTextAnimator.gameObject.SetActive(false);

		AudioObject battleSound = AudioController.Play("RiotAmbient");

		yield return new WaitForSeconds(2.5f);
		
		// The sound is faded only when Play returned an object.
		if (battleSound != null)
		{
			battleSound.FadeOut(1.0f);
		}

		resultIcons.SetActive(true);
		loadingIcons.SetActive(false);

		// Each star waits 0.1 seconds so stars appear one after another. For result 2 the order is
		// banner, star1, star2, then the text after 0.3 seconds in total. A value outside 0–3
		// matches no case: the icons still switch, but no banner or text is set.
		switch (result)
		{
			case 0:
				defeatTextAnimator.gameObject.SetActive(true);
				defeatTextAnimator.SetBool("on", true);
				resultsText.text = I2.Loc.LocalizationManager.GetTranslation(results[result]);
				break;
			case 1:
				victoryTextAnimator.gameObject.SetActive(true);
				victoryTextAnimator.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				star1.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				resultsText.text = I2.Loc.LocalizationManager.GetTranslation(results[result]);
				break;
			case 2:
				victoryTextAnimator.gameObject.SetActive(true);
				victoryTextAnimator.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				star1.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				star2.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				resultsText.text = I2.Loc.LocalizationManager.GetTranslation(results[result]);
				break;
			case 3:
				victoryTextAnimator.gameObject.SetActive(true);
				victoryTextAnimator.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				star1.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				star2.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				star3.SetBool("on", true);
				yield return new WaitForSeconds(.1f);
				resultsText.text = I2.Loc.LocalizationManager.GetTranslation(results[result]);
				break;
		}
	}

	public void ClosePanel()
	{
		darkPanel.Close();
		contentPanel.SetActive(false);

		// Both branches close the autoresolve panel and the full battle panel; only the choice
		// between Lose and Win differs.
		if (endResult == 0)
		{
			autoresolvePanel.CancelAutoresolve();
			fullBattlePanel.ClosePanel();
			Lose();
		}
		else
		{
			autoresolvePanel.CancelAutoresolve();
			fullBattlePanel.ClosePanel();
			Win(endResult);
		}
	}

	public void Win(int stars)
	{
		// A win stores victory 2 and the star count. It then clears the attacking province's
		// attacking flag and restores its military from asa before returning from battle.
		GameDataManager._gm.CurrentBattle().victory = 2;
		GameDataManager._gm.CurrentBattle().stars = stars;
		GameDataManager._gm.GetProvince(GameDataManager._gm.CurrentBattle().attackingProvince).attacking = false;
		GameDataManager._gm.GetProvince(GameDataManager._gm.CurrentBattle().attackingProvince).RestoreMilitary(GameDataManager._gm.CurrentBattle().asa);
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		GameDataManager._gm.ComingFromBattle(true);
	}

	public void Lose()
	{
		// Same steps as Win, but with victory 0 and no stars written.
		GameDataManager._gm.CurrentBattle().victory = 0;
		GameDataManager._gm.GetProvince(GameDataManager._gm.CurrentBattle().attackingProvince).attacking = false;
		GameDataManager._gm.GetProvince(GameDataManager._gm.CurrentBattle().attackingProvince).RestoreMilitary(GameDataManager._gm.CurrentBattle().asa);
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		GameDataManager._gm.ComingFromBattle(true);
	}
}
