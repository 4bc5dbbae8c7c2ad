/*
 * Plays one of two full-screen videos on demand: F9 starts the first player and F10 the second.
 * Game audio is paused when a video starts. While one runs, any new key press stops it, hides both
 * players and resumes the audio.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;


public class EGXVideoPlayer : MonoBehaviour
{
    public VideoPlayer videoPlayer, videoPlayer_2;
    public RenderTexture videoTexture, videoTexture_2;
    public GameObject videoCanvas;
    public bool isPlaying;
    void Update()
    {
        if (!isPlaying)
        {
            // GetKeyDown fires once per press, and the else branch is not reached in the same
            // frame, so the key that starts a video does not also stop it.
            if (Input.GetKeyDown(KeyCode.F9))
            {
                //It would be nicer to add a texture file.
                videoTexture.Release(); 

                videoPlayer.gameObject.SetActive(true);
                videoPlayer_2.gameObject.SetActive(false);

                videoPlayer.Prepare();
                videoPlayer.Play();
                isPlaying = true;
                AudioController.PauseAll(0.0f);

            }
            else if (Input.GetKeyDown(KeyCode.F10))
            {
                //It would be nicer to add a texture file.
                videoTexture_2.Release();

                videoPlayer.gameObject.SetActive(false);
                videoPlayer_2.gameObject.SetActive(true);

                videoPlayer_2.Prepare();
                videoPlayer_2.Play();

                isPlaying = true;
                AudioController.PauseAll(0.0f);
            }
        }
        else if (Input.anyKeyDown)
        {
            // Only the first player's state is checked; in every other case the second player is
            // stopped and its texture released.
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
                videoTexture.Release();
            }
            else
            {
                videoPlayer_2.Stop();
                videoTexture_2.Release();

            }

            isPlaying = false;
            videoPlayer.gameObject.SetActive(false);
            videoPlayer_2.gameObject.SetActive(false);
            AudioController.UnpauseAll(0.0f);
        }
    }
}
