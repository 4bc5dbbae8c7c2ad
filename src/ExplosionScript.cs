using UnityEngine;

/// <summary>
/// Both methods are empty, so attaching this adds no behaviour.
/// </summary>
public class ExplosionScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
