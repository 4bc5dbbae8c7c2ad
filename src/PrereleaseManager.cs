/*
 * The first instance to wake survives scene loads and is stored in pr; any later duplicate is
 * destroyed.
 */
using UnityEngine;

public class PrereleaseManager : MonoBehaviour
{
    public static PrereleaseManager pr;
    
    private void Awake()
    {
        if (pr == null)
        {
            DontDestroyOnLoad(gameObject);
            pr = this;
        }
        else if (pr != this)
        {
            Destroy(gameObject);
        }
    }
}
