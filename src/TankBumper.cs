/*
 * Makes the tank trample living defenders and builders that touch its trigger, finding each one's
 * component on the collider's parent objects.
 */
using UnityEngine;

public class TankBumper : MonoBehaviour
{
    public Tank tank;

    void OnTriggerEnter(Collider collider)
    {
        // The tag chooses which component type to look up.
        if (collider.gameObject.tag == "Defender")
        {
            if (!collider.gameObject.GetComponentInParent<SoldierManager>().isDead)
                tank.TrampleTarget(collider.gameObject.GetComponentInParent<SoldierManager>());
        }
        else if (collider.gameObject.tag == "Builder")
        {
            if (!collider.gameObject.GetComponentInParent<Builder>().isDead)
                tank.TrampleTarget(collider.gameObject.GetComponentInParent<Builder>());
        }
    }
}
