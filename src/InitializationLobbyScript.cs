/*
 * Runs the matchmaking lobby for three-player games. Start sets up the background and a new
 * persistent game manager, then checks the connection with AfterCheckConnection as the callback.
 * That callback joins a random room in an SQL lobby filtered by level, and
 * OnPhotonRandomJoinFailed creates a room when the join fails. Every player takes "Green", "Blue"
 * or "Red" as their Photon name, and OnJoinedRoom picks the first free one.
 * `GameManagerScript.instance.colorsById` maps player IDs to those colours; Update and
 * CleanUpDictionary keep it in line with the room each frame, grow each tank along its path and
 * load GameScene once three named players have finished arriving. Timeouts in Update send the
 * player back to the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitializationLobbyScript : Photon.MonoBehaviour
{
    [Header("Drag & Drop")]
    public Text waitingForOthersPlayersText;
    public GameObject background;
    public GameObject gameManagerPrefab;
    public GameObject tankGreen;
    public GameObject tankBlue;
    public GameObject tankRed;
    public GameObject backButton;
    public Text tankGreenText;
    public Text tankBlueText;
    public Text tankRedText;

    /// <summary>
    /// These flags mark which colour names are still unused; a player leaving frees a name again.
    /// </summary>
    private bool greenColorIsFree = true;
    private bool blueColorIsFree = true;
    private bool redColorIsFree = true;
    /// <summary>
    /// Set from the length of the player list in Update and compared with 1, 2 and 3.
    /// </summary>
    private float playersConnected;

    private GameObject gameManager;
    private AsyncOperation async;
    private PathFollow tankGreenPathFollow;
    private PathFollow tankBluePathFollow;
    private PathFollow tankRedPathFollow;
    /// <summary>
    /// Stays false until OnJoinedRoom has chosen a colour. Update runs the room logic only when it
    /// is true, and the timeouts only while it is false.
    /// </summary>
    private bool iAmJoinedToRoom;
    private bool updateAgain;
    /// <summary>
    /// Allows one full reconnect after a failed join call; a second failure returns to the menu.
    /// </summary>
    private bool iAlreadyTryToReconnectToAllServices;

    /// <summary>
    /// A flag is true once that tank's path progress reaches 1. The game starts only when all three
    /// flags are true.
    /// </summary>
    private bool greenEndAnimation;
    private bool blueEndAnimation;
    private bool redEndAnimation;

    private bool roomCreatedByMe;
    /// <summary>
    /// Time of room creation, used by the 6-second timeout in Update.
    /// </summary>
    private float roomCreatedByMeStartTime;

    float startTime;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        // The 12-second timeout in Update counts from this time.
        startTime = Time.time;
    }

    // Use this for initialization
    private void Start()
    {
        //FUNDAL
        string spriteResolution = Mathf.Min(Screen.width, Screen.height) > 750 ? string.Empty : "750";
        if (string.IsNullOrEmpty(spriteResolution))
        {
            background.transform.localScale = Vector3.one;
        }
        else
        {
            background.transform.localScale = new Vector3(1.534f, 1.534f, 1f);
        }

        // A screen whose shorter side is over 750 pixels, such as 1080x1920, loads
        // "BackgroundMainMenu" at scale 1. A 720x1280 screen loads "BackgroundMainMenu750" at
        // 1.534.
        background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Backgrounds/BackgroundMainMenu" + spriteResolution);

        // Any game manager left from an earlier match is destroyed at once, before the new one is
        // created.
        if (GameManagerScript.instance != null)
            DestroyImmediate(GameManagerScript.instance.gameObject);

        gameManager = Instantiate(gameManagerPrefab, Vector3.zero, Quaternion.identity);
        // The view ID is fixed so that the manager uses the same number on each client that runs
        // this scene.
        gameManager.GetPhotonView().viewID = 10;
        DontDestroyOnLoad(gameManager);

        tankGreenPathFollow = tankGreen.GetComponent<PathFollow>();
        tankBluePathFollow = tankBlue.GetComponent<PathFollow>();
        tankRedPathFollow = tankRed.GetComponent<PathFollow>();

        // A NoPhoton error left over from an earlier failure is cleared before the new check.
        if(ConnectionScript.ins.errorType == ErrorType.NoPhoton)
        {
            ConnectionScript.ins.errorType = ErrorType.None;
        }


        StartCoroutine(ConnectionScript.ins.CheckConnection(AfterCheckConnection, false));
    }

    public void BackToMenu()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // The manager was created by this scene with DontDestroyOnLoad, so leaving must destroy it
        // or it would carry into the menu.
        Destroy(gameManager);
        Application.targetFrameRate = 30;
        SceneManager.LoadScene("MenuScene");

        if (PhotonNetwork.room != null)
            PhotonNetwork.LeaveRoom();
    }

    string SqlLobbyFilter()
    {
        // The range is the player's level plus or minus 7, clamped to 1..30. Level 3 gives "C0 >=
        // 1 AND C0 <= 10"; level 28 gives 21..30. C0 is the level a room's creator stores in
        // OnPhotonRandomJoinFailed.
        int minCountLevel = UserData.ins.GetLevel() - 7;
        int maxCountLevel = UserData.ins.GetLevel() + 7;

        if (minCountLevel < 1)
            minCountLevel = 1;

        if (maxCountLevel > 30) //nu mai poti sa cauti niciun jucator cu nivelul peste 31 in lobby. the end.
            maxCountLevel = 30;

        return "C0 >= " + minCountLevel + " AND C0 <= " + maxCountLevel;
    }

    /// <summary>
    /// Called after the connection check, and again after a reconnect. It always returns true. Only
    /// errorType None tries to join; every other error stops the loading screen and returns to the
    /// menu.
    /// </summary>
    bool AfterCheckConnection()
    {
        ErrorType errorType = ConnectionScript.ins.errorType;
        MyDebug.Log("ERROR IN LOBBY IS -> " + errorType);

        if (errorType == ErrorType.None)
        {
            TypedLobby lobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
            MatchmakingMode matchmaking = MatchmakingMode.FillRoom;

            //join or create a room for connect to photon
            bool joinIsSucceded = PhotonNetwork.JoinRandomRoom(null, 3, matchmaking, lobby, SqlLobbyFilter());

            if (joinIsSucceded == false && iAlreadyTryToReconnectToAllServices)
            {
                MyDebug.Log("Nu ma mai reconectez la toate serviciile in lobby!");

                PhotonNetwork.LeaveRoom();
                LoadingScript.instance.StopLoadingLobby();
                ConnectionScript.ins.errorType = ErrorType.NoPhoton;
                BackToMenu();
            }
            else if (joinIsSucceded == false)
            {
                MyDebug.Log("Ma reconectez la toate serviciile in lobby!");
                iAlreadyTryToReconnectToAllServices = true;
                // The same method is passed as the callback, so the join is tried once more after
                // all services reconnect.
                StartCoroutine(ConnectionScript.ins.ReconnectToAllServices(AfterCheckConnection, false));
            }
        }
        else if (errorType == ErrorType.NoPhoton)
        {
            PhotonNetwork.LeaveRoom();
            LoadingScript.instance.StopLoadingLobby();
            ConnectionScript.ins.errorType = ErrorType.NoPhoton;
            BackToMenu();
        }
        else
        {
            LoadingScript.instance.StopLoadingLobby();
            BackToMenu();
        }

        return true;
    }

    /// <summary>
    /// Finds IDs in `colorsById` that belong to no current player. For each one it reverses that
    /// colour's tank along its path, frees the colour and removes the entry.
    /// </summary>
    void CleanUpDictionary(PhotonPlayer[] players)
    {
        int countPlayers = players.Length;
        // The keys are copied to a list because entries are removed inside the loop.
        List<int> colorsByIdList = new List<int>(GameManagerScript.instance.colorsById.Keys);

        foreach (int playersId in colorsByIdList)
        {
            bool isHere = false;
            for (int i = 0; i < countPlayers; i++)
            {
                if (players[i].ID == playersId)
                {
                    isHere = true;
                }
            }

            if (isHere == false)
            {
                TankColors oldTankColor = GameManagerScript.instance.colorsById[playersId];

                switch (oldTankColor)
                {
                    case TankColors.Green:
                        tankGreenPathFollow.ChangeDirection();
                        greenColorIsFree = true;
                        break;
                    case TankColors.Blue:
                        tankBluePathFollow.ChangeDirection();
                        blueColorIsFree = true;
                        break;
                    case TankColors.Red:
                        tankRedPathFollow.ChangeDirection();
                        redColorIsFree = true;
                        break;
                }

                GameManagerScript.instance.colorsById.Remove(playersId);
            }
        }
    }

    void SendNameLevelAndTank()
    {
        TankModel tankModel = (TankModel)UserData.SELECTED_TANK;
        // Keeps the part of the tank model's enum name before the first underscore, in upper case.
        string tank = tankModel.ToString().Split('_')[0].ToUpper();

        // The message is colour;username;tank;level;elo. The receiving RPC depends on this field
        // order.
        string dataToSend = PhotonNetwork.playerName + ';' + UserData.USERNAME.ToUpper() + ';' + tank + ';' + UserData.ins.GetLevel() + ';' + UserData.ins.GetElo();

        if (String.IsNullOrEmpty(UserData.USERNAME.ToUpper()))
        {
            PhotonNetwork.LeaveRoom();
            Application.Quit();
        }

        // AllBuffered means players who join later still get this message and can fill in this
        // player's panel.
        photonView.RPC("SendNameLevelAndTankRPC", PhotonTargets.AllBuffered, dataToSend);
    }

    [PunRPC]
    void SendNameLevelAndTankRPC(string data)
    {
        string[] splittedData = data.Split(';');

        float elo;
        int level;
        // A message with fewer than five fields, or a level or elo that does not parse, is dropped
        // without change.
        if (splittedData.Length < 5 || !float.TryParse(splittedData[4], out elo) || !int.TryParse(splittedData[3], out level))
            return;

        //update for elo, levels, etc
        if (splittedData[0] == "Green")
        {
            tankGreenText.text = "USER : " + splittedData[1] + "\n\nTANK : " + splittedData[2] + "\n\nLEVEL : " + splittedData[3];

            if (ManagerScript.ins.eloScores.ContainsKey(TankColors.Green)){
                ManagerScript.ins.eloScores[TankColors.Green] = elo;
            }
            else
            {
                ManagerScript.ins.eloScores.Add(TankColors.Green, elo);
            }

            if (ManagerScript.ins.playerLevels.ContainsKey(TankColors.Green))
            {
                ManagerScript.ins.playerLevels[TankColors.Green] = level;
            }
            else
            {
                ManagerScript.ins.playerLevels.Add(TankColors.Green, level);
            }

        }
        else if (splittedData[0] == "Blue")
        {
            tankBlueText.text = "USER : " + splittedData[1] + "\n\nTANK : " + splittedData[2] + "\n\nLEVEL : " + splittedData[3];

            if (ManagerScript.ins.eloScores.ContainsKey(TankColors.Blue))
            {
                ManagerScript.ins.eloScores[TankColors.Blue] = elo;
            }
            else
            {
                ManagerScript.ins.eloScores.Add(TankColors.Blue, elo);
            }

            if (ManagerScript.ins.playerLevels.ContainsKey(TankColors.Blue))
            {
                ManagerScript.ins.playerLevels[TankColors.Blue] = level;
            }
            else
            {
                ManagerScript.ins.playerLevels.Add(TankColors.Blue, level);
            }
        }
        else if (splittedData[0] == "Red")
        {
            tankRedText.text = "USER : " + splittedData[1] + "\n\nTANK : " + splittedData[2] + "\n\nLEVEL : " + splittedData[3];

            if (ManagerScript.ins.eloScores.ContainsKey(TankColors.Red))
            {
                ManagerScript.ins.eloScores[TankColors.Red] = elo;
            }
            else
            {
                ManagerScript.ins.eloScores.Add(TankColors.Red, elo);
            }

            if (ManagerScript.ins.playerLevels.ContainsKey(TankColors.Red))
            {
                ManagerScript.ins.playerLevels[TankColors.Red] = level;
            }
            else
            {
                ManagerScript.ins.playerLevels.Add(TankColors.Red, level);
            }
        }
    }

    private void OnJoinedRoom()
    {
        try
        {
            // A room that is full on arrival is hidden and closed at once, so no fourth player can
            // find it.
            if (PhotonNetwork.room.playerCount == 3)
            {
                PhotonNetwork.room.visible = false;
                PhotonNetwork.room.open = false;
            }

            MyDebug.Log("JOINED TO ROOM");

            bool checkIsEmpty = true;
            // If any other player is still named "Empty", the join is handled again shortly, since
            // names change only between frames. The flags are reset on every pass, and a player
            // met again keeps its one entry in colorsById.
            while (checkIsEmpty)
            {
                checkIsEmpty = false;
                greenColorIsFree = true;
                blueColorIsFree = true;
                redColorIsFree = true;

                PhotonPlayer[] players = PhotonNetwork.otherPlayers;
                foreach (PhotonPlayer aPlayer in players)
                {
                    MyDebug.Log("PLayer already connected = " + aPlayer.name);

                    switch (aPlayer.name)
                    {
                        case "Green":
                            greenColorIsFree = false;
                            // Players already in the room are shown at the end of their path at
                            // full size, with no arrival animation.
                            tankGreen.transform.position = tankGreenPathFollow.path.GetPoint(1);
                            tankGreen.transform.localScale = Vector3.one;
                            tankGreenPathFollow.progress = 1;
                            tankGreenPathFollow.StartFollowPath();
                            greenEndAnimation = true;
                            GameManagerScript.instance.colorsById[aPlayer.ID] = TankColors.Green;
                            break;
                        case "Blue":
                            blueColorIsFree = false;
                            tankBlue.transform.position = tankBluePathFollow.path.GetPoint(1);
                            tankBlue.transform.localScale = Vector3.one;
                            tankBluePathFollow.progress = 1;
                            tankBluePathFollow.StartFollowPath();
                            blueEndAnimation = true;
                            GameManagerScript.instance.colorsById[aPlayer.ID] = TankColors.Blue;
                            break;
                        case "Red":
                            redColorIsFree = false;
                            tankRed.transform.position = tankRedPathFollow.path.GetPoint(1);
                            tankRed.transform.localScale = Vector3.one;
                            tankRedPathFollow.progress = 1;
                            tankRedPathFollow.StartFollowPath();
                            redEndAnimation = true;
                            GameManagerScript.instance.colorsById[aPlayer.ID] = TankColors.Red;
                            break;
                        case "Empty":
                            checkIsEmpty = true;
                            break;
                    }

                }
                if (checkIsEmpty)
                {
                    // The whole join is handled again after 0.1 seconds; the return stops this
                    // pass from choosing a colour.
                    Invoke("OnJoinedRoom", 0.1f);
                    return;
                }
            }

            //add name
            if (greenColorIsFree)
            {
                PhotonNetwork.playerName = "Green";
                greenColorIsFree = false;
            }
            else if (blueColorIsFree)
            {
                PhotonNetwork.playerName = "Blue";
                blueColorIsFree = false;
            }
            else if (redColorIsFree)
            {
                PhotonNetwork.playerName = "Red";
                redColorIsFree = false;
            }

            SendNameLevelAndTank();

            LoadingScript.instance.StopLoadingLobby();
            backButton.SetActive(true);
            iAmJoinedToRoom = true;
        }
        catch (Exception)
        {
            BackToMenu();
        }
    }

    private void OnPhotonRandomJoinFailed()
    {
        MyDebug.Log("JOIN RANDOM FAILED SO -> CREATE ROOM");

        // C0 and roomTimeStamp are listed as lobby properties, so other players' SQL filters can
        // match C0 against their level range.
        Hashtable roomProp = new Hashtable { { "C0", UserData.ins.GetLevel() }, { "roomTimeStamp", PhotonNetwork.time } };
        string[] roomPropInLobby = { "C0", "roomTimeStamp" };
        RoomOptions roomOptions = new RoomOptions() { IsVisible = true, MaxPlayers = 3, IsOpen = true, CustomRoomProperties = roomProp, CustomRoomPropertiesForLobby = roomPropInLobby };

        TypedLobby lobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
        bool createRoomSuccess = PhotonNetwork.CreateRoom(null, roomOptions, lobby);
        if (createRoomSuccess)
        {
            roomCreatedByMe = true;
            roomCreatedByMeStartTime = Time.time;
            MyDebug.Log("ROOM CREATE SUCCES");
        }
        else
        {
            MyDebug.Log("ROOM CREATE FAILED - TRY TO JOIN AGAIN");
            // When the room cannot be created, a random join is tried again with no level filter.
            PhotonNetwork.JoinRandomRoom();
        }
    }

    private void OnFailedToConnectToPhoton()
    {
        MyDebug.Log("Failed To Connect To Photon in lobby!");
        BackToMenu();
    }

    private void OnDisconnectedFromPhoton()
    {
        MyDebug.Log("Disconnected from Photon in lobby");
        BackToMenu();
    }

    private void Update()
    {
        // If no colour has been chosen within 12 seconds of Awake, the player leaves and returns
        // to the menu with a NoPhoton error.
        if (iAmJoinedToRoom == false && Time.time - startTime > 12)
        {
            PhotonNetwork.LeaveRoom();
            LoadingScript.instance.StopLoadingLobby();
            ConnectionScript.ins.errorType = ErrorType.NoPhoton;
            MyDebug.Log("Au trecut mai mult de 12 secunde de cand am intrat in lobby!");
            BackToMenu();
        }

        // A room this client created but never finished joining within 6 seconds is treated the
        // same way.
        if (roomCreatedByMe && iAmJoinedToRoom == false && Time.time - roomCreatedByMeStartTime > 6)
        {
            PhotonNetwork.LeaveRoom();
            LoadingScript.instance.StopLoadingLobby();
            ConnectionScript.ins.errorType = ErrorType.NoPhoton;
            MyDebug.Log("Au trecut mai mult de 6 secunde de cand am intrat in lobby!");
            BackToMenu();
        }

        if (iAmJoinedToRoom)
        {
            // Tank scale follows path progress, so each tank grows from 0 to full size as it
            // moves. Progress 1 or more counts as arrived.
            float size = tankGreenPathFollow.getProgress();
            tankGreen.transform.localScale = new Vector3(size, size, size);
            greenEndAnimation = size >= 1f;

            size = tankBluePathFollow.getProgress();
            tankBlue.transform.localScale = new Vector3(size, size, size);
            blueEndAnimation = size >= 1f;

            size = tankRedPathFollow.getProgress();
            tankRed.transform.localScale = new Vector3(size, size, size);
            redEndAnimation = size >= 1f;

            PhotonPlayer[] players = PhotonNetwork.playerList;
            playersConnected = players.Length;
            // Departed players are removed before new ones are added below, so a freed colour can
            // be taken again in this frame.
            CleanUpDictionary(players);

            if (playersConnected == 3)
            {
                PhotonNetwork.room.visible = false;
                PhotonNetwork.room.open = false;
                waitingForOthersPlayersText.text = "GAME WILL START NOW !";
            }
            else if (playersConnected == 2)
            {
                waitingForOthersPlayersText.text = "WAITING FOR ANOTHER PLAYER !";
            }
            else if (playersConnected == 1)
            {
                waitingForOthersPlayersText.text = "WAITING FOR 2 OTHER PLAYERS !";
            }

            updateAgain = false;
            foreach (PhotonPlayer aPlayer in players)
            {
                switch (aPlayer.name)
                {
                    case "Green":
                        // A player is new only if their ID has no entry yet. The tank restarts
                        // from the path's start point at scale 0.
                        if (GameManagerScript.instance.colorsById.ContainsKey(aPlayer.ID) == false)
                        {
                            GameManagerScript.instance.colorsById.Add(aPlayer.ID, TankColors.Green);
                            tankGreen.transform.position = tankGreenPathFollow.path.GetPoint(0);
                            tankGreen.transform.localScale = Vector3.zero;
                            tankGreenPathFollow.ResetPathForLobby();
                            tankGreenPathFollow.StartFollowPath();
                        }
                        break;
                    case "Blue":
                        if (GameManagerScript.instance.colorsById.ContainsKey(aPlayer.ID) == false)
                        {
                            GameManagerScript.instance.colorsById.Add(aPlayer.ID, TankColors.Blue);
                            tankBlue.transform.position = tankBluePathFollow.path.GetPoint(0);
                            tankBlue.transform.localScale = Vector3.zero;
                            tankBluePathFollow.ResetPathForLobby();
                            tankBluePathFollow.StartFollowPath();
                        }
                        break;
                    case "Red":
                        if (GameManagerScript.instance.colorsById.ContainsKey(aPlayer.ID) == false)
                        {
                            GameManagerScript.instance.colorsById.Add(aPlayer.ID, TankColors.Red);
                            tankRed.transform.position = tankRedPathFollow.path.GetPoint(0);
                            tankRed.transform.localScale = Vector3.zero;
                            tankRedPathFollow.ResetPathForLobby();
                            tankRedPathFollow.StartFollowPath();
                        }
                        break;
                    case "Empty":
                        // A player still named "Empty" has not chosen a colour yet, and the game
                        // cannot start this frame.
                        updateAgain = true;
                        break;
                }

            }

            // The game starts only when three players are present, all three are named, and all
            // three tank animations have finished.
            if (updateAgain == false && playersConnected == 3)
            {
                PhotonNetwork.room.visible = false;
                PhotonNetwork.room.open = false;

                if (greenEndAnimation && blueEndAnimation && redEndAnimation)
                {
                    // Send rates are raised to 100 for the match, and the manager flag is set
                    // before the level starts to load.
                    PhotonNetwork.sendRate = 100;
                    PhotonNetwork.sendRateOnSerialize = 100;
                    GameManagerScript.instance.lobbyStartToLoadGameScene = true;
                    PhotonNetwork.LoadLevel("GameScene");
                }
            }
        }
    }

}
