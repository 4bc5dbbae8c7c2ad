/*
 * Plays the "Thunder" sound when an animation calls Thunder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ThunderSoundForAnimation : MonoBehaviour
{

    public void Thunder()
    {
        AudioController.Play("Thunder");
    }


}
