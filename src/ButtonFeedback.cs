/*
 * Sets up hover feedback for a UI button. On Start it caches the Button, the RectTransform's
 * starting size and a grown size scaled by _growtRatio percent, and adds an Animator. Pointer
 * enter and exit arrive through the EventSystems interfaces.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class ButtonFeedback : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    Button _thisButton;
    /// <summary>
    /// Growth in percent, not a multiplier.
    /// </summary>
    public float _growtRatio = 4f;
    //Per not recalculate them again
    Vector2 _originalSize;
    Vector2 _hoveredSize;
    public Color _hovered = new Color(1f, 0.87f, 0.37f);

    Animator _hoveringAnimator;
    Animation _anim;

    // Start is called before the first frame update
    void Start()
    {
        _thisButton = this.gameObject.GetComponent<Button>();
        _originalSize = this.gameObject.GetComponent<RectTransform>().sizeDelta;
        // With the default of 4, a 100x40 button gets a hovered size of 104x41.6.
        _hoveredSize = _originalSize + (_originalSize * (_growtRatio / 100));
        _hoveringAnimator= this.gameObject.AddComponent<Animator>();
        AnimationClip AC1 = new AnimationClip();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
    }
}
