/*
 * Draws a dotted aiming preview from the gun barrel. Every frame it recasts the bouncing path the
 * laser would take and spaces a fixed pool of child ball sprites evenly along it. The path starts
 * at varfTeava's position along its parent's up vector, spends targetLength in labyrinth units,
 * and stops at the first tank. Unused balls are parked at local zero, and all of them are hidden
 * when the barrel tip sits inside a tank or wall. For an AI tank, the preview also serves as a
 * line-of-fire test that triggers _AI.Shot().
 */
using UnityEngine;

public class LaserTargetScript : MonoBehaviour {
    public Transform varfTeava;
    public GameObject greenBall, blueBall, redBall;
    public TankColors color;
    public TankAiScript _AI;
    public float targetLength;

    private RaycastHit2D rayHit;
    private Vector3 start, direction;
    private GameObject[] balls;
    /// <summary>
    /// ballIndex is the next ball to place during one trace; Update resets it to 0 after each
    /// DrawLaser.
    /// </summary>
    private int ballsCount, layerMask, ballIndex;
    private int tankLayer, wallLayer, tempLayer;
    private Transform labyrinthTransform;
    private GameObject[] previousColliders;
    private float rayHitDistance;
    /// <summary>
    /// gap is the ball spacing in world units; remainingLength is the per-frame working copy of
    /// the length budget.
    /// </summary>
    private float remainingLength, gap;
    private bool targetNotStartFromACollider = true;

	void Start () {
        labyrinthTransform = InitializationScript.ins.labyrinth;
        tankLayer = LayerMask.NameToLayer("Tank");
        wallLayer = LayerMask.NameToLayer("Wall");
        tempLayer = LayerMask.NameToLayer("Temp");
        layerMask = (1 << tankLayer) | (1 << wallLayer);

        InstantiateBalls();
        ResetStartAndDirection();
        DrawLaser();
        ballIndex = 0;
	}

    /// <summary>
    /// Builds the ball pool once. Example: ball width 0.2 gives gap 0.3, and targetLength 6 gives
    /// (int)(6 / 0.3 · 1.15) + 4 = 27 balls.
    /// </summary>
    void InstantiateBalls() {
        float ballWidth = greenBall.GetComponent<SpriteRenderer>().bounds.size.x;
        gap = ballWidth * 1.5f;
        ballsCount = (int)(targetLength / gap * 1.15f) + 4;
        balls = new GameObject[ballsCount];
        
        GameObject go;
        Color col;
        SpriteRenderer sr;

        for (int i = 0; i < ballsCount; i++) {
            switch (color) {
                case TankColors.Green: go = Instantiate(greenBall); break;
                case TankColors.Blue: go = Instantiate(blueBall); break;
                default: go = Instantiate(redBall); break;
            }
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;

            // Scale and alpha fall along the chain: ball 0 has exponent 0 and full size, and the
            // last ball's exponent approaches 1, so it nears 0.43478262 of full size and opacity.
            float ballScale = Mathf.Pow(0.43478262f, 1 - ((float)(ballsCount - i) / ballsCount));
            go.transform.localScale = new Vector3(ballScale, ballScale, ballScale);

            sr = go.GetComponent<SpriteRenderer>();
            col = sr.color;
            sr.color = new Color(col.r, col.g, col.b, ballScale);
            balls[i] = go;
        }
    }

    void ResetStartAndDirection() {
        start = varfTeava.position;
        direction = varfTeava.parent.up.normalized;
    }

    /// <summary>
    /// The test point is pulled back along direction by 0.17 times the game scale; any tank or wall
    /// there disables the trace for this frame.
    /// </summary>
    void CheckIfTargetStartFromACollider() {
        targetNotStartFromACollider = true;
        Collider2D[] colliders = Physics2D.OverlapPointAll(start - direction * 0.17f * InitializationScript.ins.scale);

        if (colliders.Length > 0) {
            foreach (Collider2D item in colliders) {
                switch (item.tag) {
                    case "TankPlayer": targetNotStartFromACollider = false; break;
                    case "TankEnemy": targetNotStartFromACollider = false; break;
                    case "Tank": targetNotStartFromACollider = false; break;
                    case "Wall": targetNotStartFromACollider = false; break;
                    default: break;
                }
            }
        }
    }

    Vector3 CalculateReflection(Vector3 direction, Vector2 normal) {
        float dot = Vector3.Dot(direction, normal);
        normal = 2 * dot * normal;

        Vector3 vNew = new Vector3(normal.x - direction.x, normal.y - direction.y);

        return -vNew;
    }

    /// <summary>
    /// Unlike the laser, traces every segment in one call, with the same labyrinth-unit budget and
    /// Temp-layer parking; the loop ends on budget exhaustion, a zero-length hit, or a tank.
    /// </summary>
    void DrawLaser() {
        remainingLength = targetLength;

        while (remainingLength > 0 && targetNotStartFromACollider) {
            rayHit = Physics2D.Raycast(start, direction, Mathf.Infinity, layerMask); 

            Vector2 startPointInLabyrinth = labyrinthTransform.InverseTransformPoint(start);
            Vector2 hitPointInLabyrinth = labyrinthTransform.InverseTransformPoint(rayHit.point);
            rayHitDistance = Vector2.Distance(startPointInLabyrinth, hitPointInLabyrinth);
            remainingLength -= rayHitDistance;

            if (rayHitDistance == 0) {
                ResetBallsPositionToZeroFromIndex(0);
                remainingLength = -1;

                if (previousColliders != null) {
                    foreach (GameObject item in previousColliders) {
                        if (item.tag == "Wall") {
                            item.layer = wallLayer;
                        }
                    }
                }
            } else if (rayHit.collider != null) {
                if (previousColliders != null) {
                    foreach (GameObject item in previousColliders) {
                        if (item.tag == "Wall") {
                            item.layer = wallLayer;
                        }
                    }
                }

                // Balls are placed up to the tank and the rest are parked.
                if (rayHit.collider.tag == "TankPlayer" || rayHit.collider.tag == "TankEnemy") {
                    SetBallsPosition(start, direction, Mathf.Min(rayHitDistance, remainingLength + rayHitDistance));
                    ResetBallsPositionToZeroFromIndex(ballIndex);

                    // The AI fires only when the preview reaches a tank other than itself with
                    // more than 10% of the length left; with targetLength 6, more than 0.6 must
                    // remain.
                    if (_AI != null && rayHit.collider.gameObject != _AI.gameObject && remainingLength > 0 && 
                        remainingLength > targetLength * 0.1f) {
                        _AI.Shot();
                    }

                    remainingLength = -1;
                    break;
                } else {
                    Collider2D[] colliders = Physics2D.OverlapPointAll(rayHit.point);

                    // Walls are parked on Temp only if another segment will follow.
                    if (remainingLength > 0) {
                        foreach (Collider2D item in colliders) {
                            if (item.tag == "Wall") item.gameObject.layer = tempLayer;
                        }
                    }

                    previousColliders = new GameObject[colliders.Length];
                    int i = 0;
                    foreach (Collider2D item in colliders) {
                        previousColliders[i++] = item.gameObject;
                    }
                }
            }

            // Budget left: fill the whole segment, then continue from the hit point along the
            // reflected direction.
            if (remainingLength > 0) {
                SetBallsPosition(start, direction, rayHitDistance);
                start = rayHit.point;
                direction = CalculateReflection(direction, rayHit.normal).normalized;
            } else {
                // Budget spent: fill only the remaining part; 2 left before a hit 3 away gives -1,
                // so balls cover 2.
                SetBallsPosition(start, direction, remainingLength + rayHitDistance);
                ResetBallsPositionToZeroFromIndex(ballIndex);
            }
        }

        // Dropping the restore list keeps the next frame's trace from touching this frame's bounce
        // colliders.
        previousColliders = null;
        if (!targetNotStartFromACollider) {
            ResetBallsPositionToZeroFromIndex(0);
        }
    }

    /// <summary>
    /// Places limit + 1 balls from start, one every gap, in this object's local space. Example:
    /// distance 1.0 with gap 0.3 gives limit 3 and balls at 0, 0.3, 0.6 and 0.9.
    /// </summary>
    void SetBallsPosition(Vector2 start, Vector2 direction, float distance) {
        Vector2 startPoint = transform.InverseTransformPoint(start);
        int limit = (int)(distance / gap);

        try {
            while (limit >= 0) {
                balls[ballIndex++].transform.localPosition = startPoint;
                startPoint += (Vector2)balls[ballIndex].transform.InverseTransformDirection(direction) * gap;
                limit--;
            }
        } catch (System.IndexOutOfRangeException) {
            ResetBallsPositionToZeroFromIndex(ballIndex);
        }
    }

    void ResetBallsPositionToZeroFromIndex(int index) {
        for (int i = index; i < ballsCount; i++) {
            balls[i].transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// The barrel moves, so start, direction and the overlap check are refreshed before each
    /// retrace.
    /// </summary>
    void Update() {
        ResetStartAndDirection();
        CheckIfTargetStartFromACollider();
        DrawLaser();
        ballIndex = 0;
    }
}
