/*
 * Sets up the builder panel: it fills the pool of worker names, then shows one icon per free
 * builder and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuilderPanelManager : MonoBehaviour {

	public List<BuilderIconManager> buildersIcons;
	public List<string> workersNames;

	public void Init(){
		// The names must exist before the loop, since each icon's Init calls NewName.
		this.workersNames = new List<string>(new string []{"Franz", "Otto", "Hans", "Karl", "Heinz", "Mikk", "Dirk", "Alby", "Drud", "Arch", "Arik", "Axl", "Ber", "Bert", "Hahn", "Herb", "Bonz", "Fons", "Adlf", "Aiko", "Arne", "Birk", "Curt", "Ebbe", "Dolf", "Egon", "Der", "Hanz", "Kurt", "Jorn", "Ald", "Kass" });

		// Assumes five icons; with freeBuilders at 3, icons 0 to 2 are initialised and 3 and 4
		// hidden.
		for(int i = 0; i<5; i++){
			if(i < MapManager.mm.freeBuilders){
				this.buildersIcons[i].Init(this);
			} else {
				this.buildersIcons[i].Hide();
			}
		}
	}

	public string NewName(){
		// The integer Range excludes its upper bound, so the index stays inside the list; names
		// may repeat across builders.
		int index = Random.Range(0,workersNames.Count);
		return workersNames[index];
	}
}
