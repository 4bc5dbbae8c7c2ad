using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CriticalSkull : MonoBehaviour
{
    public bool isActive;

    int activation;

    public IEnumerator Activate(Vector3 position)
    {
        int run = ++activation;
        // A repeat call while shown hides the marker for one fixed step and then shows it at the
        // new position for a full second; an earlier run's pending hide is skipped.
        if (isActive)
        {
            Deactivate();
            yield return new WaitForFixedUpdate();
            if (run != activation) yield break;
            transform.position = position;
            isActive = true;
            gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            if (run == activation) Deactivate();
        }
        else
        {
            transform.position = position;
            isActive = true;
            gameObject.SetActive(true);
            // The marker stays visible for one second of scaled time.
            yield return new WaitForSeconds(1f);
            if (run == activation) Deactivate();
        }
    }

    void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }
}
