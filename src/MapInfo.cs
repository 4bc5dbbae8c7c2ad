/// <summary>
/// Plain data record for one map: ids, text, snow flag, chapter position.
/// </summary>
public class MapInfo
{
    public int mapID;
    public string mapName;
    public string mapDescription;
    public bool hasSnow;
    public int chapter;
    public int orderInChapter;
}
