/*
 * Holds the single headquarters manager, picks the headquarters tier and castle health, loads its
 * asset bundle, and spawns and equips the headquarters. Each lifecycle hook subscribes once to an
 * EventManager event, and the awaken handler keeps the first instance as _manager and destroys
 * later ones. LoadAndSetupHQ must finish before InstantiateHQ, because the spawned headquarters is
 * initialised with the hqType it chose. TakeHit and GetDamaged forward to the spawned instance and
 * do nothing before it exists.
 */
using System.Collections;
using UnityEngine;

public class HQManager : MonoBehaviour
{
	public static HQManager _manager;

	public GameObject arrowPrefab;

	public HeadQuarter hq;

	public GameObject hqPrefab;

	public HQ hqType;

	public Transform hqPositionMarker;

	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	private void AwakeCall(AwakenCompletedEvent e)
	{
		if (_manager == null)
		{
			_manager = this;
		}
		else if (_manager != this)
		{
			Destroy(gameObject);
		}
	}

	public void Init()
	{
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	private void InitCall(InitCompletedEvent e)
	{
	}

	public void InitDependencies()
	{
		EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
	}

	private void InitDependencies(InitDependenciesEvent e)
	{
	}

	private int availableLvl = 2;

	/// <summary>
	/// Tier is the lower of maxTier and the unlocked castle tier, read from ArcadeTechManager when
	/// it exists and from TechnologyManager otherwise. Health becomes ceil(castleHealth × (1 +
	/// modifier)) plus 0, 25 or 50 for tiers 0, 1 and 2, so 100 with modifier 0.25 at tier 1 gives
	/// 125 + 25 = 150. A tier outside 0 to 2 leaves hqType and health as they were but still loads
	/// the bundle.
	/// </summary>
	public IEnumerator LoadAndSetupHQ(bool hasHQ, int maxTier)
	{
		if (hasHQ)
		{
			var hqMaxTier = Mathf.Min(ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.CastleTierUnlocked() : ArcadeTechManager._atm.CastleTierUnlocked(), maxTier);
			switch (hqMaxTier)
			{
				case 0:
					hqType = HQ.Village;
					// Health takes its modifier from TechnologyManager whenever that is present
					// and otherwise from ArcadeTechManager. The current value is reset to the new
					// maximum, so the bar starts full.
					if (TechnologyManager.techCtrl != null) MapManager.mm.currentCastleHealth = MapManager.mm.castleHealth = Mathf.CeilToInt(MapManager.mm.castleHealth * (1f + TechnologyManager.techCtrl.CastleHealthModifier()));
                    else MapManager.mm.currentCastleHealth = MapManager.mm.castleHealth = Mathf.CeilToInt(MapManager.mm.castleHealth * (1f + ArcadeTechManager._atm.CastleHealthModifier()));
					GUIManager.GUIMain.lowerRightUI.UpdateHealthBar(1f);
					break;
				case 1:
					hqType = HQ.Fort;
					if (TechnologyManager.techCtrl != null) MapManager.mm.currentCastleHealth = MapManager.mm.castleHealth = Mathf.CeilToInt(MapManager.mm.castleHealth * (1f + TechnologyManager.techCtrl.CastleHealthModifier())) + 25;
                    else MapManager.mm.currentCastleHealth = MapManager.mm.castleHealth = Mathf.CeilToInt(MapManager.mm.castleHealth * (1f + ArcadeTechManager._atm.CastleHealthModifier())) + 25;
					GUIManager.GUIMain.lowerRightUI.UpdateHealthBar(1f);
					break;
				case 2:
					hqType = HQ.Fortress;
					if (TechnologyManager.techCtrl != null) MapManager.mm.currentCastleHealth = MapManager.mm.castleHealth = Mathf.CeilToInt(MapManager.mm.castleHealth * (1f + TechnologyManager.techCtrl.CastleHealthModifier())) + 50;
                    else MapManager.mm.currentCastleHealth = MapManager.mm.castleHealth = Mathf.CeilToInt(MapManager.mm.castleHealth * (1f + ArcadeTechManager._atm.CastleHealthModifier())) + 50;
					GUIManager.GUIMain.lowerRightUI.UpdateHealthBar(1f);
					break;
			}

			yield return StartCoroutine(AssetsBundleManager._abm.LoadHQBundle(hqType));
		}
		else
		{
			yield return null;
		}
	}

	public void InstantiateHQ()
	{
		var refHQ = Instantiate(hqPrefab, hqPositionMarker.position, Quaternion.identity);
		hq = refHQ.GetComponent<HeadQuarter>();
		// The grid cell is looked up with the marker's y before its x.
		hq.InitHQ(GridManager.gm.GetCell(hqPositionMarker.position.y, hqPositionMarker.position.x), hqType);
		var isSpikeAvailable = ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsCastleAbilityUnlocked("Headquarters Spiked Moat") : ArcadeTechManager._atm.IsCastleAbilityUnlocked("Headquarters Spiked Moat");
		// availableLvl starts at 2, so while it is unchanged the spiked moat and the arrow towers
		// follow only their unlock state.
		if (isSpikeAvailable && availableLvl >= 1) hq.ActivateSpikes(true);
		else hq.ActivateSpikes(false);

		var isArrowAvailable = ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsCastleAbilityUnlocked("Headquarters Arrow Towers") : ArcadeTechManager._atm.IsCastleAbilityUnlocked("Headquarters Arrow Towers");
		if (isArrowAvailable && availableLvl >= 1) hq.ActivateShootingTowers(true);
		else hq.ActivateShootingTowers(false);
	}

	public void UnloadHQ()
	{

	}
	public void TakeHit()
	{
		if (hq != null)
		{
			hq.TakeHit();
		}
	}

	public void GetDamaged()
	{
		if (hq != null)
		{
			hq.HQDamaged();
		}
	}
} // class
