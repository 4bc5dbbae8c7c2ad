/// <summary>
/// Holds the player's display preferences. seeProvinceBorders 2 keeps the parchment look and the
/// borders to the player's own provinces; any other value applies them to every visible province.
/// </summary>
public class PlayerConfigManager
{
    public static PlayerConfig config = new PlayerConfig();

    [System.Serializable]
    public class PlayerConfig
    {
        public int seeProvinceBorders = 0;
    }
}
