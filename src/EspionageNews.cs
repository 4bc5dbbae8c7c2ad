/*
 * Data record for the outcome of an espionage action or an incoming attack warning, with the
 * officer involved, investigation results and a list of named effect values for notifications.
 */
using System.Collections.Generic;
using UnityEngine;

public class EspionageNews  {

    public int type;
    public int province;
    public string approach;
    public string eventName;
    public int eventID;
    public bool success;
    public bool isPrevention;
    public bool completed;

    public int attacker;
    public int attackingProvince;
    public int targetProvince;
    public int turnsToArrival;

    public Officer officer;
    public int investigationChance;
    public bool investigationSuccess;

    public int loyaltyDecrease;

    public List<KeyValuePair<string, int>> notificationsEffects;

    public EspionageNews()
    {
        // The effects list starts empty, so readers can iterate it without a null check.
        notificationsEffects = new List<KeyValuePair<string, int>>();
    }
}
