// Stand-in for the ClockStone Audio Toolkit's AudioController: plays nothing aloud, but keeps what
// plays (Playing, CurrentMusic); an audio object without a parent stays across scene loads, as the
// toolkit's music does. The audio items and playlists are read on first use from
// Resources/AudioControllerData, plain text, one entry a line ('#' starts a comment):
//   audio <id> <category> [<length in seconds>] [loop]
//   playlist <name>: <id>, <id>, ...
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class AudioController
{
    class AudioItem
    {
        public string category = "";
        public float length;
        public bool loop;
    }

    static Dictionary<string, AudioItem> items;
    static Dictionary<string, List<string>> playlists;
    static readonly List<AudioObject> active = new List<AudioObject>();
    static List<string> playlist;
    static int playlistIndex;
    static bool playlistPlaying;
    static AudioObject currentMusic;

    /// <summary>The AudioObjects playing now (paused ones left out).</summary>
    public static List<AudioObject> Playing
    {
        get { Refresh(); return active.FindAll(a => a.IsPlaying()); }
    }

    /// <summary>The music track started last by PlayMusic or a playlist, until StopMusic.</summary>
    public static AudioObject CurrentMusic
    {
        get { Refresh(); return currentMusic; }
    }

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, Vector3.zero, null);
    }

    /// <summary>
    /// The volume argument is ignored in this stub, unlike the Audio Toolkit, which plays the sound
    /// at that volume.
    /// </summary>
    public static AudioObject Play(string audioID, Transform parentObj, float? volume = null)
    {
        return Play(audioID, parentObj != null ? parentObj.position : Vector3.zero, parentObj);
    }

    public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj = null)
    {
        Refresh();
        return Create(audioID, worldPosition, parentObj, 0f, 0f);
    }

    /// <summary>
    /// The volume argument is ignored here, while the Audio Toolkit starts the music at that
    /// volume.
    /// </summary>
    public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        playlistPlaying = false;
        return StartMusic(audioID, delay, startTime);
    }

    public static AudioObject PlayMusicPlaylist(string playlistName)
    {
        Load();
        List<string> list;
        if (!playlists.TryGetValue(playlistName, out list) || list.Count == 0)
        {
            Debug.LogWarning("Playlist '" + playlistName + "' not found or empty");
            return null;
        }
        playlist = list;
        playlistIndex = 0;
        playlistPlaying = true;
        return StartMusic(playlist[0], 0f, 0f);
    }

    public static AudioObject PlayNextMusicOnPlaylist()
    {
        if (playlist == null || playlist.Count == 0)
            return null;
        playlistIndex = (playlistIndex + 1) % playlist.Count;
        playlistPlaying = true;
        return StartMusic(playlist[playlistIndex], 0f, 0f);
    }

    public static bool IsPlaylistPlaying()
    {
        Refresh();
        return playlistPlaying;
    }

    public static void StopMusic(float fadeOut)
    {
        playlistPlaying = false;
        if (currentMusic != null)
            currentMusic.Stop(fadeOut);
        currentMusic = null;
    }

    public static void StopCategory(string categoryName, float fadeOut = 0f)
    {
        foreach (AudioObject audio in active.ToArray())
            if (audio.category == categoryName)
                audio.Stop(fadeOut);
    }

    /// <summary>
    /// The fadeOut argument is ignored, so every object pauses at once, whereas the Audio Toolkit
    /// fades the sounds out over that many seconds before pausing them.
    /// </summary>
    public static void PauseAll(float fadeOut = 0f)
    {
        foreach (AudioObject audio in active.ToArray())
            audio.Pause();
    }

    /// <summary>
    /// The fadeIn argument is ignored and playback resumes at once, unlike the Audio Toolkit, which
    /// fades the sounds back in.
    /// </summary>
    public static void UnpauseAll(float fadeIn = 0f)
    {
        foreach (AudioObject audio in active.ToArray())
            audio.Unpause();
    }

    static AudioObject StartMusic(string audioID, float delay, float startTime)
    {
        Refresh();
        if (currentMusic != null)
            currentMusic.Stop();
        currentMusic = Create(audioID, Vector3.zero, null, delay, startTime);
        return currentMusic;
    }

    static AudioObject Create(string audioID, Vector3 worldPosition, Transform parentObj, float delay, float startTime)
    {
        Load();
        AudioItem item;
        if (!items.TryGetValue(audioID, out item))
        {
            Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
            item = new AudioItem();
        }
        GameObject go = new GameObject("AudioObject:" + audioID);
        go.transform.position = worldPosition;
        if (parentObj != null)
            go.transform.SetParent(parentObj, true);
        else
            Object.DontDestroyOnLoad(go);
        AudioObject audio = go.AddComponent<AudioObject>();
        audio.Begin(audioID, item.category, item.length, item.loop, delay, startTime);
        active.Add(audio);
        return audio;
    }

    internal static void Remove(AudioObject audio)
    {
        active.Remove(audio);
        if (ReferenceEquals(audio, currentMusic) && !playlistPlaying)
            currentMusic = null;
    }

    /// <summary>Drops the objects that ran out or were destroyed, and moves a playlist on when its track ends.</summary>
    static void Refresh()
    {
        foreach (AudioObject audio in active.ToArray())
        {
            if (audio == null)
            {
                active.Remove(audio);
                if (ReferenceEquals(audio, currentMusic))
                    currentMusic = null;
            }
            else if (audio.Ended)
            {
                bool nextTrack = ReferenceEquals(audio, currentMusic) && playlistPlaying && audio.RanOut;
                audio.Stop();
                if (nextTrack)
                    PlayNextMusicOnPlaylist();
            }
        }
    }

    static void Load()
    {
        if (items != null)
            return;
        items = new Dictionary<string, AudioItem>();
        playlists = new Dictionary<string, List<string>>();
        TextAsset data = Resources.Load<TextAsset>("AudioControllerData");
        if (data == null)
        {
            Debug.LogWarning("AudioController: no audio data (Resources/AudioControllerData)");
            return;
        }
        foreach (string raw in data.text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.StartsWith("playlist ") && line.Contains(":"))
            {
                int colon = line.IndexOf(':');
                List<string> ids = new List<string>();
                foreach (string id in line.Substring(colon + 1).Split(','))
                    if (id.Trim().Length > 0)
                        ids.Add(id.Trim());
                playlists[line.Substring(9, colon - 9).Trim()] = ids;
            }
            else if (line.StartsWith("audio "))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                AudioItem item = new AudioItem();
                for (int i = 2; i < words.Length; i++)
                {
                    if (words[i] == "loop")
                        item.loop = true;
                    else if (i == 2)
                        item.category = words[i];
                    else
                        float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out item.length);
                }
                if (words.Length > 1)
                    items[words[1]] = item;
            }
        }
    }
}
