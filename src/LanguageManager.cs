/*
 * Persistent singleton that, in Awake, deletes every file with the .loc extension directly inside
 * Application.persistentDataPath.
 */
using UnityEngine;
using System.IO;

public class LanguageManager : MonoBehaviour {

    public static LanguageManager _manager;

    void Awake()
    {
        if (_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
        // This runs outside the singleton check, so a duplicate also performs the cleanup before
        // its deferred Destroy takes effect.
        CleanUpLocfile();
    }

    public void CleanUpLocfile()
    {
        string[] files;
        files = Directory.GetFiles(Application.persistentDataPath);
        foreach (string f in files)
        {
            // The comparison is exact and case-sensitive; ".LOC" is kept, and subfolders are not
            // searched.
            string typeFile = Path.GetExtension(f);
            if (typeFile == ".loc")
            {
                Debug.Log("The file existed.");
                File.Delete(f);
            }
        }
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

    }
}
