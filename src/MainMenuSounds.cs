/*
 * Plays the main menu's spear, chain and button-in sounds through AudioController, one per method.
 */
using UnityEngine;

public class MainMenuSounds : MonoBehaviour
{
    public void PlaySpearClang()
    {
        AudioController.Play("MM_SpearIn");
    }
    public void PlayChainsSound()
    {
        AudioController.Play("MM_Chain");
    }
    public void PlayWoosh()
    {
        AudioController.Play("MM_ButtonIn");
    }
}
