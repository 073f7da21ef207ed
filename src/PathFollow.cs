/*
 * Moves its object along a BezierSpline by advancing a normalized progress from 0 to 1 each frame,
 * with the step set by duration. Update picks what happens at each end by mode: clamp, wrap,
 * bounce back or stop. It also negates scale axes when the direction reverses. Following starts in
 * Start when startAutomatically is set, or later through StartFollowPath. ChangeDirection and
 * ResetPathForLobby let other code alter the direction and position.
 */
using UnityEngine;

public class PathFollow : MonoBehaviour
{
    public float duration = 10f;
    public BezierSpline path;

    /// <summary>
    /// Lerp factor per second for turning toward the path direction; it is multiplied by frame
    /// time.
    /// </summary>
    public float rotatationSpeed = 1;
    public bool startAutomatically = true;

    [Header("Settings")]
    public PathFollowMode mode;
    public bool lookForward;
    public FollowerAxis forwardAxis;
    /// <summary>
    /// Starts at progress 1 moving backward; with Loop this also makes the path loop in reverse,
    /// and with Once forward steps are suppressed.
    /// </summary>
    public bool startFromEnd;
    public bool mirrorOnXAxis;
    public bool mirrorOnYAxis;
    public bool mirrorOnZAxis;

    /// <summary>
    /// Axes whose scale sign flips at every reversal of direction, so two reversals restore the
    /// original scale.
    /// </summary>
    public bool mirrorOnXAxisOnGoBack;
    public bool mirrorOnYAxisOnGoBack;
    public bool mirrorOnZAxisOnGoBack;

    private Transform followerTransform;

    private bool goingForward = true;
    /// <summary>
    /// Position along the spline; Update brings it back into 0 to 1 whenever it crosses an end.
    /// </summary>
    public float progress;

    private bool canFollowPath = false;

    void Start()
    {
        if (startAutomatically)
            canFollowPath = true;

        followerTransform = this.transform;

        //Mirror character and axis for each direction path follower is going until he gets to starting path
        CorrectTransform();

        //Set position to path start
        Vector3 start = path.GetPoint(progress);
        transform.localPosition = start;
        //Check if starts from the end of path and set settings
        if (startFromEnd)
        {
            progress = 1;
            goingForward = false;
        }

        //Check if character must look in path follower direction
        if (lookForward)
        {
            Vector3 forwardVector = path.GetDirection(progress);

            switch (forwardAxis)
            {
                case FollowerAxis.Red:
                    followerTransform.right = forwardVector;
                    break;
                case FollowerAxis.Green:
                    followerTransform.up = forwardVector;
                    break;
                default:
                    followerTransform.forward = forwardVector;
                    break;
            }
        }
    }

    /// <summary>
    /// Negates each selected scale axis once; calling it again would undo the mirroring.
    /// </summary>
    void CorrectTransform()
    {
        if (mirrorOnXAxis)
        {
            Vector3 currentScale = followerTransform.localScale;
            followerTransform.localScale = new Vector3(currentScale.x * -1, currentScale.y, currentScale.z);
        }
        if (mirrorOnYAxis)
        {
            Vector3 currentScale = followerTransform.localScale;
            followerTransform.localScale = new Vector3(currentScale.x, currentScale.y * -1, currentScale.z);
        }
        if (mirrorOnZAxis)
        {
            Vector3 currentScale = followerTransform.localScale;
            followerTransform.localScale = new Vector3(currentScale.x, currentScale.y, currentScale.z * -1);
        }
    }

    void CorrectTransformForReverseDirection()
    {
        if (mirrorOnXAxisOnGoBack)
        {
            Vector3 currentScale = followerTransform.localScale;
            followerTransform.localScale = new Vector3(currentScale.x * -1, currentScale.y, currentScale.z);
        }
        if (mirrorOnYAxisOnGoBack)
        {
            Vector3 currentScale = followerTransform.localScale;
            followerTransform.localScale = new Vector3(currentScale.x, currentScale.y * -1, currentScale.z);
        }
        if (mirrorOnZAxisOnGoBack)
        {
            Vector3 currentScale = followerTransform.localScale;
            followerTransform.localScale = new Vector3(currentScale.x, currentScale.y, currentScale.z * -1);
        }
    }

    public void StartFollowPath()
    {
        canFollowPath = true;
    }

    /// <summary>
    /// Puts the follower back at the start, moving forward, without touching canFollowPath or the
    /// current mirroring; the position updates on the next followed frame.
    /// </summary>
    public void ResetPathForLobby()
    {
        goingForward = true;
        progress = 0;
    }

    /// <summary>
    /// Reverses direction and applies the reverse mirroring, the same as Update does at a bounce.
    /// </summary>
    public void ChangeDirection()
    {
        goingForward = !goingForward;
        CorrectTransformForReverseDirection();
    }

    public float getProgress()
    {
        return progress;
    }

    void Update()
    {
        if (canFollowPath)
        {
            //For going forward - our default 
            if (goingForward)
            {
                //If path doesn't loop and we want to start from the end - progress will be fixed on 1. 
                if (mode != PathFollowMode.Once || !startFromEnd)
                    progress += Time.deltaTime / duration;

                if (progress > 1f)
                {
                    // Once holds at 1. Loop wraps, so 1.02 becomes 0.02. Any other mode bounces,
                    // so 1.02 becomes 0.98 and the follower turns back.
                    switch (mode)
                    {
                        case PathFollowMode.Once:
                            progress = 1f;
                            break;

                        case PathFollowMode.Loop:
                            progress -= 1f;
                            break;

                        default:
                            {
                                //Mirror back
                                CorrectTransformForReverseDirection();
                                progress = 2f - progress;
                                goingForward = false;
                                break;
                            }
                    }
                }
            }
            else
            {
                progress -= Time.deltaTime / duration;
                // Loop started from the end wraps to 1 and keeps going backward. GoAndBack
                // reflects, so -0.03 becomes 0.03, and turns forward. Every other case resets to 0
                // and stops following until StartFollowPath is called.
                if (progress < 0f)
                {
                    if (mode == PathFollowMode.Loop && startFromEnd)
                    {
                        goingForward = false;
                        progress = 1;
                    }
                    else
                    {
                        if (mode == PathFollowMode.GoAndBack)
                        {
                            progress = -progress;
                            goingForward = true;
                            CorrectTransformForReverseDirection();
                        }
                        else
                        {
                            progress = 0;
                            goingForward = true;
                            canFollowPath = false;
                        }
                    }
                }
            }

            Vector3 position = path.GetPoint(progress);
            this.transform.position = position;

            // Lerp, with a factor of rotation speed times frame time, eases the chosen axis toward
            // the path direction rather than snapping to it as Start does.
            if (lookForward)
            {
                Vector3 forwardVector = path.GetDirection(progress);

                switch (forwardAxis)
                {
                    case FollowerAxis.Red:
                        followerTransform.right = Vector3.Lerp(followerTransform.right, forwardVector, rotatationSpeed * Time.deltaTime);
                        break;
                    case FollowerAxis.Green:
                        followerTransform.up = Vector3.Lerp(followerTransform.up, forwardVector, rotatationSpeed * Time.deltaTime);
                        break;
                    default:
                        followerTransform.forward = Vector3.Lerp(followerTransform.forward, forwardVector, rotatationSpeed * Time.deltaTime);
                        break;
                }
            }
        }
    }
}
