using UnityEngine;

public class TestActive : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Logs each toggle to trace when this object activates.
    /// </summary>
    public void OnEnable()
    {
        Debug.Log("Enabled");
    }

    public void OnDisable()
    {
        Debug.Log("Disabled");
    }
}
