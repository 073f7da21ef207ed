/*
 * Runs the main-menu scene. On start it picks a background to fit the screen, starts the music,
 * and reads the shared error state in ConnectionScript.ins.errorType to decide between showing the
 * player's stats and opening a login, username-choice or error popup. Button handlers load other
 * scenes, open overlays, or check login and registration input locally before calling the
 * connection and database singletons, and then run the same error dispatch again. A side panel of
 * extra buttons slides in or out over 0.15 seconds: the open and close methods set flags and
 * Update moves the panel each frame. LateUpdate refreshes the ping label and the
 * friend-notification badge every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class InitializationMenuScript : MonoBehaviour
{

    [HideInInspector]
    public static InitializationMenuScript ins;
    public GameObject canvas;
    public GameObject background;
    public GameObject boxes;
    public PopupScript popup;

    public Text pingText;
    public Text xpText;
    public Text coinsText;
    public Text levelText;
    public Text currentRegionText;
    public Text logoutText;
    public Text welcomeBackText;
    public Text friendsNotificationText;

    /// <summary>
    /// True while a slide is in progress, and open or close requests are ignored until it ends.
    /// _miniIsOpen only flips once the slide reaches its end.
    /// </summary>
    private bool _miniAnimate;
    private bool _miniIsOpen;
    private float _miniStartTime;
    /// <summary>
    /// Update interpolates _miniPanel's local position between these two points, with x going from
    /// 1050 to 45 on opening and back on closing.
    /// </summary>
    private Vector3 _miniPanelClosedPos = new Vector3(1050, 0, 0);
    private Vector3 _miniPanelOpenedPos = new Vector3(45.0f, 0, 0);

    public Slider xpSlider;
    public InputField loginUsername, loginPassword;
    public InputField registerUsername, registerEmail, registerPassword, registerConfirmPassword;

    /// <summary>
    /// Hidden while a popup covers the menu and made active again in ClosePopup.
    /// </summary>
    [Header("Follower Tanks")]
    public GameObject[] tanks;

    /// <summary>
    /// Cached so the region chooser is instantiated once and only reactivated on later presses.
    /// </summary>
    private GameObject chooseRegionCanvas;

    [Header("MiniButtonsHolder")]
    public Image audioButton;
    public RectTransform _miniPanel;
    public Sprite audioOnSprite;
    public Sprite audioOffSprite;

    //COLORS
    private Color pingOrangeColor = new Color(1, 0.3882353f, 0, 1);
    private Color pingRedColor = new Color(1, 0.15686275f, 0.015686275f);

    void Awake()
    {
        // Set in Awake so that other objects' Start methods can already reach the menu through
        // ins.
        ins = this;
        LoadingScript.instance.StopLoadingLobby();
    }

    // Use this for initialization
    void Start()
    {
        AdMobAds.ins.RequestInterstitial();
        AdMobAds.ins.RequestRewardBasedVideo();
        // res is empty when the shorter screen side is over 750 pixels, which selects the base
        // sprite at scale 1. Otherwise it is "750", which selects the alternate sprite scaled by
        // 1.534. For example, 1080x1920 gives min 1080 and "BackgroundMainMenu", while 720x1280
        // gives min 720 and "BackgroundMainMenu750".
        string res = Mathf.Min(Screen.width, Screen.height) > 750 ? string.Empty : "750";
        if (string.IsNullOrEmpty(res))
        {
            background.transform.localScale = Vector3.one;
        }
        else
        {
            background.transform.localScale = new Vector3(1.534f, 1.534f, 1.0f);
        }
        Sprite _bkgSprite = Resources.Load<Sprite>("Backgrounds/BackgroundMainMenu" + res);
        background.GetComponent<SpriteRenderer>().sprite = _bkgSprite;

        // The loading screen gets the same sprite and scale, so switching to it does not change
        // the backdrop.
        LoadingScript.instance.backgroundSprite.sprite = _bkgSprite;
        LoadingScript.instance.backgroundSprite.transform.localScale = string.IsNullOrEmpty(res) ? Vector3.one : new Vector3(1.534f, 1.534f, 1.0f);

        // Frees assets that nothing references any more, such as a background sprite loaded by an
        // earlier scene.
        Resources.UnloadUnusedAssets();

        SoundsScript.instance.PlaySound(SoundType.Background_1);

        if (SoundsScript.instance.audioOn)
        {
            audioButton.sprite = audioOnSprite;
        }
        else
        {
            audioButton.sprite = audioOffSprite;
        }

        // The return value is ignored here; the call only chooses which UI the scene opens with.
        SwitchConnectionScriptError();
    }

    /// <summary>
    /// Shows the UI that matches the current errorType. It returns true on every path, which is why
    /// it can be passed as the callback to ReconnectToAllServices in RetryButtonPressed.
    /// </summary>
    bool SwitchConnectionScriptError()
    {
        // The tanks are hidden for every error state, including ones the switch does not handle;
        // ClosePopup shows them again.
        if (ConnectionScript.ins.errorType != ErrorType.None)
        {
            foreach (GameObject go in tanks)
            {
                go.SetActive(false);
            }
        }

        switch (ConnectionScript.ins.errorType)
        {
            case ErrorType.None:
                {
                    // ClosePopup already calls ShowPlayerInfo, so in the no-error case the player
                    // info is filled twice.
                    ClosePopup();
                    ShowPlayerInfo();
                    break;
                }
            case ErrorType.NoDatabaseCredentials:
                {
                    // Clears every PlayerPrefs key except the selected tank's four upgrade levels,
                    // the player info string and the three LastOpenTime values. These are read
                    // before DeleteAll and written back after it. The selected tank is read first
                    // because the upgrade keys are built from its number.
                    byte selectedTank = UserData.SELECTED_TANK;

                    int tankLifeIndex = PlayerPrefs.GetInt("LifeLevelForTank" + selectedTank);
                    int tankSpeedIndex = PlayerPrefs.GetInt("SpeedLevelForTank" + selectedTank);
                    int tankPowerIndex = PlayerPrefs.GetInt("PowerLevelForTank" + selectedTank);
                    int tankArmorIndex = PlayerPrefs.GetInt("ArmorLevelForTank" + selectedTank);
                    string _playerInfoString = UserData.PLAYER_INFO_STRING_DB;
                    string lastOpenTime1 = PlayerPrefs.GetString("LastOpenTime1", "2017|01|06|18|09|00");
                    string lastOpenTime2 = PlayerPrefs.GetString("LastOpenTime2", "2017|01|06|18|09|00");
                    string lastOpenTime3 = PlayerPrefs.GetString("LastOpenTime3", "2017|01|06|18|09|00");
                    PlayerPrefs.DeleteAll();
                    UserData.SELECTED_TANK = selectedTank;
                    PlayerPrefs.SetInt("LifeLevelForTank" + selectedTank, tankLifeIndex);
                    PlayerPrefs.SetInt("SpeedLevelForTank" + selectedTank, tankSpeedIndex);
                    PlayerPrefs.SetInt("PowerLevelForTank" + selectedTank, tankPowerIndex);
                    PlayerPrefs.SetInt("ArmorLevelForTank" + selectedTank, tankArmorIndex);
                    UserData.PLAYER_INFO_STRING_DB = _playerInfoString;
                    PlayerPrefs.SetString("LastOpenTime1", lastOpenTime1);
                    PlayerPrefs.SetString("LastOpenTime2", lastOpenTime2);
                    PlayerPrefs.SetString("LastOpenTime3", lastOpenTime3);
                    // Applies the locally kept profile string, split on ';', so the stats shown
                    // come from the last stored profile.
                    DatabaseConnectionScript.ins.HandleProperties(UserData.PLAYER_INFO_STRING_DB.Split(';'));

                    canvas.SetActive(false);
                    popup.ShowLogin();
                    popup.OpenPopup();
                    break;
                }
            case ErrorType.NoUser:
            case ErrorType.IncorrectPassword:
                {
                    // An unknown user or wrong password reopens the login form with the matching
                    // error message.
                    DatabaseConnectionScript.ins.HandleProperties(UserData.PLAYER_INFO_STRING_DB.Split(';'));

                    canvas.SetActive(false);
                    popup.ShowLogin();
                    popup.ShowError(ConnectionScript.ins.errorType);
                    popup.OpenPopup();
                    break;
                }
            // Network-side failures show only the error popup and no login form; the Retry button
            // leads back into this method.
            case ErrorType.NoInternet:
            case ErrorType.NoPhoton:
            case ErrorType.PhotonFull:
            case ErrorType.NoDatabaseConnection:
                {
                    MyDebug.Log(UserData.PLAYER_INFO_STRING_DB);
                    DatabaseConnectionScript.ins.HandleProperties(UserData.PLAYER_INFO_STRING_DB.Split(';'));

                    canvas.SetActive(false);
                    popup.ShowError(ConnectionScript.ins.errorType);
                    popup.OpenPopup();
                    break;
                }
            // A social login without a linked account asks for a username, which
            // DoneChooseUserNamePressed then handles.
            case ErrorType.NoUserFB:
                {
                    canvas.SetActive(false);
                    popup.ShowChooseUsername();
                    popup.OpenPopup();
                    break;
                }
            default: break;
        }

        return true;
    }

    /// <summary>
    /// Brings back the tanks and canvas, closes the popup, empties the registration fields and
    /// refreshes the stats.
    /// </summary>
    public void ClosePopup()
    {
        foreach (GameObject go in tanks)
        {
            go.SetActive(true);
        }

        canvas.SetActive(true);

        // Account-related errors all collapse into NoDatabaseCredentials, so a later dispatch
        // treats the player as logged out instead of repeating the specific message. Network
        // errors are left unchanged.
        switch (ConnectionScript.ins.errorType)
        {
            case ErrorType.NoUser:
            case ErrorType.NoUserFB:
            case ErrorType.IncorrectPassword:
            case ErrorType.NoDatabaseCredentials:
                ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                break;
        }
        popup.ClosePopup();
        registerConfirmPassword.text = registerPassword.text = registerEmail.text = registerUsername.text = string.Empty;

        ShowPlayerInfo();
    }

    /// <summary>
    /// Fills the welcome line, coins, level, XP bar, region label and login/logout label from
    /// UserData and the Photon settings.
    /// </summary>
    void ShowPlayerInfo()
    {
        welcomeBackText.text = "WELCOME BACK\n" + UserData.USERNAME.ToUpper();
        coinsText.text = string.Empty + UserData.ins.GetCoins();
        levelText.text = string.Empty + UserData.ins.GetLevel();
        // The label reads LOGOUT when a Facebook ID is stored or the username is non-empty. Logout
        // compares the label text exactly, so both strings must keep their three trailing spaces.
        if (PlayerPrefs.GetString("FacebookID") != string.Empty || UserData.USERNAME != string.Empty)
            logoutText.text = "LOGOUT" + "   ";
        else
            logoutText.text = "LOGIN" + "   ";

        // XP progress within the current level; for example, 45 of 150 gives 0.3, so the label
        // shows "30%" and the slider gets 0.3. Only the label's percentage is clamped to 0–100.
        float xpProgress = (float)UserData.ins.GetXp() / UserData.ins.xpForCurrentLevel();
        xpText.text = string.Empty + (int)Mathf.Clamp(xpProgress * 100.0f, 0f, 100f) + "%";
        xpSlider.value = xpProgress;

        // The Photon Cloud host type shows the fixed preferred region. Otherwise the best region
        // from preferences is shown with "(AUTO)", or a blank name when it is none.
        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.PhotonCloud)
        {
            currentRegionText.text = "   CURRENT REGION : " + PhotonNetwork.PhotonServerSettings.PreferredRegion.ToString().ToUpper() + " ";
        }
        else
        {
            CloudRegionCode best = PhotonHandler.BestRegionCodeInPreferences;
            string bestStr = (best == CloudRegionCode.none) ? string.Empty : best.ToString().ToUpper();
            currentRegionText.text = "   CURRENT REGION : " + bestStr + " (AUTO) ";
        }

        // The key defaults to 1, so the panel slides open on the first visit only. Because
        // ConfirmLogout deletes all prefs, it opens again after a logout.
        if (PlayerPrefs.GetInt("OpenMiniButtons", 1) == 1)
        {
            OpenMiniButtons();
            PlayerPrefs.SetInt("OpenMiniButtons", 0);
        }
    }

    /// <summary>
    /// Dispatches on a key string set on the UI buttons; unknown keys do nothing.
    /// </summary>
    public void ButtonPressed(string btn)
    {
        switch (btn)
        {
            case "facebook":
                {
                    Application.OpenURL("https://www.facebook.com/examplegamepage");
                    break;
                }
            case "twitter":
                {
                    Application.OpenURL("https://twitter.com/examplegamepage");
                    break;
                }
            case "store":
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("StoreScene");
                    break;
                }
            case "achievement":
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("AchievementsScene");
                    break;
                }
            case "leaderboard":
                {
                    // The leaderboard prefab is parented to the canvas and stretched to fill it by
                    // zeroing both offsets. Its close button is found by child index (child 1,
                    // then that object's child 3), so reordering the prefab's hierarchy breaks
                    // closing.
                    CloseMiniButtonsWhenOtherButtonIsPressed();
                    GameObject _prefab = Resources.Load<GameObject>("Leaderboard");
                    GameObject leaderboard = Instantiate(_prefab);
                    leaderboard.transform.SetParent(canvas.transform);
                    leaderboard.transform.localScale = Vector3.one;
                    leaderboard.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    leaderboard.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                    leaderboard.transform.GetChild(1).GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Destroy(leaderboard);
                    });
                    break;
                }
            case "nophoton":
                {
                    PhotonNetwork.Disconnect();
                    break;
                }
            default: break;
        }
    }

    /// <summary>
    /// Collapses the mini panel, then opens the region chooser. The label is empty only if
    /// ShowPlayerInfo has not run yet, because it always writes a prefix.
    /// </summary>
    public void CurrentRegionButtonPressed()
    {
        CloseMiniButtonsWhenOtherButtonIsPressed();
        if (string.IsNullOrEmpty(currentRegionText.text))
            return;
        if (chooseRegionCanvas == null)
            chooseRegionCanvas = Instantiate(Resources.Load<GameObject>("ChooseRegionCanvas"));
        else
            chooseRegionCanvas.SetActive(true);
    }

    public void RetryButtonPressed()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        popup.ShowMessage("RECONNECTING...\n\nPLEASE WAIT!");
        // The coroutine reconnects and then calls SwitchConnectionScriptError, which replaces the
        // "reconnecting" message with the matching UI.
        StartCoroutine(ConnectionScript.ins.ReconnectToAllServices(SwitchConnectionScriptError, false));
    }

    public void PlaySinglePlayer()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // The new object carries SinglePlayerScript and is kept across scene loads, so it still
        // exists in GameScene.
        GameObject sp = new GameObject("SinglePlayer");
        SinglePlayerScript spScript = sp.AddComponent<SinglePlayerScript>();
        spScript.enabled = true;
        DontDestroyOnLoad(sp);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene");
    }

    public void QuickPlay()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // The lobby opens when there is no error or when only Photon is unavailable. Any other
        // error runs the dispatch again, which opens the matching popup.
        if (ConnectionScript.ins.errorType == ErrorType.None || ConnectionScript.ins.errorType == ErrorType.NoPhoton)
        {
            LoadingScript.instance.LoadLobby();
            UnityEngine.SceneManagement.SceneManager.LoadScene("LobbyScene");
        }
        else
        {
            SwitchConnectionScriptError();
        }
    }

    public void GoToGaraje()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GarajeScene");
    }

    public void PlayWithFriend()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);

        // Friends play needs a fully clean connection state; every other state shows its popup
        // instead.
        if (ConnectionScript.ins.errorType == ErrorType.None)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("FriendsScene");
        }
        else
        {
            SwitchConnectionScriptError();
        }
    }

    public void Logout()
    {
        CloseMiniButtonsWhenOtherButtonIsPressed();
        // The label set by ShowPlayerInfo decides between opening the login form and asking to
        // confirm the logout.
        if (logoutText.text == "LOGIN" + "   ")
        {
            popup.ShowLogin();
        }
        else
        {
            popup.ShowConfirmLogout();
        }

        canvas.SetActive(false);
        foreach (GameObject go in tanks)
        {
            go.SetActive(false);
        }

        popup.OpenPopup();
    }

    /// <summary>
    /// Wipes all prefs except the three LastOpenTime values, including FacebookID and the
    /// mini-panel flag. It then disconnects Photon and, when one exists, the chat client, and loads
    /// FirstScene.
    /// </summary>
    public void ConfirmLogout()
    {
        string lastOpenTime1 = PlayerPrefs.GetString("LastOpenTime1", "2017|01|06|18|09|00");
        string lastOpenTime2 = PlayerPrefs.GetString("LastOpenTime2", "2017|01|06|18|09|00");
        string lastOpenTime3 = PlayerPrefs.GetString("LastOpenTime3", "2017|01|06|18|09|00");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("LastOpenTime1", lastOpenTime1);
        PlayerPrefs.SetString("LastOpenTime2", lastOpenTime2);
        PlayerPrefs.SetString("LastOpenTime3", lastOpenTime3);

        PhotonNetwork.Disconnect();
        if (FriendInvitationScript.instance.chatClient != null)
        {
            FriendInvitationScript.instance.chatClient.Disconnect();
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene("FirstScene");
    }

    /// <summary>
    /// Acts as a toggle that starts a slide away from the current state. The boxes are hidden while
    /// the panel slides open (_miniIsOpen false) and shown while it slides closed. Calls made
    /// during a slide are ignored.
    /// </summary>
    public void OpenMiniButtons()
    {
        if (!_miniAnimate)
        {
            _miniStartTime = Time.time;
            _miniAnimate = true;
            boxes.SetActive(_miniIsOpen);
        }
    }

    /// <summary>
    /// Flips the shared audio flag, swaps the icon, and stops or restarts the background track to
    /// match.
    /// </summary>
    public void AudioOnOff()
    {
        if (SoundsScript.instance.audioOn)
        {
            audioButton.sprite = audioOffSprite;
            SoundsScript.instance.audioOn = false;
            SoundsScript.instance.StopSound(SoundType.Background_1, true);
        }
        else
        {
            audioButton.sprite = audioOnSprite;
            SoundsScript.instance.audioOn = true;
            SoundsScript.instance.PlaySound(SoundType.Background_1);
        }
    }

    /// <summary>
    /// Starts a closing slide only when the panel is open and idle. The boxes are made visible in
    /// every case.
    /// </summary>
    public void CloseMiniButtonsWhenOtherButtonIsPressed()
    {
        if (!_miniAnimate && _miniIsOpen)
        {
            _miniStartTime = Time.time;
            _miniAnimate = true;
        }

        boxes.SetActive(true);
    }

    /// <summary>
    /// Checks run in this order: empty fields, a username length of 4–20, then forbidden substrings
    /// in the username and password. The login call and the dispatch come last, and the dispatch
    /// reads whatever errorType the login call left.
    /// </summary>
    public void LoginWithUsernameAndPasswordButtonPressed()
    {
        string username = loginUsername.text;
        string password = loginPassword.text;

        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            popup.loginErrorText.text = "PLEASE COMPLETE ALL FIELDS!";
        }
        else
        {
            MyDebug.LogWarning("Testeaza input validation");
            if (username.Length < 4)
            {
                popup.loginErrorText.text = "USERNAME IS TOO SHORT!";
                return;
            }

            if (username.Length > 20)
            {
                popup.loginErrorText.text = "USERNAME IS TOO LONG!";
                return;
            }
            // Splits into 12 entries: seven words and the characters ; = | " '. Input is
            // lowercased and trimmed before each check, so a username such as "Dropkick" is
            // rejected because it contains "drop".
            string[] invalidWords = "update,insert,drop,delete,select,alter,truncate,;,=,|,\",'".Split(',');
            foreach (string invalidWord in invalidWords)
            {
                if (username.ToLower().Trim().Contains(invalidWord))
                {
                    popup.loginErrorText.text = "USERNAME CONTAINS\nINVALID CHARACTERS!";
                    return;
                }
                if (password.ToLower().Trim().Contains(invalidWord))
                {
                    popup.loginErrorText.text = "PASSWORD CONTAINS\nINVALID CHARACTERS!";
                    return;
                }
            }
            ConnectionScript.ins.LoginWithUserNameAndPassword(loginUsername.text, loginPassword.text);
            SwitchConnectionScriptError();
        }
    }

    public void LoginWithFacebookButtonPressed()
    {
        ConnectionScript.ins.LogInToFacebook();
    }

    /// <summary>
    /// Registration checks run in this order: all four fields filled, a username of 4–20
    /// characters, matching passwords, a password of 4–20 characters, forbidden substrings in the
    /// username, password and email, and then the email format. The password is passed through
    /// StringCipher.Encrypt before it is sent.
    /// </summary>
    public void RegisterWithUsernameAndPasswordButtonPressed()
    {
        if (string.IsNullOrEmpty(registerUsername.text) || string.IsNullOrEmpty(registerEmail.text) || string.IsNullOrEmpty(registerPassword.text) || string.IsNullOrEmpty(registerConfirmPassword.text))
        {
            popup.registerErrorText.text = "PLEASE COMPLETE\nALL FIELDS!";
        }
        else
        {

            string username = registerUsername.text;
            string password = registerPassword.text;
            string email = registerEmail.text;

            if (username.Length < 4)
            {
                popup.registerErrorText.text = "USERNAME IS TOO SHORT!";
                return;
            }

            if (username.Length > 20)
            {
                popup.registerErrorText.text = "USERNAME IS TOO LONG!";
                return;
            }

            if (registerPassword.text != registerConfirmPassword.text)
            {
                popup.registerErrorText.text = "PASSWORD DON'T MATCH!";
                return;
            }

            if (password.Length < 4)
            {
                popup.registerErrorText.text = "PASWWORD IS TOO SHORT!";
                return;
            }

            if (password.Length > 20)
            {
                popup.registerErrorText.text = "PASSWORD IS TOO LONG!";
                return;
            }

            string[] invalidWords = "update,insert,drop,delete,select,alter,truncate,;,=,|,\",'".Split(',');
            foreach (string invalidWord in invalidWords)
            {
                if (username.ToLower().Trim().Contains(invalidWord))
                {
                    popup.registerErrorText.text = "USERNAME CONTAINS\nINVALID CHARACTERS!";
                    return;
                }
                if (password.ToLower().Trim().Contains(invalidWord))
                {
                    popup.registerErrorText.text = "PASSWORD CONTAINS\nINVALID CHARACTERS!";
                    return;
                }
                if (email.ToLower().Trim().Contains(invalidWord))
                {
                    popup.registerErrorText.text = "EMAIL CONTAINS\nINVALID CHARACTERS!";
                    return;
                }
            }

            if (!IsValidEmail(email))
            {
                popup.registerErrorText.text = "EMAIL IS NOT IN\nVALID FORMAT!";
                return;
            }

            string res = DatabaseConnectionScript.ins.RegisterWithUsernameAndPassword(registerUsername.text, registerEmail.text, StringCipher.Encrypt(registerPassword.text));

            // A result string that matches none of these cases leaves errorType and the error text
            // unchanged.
            switch (res)
            {
                case DBCon.succes:
                    // On success the player counts as connected: the stats refresh, chat connects,
                    // and the popup stays open showing the activation notice.
                    ConnectionScript.ins.errorType = ErrorType.None;

                    ShowPlayerInfo();
                    FriendInvitationScript.instance.ConnectToChat();
                    popup.ShowMessage("ACCOUNT CREATED !\n\n" +
                        "PLEASE CHECK YOUR EMAIL TO ACTIVATE ACCOUNT " +
                        "OR YOUR ACCOUNT WILL BE DELETED AFTER 14 DAYS!\n\n" +
                        "CHECK SPAM FOLDER TOO !");
                    break;
                case DBCon.connectionTimeOut:
                    ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                    popup.registerErrorText.text = "DATABASE CONNECTION FAILED!";
                    break;
                case DBCon.unableToAddANewUser:
                    ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                    popup.registerErrorText.text = "DATABASE CONNECTION FAILED!";
                    break;
                case DBCon.userNameAlreadyExist:
                    ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                    popup.registerErrorText.text = "USERNAME ALREADY TAKEN";
                    break;
                case DBCon.emailAlreadyExist:
                    ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                    popup.registerErrorText.text = "EMAIL ALREADY TAKEN";
                    break;
                case DBCon.error:
                    ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                    popup.registerErrorText.text = "DATABASE CONNECTION FAILED!";
                    break;
            }
        }
    }

    bool IsValidEmail(string strIn)
    {
        Regex validEmailRegex = new Regex(@"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");

        if (String.IsNullOrEmpty(strIn))
            return false;

        // Return true if strIn is in valid e-mail format.
        return validEmailRegex.IsMatch(strIn);
    }

    /// <summary>
    /// Handles the outcome of a Facebook login; error values other than the three listed are
    /// ignored.
    /// </summary>
    public void AfterLoginToFacebookWithDatabaseError(ErrorType error)
    {
        if (error == ErrorType.NoUserFB)
        {
            popup.ShowChooseUsername();
        }
        else if (error == ErrorType.NoDatabaseConnection)
        {
            popup.ShowError(ErrorType.NoDatabaseConnection);
        }
        else if (error == ErrorType.None)
        {
            // ShowPlayerInfo runs before FacebookID is stored, so the label may still read LOGIN
            // until ClosePopup refreshes it.
            ShowPlayerInfo();
            PlayerPrefs.SetString("FacebookID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            ClosePopup();
        }
    }

    /// <summary>
    /// Validates the chosen username and registers it against the Facebook user ID, together with
    /// any email stored in prefs. The name is sent uppercased.
    /// </summary>
    public void DoneChooseUserNamePressed()
    {
        string userName = popup.userNameChoosen.text.Trim();
        // errorType leaves NoUserFB before validation, so an early return or a failure leaves the
        // player treated as logged out.
        ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
        if (userName.Length < 4)
        {
            popup.loginErrorText.text = "USERNAME IS TOO SHORT!";
            return;
        }

        if (userName.Length > 20)
        {
            popup.loginErrorText.text = "USERNAME IS TOO LONG!";
            return;
        }
        string[] invalidWords = "update,insert,drop,delete,select,alter,truncate,;,=,|,\",'".Split(',');
        foreach (string invalidWord in invalidWords)
        {
            if (userName.ToLower().Trim().Contains(invalidWord))
            {
                popup.loginErrorText.text = "USERNAME CONTAINS\nINVALID CHARACTERS!";
                return;
            }
        }

        MyDebug.Log("Ma folosesc de FB-UserId la apelul RegisterWithFacebook(....)");
        string res = DatabaseConnectionScript.ins.RegisterWithFacebook(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, userName.ToUpper(), PlayerPrefs.GetString("Email", string.Empty));
        MyDebug.Log("OK - Ma folosesc de FB-UserId la apelul RegisterWithFacebook(....)");
        // Any result not listed, including emailAlreadyExist, leaves the popup open without a
        // message.
        switch (res)
        {
            case DBCon.succes:
                ConnectionScript.ins.errorType = ErrorType.None;
                ShowPlayerInfo();
                FriendInvitationScript.instance.ConnectToChat();
                ClosePopup();
                break;
            case DBCon.connectionTimeOut:
                ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                popup.loginErrorText.text = "DATABASE CONNECTION FAILED!";
                break;
            case DBCon.unableToAddANewUser:
                ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                popup.loginErrorText.text = "DATABASE CONNECTION FAILED!";
                break;
            case DBCon.userNameAlreadyExist:
                ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                popup.loginErrorText.text = "USERNAME ALREADY TAKEN";
                break;
            case DBCon.error:
                ConnectionScript.ins.errorType = ErrorType.NoDatabaseCredentials;
                popup.loginErrorText.text = "DATABASE CONNECTION FAILED!";
                break;
        }
    }

    /// <summary>
    /// Moves the mini panel for an active slide. t is the elapsed time divided by 0.15 s, clamped
    /// to 0–1. At 0.075 s, t is 0.5 and x sits at 547.5, halfway between 1050 and 45. When t
    /// reaches 1 the open state flips and the slide stops.
    /// </summary>
    void Update()
    {
        if (_miniAnimate)
        {
            var t = Mathf.Clamp01((Time.time - _miniStartTime) / 0.15f);
            Vector3 pos;
            if (!_miniIsOpen)
                pos = Vector3.Lerp(_miniPanelClosedPos, _miniPanelOpenedPos, t);
            else
                pos = Vector3.Lerp(_miniPanelOpenedPos, _miniPanelClosedPos, t);

            _miniPanel.localPosition = pos;

            if (t >= 1)
            {
                _miniAnimate = false;
                _miniIsOpen = !_miniIsOpen;
            }
        }
    }

    /// <summary>
    /// Any error shows NOT CONNECTED and returns early, which also skips the badge update.
    /// Otherwise a positive ping is shown white under 80 ms, orange from 80 to 99 ms and red from
    /// 100 ms up, and the label is hidden for 0 or below.
    /// </summary>
    void LateUpdate()
    {
        if (ConnectionScript.ins.errorType != ErrorType.None)
        {
            pingText.enabled = true;
            pingText.text = "   NOT CONNECTED";
            return;
        }
        int ping = PhotonNetwork.GetPing();
        if (ping > 0)
        {
            pingText.enabled = true;
            pingText.text = "   " + "PING" + " : " + ping;
            if (ping < 80)
                pingText.color = Color.white;
            else if (ping < 100)
            {
                pingText.color = pingOrangeColor;
            }
            else
            {
                pingText.color = pingRedColor;
            }
        }
        else
            pingText.enabled = false;

        // The badge counts pending friend requests plus game invitations, and it is hidden when
        // the total is zero.
        int noOfNotifications = FriendInvitationScript.instance.friendsRequest.Count;
        noOfNotifications += FriendInvitationScript.instance.friendsInvitations.Count;
        if (noOfNotifications > 0)
        {
            friendsNotificationText.text = string.Empty + noOfNotifications;
            friendsNotificationText.enabled = true;
        }
        else
        {
            friendsNotificationText.enabled = false;
        }
    }
}
