using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CriticalSkull : MonoBehaviour
{
    public bool isActive;

    public IEnumerator Activate(Vector3 position)
    {
        // A repeat call while shown hides the marker for one fixed step and then shows it at the
        // new position.
        if (isActive)
        {
            Deactivate();
            yield return new WaitForFixedUpdate();
            transform.position = position;
            isActive = true;
            gameObject.SetActive(true);
        }
        else
        {
            transform.position = position;
            isActive = true;
            gameObject.SetActive(true);
            // The marker stays visible for one second of scaled time.
            yield return new WaitForSeconds(1f);
            Deactivate();
        }
    }

    void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }
}
