/*
 * Checks account rules against a started game. A semicolon-separated player record is fed to
 * DatabaseConnectionScript.HandleProperties and read back through UserData, AchievementsScript and
 * FriendInvitationScript. Failed posts must return at once, and the login and register forms must
 * reject bad fields with fixed messages. Leaderboard badges must follow score bands, and private
 * chat messages from a second ChatClient must update the friend lists and notifications. Most
 * tests begin with Game.Start.
 */
using System.Reflection;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests that share a collection one after another, which matters here because every
/// test works on the same static game instances.
/// </summary>
[Collection("server")]
public class AccountRulesTests
{
    [Fact]
    public void PlayerRecordFieldsLandWhereTheGameReadsThem()
    {
        Game.Start();
        // The values are picked so each assert can find its source: 1234 coins, level 7, 456 xp
        // and 1500 elo appear once each. The eight fields after the request list start with 1 to 8
        // in turn, so gun 0 must get 1 for ShieldDuration, 2 for ShieldLife, 4 for LaserLength, 6
        // for RocketSpeed and 8 for BombRadius.
        string record = "P;ZED;1234;7;456;110000000000000;ANN|BOB;CAT;100000000000000;200000000000000;300000000000000;400000000000000;500000000000000;600000000000000;700000000000000;800000000000000;11011;211111111111111|100000000000000;2|25;1|2;3|120;1|9;1|0;4|31;1|5;1500;015";
        DatabaseConnectionScript.ins.HandleProperties(record.Split(';'));
        var data = UserData.ins;
        Assert.Equal(1234, data.GetCoins());
        Assert.Equal(7, data.GetLevel());
        Assert.Equal(456, data.GetXp());
        Assert.Equal(1500, data.GetElo());
        Assert.True(data.IsTankBought(1));
        Assert.Equal(new[] { "ANN", "BOB" }, FriendInvitationScript.instance.friends);
        Assert.Equal(new[] { "CAT" }, FriendInvitationScript.instance.friendsRequest);
        Assert.Equal(1, data.CurrentLevelForGun(0, UpGun.ShieldDuration));
        Assert.Equal(2, data.CurrentLevelForGun(0, UpGun.ShieldLife));
        Assert.Equal(4, data.CurrentLevelForGun(0, UpGun.LaserLength));
        Assert.Equal(6, data.CurrentLevelForGun(0, UpGun.RocketSpeed));
        Assert.Equal(8, data.CurrentLevelForGun(0, UpGun.BombRadius));
        Assert.Equal("211111111111111", new string(AchievementsScript.ins.achsCurrentLevels));
        // The bar-joined fields hold pairs: 2|25 gives respected 25, 3|120 gives winsCurrentLevel
        // 3 and wins 120, and 4|31 gives lasers 31.
        Assert.Equal(25, UserData.ConvertStringToInt(AchievementsScript.ins.respected));
        Assert.Equal(3, UserData.ConvertStringToInt(AchievementsScript.ins.winsCurrentLevel));
        Assert.Equal(120, UserData.ConvertStringToInt(AchievementsScript.ins.wins));
        Assert.Equal(31, UserData.ConvertStringToInt(AchievementsScript.ins.lasers));
        Assert.True(data.ShouldEntryUnity);
    }

    [Fact]
    public void PostDataAnswersAServerErrorAtOnceAndDoesNotTimeOutAnAsyncPost()
    {
        Game.Start();
        var watch = System.Diagnostics.Stopwatch.StartNew();
        // A request that fails must come back as an empty string within four seconds, so an error
        // answer is not waited out as a time-out.
        Assert.Equal(string.Empty, DatabaseConnectionScript.ins.PostData("http://203.0.113.10/v1/noSuchPage.php", "a=b"));
        Assert.True(watch.Elapsed.TotalSeconds < 4, "a refused request waited for the time-out");
        // With the third argument true, the post must give some result other than the connection
        // time-out text.
        Assert.NotEqual(DBCon.connectionTimeOut, DatabaseConnectionScript.ins.PostData(DBCon.searchPlayer, "search=x", true));
    }

    /// <summary>
    /// Drives the form through Game.Do text commands, as a player would, and returns whatever the
    /// login popup shows afterwards.
    /// </summary>
    static string LoginMessage(string user, string password)
    {
        Game.Do("type InitializationMenuScript.loginUsername " + user);
        Game.Do("type InitializationMenuScript.loginPassword " + password);
        Game.Do("press InitializationMenuScript.LoginWithUsernameAndPasswordButtonPressed");
        return InitializationMenuScript.ins.popup.loginErrorText.text;
    }

    /// <summary>
    /// Sets the fields and calls the handler directly rather than through Game.Do, then reads the
    /// register popup's message.
    /// </summary>
    static string RegisterMessage(string user, string email, string password, string confirm)
    {
        var menu = InitializationMenuScript.ins;
        menu.registerUsername.text = user;
        menu.registerEmail.text = email;
        menu.registerPassword.text = password;
        menu.registerConfirmPassword.text = confirm;
        menu.RegisterWithUsernameAndPasswordButtonPressed();
        return menu.popup.registerErrorText.text;
    }

    [Fact]
    public void LoginAndRegisterCheckTheirFieldsBeforeAsking()
    {
        Game.Start();
        Assert.Equal("PLEASE COMPLETE ALL FIELDS!", LoginMessage("", "x"));
        // abc has 3 letters and the alphabet run has 21, so the length limits lie between these.
        // dropper and a=b are rejected for their content, and only nosuchplayer passes every field
        // check and fails as an unknown account.
        Assert.Equal("USERNAME IS TOO SHORT!", LoginMessage("abc", "x"));
        Assert.Equal("USERNAME IS TOO LONG!", LoginMessage("abcdefghijklmnopqrstu", "x"));
        Assert.Equal("USERNAME CONTAINS\nINVALID CHARACTERS!", LoginMessage("dropper", "x"));
        Assert.Equal("PASSWORD CONTAINS\nINVALID CHARACTERS!", LoginMessage("player", "a=b"));
        Assert.Equal("INVALID USERNAME OR PASSWORD", LoginMessage("nosuchplayer", "x"));

        Assert.Equal("PLEASE COMPLETE\nALL FIELDS!", RegisterMessage("player", "", "pass", "pass"));
        Assert.Equal("USERNAME IS TOO SHORT!", RegisterMessage("abc", "a@b.com", "pass", "pass"));
        Assert.Equal("PASWWORD IS TOO SHORT!", RegisterMessage("player", "a@b.com", "abc", "abc"));
        Assert.Equal("PASSWORD IS TOO LONG!", RegisterMessage("player", "a@b.com", "abcdefghijklmnopqrstu", "abcdefghijklmnopqrstu"));
        // An apostrophe is rejected as a character before the address format is checked;
        // not-an-email has no @ and fails on format.
        Assert.Equal("EMAIL CONTAINS\nINVALID CHARACTERS!", RegisterMessage("player", "a'b@c.com", "pass", "pass"));
        Assert.Equal("EMAIL IS NOT IN\nVALID FORMAT!", RegisterMessage("player", "not-an-email", "pass", "pass"));
    }

    [Fact]
    public void LeaderboardBadgesFollowTheScoreBands()
    {
        World.Fresh();
        var board = ((GameObject)Resources.Load("Leaderboard")).GetComponent<LeaderboardScript>();
        // RankImage is private, so it is reached by reflection and called with the score, a lower
        // bound of 1000 and an upper bound of 2000.
        var rank = typeof(LeaderboardScript).GetMethod("RankImage", BindingFlags.Instance | BindingFlags.NonPublic);
        Sprite Badge(int score) { return (Sprite)rank.Invoke(board, new object[] { score, 1000f, 2000f }); }
        // Pins the band edges: below 1000 or above 2000 gives no badge, 1049 still gets the first
        // badge, 1050 the second, and exactly 2000 the last one at index 16.
        Assert.Null(Badge(999));
        Assert.Same(board.ranksImages[0], Badge(1049));
        Assert.Same(board.ranksImages[1], Badge(1050));
        Assert.Same(board.ranksImages[4], Badge(1300));
        Assert.Same(board.ranksImages[15], Badge(1980));
        Assert.Same(board.ranksImages[16], Badge(2000));
        Assert.Null(Badge(2001));
    }

    [Fact]
    public void PrivateMessagesAndStatusUpdatesReachTheFriendLists()
    {
        // A random six-character suffix gives each run a fresh friend name, so requests left from
        // earlier runs cannot satisfy the asserts.
        string friend = "FRIEND" + System.Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
        string name = Server.NewAccount();
        Game.Start(name);
        var invitations = FriendInvitationScript.instance;
        // Messages sent before the game's chat client can chat would not be received, so the test
        // waits for it first.
        Assert.True(World.RunUntil(() => invitations.chatClient != null && invitations.chatClient.CanChat));

        // A second ChatClient plays the friend, connecting with the friend's name as its user ID;
        // Service is called once to process the connection.
        var other = new ChatClient(new ChatPeer());
        other.Connect("app", "0.1", new AuthenticationValues(friend));
        other.Service();
        // Two frames give the game time to receive and handle each private message before the
        // asserts look.
        void Say(string text) { other.SendPrivateMessage(name, text); World.Frames(2); }

        // The codes act as the asserts show: #4 sends a friend request, #1 an invitation to play,
        // #2 withdraws it, and #3 makes the sender a friend.
        Say("#4");
        Assert.Contains(friend, invitations.friendsRequest);
        Assert.Contains("NotificationPopup(Clone)/Box | Button | " + friend + " SENT YOU FRIEND REQUEST", Game.Screen());
        Assert.Contains("Canvas/PlayWithFriends/Notifications | Text | 1", Game.Screen());

        Say("#1");
        Assert.Contains(friend, invitations.friendsInvitations);
        Assert.Contains(friend + " INVITE YOU TO PLAY", Game.Screen());
        Say("#2");
        Assert.DoesNotContain(friend, invitations.friendsInvitations);

        var lower = new ChatClient(new ChatPeer());
        lower.Connect("app", "0.1", new AuthenticationValues(friend.ToLower()));
        lower.Service();
        // The same codes from the lower-case name must leave no invitation behind; the list is
        // already empty after the earlier #2.
        lower.SendPrivateMessage(name, "#1");
        lower.SendPrivateMessage(name, "#2");
        World.Frames(2);
        Assert.Empty(invitations.friendsInvitations);

        Say("#3");
        Assert.Contains(friend, invitations.friends);
        Assert.True(invitations.friendsStatus.ContainsKey(friend));

        // Status changes from the friend's client must move it into the online list, and
        // disconnecting must move it to the offline list.
        other.SetOnlineStatus(ChatUserStatus.Online);
        World.Frames(2);
        Assert.Contains(friend, invitations.friendsOnline);
        Assert.Equal(ChatUserStatus.Online, invitations.friendsStatus[friend]);
        other.Disconnect();
        World.Frames(2);
        Assert.Contains(friend, invitations.friendsOffline);
        Assert.DoesNotContain(friend, invitations.friendsOnline);

        Game.Do("click NotificationPopup(Clone)/Box/Close");
        Assert.DoesNotContain("NotificationPopup(Clone)", Game.Screen());
        Game.NoErrors();
    }
}
