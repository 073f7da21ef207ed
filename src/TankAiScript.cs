/*
 * Drives a computer-controlled tank on a 2D labyrinth. After a two-second delay the tank is paired
 * with a navigation agent. Each frame the tank picks a target, sends that target's position to the
 * agent, and copies the agent's position and converted rotation back onto its own transform. At
 * intervals it traces a ray that bounces off walls to decide whether to fire. Shot spawns the
 * projectile for the current gun, then mostly reverts to the ball gun and records the shot time,
 * which drives both the cooldown and the refill bar. During a missile launch the agent is disabled
 * for a second and the tank stops mirroring it.
 */
using System.Collections;
using UnityEngine;

public class TankAiScript : MonoBehaviour
{

    private RocketAgentScript myAgent;
    public JoystickScript joystick;
	[HideInInspector]
    public bool _AIShotAndHitAPlayer;
    /// <summary>
    /// CheckForShot compares this with Time.time and will not fire a missile within 1.2 seconds of
    /// it.
    /// </summary>
    public float timeMissileCollected;

    /// <summary>
    /// Mask of the Tank and Wall layers for the main ray in CheckForShot. The Temp layer is left
    /// out, so walls moved onto it are skipped by the ray.
    /// </summary>
    private int layerMask;
    private int tankLayer;
    private int wallLayer;
    private int tempLayer;

    /// <summary>
    /// Cooldown in seconds before the next shot. Shot overwrites it per gun: 4 for ball, 2 for
    /// bomb, 1 for laser, 1.5 for missile, and 1 when the ball or missile muzzle check returns
    /// true.
    /// </summary>
    private float timeBetweenShots = 4.0f;
    private bool canFollow;
    private bool goToCrate;
    /// <summary>
    /// True from a missile launch until WaitForMissileToLaunch finishes its one-second wait. While
    /// set, the tank neither mirrors the agent nor fires.
    /// </summary>
    private bool stayAfterMissileLaunch;
    /// <summary>
    /// Throttles ray checks to at most one per half second. lastShotTime below is the moment Shot
    /// last ran.
    /// </summary>
    private float lastShotCheckTime;
    private float lastShotTime;
    /// <summary>
    /// Seconds left to keep driving to the chosen gun crate before SetTarget re-evaluates.
    /// </summary>
    private float crateElapsedTime;

    private Transform thisTransform;
    private Transform shotPosition;
    private Transform labyrinthTransform;
    private Transform currentTarget;
    private Transform targetPlayer;
    private Transform targetOtherAI;

    private Rigidbody2D thisRigidbody;
    private TankPlayerScript thisTankPlayerScript;
    private TankPlayerScript currentTargetScript;
    private TankPlayerScript targetPlayerScript;
    private TankPlayerScript targetOtherAIScript;
    private BombScript thisAIBombScript;

    void Awake()
    {
        thisTransform = transform;
        thisRigidbody = GetComponent<Rigidbody2D>();
        thisTankPlayerScript = GetComponent<TankPlayerScript>();
        labyrinthTransform = InitializationScript.ins.labyrinth;
    }

    void Start()
    {
        tankLayer = LayerMask.NameToLayer("Tank");
        wallLayer = LayerMask.NameToLayer("Wall");
        tempLayer = LayerMask.NameToLayer("Temp");
        layerMask = (1 << tankLayer) | (1 << wallLayer);
        // The first child serves as the muzzle: rays start from it and projectiles are spawned at
        // it.
        shotPosition = thisTransform.GetChild(0);
        thisTankPlayerScript.refillAmountSprite.parent.gameObject.SetActive(false);
        // Until this coroutine assigns the targets, SetTarget leaves currentTarget null and Update
        // returns early.
        StartCoroutine(WaitAndAi());
    }

    void Update()
    {
        // A dead tank passes its agent to DestroyAgent and skips all other work for the frame.
        if (thisTankPlayerScript.isDead)
        {
            if (myAgent != null)
            {
                myAgent.DestroyAgent();
            }
            return;
        }

        SetTarget();

        // With no living target, following is switched off and the rest of the frame is skipped,
        // including the refill bar.
        if (currentTarget == null)
        {
            canFollow = false;
            return;
        }

        if (currentTarget != null)
        {
            // For a crate the agent stops exactly on it (stopping distance 0); for a tank it halts
            // 2.8 units short. Only the target's x and y are copied, and the agent target keeps
            // the agent's own z.
            if (goToCrate || ((!currentTargetScript.isDead) && myAgent != null))
            {
                if (goToCrate)
                {
                    myAgent.thisNavMeshAgent.stoppingDistance = 0.0f;
                }
                else
                {
                    myAgent.thisNavMeshAgent.stoppingDistance = 2.8f;
                }
                Vector3 targetLocalPosition = currentTarget.localPosition;
                myAgent.target.localPosition = new Vector3(targetLocalPosition.x, targetLocalPosition.y, myAgent.transform.localPosition.z);
            }
        }

        // The tank mirrors the agent by copying its x and y. It moves the agent's quaternion y
        // component into z with the sign flipped, turning the agent's turn about its y axis into a
        // 2D spin. This is the inverse of the mapping in WaitAndAi.
        if (canFollow && !stayAfterMissileLaunch)
        {
            Vector3 myAgentLocalPosition = myAgent.transform.localPosition;
            thisTransform.localPosition =
                new Vector3(myAgentLocalPosition.x, myAgentLocalPosition.y, thisTransform.localPosition.z);
            Quaternion agentRotation = myAgent.transform.rotation;
            Quaternion newRotation = new Quaternion(0, 0, -agentRotation.y, agentRotation.w);
            thisTransform.rotation = newRotation;

            // When the agent has nearly stopped within 4 units of the target, it is turned
            // gradually toward its target with a Slerp factor of three per second. The tank copies
            // that rotation, so it ends up facing what it should shoot.
            if (myAgent.thisNavMeshAgent.velocity.magnitude < 0.05f)
            {
                if (Vector2.Distance(thisTransform.position, currentTarget.position) < 4)
                {
                    Vector3 dir = (myAgent.target.position - myAgent.thisNavMeshAgent.transform.position).normalized;
                    if (dir != Vector3.zero)
                    {
                        Quaternion lookRot = Quaternion.LookRotation(dir);
                        myAgent.thisNavMeshAgent.transform.rotation = Quaternion.Slerp(myAgent.thisNavMeshAgent.transform.rotation, lookRot, Time.deltaTime * 3.0f);
                    }
                }
            }

            // Outside the first branch, a check needs half a second since the last check and a gun
            // other than laser. It also needs one of two waits since the last shot: one second
            // when _AIShotAndHitAPlayer is set, otherwise timeBetweenShots.
            if (!stayAfterMissileLaunch)
            {
                if (thisTankPlayerScript.gunType == GunsTypes.Bomb && thisTankPlayerScript.gunType == GunsTypes.Missile)
                {
                    CheckForShot();
                }
                else if (thisTankPlayerScript.gunType != GunsTypes.Laser && Time.time - lastShotCheckTime > 0.5f && ((_AIShotAndHitAPlayer && Time.time - lastShotTime > 1.0f) || (Time.time - lastShotTime > timeBetweenShots)))
                {
                    CheckForShot();
                }
            }
        }

        // The bar's x-scale is the elapsed cooldown fraction. For example, 2 s after a ball shot
        // with a 4 s cooldown it shows at scale 0.5, and it is hidden once the fraction reaches 1.
        var refillPercent = refillTimePercent;
        if (refillPercent < 1.0f)
        {
            if (!thisTankPlayerScript.refillAmountSprite.parent.gameObject.activeSelf)
            {
                thisTankPlayerScript.refillAmountSprite.parent.gameObject.SetActive(true);
            }
            thisTankPlayerScript.refillAmountSprite.localScale = new Vector3(refillPercent, 1, 1);
        }
        else
        {
            thisTankPlayerScript.refillAmountSprite.parent.gameObject.SetActive(false);
        }
    }

    IEnumerator WaitAndAi()
    {
        yield return new WaitForSeconds(2);

        // Agent speed is 2.1 plus 0.1 per Speed upgrade level; level 3, for example, gives 2.4.
        myAgent = RocketAgentScript.mainAgent.GetNewAgent();
        myAgent.thisNavMeshAgent.speed = 2.1f + ((0.1f) * UserData.ins.GetLevelForTankInfo(UserData.SELECTED_TANK, UpGun.Speed));
        myAgent.thisNavMeshAgent.angularSpeed = 1200;
        Vector3 agentLocalPos = myAgent.transform.localPosition;
        Vector3 myLocalPos = transform.localPosition;
        myAgent.transform.localPosition = new Vector3(myLocalPos.x, myLocalPos.y, agentLocalPos.z);
        Quaternion rot2d = transform.rotation;
        // Converts the tank's 2D rotation about z into a rotation about the agent's y axis with
        // the sign flipped, so the agent starts out facing the same way as the tank.
        Quaternion rot3d = new Quaternion(0, -rot2d.z, 0, rot2d.w);
        myAgent.transform.rotation = rot3d;
        // The agent is frozen and disabled while it is placed at the tank's x and y. It is
        // re-enabled below, once the targets are known.
        myAgent.thisNavMeshAgent.Stop();
        myAgent.thisNavMeshAgent.updatePosition = false;
        myAgent.thisNavMeshAgent.updateRotation = false;
        myAgent.thisNavMeshAgent.stoppingDistance = 2.8f;
        myAgent.thisNavMeshAgent.enabled = false;

        // The player is the object tagged TankPlayer. The other AI is the first TankEnemy object
        // that is not this one, and only the first two entries are examined.
        targetPlayer = GameObject.FindGameObjectWithTag("TankPlayer").transform;
        GameObject[] tanksAI = GameObject.FindGameObjectsWithTag("TankEnemy");
        if (tanksAI[0] != gameObject)
        {
            targetOtherAI = tanksAI[0].transform;
        }
        else
        {
            targetOtherAI = tanksAI[1].transform;
        }
        targetPlayerScript = targetPlayer.GetComponent<TankPlayerScript>();
        targetOtherAIScript = targetOtherAI.GetComponent<TankPlayerScript>();

        currentTarget = targetPlayer.transform;
        currentTargetScript = targetPlayerScript;

        canFollow = true;
        myAgent.thisNavMeshAgent.enabled = true;

        myAgent.thisNavMeshAgent.updatePosition = true;
        myAgent.thisNavMeshAgent.updateRotation = true;

        // Physics stops moving the tank once its rigidbody is stopped and made kinematic; from
        // here on its transform follows the agent in Update.
        thisRigidbody.velocity = Vector3.zero;
        thisRigidbody.angularVelocity = 0;
        thisRigidbody.isKinematic = true;
        myAgent.canFollow = true;
    }

    /// <summary>
    /// Stops and disables the agent for one second so the tank holds still while the missile
    /// leaves. Afterwards it clears stayAfterMissileLaunch and turns agent updates and following
    /// back on.
    /// </summary>
    IEnumerator WaitForMissileToLaunch()
    {
        myAgent.thisNavMeshAgent.Stop();
        myAgent.thisNavMeshAgent.updatePosition = false;
        myAgent.thisNavMeshAgent.updateRotation = false;
        myAgent.thisNavMeshAgent.stoppingDistance = 2.8f;
        myAgent.canFollow = false;
        myAgent.thisNavMeshAgent.enabled = false;
        yield return new WaitForSeconds(1);

        stayAfterMissileLaunch = false;
        if (myAgent != null)
        {
            myAgent.thisNavMeshAgent.enabled = true;
            myAgent.thisNavMeshAgent.updatePosition = true;
            myAgent.thisNavMeshAgent.updateRotation = true;
        }
        myAgent.canFollow = true;
    }

    /// <summary>
    /// Chooses the current target in priority order. A crate chosen within the last 3 seconds is
    /// kept while it exists. Otherwise the other AI is chosen if it is alive and within 3.3 units,
    /// then the living player, then the living other AI at any distance, else nothing.
    /// </summary>
    private void SetTarget()
    {
        // The crate timer counts down by frame time. A destroyed crate compares equal to null in
        // Unity, which clears the timer and lets the targets be re-evaluated at once.
        if (crateElapsedTime > 0)
        {
            if (currentTarget != null)
            {
                crateElapsedTime -= Time.deltaTime;
                return;
            }
            else
            {
                crateElapsedTime = 0;
            }
        }

        goToCrate = false;

        if (targetOtherAI != null && Vector2.Distance(thisTransform.position, targetOtherAI.position) < 3.3f && !targetOtherAIScript.isDead)
        {
            currentTarget = targetOtherAI;
            currentTargetScript = targetOtherAIScript;
            return;
        }

        if (targetPlayer != null && !targetPlayerScript.isDead)
        {
            currentTarget = targetPlayer;
            currentTargetScript = targetPlayerScript;
        }
        else
        {
            if (targetOtherAI != null && !targetOtherAIScript.isDead)
            {
                currentTarget = targetOtherAI;
                currentTargetScript = targetOtherAIScript;
            }
            else
            {
                currentTarget = null;
                currentTargetScript = null;
                return;
            }
        }

        // Only tanks holding the ball gun detour to a crate. A crate is taken when it is under 4
        // units away and the target over 3.5, or under 5 and the target over 4.5. For example,
        // crate 4.5 with target 5 qualifies, but crate 4.5 with target 4 does not.
        if (currentTarget != null && thisTankPlayerScript.gunType == GunsTypes.Ball)
        {
            Vector3 pos = thisTransform.position;
            Transform closestGunCrate = GunsCreatorScript.ins.ClosestGunCrateTransform(pos);
            if (closestGunCrate != null)
            {
                float distanceBetweenMeAndGunCrate = Vector2.Distance(pos, closestGunCrate.position);
                float distanceBetweenMeAndShootingTarget = Vector2.Distance(pos, currentTarget.position);
                if ((distanceBetweenMeAndGunCrate < 4.0f && distanceBetweenMeAndShootingTarget > 3.5f) || (distanceBetweenMeAndGunCrate < 5.0f && distanceBetweenMeAndShootingTarget > 4.5f))
                {
                    goToCrate = true;
                    currentTarget = closestGunCrate;
                    crateElapsedTime = 3.0f;
                }
            }
        }
    }

    /// <summary>
    /// Moves objects tagged Wall back from the Temp layer to the Wall layer. A null array does
    /// nothing.
    /// </summary>
    private void ResetPreviousCollider(GameObject[] previousColliders)
    {
        if (previousColliders != null)
        {
            foreach (GameObject previousCollider in previousColliders)
            {
                if (previousCollider.tag == "Wall")
                {
                    previousCollider.layer = wallLayer;
                }
            }
        }
    }

    /// <summary>
    /// Returns the fraction of the cooldown elapsed since the last shot; for example, 3 s after a
    /// shot with a 4 s cooldown it returns 0.75. The value exceeds 1 once cooled down. With
    /// _AIShotAndHitAPlayer set, it reports 1 after one second.
    /// </summary>
    private float refillTimePercent
    {
        get
        {
            if (_AIShotAndHitAPlayer && Time.time - lastShotTime > 1.0f)
            {
                return 1.0f;
            }
            else
            {
                return (Time.time - lastShotTime) / timeBetweenShots;
            }
        }
    }

    /// <summary>
    /// Mirrors a direction about a surface normal as the negation of 2(d·n)n − d, dropping z. For
    /// example, d = (1,−1) with n = (0,1) gives dot −1 and 2·dot·n = (0,−2). Subtracting d gives
    /// (−1,−1), and negating gives (1,1).
    /// </summary>
    private Vector3 CalculateReflection(Vector3 direction, Vector2 normal)
    {
        Vector3 reflectionDirection;
        float dot = Vector3.Dot(direction, normal);
        normal = 2.0f * dot * normal;
        reflectionDirection = new Vector3(normal.x - direction.x, normal.y - direction.y);
        return -reflectionDirection;
    }

    private void CheckForShot()
    {
        // Total path length, in labyrinth-local units, that the bouncing trace may cover across
        // all its segments.
        float distance = 15;
        Vector2 pos = shotPosition.position;
        Vector3 dir = thisTransform.up.normalized;

        GameObject[] previousColliders = null;

        // A missile is not fired within 1.2 s of collecting one. It is also held back if either of
        // two wall rays, each 2.3 units long and 0.35 to either side of the muzzle, hits a wall.
        // Otherwise it fires straight without tracing bounces, and the tank pauses during the
        // launch.
        if (thisTankPlayerScript.gunType == GunsTypes.Missile)
        {
            if (Time.time - timeMissileCollected < 1.2f)
            {
                return;
            }

            Vector2 aux1 = pos - (Vector2)(thisTransform.right) * 0.35f;
            Vector2 aux2 = pos + (Vector2)(thisTransform.right) * 0.35f;
            RaycastHit2D auxRayCast1 = Physics2D.Raycast(aux1, dir, 2.3f, (1 << wallLayer));
            if (auxRayCast1.collider != null)
            {
                return;
            }
            RaycastHit2D auxRayCast2 = Physics2D.Raycast(aux2, dir, 2.3f, (1 << wallLayer));
            if (auxRayCast2.collider != null)
            {
                return;
            }

            Shot();
            stayAfterMissileLaunch = true;
            StartCoroutine(WaitForMissileToLaunch());
            lastShotCheckTime = Time.time;
            return;
        }

        // Each segment casts an unlimited ray at tanks and walls. A wall that is hit is moved to
        // Temp so the reflected ray, starting on its surface, does not hit it again at once. That
        // wall is restored when the next wall is hit or tracing ends.
        bool isFirstRun = true;
        while (distance > 0)
        {
            RaycastHit2D ray = Physics2D.Raycast(pos, dir, float.PositiveInfinity, layerMask);

            // On the first segment only, a bomb needs two side rays (1.5 and 1.3 units) clear of
            // walls; a wall close ahead cancels the shot.
            if (isFirstRun && thisTankPlayerScript.gunType == GunsTypes.Bomb)
            {
                Vector2 aux1 = pos - (Vector2)(thisTransform.right) * 0.35f;
                Vector2 aux2 = pos + (Vector2)(thisTransform.right) * 0.35f;
                RaycastHit2D auxRayCast1 = Physics2D.Raycast(aux1, dir, 1.5f, (1 << wallLayer));
                if (auxRayCast1.collider != null)
                {
                    return;
                }
                RaycastHit2D auxRayCast2 = Physics2D.Raycast(aux2, dir, 1.3f, (1 << wallLayer));
                if (auxRayCast2.collider != null)
                {
                    return;
                }
            }
            isFirstRun = false;

            // Around a hit point that is not this tank, a 1.2-unit circle looks for tanks. If a
            // ray from the hit point toward one of them reaches a Tank-layer object first, the AI
            // fires and stops tracing. A near miss after a bounce therefore still counts.
            if (ray.collider != null && ray.collider.gameObject != gameObject)
            {
                RaycastHit2D[] multipleTanksAtOnce = Physics2D.CircleCastAll(ray.point, 1.2f, Vector2.zero);
                foreach (RaycastHit2D hit in multipleTanksAtOnce)
                {
                    if (hit.collider.tag.StartsWith("Tank") && hit.collider.gameObject != gameObject)
                    {
                        Vector2 dir2 = ((Vector2)(hit.collider.gameObject.transform.position - (Vector3)(ray.point))).normalized;
                        int layerMask2 = (1 << tankLayer) | (1 << wallLayer) | (1 << tempLayer);
                        RaycastHit2D tryShot = Physics2D.Raycast(ray.point, dir2, float.PositiveInfinity, layerMask2);
                        if (tryShot && tryShot.collider.gameObject.layer == tankLayer)
                        {
                            ResetPreviousCollider(previousColliders);
                            Shot();
                            lastShotCheckTime = Time.time;
                            return;
                        }
                    }
                }
            }

            // Segment lengths are measured in labyrinth-local space, so the budget ignores the
            // labyrinth's scale. For example, segments of 6 and 7 leave 2, and a next segment of 3
            // ends the loop.
            Vector2 localPos = labyrinthTransform.InverseTransformPoint(pos);
            Vector2 localRay = labyrinthTransform.InverseTransformPoint(ray.point);
            float locDistant = Vector2.Distance(localPos, localRay);
            distance -= locDistant;

            // A zero-length segment ends the trace at once.
            if (locDistant == 0.0f)
            {
                distance = -1.0f;
                ResetPreviousCollider(previousColliders);
            }
            else if (ray.collider != null)
            {
                if ((ray.collider.tag == "TankPlayer" || ray.collider.tag == "TankEnemy") && ray.collider.gameObject != gameObject)
                {
                    ResetPreviousCollider(previousColliders);
                    Shot();
                    continue;
                }
                // Every collider at the wall hit point goes to Temp. The previous set is restored
                // before the new one is stored, so only the newest set stays on Temp. The next
                // segment starts at the hit point, reflected.
                if (ray.collider.tag == "Wall")
                {
                    Collider2D[] collidersHit = Physics2D.OverlapPointAll(ray.point);

                    foreach (Collider2D collider in collidersHit)
                    {
                        collider.gameObject.layer = tempLayer;
                    }

                    ResetPreviousCollider(previousColliders);
                    previousColliders = new GameObject[collidersHit.Length];
                    int index = 0;
                    foreach (Collider2D collider in collidersHit)
                    {
                        previousColliders[index++] = collider.gameObject;
                    }

                    pos = ray.point;
                    dir = (CalculateReflection(dir, ray.normal)).normalized;
                }
            }
        }

        // Restores any walls still on Temp and records the check time for the half-second
        // throttle.
        ResetPreviousCollider(previousColliders);
        lastShotCheckTime = Time.time;
    }

    // PUBLIC

    public void ExplodeBombNow()
    {
        // Detonates the last bomb this AI fired, if any, then drops the reference so it is
        // triggered only once through here.
        if (thisAIBombScript != null)
        {
            thisAIBombScript.ExplodeNow();
            thisAIBombScript = null;
        }
    }

    /// <summary>
    /// Fires the current gun and sets the next cooldown. For ball and missile, when
    /// CheckIfGunStartPositionIsValid returns true, the tank loses life equal to its Power value
    /// instead of firing, and gets a 1 s cooldown.
    /// </summary>
    public void Shot()
    {
        _AIShotAndHitAPlayer = false;

        switch (thisTankPlayerScript.gunType)
        {
            case GunsTypes.Ball:
                {
                    timeBetweenShots = 4.0f;
                    bool isCollidedWithSomething = GunsScript.ins.CheckIfGunStartPositionIsValid(shotPosition, 0.015f);

                    if (isCollidedWithSomething)
                    {
                        thisTankPlayerScript.DecreaseLifeWith(UserData.ins.GetValueForTankInfo(UserData.SELECTED_TANK, UpGun.Power));
                        timeBetweenShots = 1.0f;
                    }
                    else
                    {
                        Vector2 v = InitializationScript.ins.labyrinth.InverseTransformPoint(shotPosition.position);
                        ShootBall(v, thisTransform.rotation.eulerAngles.z);
                    }
                    break;
                }
            // If the check returns true, the bomb spawns 0.165 × scale behind the muzzle and
            // explodes at once. Otherwise it spawns that far ahead and is thrown. Bomb, laser and
            // missile are single-use: the gun then reverts to Ball.
            case GunsTypes.Bomb:
                {
                    timeBetweenShots = 2.0f;

                    byte shouldExplode; //0 = false, 1=true;
                    bool isCollidedWithSomething = GunsScript.ins.CheckIfGunStartPositionIsValid(shotPosition, 0.015f);
                    Vector2 loc = InitializationScript.ins.labyrinth.InverseTransformPoint(shotPosition.position);
                    if (isCollidedWithSomething)
                    {
                        shouldExplode = 1;
                        loc -= (Vector2)(shotPosition.up * 0.165f * InitializationScript.ins.scale);
                    }
                    else
                    {
                        shouldExplode = 0;
                        loc += (Vector2)(shotPosition.up * 0.165f * InitializationScript.ins.scale);
                    }

                    ShootBomb(loc, thisTransform.rotation.eulerAngles.z,
                        UserData.ins.GetValueForTankAndWeaponFloat(UserData.SELECTED_TANK, UpGun.BombRadius),
                        thisTankPlayerScript.color, shouldExplode);
                    thisTankPlayerScript.gunType = GunsTypes.Ball;
                    break;
                }
            // The laser starts at the muzzle in labyrinth-local space and points along the tank's
            // up. Its length comes from the upgrade, and the laserTarget object is destroyed.
            case GunsTypes.Laser:
                {
                    timeBetweenShots = 1.0f;
                    Vector3 v = InitializationScript.ins.labyrinth.InverseTransformPoint(shotPosition.position);
                    ShootLaser(v, thisTransform.up.normalized, UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.LaserLength), thisTankPlayerScript.color);
                    thisTankPlayerScript.gunType = GunsTypes.Ball;
                    Destroy(thisTankPlayerScript.laserTarget);
                    break;
                }
            case GunsTypes.Missile:
                {
                    timeBetweenShots = 1.5f;
                    bool isCollidedWithSomething = GunsScript.ins.CheckIfGunStartPositionIsValid(shotPosition, 0.015f);

                    if (isCollidedWithSomething)
                    {
                        SoundsScript.instance.PlaySound(SoundType.TankHit);
                        thisTankPlayerScript.DecreaseLifeWith(UserData.ins.GetValueForTankInfo(UserData.SELECTED_TANK, UpGun.Power));
                        timeBetweenShots = 1.0f;
                    }
                    else
                    {
                        Vector2 v = InitializationScript.ins.labyrinth.InverseTransformPoint(shotPosition.position);
                        ShootMissile(v, thisTransform.rotation.eulerAngles.z, thisTankPlayerScript.color);
                    }
                    thisTankPlayerScript.gunType = GunsTypes.Ball;
                    break;
                }
        }

        // Set in every branch, this starts the cooldown that Update and refillTimePercent measure.
        lastShotTime = Time.time;
    }

    private void ShootBall(Vector2 localPos, float angle)
    {
        GameObject ball = Instantiate(GunsScript.ins.gunBall, localPos, Quaternion.Euler(0, 0, 0));
        // Removing the PhotonView keeps the projectile a purely local object.
        Destroy(ball.GetComponent<PhotonView>());
        switch (thisTankPlayerScript.color)
        {
            case TankColors.Green:
                {
                    ball.name += "Green";
                    break;
                }
            case TankColors.Blue:
                {
                    ball.name += "Blue";
                    break;
                }
            case TankColors.Red:
                {
                    ball.name += "Red";
                    break;
                }
        }

        // Instantiate placed the ball at localPos in world space. After parenting, localPosition
        // is set again so it sits at that labyrinth-local point.
        ball.transform.SetParent(InitializationScript.ins.labyrinth);
        ball.transform.localPosition = localPos;
        ball.transform.localScale = Vector3.one;
        ball.GetComponent<BallScript>().damage = UserData.ins.GetValueForTankInfo(UserData.SELECTED_TANK, UpGun.Power);
        ball.GetComponent<BallScript>()._AI = this;
        // (2·sin(−a), 2·cos a) is twice the unit vector along the tank's up for a z-angle a. For
        // example, a = 90 gives (−2, 0). It is scaled by ballShotForce and the labyrinth scale.
        float mPositionX = 2 * Mathf.Sin(-angle * Mathf.Deg2Rad),
            mPositionY = 2 * Mathf.Cos(angle * Mathf.Deg2Rad);
        float scale = InitializationScript.ins.scale;
        ball.GetComponent<Rigidbody2D>().AddForce(new Vector2(mPositionX * UserData.ins.ballShotForce * scale, mPositionY * UserData.ins.ballShotForce * scale), ForceMode2D.Force);
        SoundsScript.instance.PlaySound(SoundType.TankHit);
    }

    private void ShootBomb(Vector2 localPos, float angle, float radius, TankColors tankColor, byte shouldExplode)
    {
        GameObject bomb = Instantiate(GunsScript.ins.gunBomb, localPos, Quaternion.Euler(0, 0, 0));
        Destroy(bomb.GetComponent<PhotonView>());
        bomb.name += tankColor.ToString();
        bomb.transform.SetParent(InitializationScript.ins.labyrinth);
        bomb.transform.localPosition = localPos;
        bomb.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
        bomb.GetComponent<BombScript>().SetRadius(radius);
        bomb.GetComponent<BombScript>()._AI = this;
        // Kept so ExplodeBombNow can detonate this bomb later.
        thisAIBombScript = bomb.GetComponent<BombScript>();
        thisAIBombScript.SetDamage(UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.BombDamage));

        if (shouldExplode == 0)
        {
            float mPositionX = 2 * Mathf.Sin(-angle * Mathf.Deg2Rad),
                mPositionY = 2 * Mathf.Cos(angle * Mathf.Deg2Rad);
            float scale = InitializationScript.ins.scale;
            bomb.GetComponent<Rigidbody2D>().AddForce(new Vector2(mPositionX * UserData.ins.bombShotForce * scale, mPositionY * UserData.ins.bombShotForce * scale), ForceMode2D.Force);
        }
        else
        {
            // A bomb that explodes at once loses its collider and is never pushed.
            thisAIBombScript.ExplodeNow();
            Destroy(bomb.GetComponent<Collider2D>());
        }
        SoundsScript.instance.PlaySound(SoundType.TankHit);
    }

    private void ShootLaser(Vector2 localStartPos, Vector2 direction, byte laserLength, TankColors tankColor)
    {
        GameObject laser = Instantiate(GunsScript.ins.gunLaser);
        Destroy(laser.GetComponent<PhotonView>());
        LaserScript script = laser.GetComponent<LaserScript>();
        script._AI = this;
        script.color = tankColor;
        script.direction = direction;
        script.laserLength = laserLength;
        // LaserScript receives the start point in labyrinth-local space and does its own
        // placement.
        script.startPointInLabyrinth = localStartPos;
        script.setDamage(UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.LaserDamage));
    }

    private void ShootMissile(Vector2 localPos, float angle, TankColors tankColor)
    {
        // Unlike ball and bomb, the missile is spawned already rotated to the tank's angle.
        GameObject missile = Instantiate(GunsScript.ins.gunMissile, localPos, Quaternion.Euler(0, 0, angle));
        Destroy(missile.GetComponent<PhotonView>());
        switch (tankColor)
        {
            case TankColors.Green:
                {
                    missile.name += "Green";
                    missile.GetComponent<MissileScript>().color = TankColors.Green;
                    break;
                }
            case TankColors.Blue:
                {
                    missile.name += "Blue";
                    missile.GetComponent<MissileScript>().color = TankColors.Blue;
                    break;
                }
            case TankColors.Red:
                {
                    missile.name += "Red";
                    missile.GetComponent<MissileScript>().color = TankColors.Red;
                    break;
                }
        }

        missile.transform.SetParent(InitializationScript.ins.labyrinth);
        missile.transform.localPosition = localPos;
        missile.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        missile.GetComponent<MissileScript>().SetDamage(UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.RocketDamage));
        missile.GetComponent<MissileScript>().SetSpeed(UserData.ins.GetValueForTankAndWeaponFloat(UserData.SELECTED_TANK, UpGun.RocketSpeed));
        missile.GetComponent<MissileScript>()._AI = this;
        float mPositionX = 2 * Mathf.Sin(-angle * Mathf.Deg2Rad),
            mPositionY = 2 * Mathf.Cos(angle * Mathf.Deg2Rad);
        float scale = InitializationScript.ins.scale;
        // The push uses ballShotForce, the same force as ShootBall.
        missile.GetComponent<Rigidbody2D>().AddForce(new Vector2(mPositionX * UserData.ins.ballShotForce * scale, mPositionY * UserData.ins.ballShotForce * scale), ForceMode2D.Force);
    }
}
