// Stand-in for Camera Transitions (namespace CameraTransitions): CameraTransitionsAssistant runs a
// transition from cameraA to cameraB over transitionTime seconds (nothing is blended), then leaves
// cameraB active and cameraA inactive. CameraTransition, the effect component, is only referenced.
using System.Collections;
using UnityEngine;

namespace CameraTransitions
{
    public class CameraTransition : MonoBehaviour
    {
    }

    public class CameraTransitionsAssistant : MonoBehaviour
    {
        public Camera cameraA;
        public Camera cameraB;
        public float transitionTime = 1f;

        public bool IsRunning { get; private set; }

        public void ExecuteTransition()
        {
            if (IsRunning || cameraA == null || cameraB == null)
                return;
            IsRunning = true;
            StartCoroutine(Transition(cameraA, cameraB));
        }

        IEnumerator Transition(Camera from, Camera to)
        {
            to.gameObject.SetActive(true);
            yield return new WaitForSeconds(transitionTime);
            from.gameObject.SetActive(false);
            IsRunning = false;
        }
    }
}
