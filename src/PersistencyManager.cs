/*
 * Holds scene and transition flags on one shared instance. RegisterToManager subscribes once to
 * the awaken-completed event; when it fires, the first instance claims _manager and any later one
 * destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class PersistencyManager : MonoBehaviour
{
    public static PersistencyManager _manager;
    
    public string currentScene = "MainMenu";
    public bool comingFromMainMenu;
    public bool comingFromBattle;
    public bool loadingGame;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }
    
    
    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }
}
