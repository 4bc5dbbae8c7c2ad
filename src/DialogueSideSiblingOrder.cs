using UnityEngine;

/// <summary>
/// Brings one side's canvas in front of the other by swapping sorting orders.
/// </summary>
public class DialogueSideSiblingOrder : MonoBehaviour
{
    public Canvas rightCanvas;
    public Canvas leftCanvas;

    public int canvasID;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetFirst() {
        // canvasID 0 puts the left canvas in front (1 over 0). Any other value puts the right
        // canvas in front.
        if(canvasID == 0) {
            leftCanvas.sortingOrder = 1;
            rightCanvas.sortingOrder = 0;
        } else {
            leftCanvas.sortingOrder = 0;
            rightCanvas.sortingOrder = 1;
        }
    }
}
