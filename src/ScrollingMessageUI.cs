/*
 * On Start it records the panel's width, registers itself with TacticalGUIManager and hides its
 * three text objects; its message methods have empty bodies.
 */
using UnityEngine;
using TMPro;

public class ScrollingMessageUI : MonoBehaviour
{
    public Animator panelAnimator;
    public TextMeshProUGUI txt1;
    public TextMeshProUGUI txt2;
    public TextMeshProUGUI txt3;
    public float panelWidth;
    public float textWidth;
    bool messageAnimated = false;
    public string storeOriginal;

    void Start()
    {
        // sizeDelta.x equals the panel's width only when its anchors do not stretch horizontally;
        // it is read once here.
        panelWidth = gameObject.GetComponent<RectTransform>().sizeDelta.x;
        TacticalGUIManager.tgm.scrollUI = this;
        txt1.gameObject.SetActive(false);
        txt2.gameObject.SetActive(false);
        txt3.gameObject.SetActive(false);       
    }   
    
    public void OpenMessage(string text)
    {        
    }    

    public void SwapText(string text)
    {        
    }
   
    public void CloseMessage()
    {
    }

    private void ResetText()
    {       
    }

    public void Animate()
    {
    }
    
    void Update()
    {
        
    }
}
