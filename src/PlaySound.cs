/*
 * Plays the "Impact" clip through AudioController when XPlaySound is called.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public void XPlaySound(){
        AudioController.Play("Impact");
    }
}
