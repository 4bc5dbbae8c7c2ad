// Stand-in for the Unity engine's geometry value types: Rect, Ray, RaycastHit2D, LayerMask and
// Matrix4x4, as far as the game and the other stand-ins use them.
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    /// <summary>
    /// One collider found by a 2D cast; the physics stand-in fills it in.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public RaycastHit2D(Collider2D collider)
        {
            this.collider = collider;
        }
    }

    public struct LayerMask
    {
        // The engine's built-in layer names by index; a project adds its own in its settings,
        // which this game does not ship.
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>
        /// Index of the named layer, or -1 when no layer has that name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(layerNames, layerName);
        }
    }

    public struct Matrix4x4
    {
    }
}
