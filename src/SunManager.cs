/*
 * Holds preset day and night ambient colours and intensities, and at start copies the scene's
 * current ambient colour and intensity from RenderSettings into public fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SunManager : MonoBehaviour
{
    public RenderSettings sunlight;
    public Color dayColor = new Color(1f, 1f, 1f, 1f);
    public Color nightColor = new Color(0.14f, 0.14f, 0.26f);
    public Color lightColor;

    public float dayIntensity = 0.8f;
    public float nightIntensity = 0.3f;
    public float lightIntensity;

    private void Start()
    {
        lightColor = RenderSettings.ambientLight;
        lightIntensity = RenderSettings.ambientIntensity;
    }

    private void Update()
    {
     
    }
}
