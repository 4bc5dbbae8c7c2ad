using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent game-mode flags (arcade, sandbox, loading, optional challenges) set in the menus and
/// read by the campaign and battle scenes.
/// </summary>
public class GlobalGameManager : MonoBehaviour
{
    public static GlobalGameManager _manager;

    public bool isArcade;
    public bool isSandbox;
    public bool isLoading;
    public bool hasRiots;
    public bool hasTributes;

    //sandbox start province, drawn by GenerateStartProvince
    public int startProvince = 0;
    //provinces that a sandbox game may start in: every one except the Krovan ones (18 to 21, 24 and 25)
    public List<int> startingProvinces = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 22, 23 };
    //provinces with their own battle map (ids 0 to 25); a battle anywhere else is fought on map 26
    public List<int> availableMaps = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25 };

    /// <summary>
    /// First instance persists across scenes and later copies destroy themselves.
    /// </summary>
    private void Awake()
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
    }

    public void GenerateStartProvince()
    {
        List<int> provinces = startingProvinces.FindAll(CampaignManager.campaign.IsProvinceAvailable);
        startProvince = provinces[Random.Range(0, provinces.Count)];
    }
}
