/*
 * Drives one tank. The owning client, or single-player, moves and turns it from joystick and
 * keyboard input, while remote copies blend toward poses received through Photon serialization.
 * Damage and shield pickups send a buffered RPC in networked play, or call the RPC body directly
 * in single-player. That body updates the shield, life and lifePercent, and may call ExplodeTank.
 * Only the owner handles crate triggers, which change gunType, set hit flags on GunsScript and the
 * AI, or start a shield. Start caches the joystick, material, animator and starting life, so it
 * must run before input or damage arrive.
 */
using System.Collections;
using UnityEngine;

public class TankPlayerScript : Photon.MonoBehaviour
{
	[Header("Setari")]
	public byte tankLife;
	[Header("Setari")]
	public byte tankArmor;

	public GunsTypes gunType;
	public Transform refillAmountSprite;
	public GameObject varfTeava;
	public GameObject shieldPrefab;
	public GameObject laserTargetPrefab;
	public TankColors color;
	public Collider2D thisCollider;
	public AudioSource explosionSound;

	/// <summary>
	/// DecreaseLifeWithRPC keeps this between 0 and 100 as currentLife over tankLife, and sets it
	/// to 0 on death.
	/// </summary>
	public float lifePercent=100f;
	[HideInInspector]
	public GameObject laserTarget;

	public bool isDead;
	public bool AI_Controller;

	/// <summary>
	/// Scales movement speed. It shrinks toward 0.25 while the tank touches a Wall and returns to 1
	/// once contact ends; see Update.
	/// </summary>
	private float wallCollisionSpeedMultiplier=1;

	private int currentLife;
	/// <summary>
	/// Set only on the owning client, or in single-player, when the tank explodes, and it stops
	/// Update from reading input; isDead is set on every client.
	/// </summary>
	private bool iAmDead;
	private byte currentShieldLife;
	private bool singlePlayerMode;
	private bool haveCollisionWithWall;

	private float speed;
	private Material thisMaterial;
	private Animator thisAnimator;
	private GameObject shieldInstance;
	/// <summary>
	/// Handles to running coroutines, kept so a new shield or flash can stop the previous one
	/// before restarting.
	/// </summary>
	private IEnumerator _destroyShieldCoroutine;
	private IEnumerator _flashCoroutine;

	private GunsCreatorScript gunsCreatorScript;
	private TankAiScript aiScript;

	protected Transform thisTransform;
	protected Rigidbody2D thisRigidbody;
	protected JoystickScript joystick;

	[SerializeField]
	private bool isMine;
	/// <summary>
	/// Interpolation state for remote copies. OnPhotonSerializeView fills these from each packet,
	/// and SyncedMovement blends from the start pose toward the end pose over syncDelay seconds.
	/// </summary>
	private float syncTime;
	private float syncDelay;
	private float syncEndRotation;
	private float lastSynchronizationTime;
	private Vector3 syncEndPosition;
	private Vector3 syncStartPosition;
	private Quaternion syncStartRotation;

	private void Awake(){
		thisTransform = transform;
		thisRigidbody=GetComponent<Rigidbody2D>();
	}

	private void Start()
	{
		gunType=GunsTypes.Ball;
		thisAnimator = GetComponent<Animator>();
		thisMaterial = GetComponent<SpriteRenderer>().material;
		joystick=GameObject.Find("Joystick").GetComponent<JoystickScript>();
		gunsCreatorScript=GunsCreatorScript.ins;
		currentLife = tankLife;
        // The selected tank's speed upgrade divided by 25; it feeds the Lerp factors in Update.
        speed = UserData.ins.GetValueForTankInfo(UserData.SELECTED_TANK, UpGun.Speed) / 25f;

		// Update reads this cached flag to choose between local input and network interpolation.
		isMine=photonView.isMine;
	}

	public void SetForSinglePlayer(){
		singlePlayerMode = true;
	}
	public void SetForAI(){
		AI_Controller=true;
		// Adds the AI component and hands it the shared joystick; Update then returns early for
		// this tank.
		aiScript=gameObject.AddComponent<TankAiScript>();
		aiScript.joystick=joystick;
	}

	/// <summary>
	/// Returns life plus shield as they stood before the hit, read before the RPC runs. The
	/// networked RPC is buffered to all, so players who join later replay the damage too.
	/// </summary>
	public int DecreaseLifeWith(byte x){
		int lifeAndShieldBeforeHit=currentLife+currentShieldLife;
		if(!ManagerScript.ins.isSinglePlayerMode){
			photonView.RPC("DecreaseLifeWithRPC", PhotonTargets.AllBuffered,x);
		}else{
			DecreaseLifeWithRPC(x);
		}
		return lifeAndShieldBeforeHit;
	}
	[PunRPC]
	private void DecreaseLifeWithRPC(byte damage){
		// A wreck takes no more hits, so a hit that arrives after the tank died does not explode
		// it again.
		if(isDead) return;
		 if(_flashCoroutine!=null){
			StopCoroutine(_flashCoroutine);
		} 
		// Clears any tint left by an interrupted Flash before the new one starts.
		thisMaterial.SetFloat("_FlashAmount", 0);
		
		_flashCoroutine= Flash();
		StartCoroutine(_flashCoroutine);

		// Armor is a percentage cut: damage 20 with tankArmor 25 loses (byte)(20*0.25)=5 and deals
		// 15.
		damage -= (byte) (damage * (tankArmor / 100.0f));
		
		// The shield absorbs first. If it covers the whole hit, life is untouched, and a shield
		// brought to exactly 0 is destroyed early together with its timer.
		if(currentShieldLife >= damage){
			currentShieldLife -= damage;
			if(currentShieldLife == 0) {
				if(_destroyShieldCoroutine != null){
					StopCoroutine(_destroyShieldCoroutine);
				}
				Destroy(shieldInstance);
			}
		}else{
			// Only the part above the shield reaches life: shield 10 and damage 15 leave
			// lastDamage 5, and the shield is used up.
			int lastDamage = damage - currentShieldLife;
			currentShieldLife = 0;

			if(shieldInstance != null){
				
				Destroy(shieldInstance);
				StopCoroutine(_destroyShieldCoroutine);
			}

		
			currentLife -=  lastDamage;
			if(currentLife <= 0){
				lifePercent=0;
				ExplodeTank();
			} else {
				// Example: tankLife 100 and currentLife 40 give lifePercent 40.
				lifePercent=100*((float)currentLife/tankLife);
			}
		}
	}

	private void ActivateShield(byte life, byte duration){
		if(!ManagerScript.ins.isSinglePlayerMode){
			photonView.RPC("ActivateShieldRPC",PhotonTargets.AllBuffered,life,duration);
		}else{
			ActivateShieldRPC(life,duration);
		}
	}

	[PunRPC]
	private void ActivateShieldRPC(byte life, byte duration){
		// A new pickup replaces the shield's life rather than adding to it; if a shield already
		// exists, only its timer restarts with the new duration.
		currentShieldLife=life;
		if(shieldInstance == null){
			shieldInstance= Instantiate(shieldPrefab);
			shieldInstance.transform.SetParent(thisTransform);
			shieldInstance.transform.localPosition= new Vector3(0,.15f,0);
			shieldInstance.transform.localScale=new Vector3(.88f,.88f,.88f);
			_destroyShieldCoroutine=DestroyShield(duration);
			StartCoroutine(_destroyShieldCoroutine);
		}else{
			StopCoroutine(_destroyShieldCoroutine);
			_destroyShieldCoroutine=DestroyShield(duration);
			StartCoroutine(_destroyShieldCoroutine);
		}
	}
		
	/// <summary>
	/// Removes the shield after duration seconds and clears its remaining life, so later hits go
	/// straight to life.
	/// </summary>
	private IEnumerator DestroyShield(byte duration){
         yield return new WaitForSeconds(duration);
		 Destroy(shieldInstance);
		 currentShieldLife=0;
	}

	/// <summary>
	/// Three flashes of 0.06 s on and 0.05 s off, about a third of a second in total.
	/// </summary>
	private IEnumerator Flash(){

		for(int i=0;i<3;i++)
		{
			thisMaterial.SetFloat("_FlashAmount", .52f);
			yield return new WaitForSeconds(.06f);
			thisMaterial.SetFloat("_FlashAmount", 0f);
			yield return new WaitForSeconds(.05f);
		}	
			
	}



	private void OnCollisionEnter2D(Collision2D col){
		if(col.gameObject.tag =="Wall"){
			haveCollisionWithWall=true;
		}
	}
	private void OnCollisionExit2D(Collision2D col){
		if(col.gameObject.tag =="Wall"){
			haveCollisionWithWall=false;
		}
	}

	/// <summary>
	/// Both enter and stay route here, so a crate still overlapped while another weapon is held is
	/// picked up on a later stay frame, once gunType is back to Ball.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other)
	{
		Trigger(other);
	}
	private void OnTriggerStay2D(Collider2D other)
	{
		Trigger(other);
	}

	private void Trigger(Collider2D other){
		// Only the owner, or single-player, collects crates. Weapon crates need gunType Ball,
		// while shield crates are taken any time, and each pickup frees the crate's spawn position
		// before destroying it.
		if(ManagerScript.ins.isSinglePlayerMode || GetComponent<PhotonView>().isMine){
			if(gunType==GunsTypes.Ball || other.gameObject.tag.Equals("CrateShield")){
				if(other.gameObject.tag.Equals("CrateLaser"))
				{
					gunsCreatorScript.ReleasePosition(other.gameObject.GetComponent<CrateGunsScript>());
					ManagerScript.ins.DestroyObject(other.gameObject);
					
					gunType=GunsTypes.Laser;
					GunsScript.ins.playerShotAndHitAPlayer=true;
					if(aiScript != null){
						aiScript._AIShotAndHitAPlayer=true;
					}
					// The laser target is parented to the tank at the barrel tip's local position
					// and given the AI, color, barrel and upgraded length.
					laserTarget = Instantiate(laserTargetPrefab);
					laserTarget.transform.SetParent(thisTransform);
					laserTarget.transform.localPosition=varfTeava.transform.localPosition;
					laserTarget.transform.localScale=Vector3.one;
					LaserTargetScript laserTargetScript= laserTarget.GetComponent<LaserTargetScript>();
					laserTargetScript._AI=aiScript;
					laserTargetScript.color=color;
					laserTargetScript.varfTeava=varfTeava.transform;
					laserTargetScript.targetLength= UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.LaserLength);
				}
				else if(other.gameObject.tag.Equals("CrateBomb"))
				{
					gunsCreatorScript.ReleasePosition(other.gameObject.GetComponent<CrateGunsScript>());
					ManagerScript.ins.DestroyObject(other.gameObject);
					
					gunType=GunsTypes.Bomb;
					GunsScript.ins.playerShotAndHitAPlayer=true;
					if(aiScript != null){
						aiScript._AIShotAndHitAPlayer=true;
					}
				}
				else if(other.gameObject.tag.Equals("CrateShield"))
				{
					gunsCreatorScript.ReleasePosition(other.gameObject.GetComponent<CrateGunsScript>());
					ManagerScript.ins.DestroyObject(other.gameObject);
					
					ActivateShield(UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.ShieldLife),
								   UserData.ins.GetValueForTankAndWeaponByte(UserData.SELECTED_TANK, UpGun.ShieldDuration));
				}
				else if(other.gameObject.tag.Equals("CrateMissile"))
				{
					gunsCreatorScript.ReleasePosition(other.gameObject.GetComponent<CrateGunsScript>());
					ManagerScript.ins.DestroyObject(other.gameObject);

					gunType=GunsTypes.Missile;
					GunsScript.ins.playerShotAndHitAPlayer=true;
					
					if(aiScript != null){
						aiScript._AIShotAndHitAPlayer=true;
						aiScript.timeMissileCollected=Time.time;
					}
				}
			}
		}
	}



	/// <summary>
	/// Runs on every client through DecreaseLifeWithRPC: it marks the tank dead, stops flashing,
	/// disables the collider and plays the explode animation one sorting order lower. Only the
	/// owner, or single-player, removes the laser target, sets iAmDead and destroys children 1 and
	/// 2; for a human player it also disables joystick and shooting.
	/// </summary>
	private void ExplodeTank(){
		isDead=true;
		if(_flashCoroutine!=null){
			StopCoroutine(_flashCoroutine);
		} 
		thisMaterial.SetFloat("_FlashAmount", 0);
		thisCollider.enabled=false;

		thisAnimator.SetBool("explode",true);
		SpriteRenderer spriteRenderer= GetComponent<SpriteRenderer>();
		spriteRenderer.sortingOrder=spriteRenderer.sortingOrder-1;
		if(ManagerScript.ins.isSinglePlayerMode || gameObject.GetPhotonView().isMine){
			Destroy(laserTarget);
			iAmDead=true;
			if(!AI_Controller){
				joystick.canBeUsed=false;
				GunsScript.ins.canShot=false;
				GunsScript.ins.shotButton.gameObject.SetActive(false);
			}

			Destroy(transform.GetChild(1).gameObject);
			Destroy(transform.GetChild(2).gameObject);
		}
		if(SoundsScript.instance.audioOn){
			explosionSound.Play();
		}
	}

	private void DestroyTank(){
		Destroy(gameObject);
	}

	/// <summary>
	/// Runs each frame on remote copies. syncTime/syncDelay reaches 1 after one packet interval,
	/// and past that Lerp clamps, so the pose holds until the next packet.
	/// </summary>
	private void SyncedMovement()
	{
		syncTime += Time.deltaTime;
		thisTransform.localPosition = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
		thisTransform.localRotation = Quaternion.Lerp(syncStartRotation,Quaternion.Euler(0,0,syncEndRotation), syncTime / syncDelay);
	}

	/// <summary>
	/// Writer and reader must keep the same order: x, y, velocity, z angle.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
				stream.SendNext(thisTransform.localPosition.x);
				stream.SendNext(thisTransform.localPosition.y);
				stream.SendNext(thisRigidbody.velocity);
				stream.SendNext(thisTransform.localRotation.eulerAngles.z);
			
		}
		else
		{
			float posx=(float) stream.ReceiveNext();
			float posy=(float) stream.ReceiveNext();
			Vector2 vel= (Vector2) stream.ReceiveNext();
			// The end position is pushed ahead by velocity times syncDelay, which here still holds
			// the gap between the previous two packets: velocity (2,0) and a 0.1 s gap move the
			// target 0.2 units along x.
			syncEndPosition = new Vector3(posx,posy, 0f) + (Vector3)(vel * syncDelay);
			
			syncEndRotation = (float)stream.ReceiveNext();

			syncStartPosition = thisTransform.localPosition;
			syncStartRotation= thisTransform.localRotation;
			syncTime=0f;
			// Updated after the extrapolation above, so this packet's blend and the next packet's
			// extrapolation both use this gap.
			syncDelay=Time.time-lastSynchronizationTime;
			lastSynchronizationTime=Time.time;
		}
	}

	private void Update()
	{
		if(AI_Controller){
			return;
		}
		if(iAmDead){
			return;
		}

		if(isMine || singlePlayerMode)
		{
			// Shortest angle between joystick and heading, folding wrap-around: joystick 350 and
			// tank 10 give 340, then min(340, 20)=20.
			float tankRotation= thisTransform.rotation.eulerAngles.z;
			float angleDifference = Mathf.Abs(joystick.joystickAngle - tankRotation);
			float diffAngleJoystickTank = Mathf.Min(angleDifference, 360-angleDifference);

			// Touching a wall lowers the multiplier by 0.02 per frame down to 0.25, about 38
			// frames from 1. Without contact, +0.9 and the clamp bring it back to 1 in one frame.
			if(haveCollisionWithWall){
				wallCollisionSpeedMultiplier-=.02f;
				if(wallCollisionSpeedMultiplier<.25f){
				wallCollisionSpeedMultiplier=.25f;
			}
			}else{
				wallCollisionSpeedMultiplier+=.9f;
				if(wallCollisionSpeedMultiplier > 1){
				wallCollisionSpeedMultiplier=1;
			}
			}
			
			if(joystick.playerCanMove){
				//rotation
				thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, Quaternion.Euler(0,0,joystick.joystickAngle),UserData.ins.rotationSpeed * joystick.joystickRadiusPercent * Time.deltaTime);
				///movement
				float speedModifier;
				// The tank keeps full speed while within 70 degrees of the joystick. Beyond that,
				// 5.44 − 2.4·log10(diff) slows it: 90 degrees gives about 0.75, and 180 about
				// 0.03.
				if(diffAngleJoystickTank<=70){
					speedModifier= 1;
				}else{
					speedModifier= 5.44f-Mathf.Log10(Mathf.Pow(diffAngleJoystickTank,2.4f));
				}
				
				// Target point one unit ahead along the heading: angle 0 points to +y and 90 to
				// −x. Lerping toward it moves the tank that factor's fraction of a unit each
				// frame.
				float x = thisTransform.localPosition.x + 1f * Mathf.Sin(-tankRotation * Mathf.Deg2Rad);
				float y = thisTransform.localPosition.y + 1f * Mathf.Cos(tankRotation * Mathf.Deg2Rad);

				Vector3 v=new Vector3(x,y);
				thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition,v, Time.deltaTime * speed * speedModifier * wallCollisionSpeedMultiplier * joystick.joystickRadiusPercent);
			}



			//Keyboard version
			int force=1;
			if(joystick.canBeUsed){
				
				if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
				{
					
					float x = thisTransform.localPosition.x + 1f * Mathf.Sin(-thisTransform.localRotation.eulerAngles.z * Mathf.Deg2Rad);
					float y = thisTransform.localPosition.y + 1f * Mathf.Cos(thisTransform.localRotation.eulerAngles.z * Mathf.Deg2Rad);

					Vector3 v=new Vector3(x,y);
					thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition,v, Time.deltaTime * speed*wallCollisionSpeedMultiplier);
				}
				else if(Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
				{
					force=-1;
					float x = thisTransform.localPosition.x - 1f * Mathf.Sin(-thisTransform.localRotation.eulerAngles.z * Mathf.Deg2Rad);
					float y = thisTransform.localPosition.y - 1f * Mathf.Cos(thisTransform.localRotation.eulerAngles.z * Mathf.Deg2Rad);

					Vector3 v=new Vector3(x,y);
					thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition,v, Time.deltaTime * speed/2*wallCollisionSpeedMultiplier);
				}

				
				if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
				{	
					thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation,Quaternion.Euler(0,0,thisTransform.rotation.eulerAngles.z+(UserData.ins.rotationSpeedKeyboard*force)),UserData.ins.rotationSpeed * Time.deltaTime);
				}
				else if(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
				{
					thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation,Quaternion.Euler(0,0,thisTransform.rotation.eulerAngles.z-(UserData.ins.rotationSpeedKeyboard*force)),UserData.ins.rotationSpeed * Time.deltaTime);
				}

			}

			// The refill bar scales along x with GunsScript's refill percent and is hidden once
			// that reaches 1.
			float refillPercent = GunsScript.ins.refillTimePercent;
			if(refillPercent<1){
				if(!refillAmountSprite.parent.gameObject.activeSelf){
					refillAmountSprite.parent.gameObject.SetActive(true);
				}
				refillAmountSprite.localScale= new Vector3(refillPercent,1,1);
			}else{
				refillAmountSprite.parent.gameObject.SetActive(false);
			}
		}else{
			SyncedMovement();
		}	
		
		
	}
}
