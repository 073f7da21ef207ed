// The scenes reached from the menu's buttons: the store, the garage, friends and the online lobby,
// with their prefabs.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>
    /// Registers the four menu scenes, numbered 4 to 7, and their prefabs. It then calls
    /// RegisterMatch, so this one call also registers the match scenes and prefabs.
    /// </summary>
    static partial void RegisterMore()
    {
        Scene("StoreScene", 4, StoreScene);
        Scene("GarajeScene", 5, GarajeScene);
        Scene("FriendsScene", 6, FriendsScene);
        Scene("LobbyScene", 7, LobbyScene);
        Prefab("StoreGameObject", () => { var go = Build.Obj("StoreGameObject"); go.AddComponent<StoreScript>(); return go; });
        Prefab("NotEnoughCoins", NotEnoughCoins);
        Prefab("FriendLine", FriendLine);
        // An invite line gets ACCEPT and REJECT buttons and a player line gets ADD. Labels are the
        // upper-cased button names, and no script is attached.
        Prefab("InviteLine", () => PlayerLine("InviteLine", "Accept", "Reject"));
        Prefab("PlayerLine", () => PlayerLine("PlayerLine", "Add"));
        // Both the friends scene and the lobby load this prefab as gameManagerPrefab.
        Prefab("GameManager", () => Build.Obj("GameManager", null, typeof(PhotonView), typeof(GameManagerScript)));
        RegisterMatch();
    }

    /// <summary>
    /// This is a partial method declaration whose body lives in the match file. If no body existed,
    /// C# would drop the call in RegisterMore.
    /// </summary>
    static partial void RegisterMatch();

    static GameObject StoreScene()
    {
        Camera();
        var store = Build.Obj("Store").AddComponent<InitializationStoreScript>();
        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;
        store.toBeDeactivatedOnBuy = Build.Ui("Packs", canvas);
        // Each pack button passes "COINS_" plus its amount, such as "COINS_5000", to HandleButton.
        // Back passes "BACK" to the same handler.
        foreach (var pack in new[] { "1000", "5000", "15000", "50000", "75000", "100000" })
            Button("Coins" + pack, store.toBeDeactivatedOnBuy.transform, store, "HandleButton", "COINS_" + pack, pack + " COINS");
        Button("Back", store.toBeDeactivatedOnBuy.transform, store, "HandleButton", "BACK", "BACK");
        // The packs and Back sit under toBeDeactivatedOnBuy. The PleaseWait group is
        // toBeActivatedOnBuy and starts hidden.
        store.toBeActivatedOnBuy = Build.Ui("PleaseWait", canvas);
        Build.Text("Text", store.toBeActivatedOnBuy.transform, "PLEASE WAIT...");
        store.toBeActivatedOnBuy.SetActive(false);
        return store.gameObject;
    }

    static GameObject NotEnoughCoins()
    {
        var root = Build.Ui("NotEnoughCoins", null, typeof(Canvas));
        var popup = root.AddComponent<NotEnoughCoinsScript>();
        popup.text = Build.Text("Text", root.transform);
        Button("Close", root.transform, popup, "CloseButton", null, "OK");
        return root;
    }

    static GameObject GarajeScene()
    {
        // The table starts before the garage manager, which shows the selected tank on it in Start.
        var tableCanvas = Build.Ui("TableCanvas", null, typeof(Canvas));
        var tableObject = Build.Ui("Table", tableCanvas.transform);
        // The table is scaled 100 times in x and y.
        tableObject.transform.localScale = new Vector3(100, 100, 1);
        var table = tableObject.AddComponent<TableScript>();
        table.thisTransform = tableObject.GetComponent<RectTransform>();
        table.tankNameText = Build.Text("TankName", tableObject.transform);
        table.coinsText = Build.Text("Coins", tableObject.transform);
        table.levelPointsText = Build.Text("LevelPoints", tableObject.transform);
        table.comingSoonText = Build.Text("ComingSoon", tableObject.transform, "COMING SOON").gameObject;
        table.comingSoonText.SetActive(false);
        table.statsGroup = Build.Ui("Stats", tableObject.transform);
        // There are 4 stats with a Minus and a Plus each, which gives exactly 8 buttons.
        table.buttons = new GameObject[8];
        int b = 0;
        foreach (var stat in new[] { "Life", "Speed", "Power", "Armor" })
        {
            var row = Build.Ui(stat, table.statsGroup.transform).transform;
            var circles = new SpriteRenderer[10];
            for (int i = 0; i < 10; i++) circles[i] = Build.Add<SpriteRenderer>("Circle" + i, row);
            // The ten circles go to the field named from the stat, for example lifeCircles for
            // Life.
            Set(table, stat.ToLower() + "Circles", circles);
            // b advances by two per stat. Life gets slots 0 and 1, Speed 2 and 3, Power 4 and 5,
            // and Armor 6 and 7. The argument is the stat plus the direction, such as "ArmorPlus".
            table.buttons[b++] = Button("Minus", row, table, "UpdateStats", stat + "Minus", "-").gameObject;
            table.buttons[b++] = Button("Plus", row, table, "UpdateStats", stat + "Plus", "+").gameObject;
        }

        // The camera and the garage manager are built after the table, as the comment above
        // requires.
        var camera = Camera();
        var garage = camera.AddComponent<GarajeInterfaceManagerScript>();
        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;
        garage.leftArrow = Button("LeftArrow", canvas, garage, "LeftArrowPressed", null, "<");
        garage.rightArrow = Button("RightArrow", canvas, garage, "RightArrowPressed", null, ">");
        garage.selectOrBuyButton = Button("SelectOrBuy", canvas, garage, "SelectOrBuyPressed", null, "");
        garage.selectOrBuyText = garage.selectOrBuyButton.transform.GetChild(0).GetComponent<Text>();
        // The table and the garage manager share the same select-or-buy button.
        table.button = garage.selectOrBuyButton;
        garage.weaponsButton = Button("Weapons", canvas, garage, "WeaponsButtonPressed", null, "WEAPONS");
        Button("Back", canvas, garage, "BackToMenu", null, "BACK");

        garage.weaponsCanvas = Build.Ui("WeaponsCanvas", null, typeof(Canvas));
        // The weapons canvas starts hidden and is opened from the WEAPONS button.
        garage.weaponsCanvas.SetActive(false);
        var weapons = garage.weaponsCanvas.AddComponent<WeaponsScript>();
        var w = garage.weaponsCanvas.transform;
        weapons.coinsText = Build.Text("Coins", w);
        weapons.scroll = Build.Add<ScrollRect>("Scroll", w);
        string[] names = { "laserLength", "laserDamage", "bombRadius", "bombDamage", "rocketSpeed", "rocketDamage", "shieldDuration", "shieldLife" };
        // names and guns are parallel arrays and must keep the same length and order. Entry i
        // pairs a field prefix with the UpGun value passed to UpgradeWeaponsWithName.
        UpGun[] guns = { UpGun.LaserLength, UpGun.LaserDamage, UpGun.BombRadius, UpGun.BombDamage, UpGun.RocketSpeed, UpGun.RocketDamage, UpGun.ShieldDuration, UpGun.ShieldLife };
        for (int i = 0; i < names.Length; i++)
        {
            // The row name is the field prefix with its first letter upper-cased: "bombRadius"
            // becomes "BombRadius".
            var row = Build.Ui(char.ToUpper(names[i][0]) + names[i].Substring(1), weapons.scroll.transform).transform;
            // Each row fills three fields named from the prefix, for example laserLengthLevel,
            // laserLengthCost and icon_laserLength.
            Set(weapons, names[i] + "Level", Build.Text("Level", row));
            var price = Button("Upgrade", row, weapons, "UpgradeWeaponsWithName", (int)guns[i], "").transform;
            // The cost Text is read as the upgrade button's first child before the coin icon is
            // added on the next line.
            Set(weapons, names[i] + "Cost", price.GetChild(0).GetComponent<Text>());
            Set(weapons, "icon_" + names[i], Build.Ui("CoinIcon", price, typeof(Image)));
        }
        Button("Close", w, weapons, "CloseButton", null, "BACK");
        return camera;
    }

    static GameObject FriendLine()
    {
        var line = Build.Ui("FriendLine", null);
        var script = line.AddComponent<FriendLineScript>();
        script.friendName = Build.Text("Name", line.transform);
        script.friendStatus = Build.Add<Image>("Status", line.transform);
        script.toggle = Build.Add<Toggle>("Invite", line.transform);
        // Changes to the invite toggle go to ToogleSwitchTo on the line's script.
        script.toggle.onValueChanged.AddPersistentListener(script, "ToogleSwitchTo");
        return line;
    }

    static GameObject PlayerLine(string name, params string[] buttons)
    {
        var line = Build.Ui(name, null);
        Build.Text("Name", line.transform);
        foreach (var button in buttons) Build.Button(button, line.transform, button.ToUpper());
        return line;
    }

    static GameObject FriendsScene()
    {
        Camera();
        var screen = Build.Obj("Friends", null, typeof(PhotonView));
        var friends = screen.AddComponent<InitializationFriendsScript>();
        friends.background = Build.Obj("Background", null, typeof(SpriteRenderer));
        friends.panelRectWidth = 600;
        friends.lineHeight = 60;
        friends.spacing = 10;
        friends.gameManagerPrefab = (GameObject)Resources.Load("GameManager");
        friends.friendLinePrefab = (GameObject)Resources.Load("FriendLine");
        friends.inviteLinePrefab = (GameObject)Resources.Load("InviteLine");
        friends.playerLinePrefab = (GameObject)Resources.Load("PlayerLine");
        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;

        // The four tabs all call ButtonPressed with 0 to 3, in the order friends, requests, add
        // friends and invitations.
        friends.friendButton = Button("FriendsTab", canvas, friends, "ButtonPressed", 0, "FRIENDS");
        friends.friendRequestButton = Button("RequestsTab", canvas, friends, "ButtonPressed", 1, "FRIEND REQUESTS");
        friends.addFriendsButton = Button("AddFriendsTab", canvas, friends, "ButtonPressed", 2, "ADD FRIENDS");
        friends.invitationsButton = Button("InvitationsTab", canvas, friends, "ButtonPressed", 3, "INVITATIONS");
        // Each count text is a child of its tab button and is added after the button's label.
        friends.friendsRequestCountText = Build.Text("Count", friends.friendRequestButton.transform);
        friends.invitesCount = Build.Text("Count", friends.invitationsButton.transform);
        Button("Back", canvas, friends, "BackToMenu", null, "BACK");

        friends.friendsGroup = Build.Ui("FriendsGroup", canvas);
        var fg = friends.friendsGroup.transform;
        friends.youHaveNoFriendsText = Build.Text("NoFriends", fg, "YOU HAVE NO FRIENDS YET").gameObject;
        friends.youHaveNoFriendsText.SetActive(false);
        // The room-size buttons pass 2 and 3, one more than the number of friends on each label.
        friends.oneOrTowFriendGameObject = Build.Ui("RoomSize", fg);
        var roomSizes = new[]
        {
            Button("OneFriend", friends.oneOrTowFriendGameObject.transform, friends, "OneFriendOrTwo", 2, "1 FRIEND"),
            Button("TwoFriends", friends.oneOrTowFriendGameObject.transform, friends, "OneFriendOrTwo", 3, "2 FRIENDS"),
        };
        friends.inviteButton = Button("Invite", fg, friends, "PlayWithFriends", null, "CREATE ROOM").gameObject;
        // The Panel sits inside a FriendsScroll object with a ScrollRect. friendsPanel.parent is
        // that scroll object.
        friends.friendsPanel = Build.Ui("Panel", Build.Ui("FriendsScroll", fg, typeof(ScrollRect)).transform).transform;
        // Leaving a room hides the list and CREATE ROOM; choosing a room size brings them back.
        foreach (var size in roomSizes)
        {
            // Each of the two size buttons gets both listeners. They show the scroll object as a
            // whole rather than just the panel, and the CREATE ROOM button.
            size.onClick.AddPersistentListener(friends.friendsPanel.parent.gameObject, "SetActive", true);
            size.onClick.AddPersistentListener(friends.inviteButton, "SetActive", true);
        }
        // INVITE TO PLAY calls the same PlayWithFriends as CREATE ROOM and starts hidden.
        friends.inviteToPlay = Button("InviteToPlay", fg, friends, "PlayWithFriends", null, "INVITE TO PLAY").gameObject;
        friends.inviteToPlay.SetActive(false);
        friends.youAreAlreadyInARoom = Build.Ui("AlreadyInARoom", fg);
        Build.Text("Text", friends.youAreAlreadyInARoom.transform, "YOU ARE IN A FRIEND'S ROOM");
        Button("Exit", friends.youAreAlreadyInARoom.transform, friends, "ExitFromThisRoom", null, "EXIT ROOM");
        friends.youAreAlreadyInARoom.SetActive(false);
        var room = Build.Ui("Room", fg).transform;
        foreach (var color in new[] { "Green", "Blue", "Red" })
        {
            var slot = Build.Ui(color + "Slot", room).transform;
            var tank = Build.Ui("Tank" + color, slot, typeof(Image));
            var text = Build.Text("Text", slot);
            tank.SetActive(false);
            text.gameObject.SetActive(false);
            // Each slot fills two fields named from the color, for example tankBlue and
            // tankBlueText. Both start hidden.
            Set(friends, "tank" + color, tank);
            Set(friends, "tank" + color + "Text", text);
        }

        friends.friendRequestGroup = Build.Ui("RequestsGroup", canvas);
        friends.youHaveNoFriendsRequest = Build.Text("NoRequests", friends.friendRequestGroup.transform, "NO FRIEND REQUESTS").gameObject;
        friends.youHaveNoFriendsRequest.SetActive(false);
        friends.friendRequestsPanel = Build.Ui("Panel", Build.Ui("RequestsScroll", friends.friendRequestGroup.transform, typeof(ScrollRect)).transform).transform;
        // Of the four tab groups, only FriendsGroup stays active as built.
        friends.friendRequestGroup.SetActive(false);

        friends.addFriendGroup = Build.Ui("AddFriendGroup", canvas);
        friends.inputField = Input("Search", friends.addFriendGroup.transform);
        // Each edit of the search field goes to UpperCaseUserName.
        friends.inputField.onValueChanged.AddPersistentListener(friends, "UpperCaseUserName");
        friends.searchButton = Button("SearchButton", friends.addFriendGroup.transform, friends, "SearchPlayers", null, "SEARCH");
        friends.searchUsersPanel = Build.Ui("Panel", Build.Ui("SearchScroll", friends.addFriendGroup.transform, typeof(ScrollRect)).transform).transform;
        friends.addFriendGroup.SetActive(false);

        friends.invitationsGroup = Build.Ui("InvitationsGroup", canvas);
        friends.invitationsPanel = Build.Ui("Panel", Build.Ui("InvitationsScroll", friends.invitationsGroup.transform, typeof(ScrollRect)).transform).transform;
        friends.invitationsGroup.SetActive(false);
        return screen;
    }

    static GameObject LobbyScene()
    {
        Camera();
        var screen = Build.Obj("Lobby", null, typeof(PhotonView));
        var lobby = screen.AddComponent<InitializationLobbyScript>();
        lobby.background = Build.Obj("Background", null, typeof(SpriteRenderer));
        lobby.gameManagerPrefab = (GameObject)Resources.Load("GameManager");
        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;
        lobby.waitingForOthersPlayersText = Build.Text("Waiting", canvas);
        lobby.backButton = Button("Back", canvas, lobby, "BackToMenu", null, "BACK").gameObject;
        lobby.backButton.SetActive(false);
        float[] heights = { 2.5f, 0f, -2.5f };
        // This local array shadows the static colors and holds the same three names.
        string[] colors = { "Green", "Blue", "Red" };
        for (int i = 0; i < 3; i++)
        {
            var path = Build.Obj("Path" + colors[i], null).AddComponent<BezierSpline>();
            // Each path has four points from x = -9 to 0, bending one unit up and then one down.
            // For Green, at height 2.5, the points are (-9, 2.5), (-6, 3.5), (-3, 1.5) and (0,
            // 2.5).
            path.points = new[] { new Vector3(-9, heights[i], 0), new Vector3(-6, heights[i] + 1, 0), new Vector3(-3, heights[i] - 1, 0), new Vector3(0, heights[i], 0) };
            var tank = Build.Obj("Tank" + colors[i], null, typeof(SpriteRenderer));
            var follow = tank.AddComponent<PathFollow>();
            follow.path = path;
            follow.duration = 1.5f;
            // The follower does not start by itself. It runs its path once over 1.5 seconds and
            // turns along the red axis.
            follow.startAutomatically = false;
            follow.mode = PathFollowMode.Once;
            follow.lookForward = true;
            follow.forwardAxis = FollowerAxis.Red;
            // The tank is built at zero scale, so it draws nothing until its scale is changed.
            tank.transform.localScale = Vector3.zero;
            Set(lobby, "tank" + colors[i], tank);
            // The fields are named from the color, such as tankRed and tankRedText. The text
            // object itself is named "RedPlayer".
            Set(lobby, "tank" + colors[i] + "Text", Build.Text(colors[i] + "Player", canvas));
        }
        return screen;
    }
}
