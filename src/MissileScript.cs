/*
 * Homing missile. On the owning side it collects candidate tanks and picks the nearest live one.
 * After a short delay it hands movement to a navigation agent from RocketAgentScript and copies
 * the agent's position and rotation back onto itself every frame. Remote copies in an online match
 * are made kinematic and only interpolate between snapshots received in OnPhotonSerializeView. A
 * tank hit applies damage once on the owning side, updates the player's statistics and destroys
 * the missile and its agent; losing every target destroys it too.
 */
using UnityEngine;
using System.Collections;

public class MissileScript : MonoBehaviour {
    public TankColors color;
    public TankAiScript _AI;

    /// <summary>
    /// target and targetScript are always set together by SetTarget, and both are null when no live
    /// candidate exists.
    /// </summary>
    private Transform target, thisTransform;
    private TankPlayerScript targetScript;
    private Rigidbody2D thisRigidbody;
    private RocketAgentScript myAgent;
    private bool canFollow = false;
    private float speed = 20;
    private byte damage;
    /// <summary>
    /// Candidate tanks; for an AI shooter, Start fills this two-entry array.
    /// </summary>
    private GameObject[] possibleTargets = new GameObject[2];
    private PhotonView photonView;
    private float startTime, syncEndRotation;
    /// <summary>
    /// syncDelay is the interval between the two latest snapshots and the time each interpolation
    /// takes; lastSynchronizationTime starts at 0, so the first interval is Time.time itself.
    /// </summary>
    private float syncTime, syncDelay, lastSynchronizationTime = 0f;
    private Vector3 syncStartPosition, syncEndPosition;
    private Quaternion syncStartRotation;

    void Awake () {
        thisTransform = transform;
        thisRigidbody = GetComponent<Rigidbody2D>();
    }

	void Start () {
        switch (color) {
            case TankColors.Green:
                transform.GetChild(0).GetComponent<ParticleSystem>().startColor = new Color(2/255f, 0.9822222f, 2/255f);
                break;
            case TankColors.Blue:
                transform.GetChild(0).GetComponent<ParticleSystem>().startColor = new Color(84/255f, 0.37333333f, 244/255f);
                break;
            default: transform.GetChild(0).GetComponent<ParticleSystem>().startColor = Color.red; break;
        }

        photonView = GetComponent<PhotonView>();
        // A copy owned by another client stops its physics and skips targeting; Update then only
        // interpolates it.
        if (!ManagerScript.ins.isSinglePlayerMode && photonView != null) {
            if (!photonView.isMine) {
                thisRigidbody.velocity = Vector3.zero;
                thisRigidbody.angularVelocity = 0f;
                thisRigidbody.isKinematic = true;
                return;
            }
        }

        // The player's missile chases any TankEnemy; an AI missile skips its own tank and dead
        // ones and adds the local player's tank if it is alive.
        if (_AI == null) {
            possibleTargets = GameObject.FindGameObjectsWithTag("TankEnemy");
        } else {
            int p = 0;
            GameObject[] enemyTanks = GameObject.FindGameObjectsWithTag("TankEnemy");
            foreach (GameObject item in enemyTanks) {
                if (item != _AI.gameObject && !item.GetComponent<TankPlayerScript>().isDead) {
                    possibleTargets[p++] = item;
                }
            }
            if (InitializationScript.ins.tankPlayer != null && !InitializationScript.ins.tankPlayer.GetComponent<TankPlayerScript>().isDead) {
                possibleTargets[p] = InitializationScript.ins.tankPlayer;
            }
        }

        // With no candidate, the missile is removed at once.
        if (possibleTargets.Length == 0 || (possibleTargets[0] == null && possibleTargets[1] == null)) {
            ManagerScript.ins.DestroyObject(gameObject);
            return;
        }

        SetTarget();

        if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine) {
            StartCoroutine(WaitAndFollow());
        }
	}

    /// <summary>
    /// The missile flies unguided for 0.25 s before the agent takes over.
    /// </summary>
    IEnumerator WaitAndFollow() {
        yield return new WaitForSeconds(0.25f);

        myAgent = RocketAgentScript.mainAgent.GetAgent();
        myAgent.thisNavMeshAgent.speed = speed;

        Vector3 agentLocalPos = myAgent.transform.localPosition;
        Vector3 myLocalPos = transform.localPosition;
        myAgent.transform.localPosition = new Vector3(myLocalPos.x, myLocalPos.y, agentLocalPos.z);

        Quaternion rot2d = transform.rotation;
        // A 2D rotation about z becomes the agent's rotation about y with the sign flipped.
        // Example: 90° about z, (0,0,0.707,0.707), becomes (0,-0.707,0,0.707), which is -90° about
        // y; Update applies the inverse mapping.
        Quaternion rot3d = new Quaternion(0, -rot2d.z, 0, rot2d.w);
        myAgent.transform.rotation = rot3d;

        // The agent is halted and disabled while it is placed at the missile's position and given
        // its target, then re-enabled below.
        myAgent.thisNavMeshAgent.Stop();
        myAgent.thisNavMeshAgent.updatePosition = false;
        myAgent.thisNavMeshAgent.updateRotation = false;
        myAgent.thisNavMeshAgent.enabled = false;

        if (target != null && !targetScript.isDead) {
            myAgent.target.localPosition = target.localPosition;
        } else {
            SetTarget();
            if (target == null) {
                myAgent.DestroyAgent();
                ManagerScript.ins.DestroyObject(gameObject);
                canFollow = false;
                yield return null;
            }
        }

        myAgent.thisNavMeshAgent.enabled = true;
        myAgent.thisNavMeshAgent.updatePosition = true;
        myAgent.thisNavMeshAgent.updateRotation = true;
        // From here the agent moves the missile, so the rigidbody's own velocity is cleared.
        thisRigidbody.velocity = Vector3.zero;
        thisRigidbody.angularVelocity = 0f;
        myAgent.canFollow = true;
        canFollow = true;
    }

    public void SetDamage(byte d) {
        damage = d;
    }

    public void SetSpeed(float s) {
        speed = s;
    }

    /// <summary>
    /// Only the owner, or single player, counts hits, using the laser's kill and damage rules;
    /// damage 40 on oldLife 25 adds a kill and 25 damage.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col) {
        if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine) {
            if (col.gameObject.tag == "TankPlayer" || col.gameObject.tag == "TankEnemy") {
                int oldLife = col.gameObject.GetComponent<TankPlayerScript>().DecreaseLifeWith(damage);
                if (col.gameObject.tag == "TankEnemy" && _AI == null) {
                    ManagerScript.ins.rockets++;

                    if (damage >= oldLife) {
                        ManagerScript.ins.kills++;
                    }
                    if (damage >= oldLife) {
                        ManagerScript.ins.damageTaken += oldLife;
                    } else {
                        ManagerScript.ins.damageTaken += damage;
                    }
                }

                if (myAgent != null) {
                    myAgent.DestroyAgent();
                }
                ManagerScript.ins.DestroyObject(gameObject);
            }
        }
    }

    /// <summary>
    /// Raises the shooter's shot-finished flag on any destruction, hit or not; online, only the
    /// owner's copy does so.
    /// </summary>
    private void OnDestroy() {
        if (ManagerScript.ins.isSinglePlayerMode) {
            if (_AI == null) {
                GunsScript.ins.playerShotAndHitAPlayer = true;
            } else {
                _AI._AIShotAndHitAPlayer = true;
            }
        } else {
            if (photonView.isMine) {
                GunsScript.ins.playerShotAndHitAPlayer = true;
            }
        } 
    }

    /// <summary>
    /// Picks the nearest live candidate by 2D world distance and leaves both fields null when none
    /// is alive.
    /// </summary>
    void SetTarget() {
        target = null;
        targetScript = null;
        float minDistance = float.MaxValue;

        foreach (GameObject obj in possibleTargets) {
            if (obj != null && !obj.GetComponent<TankPlayerScript>().isDead) {
                float distance = Vector2.Distance(transform.position, obj.transform.position);
                if (distance < minDistance) {
                    target = obj.transform;
                    targetScript = target.GetComponent<TankPlayerScript>();
                    minDistance = distance;
                }
            }
        }
    }

    void Update () {
        if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine) {
            // Keeps the agent's goal on the target's current x and y while keeping the agent's own
            // z.
            if (target != null && !targetScript.isDead && myAgent != null) {
                Vector3 tPos = target.localPosition;
                myAgent.target.localPosition = new Vector3(tPos.x, tPos.y, myAgent.transform.localPosition.z);
            } else if (target == null || targetScript.isDead) {
                SetTarget();
                if (target == null) {
                    if (myAgent != null) {
                        myAgent.DestroyAgent();
                    }
                    ManagerScript.ins.DestroyObject(gameObject);
                    canFollow = false;
                    return;
                }
            }

            // canFollow becomes true only after WaitAndFollow finishes; the missile then copies
            // the agent's x and y and maps its y rotation back to z.
            if (canFollow) {
                Vector3 agentPos = myAgent.transform.localPosition;
                thisTransform.localPosition = new Vector3(agentPos.x, agentPos.y, thisTransform.localPosition.z);
                Quaternion agentRot = myAgent.transform.rotation;
                Quaternion newRot = new Quaternion(0, 0, -agentRot.y, agentRot.w);
                thisTransform.rotation = newRot;
            }
        } else if (!ManagerScript.ins.isSinglePlayerMode) {
            syncTime += Time.deltaTime;
            thisTransform.localPosition = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
            thisTransform.localRotation = Quaternion.Lerp(syncStartRotation, Quaternion.Euler(0, 0, syncEndRotation), syncTime / syncDelay);
        }
	}

    /// <summary>
    /// Write and read order must match: x, y, velocity, then z angle.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(thisTransform.localPosition.x);
            stream.SendNext(thisTransform.localPosition.y);
            stream.SendNext(thisRigidbody.velocity);
            stream.SendNext(thisTransform.localRotation.eulerAngles.z);
        } else {
            float x_Position = (float)stream.ReceiveNext();
            float y_Position = (float)stream.ReceiveNext();
            Vector2 velocity = (Vector2)stream.ReceiveNext();
            // The received position is extrapolated by velocity over the previous interval,
            // because syncDelay is only updated below; x 1 with velocity (2,0) and interval 0.1
            // gives 1.2.
            syncEndPosition = new Vector3(x_Position, y_Position, 0) + (Vector3)velocity * syncDelay;
            syncEndRotation = (float)stream.ReceiveNext();

            syncStartPosition = thisTransform.localPosition;
            syncStartRotation = thisTransform.localRotation;

            syncTime = 0f;
            syncDelay = Time.time - lastSynchronizationTime;
            lastSynchronizationTime = Time.time;
        }
    }
}
