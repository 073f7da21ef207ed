/*
 * Drives the game's menu screens end to end, as a player would. Each test starts a fresh game
 * logged in as a newly registered account and opens a scene through a command. It then acts by
 * clicking, typing and toggling, and checks three things: the rendered screen text, the local
 * UserData state and the record the server returns at login. The tests share the Server fixture of
 * the "server" collection, so the backend is already running and http_proxy already points at it.
 * Two tests call game code directly instead: the lobby's private level filter through reflection,
 * and the spline's point and direction math.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Belonging to the "server" collection gives these tests the one Server that xUnit builds for the
/// collection before any of them runs.
/// </summary>
[Collection("server")]
public class MenuScreensTests
{
    /// <summary>
    /// Runs the command and then waits up to RunUntil's default ten seconds of unscaled game time
    /// for the scene to become active. If it does not, the assert fails with the scene name. The
    /// three extra frames let the new scene's objects start before the caller reads the screen.
    /// </summary>
    static void OpenScene(string command, string scene)
    {
        Game.Do(command);
        Assert.True(World.RunUntil(() => Engine.ActiveScene == scene), scene + " did not open");
        World.Frames(3);
    }

    [Fact]
    public void StoreDeclinesThePackAndCreditsAPaidOne()
    {
        string name = Server.NewAccount();
        Server.Set(name, ("coins", "300"));
        Game.Start(name);
        OpenScene("press InitializationMenuScript.ButtonPressed store", "StoreScene");
        // Clicking a pack button alone buys nothing: the coins stay at 300 and I_USE_MONEY stays
        // false.
        Game.Do("click Packs/Coins5000");
        World.Frames(2);
        Assert.Contains("Canvas/Packs/Coins5000 | Button | 5000 COINS", Game.Screen());
        Assert.Equal(300, UserData.ins.GetCoins());
        Assert.False(UserData.I_USE_MONEY);

        // The purchase starts through the store's button handler with a product id, which puts up
        // the wait text.
        InitializationStoreScript.instance.HandleButton("COINS_1000");
        Assert.Contains("PleaseWait/Text | Text | PLEASE WAIT...", Game.Screen());
        // Calls the purchase callback directly with a consumable product whose id is "1000 Coins",
        // as the purchasing library would after payment. It must answer Complete.
        var paid = StoreScript.instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("1000 Coins", ProductType.Consumable))));
        Assert.Equal(PurchaseProcessingResult.Complete, paid);
        // The pack adds its amount to the balance: 300 + 1000 = 1300.
        Assert.Equal(1300, UserData.ins.GetCoins());
        Assert.True(UserData.I_USE_MONEY);
        // The new total is saved to the server, not only kept locally.
        Assert.Contains("P;" + name + ";1300;", Server.Login(name));
        Assert.Contains("Canvas/Packs/Coins1000 | Button | 1000 COINS", Game.Screen());
        Game.Do("click Packs/Back");
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene"));
        Game.NoErrors();
    }

    [Fact]
    public void GarageBrowsesBuysTanksAndUpgradesWeapons()
    {
        string name = Server.NewAccount();
        // Level points here equal the level minus the points already spent on stats, so level 2
        // with nothing spent shows 2.
        Server.Set(name, ("coins", "5300"), ("level", "2"));
        Game.Start(name);
        OpenScene("press InitializationMenuScript.GoToGaraje", "GarajeScene");
        Assert.Contains("Canvas/SelectOrBuy | Button | SELECTED", Game.Screen());
        Assert.Contains("TableCanvas/Table/LevelPoints | Text | LEVEL POINTS : 2", Game.Screen());
        // Spending one point on life drops the pool from 2 to 1 and saves life level 1 for tank 0
        // in PlayerPrefs.
        Game.Do("click Life/Plus");
        Assert.Contains("LEVEL POINTS : 1", Game.Screen());
        Assert.Equal(1, PlayerPrefs.GetInt("LifeLevelForTank0"));

        Game.Do("click Canvas/Weapons");
        // The expected price is taken from UserData itself, so the test holds whatever the cost
        // tables contain.
        int cost = UserData.ins.CostForGunAtLevel(0, UpGun.LaserDamage);
        Assert.Contains("WeaponsCanvas/Scroll/LaserDamage/Upgrade | Button | " + cost, Game.Screen());
        Game.Do("click LaserDamage/Upgrade");
        // Displayed levels are the saved level plus one, out of the top level plus one, so one
        // upgrade from 0 shows "LEVEL : 2".
        Assert.Contains("WeaponsCanvas/Scroll/LaserDamage/Level | Text | LEVEL : 2 / " + (Matrix.maxLaserDamageLevel[0] + 1), Game.Screen());
        Assert.Equal(5300 - cost, UserData.ins.GetCoins());
        // The server record after the upgrade carries the reduced coins, level 2 and the per-tank
        // digit strings, one character per tank.
        Assert.Contains(";" + (5300 - cost) + ";2;0;100000000000000;;;000000000000000;000000000000000;100000000000000;", Server.Login(name));
        Game.Do("click WeaponsCanvas/Close");

        Game.Do("click Canvas/RightArrow");
        Assert.Contains("TableCanvas/Table/TankName | Text | IRAQI", Game.Screen());
        Assert.Contains("Canvas/SelectOrBuy | Button | BUY : 5000", Game.Screen());
        Game.Do("click SelectOrBuy");
        // The message asks for 5000 minus the coins left. For example, with a cost of 500 the
        // balance is 4800, so 200 more are needed.
        Assert.Contains("NotEnoughCoins(Clone)/Text | Text | THIS COSTS 5000 COINS\\n\\nYOU NEED " + (5000 - 5300 + cost) + " MORE COINS", Game.Screen());
        Game.Do("click NotEnoughCoins(Clone)/Close");

        // Tops up the balance directly, so the second click on the same button buys the tank and
        // selects it.
        UserData.ins.AdditiveCoins(1000);
        Game.Do("click SelectOrBuy");
        Assert.Contains("Canvas/SelectOrBuy | Button | SELECTED", Game.Screen());
        Assert.Equal(1, UserData.SELECTED_TANK);
        Assert.True(UserData.ins.IsTankBought(1));
        // The tanks-bought string now has a 1 for tank 1 as well as tank 0.
        Assert.Contains(";110000000000000;", Server.Login(name));

        // Five more right arrows reach a slot with no tank. It shows COMING SOON and has no buy or
        // select button.
        for (int i = 0; i < 5; i++) Game.Do("click Canvas/RightArrow");
        Assert.Contains("ComingSoon | Text | COMING SOON", Game.Screen());
        Assert.DoesNotContain("SelectOrBuy", Game.Screen());
        Game.NoErrors();
    }

    [Fact]
    public void WeaponRowsShowLevelsAndPricesAndNotEnoughCoinsReturnsToThem()
    {
        string name = Server.NewAccount();
        // Tank 0's laser length digit is 4, which displays as level 5. The screen then reports
        // that row as MAX LEVEL with no coin icon.
        Server.Set(name, ("coins", "10"), ("laserLength", "400000000000000"));
        Game.Start(name);
        OpenScene("press InitializationMenuScript.GoToGaraje", "GarajeScene");
        Game.Do("click Canvas/Weapons");
        var screen = Game.Screen();
        int max = Matrix.maxLaserLengthLevel[0];
        Assert.Contains("LaserLength/Level | Text | LEVEL : 5 / " + (max + 1), screen);
        Assert.Contains("LaserLength/Upgrade | Button | MAX LEVEL", screen);
        Assert.DoesNotContain("LaserLength/Upgrade/CoinIcon", screen);
        Assert.Contains("BombRadius/Upgrade | Button | " + UserData.ins.CostForGunAtLevel(0, UpGun.BombRadius), screen);
        // Clicking a maxed upgrade leaves the server record as it was.
        Game.Do("click LaserLength/Upgrade");
        Assert.Contains(";400000000000000;", Server.Login(name));

        // With 10 coins the bomb radius upgrade cannot be paid. The weapons canvas closes and the
        // not-enough-coins popup replaces it. Closing the popup brings the weapons rows back, with
        // the level and coins unchanged.
        Game.Do("click BombRadius/Upgrade");
        Assert.DoesNotContain("WeaponsCanvas", Game.Screen());
        Assert.Contains("NotEnoughCoins(Clone)/Text", Game.Screen());
        Game.Do("click NotEnoughCoins(Clone)/Close");
        Assert.Contains("WeaponsCanvas/Scroll/BombRadius/Level | Text | LEVEL : 1 / ", Game.Screen());
        Assert.Equal(10, UserData.ins.GetCoins());
        Game.NoErrors();
    }

    [Fact]
    public void FriendsSearchRequestAcceptAndList()
    {
        string a = Server.NewAccount();
        string b = Server.NewAccount();
        Game.Start(a);
        OpenScene("press InitializationMenuScript.PlayWithFriend", "FriendsScene");
        Assert.Contains("FriendsGroup/NoFriends | Text | YOU HAVE NO FRIENDS YET", Game.Screen());
        Game.Do("click AddFriendsTab");
        // Account names are uppercase, so searching for the lowercased first eight characters
        // shows that search ignores case.
        Game.Do("type Search " + b.Substring(0, 8).ToLower());
        Game.Do("click SearchButton");
        Assert.Contains("SearchScroll/Panel/PlayerLine(Clone)/Name | Text | " + b, Game.Screen());
        // Add sends a friend request. The row leaves the results, and b's login record now names
        // a.
        Game.Do("click PlayerLine(Clone)/Add");
        Assert.DoesNotContain("PlayerLine(Clone)", Game.Screen());
        Assert.Contains(";" + a + ";", Server.Login(b));

        Game.Start(b);
        // On b's next start, the pending request shows as a notification count on the menu.
        Assert.Contains("Canvas/PlayWithFriends/Notifications | Text | 1", Game.Screen());
        OpenScene("press InitializationMenuScript.PlayWithFriend", "FriendsScene");
        Game.Do("click RequestsTab");
        Assert.Contains("RequestsScroll/Panel/PlayerLine(Clone)/Name | Text | " + a, Game.Screen());
        // Add on a request row accepts it, which empties the requests list.
        Game.Do("click RequestsScroll/Panel/PlayerLine(Clone)/Add");
        Assert.Contains("RequestsGroup/NoRequests | Text | NO FRIEND REQUESTS", Game.Screen());
        Game.Do("click FriendsTab");
        Assert.Contains("FriendsScroll/Panel/FriendLine(Clone)/Name | Text | " + a, Game.Screen());
        // Leaving for the menu and coming back still lists the friend, so the list is reloaded
        // rather than kept in the scene.
        OpenScene("click Canvas/Back", "MenuScene");
        OpenScene("press InitializationMenuScript.PlayWithFriend", "FriendsScene");
        Assert.Contains("FriendsScroll/Panel/FriendLine(Clone)/Name | Text | " + a, Game.Screen());

        Game.Start(a);
        Assert.Contains(b, FriendInvitationScript.instance.friends);
        OpenScene("press InitializationMenuScript.PlayWithFriend", "FriendsScene");
        Assert.Contains("FriendsScroll/Panel/FriendLine(Clone)/Name | Text | " + b, Game.Screen());
        // A second chat client in this process logs in as b and goes online, so a's friend row can
        // offer the invite toggle.
        var peer = new ExitGames.Client.Photon.Chat.ChatClient(new ChatPeer());
        peer.Connect("app", "0.1", new ExitGames.Client.Photon.Chat.AuthenticationValues(b));
        peer.Service();
        peer.SetOnlineStatus(ExitGames.Client.Photon.Chat.ChatUserStatus.Online);
        World.Frames(2);
        Assert.Contains("FriendLine(Clone)/Invite | Toggle | off", Game.Screen());
        Game.Do("toggle FriendLine(Clone)/Invite on");
        Assert.Contains("FriendsGroup/InviteToPlay | Button | INVITE TO PLAY", Game.Screen());
        // b answers a's invitation with this message. The game shows it as a rejection popup and
        // turns the invite toggle back off.
        peer.SendPrivateMessage(a, "#6");
        World.Frames(2);
        Assert.Contains("NotificationPopup(Clone)/Box | Button | " + b + " REJECT YOUR INVITATION", Game.Screen());
        Assert.Contains("FriendLine(Clone)/Invite | Toggle | off", Game.Screen());
        peer.Disconnect();
        Game.Do("click Canvas/Back");
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene"));
        Game.NoErrors();
    }

    [Fact]
    public void QuickPlayWaitsInTheRoomAndReturnsWhenTheConnectionDrops()
    {
        string name = Server.NewAccount();
        Game.Start(name);
        OpenScene("press InitializationMenuScript.QuickPlay", "LobbyScene");
        // Quick play makes rooms of three, so the first player waits for two others.
        Assert.True(World.RunUntil(() => Game.Screen().Contains("WAITING FOR 2 OTHER PLAYERS !")));
        Assert.Contains("Canvas/GreenPlayer | Text | USER : " + name + "\\n\\nTANK : PANZER\\n\\nLEVEL : 1", Game.Screen());
        // The first player in the room gets the green name and colour, and the loading overlay is
        // hidden once the room is shown.
        Assert.Equal("Green", PhotonNetwork.playerName);
        Assert.Equal(3, PhotonNetwork.room.maxPlayers);
        Assert.Equal(TankColors.Green, GameManagerScript.instance.colorsById[PhotonNetwork.player.ID]);
        Assert.False(LoadingScript.instance.overlay.activeSelf);

        // Dropping the network connection sends the game back to the menu on its own.
        PhotonNetwork.Disconnect();
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene"));
        Game.NoErrors();
    }

    [Fact]
    public void LobbyLooksForRoomsWithinSevenLevels()
    {
        Game.Start(Server.NewAccount());
        var lobby = new GameObject("Lobby").AddComponent<InitializationLobbyScript>();
        // SqlLobbyFilter is private, so it is reached through reflection on the instance.
        var filter = typeof(InitializationLobbyScript).GetMethod("SqlLobbyFilter", BindingFlags.Instance | BindingFlags.NonPublic);
        UserData.ins.SetLevel(3);
        // The filter spans the player's level ±7, clamped to 1..30. Level 3 gives −4 raised to 1,
        // and 3 + 7 = 10. Level 15 gives 8..22. Level 28 gives 21 and 35 lowered to 30.
        Assert.Equal("C0 >= 1 AND C0 <= 10", filter.Invoke(lobby, null));
        UserData.ins.SetLevel(15);
        Assert.Equal("C0 >= 8 AND C0 <= 22", filter.Invoke(lobby, null));
        UserData.ins.SetLevel(28);
        Assert.Equal("C0 >= 21 AND C0 <= 30", filter.Invoke(lobby, null));
    }

    [Fact]
    public void SplineRunsFromItsFirstToItsLastPoint()
    {
        World.Fresh();
        var spline = new GameObject("Path").AddComponent<BezierSpline>();
        spline.transform.position = new Vector3(1, 1, 0);
        // Seven points make two cubic curves that share the point (4,0,0). The object's position
        // (1,1,0) is added to every point.
        spline.points = new[] { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0), new Vector3(4, 0, 0), new Vector3(5, -2, 0), new Vector3(7, -2, 0), new Vector3(8, 0, 0) };
        Assert.Equal(new Vector3(1, 1, 0), spline.GetPoint(0));
        // t = 0.5 is the joint between the two curves: (4,0,0) + (1,1,0) = (5,1,0).
        Assert.Equal(new Vector3(5, 1, 0), spline.GetPoint(0.5f));
        Assert.Equal(new Vector3(9, 1, 0), spline.GetPoint(1));
        // t above 1 is clamped to the end point.
        Assert.Equal(new Vector3(9, 1, 0), spline.GetPoint(2));
        // At each end the direction runs along the neighbouring control leg: (1,2,0) − (0,0,0) at
        // the start and (8,0,0) − (7,−2,0) at the end, normalized.
        Assert.Equal(new Vector3(1, 2, 0).normalized, spline.GetDirection(0));
        Assert.Equal(new Vector3(1, 2, 0).normalized, spline.GetDirection(1));
    }
}
