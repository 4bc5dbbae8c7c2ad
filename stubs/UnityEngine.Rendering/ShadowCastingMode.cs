// Stand-in for the Unity engine's UnityEngine.Rendering namespace: the game imports it and uses
// nothing from it; this one type lets the import resolve.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
