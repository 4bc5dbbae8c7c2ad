/*
 * Relays a LoadingOver call to CheckDemo on the shared main menu manager.
 */
using UnityEngine;

public class NewGameDemoCheck : MonoBehaviour
{
    public void LoadingOver()
    {
        MainMenuManager._manager.CheckDemo();
    }
}
