/*
 * Hides the parent object once its particle system is no longer alive.
 */
using UnityEngine;

public class OilEffect : MonoBehaviour
{
    public GameObject parent;
    public ParticleSystem ps;

    void Update()
    {
        if (!ps.IsAlive())
        {
            parent.SetActive(false);
        }
    }
}
