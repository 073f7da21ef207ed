/*
 * Runs a rolling bomb from launch to its area explosion. It explodes after 5 seconds, on touching
 * a tank or a Gun-tagged object, or, when fired by an AI, as soon as another tank is within its
 * radius while the AI itself is not. ExplodeNow sends the explosion to every client, and the
 * animator then moves through its states. Only the owner, or single player, applies the radius
 * damage in DestroyObjectInBombRadius, where it updates kills, bomb counts and achievements. Other
 * clients just snap the bomb to the streamed positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

//script to add to the bomb object, which launch with player-enemy tank gun
public class BombScript : Photon.MonoBehaviour
{
  //declare variables..
  public Animator animator;
  /// <summary>
  /// Null means the local player fired the bomb; when set, LateUpdate lets the AI trigger an early
  /// detonation and kill statistics are not recorded.
  /// </summary>
  public TankAiScript _AI;

  private byte damage;
  /// <summary>
  /// canRotate stops the spin once RemoveForce runs. alreadyExplode keeps a second collision from
  /// calling ExplodeNow again. imExploded ends the AI proximity check in LateUpdate.
  /// </summary>
  private bool canRotate = true, alreadyExplode, imExploded;
  //variables used in update to smooth object displacement
  private Vector3 syncEndPosition;

  private Transform thisTransform;
  private Rigidbody2D thisRigidbody;
  //declare default radius value of a bomb
  private float radius = 2.4f;
  //at the start we get other compoent and start our explosion timer
  void Start()
  {
    thisTransform = GetComponent<Transform>();
    thisRigidbody = GetComponent<Rigidbody2D>();
    //begin wait a explosion coroutine
    StartCoroutine(WaitAndExplode(5.0f));
  }
  //function to set bomb radius
  public void SetRadius(float r)
  {
    radius = r;
  }
  //function to set bomb damage
  public void SetDamage(byte d)
  {
    damage = d;
  }


  //in this function we set explosion bomb scale depend to it's radius
  private void setExplosionScale()
  {
    // Matches radius by exact float equality against the values listed here, for example 3.0 gives
    // scale 1.6; any other radius leaves the current scale unchanged.
    if (radius == 2.4f) { transform.localScale = new Vector3(1.3f, 1.3f, 1.3f); }
    else if (radius == 2.6f) { transform.localScale = new Vector3(1.36f, 1.36f, 1.36f); }
    else if (radius == 2.8f) { transform.localScale = new Vector3(1.47f, 1.47f, 1.47f); }
    else if (radius == 3.0f) { transform.localScale = new Vector3(1.6f, 1.6f, 1.6f); }
    else if (radius == 3.2f) { transform.localScale = new Vector3(1.71f, 1.7f, 1.71f); }
    else if (radius == 3.4f) { transform.localScale = new Vector3(1.8f, 1.8f, 1.8f); }
    else if (radius == 3.6f) { transform.localScale = new Vector3(1.9f, 1.9f, 1.9f); }
    else if (radius == 3.8f) { transform.localScale = new Vector3(2.0f, 2.0f, 2.0f); }
    else if (radius == 4.1f) { transform.localScale = new Vector3(2.16f, 2.16f, 2.16f); }
    else if (radius == 4.45f) { transform.localScale = new Vector3(2.3f, 2.3f, 2.3f); }
  }

  //coroutine to wait for bomb auto explosion, have a duration variable
  IEnumerator WaitAndExplode(float duration)
  {
    //wait by duration value
    yield return new WaitForSeconds(duration);
    //set animtion explosion to true
    animator.SetBool("detonate", true);
  }

  //in this function we remove bomb forces, angular velocitie and velocitie
  //it used by bomb animation creator, we don't remove the velocitie value
  //in awake because we want to lauch bomb with player or enemy tank gun
  void RemoveForce()
  {
    // Clearing canRotate stops the rotation that FixedUpdate applies every physics step.
    canRotate = false;
    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    GetComponent<Rigidbody2D>().angularVelocity = 0;
  }

  //this function make the bomb explode, this function is called by TankAiScript when it want to
  //explode bomb
  public void ExplodeNow()
  {
    if (!ManagerScript.ins.isSinglePlayerMode)
    {
      // A buffered RPC is also delivered to players who join later, so their copy of the bomb
      // reaches the exploded state too.
      photonView.RPC("ExplodeNowRPC", PhotonTargets.AllBuffered);
    }
    else
    {
      ExplodeNowRPC();
    }
  }

  //we say that we want to execute this function on network
  [PunRPC]
  //this funciton set explode now anumation to true, it is used when this object is in full
  //explosion state so that we could determine what object inclued on bomb explosion scope
  void ExplodeNowRPC()
  {
    // imExploded set here is what makes LateUpdate stop asking the AI to detonate.
    animator.SetBool("explodeNow", true);
    imExploded = true;
    //we disable collider component, because when i test this game on internet
    //and i throw a bomb near a target it explose, it that moment we call RPC internet function
    // which call this function, so we must disable collider, to don't have colision reaction again
    GetComponent<Collider2D>().enabled = false;
  }

  //in this function we detect all context object touching with usage of an overlap circle
  //intersection focus point is near bomb position, radius of colision is determined by bombe radius.
  private void DestroyObjectInBombRadius()
  {
    //if player target is local, we detect object in it's explosion reaction
    if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine)
    {
      //count hit number
      Vector3 blastCenter = thisTransform.position + thisTransform.TransformDirection(new Vector3(0.58f, 1.0f, 0.0f)) * 0.38f * thisTransform.parent.localScale.x;
      // The blast is centred on a point offset from the bomb in its own rotated frame, and both
      // that offset and the radius scale with the parent's x scale; the bomb therefore needs a
      // parent transform. In the loop, Gun balls and missiles in range are destroyed and other
      // bombs are chain-detonated through ExplodeNow.
      Collider2D[] colliders = Physics2D.OverlapCircleAll(blastCenter, radius * transform.parent.localScale.x);
      int destroyedTanksCount = 0;
      bool hitABotThatContainsAtLeastTheBombDamage = false;
      foreach (Collider2D hit in colliders)
      {
        if (hit.gameObject.tag.Equals("TankEnemy") || hit.gameObject.tag.Equals("TankPlayer"))
        {
          // With damage 30 and a returned value of 25 on a TankEnemy, bombs and kills each go up
          // by one and damageTaken grows by 25; a returned value of 40 adds only 30 and counts no
          // kill.
          int oldLife = hit.gameObject.GetComponent<TankPlayerScript>().DecreaseLifeWith(damage);

          if (_AI == null)
          {
            if (hit.gameObject.tag == "TankEnemy")
            {
              if (damage >= oldLife)
              {
                ManagerScript.ins.bombs++;
                ManagerScript.ins.kills++;
                destroyedTanksCount++;
              }
              if (damage >= oldLife)
              { ManagerScript.ins.damageTaken += oldLife; }
              else { ManagerScript.ins.damageTaken += damage; }
            }
            else
            {
              if (damage >= oldLife)
              {
                // Records that the player's bomb also caught a TankPlayer-tagged tank under the
                // same threshold, which is needed for achievement 6 below.
                hitABotThatContainsAtLeastTheBombDamage = true;
              }
            }
          }

        }
        else if (hit.gameObject.tag.Equals("GunBall") || hit.gameObject.tag.Equals("GunMissile"))
        {
          ManagerScript.ins.DestroyObject(hit.gameObject);
        }
        else if (hit.gameObject.tag.Equals("GunBomb"))
        {
          //i want that detonate the objet hit by the bomb
          hit.gameObject.GetComponent<BombScript>().ExplodeNow();
        }
      }
      // Raised on every owned explosion, even when nothing was in range.
      GunsScript.ins.playerShotAndHitAPlayer = true;
      if (_AI != null)
      {
        _AI._AIShotAndHitAPlayer = true;
      }

      //we check if bomb hit at least two tank
      if (_AI == null && destroyedTanksCount >= 2)
      {
        // One bomb that passes the kill threshold on two or more enemies sets this flag.
        ManagerScript.ins.iDestroyTwoEnemyTanksWithABomb = true;
      }
      if (_AI == null && destroyedTanksCount >= 1
          && hitABotThatContainsAtLeastTheBombDamage)
      {
        // Needs at least one enemy kill and the TankPlayer hit flagged above, both from the same
        // player's bomb.
        AchievementsScript.ins.achsValues[6] = '1';
      }
    }
  }


  //on collision enter, we detect if the object hit, is a tank or a ball gun or a bullet missile
  //wich is fired by the netral tank we start our explosion
  void OnCollisionEnter2D(Collision2D col)
  {
    if (ManagerScript.ins.isSinglePlayerMode || photonView.isMine)
    {
      // Later collisions are ignored once the first qualifying contact has started the explosion.
      if (!alreadyExplode)
      {
        if (col.gameObject.tag == "TankPlayer" || col.gameObject.tag == "TankEnemy"
            || col.gameObject.tag.StartsWith("Gun"))
        {
          alreadyExplode = true;
          ExplodeNow();
          // A ball or missile that triggers the bomb is destroyed together with it; other
          // Gun-tagged objects only trigger it.
          if (col.gameObject.tag.Equals("GunBall") || col.gameObject.tag.Equals("GunMissile"))
          {
            ManagerScript.ins.DestroyObject(col.gameObject);
          }
        }
      }
    }
  }

  //function that destroy bomb object, it is called by bomb animator at the
  //last frame of bomb explosion
  void DestroyBomb()
  {
    // Removes the bomb locally on each client where the animation finishes.
    Destroy(gameObject);
  }
  //in this function we update bomb position on other device
  void Update()
  {
    if (!ManagerScript.ins.isSinglePlayerMode && !photonView.isMine)
    {
      // Remote copies jump to the last received position each frame without blending.
      transform.localPosition = syncEndPosition;
    }
  }

  private void LateUpdate()
  {
    //we check if the bomb have been shooted by an AI and the AI still exist
    //it allows us to add a little intelligation for AI
    if (_AI != null && !imExploded)
    {

      // A zero-direction cast only returns colliders that overlap the bomb's full radius. If the
      // firing AI is inside the radius it always sets isAIDetected, and that holds the detonation
      // however many other tanks are found.
      RaycastHit2D[] hits = Physics2D.CircleCastAll(thisTransform.position, radius, Vector2.zero);
      bool isAIDetected = false, isThereAnotherTank = false;
      foreach (RaycastHit2D hit in hits)
      {
        if (hit.collider.tag.StartsWith("Tank") && hit.collider.gameObject != _AI.gameObject)
        {
          isThereAnotherTank = true;
        }
        else if (hit.collider.gameObject == _AI.gameObject)
        {
          isAIDetected = true;
          break;
        }
      }
      // Detonates only when another tank is in range and the firing AI is safely outside it.
      if (!isAIDetected && isThereAnotherTank)
      {
        _AI.ExplodeBombNow();
      }
    }
  }

  /// <summary>
  /// Spins the bomb at 230 degrees per second through the rigidbody until RemoveForce clears
  /// canRotate.
  /// </summary>
  void FixedUpdate()
  {
    //rotate the bomb, it let to bomb having a rotation like a rolling scissor.
    if (canRotate)
    {
      //rotate
      thisRigidbody.MoveRotation(thisRigidbody.rotation + 230f * Time.fixedDeltaTime);
    }
  }

  //This function update bomb on other device
  private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    //we set up or get bomb position
    if (stream.isWriting)
    {
      //set up bomb position
      stream.SendNext(transform.localPosition);
    }
    else
    {
      //get bomb position
      syncEndPosition = (Vector3)stream.ReceiveNext();
    }
  }
}
