// EventPanelUI, TechnologyManager and CampaignManager import these namespaces, but nothing they
// use is declared in them; each holds only a marker class so the imports resolve.

namespace Rebellion
{
    internal static class RebellionMarker
    {
    }
}

namespace EventsNamespace
{
    internal static class EventsNamespaceMarker
    {
    }
}

namespace Assets.Scripts.Achievements
{
    internal static class AchievementsMarker
    {
    }
}
