/*
 * Checks the game-over screen after a single-player match: reward sums, level-up, saving to the
 * server, the rate-us popup, sharing, the reward video and replay. FinishedMatch builds the match
 * object by hand, loads GameOverScene and waits for it. Each test then reads the screen, UserData,
 * AchievementsScript and the server's record.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("server")]
public class GameOverTests
{
    /// <summary>The single-player manager as a finished match hands it to the game-over scene.</summary>
    static SinglePlayerScript FinishedMatch(TankColors winner, int kills, int damage)
    {
        var go = new GameObject("SinglePlayer");
        var match = go.AddComponent<SinglePlayerScript>();
        // DontDestroyOnLoad keeps the match object present once GameOverScene has loaded.
        Object.DontDestroyOnLoad(go);
        match.myPlayer = TankColors.Green;
        match.winner = winner;
        // iLoosed follows from the winner, so only a Green win counts as a win for the Green
        // player.
        match.iLoosed = winner != TankColors.Green;
        match.kills = kills;
        match.damageTaken = damage;
        match.totalTanksLife = 200;
        SceneManager.LoadScene("GameOverScene");
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "GameOverScene"));
        // Two frames let the scene fill its texts.
        World.Frames(2);
        return match;
    }

    [Fact]
    public void WonMatchPaysCoinsAndXpLevelsUpAndSaves()
    {
        string name = Server.NewAccount();
        Game.Start(name);
        FinishedMatch(TankColors.Green, 2, 200);
        var screen = Game.Screen();
        Assert.Contains("Canvas/Rewards/Coins | Text | 32", screen);
        Assert.Contains("Canvas/Rewards/Xp | Text | 130", screen);
        // With damage 200 against totalTanksLife 200, the text reads 100%.
        Assert.Contains("KillsAndDamage | Text | 2 KILLS!\\n\\nYOU DID 100%", screen);
        // The win pays 32 coins and 130 xp, and a new account ends at 132 coins, level 2 and 30
        // xp, so the test expects it to start at 100 coins and to spend 100 xp on reaching level
        // 2.
        Assert.Equal(2, UserData.ins.GetLevel());
        Assert.Equal(30, UserData.ins.GetXp());
        Assert.Equal(132, UserData.ins.GetCoins());
        string record = Server.Login(name);
        // The server record must hold the same coins, level and xp.
        Assert.Contains("P;" + name + ";132;2;30;", record);
        Assert.Contains(";1|2;", record);
        // This win sets achievement slots 0 and 2 to 1.
        Assert.Equal('1', AchievementsScript.ins.achsValues[0]);
        Assert.Equal('1', AchievementsScript.ins.achsValues[2]);

        // The level-up effect and the menu button appear on timers, hence waits of up to eight
        // seconds.
        Assert.True(World.RunUntil(() => Game.Screen().Contains("LevelUp(Clone)/Text1 | Text | LEVEL UP!"), 8), "no level-up effect");
        Assert.True(World.RunUntil(() => Game.Screen().Contains("Canvas/Menu | Button | MENU"), 8));
        Game.Do("click Canvas/Menu");
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene"));
        World.Frames(2);
        Assert.Contains("Canvas/TopBar/Level | Text | 2", Game.Screen());
        Game.NoErrors();
    }

    [Fact]
    public void LostMatchOffersRateUsShareAndADoubleRewardVideo()
    {
        string name = Server.NewAccount();
        // The test sets a Facebook id before the share step and clears it in finally so later
        // tests run without it.
        System.Environment.SetEnvironmentVariable("FB_USER_ID", "7" + name);
        try
        {
            Game.Start(name);
            // Setting the played-match count to 4 before this match is what the test relies on for
            // the rate-us popup to appear.
            PlayerPrefs.SetInt("RATE_US_MATCH_PLAYED", 4);
            FinishedMatch(TankColors.Blue, 0, 50);
            // The coin reward is read from the screen so the video step can be compared against
            // it.
            int coins = int.Parse(GameObject.Find("Coins").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(World.RunUntil(() => Game.Screen().Contains("RatingUs(Clone)/Rate | Button | RATE"), 6), "no rate-us popup");
            Game.Do("click RatingUs(Clone)/Star4");
            Game.Do("click RatingUs(Clone)/Rate");
            Assert.Contains("RatingUs(Clone)/Text | Text | THANK YOU FOR YOUR SUPPORT !", Game.Screen());
            // Rating with four stars sets RATE_US_ON_STORE to 0; the default of 1 makes a missing
            // key fail.
            Assert.Equal(0, PlayerPrefs.GetInt("RATE_US_ON_STORE", 1));

            Assert.True(World.RunUntil(() => Game.Screen().Contains("Canvas/Share | Button | SHARE"), 6));
            Game.Do("click Canvas/Share");
            Assert.True(World.RunUntil(() => Game.Screen().Contains("Canvas/Share | Button | THANKS FOR\\nSHARING ! (disabled)"), 10));
            // After the share, achievement slot 8 is set, and the server holds the new coin total
            // with level 2.
            Assert.Equal('1', AchievementsScript.ins.achsValues[8]);
            Assert.Equal(2, UserData.ins.GetLevel());
            Assert.Contains(";" + UserData.ins.GetCoins() + ";2;", Server.Login(name));

            Game.Do("click Canvas/WatchVideo");
            World.Frames(2);
            Assert.Contains("Canvas/WatchVideo | Button | THANKS FOR\\nWATCHING ! (disabled)", Game.Screen());
            // After the share and the video, the shown coin reward must be four times the value
            // read when the screen opened.
            Assert.Contains("Canvas/Rewards/Coins | Text | " + 4 * coins, Game.Screen());
            Assert.Equal(1, UserData.ConvertStringToInt(AchievementsScript.ins.respected));
            Assert.Contains(";" + UserData.ins.GetCoins() + ";", Server.Login(name));

            Game.Do("click Canvas/Replay");
            // Replay starts a new GameScene.
            Assert.True(World.RunUntil(() => Engine.ActiveScene == "GameScene"));
            Game.NoErrors();
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("FB_USER_ID", null);
        }
    }
}
