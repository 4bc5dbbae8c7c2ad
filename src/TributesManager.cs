/*
 * Runs the tribute cycle owed to the crown. On each new turn it advances the tribute state and
 * blocks the turn with the tribute panel when payment is due. It also replaces a province modifier
 * after a paid or failed tribute. It computes tribute amounts scaled by difficulty and relations
 * with the crown, and predicts the resources left after paying. Game state is read and written
 * through the GameDataManager._gm singleton.
 */
using UnityEngine;

public class TributesManager : MonoBehaviour {

    public static TributesManager _manager;

    /// <summary>
    /// Read-only count, fixed at 5 for every instance.
    /// </summary>
    public readonly int failedTributesToLose = 5;

    /// <summary>
    /// Keeps the first instance as _manager and destroys duplicate GameObjects.
    /// </summary>
    void Awake() {
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    void Update() {

    }

    public void NewTurn() {
        if (GameDataManager._gm.hasTributes)
        {
            if (GameDataManager._gm.TributeActive())
            {
                // When UpdateTurnTributes returns true, the turn is blocked and the tribute panel
                // opened. The counter below is refreshed every turn while a tribute is active,
                // whether or not payment is due.
                if (GameDataManager._gm.UpdateTurnTributes())
                {
                    GameDataManager._gm.TurnBlockedByTribute(true);
                    TacticalGUIManager.tgm.tributeUI.OpenPanel(true);
                }
                TacticalGUIManager.tgm.tributeTimerUI.UpdateTributesCounter();
            }
        }
    }


    public void ApplySuccessfulPaymentModifiers() {
        foreach (int pId in GameDataManager._gm.PlayerProvinces()) {
            // The modifier is removed before it is added with the same identifying arguments, so
            // repeated payments replace it rather than stacking. Paying sets +5 on every player
            // province.
            GameDataManager._gm.Provinces()[pId].RemoveModifier(7, 6, 25051982);
            GameDataManager._gm.Provinces()[pId].AddModifier(pId, 7, 6, 25051982, 5, "Paid Tribute", 1);
        }
    }


    public void ApplyFailedPaymentModifiers() {
        foreach (int pId in GameDataManager._gm.PlayerProvinces()) {
            // Same replace-then-add pattern as for a successful payment, but with a value of -5.
            GameDataManager._gm.Provinces()[pId].RemoveModifier(7, 6, 25051982);
            GameDataManager._gm.Provinces()[pId].AddModifier(pId, 7, 6, 25051982, -5, "Failed Tribute", 1);
        }
    }

    /// <summary>
    /// Poor relations raise the tribute and good relations lower it, by half a percent per point
    /// away from 50. For example, relations 30 gives (20 / 100) × 0.5 = +0.1, relations 80 gives
    /// -0.15, and 50 gives 0.
    /// </summary>
    public float RelationsWithCrownModifier()
    {
        float modifier = 0;
        if (GameDataManager._gm.Heimer().relationsWithCrown < 50)
        {
            modifier += ((50 - GameDataManager._gm.Heimer().relationsWithCrown) / 100f) * 0.5f;
        }
        else
        {
            modifier -= ((GameDataManager._gm.Heimer().relationsWithCrown - 50) / 100f) * 0.5f;
        }
        return modifier;
    } 

    public int[] Tribute(int tributeIndex, int difficulty) {
        int[] tribute = new int[4];
        float diffMultiplier = 1; //Normal
        // Difficulty 0 halves the tribute and 2 adds 10%. Any other value keeps the multiplier of
        // 1.
        switch (difficulty)
        {
            case 0: //Easy
                diffMultiplier = 0.5f;
                break;
            case 1: //Normal
                diffMultiplier = 1f;
                break;
            case 2: //Hard
                diffMultiplier = 1.1f;
                break;
        }


        // The gold base is 1200 per tribute index and the other resources 700. Example: index 2,
        // difficulty 2, relations 30 gives 1200 × 2 × 1.1 × 1.1 ≈ 2904 gold before rounding up.
        // Index 0 yields all zeros.
        tribute[0] = Mathf.CeilToInt(1200 * tributeIndex * diffMultiplier * (1 + RelationsWithCrownModifier()));
        tribute[1] = Mathf.CeilToInt(700 * tributeIndex * diffMultiplier * (1 + RelationsWithCrownModifier()));
        tribute[2] = Mathf.CeilToInt(700 * tributeIndex * diffMultiplier * (1 + RelationsWithCrownModifier()));
        tribute[3] = Mathf.CeilToInt(700 * tributeIndex * diffMultiplier * (1 + RelationsWithCrownModifier()));
        return tribute;
    }


    public int[] Prediction(int[] tribute, int turnsToNext) {
        int[] prediction = new int[4];
        int[] playerRes = new int[4] { GameDataManager._gm.Gold(), GameDataManager._gm.Wood(), GameDataManager._gm.Stone(), GameDataManager._gm.Iron() };
        foreach (int pId in GameDataManager._gm.PlayerProvinces()) {
            if (GameDataManager._gm.IsDay()) { 
                // Production is counted for only half of the remaining turns: rounded up by day
                // and down by night. With 5 turns left, that is 3 rounds of production by day and
                // 2 by night.
                playerRes[0] += ProvinceAccess.pa.GetGoldProduction(pId) * Mathf.CeilToInt(turnsToNext / 2f);
                playerRes[1] += ProvinceAccess.pa.GetWoodProduction(pId) * Mathf.CeilToInt(turnsToNext / 2f);
                playerRes[2] += ProvinceAccess.pa.GetStoneProduction(pId) * Mathf.CeilToInt(turnsToNext / 2f);
                playerRes[3] += ProvinceAccess.pa.GetIronProduction(pId) * Mathf.CeilToInt(turnsToNext / 2f);
            }
            else {
                playerRes[0] += ProvinceAccess.pa.GetGoldProduction(pId) * Mathf.FloorToInt(turnsToNext / 2f);
                playerRes[1] += ProvinceAccess.pa.GetWoodProduction(pId) * Mathf.FloorToInt(turnsToNext / 2f);
                playerRes[2] += ProvinceAccess.pa.GetStoneProduction(pId) * Mathf.FloorToInt(turnsToNext / 2f);
                playerRes[3] += ProvinceAccess.pa.GetIronProduction(pId) * Mathf.FloorToInt(turnsToNext / 2f);
            }
        }

        // Each entry is the predicted stock minus the tribute, so a negative value is the
        // shortfall in that resource.
        prediction[0] = playerRes[0] - tribute[0];
        prediction[1] = playerRes[1] - tribute[1];
        prediction[2] = playerRes[2] - tribute[2];
        prediction[3] = playerRes[3] - tribute[3];
        return prediction;
    }

}
