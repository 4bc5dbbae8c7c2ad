using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuSceneLoader : MonoBehaviour
{
    public GameObject menuUI;          // The object that holds the UI for this level


    GameObject m_Go;    // Local reference to the instance of the UI gameObject


    void Awake()
    {
        // If there is no instance of the UI prefab in the level
        if (m_Go == null)
        {
            // A new component always starts with m_Go null, so each loader creates one copy of
            // menuUI.
            m_Go = Instantiate(menuUI);
        }
    }

}
