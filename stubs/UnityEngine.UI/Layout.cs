// Stand-in for Unity UI's layout and canvas helpers (ScrollRect, CanvasScaler, GraphicRaycaster,
// HorizontalLayoutGroup, LayoutRebuilder, Outline): settings kept, nothing laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class Outline : UIBehaviour
    {
    }

    public class HorizontalLayoutGroup : UIBehaviour
    {
        // Active children side by side: widths add up, the tallest child gives the height.
        public float preferredWidth
        {
            get
            {
                float width = 0;
                foreach (Transform child in transform)
                    if (child.gameObject.activeInHierarchy)
                        width += PreferredSize(child).x;
                return width;
            }
        }

        public float preferredHeight
        {
            get
            {
                float height = 0;
                foreach (Transform child in transform)
                    if (child.gameObject.activeInHierarchy)
                        height = Mathf.Max(height, PreferredSize(child).y);
                return height;
            }
        }

        private static Vector2 PreferredSize(Transform child)
        {
            TMPro.TMP_Text text = child.GetComponent<TMPro.TMP_Text>();
            if (text != null)
                return new Vector2(text.preferredWidth, text.preferredHeight);
            RectTransform rt = child as RectTransform;
            return rt != null ? rt.sizeDelta : Vector2.zero;
        }
    }

    public static class LayoutRebuilder
    {
        // Nothing is laid out: preferred sizes are worked out when they are read.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
