using UnityEngine;

/// <summary>
/// Keeps the audio listener's distance from the battle map in step with the camera zoom, so the
/// battle sounds get fainter as the player zooms out. The listener sits on the camera's axis, at
/// a local z of minus (baseDistance + orthographic size × distancePerSize).
/// </summary>
public class AudioListenerContoller : MonoBehaviour
{
    public float baseDistance = 0f;
    public float distancePerSize = 1f;

    public void UpdateMyPos(float orthographicSize)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -(baseDistance + orthographicSize * distancePerSize));
    }
}
