/*
 * Plain data record for one pending attack, scouting or reinforcement order between two provinces.
 * It holds timing, cost, modifiers and flags, and is filled in by the code that creates it.
 */
using UnityEngine;

public class AttackScoutAction {

    public int sourceProvince;
    public int targetProvince;
    public int actionID;
    public bool isRiot;
    public bool voluntary;
    public bool toPreventEvent;
    public bool isOld;
    public int type;
    public int scoutingSuccess;


    public int turnsDuration;
    public int turnsLeft;
    public bool hostile;
    public bool ready;
    public int percentage;
    public int[] costs = new int[4];

    public bool movingHQ;
    public bool sendingReinforcements;
    public int attackModifier;
    public int defenseModifier;

    public AttackScoutAction()
    {
        ready = false;
        // The ID is the whole seconds since level load plus a random 0..99999 (the int Range
        // maximum is exclusive), e.g. 12.7 s and a roll of 500 give 512.
        actionID = (int)Time.timeSinceLevelLoad + Random.Range(0, 100000);
    }
}
