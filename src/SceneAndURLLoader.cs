using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneAndURLLoader : MonoBehaviour
{
    PauseMenu m_PauseMenu;


    /// <summary>
    /// PauseMenu must sit on this object or a child. Otherwise m_PauseMenu stays null and SceneLoad
    /// throws.
    /// </summary>
    void Awake()
    {
        // Obtain a reference to the pause menu in the UI by getting it in children

        m_PauseMenu = GetComponentInChildren<PauseMenu>();
    }


    /**
     * turn off the menu and load scene by name
     */
    public void SceneLoad(string sceneName)
    {
        // Turn off the menu
        m_PauseMenu.MenuOff();

        // Load scene by passed in name
        SceneManager.LoadScene(sceneName);
    }


    public void LoadURL(string url)
    {
        // Load URL
        Application.OpenURL(url);

        // No need to turn off pausemenu since it leaves the game
    }
}
