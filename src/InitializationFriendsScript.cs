/*
 * Runs the friends screen. On start it checks the chat client and returns to the menu if it is
 * missing or disconnected. It then builds scrollable lists of friends, friend requests and game
 * invitations from the shared lists on FriendInvitationScript, and spawns one persistent
 * GameManagerScript object. Accepting an invitation or pressing play joins or creates a Photon
 * room named after a username. OnJoinedRoom takes the first free tank colour as the player name
 * and broadcasts name, tank and level by buffered RPC. Update then maps each player ID to a colour
 * in colorsById and loads the game scene once the room is full and no one is still named "Empty".
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

using System.Collections.Generic;

using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

public class InitializationFriendsScript : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other scripts can reach this screen; the most recent Awake wins.
	/// </summary>
	public static InitializationFriendsScript instance = null;

	/// <summary>
	/// Set by other scripts before this scene loads; Start reads and clears them to open the
	/// invitations or requests tab instead of the friends tab.
	/// </summary>
	public static bool invitationPopupPressed = false;
	public static bool youHaveFriendRequestButtonPressed = false;

	/// <summary>
	/// Room size used by PlayWithFriends. OneFriendOrTwo sets it, and OnJoinedRoom overwrites it
	/// with the joined room's maxPlayers.
	/// </summary>
	private byte myRoomPlayers = 3;
    /// <summary>
    /// Colour availability. OnJoinedRoom rebuilds these from the other players' names, and
    /// CleanUpDictionary frees a colour when its player leaves.
    /// </summary>
    private bool greenColorIsFree = true;
	private bool blueColorIsFree = true;
	private bool redColorIsFree = true;

	/// <summary>
	/// Whether each tab button sits in its shifted "open" position. ButtonPressed moves a button
	/// only when this state changes, so a button is never shifted twice. The friends tab starts
	/// open, which matches the default group.
	/// </summary>
	private bool friendsButtonIsOpen = true;
	private bool friendRequestsButtonIsOpen = false;
    private bool addFriendsButtonIsOpen = false;
    private bool invitationsButtonIsOpen = false;

	/// <summary>
	/// Lets OnLeftRoom restore the pre-room layout only after a user-chosen exit, not after being
	/// kicked or switching rooms.
	/// </summary>
	private bool iPressedExitFromThisRoom = false;

    public GameObject background;

	/// <summary>
	/// Every list panel uses height = (lineHeight + spacing) * n - spacing. For example, lineHeight
	/// 100, spacing 10 and 3 lines give 330 - 10 = 320.
	/// </summary>
	public float panelRectWidth;
	public float lineHeight;
	public float spacing;

	public Text invitesCount;
	public Text friendsRequestCountText;
	public Text tankGreenText;
	public Text tankBlueText;
	public Text tankRedText;

	public Button friendButton;
	public Button friendRequestButton;
	public Button addFriendsButton;
	public Button invitationsButton;
	public Button searchButton;

	public InputField inputField;

	public GameObject gameManagerPrefab;
	public GameObject friendsGroup;
	public GameObject friendRequestGroup;
	public GameObject addFriendGroup;
	public GameObject invitationsGroup;
	public GameObject youHaveNoFriendsText;
	public GameObject youHaveNoFriendsRequest;
	public GameObject inviteButton;
	public GameObject oneOrTowFriendGameObject;

	public GameObject friendLinePrefab;
	public GameObject inviteLinePrefab;
	public GameObject playerLinePrefab;

	public GameObject tankGreen;
	public GameObject tankBlue;
	public GameObject tankRed;
	public GameObject youAreAlreadyInARoom;

    public Transform friendsPanel;
	public Transform friendRequestsPanel;
	public Transform searchUsersPanel;
	public Transform invitationsPanel;

	public GameObject inviteToPlay;

	/// <summary>
	/// All three are keyed by the upper-cased user name, so lookups must upper-case too;
	/// Dictionary.Add throws if the same name is added twice.
	/// </summary>
	public Dictionary<string, GameObject> invitationLinesGameObjects;
	public Dictionary<string, FriendLineScript> friendsLineScripts;
	public Dictionary<string, GameObject> friendsLines;

	/// <summary>
	/// True from the end of OnJoinedRoom until OnLeftRoom; it gates the per-frame room checks in
	/// Update.
	/// </summary>
	private bool iAmJoinedToRoom;

	private float playersConnected;

	/// <summary>
	/// Set in Update when any player is still named "Empty", which holds back the game start.
	/// </summary>
	private bool updateAgain;

	/// <summary>
	/// Room to join after the current room has been left; OnConnectedToMaster uses it once and
	/// clears it.
	/// </summary>
	private string roomToConnectAfterLeaveAnother;

	/// <summary>
	/// Friends picked on this screen. They are sent invitations and those invitations are withdrawn
	/// on back, exit or game start.
	/// </summary>
	private List<string> invitedFriends;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// If the smaller screen side is over 750, the default sprite is used at scale 1; otherwise
		// the "750" variant is loaded and scaled by 1.534. For example, 720x1280 gives min 720,
		// which loads "BackgroundGameOver750".
		string optionalSize = (Mathf.Min(Screen.width, Screen.height) > 750) ? string.Empty : "750";

		if (string.IsNullOrEmpty(optionalSize))
		{
			background.transform.localScale = Vector3.one;
		}
		else
		{
			background.transform.localScale = new Vector3(1.534f, 1.534f, 1f);
		}

		background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Backgrounds/BackgroundGameOver" + optionalSize);

		// A missing or disconnected chat client means friend data cannot be trusted, so the screen
		// returns to the menu without setting up.
		if (FriendInvitationScript.instance.chatClient != null)
		{
			if (FriendInvitationScript.instance.chatClient.State.Equals(ChatState.Disconnected))
			{
				ConnectionScript.ins.errorType = ErrorType.NoPhoton;
				BackToMenu();
				return;
			}
		}
		else
		{
			ConnectionScript.ins.errorType = ErrorType.NoPhoton;
			BackToMenu();
			return;
		}

		// These collections exist only once the chat check has passed, which is why BackToMenu
		// tests invitedFriends for null.
		invitedFriends = new List<string>();
		this.friendsLines = new Dictionary<string, GameObject>();
		this.friendsLineScripts = new Dictionary<string, FriendLineScript>();
		invitationLinesGameObjects = new Dictionary<string, GameObject>();

		int allFriendsCount = FriendInvitationScript.instance.friends.Count;
		// The panel is sized for every friend up front, and the online and offline loops below
		// fill it.
		friendsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * allFriendsCount - spacing);

		// Online friends are added first so they sit at the top, and only their lines get
		// ChangeStatusTo(true). A name present in both lists would throw on the second Add.
		foreach(string friendNameOnline in FriendInvitationScript.instance.friendsOnline)
		{
			GameObject newFriend = Instantiate(friendLinePrefab);
			
			newFriend.transform.SetParent(friendsPanel);
			newFriend.transform.localScale = Vector3.one;
			
			this.friendsLines.Add(friendNameOnline.ToUpper(), newFriend);
			FriendLineScript friendLineScript = newFriend.GetComponent<FriendLineScript>();
			friendLineScript.friendName.text = friendNameOnline.ToUpper();
			this.friendsLineScripts.Add(friendNameOnline.ToUpper(), friendLineScript);
			friendLineScript.ChangeStatusTo(true);
		}

		foreach (string friendNameOffline in FriendInvitationScript.instance.friendsOffline)
		{
			GameObject newFriend = Instantiate(friendLinePrefab);
            
			newFriend.transform.SetParent(friendsPanel);
			newFriend.transform.localScale = Vector3.one;
            
			this.friendsLines.Add(friendNameOffline.ToUpper(), newFriend);
			FriendLineScript friendLineScript = newFriend.GetComponent<FriendLineScript>();
			friendLineScript.friendName.text = friendNameOffline.ToUpper();
			this.friendsLineScripts.Add(friendNameOffline.ToUpper(), friendLineScript);
		}
		// A vertical normalized position of 1 scrolls the list to its top.
		friendsPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;

		int friendsRequestCount = FriendInvitationScript.instance.friendsRequest.Count;
		// Start sizes the request panel once here, so AddFriendRequestFrom is called without
		// resizePanel.
		friendRequestsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * friendsRequestCount - spacing);
		foreach (string request in FriendInvitationScript.instance.friendsRequest)
		{
			AddFriendRequestFrom(request);
		}
		friendRequestsPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
		
		friendsRequestCountText.enabled = friendsRequestCount > 0;

		// The whole shared list is passed; AddInvitationFrom also reads its count from that same
		// list.
		AddInvitationFrom(FriendInvitationScript.instance.friendsInvitations);

		// Any earlier game manager is destroyed so that only one persists across scene loads. Its
		// view ID is set before anything uses it.
		if (GameManagerScript.instance != null)
		{
			Destroy(GameManagerScript.instance.gameObject);
		}
		GameObject newGameManager = Instantiate(gameManagerPrefab, Vector3.zero, Quaternion.identity);
		newGameManager.GetPhotonView().viewID = 10;
		DontDestroyOnLoad(newGameManager);

		// Only one popup flag is honoured, and the empty-state texts below are set only on the
		// default tab path.
		if (invitationPopupPressed)
		{
			invitationPopupPressed = false;
			ButtonPressed(3);
		}
		else if (youHaveFriendRequestButtonPressed)
		{
			youHaveFriendRequestButtonPressed = false;
			ButtonPressed(1);
		}
		else
		{
			// With no friends, the room size is reset to 3 and the room-size chooser and invite
			// button are hidden.
			if (allFriendsCount == 0)
			{
				youHaveNoFriendsText.SetActive(true);
				OneFriendOrTwo(3);
				oneOrTowFriendGameObject.SetActive(false);
				inviteButton.SetActive(false);
			}

			if (friendsRequestCount == 0)
			{
				youHaveNoFriendsRequest.SetActive(true);
			}
		}

		// The connection check runs as a coroutine and reports through AfterCheckConnection.
		StartCoroutine(ConnectionScript.ins.CheckConnection(AfterCheckConnection));
	}

	public void AddFriendRequestFrom(string user, bool resizePanel = false)
	{
        // An empty name makes no line. Each line uses child 0 for the name and child 1 for the
        // accept button.
        if (user == string.Empty) return;

        youHaveNoFriendsRequest.SetActive(false);

        GameObject newUserRequest = Instantiate(playerLinePrefab);
        newUserRequest.transform.SetParent(friendRequestsPanel);
        newUserRequest.transform.localScale = Vector3.one;
        newUserRequest.transform.GetChild(0).GetComponent<Text>().text = user;

        newUserRequest.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            // The lambda captures user and newUserRequest for this line. Only a successful
            // database accept changes state; the other results are only logged and the line stays.
            string result = DatabaseConnectionScript.ins.AcceptFriendRequestFrom(user);
            switch (result)
            {
                case DBCon.succes:
                    MyDebug.Log("I ACCEPTED FRIEND REQUEST");

                    if (!FriendInvitationScript.instance.friends.Contains(user))
                    {
                        FriendInvitationScript.instance.friends.Add(user);
                    }

                    // A friend newly added to friendsStatus is given status 0 and placed in the
                    // offline list in upper case, matching the keys used for lines.
                    if(!FriendInvitationScript.instance.friendsStatus.ContainsKey(user))
                    {
                        FriendInvitationScript.instance.friendsStatus.Add(user, 0);
                        FriendInvitationScript.instance.friendsOffline.Add(user.ToUpper());
                    }

                    FriendInvitationScript.instance.friendsRequest.Remove(user);
                    // The count is taken after the removal. For example, with 2 requests,
                    // accepting one leaves 1, so the request panel becomes (lineHeight + spacing)
                    // * 1 - spacing = lineHeight high.
                    int friendsRequestCount = FriendInvitationScript.instance.friendsRequest.Count;

                    if (friendsRequestCount == 0)
                    {
                        youHaveNoFriendsRequest.SetActive(true);
                        this.friendsRequestCountText.enabled = false;
                    }

                    float height = friendsPanel.GetComponent<RectTransform>().sizeDelta.y;
                    // The friends panel grows by exactly one line for the new friend line, which
                    // is inserted at the top.
                    friendsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, height + lineHeight + spacing);
                    friendRequestsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * friendsRequestCount - spacing);

                    friendsRequestCountText.text = "" + friendsRequestCount;

                    youHaveNoFriendsText.SetActive(false);

                    Destroy(newUserRequest);

                    GameObject newFriend = Instantiate(friendLinePrefab);
                    newFriend.transform.SetParent(friendsPanel);
                    newFriend.transform.localScale = Vector3.one;
                    newFriend.transform.SetAsFirstSibling();
                    FriendLineScript friendLineScript = newFriend.GetComponent<FriendLineScript>();
                    friendLineScript.friendName.text = user.ToUpper();
                    this.friendsLineScripts.Add(user.ToUpper(), friendLineScript);
                    this.friendsLines.Add(user.ToUpper(), newFriend);

                    // The accepted user is registered with the chat client and sent a private
                    // message with a fixed code.
                    FriendInvitationScript.instance.chatClient.AddFriends(new string[] { user });

                    FriendInvitationScript.instance.chatClient.SendPrivateMessage(user, "#3");

                    break;
                case DBCon.error:
                    MyDebug.Log("I ACCEPTED FRIEND REQUEST -> ERROR");
                    break;
                case DBCon.noRowsAffected:
                    MyDebug.Log("I ACCEPTED FRIEND REQUEST -> NO ROWS AFFECTED");
                    break;
                case DBCon.connectionTimeOut:
                    MyDebug.Log("I ACCEPTED FRIEND REQUEST -> CONNECTION TIME OUT");
                    break;
            }
        });

        newUserRequest.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "ACCEPT";

        // The badge shows friendsRequest.Count, so it includes this line only if the caller has
        // already put the user in that list. When the count is zero, the badge is left as it is.
        int requestsCount = FriendInvitationScript.instance.friendsRequest.Count;

		if (resizePanel)
		{
			friendRequestsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * requestsCount - spacing);
		}

        if (requestsCount > 0)
        {
            youHaveNoFriendsRequest.SetActive(false);
            friendsRequestCountText.text = "" + requestsCount;
            friendsRequestCountText.enabled = true;
        }
    }

    /// <summary>
    /// Grows the friends panel by one line and puts the new line at the top, without setting an
    /// online status. Adding a name that already has a line throws on the dictionary Add.
    /// </summary>
    public void AddNewFriend(string newFriend)
	{
		float height = friendsPanel.GetComponent<RectTransform>().sizeDelta.y;
		friendsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, height + lineHeight + spacing);

		GameObject newFriendLine = Instantiate(friendLinePrefab);
		newFriendLine.transform.SetParent(friendsPanel);
		newFriendLine.transform.localScale = Vector3.one;
		newFriendLine.transform.SetAsFirstSibling();
		FriendLineScript newFriendLineScript = newFriendLine.GetComponent<FriendLineScript>();
		newFriendLineScript.friendName.text = newFriend.ToUpper();
		this.friendsLineScripts.Add(newFriend.ToUpper(), newFriendLineScript);
		this.friendsLines.Add(newFriend.ToUpper(), newFriendLine);

		youHaveNoFriendsText.SetActive(false);
	}
	
	/// <summary>
	/// Callback for the connection check: any error returns to the menu. It returns true whatever
	/// the outcome.
	/// </summary>
	private bool AfterCheckConnection()
	{
		if(ConnectionScript.ins.errorType != ErrorType.NoErrors)
		{
			BackToMenu();
		}

		return true;
	}

	/// <summary>
	/// Keeps the input upper-cased and enables search only from 2 characters, the same minimum
	/// SearchPlayers checks.
	/// </summary>
	public void UpperCaseUserName()
	{
		inputField.text = inputField.text.ToUpper();
		if (inputField.text.Length < 2)
		{
			searchButton.interactable = false;
		}
		else
		{
			searchButton.interactable = true;
		}
	}

	/// <summary>
	/// Steps run in this order: withdraw invitations, request the menu scene, kick the others from
	/// this player's own room, then leave. SceneManager.LoadScene finishes only at the end of the
	/// frame, so the RPC and LeaveRoom still run from this scene.
	/// </summary>
	public void BackToMenu()
    {
		SoundsScript.instance.PlaySound(SoundType.Click);

		if(GameManagerScript.instance  != null) Destroy(GameManagerScript.instance.gameObject);
		
		Application.targetFrameRate = 30;
		
		if (invitedFriends != null && invitedFriends.Count > 0)
		{
			FriendInvitationScript.instance.RemoveMyInvitationToFriend(invitedFriends);
		} 

		SceneManager.LoadScene("MenuScene");

		DisconnectedOtherPlayersFromMyRoom();

		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.LeaveRoom();
		}
	}

	/// <summary>
	/// b values 0 to 3 select the friends, requests, add-friend and invitations groups; any other
	/// value keeps the defaults and shows friends. For example, going from friends to 1 moves the
	/// friends button 75 right and the requests button 75 left.
	/// </summary>
	public void ButtonPressed(int b)
	{	
		bool friendsGroupState = true;
		bool friendRequestGroupState = false;
		bool addFriendGroupState = false ;
        bool invitationsGroupState = false;

        switch (b)
		{
			case 0:
				friendsGroupState = true;
				friendRequestGroupState = false;
				addFriendGroupState = false;
                invitationsGroupState = false;
                break;
			case 1:
				friendsGroupState = false;
				friendRequestGroupState = true;
				addFriendGroupState = false;
                invitationsGroupState = false;
                break;
			case 2:
				friendsGroupState = false;
				friendRequestGroupState = false;
				addFriendGroupState = true;
                invitationsGroupState = false;
                break;
            case 3:
                friendsGroupState = false;
                friendRequestGroupState = false;
                addFriendGroupState = false;
                invitationsGroupState = true;
                break;
        }

		friendsGroup.SetActive(friendsGroupState);
		friendRequestGroup.SetActive(friendRequestGroupState);
		addFriendGroup.SetActive(addFriendGroupState);
        invitationsGroup.SetActive(invitationsGroupState);


        if (!friendsButtonIsOpen && friendsGroupState)
		{
			friendButton.transform.localPosition += Vector3.left * 75;
			friendsButtonIsOpen = true;
		}
		else if (friendsButtonIsOpen && !friendsGroupState)
		{
			friendButton.transform.localPosition += Vector3.right * 75;
			friendsButtonIsOpen = false;
		}

		if (!friendRequestsButtonIsOpen && friendRequestGroupState)
		{
			friendRequestButton.transform.localPosition += Vector3.left * 75;
			friendRequestsButtonIsOpen = true;
		}
		else if (friendRequestsButtonIsOpen && !friendRequestGroupState)
		{
			friendRequestButton.transform.localPosition += Vector3.right * 75;
			friendRequestsButtonIsOpen = false;
		}

		if (!addFriendsButtonIsOpen && addFriendGroupState)
		{
			addFriendsButton.transform.localPosition += Vector3.left * 75;
			addFriendsButtonIsOpen = true;
		}
		else if (addFriendsButtonIsOpen && !addFriendGroupState)
		{
			addFriendsButton.transform.localPosition += Vector3.right * 75;
			addFriendsButtonIsOpen = false;
		}

        if (!invitationsButtonIsOpen && invitationsGroupState)
        {
            invitationsButton.transform.localPosition += Vector3.left * 75;
            invitationsButtonIsOpen = true;
        }
        else if (invitationsButtonIsOpen && !invitationsGroupState)
        {
            invitationsButton.transform.localPosition += Vector3.right * 75;
            invitationsButtonIsOpen = false;
        }
    }

	/// <summary>
	/// Inside a room, this player's own room is emptied of others, the room is left and invitations
	/// are withdrawn; OnLeftRoom then restores the layout because of the flag. Outside a room, the
	/// same layout is applied at once.
	/// </summary>
	public void ExitFromThisRoom()
	{
        iPressedExitFromThisRoom = true;

        if (PhotonNetwork.room != null)
        {
			DisconnectedOtherPlayersFromMyRoom();

            PhotonNetwork.LeaveRoom();

            if (invitedFriends != null && invitedFriends.Count > 0)
            {
                FriendInvitationScript.instance.RemoveMyInvitationToFriend(invitedFriends);
            }
        }
        else
        {
            youAreAlreadyInARoom.SetActive(false);
            oneOrTowFriendGameObject.SetActive(true);
            inviteButton.SetActive(false);
            friendsPanel.parent.gameObject.SetActive(false);
        }
    }

	#region Add Friend Group Controll

	/// <summary>
	/// Needs at least 2 characters. A null result from the database leaves the previous results in
	/// place.
	/// </summary>
	public void SearchPlayers()
	{
        if (!string.IsNullOrEmpty(inputField.text))
        {
			if(inputField.text.Length < 2)
			{
				return;
			}

			string[] users = DatabaseConnectionScript.ins.SearchPlayers(inputField.text.ToUpper());

			if (users != null)
			{
				users = CleanFoundUsers(users);

				// Destroy takes effect at the end of the frame, so childCount and GetChild(j) stay
				// valid while this loop runs.
				for (int i = searchUsersPanel.childCount, j = 0; j < i; j++)
				{
					Destroy(searchUsersPanel.GetChild(j).gameObject);
				}

				int usersCount = 0;

				foreach (string user in users)
				{
					// Empty names are skipped and not counted, and the count drives the panel
					// height.
					if (user == string.Empty) continue;

					usersCount++;

                    GameObject newUser = Instantiate(playerLinePrefab);
                    newUser.transform.SetParent(searchUsersPanel);
                    newUser.transform.localScale = Vector3.one;
                    newUser.transform.GetChild(0).GetComponent<Text>().text = user;

                    newUser.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => 
					{ 
						// Only success changes anything: the panel shrinks by one line, the line
						// is removed and the user gets a private message with a fixed code. On
						// other results the line stays.
						string result = DatabaseConnectionScript.ins.SendFriendRequestTo(user);
						switch (result)
						{
							case DBCon.succes:
								Vector2 v2 = searchUsersPanel.GetComponent<RectTransform>().sizeDelta;
								searchUsersPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(v2.x, v2.y - lineHeight - spacing);
								Destroy(newUser);

								FriendInvitationScript.instance.chatClient.SendPrivateMessage(user, "#4");
								break;
							case DBCon.error:
								
								break;
							case DBCon.noRowsAffected:
								
								break;
							case DBCon.connectionTimeOut:
								
								break;
						}
					});
                }

				searchUsersPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * usersCount - spacing);
                searchUsersPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;

                // Scrolling is enabled only for more than 5 entries. Empty entries, which made no
                // line, still count in users.Length.
                if (users.Length > 5)
                {
                    searchUsersPanel.parent.GetComponent<ScrollRect>().vertical = true;
                }
                else
                {
					searchUsersPanel.parent.GetComponent<ScrollRect>().vertical = false;
				}
            }
        }
	}

	/// <summary>
	/// Drops every found name that matches a current friend, ignoring case, and keeps the original
	/// order. For example, ["AAA","BBB"] with friend "bbb" gives ["AAA"].
	/// </summary>
	private string[] CleanFoundUsers(string[] users)
	{
        List<string> finalUsers = new List<string>();

        foreach (string u in users)
		{
			bool exist = false;

			foreach(string f in FriendInvitationScript.instance.friends)
			{
				if(u.ToUpper() == f.ToUpper())
				{
					exist = true;
					break;
				}
			}

			if(!exist)
			{
				finalUsers.Add(u);
			}

        }

		return finalUsers.ToArray();
	}

	#endregion

	#region Invitations Group Controll

	/// <summary>
	/// Creates an open but hidden room named after the username, sized by myRoomPlayers;
	/// invitations are sent from OnJoinedRoom. If the request fails while already in that room, the
	/// friends are invited directly.
	/// </summary>
	public void PlayWithFriends()
	{
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.IsOpen = true;
		roomOptions.IsVisible = false;
		roomOptions.MaxPlayers = myRoomPlayers;

		bool roomCreate = PhotonNetwork.CreateRoom(UserData.USERNAME, roomOptions, TypedLobby.Default);
		
		if (roomCreate)
		{
			MyDebug.Log("ROOM CREATE SUCCES ");
		}
		else
		{
			MyDebug.Log("ROOM CREATE FAILED");

			if(PhotonNetwork.room != null && PhotonNetwork.room.name == UserData.USERNAME)
			{
				MyDebug.Log("DEJA ESTI IN CAMERA BAH");
				FriendInvitationScript.instance.InviteFriendsToJoinRoom(UserData.USERNAME, invitedFriends);
			}
		}
    }

    /// <summary>
    /// The value is cast to byte and used as the room's maximum player count, for example 2 or 3.
    /// </summary>
    public void OneFriendOrTwo(int _p)
	{
		myRoomPlayers = (byte)_p;
	}

	public void AddInvitationFrom(List<string> users)
	{
		// The badge and panel height come from friendsInvitations, not from users, so they are
		// right only when users is that list or already part of it.
		int invitations = FriendInvitationScript.instance.friendsInvitations.Count;

		if (invitations == 0)
		{
			invitesCount.enabled = false;
		}
		else 
		{
			invitesCount.text = "" + invitations;
			invitesCount.enabled = true;
		}

		invitationsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * invitations - spacing);
		
		// Each invitation line has the name in child 0, accept in child 1 and reject in child 2,
		// and is keyed by the upper-cased name.
		foreach(string user in users)
		{   
			GameObject newInvitation = Instantiate(inviteLinePrefab);
			newInvitation.transform.SetParent(invitationsPanel);
			newInvitation.transform.localScale = Vector3.one;
            newInvitation.transform.GetChild(0).GetComponent<Text>().text = user.ToUpper();

            newInvitation.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
				// Accepting first empties this player's own room of others. Outside a room, it
				// joins the room named after the inviter. Inside a room, it hides the tank
				// display, leaves, and stores the room for OnConnectedToMaster.
				DisconnectedOtherPlayersFromMyRoom();

				if (PhotonNetwork.room == null)
				{
					bool joinRoom = PhotonNetwork.JoinRoom(user);
					MyDebug.Log("ACCEPT INVITATION -> " + joinRoom);

					// If the join request fails, all services are reconnected before one retry. A
					// failed retry, or a NoPhoton error from the reconnect, sends the player back
					// to the menu.
					if(!joinRoom)
					{
						MyDebug.Log("Ma reconectez la toate serviciile in friends!");
						StartCoroutine(ConnectionScript.ins.ReconnectToAllServices(() =>
						{
							ErrorType errorType = ConnectionScript.ins.errorType;

							if (errorType == ErrorType.NoErrors)
							{
								bool joinRoom2 = PhotonNetwork.JoinRoom(user);
								if (!joinRoom2)
								{
									MyDebug.Log("Ceva nu e bine");
									ConnectionScript.ins.errorType = ErrorType.NoDatabaseConnection;
									PhotonNetwork.LeaveRoom();
									BackToMenu();
								}
							}
							else if (errorType == ErrorType.NoPhoton)
							{
								MyDebug.Log("Nu ma mai reconectez la toate serviciile in friends!");
								PhotonNetwork.LeaveRoom();
								BackToMenu();
							}
							return true;
						}, true));
					}
				}
				else
				{
					tankGreen.SetActive(false);
					tankBlue.SetActive(false);
					tankRed.SetActive(false);

					tankGreenText.gameObject.SetActive(false);
					tankBlueText.gameObject.SetActive(false);
					tankRedText.gameObject.SetActive(false);

					PhotonNetwork.LeaveRoom();
					roomToConnectAfterLeaveAnother = user;
				}

				// The shared list is updated before RemoveInvitationFrom, so that method recounts
				// without this invitation.
				FriendInvitationScript.instance.friendsInvitations.Remove(user);
				RemoveInvitationFrom(user);
				
			});

            newInvitation.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
				FriendInvitationScript.instance.friendsInvitations.Remove(user);
				// Same as accept's cleanup, but flagged as a rejection when passed to
				// FriendInvitationScript.
				RemoveInvitationFrom(user, true);
			});

			invitationLinesGameObjects.Add(user.ToUpper(), newInvitation);
		}
        invitationsPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
    }

	/// <summary>
	/// Destroys the line if one exists and recomputes the badge and height from friendsInvitations,
	/// so callers must remove the user from that list first. The call to RejectInvitationFrom runs
	/// even when no line was found.
	/// </summary>
	public void RemoveInvitationFrom(string user, bool isReject = false)
	{
		if (this.invitationLinesGameObjects.ContainsKey(user.ToUpper()))
		{
            Destroy(invitationLinesGameObjects[user.ToUpper()]);
            invitationLinesGameObjects.Remove(user.ToUpper());

            int invitations = FriendInvitationScript.instance.friendsInvitations.Count;
            if (invitations == 0)
            {
                invitesCount.enabled = false;
            }
            else
            {
                invitesCount.text = "" + invitations;
                invitesCount.enabled = true;
            }

            invitationsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(panelRectWidth, (lineHeight + spacing) * invitations - spacing);

        }

        FriendInvitationScript.instance.RejectInvitationFrom(user, isReject);
    }

    /// <summary>
    /// The play prompt appears once any friend is picked; the list does not check for duplicates.
    /// </summary>
    public void AddToInvitedFriends(string friend)
	{
		invitedFriends.Add(friend);
		inviteToPlay.SetActive(true);
	}

	/// <summary>
	/// List.Remove drops only the first match, and the prompt is hidden once the list is empty.
	/// </summary>
	public void RemoveInvitedFriend(string friend)
	{
		invitedFriends.Remove(friend);
		if (invitedFriends.Count == 0)
		{
			inviteToPlay.SetActive(false);
		}

	}
	#endregion

	/// <summary>
	/// Photon callback. It stops the room checks in Update, hides every tank slot and clears the
	/// colour map so the next room starts fresh.
	/// </summary>
	private void OnLeftRoom()
	{
		MyDebug.Log("LeftRoom Lobby");
		iAmJoinedToRoom = false;
		tankGreen.SetActive(false);
		tankBlue.SetActive(false);
		tankRed.SetActive(false);
		tankGreenText.gameObject.SetActive(false);
		tankBlueText.gameObject.SetActive(false);
		tankRedText.gameObject.SetActive(false);

		GameManagerScript.instance.colorsById.Clear();

		if (iPressedExitFromThisRoom)
		{
			oneOrTowFriendGameObject.SetActive(true);
			this.friendsPanel.parent.gameObject.SetActive(false);
			inviteButton.SetActive(false);
			this.youAreAlreadyInARoom.SetActive(false);
            iPressedExitFromThisRoom = false;
        }
    }

	/// <summary>
	/// After leaving a room, the client reconnects to the master server, and only then can a
	/// pending room be joined. The field is cleared first so the join is tried once.
	/// </summary>
	private void OnConnectedToMaster()
	{
		if (roomToConnectAfterLeaveAnother != null)
		{
			string room = roomToConnectAfterLeaveAnother;
			roomToConnectAfterLeaveAnother = null;
			PhotonNetwork.JoinOrCreateRoom(room, null, null);
		}
	}
	
	private void OnJoinedRoom()
	{
		MyDebug.Log("JOINED TO ROOM");

		// A room not named after this player belongs to someone else, so the invite controls are
		// hidden and a notice is shown.
		if (!PhotonNetwork.room.name.ToUpper().Equals(UserData.USERNAME.ToUpper()))
		{
            this.oneOrTowFriendGameObject.SetActive(false);
			inviteButton.SetActive(false);
            this.friendsPanel.parent.gameObject.SetActive(false);
			this.youAreAlreadyInARoom.SetActive(true);
		}
		else
		{
			// Friends are invited only into this player's own room, the one named after the
			// stored username.
			FriendInvitationScript.instance.InviteFriendsToJoinRoom(UserData.USERNAME, invitedFriends);
		}

		bool needReCheck = true;

		// Other players may still be named "Empty" while they pick a colour. Names change only
		// between frames, so then the join is handled again shortly, until every other player has
		// a real colour name. Each pass resets all three flags first, so a colour counts as taken
		// only if the latest pass saw it.
		while(needReCheck)
		{
			needReCheck = false;

			this.greenColorIsFree = true;
			this.blueColorIsFree = true;
			this.redColorIsFree = true;
			// otherPlayers leaves out the local player, whose own name is chosen below.
			PhotonPlayer[] players = PhotonNetwork.otherPlayers;

			foreach(PhotonPlayer player in players)
			{
				MyDebug.Log("PLayer already connected = " + player.name);
				switch (player.name)
				{
					case "Green":
						greenColorIsFree = false;
						this.tankGreen.SetActive(true);
						break;
					case "Blue":
						blueColorIsFree = false;
						this.tankBlue.SetActive(true);
						break;
					case "Red":
						redColorIsFree = false;
						this.tankRed.SetActive(true);
						break;
					case "Empty":
						needReCheck = true;
						break;
					default:
						break;
				}
			}
			if (needReCheck)
			{
				// Invoke reruns the whole method after 0.1 s, including the invitation step above.
				Invoke("OnJoinedRoom", 0.1f);
				return;
			}
		}
		
		// The first free colour in green, blue, red order is taken. For example, others named
		// Green and Red give Blue. If all three are taken, the name is left unchanged.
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
		// The red slot is shown only for 3-player rooms.
		myRoomPlayers = (byte)PhotonNetwork.room.maxPlayers;
		if (myRoomPlayers == 3) this.tankRed.transform.parent.gameObject.SetActive(true);
		iAmJoinedToRoom = true;
    }

	private void OnPhotonJoinRoomFailed()
	{
		MyDebug.Log("JOIN FAILED");
	}

	#region DatabaseConnectionConnection

	/// <summary>
	/// Broadcasts "colour;USERNAME;TANK;level" to everyone, buffered so players who join later
	/// receive it too. TANK is the part of the tank enum name before the first underscore,
	/// upper-cased; for example, an enum name "Abc_Def" becomes "ABC". An empty username leaves the
	/// room and quits.
	/// </summary>
	private void SendNameLevelAndTank()
	{
		int selectedTank = UserData.SELECTED_TANK;
		TankModel tank = (TankModel)selectedTank;
		string tankName = tank.ToString().Split('_')[0].ToUpper();
		string username = UserData.USERNAME.ToUpper();

		if (string.IsNullOrEmpty(username))
		{
			PhotonNetwork.LeaveRoom();
			Application.Quit();
			return;
		}

		string data = PhotonNetwork.playerName + ";" + username + ";" + tankName + ";" + UserData.ins.GetLevel();
		photonView.RPC("SendNameLevelAndTankRPC2", PhotonTargets.AllBuffered, data);
	}

	[PunRPC]
	private void SendNameLevelAndTankRPC2(string data)
	{
		string[] fields = data.Split(';');

		switch (fields[0])
		{
			case "Green":
				this.tankGreen.gameObject.SetActive(true);
				tankGreenText.gameObject.SetActive(true);
				tankGreenText.text = fields[1] + "\n\n\n" + fields[2] + "\n\n\nLEVEL : " + fields[3];
				break;
			case "Blue":
				this.tankBlue.gameObject.SetActive(true);
				tankBlueText.gameObject.SetActive(true);
				tankBlueText.text = fields[1] + "\n\n\n" + fields[2] + "\n\n\nLEVEL : " + fields[3];
				break;
			case "Red":
				this.tankRed.gameObject.SetActive(true);
				tankRedText.gameObject.SetActive(true);
				tankRedText.text = fields[1] + "\n\n\n" + fields[2] + "\n\n\nLEVEL : " + fields[3];
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Only the owner of a room named after this username sends the kick, buffered to everyone.
	/// </summary>
	private void DisconnectedOtherPlayersFromMyRoom()
	{
		if (PhotonNetwork.room != null && PhotonNetwork.room.name == UserData.USERNAME)
		{
			photonView.RPC("DisconnectFromRoom", PhotonTargets.AllBuffered, UserData.USERNAME);
		}
	}

	[PunRPC]
	private void DisconnectFromRoom(string roomName)
	{
		if (PhotonNetwork.room != null && PhotonNetwork.room.name == roomName)
		{
			PhotonNetwork.LeaveRoom();
		}
	}

	/// <summary>
	/// Removes every colour entry whose player ID is missing from players, frees that colour and
	/// hides its slot. The keys are copied to a list first so the dictionary can be changed during
	/// the loop.
	/// </summary>
	private void CleanUpDictionary(PhotonPlayer[] players)
	{
		int playersCount = players.Length;
		List<int> playersIDs = new List<int>(GameManagerScript.instance.colorsById.Keys);

		foreach(int playerID in playersIDs)
		{
			bool foundPlayer = false;
            for (int i = 0; i < playersCount; i++)
			{
				if (players[i].ID == playerID)
				{
					foundPlayer = true;
				}
			}

			if(!foundPlayer)
			{
				TankColors tank = GameManagerScript.instance.colorsById[playerID];
				switch(tank)
				{
					case TankColors.Green:
						greenColorIsFree = true;
						tankGreen.SetActive(false);
						tankGreenText.gameObject.SetActive(false);
						break;
					case TankColors.Blue:
						blueColorIsFree = true;
						tankBlue.SetActive(false);
						tankBlueText.gameObject.SetActive(false);
						break;
					case TankColors.Red:
						redColorIsFree = true;
						tankRed.SetActive(false);
                        tankRedText.gameObject.SetActive(false);
                        break;
					default:
						break;
				}
				GameManagerScript.instance.colorsById.Remove(playerID);
			}
		}
	}

	/// <summary>
	/// Runs every frame while joined. It adds a colour entry for each newly named player and starts
	/// the game when the player count equals the room size and no one is named "Empty". For
	/// example, 3 named players in a 3-player room close and hide the room, raise the send rates,
	/// withdraw invitations and load GameScene; otherwise the room is kept open.
	/// </summary>
	private void Update()
	{
		if (iAmJoinedToRoom)
		{
			PhotonPlayer[] players = PhotonNetwork.playerList;
			playersConnected = players.Length;
			CleanUpDictionary(players);
			updateAgain = false;
			foreach (PhotonPlayer player in players)
			{
				switch (player.name)
				{
					case "Green":
						if(!GameManagerScript.instance.colorsById.ContainsKey(player.ID))
						{
							GameManagerScript.instance.colorsById.Add(player.ID, TankColors.Green);
						}
						break;
					case "Blue":
                        if (!GameManagerScript.instance.colorsById.ContainsKey(player.ID))
                        {
                            GameManagerScript.instance.colorsById.Add(player.ID, TankColors.Blue);
                        }
						break;
					case "Red":
                        if (!GameManagerScript.instance.colorsById.ContainsKey(player.ID))
                        {
                            GameManagerScript.instance.colorsById.Add(player.ID, TankColors.Red);
                        }
						break;
					case "Empty":
						updateAgain = true;
						break;
				}
			}
			if (!updateAgain && playersConnected == myRoomPlayers)
			{
				PhotonNetwork.room.visible = false;
				PhotonNetwork.room.open = false;
				PhotonNetwork.sendRate = 100;
				PhotonNetwork.sendRateOnSerialize = 100;

				if (invitedFriends != null && invitedFriends.Count > 0)
				{
					FriendInvitationScript.instance.RemoveMyInvitationToFriend(invitedFriends);
				}

				GameManagerScript.instance.lobbyStartToLoadGameScene = true;
				// In a 2-player game the red slot is reported as disconnected to the game manager.
				if (myRoomPlayers == 2) GameManagerScript.instance.SetPlayerRedDisconnectedFromFriendsScene();
				ManagerScript.ins.iPlayedWithFriends = true;
				PhotonNetwork.LoadLevel("GameScene");
			}
			else if (PhotonNetwork.room != null)
			{
				PhotonNetwork.room.open = true;
			}
		}
	}

	/// <summary>
	/// Moves friend lines to online first, then offline, each in list order. For example, 2 online
	/// and 3 offline friends get indexes 0-1 and 2-4. Every listed name must already have a line,
	/// or the dictionary lookup throws.
	/// </summary>
	internal void ReorderFriends()
	{
		int i = 0;
		foreach (string friendOnline in FriendInvitationScript.instance.friendsOnline)
		{
			this.friendsLines[friendOnline.ToUpper()].transform.SetSiblingIndex(i++);
		}

		foreach (string friendOffline in FriendInvitationScript.instance.friendsOffline)
		{
			this.friendsLines[friendOffline.ToUpper()].transform.SetSiblingIndex(i++);
		}
	}
	#endregion
}
