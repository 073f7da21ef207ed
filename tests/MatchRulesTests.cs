/*
 * Covers match rules in a fresh world without the menu: grid pathfinding around walls, the
 * game-over sums for coins, xp and elo, and when a match ends and who wins. Paths come from a
 * Pathfinder2D grid and a Pathfinding2D seeker. The game-over sums are private methods of
 * InitializationGameOverScript called by reflection, and match end is tested through a subclass
 * that opens up ManagerScript's protected state.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MatchRulesTests
{
    static void Wall(Vector2 position, Vector2 size)
    {
        var wall = new GameObject("Wall");
        // The path tests rely on objects in the Wall layer being treated as blocked.
        wall.layer = LayerMask.NameToLayer("Wall");
        wall.transform.position = position;
        wall.AddComponent<BoxCollider2D>().size = size;
    }

    static Pathfinding2D Finder()
    {
        World.Fresh();
        var finder = new GameObject("Pathfinder2D").AddComponent<Pathfinder2D>();
        // The grid is 20 by 20 tiles of 0.5 starting at -5,-5, so it covers -5 to 5 on both axes,
        // with tile centres at -4.75, -4.25 and so on.
        finder.gridOrigin = new Vector2(-5, -5);
        finder.gridWidth = 20;
        finder.gridHeight = 20;
        finder.tileSize = 0.5f;
        var seeker = new GameObject("Seeker").AddComponent<Pathfinding2D>();
        // The path list starts empty; the walled-in test expects it to stay that way.
        seeker.Path = new List<Vector2>();
        return seeker;
    }

    [Fact]
    public void PathGoesAroundAWall()
    {
        var seeker = Finder();
        // This wall spans x -0.2 to 0.2 and y -5 to 3, so the only way round is over its top.
        Wall(new Vector2(0, -1), new Vector2(0.4f, 8));
        World.Frames(1);
        seeker.FindPath(new Vector2(-3, -1), new Vector2(3, -1));
        World.Frames(2);
        Assert.True(seeker.pathCreated);
        // Points snap to tile centres: -3 falls in the tile from -3 to -2.5 and becomes -2.75, -1
        // becomes -0.75, and 3 becomes 3.25.
        Assert.Equal(new Vector2(-2.75f, -0.75f), seeker.Path[0]);
        Assert.Equal(new Vector2(3.25f, -0.75f), seeker.Path[seeker.Path.Count - 1]);
        // Near the wall, no point may lie below y 3.25, the first tile centre clear of the wall
        // top at 3.
        Assert.All(seeker.Path, p => Assert.False(Mathf.Abs(p.x) < 0.5f && p.y < 3.25f, "the path crosses the wall at " + p));
        Assert.Contains(seeker.Path, p => p.y > 3);
        // Steps under 0.75 allow straight moves of 0.5 and diagonals of about 0.71, but never a
        // skipped tile.
        for (int i = 1; i < seeker.Path.Count; i++) Assert.True(Vector2.Distance(seeker.Path[i - 1], seeker.Path[i]) < 0.75f);
    }

    [Fact]
    public void WalledInEndGivesNoPath()
    {
        var seeker = Finder();
        // Four walls fence in x 2 to 4 and y 0 to 2 around the end point 3,1.
        Wall(new Vector2(3, 0), new Vector2(2.2f, 0.4f));
        Wall(new Vector2(3, 2), new Vector2(2.2f, 0.4f));
        Wall(new Vector2(2, 1), new Vector2(0.4f, 2.2f));
        Wall(new Vector2(4, 1), new Vector2(0.4f, 2.2f));
        World.Frames(1);
        seeker.FindPath(new Vector2(-3, -3), new Vector2(3, 1));
        World.Frames(2);
        Assert.False(seeker.pathCreated);
        Assert.Empty(seeker.Path);
    }

    /// <summary>The game-over screen's private sums, on a screen that has not started.</summary>
    static T GameOverRule<T>(string method, params object[] args)
    {
        var go = new GameObject("GameOver");
        // The object is inactive before the component is added, so Unity does not run its Awake or
        // OnEnable, and only the invoked method executes.
        go.SetActive(false);
        var screen = go.AddComponent<InitializationGameOverScript>();
        return (T)typeof(InitializationGameOverScript).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, args);
    }

    [Fact]
    public void CoinsAndXpFollowTheLevelBands()
    {
        World.Fresh();
        var data = new GameObject("UserData").AddComponent<UserData>();
        data.SetLevel(1);
        // At level 1, a win with 2 kills pays 40 plus 12 per kill, 64 coins.
        Assert.Equal(40 + 2 * 12, GameOverRule<int>("Coins", true, 2));
        // At a factor of 0.1, xp equals the level-1 entry of Matrix.xpForLevel; at 1 it is 210.
        Assert.Equal(Matrix.xpForLevel[1], GameOverRule<int>("Xp", true, 0.1f));
        Assert.Equal(210, GameOverRule<int>("Xp", true, 1f));
        data.SetLevel(3);
        Assert.Equal(55, GameOverRule<int>("Xp", false, 0.5f));
        data.SetLevel(12);
        // At level 12 the exact sums are not fixed; the test only checks that a win pays more than
        // a loss.
        int highWin = GameOverRule<int>("Coins", true, 2), highLoss = GameOverRule<int>("Coins", false, 2);
        Assert.True(highWin > highLoss);
        Assert.True(GameOverRule<int>("Xp", true, 1f) > GameOverRule<int>("Xp", false, 1f));
    }

    [Fact]
    public void EloRisesForAWinAndFallsForALoss()
    {
        World.Fresh();
        var data = new GameObject("UserData").AddComponent<UserData>();
        var manager = new GameObject("GameManager").AddComponent<GameManagerScript>();
        manager.myPlayer = TankColors.Green;
        // With two opponents at 1000 and the player at 1000, a win gains 16 and a loss drops 16.
        manager.eloScores[TankColors.Blue] = 1000;
        manager.eloScores[TankColors.Red] = 1000;
        PhotonNetwork.ConnectUsingSettings("0.1");
        World.Frames(1);
        data.SetElo(1000);
        Assert.Equal(16, GameOverRule<int>("UpdateEloPoints"));
        Assert.Equal(1016, data.GetElo());
        manager.iLoosed = true;
        data.SetElo(1000);
        Assert.Equal(-16, GameOverRule<int>("UpdateEloPoints"));
        Assert.Equal(984, data.GetElo());
        // The player is still marked as losing, and from 5 against two opponents at 5 the result
        // is held at 0 rather than going negative.
        data.SetElo(5);
        manager.eloScores[TankColors.Blue] = manager.eloScores[TankColors.Red] = 5;
        GameOverRule<int>("UpdateEloPoints");
        Assert.Equal(0, data.GetElo());
        // With only one opponent left, the change is 0.
        manager.eloScores.Remove(TankColors.Red);
        Assert.Equal(0, GameOverRule<int>("UpdateEloPoints"));
    }

    /// <summary>Reaches the match state ManagerScript keeps for its subclasses.</summary>
    class Referee : ManagerScript
    {
        /// <summary>
        /// Each member passes straight through to protected ManagerScript state, so the test can
        /// set scores and read the result.
        /// </summary>
        public void Scores(int green, int blue) { greenScore = green; blueScore = blue; }
        public bool Over { get { return isMatchOver; } }
        public void Decide() { SetWinner(); }
        public int Active { get { return activePlayers; } set { activePlayers = value; } }
    }

    [Fact]
    public void MatchEndsAtFiveWinsAndTheWinnerIsDecided()
    {
        World.Fresh();
        var referee = new GameObject("Referee").AddComponent<Referee>();
        referee.myPlayer = TankColors.Green;
        referee.Active = 3;
        // Each SetPlayerDead lowers the active count by one, from 3 to 1.
        referee.SetPlayerDead(TankColors.Blue);
        referee.SetPlayerDead(TankColors.Red);
        Assert.Equal(1, referee.Active);

        // At 4 to 4 the match is not over, and deciding still names Green, the player's colour.
        referee.Scores(4, 4);
        Assert.False(referee.Over);
        referee.Decide();
        Assert.Equal(TankColors.Green, referee.winner);
        Assert.False(referee.iLoosed);

        // Blue reaching 5 ends the match and makes Blue the winner, which is a loss for Green.
        referee.Scores(4, 5);
        Assert.True(referee.Over);
        referee.Decide();
        Assert.Equal(TankColors.Blue, referee.winner);
        Assert.True(referee.iLoosed);
    }
}
