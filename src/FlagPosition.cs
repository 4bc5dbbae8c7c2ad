/*
 * Sets a flag's depth from its height and pauses or resumes its animation to match
 * SpeedManager._sm.isPaused, dimming it to half alpha while paused.
 */
using UnityEngine;

public class FlagPosition : MonoBehaviour
{
    public float speed;
    public Animator flagAnim;
    public SpriteRenderer sprite;

    public void Init()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y - 135.5f - 256);

        // Stores the animator's starting speed, which ChangeFlagSpeed restores when play resumes.
        speed = flagAnim.speed;

        if(SpeedManager._sm.isPaused)
        {
            flagAnim.speed = 0;
        }
    }

    public void ChangeFlagSpeed()
    {
        if (SpeedManager._sm.isPaused)
        {
            sprite.color = new Color(1, 1, 1, 0.5f);
            flagAnim.speed = 0;
        }
        else
        {
            sprite.color = new Color(1, 1, 1, 1);
            flagAnim.speed = speed;
        }
    }    

    // Update is called once per frame
    void Update()
    {
        
    }
}
