// Stand-in for libraries the game imports but uses nothing from (DOTween, Modern UI Pack, Unity UI
// Extensions, Google2u, Quavirel GUI Mouse): a C# namespace must hold a type to exist, so each holds
// one internal placeholder.
namespace DG.Tweening
{
    internal static class Placeholder
    {
    }
}

namespace Michsky.UI.ModernUIPack
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.UI.Extensions
{
    internal static class Placeholder
    {
    }
}

namespace Google2u
{
    internal static class Placeholder
    {
    }
}

namespace Quavirel.GUI.Mouse
{
    internal static class Placeholder
    {
    }
}
