/// <summary>
/// Holds no data: the class declares no fields, and its constructor does nothing.
/// </summary>
public class CampaignData
{
    public CampaignData()
    {
    }
}
