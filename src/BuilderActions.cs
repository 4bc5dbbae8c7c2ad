using UnityEngine;
using UnityEngine.UI;


//This class links functions of the builder to its object and sprites
public class BuilderActions : MonoBehaviour
{
    public Builder builder;

    /// <summary>
    /// Animation event target forwarding to the builder on the parent object.
    /// </summary>
    public void Death()
    {
        builder.Death();
    }
}
