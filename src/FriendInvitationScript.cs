/*
 * Keeps the player's Photon Chat connection and friend lists, and turns short private-message
 * codes from other players into invitations, friend-request notices and popups. ConnectToChat
 * opens the client. OnConnected then fills the status lists through MyStart and subscribes to
 * every name in friends, while Update pumps the client so that Photon calls back into the listener
 * methods. OnPrivateMessage and OnStatusUpdate update the shared lists and, when
 * InitializationFriendsScript.instance exists, mirror each change into its friend lines. The send
 * helpers at the end emit the codes that OnPrivateMessage reads on the other player's side.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class FriendInvitationScript : Photon.MonoBehaviour, IChatClientListener
{
	/// <summary>
	/// Set by the latest Awake, so the last created instance wins; OnPrivateMessage reaches
	/// friendsRequest and chatClient through it.
	/// </summary>
	public static FriendInvitationScript instance;
	/// <summary>
	/// Names keep the case they were supplied in, while the status lists and the friendsStatus keys
	/// hold the same names upper-cased.
	/// </summary>
	public List<string> friends;
	public List<string> friendsOnline;
	public List<string> friendsOffline;
	public List<string> friendsRequest;
	public GameObject notificationPopupPrefab;
	public List<string> friendsInvitations;
	public Dictionary<string,int> friendsStatus;
	public string chatID="YOUR_PHOTON_CHAT_APP_ID";
	public ChatClient chatClient;
	GameObject invitePopup;
	/// <summary>
	/// Stops ConnectToChat from starting a second connect while one is pending; it is cleared in
	/// OnConnected, in OnDisconnected and on the early return below.
	/// </summary>
	bool alreadyStartConnectingOperation = false;

	private void Awake()
	{
		instance = this;
		friendsInvitations = new List<string> ();
		friendsRequest = new List<string> ();
	}

	/// <summary>
	/// Rebuilds the status structures from friends and marks every friend offline with status 0
	/// until OnStatusUpdate reports otherwise. Names must stay unique after upper-casing, or
	/// friendsStatus.Add throws.
	/// </summary>
	public void MyStart ()
	{
		friendsStatus = new Dictionary<string,int> ();
		friendsInvitations = new List<string> ();
		friendsOnline = new List<string> ();
		friendsOffline = new List<string> ();
		foreach (string name in friends) {
			friendsStatus.Add (name.ToUpper(), 0);
			friendsOffline.Add (name.ToUpper ());
		}
	}
	/// <summary>
	/// Starts a connection only when none is pending, the client is absent or disconnected, and
	/// UserData.USERNAME is non-empty; the username becomes the chat user id.
	/// </summary>
	public void ConnectToChat()
	{
		MyDebug.Log("ConnectToChat() called");
		if (alreadyStartConnectingOperation == true) {
			MyDebug.Log ("Deja ma conectez la chat => return");
			return;
		}
		alreadyStartConnectingOperation = true;
		MyDebug.LogWarning ("Connect to chat..........................................................................................................................................");
		// A client that is already connected or connecting is left alone, and the pending flag is
		// cleared again so later calls are not blocked.
		if(chatClient!=null && chatClient.State!=ChatState.Disconnected)
		{
			alreadyStartConnectingOperation = false;
			MyDebug.Log("CHAT RETURN -> NOT DISCONNECTED STATE");
			return;
		}
		string userName = UserData.USERNAME;
		if (userName != string.Empty) 
		{
			chatClient=new ChatClient(this, ConnectionProtocol.Udp);
			chatClient.Connect(chatID, UserData.ins.gameVersion.ToString(), new AuthenticationValues(userName));
		} else 
		{
			MyDebug.Log ("USERNAME e null , deci nu ma conectz la chat");
		}
	}

	public void OnApplicationQuit()
	{
		if (chatClient != null) 
		{
			chatClient.Disconnect();
		}
	}

	/// <summary>
	/// Only the object held in instance disconnects, so destroying a replaced instance leaves the
	/// live client running.
	/// </summary>
	public void OnDestroy()
	{
		if (instance != null && instance == this) {
			if (chatClient != null) {
				chatClient.Disconnect ();
			}
		}
	}
	public void DebugReturn (DebugLevel level,string message)
	{
		MyDebug.Log("DebugReturnChat -> "+message);
	}
	/// <summary>
	/// MyStart must run before AddFriends, so that the status updates Photon sends for those
	/// friends find the lists already initialised.
	/// </summary>
	public void OnConnected()
	{
		MyDebug.Log("OnConnectedToChat");
		alreadyStartConnectingOperation = false;
		MyStart ();
		chatClient.AddFriends (friends.ToArray ());
		chatClient.SetOnlineStatus (ChatUserStatus.Online);
	}
	/// <summary>
	/// Clearing the flag first lets ConnectToChat go ahead and reconnect. Every friend is then
	/// reset to status 0, and the friends UI, if it is open, is sent back to its menu.
	/// </summary>
	public void OnDisconnected()
	{
		MyDebug.Log("OnDisconnected from chat");
		alreadyStartConnectingOperation = false;
		ConnectToChat();
		friendsStatus = new Dictionary<string, int> ();
		foreach (string name in friends) {
			friendsStatus.Add (name.ToUpper(), 0);
		}
		if (InitializationFriendsScript.instance != null) {
			InitializationFriendsScript.instance.BackToMenu ();
		}
	}
	public void OnChatStateChange(ChatState state)
	{
		MyDebug.Log("OnChatStateChange -> "+state);

	}
	public void OnGetMessages (string channelName, string[] senders, object[] messages)
	{
	}
	public void OnSubscribed (string[] channels, bool[] results)
	{
	}
	public void OnUnsubscribed (string[] channels)
	{
	}
	/// <summary>
	/// Dispatches on the code in the message text and ignores anything sent under this user's own
	/// name. Codes #1, #4 and #6 may raise the shared popup, while #2, #3 and #5 only update lists,
	/// friend lines or subscriptions.
	/// </summary>
	public void OnPrivateMessage (string sender, object message, string channelName)
	{
		if (sender != UserData.USERNAME) {
			string messageText = message.ToString ();
			string activeScene;
			// #1 is what InviteFriendsToJoinRoom sends; StartsWith lets extra text follow the
			// code.
			if (messageText.StartsWith ("#1")) {
				activeScene = SceneManager.GetActiveScene ().name;
				// Outside GameScene and LobbyScene the popup body is clickable. In LobbyScene only
				// the text and the close button are set, and in GameScene no popup appears, though
				// the invitation is still recorded below.
				if (activeScene != "GameScene" && activeScene != "LobbyScene") 
				{
					// One popup object is reused across messages; clearing the listeners before
					// adding new ones stops earlier handlers from firing on the same click.
					if (invitePopup == null) {
						invitePopup = Instantiate (notificationPopupPrefab);
					}
					invitePopup.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (() => {
						// From another scene it sets a static flag, destroys the GameManagerScript
						// object and loads FriendsScene. When already in FriendsScene, it switches
						// to screen 3 directly and closes the popup.
						if (SceneManager.GetActiveScene().name != "FriendsScene") {
							InitializationFriendsScript.invitationPopupPressed = true;
							if (GameManagerScript.instance != null) {
								Destroy (GameManagerScript.instance.gameObject);
							}
							SceneManager.LoadScene ("FriendsScene");
						} else {
							if (InitializationFriendsScript.instance != null) {
								InitializationFriendsScript.instance.ButtonPressed (3);//3 = INVITATION SCREEN
							}
							Destroy (invitePopup);
						}
					});//on button pressed => goes to invitation screen (FriendScene )
					invitePopup.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = sender + " INVITE YOU TO PLAY";
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.AddListener (() => {
						Destroy (invitePopup);
					});//on cross button pressed => box disapear

				} else if (activeScene == "LobbyScene") 
				{
					if (invitePopup == null) {
						invitePopup = Instantiate (notificationPopupPrefab);
					}
					invitePopup.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = sender + " INVITE YOU TO PLAY";
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.AddListener (() => {
						Destroy (invitePopup);
					});//on cross button pressed => box disapear
				}
				// Removing and then re-adding moves a repeat inviter to the end of the list and
				// refreshes its UI entry instead of duplicating it.
				if (friendsInvitations.Contains (sender)) {
					friendsInvitations.Remove (sender);
					if (InitializationFriendsScript.instance != null) {
						InitializationFriendsScript.instance.RemoveInvitationFrom (sender);
					}
				}
				friendsInvitations.Add (sender);
				if (InitializationFriendsScript.instance != null) {
					InitializationFriendsScript.instance.AddInvitationFrom (new List<string> () { sender });
				}
			} else if (messageText == "#2") {//his invitison is removed
				friendsInvitations.Remove (sender);
				if (InitializationFriendsScript.instance != null) {
					InitializationFriendsScript.instance.RemoveInvitationFrom (sender.ToUpper());
				}
			} else if (messageText == "#3") {//my friend requset has been accepted
				MyDebug.Log (sender + " ACCEPT MY FRIEND REQUEST");
				// The new friend is added to friends, and to friendsStatus and friendsOffline only
				// if absent. It is then subscribed so that its online status starts arriving.
				if (!friends.Contains (sender)) {
					friends.Add (sender);
				}
				friends.Sort ();
				if (!friendsStatus.ContainsKey (sender.ToUpper())) {
					friendsStatus.Add (sender.ToUpper(), 0);
					friendsOffline.Add (sender.ToUpper ());
				}
				if (InitializationFriendsScript.instance != null) {
					InitializationFriendsScript.instance.AddNewFriend (sender.ToUpper());
				}
				chatClient.AddFriends (new string[] { sender });
			} else if (messageText == "#4") {//friend request received

				MyDebug.Log ("FRIEND REQUEST RECEIVED : " + sender);
				activeScene = SceneManager.GetActiveScene ().name;
				if (activeScene != "GameScene" && activeScene != "LobbyScene") 
				{
					if (invitePopup == null) {
						invitePopup = Instantiate (notificationPopupPrefab);
					}
					invitePopup.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (() => {
						if (SceneManager.GetActiveScene().name != "FriendsScene") {
							InitializationFriendsScript.youHaveFriendRequestButtonPressed = true;
							if (GameManagerScript.instance != null) {
								Destroy (GameManagerScript.instance.gameObject);
							}
							SceneManager.LoadScene ("FriendsScene");
						} else {
							if (InitializationFriendsScript.instance != null) {
								InitializationFriendsScript.instance.ButtonPressed (1);//1 = SEARCHFRIENDS SCREEN
							}
							Destroy (invitePopup);
						}
					});//on button pressed => goes to searchFriendsScreen (FriendScene )
					invitePopup.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = sender + " SENT YOU FRIEND REQUEST";
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.AddListener (() => {
						Destroy (invitePopup);
					});//on cross button pressed => box disapear

				}
				// A repeat request from a sender who is already listed is not added again; the
				// sender is removed from the chat friend list and handling stops.
				if (instance.friendsRequest.Contains (sender.ToUpper ())) {
					instance.chatClient.RemoveFriends (new string[]{ sender.ToUpper () });
					return;
				}
				instance.friendsRequest.Add (sender.ToUpper ());
				if (InitializationFriendsScript.instance != null) {
					InitializationFriendsScript.instance.AddFriendRequestFrom (sender.ToUpper(),true); 
				}
			} else if (messageText == "#5") {//invitation accepted
				// Both replies reset the invite toggle on the sender's friend line, looked up by
				// the name exactly as received; #6 also shows a closable notice.
				if (InitializationFriendsScript.instance != null && InitializationFriendsScript.instance.friendsLineScripts.ContainsKey (sender)) {
					FriendLineScript line = InitializationFriendsScript.instance.friendsLineScripts [sender];
					line.toggle.isOn = false;
				}
			} else if (messageText == "#6") {//invitation rejected
				if (InitializationFriendsScript.instance != null && InitializationFriendsScript.instance.friendsLineScripts.ContainsKey (sender)) {
					FriendLineScript line = InitializationFriendsScript.instance.friendsLineScripts [sender];
					line.toggle.isOn = false;
					MyDebug.Log (sender + " reject your invitation");
					if (invitePopup == null) {
						invitePopup = Instantiate (notificationPopupPrefab);
					}
					invitePopup.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = sender.ToUpper () + " REJECT YOUR INVITATION";
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.RemoveAllListeners ();
					invitePopup.transform.GetChild (0).GetChild (1).GetComponent<Button> ().onClick.AddListener (() => {
						Destroy (invitePopup);
					});//on cross button pressed => box disapear
				}
			}
		}
	}

	/// <summary>
	/// Called by Photon for subscribed friends; the indexer adds an unknown user to friendsStatus
	/// rather than throwing. With the friends UI open, it expects friendsLineScripts to hold the
	/// upper-cased name. It moves the user between the online and offline lists and, when the user
	/// goes offline, drops any pending invitation from them.
	/// </summary>
	public void OnStatusUpdate (string user, int status, bool gotMessage, object message)
	{
		friendsStatus[user.ToUpper()] = status;
		if (InitializationFriendsScript.instance != null) {
			if (status == ChatUserStatus.Online) {
				friendsOffline.Remove (user.ToUpper ());
				if (!friendsOnline.Contains (user.ToUpper ())) friendsOnline.Add (user.ToUpper ());
				friendsOnline.Sort ();
				InitializationFriendsScript.instance.friendsLineScripts [user.ToUpper ()].ChangeStatusTo (true);
				InitializationFriendsScript.instance.ReorderFriends ();
			} else {
				friendsInvitations.Remove (user);
				friendsOnline.Remove (user.ToUpper ());
				if (!friendsOffline.Contains (user.ToUpper ())) friendsOffline.Add (user.ToUpper ());
				friendsOffline.Sort ();
				InitializationFriendsScript.instance.friendsLineScripts [user.ToUpper ()].ChangeStatusTo (false);
				InitializationFriendsScript.instance.ReorderFriends ();
				InitializationFriendsScript.instance.RemoveInvitationFrom (user);
			}
		} 
		else 
		{
			if (status != ChatUserStatus.Online) {
				friendsOnline.Remove (user.ToUpper ());
				if (!friendsOffline.Contains (user.ToUpper ())) friendsOffline.Add (user.ToUpper ());
				friendsOffline.Sort ();
				friendsInvitations.Remove (user);
			} else if (status == ChatUserStatus.Online)
			{
				friendsOffline.Remove (user.ToUpper ());
				if (!friendsOnline.Contains (user.ToUpper ())) friendsOnline.Add (user.ToUpper ());
				friendsOnline.Sort ();
			}
		}
	}
	/// <summary>
	/// Sends #1 to each listed name, which the receiver records as an invitation.
	/// </summary>
	public void InviteFriendsToJoinRoom(string roomName,List<string> friends)
	{
		foreach(string name in friends)
		{
			chatClient.SendPrivateMessage (name, "#1");
		}
	}
	/// <summary>
	/// Sends #6 when rejectButtonPressed is true and #5 otherwise; either one makes the inviter's
	/// OnPrivateMessage reset its toggle for this user.
	/// </summary>
	public void RejectInvitationFrom(string user,bool rejectButtonPressed = false)
	{
		chatClient.SendPrivateMessage (user,rejectButtonPressed ? "#6":"#5");
	}
	/// <summary>
	/// Sends #2, which makes each receiver drop this user's invitation.
	/// </summary>
	public void RemoveMyInvitationToFriend(List<string> friends)
	{
		foreach(string name in friends)
		{
			chatClient.SendPrivateMessage (name, "#2");
		}
	}
	/// <summary>
	/// Service must run every frame, because it exchanges data with the server and invokes the
	/// listener callbacks above on the main thread.
	/// </summary>
	void Update ()
	{
		if (chatClient != null) 
		{
			chatClient.Service ();
		}
	}
}
