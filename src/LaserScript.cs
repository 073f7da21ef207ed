/*
 * Fires a bouncing laser from a point given in labyrinth space. Each call casts one 2D ray against
 * the tank and wall layers, reflects off walls, and subtracts the segment length from laserLength
 * until the budget runs out or a tank is hit. Every segment becomes its own LineRenderer object in
 * lines. Once drawing ends, Update removes them oldest first through the DestroyLines coroutine,
 * and the object destroys itself after the last one. Walls at each bounce point are moved to the
 * Temp layer for the next cast and put back afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserScript : Photon.MonoBehaviour {
    /// <summary>
    /// Remaining beam length in labyrinth local units; each cast subtracts its segment length, and
    /// -1 is used as the marker that stops further drawing.
    /// </summary>
    public float laserLength;
    /// <summary>
    /// Muzzle point in the labyrinth's local space; Start converts it to world space, and DrawLaser
    /// later overwrites it with the current segment's start.
    /// </summary>
    public Vector3 startPointInLabyrinth;
    /// <summary>
    /// World-space travel direction, replaced by its reflection at each bounce.
    /// </summary>
    public Vector3 direction;
    public GameObject lineRendererObject;
    public TankColors color;
    /// <summary>
    /// Set when an AI tank fired; null means the local player fired, and only then are the
    /// statistics counters updated.
    /// </summary>
    public TankAiScript _AI;

    private List<GameObject> lines = new List<GameObject>();
    private byte damage;
    /// <summary>
    /// Base width, multiplied in Start by the labyrinth's x scale, so a scale of 2 gives 0.23.
    /// </summary>
    private float laserWidth = 0.115f;
    private Color laserColor;
    private RaycastHit2D rayHit;
    private int layerMask;
    private int tankLayer, wallLayer, tempLayer;
    private Vector2 start, hitPointInLabyrinth;
    private Transform labyrinthTransform;
    /// <summary>
    /// Colliders found at the last bounce point; its walls are parked on Temp so the next ray
    /// starting there does not hit them at distance zero.
    /// </summary>
    private GameObject[] previousColliders;
    private float rayHitDistance;
    /// <summary>
    /// firstRaycast is true when the beam begins inside a TankPlayer collider, so the first cast
    /// ignores tanks.
    /// </summary>
    private bool allLinesHaveBeenDrawn, tankHit, firstRaycast;
    /// <summary>
    /// destroyedLastLine lets Update keep only one DestroyLines coroutine pending at a time.
    /// </summary>
    private bool laserNotStartFromACollider = true, destroyedLastLine = true;
    /// <summary>
    /// Tank that takes the damage when the beam begins inside an enemy tank or a wall.
    /// </summary>
    private GameObject _tankToBeManuallyDestroyed;

    void Start () {
        labyrinthTransform = InitializationScript.ins.labyrinth;
        laserWidth *= labyrinthTransform.localScale.x;

        tankLayer = LayerMask.NameToLayer("Tank");
        wallLayer = LayerMask.NameToLayer("Wall"); 
        tempLayer = LayerMask.NameToLayer("Temp");

        // Ray mask holds only the Tank and Wall layer bits, so anything moved to Temp is invisible
        // to the next cast.
        layerMask = (1 << tankLayer) | (1 << wallLayer);

        switch (color) {
            case TankColors.Green: laserColor = new Color(56/255f, 204/255f, 73/255f); break;
            case TankColors.Blue: laserColor = new Color(56/255f, 0.29777777f, 155/255f); break;
            default: laserColor = new Color(237/255f, 0.14666666f, 36/255f); break;
        }

        // Must run before the overlap check and the first DrawLaser, which both work in world
        // space.
        start = labyrinthTransform.TransformPoint(startPointInLabyrinth);
        CheckIfTargetStartFromACollider();
        // Draws the first segment at once; Update then adds one segment per frame while
        // laserLength stays positive.
        DrawLaser();
        SoundsScript.instance.PlaySound(SoundType.Laser);
    }

    public void setDamage(byte d) {
        damage = d;
    }
        
    /// <summary>
    /// Inspects every collider under the start point. TankPlayer only makes the first cast skip
    /// tanks. TankEnemy or Wall cancels the beam (laserLength -1) and records who DrawLaser's else
    /// branch damages directly: the overlapped enemy, or for a wall the local player's tank.
    /// </summary>
    private void CheckIfTargetStartFromACollider() {
        laserNotStartFromACollider = true;
        Collider2D[] colliders = Physics2D.OverlapPointAll(start);

        if (colliders.Length > 0) {
            foreach (Collider2D item in colliders) {
                switch (item.tag) {
                    case "TankPlayer": firstRaycast = true; break;
                    case "TankEnemy": 
                        laserNotStartFromACollider = false;
                        _tankToBeManuallyDestroyed = item.gameObject;
                        laserLength = -1;
                        break;
                    case "Wall": 
                        laserNotStartFromACollider = false;
                        _tankToBeManuallyDestroyed = InitializationScript.ins.tankPlayer;
                        laserLength = -1;
                        break;
                    default: break;
                }
            }
        }
    }

    /// <summary>
    /// Waits, removes the oldest segment, and destroys the whole laser object when none remain;
    /// setting destroyedLastLine lets Update schedule the next removal, so segments vanish one
    /// every 0.09 s.
    /// </summary>
    IEnumerator DestroyLines(float time) {
        yield return new WaitForSeconds(time);
        Destroy(lines[0]);
        lines.RemoveAt(0);

        if (lines.Count == 0) {
            Destroy(gameObject);
        }

        destroyedLastLine = true;
    }

    /// <summary>
    /// Mirrors direction about the surface normal as d - 2(d·n)n and drops z. Example: d = (1,0), n
    /// = (-1,0) gives dot -1, 2·dot·n = (2,0), vNew = (1,0), result (-1,0).
    /// </summary>
    Vector3 CalculateReflection(Vector3 direction, Vector2 normal) {
        float dot = Vector3.Dot(direction, normal);
        normal = 2 * dot * normal;

        Vector3 vNew = new Vector3(normal.x - direction.x, normal.y - direction.y);

        return -vNew;
    }

    /// <summary>
    /// Casts one segment per call, measuring distance in labyrinth local space. Example: a budget
    /// of 10 with a hit 4 away leaves 6 and the beam bounces; a later hit 8 away leaves -2, and the
    /// beam is cut 6 units along that segment.
    /// </summary>
    void DrawLaser() {
        if (laserNotStartFromACollider) {
            // Ignoring tanks on the first cast keeps the beam from hitting the tank it starts
            // inside.
            if (firstRaycast) {
            firstRaycast = false;
                rayHit = Physics2D.Raycast(start, direction, Mathf.Infinity, (1 << wallLayer)); 
            } else { 
                rayHit = Physics2D.Raycast(start, direction, Mathf.Infinity, layerMask); 
            }

            startPointInLabyrinth = labyrinthTransform.InverseTransformPoint(start);
            hitPointInLabyrinth = labyrinthTransform.InverseTransformPoint(rayHit.point);
            rayHitDistance = Vector2.Distance(startPointInLabyrinth, hitPointInLabyrinth);
            laserLength -= rayHitDistance;

            // A zero-length hit means the ray starts on a surface: the beam ends here and the
            // walls parked on Temp go back to the Wall layer.
            if (rayHitDistance == 0) {
                laserLength = -1;
                allLinesHaveBeenDrawn = true;

                if (previousColliders != null) {
                    foreach (GameObject item in previousColliders) {
                        if (item.tag == "Wall") {
                            item.layer = wallLayer;
                        }
                    }
                }
            } else if (rayHit.collider != null) {
                // The previous bounce point's Wall-tagged objects are restored before this bounce
                // point is parked.
                if (previousColliders != null) {
                    foreach (GameObject item in previousColliders) {
                        if (item.tag == "Wall") {
                            item.layer = wallLayer;
                        }
                    }
                }

                // A tank counts as hit only if the budget still reaches it after this segment is
                // subtracted.
                if (laserLength >= 0) {
                    if (rayHit.collider.tag == "TankPlayer" || rayHit.collider.tag == "TankEnemy") {
                        laserLength = -1;
                        if (_AI != null) {
                            _AI._AIShotAndHitAPlayer = true;
                        }

                        tankHit = true;
                        // Damage and statistics run once: always in single player, and online only
                        // on the owner of this laser's PhotonView.
                        if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine) {
                            int oldLife = rayHit.collider.gameObject.GetComponent<TankPlayerScript>().DecreaseLifeWith(damage);
                            if (rayHit.collider.tag == "TankEnemy" && _AI == null) {
                                ManagerScript.ins.lasers++;

                                // Example: damage 30 against a returned oldLife of 20 counts a
                                // kill and adds 20 to damageTaken; against 50 it adds 30 and no
                                // kill.
                                if (damage >= oldLife) {
                                    ManagerScript.ins.kills++;
                                }
                                if (damage >= oldLife) {
                                    ManagerScript.ins.damageTaken += oldLife;
                                } else {
                                    ManagerScript.ins.damageTaken += damage;
                                }
                            }
                        }

                        GameObject ob = Instantiate(lineRendererObject);
                        LineRenderer lr = ob.GetComponent<LineRenderer>();
                        lr.SetColors(laserColor, laserColor);
                        lr.SetWidth(laserWidth, laserWidth);
                        lr.SetPosition(0, new Vector3(start.x, start.y, -0.1f));
                        // The end point is pushed 0.15 past the hit along direction so the beam
                        // visibly enters the tank.
                        lr.SetPosition(1, new Vector3(rayHit.point.x, rayHit.point.y, -0.1f) + direction * 0.15f);
                        lines.Add(ob);
                        allLinesHaveBeenDrawn = true;
                    }
                }

                // Walls at the bounce point move to Temp so the next cast from that exact point
                // does not report them again; they are recorded for restoring on the following
                // cast.
                if (laserLength > 0) {
                    Collider2D[] colliders = Physics2D.OverlapPointAll(rayHit.point);

                    foreach (Collider2D item in colliders) {
                        if (item.tag == "Wall") item.gameObject.layer = tempLayer;
                    }

                    previousColliders = new GameObject[colliders.Length];
                    int i = 0;
                    foreach (Collider2D item in colliders) {
                        previousColliders[i++] = item.gameObject;
                    }
                }

                if (laserLength > 0) {
                    GameObject ob = Instantiate(lineRendererObject);
                    LineRenderer lr = ob.GetComponent<LineRenderer>();
                    lr.SetColors(laserColor, laserColor);
                    lr.SetWidth(laserWidth, laserWidth);
                    lr.SetPosition(0, new Vector3(start.x, start.y, -0.1f));
                    lr.SetPosition(1, new Vector3(rayHit.point.x, rayHit.point.y, -0.1f));
                    lines.Add(ob);

                    // The next frame's cast starts at the bounce point and heads along the
                    // reflected direction.
                    start = rayHit.point;
                    direction = CalculateReflection(direction, rayHit.normal).normalized;
                } else if (!tankHit) {
                    Vector3 endPointInLabyrinth = startPointInLabyrinth + direction * (laserLength + rayHitDistance);
                    endPointInLabyrinth = labyrinthTransform.TransformPoint(endPointInLabyrinth);

                    GameObject ob = Instantiate(lineRendererObject);
                    LineRenderer lr = ob.GetComponent<LineRenderer>();
                    lr.SetColors(laserColor, laserColor);
                    lr.SetWidth(laserWidth, laserWidth);
                    lr.SetPosition(0, new Vector3(start.x, start.y, -0.1f));
                    lr.SetPosition(1, new Vector3(endPointInLabyrinth.x, endPointInLabyrinth.y, -0.1f));
                    lines.Add(ob);
                    allLinesHaveBeenDrawn = true;
                }
            }
        } else {
            // The beam started inside an enemy tank or a wall, so damage goes straight to
            // _tankToBeManuallyDestroyed; this branch checks only photonView.isMine. Nothing is
            // drawn, so Update removes the laser object.
            allLinesHaveBeenDrawn = true;
            if (photonView.isMine) {
                int oldLife = _tankToBeManuallyDestroyed.GetComponent<TankPlayerScript>().DecreaseLifeWith(damage);
                if (_tankToBeManuallyDestroyed.tag == "TankEnemy" && _AI == null) {
                    ManagerScript.ins.lasers++;

                    if (damage >= oldLife) {
                        ManagerScript.ins.kills++;
                    }
                    if (damage >= oldLife) {
                        ManagerScript.ins.damageTaken += oldLife;
                    } else {
                        ManagerScript.ins.damageTaken += damage;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Extends the beam one segment per frame. After it stops, schedules removals one at a time;
    /// a beam that ended without drawing any line clears allLinesHaveBeenDrawn and removes itself.
    /// </summary>
    void Update() {
        if (laserLength > 0) {
            DrawLaser();
        } else if (allLinesHaveBeenDrawn) {
            if (lines.Count > 0) {
                if (destroyedLastLine) {
                    StartCoroutine(DestroyLines(0.09f));
                }
                destroyedLastLine = false;
            } else {
                allLinesHaveBeenDrawn = false;
                Destroy(gameObject);
            }
        }
    }
}
