using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Stores the enum type so code reading the attribute knows which flags the field holds.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;
    public BitMaskAttribute (System.Type aType) {
        propType = aType;
    }
}

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// BSlow and BFast are the calm and intense battle pools, and Main is the map playlist. None
    /// stops both section handling and playlist restarts in Update.
    /// </summary>
    public enum MusicMode
    {
        BSlow,
        BFast,
        Main,
        None
    }
    /// <summary>
    /// Set false in Awake. Log prints only when this is true.
    /// </summary>
    private bool debugMode;

    public AudioMixer myMixer;
    public MusicMode currentMode;

    private Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> activeSettings;

    /// <summary>
    /// Every track loaded from the XML, in order of appearance.
    /// </summary>
    public List<TrackInfo> trackInfoList;
    /// <summary>
    /// Allows us to pull random tracks from the Pool
    /// </summary>
    private Dictionary<MusicMode, List<int>> trackPool;
    /// <summary>
    /// Fast and Slow battle tracks with all the necessary Info for pulling song sections via the AudioController
    /// </summary>
    private Dictionary<MusicMode, ActiveTrack> activeTracks;
    /// <summary>
    /// Track that is used via Music Observer
    /// </summary>
    private ActiveTrack currentTrack;
    /// <summary>
    /// Last played slow or main track, so it is not picked twice in a row.
    /// </summary>
    private string currentSlowID;
    /// <summary>
    /// currently active section of the track, we are playing.
    /// </summary>
    private AudioObject currentAO;
    /// <summary>
    /// Delay of first segment initial play (wait till fade in of SFX finished)
    /// </summary>
    public float delay;
    /// <summary>
    /// Crossfade while fading IN after Track Swap If SFX are playing
    /// </summary>
    public float xFadeIn;
    /// <summary>
    /// Crossfade while fading OUT after Track Swap IF SFX are playing
    /// </summary>
    public float xFadeOut;
    /// <summary>
    /// Fading out entire Music without SFX playing
    /// </summary>
    public float endFadeOut;
    /// <summary>
    /// checks if the segment is over and we have to pull a new track to play
    /// </summary>
    public bool startPlayListWhenTrackIsFinished;

    void Awake()
    {
        startPlayListWhenTrackIsFinished = false;
        // Keeps this object across scene loads so music can run from one scene into the next.
        DontDestroyOnLoad(this);
        delay = 3f;
        xFadeIn = 3f;
        xFadeOut = 5f;

        currentMode = MusicMode.None;
        endFadeOut = 2f;
        debugMode = false;
    }
    void Start()
    {
        
    }
    void Update()
    {
        // Runs only in battle modes. Main and None leave section handling to the playlist or to
        // nothing.
        if (currentMode != MusicMode.Main && currentMode != MusicMode.None)
            musicObserver();

        // When the flag is set in Main mode, the playlist starts while the running track still has
        // up to 3 seconds left, overlapping its end.
        if(startPlayListWhenTrackIsFinished && currentAO != null && currentAO.timeUntilEnd <= 3f && currentMode == MusicMode.Main)
        {
            StartMainMapMusic();
        }
    }
    void FixedUpdate()
    {

    }
    /// <summary>
    /// loads the list of all tracks from the XML
    /// </summary>
    public void onGameLoad()
    {
        trackInfoList = LoadXMLTracks();
        Log("Tracks: " + trackInfoList.Count);
    }
    /// <summary>
    /// sets up the track pool and picks the slow and fast battle tracks
    /// </summary>
    public void onBattleMapLoad() 
    {
        activeTracks = new Dictionary<MusicMode, ActiveTrack>();
        currentTrack = null;
        // Cleared so setupTrackToPool builds fresh pools from the list loaded in onGameLoad, which
        // must have run first.
        trackPool = null;
        startPlayListWhenTrackIsFinished = false;

        setupTrackToPool(trackInfoList);

        int index = pullRandomTrackIndex(MusicMode.BSlow, -1);
        // Only one redraw. The first pick stays out of the pool until the next refill.
        if (trackInfoList[index].myName == currentSlowID)
        {
            index = pullRandomTrackIndex(MusicMode.BSlow, -1);
            Log(currentSlowID + " got picked twice, we started a new track: " + trackInfoList[index].myName);
        }
        List<EntryPoint> myEPs = LoadXMLEP(index);
        string audioID = trackInfoList[index].myName;
        Log("SlowTrack: " + audioID + ", EPs: " + myEPs.Count);
        ActiveTrack track = new ActiveTrack(myEPs, 0, audioID, index);
        activeTracks.Add(MusicMode.BSlow, track);
        
        int index2 = pullRandomTrackIndex(MusicMode.BFast, -1);
        List<EntryPoint> myEPs2 = LoadXMLEP(index2);
        string audioID2 = trackInfoList[index2].myName;
        Log("FastTrack: " + audioID2 + ", EPs: " + myEPs2.Count);
        ActiveTrack track2 = new ActiveTrack(myEPs2, 0, audioID2, index2);
        activeTracks.Add(MusicMode.BFast, track2);
    }
    /// <summary>
    /// wipes the reference to all active tracks and allows the path of adding new ones.
    /// </summary>
    public void onMainMapLoad()
    {
        activeTracks = null;
        currentTrack = null;
        trackPool = null;
    }

    /// <summary>
    /// Called by the VictoryLoader if BattleMap gets ended and MainMap loads.
    /// </summary>
    public void ExitAnyPlayMode()
    {
        //terminate music and cancel following.
        if (currentMode == MusicMode.Main)
        {
            // The remembered ID is avoided by the next battle slow pick and the next playlist
            // start. In Main mode this reads currentAO, so something must be playing.
            currentSlowID = currentAO.audioID;
        }
        else if (currentMode == MusicMode.BFast || currentMode == MusicMode.BSlow)
        {
            if (activeTracks.TryGetValue(MusicMode.BSlow, out ActiveTrack at))
            {
                currentSlowID = at.myName;
            }
        }
        currentMode = MusicMode.None;
        if (currentAO != null)
        {
            currentAO.Stop(endFadeOut);
        }
        AudioController.StopMusic(endFadeOut);
        startPlayListWhenTrackIsFinished = false;
    }
	/// <summary>
	/// starts Victory Music and resets current mode
	/// </summary>
    public void PlayVictoryMusic()
    {
        ExitAnyPlayMode();
        currentAO = AudioController.Play("Victory");
        // ExitAnyPlayMode already set None. Keeping None stops Update from observing sections or
        // restarting the playlist while victory music plays.
        currentMode = MusicMode.None;
    }
    /// <summary>
    /// gets called when Victory finished or we skip it (loading the next Scene)
    /// </summary>
    public void StopVictoryMusic()
    {
        // Stops only when the tracked object is the victory music, so a battle or playlist track
        // held in currentAO is left alone.
        if(currentAO == null || !currentAO.audioID.Equals("Victory"))
        {
            Debug.Log("Victory-Music was NOT playing. This is ok, if it ran out");
            return;
        }
        currentAO.Stop(endFadeOut);
        currentAO = null;
    }
    /// <summary>
    /// Loads the main map; stops the music if BFast, otherwise keeps the current track and waits to start the main map playlist
    /// </summary>
    public void ExitSceneTryKeepSlow()
    {
        // Loading starts before the mode check. The manager survives the load, so a slow track can
        // keep playing on the main map.
        SceneManager.LoadSceneAsync("sc2");
        if (currentMode == MusicMode.BFast)
        {
            ExitAnyPlayMode();
            return;
        }
        currentMode = MusicMode.Main;
        currentSlowID = currentAO.audioID;
        // Update starts the main playlist once this track has 3 seconds or less left.
        startPlayListWhenTrackIsFinished = true;
    }
    public void StartMainMapMusic()
    {
        Log("Main Playback");
        currentMode = MusicMode.Main;
        currentAO = AudioController.PlayMusicPlaylist("MainMap");
        Log("AO: " + currentAO);
        // If the playlist opens on the remembered track, that track is stopped and the next entry
        // played once. A second match is not checked.
        if (currentAO.audioID == currentSlowID)
        {
            currentAO.Stop();
            currentAO = AudioController.PlayNextMusicOnPlaylist();
            if (currentAO != null)
            {
                Log(currentSlowID + " got picked twice, we started a new track: " + currentAO.audioID);
            } else
            {
                Log("Error while trying to avoid duplicated song in soundtrack.");
            }
        }
        startPlayListWhenTrackIsFinished = false;
    }
    public void StartBattleMapMusic(MusicMode mode) 
    {
        Log("Battle Playback");
        currentMode = mode;
        activeTracks.TryGetValue(currentMode, out currentTrack);
        // No delay here, unlike playFromNode. Playback starts at the current entry point's start
        // time.
        currentAO = AudioController.PlayMusic(currentTrack.myName, 1f, 0f, 
            currentTrack.myEPs[currentTrack.myEPIndex].myStart);
    }
    public void SwapMusicTo(MusicMode mode)
    {
        // The same mode returns early and leaves the section index untouched.
        if (mode == currentMode)
            return;

        // if we have a transition point in this file already
        if (currentTrack.myEPIndex + 1 < currentTrack.myEPs.Count)
        {
            // The outgoing mode's track is advanced or replaced before currentMode changes, so
            // returning to that mode later resumes at a new section instead of the one it left.
            bumpNode();
        }
        else
        {
            // else we initialize a new one, set the index to 0 and proceed by using the newly returned ActiveTrack
            loadRandomTrack(currentMode);
        }
        // then proceed in either case by initializing the new AudioObject and transitioning to the next section of the adaptive music.
        currentMode = mode;
        // Plays the target mode's stored track from its current entry point, after the delay.
        playFromNode(currentMode);
    }
    /// <summary>
    /// moves on to the next entry point or track when the current section is over
    /// </summary>
    private void musicObserver()
    {
        // if track is empty for some mysterious reason, play another one
        if (currentAO != null && (currentAO.audioTime >= currentTrack.myEPs[currentTrack.myEPIndex].myEnd
            | !currentAO.IsPlaying()))
        {
            // if we have a transition point in this file already
            if (currentTrack.myEPIndex + 1 < currentTrack.myEPs.Count)
            {
                // Only the index moves. The same audio keeps playing, and the next frame compares
                // audioTime against the following section's end, so consecutive entry points are
                // read as back-to-back sections of one playback.
                bumpNode();
                return;
            }
            // else we initialize a new one, set the index to 0 and play from its first section
            loadRandomTrack(currentMode);
            // The replaced track is stored under currentMode and started from its first entry
            // point after the delay.
            playFromNode(currentMode);
        }
    }
    /// <summary>
    /// moves the index of the EntryPoint on to the next one.
    /// </summary>
    private void bumpNode()
    {
        currentTrack.myEPIndex++;
    }

    private void loadRandomTrack(MusicMode type)
    {
        // I.E. when slow track has no more defined entry points, it is supposed to play a random track and replace the current one
        int r = pullRandomTrackIndex(type, currentTrack.myListIndex);

        List<EntryPoint> myEPs = LoadXMLEP(r);
        string audioID = trackInfoList[r].myName;
        ActiveTrack track = new ActiveTrack(myEPs, 0, audioID, r);
        // Remove then Add replaces the entry, and the new track starts at entry point 0.
        activeTracks.Remove(type);
        activeTracks.Add(type, track);
    }
    private void playFromNode(MusicMode mode)
    {
        activeTracks.TryGetValue(mode, out currentTrack);
        currentAO = AudioController.PlayMusic(currentTrack.myName, 1f, delay,
            currentTrack.myEPs[currentTrack.myEPIndex].myStart);
    }
    private void playSwapSFX(MusicMode mode)
    {
        // Going to BSlow plays EndWave, and any other mode plays StartWave.
        if (mode == MusicMode.BSlow)
        {
            AudioController.Play("EndWave");
        }
        else
        {
            AudioController.Play("StartWave");
        }
    }
    #region xmlmagic

    private List<TrackInfo> LoadXMLTracks()
    {
        List<TrackInfo> trackInfos = new List<TrackInfo>();

        TextAsset MyXmlContent = (TextAsset)Resources.Load("OSTTrackData");

        XmlDocument MyXmlDocument = new XmlDocument();
        MyXmlDocument.LoadXml(MyXmlContent.text);

        // FirstChild is taken as the root element, so the file must open with the root, with no
        // declaration or comment before it.
        XmlNodeList PlaylistItems = MyXmlDocument.FirstChild.ChildNodes;

        // Declared outside the loop, so a track element without IDTrack, length or a flag keeps
        // the value of the track before it.
        string IDTrack = "empty";
        float length = 0;
        AudioEnums.TypeMask types = 0;

        foreach(XmlNode po in PlaylistItems)
        {
            string myType = po.Name;

            if (myType == "track")
            {
                foreach (XmlNode pl in po.ChildNodes)
                {
                    myType = pl.Name;

                    switch (myType)
                    {
                        case "IDTrack":
                            IDTrack = pl.InnerText;
                            break;

                        case "length":
                            length = float.Parse(pl.InnerText, CultureInfo.InvariantCulture);
                            break;
                        case "attributes":
                            foreach (XmlNode pd in pl.ChildNodes)
                            {
                                myType = pd.Name;
                                switch (myType)
                                {
                                    case "mainMap":
                                        if (int.Parse(pd.InnerText) == 1)
                                        {
                                            BitMaskHelper.Set(ref types, AudioEnums.TypeMask.MainSlow);
                                        } else
                                        {
                                            BitMaskHelper.Unset(ref types, AudioEnums.TypeMask.MainSlow);
                                        }
                                        break;
                                    case "battleSlow":
                                        if (int.Parse(pd.InnerText) == 1)
                                        {
                                            BitMaskHelper.Set(ref types, AudioEnums.TypeMask.BattleSlow);
                                        }
                                        else
                                        {
                                            BitMaskHelper.Unset(ref types, AudioEnums.TypeMask.BattleSlow);
                                        }
                                        break;
                                    case "battleFast":
                                        if (int.Parse(pd.InnerText) == 1)
                                        {
                                            BitMaskHelper.Set(ref types, AudioEnums.TypeMask.BattleFast);
                                        }
                                        else
                                        {
                                            BitMaskHelper.Unset(ref types, AudioEnums.TypeMask.BattleFast);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                    }
                }
                TrackInfo track = new TrackInfo(IDTrack, length, types);
                trackInfos.Add(track);
            }
        }
        return trackInfos;
    }
    /// <summary>
    /// Reads and parses the XML again on every call.
    /// </summary>
    private List<EntryPoint> LoadXMLEP(int index)
    {
        List<EntryPoint> eps = new List<EntryPoint>();

        TextAsset MyXmlContent = (TextAsset)Resources.Load("OSTTrackData");

        XmlDocument MyXmlDocument = new XmlDocument();
        MyXmlDocument.LoadXml(MyXmlContent.text);

        XmlNodeList PlaylistItems = MyXmlDocument.FirstChild.ChildNodes;

        // This indexes all children of the root, while trackInfoList counts only track elements,
        // so the two line up only when every child of the root is a track element.
        XmlNodeList PlaylistItems2 = PlaylistItems[index].ChildNodes;

        string myType = "nope";

        foreach (XmlNode po in PlaylistItems2)
        {
            myType = po.Name;

            if (myType == "entryPoints")
            {
                foreach (XmlNode pl in po.ChildNodes)
                {
                    // Missing fields stay 0. Entry points keep file order, and myIndex does not
                    // reorder them.
                    int myIndex = 0;
                    float myStart = 0f;
                    float myEnd = 0f;
                    int weight = 0;
                    foreach (XmlNode pla in pl.ChildNodes)
                    {
                        myType = pla.Name;
                        switch (myType)
                        {
                            case "index":
                                myIndex = int.Parse(pla.InnerText);
                                break;

                            case "startTime":
                                myStart = float.Parse(pla.InnerText, CultureInfo.InvariantCulture);
                                break;

                            case "endTime":
                                myEnd = float.Parse(pla.InnerText, CultureInfo.InvariantCulture);
                                break;

                            case "weight":
                                weight = int.Parse(pla.InnerText);
                                break;
                        }
                    }
                    EntryPoint ep = new EntryPoint(myIndex, myStart, myEnd, weight);
                    eps.Add(ep);
                }
            }
        }
        return eps;
    }

    #endregion
    #region BetterUse
    /// <summary>
    /// Fills up the different lists with the files.
    /// </summary>
    /// <param name="trackInfos">enter list that is loaded from xml</param>
    void setupTrackToPool(List<TrackInfo> trackInfos)
    {
        trackPool = new Dictionary<MusicMode, List<int>>();

        List<int> BSlow = new List<int>();
        List<int> BFast = new List<int>();
        List<int> Main = new List<int>();

        for (int i = 0; i < trackInfos.Count; i++)
        {
            // A track can carry several flags and then sits in several pools at once.
            if (BitMaskHelper.IsSet(trackInfos[i].myTypes, AudioEnums.TypeMask.BattleFast))
                BFast.Add(i);

            if (BitMaskHelper.IsSet(trackInfos[i].myTypes, AudioEnums.TypeMask.BattleSlow))
                BSlow.Add(i);
            
            if (BitMaskHelper.IsSet(trackInfos[i].myTypes, AudioEnums.TypeMask.MainSlow))
                Main.Add(i);
        }

        trackPool.Add(MusicMode.BSlow, BSlow);
        trackPool.Add(MusicMode.BFast, BFast);
        trackPool.Add(MusicMode.Main, Main);
    }
    /// <summary>
    /// refills the pool list of the given key with all tracks of the matching type.
    /// </summary>
    /// <param name="key"></param>
    List<int> refillTrackPool(MusicMode key) 
    {
        // None falls back to the MainSlow mask.
        AudioEnums.TypeMask mask = AudioEnums.TypeMask.MainSlow;
        switch (key)
        {
            case MusicMode.BSlow:
                mask = AudioEnums.TypeMask.BattleSlow;
                break;
            case MusicMode.BFast:
                mask = AudioEnums.TypeMask.BattleFast;
                break;
            case MusicMode.Main:
                mask = AudioEnums.TypeMask.MainSlow;
                break;
        }
        // Refills the same list object held in trackPool, so the caller's reference sees the new
        // entries.
        if (trackPool.TryGetValue(key, out List<int> del))
        {
            if (del.Count != 0)
                Log("Error, List not empty");

            for (int i = 0; i < trackInfoList.Count; i++)
            {
                if (BitMaskHelper.IsSet(trackInfoList[i].myTypes, mask))
                {
                    del.Add(i);
                }
            }
        }
        else
        {
            Log("Error, List not found");
        }
        // Null when the key has no pool.
        return del;
    }
    /// <summary>
    /// Pulls a random track and makes sure that he hasnt played recetly for a while.
    /// </summary>
    int pullRandomTrackIndex(MusicMode mode, int lastIndex) 
    {
        bool refilled = false;
        int returnVal = -2;
        if (trackPool.TryGetValue(mode, out List<int> del))
        {
            if(del.Count == 0)
            {
                del = refillTrackPool(mode);
                // Track got refilled, so ´- we enable checks just to be sure ´-
                refilled = true;
            }
            // Each pick removes its index from the pool, so a mode plays all its tracks before any
            // repeats. Right after a refill, a pick equal to lastIndex is redrawn at most once,
            // and -1 turns that check off. Example: pool {2,5,7} is emptied, last was 7, the
            // refill draws 7, then draws again from {2,5}.
            while (true)
            {
                int r = UnityEngine.Random.Range(0, del.Count);
                returnVal = del[r];
                del.RemoveAt(r);
                // checks for same track as last track
                if(!refilled || lastIndex != returnVal || lastIndex == -1 || del.Count == 0)
                {
                    break;
                }
                refilled = false;
            }
        }
        else
        {
            Debug.Log("Error, List not found. We returned 0");
        }
        Log("We pulled " + mode + " and got the Index: " + returnVal);
        return (returnVal);
    }

    #endregion
    #region AudioSettings
    public void LoadSettings(Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> save)
    {
        foreach (var item in save)
        {
            float value;
            // A muted channel goes to the mixer as 0 (-80 dB) while myLinearValue is kept, so
            // unmuting restores the old level.
            if (item.Value.isMute)
                value = 0f;
            else
                value = item.Value.myLinearValue;
            myMixer.SetFloat(getChannelName(item.Key), LinearToDezibel(value));
        }

        // Holds the caller's dictionary itself, so slider and mute changes write into those same
        // ItemAudioSlider objects.
        activeSettings = save;
    }

    public ItemAudioSlider GetSliderData(AudioEnums.AudioOptions type)
    {
        // The returned value is null when the channel has no entry.
        if (!activeSettings.TryGetValue(type, out ItemAudioSlider value))
        {
            Debug.Log("Couldn´t find slidervalue, maybe settings didn´t get loaded propperly");
        }
        return value;
    }

    public void OnChangeSliderValue(AudioEnums.AudioOptions type, float linearValue)
    {
        if (activeSettings.TryGetValue(type, out ItemAudioSlider link))
        {
            link.myLinearValue = linearValue;
            myMixer.SetFloat(getChannelName(type), LinearToDezibel(linearValue));
        }
        else
        {
            Debug.Log("could not find slidervalue, maybe settings didn´t get loaded propperly");
            return;
        }
    }

    public ItemAudioSlider ToggleMuteChannel(AudioEnums.AudioOptions type, bool isMute)
    {
        if (activeSettings.TryGetValue(type, out ItemAudioSlider dict))
        {
            // Unmuting restores the stored linear value. Muting sends 0, which maps to -80 dB.
            if (!isMute)
                myMixer.SetFloat(getChannelName(type), LinearToDezibel(dict.myLinearValue));
            else
                myMixer.SetFloat(getChannelName(type), LinearToDezibel(0));

            dict.isMute = isMute;
        }
        else
        {
            Debug.Log("could not find slidervalue, maybe settings didn´t get loaded propperly");
        }
        // Null when the channel has no entry.
        return dict;
    }

    public Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> GetSaveSettings()
    {
        return activeSettings;
    }

    public void DiscardChanges(Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> save)
    {
        // Re-applies an earlier saved dictionary to the mixer and makes it the active one.
        LoadSettings(save);
    }

    public Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> GetDefaultSettings()
    {
        Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> returndict = new Dictionary<AudioEnums.AudioOptions, ItemAudioSlider>();

        // A linear value of 1 maps to 0 dB, and false means not muted.
        ItemAudioSlider master = new ItemAudioSlider(1, false);
        ItemAudioSlider music = new ItemAudioSlider(1, false);
        ItemAudioSlider sfx = new ItemAudioSlider(1, false);
        ItemAudioSlider UI = new ItemAudioSlider(1, false);

        returndict.Add(AudioEnums.AudioOptions.Master, master);
        returndict.Add(AudioEnums.AudioOptions.Music, music);
        returndict.Add(AudioEnums.AudioOptions.SFX, sfx);
        returndict.Add(AudioEnums.AudioOptions.UI, UI);

        return returndict;
    }
    string getChannelName(AudioEnums.AudioOptions type)
    {
        string channelName = "";

        // These names must match the exposed parameters of myMixer.
        switch (type)
        {
            case AudioEnums.AudioOptions.Master:
                channelName = "MasterVol";
                break;
            case AudioEnums.AudioOptions.Music:
                channelName = "MusicVol";
                break;
            case AudioEnums.AudioOptions.SFX:
                channelName = "SFXVol";
                break;
            case AudioEnums.AudioOptions.UI:
                channelName = "UIVol";
                break;
            default:
                channelName = "Wrong type";
                break;
        }
        return channelName;
    }
    float LinearToDezibel(float linear)
    {
        float returndB = 0f;
        // Example: 1 gives 0 dB, 0.5 gives about -6.02 dB, and 0.1 gives -20 dB. Zero is set to
        // -80 because the log of zero has no finite value.
        if (linear != 0)
            returndB = 20.0f * Mathf.Log10(linear);
        else
            returndB = -80;

        return returndB;
    }
    float DezibelToLinear(float db)
    {
        // This is the inverse of LinearToDezibel: -6.02 dB gives about 0.5, and -80 dB gives
        // 0.0001.
        return Mathf.Pow(10.0f, db / 20.0f);
    }
    #endregion
    #region additionalCode
    void Log(string msg)
    {
        if (debugMode)
            Debug.Log(msg);
    }

    /// <summary>
    /// Prints every pool entry through Debug.Log, whatever debugMode is.
    /// </summary>
    void TestTrackpool()
    {
        List<int> ListBFast = new List<int>();
        List<int> ListBSlow = new List<int>();
        List<int> ListMain = new List<int>();

        if (trackPool.TryGetValue(MusicMode.BFast, out ListBFast))
        {
            for (int i = 0; i < ListBFast.Count; i++)
            {
                UnityEngine.Debug.Log("BFast, Item: " + i + ", Entry: " + ListBFast[i]);
            }
        }
        if (trackPool.TryGetValue(MusicMode.BSlow, out ListBSlow))
        {
            for (int i = 0; i < ListBSlow.Count; i++)
            {
                UnityEngine.Debug.Log("BSlow, Item: " + i + ", Entry: " + ListBSlow[i]);
            }
        }
        if (trackPool.TryGetValue(MusicMode.Main, out ListMain))
        {
            for (int i = 0; i < ListMain.Count; i++)
            {
                UnityEngine.Debug.Log("Main, Item: " + i + ", Entry: " + ListMain[i]);
            }
        }
    }
    #endregion
}
#region Support Class
/// <summary>
/// myStart and myEnd are on the scale of the playing object's audioTime, which musicObserver
/// compares myEnd against.
/// </summary>
public class EntryPoint
{
    public int myIndex;
    public float myStart;
    public float myEnd;
    public int myWeight;

    public EntryPoint(int index, float startT, float endT, int weight)
    {
        myIndex = index;
        myStart = startT;
        myEnd = endT;
        myWeight = weight;
    }
}
public class ItemAudioSlider
{
    public float myLinearValue { get; set; }
    public bool isMute { get; set; }

    /// <summary>
    /// The second argument sets isMute, so false means audible.
    /// </summary>
    public ItemAudioSlider(float linearValue, bool on = false)
    {
        myLinearValue = linearValue;
        isMute = on;
    }
}
/// <summary>
/// myName is the ID passed to AudioController, and myTypes may hold several flags.
/// </summary>
public class TrackInfo
{
    public string myName;
    public float myLength;
    [BitMask(typeof(AudioEnums.TypeMask))]
    public AudioEnums.TypeMask myTypes;

    public TrackInfo(string name, float length, AudioEnums.TypeMask types)
    {
        myName = name;
        myLength = length;
        myTypes = types;
    }
}
public static class BitMaskHelper
{
    public static bool IsSet<T>(T flags, T flag) where T : struct
    {
        // Unboxing to int only succeeds for enums whose underlying type is int.
        int flagsValue = (int)(object)flags;
        int flagValue = (int)(object)flag;

        return (flagsValue & flagValue) != 0;
    }

    public static void Set<T>(ref T flags, T flag) where T : struct
    {
        int flagsValue = (int)(object)flags;
        int flagValue = (int)(object)flag;

        // Example: flags 0b001 with flag 0b100 gives 0b101.
        flags = (T)(object)(flagsValue | flagValue);
    }

    public static void Unset<T>(ref T flags, T flag) where T : struct
    {
        int flagsValue = (int)(object)flags;
        int flagValue = (int)(object)flag;

        // Example: flags 0b101 with 0b100 removed gives 0b001.
        flags = (T)(object)(flagsValue & (~flagValue));
    }
}
#endregion
