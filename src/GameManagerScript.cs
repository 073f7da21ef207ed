/*
 * Coordinates a networked match for three tank colours, one round at a time. Update polls every
 * frame: it looks for the loading screen, retries StartRound until every colour is ready or
 * disconnected, and then waits until at most one player is active. The round then ends and
 * WaitAndReloadLevel scores the survivor, after which the scene either reloads or the game quits.
 * Starting a round schedules a delayed removal of the loading screen, which also turns on input,
 * crate spawning and ad requests. Photon RPCs send the chosen labyrinth, scene-load notices and
 * name-based object destruction to clients, and disconnect callbacks lower connectedPlayers.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManagerScript : ManagerScript
{
    /// <summary>
    /// Only one manager survives: Awake destroys the previous instance's GameObject, so the newest
    /// one wins.
    /// </summary>
    public static GameManagerScript instance;
    public bool lobbyStartToLoadGameScene;
    /// <summary>
    /// Maps Photon player IDs to colours. The dictionary indexer in
    /// sendPlayerLoadSceneSuccesfullyRPC throws KeyNotFoundException for an ID that was never
    /// added.
    /// </summary>
    public Dictionary<int, TankColors> colorsById;

    /// <summary>
    /// -1 means no labyrinth has been chosen yet. sendLabyrinthNumberRPC ignores negative values,
    /// so the field keeps -1 until a valid index arrives.
    /// </summary>
    public int selectedLabyrinth = -1;

    /// <summary>
    /// Starts at one per colour and drops by one for each disconnect that is counted.
    /// </summary>
    private int connectedPlayers = 3;//numarul de playeri initiali
    public int GetPlayerConnected
    {
        get { return connectedPlayers; }
    }

    private bool isRoundStarted = false;
    private bool isRoundEnded = false;
    private bool loadingScreenIsFound;

    private bool isGreenLoaded;
    private bool isBlueLoaded;
    private bool isRedLoaded;

    private bool isGreenReady = false;
    private bool isBlueReady = false;
    private bool isRedReady = false;

    private bool isGreenDisconnected = false;
    private bool isBlueDisconnected = false;
    private bool isRedDisconnected = false;

    private GameObject loadingScreen;
    private AsyncOperation async;
    void Awake()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;
        // Points the base class's DestroyObjectRPC delegate at DestroyObjectByName, so destroy
        // requests go out through this manager's photonView.
        DestroyObjectRPC = DestroyObjectByName;
    }

    void Start()
    {
        // Created in Start rather than at its declaration, so anything that reads colorsById
        // before Start sees null.
        colorsById = new Dictionary<int, TankColors>();
    }

    void Update()
    {
        // While isRoundEnded is set, Update does nothing; WaitAndReloadLevel clears it before the
        // next round.
        if (!isRoundEnded)
        {
            if (!loadingScreenIsFound)
            {
                // GameObject.Find only returns active objects, so the search repeats each frame
                // until the loading screen exists.
                loadingScreen = GameObject.Find("LoadingScreen");
                if (loadingScreen != null)
                    loadingScreenIsFound = true;
            }

            if (!isRoundStarted)
            {
                StartRound();

                // StartRound did not start a round, so some colour is neither ready nor gone. If
                // only this player is still connected, waiting cannot succeed.
                if (!isRoundStarted)
                {
                    if (connectedPlayers <= 1)//daca a parasit initieri playeri si m-am ramas numai si eu
                    {
                        isRoundEnded = true;
                        QuitGame();
                    }
                }
            }
            else
            {
                // isRoundEnded is set before the coroutine starts, so the scoring and reload run
                // only once.
                if (activePlayers <= 1)
                {
                    isRoundEnded = true;
                    StartCoroutine(WaitAndReloadLevel(2f));
                }
            }
        }
    }

    public void StartRound()
    {
        // A colour counts as settled when it is ready or disconnected. For example, green ready,
        // blue disconnected and red ready starts the round with connectedPlayers at 2.
        if (isGreenReady || isGreenDisconnected)
        {
            if (isBlueReady || isBlueDisconnected)
            {
                if (isRedReady || isRedDisconnected)
                {
                    MyDebug.LogWarning("S-AU INCARCAT TOTI IN SCENA! - GAME MUST START NOW!!!");

                    isRoundStarted = true;
                    lobbyStartToLoadGameScene = false;
                    // Disconnected colours keep their dead flag, so the scoring branches never
                    // pick them as the survivor.
                    activePlayers = connectedPlayers;
                    // Clearing the load and ready flags makes the next round wait for fresh
                    // notices after the scene reloads.
                    isGreenLoaded = isBlueLoaded = isRedLoaded = false;
                    isGreenReady = isBlueReady = isRedReady = false;
                    usedWeapons.Clear();
                    if (!isGreenDisconnected) isGreenDead = false;
                    if (!isBlueDisconnected) isBlueDead = false;
                    if (!isRedDisconnected) isRedDead = false;

                    roundNumber++;

                    StartCoroutine(WaitAndDestroyLoadingScreen(0.4f));//pentru sanatate
                }
            }
        }
    }

    IEnumerator WaitAndDestroyLoadingScreen(float duration)
    {
        yield return new WaitForSeconds(duration);

        Destroy(loadingScreen);

        // These steps run only after the delay and after the loading screen is destroyed. They
        // start the local tank's show effect, re-enable the joystick, and begin crate spawning and
        // shooting.
        StartCoroutine(InitializationScript.ins.tankPlayer.transform.GetComponentInChildren<MyTankShowScript>().EffectCoroutine());
        GameObject.Find("Joystick").GetComponent<JoystickScript>().canBeUsed = true;
        
        GunsCreatorScript.ins.StartGenerateGuns();
        GunsScript.ins.SetCanShotToTrue();

        AdMobAds.ins.RequestInterstitial();
        AdMobAds.ins.RequestRewardBasedVideo();
    }

    IEnumerator WaitAndReloadLevel(float duration)
    {
        // Match point: if a living colour already has 4, this round finishes the match. For
        // example, a living green at 4 goes to 5, then after the delay QuitGame runs instead of a
        // reload.
        if (!isGreenDead && greenScore == 4 ||
            !isBlueDead && blueScore == 4 ||
            !isRedDead && redScore == 4)
        {
            if (!isGreenDead)
            {
                greenScore += 1;
                // Set only when the local player wins with four entries in usedWeapons; that list
                // is cleared at each round start.
                if (myPlayer == TankColors.Green && usedWeapons.Count == 4)//add only for unique weapons 
                {
                    iUsedAllWeaponsAndIWinARound = true;
                }
            }
            else if (!isBlueDead)
            {
                blueScore += 1;
                if (myPlayer == TankColors.Blue && usedWeapons.Count == 4)
                {
                    iUsedAllWeaponsAndIWinARound = true;
                }
            }
            else if (!isRedDead)
            {
                redScore += 1;
                if (myPlayer == TankColors.Red && usedWeapons.Count == 4)//add only for unique weapons 
                {
                    iUsedAllWeaponsAndIWinARound = true;
                }
            }

            yield return new WaitForSeconds(duration);

            QuitGame();

            yield break;
        }

        // On a normal round end the delay comes before scoring, unlike the match-point branch.
        yield return new WaitForSeconds(duration);

        // The colours are checked in the order green, blue, red, and the first one still alive
        // scores. If all three are dead, nobody scores.
        if (!isGreenDead)
        {
            greenScore += 1;
            if (myPlayer == TankColors.Green && usedWeapons.Count == 4)//add only for unique weapons 
            {
                iUsedAllWeaponsAndIWinARound = true;
            }
        }
        else if (!isBlueDead)
        {
            blueScore += 1;
            if (myPlayer == TankColors.Blue && usedWeapons.Count == 4)
            {
                iUsedAllWeaponsAndIWinARound = true;
            }
        }
        else if (!isRedDead)
        {
            redScore += 1;
            if (myPlayer == TankColors.Red && usedWeapons.Count == 4)
            {
                iUsedAllWeaponsAndIWinARound = true;
            }
        }

        // Reloading needs the match to be unfinished and at least two players connected. Resetting
        // the three flags lets Update detect and start the next round after GameScene loads again.
        if (!isMatchOver && connectedPlayers >= 2)
        {
            isRoundEnded = false;
            isRoundStarted = false;
            loadingScreenIsFound = false;
            PhotonNetwork.LoadLevel("GameScene");
        }
        else
        {
            QuitGame();
        }
    }

    public void QuitGame()
    {
        // SetWinner runs before leaving, and OnLeftRoom then picks the next scene.
        SetWinner();
        PhotonNetwork.LeaveRoom();
    }

	/// <summary>
	/// Photon callback after leaving the room: GameScene leads to GameOverScene, FriendsScene loads
	/// nothing, and any other scene leads to MenuScene.
	/// </summary>
	void OnLeftRoom () {
        if (SceneManager.GetActiveScene().name == "GameScene")
        {
            PhotonNetwork.LoadLevel("GameOverScene");
        }
        else
            if (SceneManager.GetActiveScene().name != "FriendsScene")
            {
                PhotonNetwork.LoadLevel("MenuScene");
            }
    }

    #region Send methods
    public void SendLabyrinthNumber(int selectedLabyrinth)
    {
        // AllBuffered stores the call, so clients that join later still receive the labyrinth
        // choice.
        photonView.RPC("sendLabyrinthNumberRPC", PhotonTargets.AllBuffered, selectedLabyrinth);
    }

    public void SendPlayerLoadSceneSuccesfully(int playerId)
    {
        photonView.RPC("sendPlayerLoadSceneSuccesfullyRPC", PhotonTargets.AllBuffered, playerId);
    }
    #endregion

    #region RPC methods
    [PunRPC]
    void sendLabyrinthNumberRPC(int selectedLabyrinth)
    {
        if (selectedLabyrinth >= 0)
            this.selectedLabyrinth = selectedLabyrinth;
    }

    [PunRPC]
    void sendPlayerLoadSceneSuccesfullyRPC(int playerID)
    {
        // Ready flags gate StartRound; these load flags only feed allPlayersAreLoaded.
        TankColors tankColor = colorsById[playerID];

        switch (tankColor)
        {
            case TankColors.Green:
                isGreenLoaded = true;
                MyDebug.Log("Green is loaded!");
                break;
            case TankColors.Blue:
                isBlueLoaded = true;
                MyDebug.Log("Blue is loaded!");
                break;
            case TankColors.Red:
                isRedLoaded = true;
                MyDebug.Log("Red is loaded!");
                break;
            default:
                break;
        }
    }
    #endregion

    public void SetPlayerReady(TankColors tankColor)
    {
        switch (tankColor)
        {
            case TankColors.Green:
                isGreenReady = true;
                MyDebug.Log("Green is ready!");
                break;
            case TankColors.Blue:
                isBlueReady = true;
                MyDebug.Log("Blue is ready!");
                break;
            case TankColors.Red:
                isRedReady = true;
                MyDebug.Log("Red is ready!");
                break;
            default:
                break;
        }
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Disconnects count only in GameScene, while a level is loading, or after the lobby has
        // started loading. The player name is matched against the colour names, and any other name
        // is ignored.
        if (SceneManager.GetActiveScene().name.Equals("GameScene") || Application.isLoadingLevel || lobbyStartToLoadGameScene)
        {
            switch (player.name)
            {
                case "Green":
                    isGreenDisconnected = true;
                    connectedPlayers--;
                    MyDebug.Log("Player Disconnected Green " + player.ID);
                    break;
                case "Blue":
                    isBlueDisconnected = true;
                    connectedPlayers--;
                    MyDebug.Log("Player Disconnected Blue " + player.ID);
                    break;
                case "Red":
                    isRedDisconnected = true;
                    connectedPlayers--;
                    MyDebug.Log("Player Disconnected Red " + player.ID);
                    break;
                default:
                    break;
            }
        }
    }

    //numai eu sunt de data asta in friendsScene
    public void SetPlayerRedDisconnectedFromFriendsScene()
    {
        // Marks red as gone and lowers the count locally, without sending any network message.
        isRedDisconnected = true;
        connectedPlayers--;
    }

    IEnumerator WaitAndUnallocateViewID(float duration, int viewID)
    {
        yield return new WaitForSeconds(duration);
        PhotonNetwork.UnAllocateViewID(viewID);
    }

    #region Getters
    public bool allPlayersAreLoaded
    {
        // True when every colour has either reported a load or disconnected.
        get { return (isGreenLoaded || isGreenDisconnected) && (isBlueLoaded || isBlueDisconnected) && (isRedLoaded || isRedDisconnected); }
    }

    public bool IsTankColorDisconnected(TankColors color)
    {
        switch (color)
        {
            case TankColors.Green:
                return isGreenDisconnected;
            case TankColors.Blue:
                return isBlueDisconnected;
            case TankColors.Red:
                return isRedDisconnected;
            default:
                // An unknown colour is treated as disconnected.
                return true;// not reached
        }
    }
    #endregion

    public void DestroyObjectByName(string objectName)
    {
        // Sent to All without buffering, so only clients in the room now run the destroy.
        photonView.RPC("DestroyObj", PhotonTargets.All, objectName);
    }

    [PunRPC]
    void DestroyObj(string objName)
    {
        // The lookup is by name, so the first active object with that name is the one destroyed.
        // GunsCreatorScript adds a counter to each crate's name.
        GameObject obj = GameObject.Find(objName);
        if (obj != null)
        {
            PhotonView view = obj.GetPhotonView();
            if (view != null)
            {
                // The view ID is read before Destroy so it can be released one second later.
                int viewID = view.viewID;
                Destroy(obj);

                StartCoroutine(WaitAndUnallocateViewID(1f, viewID));//pentru ca radar scriptul sa se inchida
            }
            else
            {
                Destroy(obj);
            }
            // Unity's Destroy takes effect at the end of the frame, so obj.name can still be read
            // here.
            MyDebug.Log("Destroyed " + obj.name);
        }
        else
        {
            MyDebug.Log(objName + "can't be destroyed , not found!");
        }
    }
}
