using UnityEngine;
using UnityEngine.UI;

public class TestGR : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            // Holding A strips this object's raycaster and canvas. The raycaster goes first since
            // it depends on the canvas.
            Destroy(GetComponent<GraphicRaycaster>());
            Destroy(GetComponent<Canvas>());
        }
    }
}
