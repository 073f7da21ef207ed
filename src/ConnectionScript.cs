/*
 * Boots the game by loading the menu scene in the background and holding it back until an internet
 * check, a Photon connection, Facebook SDK initialisation and a database login have each reached
 * an outcome, with the first failure recorded in errorType. The steps run as separate coroutines
 * and Photon callbacks that talk only through shared boolean flags. CheckConnection sets
 * checkedForConnection and internetConnection, and ConnectToPhoton or the Photon callbacks set
 * checkedForPhoton and connectedToMasterServer. LoadMenuScene at startup, or
 * ReconnectToAllServices later, polls those flags once per frame to decide the next step. Login
 * results from the server are mapped onto ErrorType values using the DBCon response strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;

public class ConnectionScript : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Set in Awake to the most recently awakened instance; other scripts reach this object and its
    /// errorType through it.
    /// </summary>
    public static ConnectionScript ins;

    /// <summary>
    /// True only when the last ping returned a positive time; it is cleared at the start of each
    /// check and again by the polling loops when they leave through a failure path.
    /// </summary>
    public bool internetConnection;
    /// <summary>
    /// Holds the most recent failure from any step, with later steps overwriting earlier ones. It
    /// is reset to None only by ReconnectToAllServices and by a successful login.
    /// </summary>
    public ErrorType errorType = ErrorType.None;

    /// <summary>
    /// Becomes true once the ping has any outcome, whether success, failure or timeout; the polling
    /// loops do nothing else until it is set.
    /// </summary>
    private bool checkedForConnection = false;

    /// <summary>
    /// True only between OnConnectedToMaster and a later failure, disconnect or CCU callback.
    /// </summary>
    private bool connectedToMasterServer = false;
    /// <summary>
    /// Set once the Photon attempt has an outcome: connected, failed or full. It is set either by a
    /// callback or by ConnectToPhoton finding the client already at ConnectedToMaster.
    /// </summary>
    private bool checkedForPhoton = false;
    /// <summary>
    /// Stops the polling loops from calling StartFacebook on every frame once internet is
    /// confirmed.
    /// </summary>
    private bool calledFacebookInit = false;

    /// <summary>
    /// Time.time when ConnectToPhoton was started; the polling loops allow 9 seconds from this
    /// moment before recording NoPhoton.
    /// </summary>
    private float timeWhenStartToCheckForPhoton = 0;
    #endregion

    private IEnumerator _currentCoroutine;

    /// <summary>
    /// Kept so that the 9-second limit can stop a Photon wait that is still running.
    /// </summary>
    private Coroutine _connectToPhotonCoroutine = null;

    /// <summary>
    /// Kept so that scene activation can be released once the checks have settled.
    /// </summary>
    AsyncOperation async;


    #region Main
    void Awake()
    {
        ins = this;
        // Set in Awake so the value is in place before Start begins any connection.
        PhotonNetwork.BackgroundTimeout = 10; 
    }

    void Start()
    {
        StartCoroutine(LoadMenuScene());
        // Runs alongside LoadMenuScene, which waits on the flags this coroutine sets. Passing true
        // makes a successful check go on to start Photon.
        StartCoroutine(CheckConnection(null, true));
        Application.targetFrameRate = 30;
        // Keeps the screen awake for the whole session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    #endregion

    #region Loading

    /// <summary>
    /// Loads MenuScene with activation held back and picks when to release it. With no internet the
    /// scene opens at once. With internet and Photon at master, the database login runs first. If
    /// Photon failed, the flags are cleared but the login is still attempted. If Photon has no
    /// outcome after 9 seconds, NoPhoton is recorded and no login runs. Every path waits out the
    /// remaining logo time first.
    /// </summary>
    IEnumerator LoadMenuScene()
    {
        // Logo timing starts only after Unity's splash screen is gone.
        while (Application.isShowingSplashScreen)
        {
            yield return new WaitForEndOfFrame();
        }

        float startTime = Time.time;
        float logoShowTime = 1;

        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MenuScene");
        // The scene keeps loading but is not shown until this is set back to true on one of the
        // exit paths below.
        async.allowSceneActivation = false;

        while (true)
        {
            if (checkedForConnection)
            {
                if (!internetConnection)
                {
                    internetConnection = false;
                    checkedForConnection = false;

                    // Remaining logo time. For example, if the timer started at 10.0 and it is now
                    // 10.4, the wait is 0.6 s; if more than 1 s has already passed, there is no
                    // wait.
                    if (logoShowTime - (Time.time - startTime) > 0)
                        yield return new WaitForSeconds(logoShowTime - (Time.time - startTime));

                    async.allowSceneActivation = true;
                    yield break;
                }
                else
                {
                    // Facebook initialisation starts as soon as internet is confirmed, running
                    // while the Photon result is still pending, and only once per load.
                    if (!calledFacebookInit)
                    {
                        calledFacebookInit = true;
                        StartFacebook();
                    }

                    if (checkedForPhoton)
                    {
                        // Photon reported failure or a full server. The flags are cleared so a
                        // later check starts fresh, yet the database login is still attempted.
                        if (!connectedToMasterServer)
                        {
                            internetConnection = false;
                            checkedForConnection = false;

                            if (logoShowTime - (Time.time - startTime) > 0)
                                yield return new WaitForSeconds(logoShowTime - (Time.time - startTime));

                            ConnectToDatabase();
                            async.allowSceneActivation = true;
                            yield break;
                        }
                        else
                        {
                            ConnectToDatabase();
                            if (logoShowTime - (Time.time - startTime) > 0)
                                yield return new WaitForSeconds(logoShowTime - (Time.time - startTime));
                            async.allowSceneActivation = true;
                            yield break;
                        }
                    }
                    else
                    {
                        // For example, if Photon was started at 5.0, this branch fires on the
                        // first frame after 14.0.
                        if (Time.time - timeWhenStartToCheckForPhoton > 9)
                        {
                            if (_connectToPhotonCoroutine != null)
                            {
                                // Stops the waiting coroutine so it cannot set checkedForPhoton
                                // after the timeout has been recorded.
                                StopCoroutine(_connectToPhotonCoroutine);
                            }
                            errorType = ErrorType.NoPhoton;

                            if (logoShowTime - (Time.time - startTime) > 0)
                                yield return new WaitForSeconds(logoShowTime - (Time.time - startTime));
                            async.allowSceneActivation = true;
                            yield break;
                        }
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    #endregion

    #region Internet - Photon - DB Connection

    // Called from LoadMenu Scene
    public IEnumerator CheckConnection(System.Func<bool> MethodToCallAfter, bool mustConnectToPhotonAndNoToChat = false)
    {
        // Pings UserData.BEST_PING_IP and allows 3 seconds for a reply. Every outcome sets
        // checkedForConnection and calls MethodToCallAfter, whose bool result is ignored. The
        // address is whatever was stored before this call; ConnectToPhoton overwrites it for the
        // next check.
        float timeout = 3.0f;
        float startTime = Time.time;

        // Cleared first so a polling loop cannot act on the result of an earlier check.
        internetConnection = false;
        checkedForConnection = false;

        string photonBestRegionIP = UserData.BEST_PING_IP;
        Ping ping = new Ping(photonBestRegionIP);
        while (true)
        {
            if (ping.isDone)
            {
                // A time of zero or less counts as no reply and is recorded as NoInternet.
                if (ping.time > 0)
                {
                    internetConnection = true;
                    checkedForConnection = true;
                    if (mustConnectToPhotonAndNoToChat == true)
                    {
                        timeWhenStartToCheckForPhoton = Time.time;
                        _connectToPhotonCoroutine = StartCoroutine(ConnectToPhoton());
                    }
                    if (MethodToCallAfter != null)
                        MethodToCallAfter();
                    yield break;
                }
                else
                {
                    errorType = ErrorType.NoInternet;
                    internetConnection = false;
                    checkedForConnection = true;
                    if (MethodToCallAfter != null)
                        MethodToCallAfter();
                    yield break;
                }
            }
            else if (Time.time - startTime > timeout)
            {
                // Releases the ping that has not finished before giving up.
                ping.DestroyPing();
                errorType = ErrorType.NoInternet;
                internetConnection = false;
                checkedForConnection = true;
                if (MethodToCallAfter != null)
                    MethodToCallAfter();
                yield break;
            }
            else
                yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Resets the flags and errorType, disconnects Photon unless it is already connecting to or
    /// connected to master, and then re-runs the chain. With reconnectAfterAds false it pings first
    /// and finishes with a database login. With true it assumes internet, goes straight to Photon
    /// and reconnects chat only. Its polling mirrors LoadMenuScene but has no scene or logo wait.
    /// </summary>
    public IEnumerator ReconnectToAllServices(System.Func<bool> MethodToCallAfter = null, bool reconnectAfterAds = false)
    {
        errorType = ErrorType.None;
        checkedForPhoton = false;
        calledFacebookInit = false;
        checkedForConnection = false;

        MyDebug.LogWarning(PhotonNetwork.connectionStateDetailed);

        // Avoids dropping a connection that is already at master or on its way there.
        if (PhotonNetwork.connectionStateDetailed != ClientState.ConnectingToMasterserver &&
           PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
        {
            PhotonNetwork.Disconnect();
        }

        if (reconnectAfterAds == false)
            StartCoroutine(CheckConnection(null, true));
        else
        {
            // Fakes a passed internet check so the loop below goes directly to the Photon phase.
            checkedForConnection = true;
            internetConnection = true;
            timeWhenStartToCheckForPhoton = Time.time;
            _connectToPhotonCoroutine = StartCoroutine(ConnectToPhoton());
        }


        while (true)
        {
            if (checkedForConnection)
            {
                if (!internetConnection)
                {
                    internetConnection = false;
                    checkedForConnection = false;

                    if (MethodToCallAfter != null)
                        MethodToCallAfter();
                    yield break;
                }
                else
                {
                    // Facebook is also re-initialised when the SDK reports that it is not
                    // initialised, not only when the flag is unset.
                    if (!calledFacebookInit || !Facebook.Unity.FB.IsInitialized)
                    {
                        calledFacebookInit = true;
                        StartFacebook();
                    }

                    if (checkedForPhoton)
                    {
                        if (!connectedToMasterServer)
                        {
                            internetConnection = false;
                            checkedForConnection = false;

                            if (MethodToCallAfter != null)
                                MethodToCallAfter();
                            yield break;
                        }
                        else
                        {
                            // After ads only the chat is reconnected; the database login is not
                            // repeated.
                            if (reconnectAfterAds == false)
                            {
                                ConnectToDatabase();
                            }

                            else
                            {
                                FriendInvitationScript.instance.ConnectToChat();
                            }

                            if (MethodToCallAfter != null)
                                MethodToCallAfter();
                            yield break;
                        }
                    }
                    else
                    {
                        // Uses the same 9-second Photon limit as LoadMenuScene.
                        if (Time.time - timeWhenStartToCheckForPhoton > 9)
                        {
                            if (_connectToPhotonCoroutine != null)
                            {
                                StopCoroutine(_connectToPhotonCoroutine);
                            }
                            errorType = ErrorType.NoPhoton;

                            if (MethodToCallAfter != null)
                                MethodToCallAfter();
                            yield break;
                        }
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }

    }

    /// <summary>
    /// Chooses the login method from PlayerPrefs: an empty saved FacebookID means username and
    /// password login, otherwise Facebook login. InfoCallback is the method that saves that id.
    /// </summary>
    private void ConnectToDatabase()
    {
        string getFacebookId = PlayerPrefs.GetString("FacebookID", string.Empty);

        if (getFacebookId == string.Empty)
        {
            MyDebug.Log("Facebook ID este null , deci incerc sa ma conectez la DB cu username si parola");
            LoginWithUserNameAndPassword();
        }
        else
        {
            MyDebug.Log("Ma conectez la BD cu facebookID");
            LoginWithFacebook(getFacebookId);
        }
    }

    /// <summary>
    /// Null arguments fall back to the UserData values, and an empty value records
    /// NoDatabaseCredentials without sending any request. The server reply comes back as a string
    /// and is matched against the DBCon constants. Any reply not listed leaves errorType unchanged.
    /// </summary>
    public void LoginWithUserNameAndPassword(string username = null, string password = null)
    {
        if (username == null)
            username = UserData.USERNAME;
        if (password == null)
            password = UserData.PASSWORD;

        if (username == string.Empty || password == string.Empty)
        {
            errorType = ErrorType.NoDatabaseCredentials;
            return;
        }

        string _response = DatabaseConnectionScript.ins.LoginWithUsernameAndPassword(username, password);
        switch (_response)
        {
            case DBCon.succes:
                errorType = ErrorType.None;
                // Chat is connected only after a successful login.
                FriendInvitationScript.instance.ConnectToChat();
                break;
            case DBCon.error:
                errorType = ErrorType.NoDatabaseConnection;
                break;
            case DBCon.noUser:
                errorType = ErrorType.NoUser;
                break;
            case DBCon.incorectPass:
                errorType = ErrorType.IncorrectPassword;
                break;
            case DBCon.connectionTimeOut:
                errorType = ErrorType.NoDatabaseConnection;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Uses the same reply mapping as the password login. In addition, it reports success, error
    /// and no-user results to InitializationMenuScript when that menu exists.
    /// </summary>
    public void LoginWithFacebook(string fbId)
    {
        string _response = DatabaseConnectionScript.ins.LoginWithFacebook(fbId);
        switch (_response)
        {
            case DBCon.succes:
                errorType = ErrorType.None;
                FriendInvitationScript.instance.ConnectToChat();
                if (InitializationMenuScript.ins != null)
                    InitializationMenuScript.ins.AfterLoginToFacebookWithDatabaseError(errorType);
                break;
            case DBCon.error:
                errorType = ErrorType.NoDatabaseConnection;
                if (InitializationMenuScript.ins != null)
                    InitializationMenuScript.ins.AfterLoginToFacebookWithDatabaseError(errorType);
                break;
            case DBCon.noUser:
                errorType = ErrorType.NoUserFB;
                if (InitializationMenuScript.ins != null)
                    InitializationMenuScript.ins.AfterLoginToFacebookWithDatabaseError(errorType);
                else
                    errorType = ErrorType.NoDatabaseCredentials;

                break;
            // Timeout and invalid-id results are not passed on to the menu.
            case DBCon.connectionTimeOut:
                errorType = ErrorType.NoDatabaseConnection;
                break;
            case DBCon.invalidFacebookId:
                errorType = ErrorType.NoDatabaseCredentials;
                break;
            default:
                break;
        }
    }
    #endregion

    #region Facebook
    /// <summary>
    /// Initialises the SDK only once. OnHideUnity pauses the game while the SDK hides it.
    /// </summary>
    public void StartFacebook()
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.Init(FBInitDone, OnHideUnity);
        }
    }

    private void FBInitDone()
    {
        MyDebug.Log("FB Init Complete!");
    }

    /// <summary>
    /// The login result goes to LoginCallback, which then queries the Graph API and finishes in
    /// LoginCallBackInfo.
    /// </summary>
    public void LogInToFacebook()
    {
        List<string> perms = new List<string>();
        perms.Insert(0, "public_profile");
        perms.Insert(1, "email");
        perms.Insert(2, "user_friends");
        Facebook.Unity.FB.LogInWithReadPermissions(perms, LoginCallback);
    }

    /// <summary>
    /// The profile request is sent even when an error was logged; LoginCallBackInfo decides success
    /// by checking FB.IsLoggedIn.
    /// </summary>
    private void LoginCallback(Facebook.Unity.ILoginResult result)
    {
        if (result.Error != null)
            MyDebug.Log("FB Error -> " + result.Error);

        Facebook.Unity.FB.API("/me?fields=first_name,last_name,email", Facebook.Unity.HttpMethod.GET, LoginCallBackInfo);
    }

    /// <summary>
    /// Saves the email and logs in to the database with the access token's user id. The id itself
    /// is saved to PlayerPrefs only by InfoCallback.
    /// </summary>
    private void LoginCallBackInfo(Facebook.Unity.IGraphResult result)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            MyDebug.Log("SUCCES LOGIN TO FB");
            IDictionary dict = Json.Deserialize(result.RawResult) as IDictionary;

            PlayerPrefs.SetString("Email", dict["email"].ToString());

            MyDebug.Log("Ma conectez la BD la facebook CallBack");
            LoginWithFacebook(AccessToken.CurrentAccessToken.UserId);
            MyDebug.Log("OK - Ma conectez la BD la facebook CallBack");
        }
        else
        {
            MyDebug.LogError("LOGIN ERROR");
            errorType = ErrorType.NoDatabaseCredentials;
        }
    }

    /// <summary>
    /// Stops game time while the SDK overlay hides the game and restores it when the game is shown
    /// again.
    /// </summary>
    private void OnHideUnity(bool GameShown)
    {
        if (GameShown)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }


    /// <summary>
    /// Sends the same profile query as the login flow, but its callback also stores FacebookID, so
    /// later calls to ConnectToDatabase use Facebook login.
    /// </summary>
    private void RequestData()
    {
        Facebook.Unity.FB.API("/me?fields=first_name,last_name,email", Facebook.Unity.HttpMethod.GET, InfoCallback);
    }

    private void InfoCallback(Facebook.Unity.IGraphResult result)
    {
        if (FB.IsLoggedIn)
        {
            IDictionary dict = Json.Deserialize(result.RawResult) as IDictionary;

            MyDebug.Log("Salvez in PlayerPrefs FB-UserId la InfoCallback(IGraphResult result)");
            PlayerPrefs.SetString("FacebookID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            MyDebug.Log("OK - Salvez in PlayerPrefs FB-UserId la InfoCallback(IGraphResult result)");

            PlayerPrefs.SetString("Email", dict["email"].ToString());
        }
    }
    #endregion

    #region Connect to Photon
    /// <summary>
    /// Maps the CURRENT_REGION code to a Photon cloud region and stores a matching ping address for
    /// the next CheckConnection. An unknown code falls back to best-region selection. It then waits
    /// for an idle client, unless the client reaches master meanwhile, and calls
    /// ConnectUsingSettings. The callbacks report the result.
    /// </summary>
    IEnumerator ConnectToPhoton()
    {
        // Keeps the connection at the master server, which is the state the flags and polling
        // loops track.
        PhotonNetwork.autoJoinLobby = false;

        string _regionToConnect = UserData.CURRENT_REGION;
        CloudRegionCode newRegion = CloudRegionCode.none;

        switch (_regionToConnect)
        {
            case "ASIA":
                newRegion = CloudRegionCode.asia;
                UserData.BEST_PING_IP = "119.81.90.46";
                break;
            case "AU":
                newRegion = CloudRegionCode.au;
                UserData.BEST_PING_IP = "168.1.77.4";
                break;
            case "EU":
                newRegion = CloudRegionCode.eu;
                UserData.BEST_PING_IP = "37.58.117.146";
                break;
            case "JP":
                newRegion = CloudRegionCode.jp;
                UserData.BEST_PING_IP = "161.202.79.9";
                break;
            case "US":
                newRegion = CloudRegionCode.us;
                UserData.BEST_PING_IP = "184.173.132.27";
                break;
            case "CAE":
                newRegion = CloudRegionCode.cae;
                UserData.BEST_PING_IP = "169.54.101.108";
                break;
            case "IN":
                newRegion = CloudRegionCode.@in;
                UserData.BEST_PING_IP = "169.38.88.110";
                break;
            case "KR":
                newRegion = CloudRegionCode.kr;
                UserData.BEST_PING_IP = "169.56.74.163";
                break;
            case "SA":
                newRegion = CloudRegionCode.sa;
                UserData.BEST_PING_IP = "169.57.253.26";
                break;
            case "USW":
                newRegion = CloudRegionCode.usw;
                UserData.BEST_PING_IP = "169.44.142.244";
                break;
            default:
                break;
        }

        // none remains only when no case matched.
        if (newRegion == CloudRegionCode.none)
        {
            PhotonNetwork.PhotonServerSettings.UseCloudBestRegion("YOUR_PHOTON_APP_ID");
        }
        else
        {
            PhotonNetwork.PhotonServerSettings.UseCloud("YOUR_PHOTON_APP_ID", newRegion);
        }


        MyDebug.Log(PhotonNetwork.connectionStateDetailed);
        // ConnectUsingSettings is called only from an idle state, since a Disconnect issued by
        // ReconnectToAllServices may still be in progress.
        while (PhotonNetwork.connectionStateDetailed != ClientState.Disconnected && PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
        {
            yield return new WaitForEndOfFrame();
            MyDebug.Log("WAIT...........................");

            // For example, if ReconnectToAllServices left the client ConnectingToMasterserver and
            // it then reaches ConnectedToMaster, success is recorded without a second connect.
            if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
            {
                checkedForPhoton = true;
                yield break;
            }

        }

        MyDebug.LogWarning("ConnectUsingSettings() to Photon called");
        PhotonNetwork.ConnectUsingSettings(UserData.ins.gameVersion.ToString());
        yield break;
    }

    /// <summary>
    /// Photon callback found by method name; it resets the player name to the value set on connect.
    /// </summary>
    void OnLeftRoom()
    {
        MyDebug.Log("LeftRoom");
        PhotonNetwork.playerName = "Empty";
    }

    /// <summary>
    /// Marks the attempt as finished but not connected, which sends the polling loops down the
    /// failure path.
    /// </summary>
    void OnFailedToConnectToPhoton()
    {
        MyDebug.Log("Failed To Connect To Photon!");
        errorType = ErrorType.NoPhoton;
        checkedForPhoton = true;
        connectedToMasterServer = false;
    }

    /// <summary>
    /// Sets both flags that the polling loops need for the success path.
    /// </summary>
    void OnConnectedToMaster()
    {
        PhotonNetwork.playerName = "Empty";
        connectedToMasterServer = true;
        checkedForPhoton = true;
        MyDebug.Log("Connected To MasterServer !");
    }

    /// <summary>
    /// Restarts the chain in the after-ads mode, which skips the ping and ends by reconnecting chat
    /// rather than logging in again.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        connectedToMasterServer = false;
        MyDebug.Log("Disconnected from Photon");
        StartCoroutine(ReconnectToAllServices(null, true));
    }

    /// <summary>
    /// The server rejected the client for reaching its concurrent-user limit; this is recorded as
    /// PhotonFull and follows the failure path.
    /// </summary>
    void OnPhotonMaxCcuReached()
    {
        errorType = ErrorType.PhotonFull;
        checkedForPhoton = true;
        connectedToMasterServer = false;
    }
    #endregion

    #region Back Button
    /// <summary>
    /// Checks every frame for a held key: Escape and Menu quit the application, while Home does
    /// nothing.
    /// </summary>
    void Update()
    {
        if (Input.GetKey(KeyCode.Home))
        {
        }

        else if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }

        else if (Input.GetKey(KeyCode.Menu))
        {
            Application.Quit();
        }

    }
    #endregion

}
