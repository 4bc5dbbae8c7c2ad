/*
 * Clicking this object reloads, by name, the first currently loaded scene; Update does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelReset : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData data)
    {
        SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
    }


    void Update()
    {
    }
}
