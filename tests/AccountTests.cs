/*
 * Exercises the account flows end to end: start-up with or without saved credentials, registering,
 * password and Facebook login, logout, audio and region settings, daily boxes, the leaderboard and
 * achievement rewards. Each test seeds accounts through Server, starts the game with Game.Start
 * and acts through Game.Do with clicks, typing and method presses. It then checks the flattened
 * text from Game.Screen, UserData and the record the server returns. Screen lines read as path |
 * component | text, so assertions match on substrings of that form, and every test ends with
 * Game.NoErrors.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The xUnit collection named server keeps these tests from running in parallel with the other
/// classes in that collection, which share the server and the static singletons such as
/// ConnectionScript.ins.
/// </summary>
[Collection("server")]
public class AccountTests
{
    [Fact]
    public void StartWithSavedCredentialsOpensTheMenuWithTheAccount()
    {
        // Server.Set writes coins and level into the new account's record before the game starts,
        // so the top bar can only show 750 and 3 if the saved account was loaded.
        string name = Server.NewAccount();
        Server.Set(name, ("coins", "750"), ("level", "3"));
        Game.Start(name);
        // ErrorType.None marks the saved account as accepted, the opposite of
        // NoDatabaseCredentials in the next test.
        Assert.Equal(ErrorType.None, ConnectionScript.ins.errorType);
        var screen = Game.Screen();
        // Game.Screen shows a newline as the two characters backslash and n, which is why the
        // expected text doubles the backslash.
        Assert.Contains("Canvas/TopBar/WelcomeBack | Text | WELCOME BACK\\n" + name, screen);
        Assert.Contains("Canvas/TopBar/Coins | Text | 750", screen);
        Assert.Contains("Canvas/TopBar/Level | Text | 3", screen);
        // No login group on screen means the popup was skipped for a saved account.
        Assert.DoesNotContain("LoginGroup", screen);
        Game.NoErrors();
    }

    [Fact]
    public void StartWithoutCredentialsShowsTheLoginPopup()
    {
        Game.Start();
        Assert.Equal(ErrorType.NoDatabaseCredentials, ConnectionScript.ins.errorType);
        var screen = Game.Screen();
        Assert.Contains("Popup/Panel/LoginGroup/Login/LoginButton | Button | LOGIN", screen);
        // The top bar must not exist while the login popup is up.
        Assert.DoesNotContain("Canvas/TopBar", screen);
        Game.NoErrors();
    }

    [Fact]
    public void RegisterCreatesTheAccountAndRejectsATakenName()
    {
        Game.Start();
        // An eight-character hex suffix from a new GUID keeps the name unused on the server across
        // runs; the same name is registered again later to reach the taken-name error.
        string name = "R" + System.Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        Game.Do("click LoginGroup/ToRegister");
        Game.Do("type InitializationMenuScript.registerUsername " + name);
        Game.Do("type InitializationMenuScript.registerEmail " + name + "@example.com");
        Game.Do("type InitializationMenuScript.registerPassword secret1");
        // The confirmation differs from the password, so the first press must stop at the mismatch
        // error before any account is created.
        Game.Do("type InitializationMenuScript.registerConfirmPassword secret2");
        Game.Do("press InitializationMenuScript.RegisterWithUsernameAndPasswordButtonPressed");
        Assert.Contains("RegisterErrorText | Text | PASSWORD DON'T MATCH!", Game.Screen());

        // Only the confirmation is retyped; the other fields keep their values from the failed
        // attempt.
        Game.Do("type InitializationMenuScript.registerConfirmPassword secret1");
        Game.Do("press InitializationMenuScript.RegisterWithUsernameAndPasswordButtonPressed");
        Assert.Contains("ACCOUNT CREATED !", Game.Screen());
        Assert.Equal(name, UserData.USERNAME);
        // Logging in on the server with the same password confirms the account was stored with it.
        Assert.StartsWith("SUCCES", Server.Login(name, "secret1"));

        // Restarting brings back the login popup, and the second registration uses a different
        // email so the name is the only conflict.
        Game.Start();
        Game.Do("click LoginGroup/ToRegister");
        Game.Do("type InitializationMenuScript.registerUsername " + name);
        Game.Do("type InitializationMenuScript.registerEmail other" + name + "@example.com");
        Game.Do("type InitializationMenuScript.registerPassword secret1");
        Game.Do("type InitializationMenuScript.registerConfirmPassword secret1");
        Game.Do("press InitializationMenuScript.RegisterWithUsernameAndPasswordButtonPressed");
        Assert.Contains("RegisterErrorText | Text | USERNAME ALREADY TAKEN", Game.Screen());
        Game.NoErrors();
    }

    [Fact]
    public void LoginShowsTheAccountAndRefusesAWrongPassword()
    {
        // The second attempt types secret, so the test expects accounts from Server.NewAccount to
        // carry that password.
        string name = Server.NewAccount();
        Game.Start();
        Game.Do("type InitializationMenuScript.loginUsername " + name);
        Game.Do("type InitializationMenuScript.loginPassword wrong");
        Game.Do("press InitializationMenuScript.LoginWithUsernameAndPasswordButtonPressed");
        Assert.Contains("LoginErrorText | Text | INVALID USERNAME OR PASSWORD", Game.Screen());

        Game.Do("type InitializationMenuScript.loginPassword secret");
        Game.Do("press InitializationMenuScript.LoginWithUsernameAndPasswordButtonPressed");
        var screen = Game.Screen();
        Assert.Contains("WelcomeBack | Text | WELCOME BACK\\n" + name, screen);
        // A fresh account shows 0% xp on the top bar.
        Assert.Contains("Canvas/TopBar/Xp | Text | 0%", screen);
        Assert.Equal(name, UserData.USERNAME);
        Assert.Equal("secret", UserData.PASSWORD);
        // The password pref must not hold the plain text, even though UserData.PASSWORD keeps it
        // in memory.
        Assert.DoesNotContain("secret", PlayerPrefs.GetString("Password"));
        Game.NoErrors();
    }

    [Fact]
    public void FirstFacebookLoginChoosesAUserName()
    {
        // A tick-based id starting with 9 gives a Facebook id no earlier run has used; it and the
        // email reach the game through environment variables.
        string id = "9" + System.DateTime.UtcNow.Ticks;
        System.Environment.SetEnvironmentVariable("FB_USER_ID", id);
        System.Environment.SetEnvironmentVariable("FB_EMAIL", id + "@example.com");
        try
        {
            Game.Start();
            Game.Do("press InitializationMenuScript.LoginWithFacebookButtonPressed");
            // An unknown Facebook id leads to the choose-username prompt instead of the menu.
            Assert.Contains("LoginErrorText | Text | PLEASE CHOOSE A USERNAME", Game.Screen());
            // The last eight digits of the id keep the chosen name unique too.
            string name = "F" + id.Substring(id.Length - 8);
            Game.Do("type ChooseUserName " + name);
            Game.Do("press InitializationMenuScript.DoneChooseUserNamePressed");
            Assert.Contains("WELCOME BACK\\n" + name, Game.Screen());
            Assert.Equal(id, PlayerPrefs.GetString("FacebookID"));
            // Asking the server directly for this Facebook id must now return a player record with
            // the chosen name.
            Assert.StartsWith("SUCCES\nP;" + name + ";", Server.Post("loginWithFacebook.php?", ("facebookId", id)));
            Game.NoErrors();
        }
        finally
        {
            // Clearing the id in finally keeps later tests from taking the Facebook path even if
            // an assertion above failed.
            System.Environment.SetEnvironmentVariable("FB_USER_ID", null);
        }
    }

    [Fact]
    public void LogoutForgetsTheAccountAndReturnsToTheLogin()
    {
        string name = Server.NewAccount();
        Game.Start(name);
        Game.Do("press InitializationMenuScript.Logout");
        // Logout first asks for confirmation, and only Yes goes on.
        Assert.Contains("LogoutConfirm/Yes | Button | YES", Game.Screen());
        Game.Do("click LogoutConfirm/Yes");
        // The wait covers the MenuScene reload, the new InitializationMenuScript instance and the
        // login button, so the asserts below see the rebuilt menu.
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene" && InitializationMenuScript.ins != null && Game.Screen().Contains("LoginButton")));
        // After logout the username is empty and the connection reports missing credentials, the
        // same state as a start without an account.
        Assert.Equal(string.Empty, UserData.USERNAME);
        Assert.Equal(ErrorType.NoDatabaseCredentials, ConnectionScript.ins.errorType);
        Game.NoErrors();
    }

    [Fact]
    public void MenuAudioSwitchTurnsTheMusicOffAndOn()
    {
        Game.Start(Server.NewAccount());
        // A logged-in start plays the background music.
        Assert.True(SoundsScript.instance.background_1.isPlaying);
        Game.Do("click MiniButtons/Audio");
        // One click turns audio off in four places: the flag, the playing track, the Audio pref
        // saved as 0 and the button sprite.
        Assert.False(SoundsScript.instance.audioOn);
        Assert.False(SoundsScript.instance.background_1.isPlaying);
        Assert.Equal(0, PlayerPrefs.GetInt("Audio"));
        Assert.Equal("audioOffSprite", InitializationMenuScript.ins.audioButton.sprite.name);
        Game.Do("click MiniButtons/Audio");
        Assert.True(SoundsScript.instance.background_1.isPlaying);
        Assert.Contains("Canvas/TopBar/Ping | Text |    PING : ", Game.Screen());
        // The Twitter button is clicked only to check that it raises no error.
        Game.Do("click MiniButtons/Twitter");
        Game.NoErrors();
    }

    [Fact]
    public void ConfirmingARegionSavesItAndReloadsTheGame()
    {
        Game.Start(Server.NewAccount());
        Game.Do("press InitializationMenuScript.CurrentRegionButtonPressed");
        // One frame lets the region canvas appear before its toggles are addressed.
        World.Frames(1);
        Game.Do("toggle ChooseRegionCanvas(Clone)/RegionList/Japan on");
        Game.Do("click ChooseRegionCanvas(Clone)/Close");
        Game.Do("click ChooseRegionCanvas(Clone)/Buttons/Confirm");
        // Confirming sends the game through FirstScene, where JP is already stored as the region,
        // and then back to MenuScene.
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "FirstScene"));
        Assert.Equal("JP", UserData.CURRENT_REGION);
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene"));
        // Two frames let the menu fill in its region label.
        World.Frames(2);
        Assert.Contains("CURRENT REGION : JP", Game.Screen());
        Game.NoErrors();
    }

    [Fact]
    public void ReadyDailyBoxPaysCoinsAndSavesThem()
    {
        string name = Server.NewAccount();
        Game.Start(name);
        var due = System.DateTime.Now.AddHours(-1);
        // The time is written as year|month|day|hour|minute|second and set one hour in the past,
        // so Box1 counts as due.
        PlayerPrefs.SetString("LastOpenTime2", due.Year + "|" + due.Month + "|" + due.Day + "|" + due.Hour + "|" + due.Minute + "|" + due.Second);
        // The boxes stay off screen until the mini panel has slid open to x 45.
        Assert.DoesNotContain("Boxes/Box1", Game.Screen());
        Assert.True(World.RunUntil(() => InitializationMenuScript.ins._miniPanel.localPosition.x == 45), "the mini buttons did not slide open");
        Game.Do("click MiniButtons/Open");
        Game.Do("click Boxes/Box1");
        var box = Game.Screen();
        Assert.Contains("BoxReward(Clone)/Message | Text | CONGRATULATIONS!\\n\\nYOU WON ", box);
        int coins = UserData.ins.GetCoins();
        // The payout is random, so only a range is checked; the top bar and the server record must
        // then show the same total.
        Assert.InRange(coins, 30, 239);
        Assert.Contains("Canvas/TopBar/Coins | Text | " + coins, box);
        Assert.Contains("P;" + name + ";" + coins + ";", Server.Login(name));
        World.Frames(2);
        // Box1 now counts down from two hours, shown as 1:59:5 plus a last digit that depends on
        // timing.
        Assert.Matches(@"Boxes/Box1 \| Button \| 1:59:5\d", Game.Screen());

        // Box2 is still counting: a rewarded video opens it now, and once its six hours have
        // passed again it glows once, beside the ready Box3.
        var menu = InitializationMenuScript.ins;
        var box2 = GameObject.Find("Box2").GetComponent<DailyBonusScript>();
        Game.Do("click Boxes/Box2");
        World.Frames(2);
        // Coins rising above the Box1 total show that the video path paid out.
        Assert.True(UserData.ins.GetCoins() > coins, "the video did not open Box2");
        Assert.Matches(@"Boxes/Box2 \| Button \| 5:59:5\d", Game.Screen());
        // Reflection sets the private open time seven hours back, past the six-hour period,
        // without waiting for it.
        typeof(DailyBonusScript).GetField("_lastOpenDate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(box2, System.DateTime.Now.AddHours(-7));
        // This wait may time out: it only gives a third glowing sprite 2.5 seconds to appear, and
        // the next assert then requires exactly two.
        World.RunUntil(() => menu.boxes.GetComponentsInChildren<SpriteRenderer>().Length > 2, 2.5);
        Assert.Equal(2, menu.boxes.GetComponentsInChildren<SpriteRenderer>().Length);

        // Hiding the boxes stops their countdowns; showing them again starts them anew.
        var box1 = GameObject.Find("Box1").GetComponent<DailyBonusScript>().text;
        // The panel must first move away from the open x 45 to 1050 by itself, so the click that
        // follows starts from that position.
        Assert.True(World.RunUntil(() => menu._miniPanel.localPosition.x == 1050));
        Game.Do("click MiniButtons/Open");
        Assert.True(World.RunUntil(() => menu._miniPanel.localPosition.x == 45));
        // The countdown text is sampled before the second click, and it must change within three
        // seconds afterwards.
        string hidden = box1.text;
        Game.Do("click MiniButtons/Open");
        Assert.True(World.RunUntil(() => box1.text != hidden, 3), "the countdown stood still");
        Game.NoErrors();
    }

    [Fact]
    public void LeaderboardListsThePlayersByElo()
    {
        string name = Server.NewAccount();
        // An elo of 999999 puts this account at rank 1, so its own line can be checked with fixed
        // text.
        Server.Set(name, ("elo", "999999"));
        Game.Start(name);
        Game.Do("press InitializationMenuScript.ButtonPressed leaderboard");
        // The leaderboard lines arrive later, so the test waits for the first one.
        Assert.True(World.RunUntil(() => Game.Screen().Contains("LeaderboardLine(Clone)")));
        var screen = Game.Screen();
        Assert.Contains("MyLine/Rank | Text | 1.", screen);
        Assert.Contains("MyLine/Score | Text | 999999", screen);
        Assert.Contains("Panel/LeaderboardLine(Clone)/Name | Text | " + name, screen);
        Game.Do("click Leaderboard(Clone)/Frame/Close");
        // Close must remove the leaderboard clone from the screen.
        Assert.DoesNotContain("Leaderboard(Clone)", Game.Screen());
        Game.NoErrors();
    }

    [Fact]
    public void RedeemingAnAchievementPaysItsReward()
    {
        string name = Server.NewAccount();
        // Coins start at 100, so the reward shows up as 110; the achievements field is only
        // compared through its first digit.
        Server.Set(name, ("coins", "100"), ("achievements", "111111111111111|100000000000000"));
        Game.Start(name);
        Game.Do("press InitializationMenuScript.ButtonPressed achievement");
        // Two frames let the achievement rows build.
        World.Frames(2);
        Assert.Contains("Row_preparator/Redeem | Button | REDEEM", Game.Screen());
        Game.Do("click Row_preparator/Redeem");
        var screen = Game.Screen();
        Assert.Contains("Row_preparator/Done | Text | DONE", screen);
        Assert.Contains("Canvas/Completed | Text | COMPLETED : 1/19", screen);
        Assert.Equal(110, UserData.ins.GetCoins());
        // The record holds coins, level and xp in that order, as the won-match test also pairs
        // them, and the field's first digit goes from 1 to 2 after the redeem.
        Assert.Contains(";110;1;0;", Server.Login(name));
        Assert.Contains(";211111111111111|100000000000000;", Server.Login(name));
        Game.NoErrors();
    }
}
