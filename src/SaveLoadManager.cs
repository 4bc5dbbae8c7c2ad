/*
 * Keeps one persistent object that reads and writes the game's AES-encrypted Easy Save 3 files: a
 * slot index, one file per campaign slot, an arcade file and a settings file. On Start it loads or
 * creates the slot index into savesManager, then loads or creates the settings and applies audio
 * and language. SaveGame, SaveGameWithBackup, LoadGame and DeleteSave each map an index 0–2 to one
 * of the three SaveGame records and work on that slot's own file. All of them except LoadGame then
 * rewrite the index, so the slot metadata matches the file. LoadGame builds fresh data managers,
 * fills them from the file and then starts loading the main map scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class SaveLoadManager : MonoBehaviour {    
    //ES3 variables
    //savemanager file name
    private string gameManagerFile = "gmEiR.eir";
    //savesettings file name
    private string gameSettingsFile = "gsEiR.eir";
    //arcade save file name
    private string arcadeSaveFile = "aMsv.eir";
    //password for ES3
    private string pwd = "ENCRYPTION_PASSWORD_PLACEHOLDER";

    /// <summary>
    /// Set by the first instance's Awake; any later copy destroys itself, so this always refers to
    /// the surviving object.
    /// </summary>
    public static SaveLoadManager _slm;

    /// <summary>
    /// Filled in Start from the index file; every slot method reads the three records from it, so
    /// it must be set before any of them runs.
    /// </summary>
    public SavesSlotsManager savesManager;

    /// <summary>
    /// Supplies the audioManager passed to UpdateAudioSettings in InitSaveSettings, so it must be
    /// assigned before Start.
    /// </summary>
    public AlphaStarter starter;
    //contains the slot selected
    public SaveGame selectedSlot;

    private void Awake() {
        if(_slm == null)
        {
            // Keeps this object across scene loads, so savesManager and selectedSlot survive the
            // switch LoadGame starts.
            DontDestroyOnLoad(gameObject);
            _slm = this;
        }
        else if (_slm != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        InitSavesManager();
        InitSaveSettings();
    }

    //first to be called after awake
    public void InitSavesManager()
    {
        // GetInt returns 0 for a key that was never set, so the else branch runs on a first
        // launch; both branches then create the index file if it is missing or read it otherwise,
        // and the else branch also stores firstPlay as 1.
        if (PlayerPrefs.GetInt("firstPlay") != 0)
        //has started with a first save
        {
            //check for the file existence
            if (!ES3.FileExists(gameManagerFile))
            {
                //create it and then immediately save it
                savesManager = new SavesSlotsManager();

                // A missing index gets a new SavesSlotsManager with three empty slots, written
                // straight away so later reads find a file.
                ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
                using (ES3Writer writer = ES3Writer.Create(gameManagerFile, settings))
                {
                    writer.Write("SavesSlotsManager", savesManager);
                    writer.Save();
                }

            }
            else
            {
                //load it from the file
                ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);

                using (ES3Reader reader = ES3Reader.Create(gameManagerFile, settings))
                {
                    // Reads the object stored under the same "SavesSlotsManager" key that the
                    // create branch and SaveSavesManager write; the key strings must match.
                    savesManager = reader.Read<SavesSlotsManager>("SavesSlotsManager");
                }

            }
        }
        else
        //the game has never started before
        {
            //let's store that it has begun now
            PlayerPrefs.SetInt("firstPlay", 1);
            
            if (!ES3.FileExists(gameManagerFile))
            {
                //create it and then immediately save it
                savesManager = new SavesSlotsManager();

                ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
                using (ES3Writer writer = ES3Writer.Create(gameManagerFile, settings))
                {
                    writer.Write("SavesSlotsManager", savesManager);
                    writer.Save();
                }

            }
            else
            {
                //load it from the file
                ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);

                using (ES3Reader reader = ES3Reader.Create(gameManagerFile, settings))
                {
                    savesManager = reader.Read<SavesSlotsManager>("SavesSlotsManager");
                }

            }
            
        }        
    }

    #region ARCADE SAVE
    /// <summary>
    /// Creates or loads the arcade file like the slot index, but the data lives on
    /// ArcadeManager._manager, which must exist first; all the work happens on the first step,
    /// before the single yield return null.
    /// </summary>
    public IEnumerator InitArcadeSave()
    {
        if (!ES3.FileExists(arcadeSaveFile))
        {
            //create it because there is no save
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
            using (ES3Writer writer = ES3Writer.Create(arcadeSaveFile, settings))
            {
                writer.Write("ArcadeData", ArcadeManager._manager._data);
                writer.Save();
            }
        }
        else
        {
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);

            using (ES3Reader reader = ES3Reader.Create(arcadeSaveFile, settings))
            {
                ArcadeManager._manager._data = reader.Read<ArcadeData>("ArcadeData");
            }
        }
        yield return null;
    }
   

    /// <summary>
    /// Overwrites the arcade file with the current ArcadeManager data under the "ArcadeData" key
    /// that InitArcadeSave reads back.
    /// </summary>
    public void SaveArcadeData()
    {
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
        using (ES3Writer writer = ES3Writer.Create(arcadeSaveFile, settings))
        {
            writer.Write("ArcadeData", ArcadeManager._manager._data);
            writer.Save();
        }
    }
    #endregion

    #region SAVEMANAGER
    /// <summary>
    /// Indices 0, 1 and 2 match the slot numbers given to the three records in SavesSlotsManager;
    /// any other value leaves selectedSlot unchanged.
    /// </summary>
    public void SelectSlot(int slot)
    {
        switch (slot)
        {
            case 0:
                selectedSlot = savesManager.slot1_game;
                break;
            case 1:
                selectedSlot = savesManager.slot2_game;
                break;
            case 2:
                selectedSlot = savesManager.slot3_game;
                break;
        }
    }

    /// <summary>
    /// Rewrites the whole index with the metadata of all three slots; the save, backup and delete
    /// methods call it last so the index reflects their changes.
    /// </summary>
    public void SaveSavesManager()
    {
        //save file containing all the save slots
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
        using (ES3Writer writer = ES3Writer.Create(gameManagerFile, settings))
        {
            writer.Write("SavesSlotsManager", savesManager);
            writer.Save();
        }
    }
    #endregion SAVEMANAGER

    #region SAVEANDLOAD
    /// <summary>
    /// Writes game, technology and campaign data to the slot's own file and updates the slot's
    /// metadata inside the same using block; that metadata reaches disk only through the
    /// SaveSavesManager call at the end.
    /// </summary>
    public void SaveGame(int slot)
    {
        
        // An index outside 0–2 leaves selectedSlot as it was, so the previously selected slot is
        // the one written.
        switch (slot)
        {
            case 0:
                selectedSlot = savesManager.slot1_game;
                break;
            case 1:
                selectedSlot = savesManager.slot2_game;
                break;
            case 2:
                selectedSlot = savesManager.slot3_game;
                break;
        }
        
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
        // The file name is the slot's saveName plus ".eir"; for a fresh slot 0 named "s1_h" this
        // gives "s1_h.eir".
        using (ES3Writer writer = ES3Writer.Create((selectedSlot.saveName + ".eir"), settings))
        {
            try {
                selectedSlot.saveDate = System.DateTime.Now;
            }
            catch(Exception e)
            {
                selectedSlot.hasDateIssues = true;
            }
            selectedSlot.hasData = true;

            //save game data to the selected slot
            writer.Write("GameData", GameDataManager._gm.data);
            // The keys "GameData", "Technology" and "Campaign" must match the ones LoadGame reads.
            writer.Write<Research>("Technology", TechnologyManager.techCtrl._res);

            writer.Write("Campaign", CampaignManager.campaign._data);
            
            if (GameDataManager._gm != null)
            {
                selectedSlot.turn = (GameDataManager._gm.GetCurrentTurn());
            }

            if (CampaignManager.campaign != null)
            {
                selectedSlot.chapter = CampaignManager.campaign.UnlockedChapter();
            }

            try
            {
                // Play time is kept as four separate fields; they are rebuilt into a TimeSpan, the
                // time since startToPlay is added, and the total is split again. Example: stored 0
                // d 1 h 50 m 30 s plus a 15 m 40 s session gives 2 h 6 m 10 s, so hours becomes 2,
                // minutes 6 and seconds 10.
                TimeSpan currentSession = System.DateTime.Now - selectedSlot.startToPlay;
                TimeSpan previous = new TimeSpan(selectedSlot.days, selectedSlot.hours, selectedSlot.minutes, selectedSlot.seconds);
                TimeSpan total = previous.Add(currentSession);

                selectedSlot.days = total.Days;
                selectedSlot.hours = total.Hours;
                selectedSlot.minutes = total.Minutes;
                selectedSlot.seconds = total.Seconds;
                // Resetting the session start stops the next save from counting this session a
                // second time.
                selectedSlot.startToPlay = System.DateTime.Now;
            }
            catch (Exception e)
            {
                selectedSlot.days = 0;
                selectedSlot.hours = 0;
                selectedSlot.minutes = 0;
                selectedSlot.seconds = 0;
            }


            writer.Save();
        }

        SaveSavesManager();
    }

    /// <summary>
    /// Same steps as SaveGame, except a failed date refresh does not set hasDateIssues, and ES3 is
    /// asked to back up the slot file once it has been written.
    /// </summary>
    public void SaveGameWithBackup(int slot)
    {

        switch (slot)
        {
            case 0:
                selectedSlot = savesManager.slot1_game;
                break;
            case 1:
                selectedSlot = savesManager.slot2_game;
                break;
            case 2:
                selectedSlot = savesManager.slot3_game;
                break;
        }

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
        using (ES3Writer writer = ES3Writer.Create((selectedSlot.saveName + ".eir"), settings))
        {
            try
            {
                selectedSlot.saveDate = System.DateTime.Now;
            }
            catch (Exception e)
            {

            }

            selectedSlot.hasData = true;

            //save game data to the selected slot
            writer.Write("GameData", GameDataManager._gm.data);
            writer.Write<Research>("Technology", TechnologyManager.techCtrl._res);

            writer.Write("Campaign", CampaignManager.campaign._data);
            
            if (GameDataManager._gm != null)
            {
                selectedSlot.turn = (GameDataManager._gm.GetCurrentTurn());
            }

            if (CampaignManager.campaign != null)
            {
                selectedSlot.chapter = CampaignManager.campaign.UnlockedChapter();
            }

            try
            {
                TimeSpan currentSession = System.DateTime.Now - selectedSlot.startToPlay;
                TimeSpan previous = new TimeSpan(selectedSlot.days, selectedSlot.hours, selectedSlot.minutes, selectedSlot.seconds);
                TimeSpan total = previous.Add(currentSession);

                selectedSlot.days = total.Days;
                selectedSlot.hours = total.Hours;
                selectedSlot.minutes = total.Minutes;
                selectedSlot.seconds = total.Seconds;
                selectedSlot.startToPlay = System.DateTime.Now;
            }
            catch (Exception e)
            {
                selectedSlot.days = 0;
                selectedSlot.hours = 0;
                selectedSlot.minutes = 0;
                selectedSlot.seconds = 0;
            }

            writer.Save();
            //Backup the file after saving
            ES3.CreateBackup(selectedSlot.saveName + ".eir");
        }

        SaveSavesManager();
    }

    /// <summary>
    /// Does nothing when the slot's file does not exist. Otherwise the order matters: flags are
    /// copied to GlobalGameManager, fresh managers are built, their instances are filled from the
    /// file, and only then are mode, difficulty and session start set and 03_MainMap loaded.
    /// </summary>
    public void LoadGame(int slot)
    {
        switch (slot)
        {
            case 0:
                selectedSlot = savesManager.slot1_game;
                break;
            case 1:
                selectedSlot = savesManager.slot2_game;
                break;
            case 2:
                selectedSlot = savesManager.slot3_game;
                break;
        }

        if (ES3.FileExists(selectedSlot.saveName + ".eir"))
        {

            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);

            /* need to initialize the managers BEFORE loading the game
             * otherwise, the managers won't load the campaign and other essential info
             */
             GlobalGameManager._manager.hasRiots = selectedSlot.riotsActive;
             GlobalGameManager._manager.hasTributes = selectedSlot.tributesActive;
             CreateManagers();

            using (ES3Reader reader = ES3Reader.Create(selectedSlot.saveName + ".eir", settings))
            {
                // Get the previous value from the file.
                GameDataManager._gm.data = reader.Read<GameData>("GameData");
                TechnologyManager.techCtrl._res = reader.Read<Research>("Technology");

                CampaignManager.campaign._data = reader.Read<Campaign>("Campaign");
            }
            // Receives the raw argument, so the slot number stays in the 0–2 numbering.
            GameDataManager._gm.SetUsedSaveSlot(slot);

            // Sandbox mode comes from the loaded campaign, not from the slot's isSandbox field.
            if (CampaignManager.campaign.IsCampaignActive())
            {
                GlobalGameManager._manager.isSandbox = false;
            }
            else
            {
                GlobalGameManager._manager.isSandbox = true;
            }
            
            GameDataManager._gm.FirstLoading(false);
            // The difficulty is both stored and applied through SelectDifficulty.
            Difficulty.diff.chosenDifficulty = selectedSlot.difficulty;
            Difficulty.diff.SelectDifficulty(selectedSlot.difficulty);
            try
            {
                // Starts the play-time clock for this session; SaveGame measures elapsed time from
                // this value.
                selectedSlot.startToPlay = System.DateTime.Now;
            }
            catch(Exception e)
            {

            }

            if(LoadingScreensManager.lsm != null)
                LoadingScreensManager.lsm.ScreenOn("Loading game");

            // The scene switch runs as a coroutine on the persistent ScenesManager, so it begins
            // after a 1 second wait rather than inside this call.
            ScenesManager._sm.Load("03_MainMap", 1f);
        }
    }
    #endregion SAVEANDLOAD

    #region CREATEMANAGERS

    //used exclusively when loading a game: create every single manager, so that they won't be confused with the ones created later in 03_MainMap
    public void CreateManagers()
    {
        // Builds GameDataManager, then CampaignManager, then TechnologyManager, each on its own
        // new GameObject with its External methods called here, and finally loads the technology
        // XML; LoadGame calls this before it assigns data to those managers' static instances.
        GameObject gdm = new GameObject("GameDataManager");
        gdm.AddComponent<GameDataManager>();
        gdm.GetComponent<GameDataManager>().ExternalAwake();
        gdm.GetComponent<GameDataManager>().ExternalInit();

        GameObject cm = new GameObject("CampaignManager");
        cm.AddComponent<CampaignManager>();
        cm.GetComponent<CampaignManager>().ExternalAwake();
        cm.GetComponent<CampaignManager>().ExternalInit();

        GameObject tm = new GameObject("TechnologyManager");
        tm.AddComponent<TechnologyManager>();
        tm.GetComponent<TechnologyManager>().ExternalAwake();

        XMLsManager._manager.LoadXMLTechnologies();
    }

    #endregion CREATEMANAGERS

    #region DELETE
    /// <summary>
    /// The old file name is read before the slot is replaced, because the new record has the
    /// default name. The new record uses the same name and index as SavesSlotsManager's
    /// constructor, so deleting slot 1 leaves a record named "s2_h" with slot 1.
    /// </summary>
    public void DeleteSave(int slotToDelete)
    {
        SaveGame emptySave = new SaveGame();
        string saveNameToDelete = "";
        switch (slotToDelete)
        {
            case 0:
                saveNameToDelete = savesManager.slot1_game.saveName;
                break;
            case 1:
                saveNameToDelete = savesManager.slot2_game.saveName;
                break;
            case 2:
                saveNameToDelete = savesManager.slot3_game.saveName;
                break;
        }

        switch (slotToDelete)
        {
            case 0:
                savesManager.slot1_game = new SaveGame("s1_h", 0);
                break;
            case 1:
                savesManager.slot2_game = new SaveGame("s2_h", 1);
                break;
            case 2:
                savesManager.slot3_game = new SaveGame("s3_h", 2);
                break;
        }

        // A slot that was never saved has no file, and then only the index is rewritten.
        if (ES3.FileExists(saveNameToDelete + ".eir"))
            ES3.DeleteFile(saveNameToDelete + ".eir");

        SaveSavesManager();
    }
    #endregion DELETE

    #region SAVEANDLOADSETTINGS

    /// <summary>
    /// Without a settings file, the current GameSettings data is written as the first file and
    /// applied, with English as the language. With one, the stored data replaces GameSettings data,
    /// audio is applied, .loc files are removed and the stored language is set. Video settings are
    /// applied only on the first path.
    /// </summary>
    public void InitSaveSettings()
    {
        if (!ES3.FileExists(gameSettingsFile))
        {
            //create it because there is no setting save
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
            using (ES3Writer writer = ES3Writer.Create(gameSettingsFile, settings))
            {
                writer.Write("SettingsData", GameSettings.settings.data);
                writer.Save();

                GameSettings.settings.UpdateAudioSettings(starter.audioManager);
                GameSettings.settings.SetVideoSettings();
                I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
            }
        }
        else
        {
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
            
                
            using (ES3Reader reader = ES3Reader.Create(gameSettingsFile, settings))
            {
                GameSettings.settings.data = reader.Read<SettingsData>("SettingsData");

                GameSettings.settings.UpdateAudioSettings(starter.audioManager);

                CleanUpLocfile();
                I2.Loc.LocalizationManager.CurrentLanguageCode = GameSettings.settings.data.language;
            }
        }

    }

    //clean up the loc file and re-load it on start
    //this avoids "junk" in the loc file when modding and changing the language
    public void CleanUpLocfile()
    {
        // Only files directly in persistentDataPath are checked, since GetFiles is called without
        // a search option; the extension match is an exact, case-sensitive comparison, so a file
        // ending in ".LOC" is kept.
        foreach (string currentFile in System.IO.Directory.GetFiles(Application.persistentDataPath))
        {
            if (System.IO.Path.GetExtension(currentFile) == ".loc")
            {
                Debug.Log("The file existed.");
                System.IO.File.Delete(currentFile);
            }
        }
    }
    public void SaveSettings()
    {
        //saves all the data contained in the SettingsData inside the settings, in GameSettings

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);

        using (ES3Writer writer = ES3Writer.Create(gameSettingsFile, settings))
        {
            writer.Write("SettingsData", GameSettings.settings.data);
            writer.Save();
        }
    }
    
    /// <summary>
    /// Replaces GameSettings data from the file but applies nothing, unlike InitSaveSettings, so
    /// the caller must apply audio or language itself.
    /// </summary>
    public void LoadSettings()
    {
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, pwd);
        using (ES3Reader reader = ES3Reader.Create(gameSettingsFile, settings))
        {
            GameSettings.settings.data = reader.Read<SettingsData>("SettingsData");
        }
    }
    #endregion SAVEANDLOAD
}

public class SavesSlotsManager
{
    //basically only contains the save slots in no specific order
    //it's saved in its own eir file containing only this class

    //three slots to hold three different games
    public SaveGame slot1_game;
    public SaveGame slot2_game;
    public SaveGame slot3_game;
    //and a save for the arcade mode
    public ArcadeSaveGame save_arcade;

    /// <summary>
    /// Gives each slot a fixed file name and the index 0–2 that SelectSlot and the other switch
    /// statements use; DeleteSave rebuilds a slot with these same values.
    /// </summary>
    public SavesSlotsManager()
    {
        slot1_game = new SaveGame("s1_h", 0);
        slot2_game = new SaveGame("s2_h", 1);
        slot3_game = new SaveGame("s3_h", 2);

        save_arcade = new ArcadeSaveGame();
    }

    

}

public class ArcadeSaveGame
{
    public System.DateTime creationDate;
    public System.DateTime saveDate;

    public ArcadeSaveGame()
    {

    }

    public void Save()
    {

    }
    public void Load()
    {

    }
}

/// <summary>
/// Metadata for one slot as stored in the index file; the game itself is stored separately in the
/// file named saveName plus ".eir".
/// </summary>
[System.Serializable]
public class SaveGame
{
    public string saveName;
    public int difficulty;
    public int turn = 0;
    public bool inUse;
    public bool isSandbox;
    public int slot;
    public bool hasData;
    //campaign data
    public int chapter;
    public bool gameFailed = false;
    public int totalScore;

    public bool riotsActive = false;
    public bool tributesActive = false;

    //save dates
    public System.DateTime creationDate;
    public System.DateTime saveDate;
    /// <summary>
    /// Set when reading the clock threw, so creationDate or saveDate may not hold a real time.
    /// </summary>
    public bool hasDateIssues;

    /// <summary>
    /// Start of the current play session; set by LoadGame and after each save, and subtracted from
    /// the clock when play time is added up.
    /// </summary>
    public System.DateTime startToPlay;
    //total play time
    public int days=0;
    public int hours=0;
    public int minutes=0;
    public int seconds = 0;

    //fill the thing, only creationDate etc.
    public SaveGame(string name, int slot)
    {
        inUse = false;
        saveName = name;
        this.slot = slot;
        try
        {
            creationDate = System.DateTime.Now;
            saveDate = System.DateTime.Now;
            hasDateIssues = false;
        }
        catch(Exception e)
        {
            hasDateIssues = true;
        }
        hasData = false;
        turn = 0;
        gameFailed = false;

        days = hours = minutes = seconds = 0;
    }

    /// <summary>
    /// Unlike the named constructor, this sets slot to -1 and leaves saveDate at its default.
    /// </summary>
    public SaveGame()
    {
        hasData = false;
        inUse = false;
        saveName = "";
        slot = -1;
        try
        {
            creationDate = System.DateTime.Now;

            hasDateIssues = false;
        }
        catch(Exception e)
        {
            hasDateIssues = true;
        }
        turn = 0;
    }

    /// <summary>
    /// Refreshes saveDate, chapter and turn from the current managers but, unlike
    /// SaveLoadManager.SaveGame, writes no file and leaves play time unchanged.
    /// </summary>
    public void Save()
    {
        try
        {
            saveDate = System.DateTime.Now;
            hasDateIssues = false;
        }
        catch(Exception e)
        {
            hasDateIssues = true;
        }

        if (CampaignManager.campaign != null)
        {
            chapter = CampaignManager.campaign.UnlockedChapter();           
        }

        if (GameDataManager._gm != null)
        {
            turn = GameDataManager._gm.GetCurrentTurn();            
        }
    }
}
