/*
 * Handles a cannonball's whole life: it damages tanks it touches, updates the local kill and
 * damage totals, and moves smoothly on remote screens. Start checks for tanks already overlapping
 * the spawn point and destroys the ball at once on a hit. It also starts a 3.5 second
 * self-destruct timer and makes remote copies kinematic. OnCollisionEnter2D covers later hits and
 * shooting down other projectiles, but only on the owning client or in single player.
 * OnPhotonSerializeView feeds positions that Update blends toward on non-owning clients.
 */
using System.Collections;
using UnityEngine;
using ExitGames.Client.Photon;

//Script to add to our ball overlay gun. It calculate its hit on the tank that he touch
public class BallScript : Photon.MonoBehaviour
{
  //declare variables..
  public byte damage;

  /// <summary>
  /// Null for a ball fired by the local player, so hits count toward the player's kills and damage;
  /// when set, hits only raise that AI's hit flag.
  /// </summary>
  public TankAiScript _AI;

  /// <summary>
  /// Set once Start has already destroyed the ball on an overlap hit, so a collision in the same
  /// lifetime cannot apply damage a second time.
  /// </summary>
  private bool mustReturn;
  //variables used in update to smooth object displacement
  private float x, y, syncDelay, syncTime, lastSynchronizationTime;

  private Vector3 syncEndPosition, syncStartPosition;

  private Transform thisTransform;
  private Rigidbody2D thisRigidbody;
  //we assign the transform and rigidbody2D at the awake
  private void Awake()
  {
    thisTransform = transform;
    thisRigidbody = GetComponent<Rigidbody2D>();
    syncStartPosition = syncEndPosition = thisTransform.localPosition;
  }
  //at the start we began a coroutine that will destroy our ball after a few seconds, we detect also
  //if the player shot ball hit an tank, because if the ball start inside of a tank direction "the circle cast all"
  //say to us that the player hit the tank
  private void Start()
  {
    //start the timer for auto destroy
    StartCoroutine(WaitAndAutoDestroy(3.5f));
    //we do a circle cast to detect if an touching context around it
    RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, 0.06f, Vector2.zero);
    //we iterates all hitted childrens
    foreach (RaycastHit2D hit in hits)
    {
      // Start runs this check for every overlapping tank of either tag; as in OnCollisionEnter2D,
      // the player's totals count only TankEnemy hits.
      if (hit.collider.gameObject.tag == "TankEnemy" || hit.collider.gameObject.tag == "TankPlayer")
      {

        if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine)
        {
          // Worked case with damage 20: a returned value of 15 counts a kill and adds 15 to
          // damageTaken, while a returned value of 30 counts no kill and adds the full 20.
          int oldLife = hit.collider.gameObject.GetComponent<TankPlayerScript>().DecreaseLifeWith(damage);

          if (_AI == null && hit.collider.gameObject.tag == "TankEnemy")
          {
            if (damage >= oldLife) { ManagerScript.ins.kills++; }
            if (damage >= oldLife)
            { ManagerScript.ins.damageTaken += oldLife; }
            else { ManagerScript.ins.damageTaken += damage; }
          }
          else if (_AI != null)
          {
            _AI._AIShotAndHitAPlayer = true;
          }

          //detroy the ball
          ManagerScript.ins.DestroyObject(gameObject);
          mustReturn = true;
        }
      }
    }
    // Non-owning copies are frozen and made kinematic so that only the streamed positions move
    // them, not local physics.
    if (!ManagerScript.ins.isSinglePlayerMode && !photonView.isMine)
    {
      thisRigidbody.velocity = Vector2.zero;
      thisRigidbody.angularVelocity = 0;
      thisRigidbody.isKinematic = true;
    }
  }



  //coroutine used to destroy the ball, creat an wait point in this function
  //which had duration variable
  IEnumerator WaitAndAutoDestroy(float duration)
  {
    //wait the duration
    yield return new WaitForSeconds(duration);
    //destroy the ball
    Destroy(gameObject);

  }

  /* this collision enter, check if the ball hit an tank, and also destroy
   player ball gun if he hit an enemy ball gun or an enemy buller missile*/
  private void OnCollisionEnter2D(Collision2D col)
  {
    // Skips all collision handling once Start has already consumed the ball.
    if (mustReturn)
    {
      return;
    }
    if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine)
    {

      //we check first if this object is a tank, then we remove its life
      if (col.gameObject.tag == "TankPlayer" || col.gameObject.tag == "TankEnemy")
      {

        int oldLife = col.gameObject.GetComponent<TankPlayerScript>().DecreaseLifeWith(damage);

        // As in Start, this path updates the player's totals only for TankEnemy hits.
        if (col.gameObject.tag == "TankEnemy" && _AI == null)
        {
          if (damage >= oldLife) { ManagerScript.ins.kills++; }
          if (damage >= oldLife)
          { ManagerScript.ins.damageTaken += oldLife; }
          else { ManagerScript.ins.damageTaken += damage; }
        }

        //detroy the ball
        ManagerScript.ins.DestroyObject(gameObject);
        if (_AI != null)
        {
          _AI._AIShotAndHitAPlayer = true;
        }
      }
      else if (col.gameObject.tag == "GunBall" || col.gameObject.tag == "GunMissile")
      {
        //destroy collider
        ManagerScript.ins.DestroyObject(col.gameObject);

        //detroy the ball
        ManagerScript.ins.DestroyObject(gameObject);
        if (_AI != null)
        {
          _AI._AIShotAndHitAPlayer = true;
        }
      }
    }
  }


  private void OnDestroy()
  {
    // Runs on every destruction, including the timeout, so the flag is raised for any owned or
    // player ball that goes away.
    if (!ManagerScript.ins.isSinglePlayerMode)
    {
      if (photonView.isMine)
      {
        //say that player shot a ball and hit something beautiful, anyway this value don't affects achievements
        GunsScript.ins.playerShotAndHitAPlayer = true;
      }
    }
    else
    {
      if (_AI == null)
      {
        //say that player shot a ball and hit something beautiful, anyway this value don't affects achievements
        GunsScript.ins.playerShotAndHitAPlayer = true;
      }
    }
  }


  //we check in update, if the ball is moved on internet
  //then we smooth the ball movement on internet
  void Update()
  {
    if (!ManagerScript.ins.isSinglePlayerMode && !photonView.isMine)
    {
      syncTime += Time.deltaTime;
      // Vector3.Lerp clamps its factor to 0..1, so once syncTime passes syncDelay the ball rests
      // at syncEndPosition until the next packet arrives.
      thisTransform.localPosition = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
    }
  }

  //Set position and calculate velocitie of the ball, this function will be executed
  //orly if there is an tank online
  private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    // Reads on the receiving side must keep this exact order: x, then y, then velocity.
    if (stream.isWriting)
    {
      //set position and velocitie value
      stream.SendNext(thisTransform.localPosition.x);
      stream.SendNext(thisTransform.localPosition.y);
      stream.SendNext(thisRigidbody.velocity);
    }
    else
    {
      //receive position and velocitie value
      x = (float)stream.ReceiveNext();
      y = (float)stream.ReceiveNext();
      Vector2 syncVelocity = (Vector2)stream.ReceiveNext();

      syncTime = 0f;
      // The gap between the last two packets becomes the blend duration used in Update.
      syncDelay = Time.time - lastSynchronizationTime;
      lastSynchronizationTime = Time.time;

      // The target is projected ahead by the sent velocity over one packet gap; for example, x=1,
      // y=2, velocity (3,0) and a 0.1 s gap give a target of (1.3, 2, 0).
      syncEndPosition = new Vector3(x, y, 0) + (Vector3)(syncVelocity) * syncDelay;
      syncStartPosition = thisTransform.localPosition;

    }
  }

  //end of script

}
