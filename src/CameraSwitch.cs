using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour
{
    public GameObject[] objects;         // The objects being switched between

    public Text text;                    // UI text used to show the name of the currently active object


    int m_CurrentActiveObject;           // Index of the currently active object
    

    /// <summary>
    /// objects must be non-empty. The index starts at 0, so the first object's name shows until
    /// NextCamera runs.
    /// </summary>
    void OnEnable()
    {
        // Set the text to show the name of the active object
        text.text = objects[m_CurrentActiveObject].name;
    }


    /// <summary>
    /// Advances cyclically: with three objects, the index goes 0, 1, 2, 0.
    /// </summary>
    public void NextCamera()
    {
        // Increment currently active object

        int index = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1;

        // Disable all objects execpt for the one to become active

        for(int i = 0; i < objects.Length; i++)
        {
            // Every object is set, so exactly one is active afterwards, whatever state they were
            // in before.
            objects[i].SetActive((i == index));
        }

        // Remember currently active object
        m_CurrentActiveObject = index;

        // Update text
        text.text = objects[m_CurrentActiveObject].name;
    }
}
