using System.Collections.Generic;

/// <summary>
/// The music track being played in one mode: its entry points, the index of the section playing
/// now, the audio ID passed to AudioController and its index in trackInfoList.
/// </summary>
public class ActiveTrack
{
    public List<EntryPoint> myEPs;
    public int myEPIndex;
    public string myName;
    public int myListIndex;

    public ActiveTrack(List<EntryPoint> eps, int epIndex, string name, int listIndex)
    {
        myEPs = eps;
        myEPIndex = epIndex;
        myName = name;
        myListIndex = listIndex;
    }
}
