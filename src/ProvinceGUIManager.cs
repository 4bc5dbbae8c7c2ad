/*
 * Fills the province screen's labels once, from the province passed to Init. Province stats are
 * looked up in ProvinceAccess by the province's ID, stockpiles come from GameDataManager, and the
 * governor portrait is shown only when GameDataManager finds an officer for the province's
 * governorID. Init must run before the labels show real values. It also wires the leave button to
 * LeaveProvince, which shows a loading screen when one exists and then loads the main map scene.
 */
using UnityEngine;
using UnityEngine.UI;


public class ProvinceGUIManager : MonoBehaviour
{
    // Buttons
    public Button leaveProvinceButton;

    // Texts
    public Text provinceName;
    public Text settlementType;
    public Image settlementBackground;
    public Text attack;
    public Text defense;
    public Text espionage;
    public Text authority;
    public Text rebelliousActivity;
    public Text happiness;
    public Text population;
    public Text food;
    public Text research;
    public Text goldProduction;
    public Text woodProduction;
    public Text stoneProduction;
    public Text ironProduction;
    public Text gold;
    public Text wood;
    public Text stone;
    public Text iron;

    Province province;
    int provinceID;
    

    // provpert panel
    public OfficerPortraitManager governor;



    // init the gui, using the values of the loaded province
    public void Init (Province province) {
        this.province = province;
        // The ID is cached because every ProvinceAccess lookup below is keyed by it.
        provinceID = province.provinceID;

        // names
        provinceName.text = province.provinceName;
        settlementType.text = province.settlementName;

        // stats
        attack.text = ProvinceAccess.pa.GetAttack(provinceID).ToString() + "%";
        // Each of these six stats is shown as a percentage, so a value of 35 reads "35%".
        defense.text = ProvinceAccess.pa.GetDefense(provinceID).ToString() + "%";
        espionage.text = ProvinceAccess.pa.GetEspionage(provinceID).ToString() + "%";
        authority.text = ProvinceAccess.pa.GetAuthority(provinceID).ToString() + "%";
        rebelliousActivity.text = ProvinceAccess.pa.GetRebelliousActivity(provinceID).ToString() + "%";
        happiness.text = ProvinceAccess.pa.GetHappiness(provinceID).ToString() + "%";

        // space
        population.text = ProvinceAccess.pa.GetPopulation(provinceID).ToString() 
            + "/" + ProvinceAccess.pa.GetMaxPopulation(provinceID).ToString();
        // Food shows production followed by the required amount in parentheses; for example, 12
        // produced and 10 required reads "12 (10)".
        food.text = ProvinceAccess.pa.GetFoodProduction(provinceID).ToString() + 
            " (" + ProvinceAccess.pa.GetRequiredFoodProduction(provinceID).ToString() + ")";
        research.text = ProvinceAccess.pa.GetResearch(provinceID).ToString() + "/t.";


        // Production rates get a "/t" suffix, while the stockpiles below are shown as plain
        // totals.
        goldProduction.text = (ProvinceAccess.pa.GetGoldProduction(provinceID)).ToString() + "/t";
        woodProduction.text = (ProvinceAccess.pa.GetWoodProduction(provinceID)).ToString() + "/t";
        stoneProduction.text = (ProvinceAccess.pa.GetStoneProduction(provinceID)).ToString() + "/t";
        ironProduction.text = (ProvinceAccess.pa.GetIronProduction(provinceID)).ToString() + "/t";

        // These amounts come from GameDataManager with no province ID, so they are the same
        // whichever province is shown.
        gold.text = (GameDataManager._gm.Gold()).ToString();
        wood.text = (GameDataManager._gm.Wood()).ToString();
        stone.text = (GameDataManager._gm.Stone()).ToString();
        iron.text = (GameDataManager._gm.Iron()).ToString();

        // listeners
        leaveProvinceButton.onClick.AddListener(() => { LeaveProvince(); });

        // province governor info
        Officer gov = GameDataManager._gm.GetOfficer(province.governorID);
        // Whether the governor exists is checked through GameDataManager, but the portrait data
        // comes from ProvinceAccess.GetGovernor by provinceID.
        if (gov != null)
        {
            governor.gameObject.SetActive(true);
            governor.InitOfficer(ProvinceAccess.pa.GetGovernor(provinceID).portraitElements);
        }
        else
        {
            // With no governor, the portrait object is hidden instead of keeping an earlier
            // portrait.
            governor.gameObject.SetActive(false);
        }

    }


    /**
     * function that returns to the main map
     */
    public void LeaveProvince()
    {
        // The loading screen is optional; the scene load still runs when none exists.
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Returning to main map");
        }
        ScenesManager._sm.Load("03_MainMap",1.0f);
    }
}
