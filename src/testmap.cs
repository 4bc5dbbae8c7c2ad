/*
 * On wake, records the first instance statically and initialises the linked settings.
 */
using UnityEngine;

public class TestMap : MonoBehaviour {

    public static TestMap _tm;
    public TextAsset baseWaves;
	public GameSettings settings;

	void Awake ( ) {
        if ( _tm == null ) { _tm = this; }
		settings.ExternalInit();
	}

}
