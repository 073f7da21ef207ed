/*
 * Turns the local player's fire input into weapon shots and times the reload between them. Update
 * accepts a touch right of a screen threshold and outside the pause button, the X key or an
 * inspector flag. If the cooldown allows, it reads the tank's current gun type, checks the muzzle
 * against walls and calls ShootBall, ShootLaser, ShootBomb or ShootMissile, directly in
 * single-player mode or otherwise as a buffered RPC to all clients. lastShotTime and
 * timeBetweenShots drive both the cooldown check and the shot button's fill. SetCanShotToTrue must
 * run after the tank exists, because Update fires nothing before it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GunsScript : Photon.MonoBehaviour
{

	/// <summary>
	/// Set in Awake to the most recent instance, so other scripts reach it statically.
	/// </summary>
	public static GunsScript ins;
	public RectTransform pauseButton;
	public Image shotButton;
	public GameObject gunBall;
	public GameObject gunLaser;
	public GameObject gunBomb;
	public GameObject gunMissile;
	/// <summary>
	/// While true, the reload counts as done 0.5 s after the last shot, both in Update and in
	/// refillTimePercent; every shot resets it to false.
	/// </summary>
	public bool playerShotAndHitAPlayer = false;
	/// <summary>
	/// Gates all input handling in Update; only SetCanShotToTrue sets it true, and only once the
	/// tank exists.
	/// </summary>
	public bool canShot = false;
	/// <summary>
	/// Inspector toggle that fires one shot as if input arrived; it is cleared only when a shot
	/// actually goes out, so it stays pending while the cooldown blocks.
	/// </summary>
	[SerializeField] private bool shotInEditor = false;
	public LayerMask wallLayerMask;
	public AudioClip droppingCrateSound;
	public AudioSource droppingCrateSelectSoundSource;

	/// <summary>
	/// Colour code sent with each shot: 0 green, 1 blue, 2 for any other colour; the Shoot methods
	/// turn it back into a name suffix or a TankColors value.
	/// </summary>
	private byte tankColor = 0;
	/// <summary>
	/// Cooldown in seconds; each weapon branch overwrites it (4 after a ball that leaves the
	/// muzzle, 1 otherwise), so the start value only matters before the first shot.
	/// </summary>
	private float timeBetweenShots = 11f;
	/// <summary>
	/// The bomb this client owns; while it is set, a fire request detonates it instead of firing.
	/// </summary>
	private BombScript myBombScript;
	private GameObject tankPlayer;
	private TankPlayerScript tankPlayerScript;
	private Transform playerShotPosition;
	private GunsTypes playerCurrentGunType;
	float lastShotTime;
	/// <summary>
	/// Screen x of world x = 0.3; touches left of it never count as shots.
	/// </summary>
	private float shotAreaMinScreenX = 0;
	private Camera mainCamera;


	void Awake ()
	{
		ins = this;
	}

	void Start ()
	{
		// Back-dates the last shot by a full cooldown, so the first shot is available at once and
		// the button starts full.
		lastShotTime = Time.time - timeBetweenShots;
		mainCamera = Camera.main;
		shotAreaMinScreenX = mainCamera.WorldToScreenPoint (new Vector2 (0.3f, 0)).x;
	}

	public void SetCanShotToTrue ()
	{
		// If InitializationScript has not assigned its tank yet, nothing changes and shooting
		// stays disabled.
		tankPlayer = InitializationScript.ins.tankPlayer;
		if (tankPlayer != null) {
			canShot = true;
			tankPlayerScript = tankPlayer.GetComponent<TankPlayerScript> ();
			// Muzzle transform: the spawn point for every projectile and the default origin of the
			// wall check.
			playerShotPosition = tankPlayer.transform.FindChild ("GunStartPosition");
			switch (tankPlayerScript.color) {
			case TankColors.Green:
				tankColor = 0;
				break;
			case TankColors.Blue:
				tankColor = 1;
				break;
			default:
				tankColor = 2;
				break;
			}
		}
	}

	/// <summary>
	/// Reload progress 0..1 for the shot button. Example: 2 s after a ball shot with
	/// timeBetweenShots 4 it returns 0.5; with playerShotAndHitAPlayer set it returns 1 after 0.5
	/// s.
	/// </summary>
	public float refillTimePercent {
		get {
			if (playerShotAndHitAPlayer && Time.time - lastShotTime > 0.5f) {
				return 1;
			}
			return Mathf.Clamp01 ((Time.time - lastShotTime) / timeBetweenShots);
		}
	}

	void Update ()
	{
		if (canShot) {
			// A request is a single touch that has just begun, or the second finger of two in any
			// phase, right of shotAreaMinScreenX and outside the pause button. The X key also
			// counts, and because GetKey stays true while held, holding it fires again each time
			// the cooldown passes.
			if ( //IF
				(Input.touchCount == 1 && Input.GetTouch (0).phase == TouchPhase.Began && Input.GetTouch (0).position.x > shotAreaMinScreenX && !RectTransformUtility.RectangleContainsScreenPoint (pauseButton, Input.GetTouch (0).position, mainCamera)) ||
				(Input.touchCount == 2 && Input.GetTouch (1).position.x > shotAreaMinScreenX && !RectTransformUtility.RectangleContainsScreenPoint (pauseButton, Input.GetTouch (1).position, mainCamera)) ||
				Input.GetKey (KeyCode.X) || shotInEditor
			) {
				// Fires only when no owned bomb is pending and either the cooldown has passed or a
				// player was hit at least 0.5 s ago.
				if (tankPlayer != null && myBombScript == null && (Time.time - lastShotTime > timeBetweenShots || (playerShotAndHitAPlayer && Time.time - lastShotTime > 0.5f))) {
					// Both one-shot flags are consumed here, so a single request fires once.
					shotInEditor = false;
					playerShotAndHitAPlayer = false;
					playerCurrentGunType = tankPlayerScript.gunType;
					// A view ID is reserved even in single-player mode, where the Shoot method
					// then removes the PhotonView.
					int viewID = PhotonNetwork.AllocateViewID ();
					switch (playerCurrentGunType) {
					case GunsTypes.Ball: 
					{
						// usedWeapons holds each weapon kind at most once.
						if (!ManagerScript.ins.usedWeapons.Contains (GunsTypes.Ball))
							ManagerScript.ins.usedWeapons.Add (GunsTypes.Ball);
	
						timeBetweenShots = 4;		//<<<<<--------------- TIME
						// If the muzzle overlaps a wall, no ball spawns: the player's own tank
						// takes the ball's damage and the cooldown drops to 1 s.
						bool itHitsWall = CheckIfGunStartPositionIsValid ();
						if (itHitsWall) {
							SoundsScript.instance.PlaySound (SoundType.TankHit);
							tankPlayerScript.DecreaseLifeWith (UserData.ins.GetValueForTankInfo (UserData.SELECTED_TANK, UpGun.Power));
							timeBetweenShots = 1;	//<<<<<--------------- TIME
						} else {
							// Positions are sent in labyrinth-local space because each client
							// scales its labyrinth from its own screen aspect.
							Vector2 ball_pos = InitializationScript.ins.labyrinth.InverseTransformPoint (playerShotPosition.position);
							if (!ManagerScript.ins.isSinglePlayerMode) {
								// AllBuffered runs the RPC on this client too and replays it to
								// clients that join later.
								photonView.RPC ("ShootBall", PhotonTargets.AllBuffered, ball_pos, tankPlayer.transform.rotation.eulerAngles.z, viewID, tankColor);	
							} else {
								ShootBall (ball_pos, tankPlayer.transform.rotation.eulerAngles.z, viewID, tankColor);
							}
						}
						break;
					}
					case GunsTypes.Laser:
					{
						if (!ManagerScript.ins.usedWeapons.Contains (GunsTypes.Laser))
							ManagerScript.ins.usedWeapons.Add (GunsTypes.Laser);
						// The laser skips the wall check and fires from the muzzle along the
						// tank's up vector.
						timeBetweenShots = 1;		//<<<<<--------------- TIME
						var laser_pos = InitializationScript.ins.labyrinth.InverseTransformPoint (playerShotPosition.position);
						if (!ManagerScript.ins.isSinglePlayerMode) {
							photonView.RPC ("ShootLaser", PhotonTargets.AllBuffered, (Vector2)laser_pos, (Vector2)tankPlayer.transform.up.normalized, UserData.ins.GetValueForTankAndWeaponByte (UserData.SELECTED_TANK, UpGun.LaserLength), tankColor, viewID);
						} else {
							ShootLaser ((Vector2)laser_pos, (Vector2)tankPlayer.transform.up.normalized, UserData.ins.GetValueForTankAndWeaponByte (UserData.SELECTED_TANK, UpGun.LaserLength), tankColor, viewID);
						}
						// Laser, bomb and missile are single use: after firing, the tank reverts
						// to Ball, and for the laser its aim target is destroyed.
						tankPlayer.GetComponent<TankPlayerScript> ().gunType = GunsTypes.Ball;
						Destroy (tankPlayer.GetComponent<TankPlayerScript> ().laserTarget);
						break;
					}
					case GunsTypes.Bomb:
					{
						if (!ManagerScript.ins.usedWeapons.Contains (GunsTypes.Bomb))
							ManagerScript.ins.usedWeapons.Add (GunsTypes.Bomb);
						timeBetweenShots = 1;		//<<<<<--------------- TIME
						// A wall does not cancel the bomb. Instead the bomb is placed 0.165 scaled
						// units behind the muzzle and marked to explode; otherwise it starts 0.165
						// ahead and is thrown. Example: scale 0.9 gives an offset of about 0.149.
						bool itHits = CheckIfGunStartPositionIsValid ();
						byte shouldExplode;
						Vector2 bomb_pos = InitializationScript.ins.labyrinth.InverseTransformPoint (playerShotPosition.position);
						if (itHits) {
							shouldExplode = 1;
							bomb_pos = bomb_pos - (Vector2)playerShotPosition.up * 0.165f * InitializationScript.ins.scale;
						} else {
							shouldExplode = 0;
							bomb_pos = bomb_pos + (Vector2)playerShotPosition.up * 0.165f * InitializationScript.ins.scale;
						}

						if (!ManagerScript.ins.isSinglePlayerMode) {
							photonView.RPC ("ShootBomb", PhotonTargets.AllBuffered, bomb_pos, tankPlayer.transform.rotation.eulerAngles.z, UserData.ins.GetValueForTankAndWeaponFloat(UserData.SELECTED_TANK, UpGun.BombRadius), viewID, tankColor, shouldExplode);
						} else {
							ShootBomb (bomb_pos, tankPlayer.transform.rotation.eulerAngles.z, UserData.ins.GetValueForTankAndWeaponFloat (UserData.SELECTED_TANK, UpGun.BombRadius), viewID, tankColor, shouldExplode);
						}
						tankPlayer.GetComponent<TankPlayerScript> ().gunType = GunsTypes.Ball;
						break;
					}
					case GunsTypes.Missile:
					{
						if (!ManagerScript.ins.usedWeapons.Contains (GunsTypes.Missile))
							ManagerScript.ins.usedWeapons.Add (GunsTypes.Missile);
						timeBetweenShots = 1;		//<<<<<--------------- TIME
						// A wall cancels the missile the same way as the ball and hurts the
						// player's tank, but the missile is still used up because the gun type
						// resets below.
						bool itHitsWallOnMissile = CheckIfGunStartPositionIsValid ();
						if (itHitsWallOnMissile) {
							SoundsScript.instance.PlaySound (SoundType.TankHit);
							tankPlayerScript.DecreaseLifeWith (UserData.ins.GetValueForTankInfo (UserData.SELECTED_TANK, UpGun.Power));
							timeBetweenShots = 1;	//<<<<<--------------- TIME
						} else {
							Vector2 missile_pos = InitializationScript.ins.labyrinth.InverseTransformPoint (playerShotPosition.position);
							if (!ManagerScript.ins.isSinglePlayerMode) {
								photonView.RPC ("ShootMissile", PhotonTargets.AllBuffered, missile_pos, tankPlayer.transform.rotation.eulerAngles.z, viewID, tankColor);	
							} else {
								ShootMissile (missile_pos, tankPlayer.transform.rotation.eulerAngles.z, viewID, tankColor);
							}
						}

						tankPlayer.GetComponent<TankPlayerScript> ().gunType = GunsTypes.Ball;
						break;
					}
					}
					// Set after every branch, including a cancelled ball or missile, so the new
					// cooldown counts from now.
					lastShotTime = Time.time;
				} else if (tankPlayer != null && myBombScript != null && Time.time - lastShotTime > 0.6f) {		//<<<<----------- TIMEE
					myBombScript.ExplodeNow ();
					myBombScript = null;
					timeBetweenShots = 1;
					lastShotTime = Time.time;
				}
			}
		}
	}

	void LateUpdate ()
	{
		// Runs after Update, so the button already reflects a shot fired this frame.
		shotButton.fillAmount = refillTimePercent;
	}

	/// <summary>
	/// Returns true when a circle at the transform, swept 0.17 units along its local -y, touches
	/// anything in wallLayerMask; callers treat true as blocked by a wall. The radius is multiplied
	/// by scale, but the sweep distance is not.
	/// </summary>
	public bool CheckIfGunStartPositionIsValid (Transform posTransform = null, float radius = 0.015f)
	{

		if (posTransform == null)
			posTransform = playerShotPosition;

		RaycastHit2D wallHit;
		Vector2 directionRay = posTransform.TransformDirection (new Vector2 (0, -1));
		Vector3 origin = posTransform.position;
		// Reads the tank's current gunType, so it must run before the type is reset to Ball. For a
		// bomb the origin moves 0.165 scaled units ahead, to where a thrown bomb spawns. For a
		// missile the radius becomes 0.03, whatever was passed.
		if (tankPlayerScript.gunType == GunsTypes.Bomb) {
			origin = origin + posTransform.up * 0.165f * InitializationScript.ins.scale;
		} else {
			if (tankPlayerScript.gunType == GunsTypes.Missile) {
				radius = 0.03f;
			}
		}

		wallHit = Physics2D.CircleCast (origin, radius * InitializationScript.ins.scale, directionRay, 0.17f, wallLayerMask.value);
		if (wallHit) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Runs on every client, or locally in single-player mode. The colour and view ID suffix give
	/// each ball a distinct name; a code outside 0..2 leaves the name unchanged.
	/// </summary>
	[PunRPC]
	//Ball
	void ShootBall (Vector2 localPos, float angle, int id, byte tankColor)
	{
		GameObject newBall = Instantiate (gunBall, localPos, Quaternion.Euler (0f, 0f, 0f));		//SPAWN		<<<<<<<-----------
		if (ManagerScript.ins.isSinglePlayerMode) {
			// With no network the PhotonView is removed; otherwise the sender's reserved ID is
			// assigned, so every client shares the same view.
			Destroy (newBall.GetComponent<PhotonView> ());
		} else {
			newBall.GetComponent<PhotonView> ().viewID = id;
		}
		switch (tankColor) {
		case 0:
			newBall.name = newBall.name + "Green" + id;
			break;
		case 1:
			newBall.name = newBall.name + "Blue" + id;
			break;
		case 2:
			newBall.name = newBall.name + "Red" + id;
			break;
		}
		// Parenting first and then setting localPosition places the ball at the labyrinth-local
		// point; the Instantiate position would have been read as world space.
		newBall.transform.SetParent (InitializationScript.ins.labyrinth);
		newBall.transform.localPosition = localPos;
		newBall.transform.localScale = Vector3.one;
		// Only the owning client sets damage and applies force.
		if (ManagerScript.ins.isSinglePlayerMode || newBall.GetPhotonView ().isMine) {
			newBall.GetComponent<BallScript> ().damage = UserData.ins.GetValueForTankInfo (UserData.SELECTED_TANK, UpGun.Power);
			// Direction is 2 * (-sin a, cos a). Example: angle 90 gives (-2, about 0), which is
			// then scaled by ballShotForce and the labyrinth scale.
			float x = 2 * Mathf.Sin (-angle * Mathf.Deg2Rad);
			float y = 2 * Mathf.Cos (angle * Mathf.Deg2Rad);
			float tmpScale = InitializationScript.ins.scale;
			newBall.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (x * UserData.ins.ballShotForce * tmpScale, y * UserData.ins.ballShotForce * tmpScale), ForceMode2D.Force);
		}

		SoundsScript.instance.PlaySound (SoundType.TankHit);
	}

	[PunRPC]
	//Laser
	void ShootLaser (Vector2 localStartPos, Vector2 direction, byte laserLength, byte color, int id)
	{
		// No spawn position is given here; LaserScript receives the labyrinth-local start point,
		// direction and length instead.
		GameObject newLaser = Instantiate (gunLaser);
		if (!ManagerScript.ins.isSinglePlayerMode) {
			newLaser.GetComponent<PhotonView> ().viewID = id;
		} else {
			Destroy (newLaser.GetComponent<PhotonView> ());
		}
		LaserScript laserScript = newLaser.GetComponent<LaserScript> ();
		switch (color) {
		case 0:
			laserScript.color = TankColors.Green;
			break;
		case 1:
			laserScript.color = TankColors.Blue;
			break;
		case 2:
			laserScript.color = TankColors.Red;
			break;
		}
		laserScript.startPointInLabyrinth = localStartPos;
		laserScript.direction = direction;
		laserScript.laserLength = laserLength;
		// Damage comes from the owner's laser upgrade, so only the owner sets it.
		if (ManagerScript.ins.isSinglePlayerMode || newLaser.GetPhotonView ().isMine) {
			laserScript.setDamage (UserData.ins.GetValueForTankAndWeaponByte (UserData.SELECTED_TANK, UpGun.LaserDamage));		
		}
	}

	[PunRPC]
	//Bomb
	void ShootBomb (Vector2 localPos, float angle, float radius, int id, byte tankColor, byte shouldExplode)
	{

		GameObject newBomb = Instantiate (gunBomb, localPos, Quaternion.Euler (0f, 0f, 0f));		//SPAWN		<<<<<<<--------------
		if (ManagerScript.ins.isSinglePlayerMode) {
			Destroy (newBomb.GetComponent<PhotonView> ());
		} else {
			newBomb.GetComponent<PhotonView> ().viewID = id;
		}
		switch (tankColor) {
		case 0:
			newBomb.name = newBomb.name + "Green" + id;
			break;
		case 1:
			newBomb.name = newBomb.name + "Blue" + id;
			break;
		case 2:
			newBomb.name = newBomb.name + "Red" + id;
			break;
		}
		newBomb.transform.SetParent (InitializationScript.ins.labyrinth);
		newBomb.transform.localPosition = localPos;
		newBomb.transform.localScale = new Vector3 (0.55f, 0.55f, 0.55f);
		newBomb.GetComponent<BombScript> ().SetRadius (radius);
		if (ManagerScript.ins.isSinglePlayerMode || newBomb.GetPhotonView ().isMine) {
			// The owner keeps this bomb so that its next fire request in Update detonates it; the
			// reference stays set until that request clears it.
			myBombScript = newBomb.GetComponent<BombScript> ();
			myBombScript.SetDamage (UserData.ins.GetValueForTankAndWeaponByte (UserData.SELECTED_TANK, UpGun.BombDamage));
			// 0 throws the bomb with bombShotForce along the same direction formula as the ball;
			// 1, a wall at the muzzle, detonates it in place and removes its collider.
			if (shouldExplode == 0) {
				float x = 2 * Mathf.Sin (-angle * Mathf.Deg2Rad);
				float y = 2 * Mathf.Cos (angle * Mathf.Deg2Rad);
				float tmpScale = InitializationScript.ins.scale;
				newBomb.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (x * UserData.ins.bombShotForce * tmpScale, y * UserData.ins.bombShotForce * tmpScale), ForceMode2D.Force);
			} else {
				myBombScript.ExplodeNow ();
				Destroy (newBomb.GetComponent<Collider2D> ());
			}
		}

		SoundsScript.instance.PlaySound (SoundType.TankHit);
	}

	[PunRPC]
	//Missile
	void ShootMissile (Vector2 localPos, float angle, int id, byte tankColor)
	{
		// Unlike the ball and the bomb, the missile spawns already rotated to the tank's angle.
		GameObject newMissile = Instantiate (gunMissile, localPos, Quaternion.Euler (0f, 0f, angle));		//SPAWN		<<<<<<<-----------
		if (ManagerScript.ins.isSinglePlayerMode) {
			Destroy (newMissile.GetComponent<PhotonView> ());
		} else {
			newMissile.GetComponent<PhotonView> ().viewID = id;
		}
		switch (tankColor) {
		case 0:
			newMissile.name = newMissile.name + "Green" + id;
			newMissile.GetComponent<MissileScript> ().color = TankColors.Green;
			break;
		case 1:
			newMissile.name = newMissile.name + "Blue" + id;
			newMissile.GetComponent<MissileScript> ().color = TankColors.Blue;
			break;
		case 2:
			newMissile.name = newMissile.name + "Red" + id;
			newMissile.GetComponent<MissileScript> ().color = TankColors.Red;
			break;
		}
		newMissile.transform.SetParent (InitializationScript.ins.labyrinth);
		newMissile.transform.localPosition = localPos;
		newMissile.transform.localScale = new Vector3 (0.85f, 0.85f, 0.85f);
		// The owner sets damage and speed from the selected tank's upgrades, then pushes the
		// missile with ballShotForce along the ball's direction formula.
		if (ManagerScript.ins.isSinglePlayerMode || newMissile.GetPhotonView ().isMine) {
			newMissile.GetComponent<MissileScript> ().SetDamage (UserData.ins.GetValueForTankAndWeaponByte (UserData.SELECTED_TANK, UpGun.RocketDamage));
			newMissile.GetComponent<MissileScript> ().SetSpeed (UserData.ins.GetValueForTankAndWeaponFloat (UserData.SELECTED_TANK, UpGun.RocketSpeed));
			float x = 2 * Mathf.Sin (-angle * Mathf.Deg2Rad);
			float y = 2 * Mathf.Cos (angle * Mathf.Deg2Rad);
			float tmpScale = InitializationScript.ins.scale;
			newMissile.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (x * UserData.ins.ballShotForce * tmpScale, y * UserData.ins.ballShotForce * tmpScale), ForceMode2D.Force);
		}
	}

}
