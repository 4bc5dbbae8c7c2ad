/*
 * Moves two camera transforms together toward one of two targets while a modifier key is held. The
 * Alt keys ease them with SmoothDamp and the Control keys use a slow Lerp; left-side keys aim at
 * target and right-side keys at target2. Each flag is rebuilt from key state every frame, so
 * releasing the key stops the motion at once.
 */
using UnityEngine;

public class CameraSmoothMover : MonoBehaviour
{

    public Transform cameraParchment;
    public Transform camera3D;
    public Transform target; //left
    public Transform target2; //right
    public float smoothTime;
    private bool moving;
    private bool movingLerp;

    private bool movingRight;
    private bool movingLerpRight;

    /// <summary>
    /// SmoothDamp carries these between frames; the left and right Alt blocks write to the same
    /// pair, so switching sides keeps the current speed.
    /// </summary>
    Vector3 velocity = Vector3.zero;
    Vector3 velocity3D = Vector3.zero;
    void Start()
    {
        
    }

    void Update()
    {
        



        if (Input.GetKey(KeyCode.LeftAlt))
        {
            moving = true;

        }
        else
        {
            moving = false;
        }


        if (moving)
        {
            // Speed is capped at 55 units per second; the blocks run in order on the already moved
            // position, so holding two keys applies both steps in one frame.
            cameraParchment.position = Vector3.SmoothDamp(cameraParchment.position, target.position, ref velocity, smoothTime, 55.0f);
            camera3D.position = Vector3.SmoothDamp(camera3D.position, target.position, ref velocity3D, smoothTime, 55.0f);
        }




        if (Input.GetKey(KeyCode.LeftControl))
        {
            movingLerp = true;
        }
        else
        {
            movingLerp = false;
        }
        

        if (movingLerp)
        {
            // The blend factor is 0.05 times the frame time, so at 60 frames per second each frame
            // covers about 0.08% of the remaining distance.
            cameraParchment.position = Vector3.Lerp(cameraParchment.position, target.position, 0.05f * Time.deltaTime);
            camera3D.position = Vector3.Lerp(camera3D.position, target.position, 0.05f * Time.deltaTime);
        }


        if (Input.GetKey(KeyCode.RightAlt))
        {
            movingRight = true;

        }
        else
        {
            movingRight = false;
        }


        

        if (movingRight)
        {
            cameraParchment.position = Vector3.SmoothDamp(cameraParchment.position, target2.position, ref velocity, smoothTime, 55.0f);
            camera3D.position = Vector3.SmoothDamp(camera3D.position, target2.position, ref velocity3D, smoothTime, 55.0f);
        }


        if (Input.GetKey(KeyCode.RightControl))
        {
            movingLerpRight = true;
        }
        else
        {
            movingLerpRight = false;
        }
        

        if (movingLerpRight)
        {
            cameraParchment.position = Vector3.Lerp(cameraParchment.position, target2.position, 0.05f * Time.deltaTime);
            camera3D.position = Vector3.Lerp(camera3D.position, target2.position, 0.05f * Time.deltaTime);
        }

    }

}
