/*
 * Slides this object toward target at speed units per second each physics step.
 */
using UnityEngine;

public class TestMover : MonoBehaviour
{
    public float speed;
    public Transform target;

    void FixedUpdate()
    {
        transform.position = Vector3.MoveTowards(transform.position, target.position, Time.fixedDeltaTime * speed);
    }
}
