/*
 * Persistent singleton that loads scenes by name and tracks which one is active. Load starts a
 * coroutine that waits the given delay, sets isLoading and begins an asynchronous load. Update
 * then watches that operation and, once it is done, copies the active scene's name into
 * currentScene and clears isLoading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScenesManager : MonoBehaviour
{
    public static ScenesManager _sm;

    public string currentScene;
    public AsyncOperation loadingProgress;

    public bool isLoading;

    void Awake()
    {
        if (_sm == null)
        {
            DontDestroyOnLoad(gameObject);
            _sm = this;
            currentScene = SceneManager.GetActiveScene().name;
        }
        else if (_sm != this)
        {
            Destroy(gameObject);
        }
    }

    //register the ScenesManager to the EventManager
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// Repeats Awake's singleton check when AwakenCompletedEvent fires, for an instance registered
    /// through RegisterToManager.
    /// </summary>
    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_sm == null)
        {
            DontDestroyOnLoad(gameObject);
            _sm = this;
            currentScene = SceneManager.GetActiveScene().name;
        }
        else if (_sm != this)
        {
            Destroy(gameObject);
        }
    }

    public void Load(string sceneName)
    {
        loadingProgress = null;
        this.StartCoroutine(LoadScene(sceneName, 0f));
    }

    public void Load(string sceneName, float delay)
    {
        loadingProgress = null;
        this.StartCoroutine(LoadScene(sceneName, delay));
    }

    public IEnumerator LoadScene(string sceneName, float delay)
    {
        yield return new WaitForSeconds(delay);
        isLoading = true;
        loadingProgress = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
    }

    // Update is called once per frame
    void Update()
    {
        try
        {
            // If Load is called while isLoading is still true from an earlier load,
            // loadingProgress stays null until the new delay ends, so this check throws; the catch
            // below logs it and Update keeps running.
            if (isLoading && loadingProgress.isDone)
            {
                currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                isLoading = false;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Trying to interrupt a loading screen.");
            Debug.Log(e);
        }
    }
}
