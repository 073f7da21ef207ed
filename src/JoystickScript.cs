/*
 * Turns the first touch on the left part of the screen into a direction and a strength for a
 * virtual stick, and eases the knob toward that touch without letting it go past a maximum radius.
 * Other scripts read isTouching, playerCanMove, joystickAngle and joystickRadiusPercent. No touch
 * is read until canBeUsed is set to true. Start fixes centerPoint once, and Update measures every
 * touch from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickScript : MonoBehaviour
{
    public float joystickRadiusMax = 1.5f;
    private float joystickSpeed = 12;
    public bool isTouching;
    public bool canBeUsed;
    public bool playerCanMove;
    public float joystickAngle;
    public float joystickRadiusPercent;
    public Vector2 currentLine;
    private float joystickRadiusCurrent;
    /// <summary>
    /// Angles are measured from this upward vector, so 0 degrees means straight up.
    /// </summary>
    private Vector2 xAxis = new Vector2(0, 10);
    private Vector3 centerPoint = new Vector3();
    public GameObject joystickBackground;

    void Start()
    {
        var aspect = Camera.main.aspect;
        // On screens narrower than 16:9 the x position is scaled down by aspect/1.7778, which
        // moves the stick toward x = 0; for example, aspect 1.5 gives p ≈ 0.84.
        var p = aspect < 1.77f ? aspect / (1.7777778f) : 1;

        var pos = transform.position;
        transform.position = new Vector3(pos.x * p, pos.y, pos.z);
        joystickBackground.transform.position = transform.position;

        centerPoint = transform.position;
    }

    void Update()
    {
        if (canBeUsed && Input.touchCount >= 1)
        {
            // Only touch 0 is checked, and it drives the stick only while it is left of world x =
            // 1.
            if (Input.GetTouch(0).position.x < Camera.main.WorldToScreenPoint(new Vector2(1f, 0)).x)
            {
                Touch touchJoystick = Input.GetTouch(0);
                Vector2 joystickPosition = Camera.main.ScreenToWorldPoint(touchJoystick.position);
                isTouching = true;

                joystickRadiusCurrent = Vector2.Distance(centerPoint, joystickPosition);
                // The distance is clamped to the maximum, so the percent stays in 0..1; for
                // example, a touch 3 units away gives a radius of 1.5 and a percent of 1.0.
                joystickRadiusCurrent = joystickRadiusCurrent < joystickRadiusMax ? joystickRadiusCurrent : joystickRadiusMax;
                joystickRadiusPercent = joystickRadiusCurrent / joystickRadiusMax;

                // Within 0.3 units the angle and playerCanMove keep their previous values.
                if (joystickRadiusCurrent > 0.3)
                {
                    playerCanMove = true;

                    currentLine.x = joystickPosition.x - centerPoint.x;
                    currentLine.y = joystickPosition.y - centerPoint.y;

                    // Vector2.Angle is unsigned (0..180), so touches to the right are mirrored to
                    // 360 minus the angle, giving counterclockwise degrees from up; a touch
                    // straight to the right gives 90, which becomes 270.
                    joystickAngle = joystickPosition.x > centerPoint.x ? 360.00f - Vector2.Angle(xAxis, currentLine) : Vector2.Angle(xAxis, currentLine);
                }


                // Sin(-a) and Cos(a) rebuild the direction from the angle: at 270 degrees the knob
                // target is x = center + r, y = center.
                float joystickPosX = centerPoint.x + joystickRadiusCurrent * Mathf.Sin(-joystickAngle * Mathf.Deg2Rad);
                float joystickPosY = centerPoint.y + joystickRadiusCurrent * Mathf.Cos(joystickAngle * Mathf.Deg2Rad);
                // The lerp factor is speed times deltaTime; at 60 fps it is about 0.2 per frame.
                transform.position = Vector2.Lerp(new Vector2(transform.position.x, transform.position.y),
                                                new Vector2(joystickPosX, joystickPosY),
                                                joystickSpeed * Time.deltaTime);
            }
            else
            {
                // If I am not touching the self joystick
                playerCanMove = false;
                isTouching = false;
                joystickRadiusCurrent = 0;
                transform.position = centerPoint;
            }
        }
        else
        {
            // If I am not touching any joystick

            playerCanMove = false;
            isTouching = false;
            joystickRadiusCurrent = 0;
            transform.position = centerPoint;
        }
    }
}
