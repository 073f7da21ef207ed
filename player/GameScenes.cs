// The scenes and prefabs of the game, built in code (the scene files are not part of the scripts):
// each builder creates the objects that carry the scene's scripts, wires the buttons to their
// handlers as the inspector does and sets the inspector values the code needs; serialized fields
// left empty get blank placeholders.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>
    /// Registers the scenes under the build indices 0, 1 and 3 and five prefabs by path, then hands
    /// over to RegisterMore. Program calls this before it loads any scene, so every name it asks
    /// for is already known to Engine.
    /// </summary>
    public static void Register()
    {
        Scene("FirstScene", 0, FirstScene);
        Scene("MenuScene", 1, MenuScene);
        Scene("AchievementsScene", 3, AchievementsScene);
        // This path is the same string FirstScene passes to Resources.Load for the friend
        // invitations' popup prefab.
        Prefab("NotificationPopup", NotificationPopup);
        Prefab("Leaderboard", Leaderboard);
        Prefab("ChooseRegionCanvas", ChooseRegionCanvas);
        Prefab("BoxReward", BoxReward);
        // The light effect has no builder method of its own: a bare object carrying only a
        // SpriteRenderer and no script.
        Prefab("BoxLightEffect", () => Build.Obj("BoxLightEffect", null, typeof(SpriteRenderer)));
        RegisterMore();
    }

    /// <summary>
    /// A partial method: if no other part of this class implements it, the C# compiler drops both
    /// this declaration and the call in Register.
    /// </summary>
    static partial void RegisterMore();

    /// <summary>
    /// The builder's returned object is discarded. Build.FillAll is called after it returns and
    /// with no root, whereas Prefab passes the prefab's root.
    /// </summary>
    static void Scene(string name, int index, Func<GameObject> builder)
    {
        Engine.RegisterScene(name, index, () => { builder(); Build.FillAll(); });
    }

    /// <summary>
    /// The builder is wrapped in a lambda and not called here. FillAll gets the built root, and
    /// that same root is what the registered function returns.
    /// </summary>
    static void Prefab(string path, Func<GameObject> builder)
    {
        Engine.RegisterPrefab(path, () => { var root = builder(); Build.FillAll(root); return root; });
    }

    /// <summary>
    /// Reflection is used for fields that are named by a string, whether public or not. GetField
    /// returns null for a name that does not match, so SetValue then throws; a value of the wrong
    /// type also throws.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>A button wired to a handler, as the inspector wires it.</summary>
    static Button Button(string name, Transform parent, UnityEngine.Object target, string method, object argument = null, string label = null)
    {
        // A click listener is added by target and method name with an optional fixed argument, so
        // a handler renamed in its script is not caught at compile time.
        var b = Build.Button(name, parent, label);
        b.onClick.AddPersistentListener(target, method, argument);
        return b;
    }

    static InputField Input(string name, Transform parent)
    {
        // The InputField sits beside an Image, and its child Text becomes textComponent.
        // Program.Screen skips such child texts and reports the field's own text instead.
        var field = Build.Ui(name, parent, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        field.textComponent = Build.Text("Text", field.transform);
        return field;
    }

    static GameObject Camera()
    {
        // The "MainCamera" tag keeps the camera out of the tagged sprites that Program.Screen
        // lists.
        var cam = Build.Obj("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        // At z = -10 the camera looks toward the sprites built at the origin's depth.
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static GameObject FirstScene()
    {
        Camera();
        // The sounds and fading objects are roots of the first scene, created before the managers.
        var sounds = Build.Obj("Sounds").AddComponent<SoundsScript>();
        Build.Obj("Fading").AddComponent<FadingScript>();
        var splash = Build.Ui("Splash", null, typeof(Canvas));
        Build.Text("Text", splash.transform, "LOADING...");

        // One object carries the manager scripts. The order of AddComponent calls is the order in
        // which they are attached.
        var managers = Build.Obj("Managers");
        managers.AddComponent<UserData>();
        managers.AddComponent<ConnectionScript>();
        managers.AddComponent<DatabaseConnectionScript>();
        var loading = managers.AddComponent<LoadingScript>();
        // The loading overlay is a child of the managers. It is deactivated below, once its
        // background and text are in place.
        loading.overlay = Build.Ui("LoadingOverlay", managers.transform, typeof(Canvas));
        loading.backgroundSprite = Build.Add<SpriteRenderer>("Background", loading.overlay.transform);
        Build.Text("Text", loading.overlay.transform, "LOADING...");
        loading.overlay.SetActive(false);
        managers.AddComponent<AchievementsScript>();
        var invitations = managers.AddComponent<FriendInvitationScript>();
        // The cast yields null if nothing is loaded under that name. The path matches the
        // NotificationPopup prefab registered above.
        invitations.notificationPopupPrefab = (GameObject)Resources.Load("NotificationPopup");
        managers.AddComponent<AdMobAds>();
        // The Unity Ads id is set through Set, by field name, rather than by a member access like
        // the others.
        Set(managers.AddComponent<UnityAds>(), "androidGameId", "1486550");
        return managers;
    }

    static GameObject NotificationPopup()
    {
        var root = Build.Ui("NotificationPopup", null, typeof(Canvas));
        // The popup's box and its X are plain buttons with no listener added here.
        var box = Build.Button("Box", root.transform);
        Build.Text("Text", box.transform);
        Build.Button("Close", box.transform, "X");
        return root;
    }

    static GameObject MenuScene()
    {
        Camera();
        // The popup starts before the menu, which opens it in its own Start.
        var popup = Build.Ui("Popup", null, typeof(Canvas), typeof(Animator)).AddComponent<PopupScript>();
        var menuObject = Build.Obj("Menu");
        var menu = menuObject.AddComponent<InitializationMenuScript>();
        menu.background = Build.Obj("Background", null, typeof(SpriteRenderer));
        var canvas = Build.Ui("Canvas", null, typeof(Canvas));
        menu.canvas = canvas;
        var c = canvas.transform;

        // The top bar's texts, slider and region button all land in menu fields the script fills
        // at run time.
        var top = Build.Ui("TopBar", c).transform;
        menu.welcomeBackText = Build.Text("WelcomeBack", top);
        menu.coinsText = Build.Text("Coins", top);
        menu.levelText = Build.Text("Level", top);
        menu.xpText = Build.Text("Xp", top);
        menu.xpSlider = Build.Add<Slider>("XpSlider", top);
        menu.pingText = Build.Text("Ping", top);
        // currentRegionText is the Text made inside the CurrentRegion button, whose click calls
        // CurrentRegionButtonPressed.
        menu.currentRegionText = Build.Text("Text", Button("CurrentRegion", top, menu, "CurrentRegionButtonPressed").transform);

        Button("SinglePlayer", c, menu, "PlaySinglePlayer", null, "SINGLE PLAYER");
        Button("QuickPlay", c, menu, "QuickPlay", null, "QUICK PLAY");
        Button("Garage", c, menu, "GoToGaraje", null, "GARAGE");
        var friends = Button("PlayWithFriends", c, menu, "PlayWithFriend", null, "PLAY WITH FRIENDS");
        menu.friendsNotificationText = Build.Text("Notifications", friends.transform);
        // Store, Achievements, Leaderboard, Facebook and Twitter all call the one ButtonPressed
        // handler. The fixed string argument ("store", "achievement", "leaderboard", ...) is what
        // tells the cases apart.
        Button("Store", c, menu, "ButtonPressed", "store", "STORE");
        Button("Achievements", c, menu, "ButtonPressed", "achievement", "ACHIEVEMENTS");
        Button("Leaderboard", c, menu, "ButtonPressed", "leaderboard", "LEADERBOARD");

        // The panel's RectTransform is stored, not the GameObject; the Open, Audio, social and
        // Logout buttons are built inside it.
        menu._miniPanel = Build.Ui("MiniButtons", c).GetComponent<RectTransform>();
        var mini = menu._miniPanel.transform;
        Button("Open", mini, menu, "OpenMiniButtons", null, "...");
        // audioButton keeps the Audio button's Image rather than the Button.
        menu.audioButton = Button("Audio", mini, menu, "AudioOnOff").GetComponent<Image>();
        Button("Facebook", mini, menu, "ButtonPressed", "facebook", "FACEBOOK");
        Button("Twitter", mini, menu, "ButtonPressed", "twitter", "TWITTER");
        menu.logoutText = Build.Text("Text", Button("Logout", mini, menu, "Logout").transform);

        menu.boxes = Build.Ui("Boxes", c);
        // Indexed by box, so box 1 gets countTime 2, box 2 gets 6 and box 3 gets -1. The array
        // length must match the loop's count of 3.
        int[] hours = { 2, 6, -1 };
        for (int i = 0; i < 3; i++)
        {
            // Each box carries an Image, a Button and an Animator. Its DailyBonusScript knows its
            // 1-based number and receives the clicks through Redeem.
            var box = Build.Ui("Box" + (i + 1), menu.boxes.transform, typeof(Image), typeof(Button), typeof(Animator));
            var bonus = box.AddComponent<DailyBonusScript>();
            bonus.boxNumber = i + 1;
            bonus.countTime = hours[i];
            bonus.text = Build.Text("Text", box.transform);
            bonus.videoIcon = Build.Ui("VideoIcon", box.transform, typeof(Image));
            box.GetComponent<Button>().onClick.AddPersistentListener(bonus, "Redeem");
        }

        var tanks = Build.Obj("Tanks");
        // Exactly three tank sprites, named Tank1 to Tank3 under one Tanks root, fill the three
        // slots of the array.
        menu.tanks = new GameObject[3];
        for (int i = 0; i < 3; i++) menu.tanks[i] = Build.Obj("Tank" + (i + 1), tanks.transform, typeof(SpriteRenderer));

        // Popup fills the script made at the start of MenuScene and returns that same instance.
        menu.popup = Popup(menu, popup);
        return menuObject;
    }

    /// <summary>
    /// Fills the popup's panel. Its buttons call handlers on the menu, while its input fields
    /// report changes to the popup's UpperCaseInputField with a fixed key.
    /// </summary>
    static PopupScript Popup(InitializationMenuScript menu, PopupScript popup)
    {
        var root = popup.gameObject;
        popup.semitransparentBackground = Build.Ui("SemitransparentBackground", root.transform, typeof(Image));
        // The dimmed background starts inactive.
        popup.semitransparentBackground.SetActive(false);
        var panel = Build.Ui("Panel", root.transform).transform;
        // The Animator's "down" name is bound to the panel object through BindActive.
        root.GetComponent<Animator>().BindActive("down", panel.gameObject);

        popup.message = Build.Text("Message", panel);
        popup.errorMessageWithRetry = Build.Ui("ErrorWithRetry", panel);
        popup.errorMessageWithRetryText = Build.Text("Text", popup.errorMessageWithRetry.transform);
        Button("Retry", popup.errorMessageWithRetry.transform, menu, "RetryButtonPressed", null, "RETRY");

        popup.loginGroup = Build.Ui("LoginGroup", panel);
        var login = popup.loginGroup.transform;
        popup.loginErrorText = Build.Text("LoginErrorText", login, "WELCOME!\nPLEASE LOGIN TO KEEP YOUR GAME SAVE UP TO DATE!");
        popup.login = Build.Ui("Login", login);
        // The chained assignment gives the popup and the menu the same InputField.
        popup.loginUsername = menu.loginUsername = Input("LoginUsername", popup.login.transform);
        // The listener is added with the fixed argument "LOGIN_USERNAME". The choose-name and
        // register fields use "USERNAME" and "REGISTER_USERNAME" in the same way.
        menu.loginUsername.onValueChanged.AddPersistentListener(popup, "UpperCaseInputField", "LOGIN_USERNAME");
        menu.loginPassword = Input("LoginPassword", popup.login.transform);
        Button("LoginButton", popup.login.transform, menu, "LoginWithUsernameAndPasswordButtonPressed", null, "LOGIN");
        popup.loginFacebookButton = Button("FacebookLogin", login, menu, "LoginWithFacebookButtonPressed", null, "LOGIN WITH FACEBOOK").gameObject;
        var choose = Input("ChooseUserName", login);
        // Each CheckSpell is handed the field it sits on.
        choose.gameObject.AddComponent<CheckSpell>().inputField = choose;
        choose.onValueChanged.AddPersistentListener(popup, "UpperCaseInputField", "USERNAME");
        popup.chooseUserNameField = choose.gameObject;
        // userNameChoosen is the field's text component, not the InputField.
        popup.userNameChoosen = choose.textComponent;
        popup.doneButton = Button("Done", login, menu, "DoneChooseUserNamePressed", null, "DONE").gameObject;
        Button("Close", panel, menu, "ClosePopup", null, "X");

        popup.registerGroup = Build.Ui("RegisterGroup", panel);
        var register = popup.registerGroup.transform;
        popup.registerErrorText = Build.Text("RegisterErrorText", register, "PLEASE COMPLETE ALL FIELDS\nAND USE AN VALID EMAIL ADDRESS\n(NECESSARY FOR ACTIVATION)");
        popup.registerUsername = menu.registerUsername = Input("RegisterUsername", register);
        menu.registerUsername.gameObject.AddComponent<CheckSpell>().inputField = menu.registerUsername;
        menu.registerUsername.onValueChanged.AddPersistentListener(popup, "UpperCaseInputField", "REGISTER_USERNAME");
        menu.registerEmail = Input("RegisterEmail", register);
        menu.registerPassword = Input("RegisterPassword", register);
        menu.registerConfirmPassword = Input("RegisterConfirmPassword", register);
        Button("RegisterButton", register, menu, "RegisterWithUsernameAndPasswordButtonPressed", null, "REGISTER");
        // Switching between login and register uses no script: two SetActive listeners per button
        // hide one group and show the other, in the order they are added.
        var toLogin = Build.Button("ToLogin", register, "BACK TO LOGIN");
        toLogin.onClick.AddPersistentListener(popup.registerGroup, "SetActive", false);
        toLogin.onClick.AddPersistentListener(popup.loginGroup, "SetActive", true);
        var toRegister = Build.Button("ToRegister", login, "CREATE ACCOUNT");
        toRegister.onClick.AddPersistentListener(popup.loginGroup, "SetActive", false);
        toRegister.onClick.AddPersistentListener(popup.registerGroup, "SetActive", true);

        popup.logoutConfirm = Build.Ui("LogoutConfirm", panel);
        Build.Text("Text", popup.logoutConfirm.transform, "ARE YOU SURE YOU WANT TO LOGOUT?");
        Button("Yes", popup.logoutConfirm.transform, menu, "ConfirmLogout", null, "YES");
        Button("No", popup.logoutConfirm.transform, menu, "ClosePopup", null, "NO");
        // HideAll is called last, once every field of the popup has been assigned.
        popup.HideAll();
        return popup;
    }

    static GameObject Leaderboard()
    {
        var root = Build.Ui("Leaderboard", null, typeof(Image));
        var board = root.AddComponent<LeaderboardScript>();
        // Layout numbers are read by LeaderboardScript: 600 wide, 60 per line, 10 between lines.
        board.panelRectWidth = 600;
        board.lineRectHeight = 60;
        board.spacing = 10;
        Build.Ui("Background", root.transform, typeof(Image));
        var frame = Build.Ui("Frame", root.transform).transform;
        Build.Text("Title", frame, "LEADERBOARD");
        // The player's own line uses the same Line layout as the row prefab below.
        board.myLine = Line("MyLine", frame);
        var scroll = Build.Ui("Scroll", frame, typeof(ScrollRect));
        board.panel = Build.Ui("Panel", scroll.transform).GetComponent<RectTransform>();
        Button("Close", frame, board, "ButtonPressed", null, "X");
        // messageText is a GameObject carrying both a Text and a Button.
        board.messageText = Build.Ui("Message", root.transform, typeof(Text), typeof(Button));
        // With a null parent the row becomes a separate root, kept only as the template for
        // leaderboard lines.
        board.leaderboardUserLinePrefab = Line("LeaderboardLine", null);
        // The array holds 17 null entries here.
        board.ranksImages = new Sprite[17];
        return root;
    }

    static GameObject Line(string name, Transform parent)
    {
        // Children in fixed order: Rank, Name, Score, then RankImage.
        var line = Build.Ui(name, parent);
        Build.Text("Rank", line.transform);
        Build.Text("Name", line.transform);
        Build.Text("Score", line.transform);
        Build.Add<Image>("RankImage", line.transform);
        return line;
    }

    static GameObject ChooseRegionCanvas()
    {
        var root = Build.Ui("ChooseRegionCanvas", null, typeof(Canvas));
        var regions = root.AddComponent<ChooseRegionScript>();
        regions.regionListHolder = Build.Ui("RegionList", root.transform);
        // Two parallel arrays of 11. names are ChooseRegionScript's field names, and labels give
        // the object name and the upper-cased text. For example, index 3 builds object "Europe"
        // with text "EUROPE" and stores the toggle in reg_europa.
        string[] names = { "reg_auto", "reg_asia", "reg_australia", "reg_europa", "reg_japonia", "reg_us", "reg_canada", "reg_india", "reg_korea", "reg_southAmerica", "reg_usw" };
        string[] labels = { "Auto", "Asia", "Australia", "Europe", "Japan", "US", "Canada", "India", "Korea", "SouthAmerica", "USWest" };
        for (int i = 0; i < names.Length; i++)
        {
            var toggle = Build.Ui(labels[i], regions.regionListHolder.transform, typeof(Toggle));
            Build.Text("Label", toggle.transform, labels[i].ToUpper());
            // The toggle's own GameObject is the fixed argument, so SelectRegion can tell which
            // toggle changed.
            toggle.GetComponent<Toggle>().onValueChanged.AddPersistentListener(regions, "SelectRegion", toggle);
            // Set throws if a name has no matching field, which stops the build.
            Set(regions, names[i], toggle);
        }
        regions.buttonsHolder = Build.Ui("Buttons", root.transform);
        Build.Text("Text", regions.buttonsHolder.transform, "CHANGE THE REGION AND RECONNECT?");
        // ConfirmOrBackButtonPressed gets 1 for confirm and 0 for back.
        Button("Confirm", regions.buttonsHolder.transform, regions, "ConfirmOrBackButtonPressed", 1, "CONFIRM");
        Button("Back", regions.buttonsHolder.transform, regions, "ConfirmOrBackButtonPressed", 0, "BACK");
        // The confirm prompt starts hidden; only the list and the APPLY button show.
        regions.buttonsHolder.SetActive(false);
        regions.closeButton = Button("Close", root.transform, regions, "CloseAndApplyButtonPressed", null, "APPLY").gameObject;
        return root;
    }

    static GameObject BoxReward()
    {
        // Unlike the other builders, the reward panel's root is built with no Canvas, and its OK
        // button has no listener.
        var root = Build.Ui("BoxReward", null);
        Build.Ui("Background", root.transform, typeof(Image));
        Build.Text("Title", root.transform, "DAILY BONUS");
        Build.Text("Message", root.transform);
        Build.Button("Ok", root.transform, "OK");
        return root;
    }

    /// <summary>
    /// Holds 19 keys in the same order as achievementFields: key i names the row and the redeem
    /// argument, and field i receives that row.
    /// </summary>
    static readonly string[] achievementKeys =
    {
        "preparator", "rookie", "victory", "immortal", "switcherinho", "twoinone", "kamikaze", "whosyourdaddy",
        "sharing", "justabadday", "ontheedge", "level", "respected", "undefeatable", "win", "kill", "rocket", "laser", "bomb",
    };

    /// <summary>
    /// These are names of fields on InitializationAchievementsScript, set by reflection. Both
    /// arrays must stay the same length and order.
    /// </summary>
    static readonly string[] achievementFields =
    {
        "_achThePreparator", "_achTheRookie", "_achVictory", "_achTheImmortal", "_achSwitcherinho", "_achTwoInOne",
        "_achKamikaze", "_achWhosYourDaddy", "_achSharing", "_achJustABadDay", "_achOnTheEdge", "_levelAch",
        "_theRespected", "_achUndefeatable", "_winAch", "_killAch", "_rocketAch", "_laserAch", "_bombAch",
    };

    static GameObject AchievementsScene()
    {
        Camera();
        var screen = Build.Obj("Achievements");
        var achievements = screen.AddComponent<InitializationAchievementsScript>();
        achievements.background = Build.Obj("Background", null, typeof(SpriteRenderer));
        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;
        achievements.completedText = Build.Text("Completed", canvas);
        Button("Back", canvas, achievements, "BackToMenu", null, "BACK");
        // Rows go inside Content, which is nested under a ScrollRect.
        var content = Build.Ui("Content", Build.Ui("Scroll", canvas, typeof(ScrollRect)).transform).transform;
        for (int i = 0; i < achievementKeys.Length; i++)
        {
            // Rows are named after the key, for example "Row_kamikaze".
            var row = Build.Ui("Row_" + achievementKeys[i], content).transform;
            var bar = Build.Ui("Bar", row, typeof(Image));
            // slider is the Fill image's Transform, not a Slider. The Redeem button passes the
            // row's key, such as "kamikaze", to RedeemAchievement.
            var a = new Achievement
            {
                title = Build.Text("Title", row),
                description = Build.Text("Description", row),
                rewardValue = Build.Text("Reward", row),
                slider = Build.Ui("Fill", bar.transform, typeof(Image)).transform,
                sliderText = Build.Text("Progress", bar.transform),
                textOverIcon = Build.Text("Target", row),
                completedText = Build.Text("Completed", row, "COMPLETED").gameObject,
                redeemButton = Button("Redeem", row, achievements, "RedeemAchievement", achievementKeys[i], "REDEEM").gameObject,
                doneBanner = Build.Text("Done", row, "DONE").gameObject,
            };
            // For example, row 6 ("kamikaze") is stored into _achKamikaze.
            Set(achievements, achievementFields[i], a);
        }
        return screen;
    }
}
