/*
 * A touch-driven rocket. OnTouchMove measures the screen-space angle between right and the touch
 * direction from the rocket, clamps it to 0..maxAngle and sets local z to that angle minus 90.
 * Update turns the Euler z back into Angle. A move sound plays while dragging and stops on the
 * first frame without a move.
 */
using UnityEngine;

public class Rocket : BaseTouchReceiver
{
    [HideInInspector]
    public int maxAngle;
    public RocketFx rocketFx;

    public float Angle { get { return currentAngle; } }

    private float currentAngle;
    private float offsetAngle;
    private bool touchMoved;

    Vector3 checkDir = Vector3.zero;
    
    public void Init()
    {
        checkDir = Vector3.right;

        currentAngle = (transform.localRotation.z + 90);
    }

    public void Update()
    {
        if (transform.localRotation.eulerAngles.z <= 90 && transform.localRotation.eulerAngles.z >= 0)
        { 
            // Converts back: z from 0 to 90 gives 90 to 180, and z from 270 to 360 gives 0 to 90,
            // e.g. 315 gives 45 and 270 gives 0.
            currentAngle = transform.localRotation.eulerAngles.z + 90;
        }
        else
        {
            currentAngle = transform.localRotation.eulerAngles.z - 270;
        }


        // touchMoved is set by each move and cleared here, so a frame without a move stops the
        // loop channel.
        if (!touchMoved)
        {
            if (AudioManager.GetChannel("sfx_loop").IsPlaying)
            {
                AudioManager.Stop("sfx_loop");
            }
        }
        else
        {
            touchMoved = false;
        }
    }

    public override void OnTouchBegin(TouchData touch)
    {
        base.OnTouchBegin(touch);

        Vector3 offsetDir = Vector3.Normalize(touch.position - Camera.main.WorldToScreenPoint(transform.position));
        offsetDir.z = 0;

        offsetAngle = Vector3.Angle(Vector3.up, offsetDir);

        if (offsetDir.x < 0)
            offsetAngle = -offsetAngle;

        AudioManager.Play("sfx_minigames_generic_tap");
    }

    public override void OnTouchEnd(TouchData touch)
    {
        base.OnTouchEnd(touch);

        AudioManager.Stop("sfx_loop");
        AudioManager.Play("sfx_minigames_generic_release");
    }

    public override void OnTouchMove(TouchData touch)
    {
        base.OnTouchMove(touch);

        Vector3 pivot = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 dir = Vector3.Normalize(touch.position - pivot); dir.z = 0;

        float angle = Vector3.Angle(checkDir, dir);

        // A touch below the pivot snaps to 0 on the right side and to maxAngle on the left.
        if (touch.position.y < pivot.y)
        {
            if (touch.position.x > pivot.x)
                angle = 0;
            else
                angle = maxAngle;
        }

        angle = Mathf.Clamp(angle, 0, maxAngle);

        if (!AudioManager.GetChannel("sfx_loop").IsPlaying)
            AudioManager.Play("sfx_minigames_rocket_move");

        touchMoved = true;

        transform.localRotation = Quaternion.Euler(transform.localRotation.x, transform.localRotation.y, angle - 90);
    }
}
