// Stand-in for Unity UI's drawable components (Graphic, MaskableGraphic, Image, RawImage, Text):
// they keep the values the game sets and reads back, and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
