/*
 * Describes one random event: its text, its effect modifiers, how many provinces it targets and
 * how it moves, its duration and its progress flags. Clone fills a new instance from a template,
 * so an event that fires is tracked separately from the template it came from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomEvent
{
	public int ID;

	public int identifier;
	public string name = "";
	public string description = "";
	public string effectsDescription = "";
	public List<int> provincesAffected = new List<int>();
	public bool global;

	public int special = -1;

	public int numberOfProvincesAffected;
	public int effectiveAffectedProvinces;
	public int currentProvince;
	public int duration = -1; //if -1, it's a one time event

	public int expansionMethod; //0 - Random places from list; 1 - Spreads; 2 - Stays put
	public bool instantEvent = true;
	public List<EffectModifier> effects;

	public int positive;
	public bool isPermanent;

	public bool isOver;
	public bool activated;
	

	public RandomEvent(){
		effects = new List<EffectModifier>();
		// The ID is the whole seconds of game time plus a random 0 to 99999. The manager keys
		// province modifiers and event removal by this value.
		ID = (int)Time.time + UnityEngine.Random.Range(0, 100000);
	}

	/// <summary>
	/// Copies every field except ID, provincesAffected, currentProvince and isPermanent. Effect
	/// entries are appended to this instance's existing list.
	/// </summary>
	public void Clone(RandomEvent ev){
		name = ev.name;
		identifier = ev.identifier;
		special = ev.special;
		description = ev.description;
		effectsDescription = ev.effectsDescription;

		duration = ev.duration;

		isOver = ev.isOver;
		activated = ev.activated;
		instantEvent = ev.instantEvent;

		global = ev.global;
		numberOfProvincesAffected = ev.numberOfProvincesAffected;
		effectiveAffectedProvinces = ev.effectiveAffectedProvinces;
		expansionMethod = ev.expansionMethod;
		positive = ev.positive;

		foreach (EffectModifier item in ev.effects){
			effects.Add(item);
		}
	}
}
