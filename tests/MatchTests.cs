/*
 * Plays single-player matches through the menu and GameScene: driving, aiming and shooting, rounds
 * up to the game over, the pause menu, and the damage rules for armour, the shield crate, wrecks
 * and missiles. StartMatch waits until the scene has loaded and the guns may fire. The helpers
 * then find tanks by clone name, kill the AI tanks by direct damage, or aim and fire with the X
 * key until ManagerScript counts damage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("server")]
public class MatchTests
{
    /// <summary>
    /// A tank is found by a clone name such as TankPlayerGreen(Clone), and the result is null when
    /// that tank is absent.
    /// </summary>
    static TankPlayerScript Tank(string color) { return GameObject.Find("TankPlayer" + color + "(Clone)")?.GetComponent<TankPlayerScript>(); }

    /// <summary>A single-player match from the menu, until the tanks may move and shoot.</summary>
    static void StartMatch(string name)
    {
        Game.Start(name);
        Game.Do("press InitializationMenuScript.PlaySinglePlayer");
        // The match is ready only once GameScene is active, the loading screen is gone and the
        // guns report canShot.
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "GameScene" && GameObject.Find("LoadingScreen") == null && GunsScript.ins.canShot));
    }

    static void KillTheAiTanks()
    {
        foreach (var t in Object.FindObjectsOfType<TankPlayerScript>())
            if (t.AI_Controller && !t.isDead) t.DecreaseLifeWith(255);
    }

    /// <summary>Turns the player's tank to the nearest AI tank and shoots, again after each reload
    /// (the AI tanks move, and a crate may have changed the weapon), until a shot does damage or
    /// the seconds of game time pass.</summary>
    static bool ShootUntilAnAiTankIsHit(TankPlayerScript player, float seconds)
    {
        // Unscaled time keeps the deadline running even if the time scale changes.
        float end = Time.unscaledTime + seconds;
        while (ManagerScript.ins.damageTaken == 0 && Time.unscaledTime < end)
        {
            Assert.False(player.isDead, "the player's tank was destroyed before it hit");
            // Each pass waits for a full reload before it aims.
            Assert.True(World.RunUntil(() => GunsScript.ins.refillTimePercent >= 1, 12));
            var target = Object.FindObjectsOfType<TankPlayerScript>().Where(t => t.AI_Controller && !t.isDead)
                .OrderBy(t => Vector2.Distance(t.transform.position, player.transform.position)).First();
            Vector2 aim = target.transform.position - player.transform.position;
            // Atan2(-x, y) gives the z rotation that turns the tank's up axis toward the target:
            // aim 0,1 gives 0 degrees and aim 1,0 gives -90.
            player.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(-aim.x, aim.y) * Mathf.Rad2Deg);
            // X is held for 0.1 seconds, and a refill below 1 afterwards shows that a shot left.
            Game.Do("key X 0.1");
            Assert.True(GunsScript.ins.refillTimePercent < 1, "the tank did not shoot");
            // The result of this two-second wait is ignored; the loop condition decides whether to
            // try again.
            World.RunUntil(() => ManagerScript.ins.damageTaken > 0, 2);
        }
        return ManagerScript.ins.damageTaken > 0;
    }

    [Fact]
    public void MatchIsPlayedRoundByRoundToTheGameOver()
    {
        StartMatch(Server.NewAccount());
        // The labyrinth must sit at x 1.73, compared to three decimal places.
        Assert.Equal(1.73f, InitializationScript.ins.labyrinth.position.x, 3);
        // One TankPlayer tag and two TankEnemy tags mean the player faces two AI tanks.
        Assert.Single(GameObject.FindGameObjectsWithTag("TankPlayer"));
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("TankEnemy").Length);

        var player = Tank("Green");
        float y = player.transform.position.y;
        // Holding W for half a second must move the tank more than 0.3 up.
        Game.Do("key W 0.5");
        Assert.True(player.transform.position.y > y + 0.3f, "the tank did not drive forward");

        Assert.True(ShootUntilAnAiTankIsHit(player, 60), "no shot reached an AI tank");
        Assert.Contains(Object.FindObjectsOfType<TankPlayerScript>(), t => t.AI_Controller && t.lifePercent < 100);

        KillTheAiTanks();
        // Killing both AI tanks wins round 1 for Green; the next round is ready once it is round
        // 2, the loading screen is gone and a Blue tank exists.
        Assert.True(World.RunUntil(() => SinglePlayerScript.instance.roundNumber == 2 && GameObject.Find("LoadingScreen") == null && Tank("Blue") != null, 10));
        Assert.Equal(1, ManagerScript.ins.GetTankColorScore(TankColors.Green));
        Assert.Contains("Canvas/TankDataGreen/Score | Text | 1", Game.Screen());

        // Each later round is won the same way: wait for Red and ready guns, kill the AI tanks,
        // then wait for either the game-over scene or the next loading screen.
        while (Engine.ActiveScene == "GameScene")
        {
            Assert.True(World.RunUntil(() => Engine.ActiveScene != "GameScene" || (GunsScript.ins != null && GunsScript.ins.canShot && Tank("Red") != null), 10));
            if (Engine.ActiveScene != "GameScene") break;
            KillTheAiTanks();
            Assert.True(World.RunUntil(() => Engine.ActiveScene == "GameOverScene" || GameObject.Find("LoadingScreen") != null, 10));
        }
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "GameOverScene"));
        Assert.Equal(TankColors.Green, ManagerScript.ins.winner);
        // Green won every round, and the match stopped after five.
        Assert.Equal(5, ManagerScript.ins.roundNumber);
        World.Frames(2);
        // The AI tanks fell to direct DecreaseLifeWith calls, and the kills text reads 0.
        Assert.Contains("KillsAndDamage | Text | 0 KILLS!", Game.Screen());
        Game.NoErrors();
    }

    [Fact]
    public void PauseMenuResumesSwitchesAudioAndQuits()
    {
        StartMatch(Server.NewAccount());
        Game.Do("click Canvas/PauseButton");
        // Pausing stops time and disables shooting.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(GunsScript.ins.canShot);
        Assert.Contains("Canvas/PauseMenu/Audio | Button | AUDIO : ON", Game.Screen());
        Game.Do("click PauseMenu/Audio");
        Assert.Contains("Canvas/PauseMenu/Audio | Button | AUDIO : OFF", Game.Screen());
        // Turning audio off in the pause menu stops the game-scene track.
        Assert.False(SoundsScript.instance.gameScene.isPlaying);
        Game.Do("click PauseMenu/Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GunsScript.ins.canShot);
        Assert.Contains("Canvas/PauseButton | Button | PAUSE", Game.Screen());

        Game.Do("click Canvas/PauseButton");
        Game.Do("click PauseMenu/Quit");
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "GameOverScene"));
        World.Frames(2);
        Assert.Contains("KillsAndDamage | Text | YOU RETIRED!\\n\\nGOOD LUCK NEXT TIME!", Game.Screen());
        // Quitting from the pause menu must leave the time scale back at 1.
        Assert.Equal(1f, Time.timeScale);
        Game.NoErrors();
    }

    [Fact]
    public void ShieldCrateAndArmourTakeTheirShareOfAHit()
    {
        StartMatch(Server.NewAccount());
        var player = Tank("Green");
        // With armour 25, a hit of 40 costs 30 life, as if a quarter of the hit were taken off.
        player.tankArmor = 25;
        player.DecreaseLifeWith(40);
        Assert.Equal(100f * (player.tankLife - 30) / player.tankLife, player.lifePercent, 3);

        player.tankArmor = 0;
        // The shield crate is spawned on the tank itself, so it is collected at once.
        var crate = (GameObject)Object.Instantiate(Resources.Load("Crates/Shield"), player.transform.position, Quaternion.identity);
        Assert.True(World.RunUntil(() => crate == null, 3), "the shield crate was not picked up");
        Assert.Contains(player.transform.Cast<Transform>(), c => c.name == "Shield(Clone)");
        float before = player.lifePercent;
        // A hit 10 above the shield's life costs the tank only those 10 points.
        player.DecreaseLifeWith((byte)(Matrix.shieldLife[0] + 10));
        Assert.Equal(before - 100f * 10 / player.tankLife, player.lifePercent, 3);
        World.Frames(2);
        // The spent shield is removed within two frames.
        Assert.DoesNotContain(player.transform.Cast<Transform>(), c => c.name == "Shield(Clone)");
    }

    [Fact]
    public void AWreckTakesNoMoreHitsAndAMissileWithNoEnemyIsRemoved()
    {
        StartMatch(Server.NewAccount());
        var blue = Tank("Blue");
        var sprite = blue.GetComponent<SpriteRenderer>();
        int order = sprite.sortingOrder;
        blue.DecreaseLifeWith(255);
        // The second hit lands on a wreck and must change nothing, so the sorting order drops by
        // one only once.
        blue.DecreaseLifeWith(255);
        Assert.True(blue.isDead);
        Assert.Equal(order - 1, sprite.sortingOrder);

        var enemies = GameObject.FindGameObjectsWithTag("TankEnemy");
        // Untagging the enemies leaves the new missile with no target.
        foreach (var enemy in enemies) enemy.tag = "Untagged";
        var missile = Object.Instantiate(GunsScript.ins.gunMissile);
        missile.GetComponent<MissileScript>().color = TankColors.Green;
        World.Frames(2);
        // The tags are restored after the frames so the rest of the scene sees the enemies again.
        foreach (var enemy in enemies) enemy.tag = "TankEnemy";
        Assert.True(missile == null, "the missile with no target was not removed");
        Game.NoErrors();
    }
}
