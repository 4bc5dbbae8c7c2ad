using UnityEngine;
using UnityEngine.UI;

//Sprite of the knight, notifying the action in the scene
public class KnightAction : MonoBehaviour
{
    public Knight knight;

    /// <summary>
    /// Animation event at the end of the death animation removes the knight.
    /// </summary>
    public void Die()
    {
        knight.Destroy();
    }
}
