/*
 * Builds the match scene and spawns each player's tank. Start scales the controls from the camera
 * aspect and picks a background; on the master client it also picks a random labyrinth index
 * through GameManagerScript. Update runs two steps in order: it loads the labyrinth once
 * selectedLabyrinth is non-negative, then spawns the local tank once all players are loaded. The
 * spawn is a buffered RPC, SpawnOnNetwork, which every client runs to place the tank under the
 * labyrinth. The labyrinth transform and scale exposed here are what the shooting code uses to
 * place projectiles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InitializationScript : MonoBehaviour
{
	public GameObject background;
	public GameObject joystick;
	public GameObject joystickBackground;
	public GameObject myTankShow;
	public GameObject deadAnimation;
	public GameObject deadAnimationLeaveGameButton;
	public Text pingText;
	public ButtonMenuScript pauseController;
	[Header ("Backgrounds Path")]
	public List<string> backgroundsPath;
	[Header ("Labyrinths Count !!!")]
	public int labyrinthsCount = 1;

	/// <summary>
	/// Set in Awake to the latest instance.
	/// </summary>
	public static InitializationScript ins;
	private bool contentIsLoaded = false;
	private bool iSpawnMyTank = false;
	/// <summary>
	/// Uniform factor for the joystick, the labyrinth and projectile forces; it stays 0 until
	/// DesignScene runs.
	/// </summary>
	private float _scale = 0;
	private Transform _labyrinth;
	private Transform pos1, pos2, pos3;
	private PhotonView photonView;
	/// <summary>
	/// The local player's tank, set only in SpawnOnNetwork for the tank this client owns.
	/// </summary>
	public GameObject tankPlayer;

	public Transform labyrinth {
		get {
			return _labyrinth;
		}
		private set { 
			_labyrinth = value;
		}
	}

	public float scale {
		get {
			return _scale;
		}
		private set { 
			_scale = value;
		}
	}


	void Awake ()
	{
		ins = this;
		Application.targetFrameRate = 30;
	}

	// Use this for initialization
	void Start ()
	{
		photonView = GetComponent<PhotonView> ();
		// Only the master picks the index, so all clients load the same labyrinth.
		if (PhotonNetwork.player.isMasterClient) {
			int randomLabyrinthIndex = Random.Range (0, labyrinthsCount);
			GameManagerScript.instance.SendLabyrinthNumber (randomLabyrinthIndex);
		}
		PhotonNetwork.room.open = PhotonNetwork.room.visible = false;		//close room to other players
		DesignScene ();
	}

	public void DesignScene ()
	{
		// Below aspect 1.77 the scale is aspect / 1.7778, so 1.5 gives about 0.844; any wider
		// aspect uses the fixed 0.985.
		float aspect = GetComponent<Camera> ().aspect;
		if (aspect < 1.77f) {
			scale = aspect / 1.77777777f;
		} else {			//iPAD
			scale = 0.985f;			//Scale FIX
		}
		//Joystick
		joystick.transform.localScale = new Vector3 (scale, scale, 1);
		// 0.985 marks the wide-aspect branch, so the joystick radius shrinks only on narrower
		// screens.
		if (scale != 0.985f) {		//phone
			JoystickScript joystickScript = joystick.GetComponent<JoystickScript> ();
			joystickScript.joystickRadiusMax *= scale;
		}
		joystickBackground.transform.localScale = new Vector3 (scale, scale, 1);

		//Background
		string spriteSuffix = Mathf.Min (Screen.width, Screen.height) > 750 ? string.Empty : "750";
		if (string.IsNullOrEmpty (spriteSuffix)) {
			background.transform.localScale = new Vector3 (1.334f, 1.334f, 1f);
		} else {
			background.transform.localScale = new Vector3 (2.05f, 2.05f, 1f);
		}
		// Each client picks its background at random, so players may see different ones.
		background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> (backgroundsPath [Random.Range (0, backgroundsPath.Count)] + spriteSuffix);

		//Sound
		SoundsScript.instance.StopSound (SoundType.Background_1, false);
		SoundsScript.instance.PlaySound (SoundType.GameScene);
	}

	public void CreateLabyrint ()
	{
		
		// Uses the index agreed through GameManagerScript; without an instance it picks a local
		// random one.
		int labyrinthToLoad = GameManagerScript.instance == null ? Random.Range (0, labyrinthsCount) : GameManagerScript.instance.selectedLabyrinth;
		GameObject labyrinthPrefab = Resources.Load<GameObject> ("Labyrinths/L" + labyrinthToLoad);
		// The x offset is 1.73 on the wide branch, otherwise 1.73 * scale * 0.95; scale 0.844
		// gives about 1.387.
		Vector3 scaleFix = new Vector3 (scale == 0.985f ? 1.73f : 1.73f * scale * 0.95f, 0f, -0.1f);		//Scale Fix && Camera Fix
		GameObject labyrinthObject = Instantiate (labyrinthPrefab, scaleFix, Quaternion.Euler (0f, 0f, 0f));
		this.labyrinth = labyrinthObject.transform;
		this.labyrinth.localScale = new Vector3 (scale, scale, 1);
		// Adds the matching scene by index on top of the current one, without unloading it.
		SceneManager.LoadScene ("Z-BakeSceneL" + labyrinthToLoad, LoadSceneMode.Additive);
		if (GameManagerScript.instance != null) {
			GameManagerScript.instance.selectedLabyrinth = -1;		//Rezolvare for leaving the game and entering another one
		}
		// Spawn points by colour: Position1 is green, Position2 blue, Position3 red.
		pos1 = this.labyrinth.FindChild ("Position1");
		pos2 = this.labyrinth.FindChild ("Position2");
		pos3 = this.labyrinth.FindChild ("Position3");
	}

	private void SpawnPlayerOnNetwork ()
	{
		// The reserved ID travels with the RPC, so every client gives the tank the same
		// PhotonView.
		int viewId = PhotonNetwork.AllocateViewID ();
		int playerId = PhotonNetwork.player.ID;
		TankColors tankColor = GameManagerScript.instance.colorsById [playerId];
		byte selectedTank = UserData.SELECTED_TANK;
		switch (tankColor) {
		case TankColors.Green:
			// Life and armour come from the local player's selected tank, so remote copies use the
			// owner's values.
			photonView.RPC ("SpawnOnNetwork", PhotonTargets.AllBuffered, (Vector2)pos1.localPosition, pos1.eulerAngles.z, viewId, playerId, UserData.ins.GetValueForTankInfo (selectedTank, UpGun.Life), UserData.ins.GetValueForTankInfo (selectedTank, UpGun.Armor), selectedTank);	
			break;
		case TankColors.Blue:
			photonView.RPC ("SpawnOnNetwork", PhotonTargets.AllBuffered, (Vector2)pos2.localPosition, pos2.eulerAngles.z, viewId, playerId, UserData.ins.GetValueForTankInfo (selectedTank, UpGun.Life), UserData.ins.GetValueForTankInfo (selectedTank, UpGun.Armor), selectedTank);			
			break;
		case TankColors.Red:
			photonView.RPC ("SpawnOnNetwork", PhotonTargets.AllBuffered, (Vector2)pos3.localPosition, pos3.eulerAngles.z, viewId, playerId, UserData.ins.GetValueForTankInfo (selectedTank, UpGun.Life), UserData.ins.GetValueForTankInfo (selectedTank, UpGun.Armor), selectedTank);
			break;
		}
		ManagerScript.ins.myPlayer = tankColor;
	}


	/// <summary>
	/// Runs on every client, and on late joiners through the buffer.
	/// </summary>
	[PunRPC]
	void SpawnOnNetwork (Vector2 localPos, float rot, int viewId, int playerID, byte tankLife, byte tankArmor, byte _tankModel)
	{

		TankModel tankModel = (TankModel)_tankModel;
		string colorName = "Green";
		string goName = string.Empty;
		GameObject tank = null;
		var playerColor = GameManagerScript.instance.colorsById [playerID];
		switch (playerColor) {
		case TankColors.Green:
			colorName = "Green";
			goName = "TankPlayerGreen(Clone)";
			break;
		case TankColors.Blue:
			colorName = "Blue";
			goName = "TankPlayerBlue(Clone)";
			break;
		case TankColors.Red:
			colorName = "Red";
			goName = "TankPlayerRed(Clone)";
			break;
		}

		// The prefab path is Tanks/Tank plus the model digit plus the colour; an unknown model
		// falls back to model 0.
		switch (tankModel) {
		case TankModel.Panzer_0:
			tank = Resources.Load<GameObject> ("Tanks/Tank0" + colorName);
			break;
		case TankModel.Iraqi_1:
			tank = Resources.Load<GameObject> ("Tanks/Tank1" + colorName);
			break;
		case TankModel.Tiger_2:
			tank = Resources.Load<GameObject> ("Tanks/Tank2" + colorName);
			break;
		case TankModel.Nemesis_3:
			tank = Resources.Load<GameObject> ("Tanks/Tank3" + colorName);
			break;
		case TankModel.Angel_4:
			tank = Resources.Load<GameObject> ("Tanks/Tank4" + colorName);
			break;

		case TankModel.Rocketeer_5:
			tank = Resources.Load<GameObject> ("Tanks/Tank5" + colorName);
			break;

		default:
			tank = Resources.Load<GameObject> ("Tanks/Tank0" + colorName);
			break;
		}
		GameObject _tankPlayer = Instantiate (tank, localPos, Quaternion.Euler (0, 0, rot));
		_tankPlayer.name = goName;
		// As with projectiles, parenting first makes localPos a labyrinth-space position.
		_tankPlayer.transform.SetParent (labyrinth);
		_tankPlayer.transform.localPosition = localPos;
		_tankPlayer.transform.localScale = Vector3.one;
		_tankPlayer.GetComponent<PhotonView> ().viewID = viewId;
		_tankPlayer.GetComponent<TankPlayerScript> ().tankLife = tankLife;
		_tankPlayer.GetComponent<TankPlayerScript> ().tankArmor = tankArmor;
		// A remote tank adds its life to totalTanksLife, is tagged TankEnemy and loses its second
		// child. The owned tank becomes tankPlayer and gets a coloured marker 0.1 above it.
		if (!_tankPlayer.GetComponent<PhotonView> ().isMine) {
			GameManagerScript.instance.totalTanksLife += tankLife;
			_tankPlayer.tag = "TankEnemy";
			Destroy (_tankPlayer.transform.GetChild (1).gameObject);
		} else {
			tankPlayer = _tankPlayer;
			//spawn my tank show
			var _myTankShow = Instantiate (myTankShow);
			_myTankShow.transform.parent = tankPlayer.transform;
			_myTankShow.transform.SetAsLastSibling ();
			_myTankShow.transform.localPosition = new Vector3 (0, 0.1f, 0);
			_myTankShow.transform.localScale = Vector3.one;
			_myTankShow.transform.localRotation = Quaternion.identity;
			Color col = Color.white;
			switch (playerColor) {
			case TankColors.Green:
				col = new Color (46f / 255f, 171f / 255f, 98f / 255f);
				break;
			case TankColors.Blue:
				col = new Color (15f / 255f, 122f / 255f, 171f / 255f);
				break;
			case TankColors.Red:
				col = new Color (211f / 255f, 56f / 255f, 58f / 255f);
				break;
			}
			_myTankShow.GetComponent<SpriteRenderer> ().color = col;
		}
		// Every client marks this colour as ready.
		switch (playerColor) {
		case TankColors.Green:
			GameManagerScript.instance.SetPlayerReady (TankColors.Green);
			break;
		case TankColors.Blue:
			GameManagerScript.instance.SetPlayerReady (TankColors.Blue);
			break;
		case TankColors.Red:
			GameManagerScript.instance.SetPlayerReady (TankColors.Red);
			break;
		}
	}

	public void ShowDeadAnimation ()
	{
		deadAnimation.SetActive (true);
		joystick.SetActive (false);
		joystickBackground.SetActive (false);
		StartCoroutine (WaitAndShowLeaveGameButton ());
	}

	/// <summary>
	/// The leave button appears 4 s after the dead animation starts.
	/// </summary>
	IEnumerator WaitAndShowLeaveGameButton ()
	{
		yield return new WaitForSeconds (4f);
		deadAnimationLeaveGameButton.SetActive (true);
	}

	// Update is called once per frame
	void Update ()
	{
		//Load Labyrint
		if (!contentIsLoaded && GameManagerScript.instance.selectedLabyrinth >= 0) {
			// The labyrinth is built once. Because of the else-if, the tank spawn is checked only
			// in later frames, after the load.
			CreateLabyrint ();
			contentIsLoaded = true;
			GameManagerScript.instance.SendPlayerLoadSceneSuccesfully (PhotonNetwork.player.ID);	
		}

		//Spawn My Tank
		else if (!iSpawnMyTank && contentIsLoaded && GameManagerScript.instance.allPlayersAreLoaded) {
			// Set before the RPC so the tank spawns only once.
			iSpawnMyTank = true;
			SpawnPlayerOnNetwork ();
		}
	}


	void LateUpdate ()
	{
		// Shows the Photon round-trip time every frame.
		pingText.text = "Ping : " + PhotonNetwork.GetPing () + " ms";
	}

	void OnApplicationQuit ()
	{
	}

	void OnApplicationPause (bool pauseStatus)
	{
		// In single-player mode, losing focus runs the pause button's handler; in multiplayer the
		// game keeps running.
		if (pauseStatus && ManagerScript.ins.isSinglePlayerMode) {
			pauseController.OnClick ();
		}
	}
}
