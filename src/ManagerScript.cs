/*
 * Holds the state of a match shared across game modes: round scores per colour, dead flags, a
 * count of tanks still in play, and statistics flags for the local player. The constructor sets
 * the static ins, so other scripts reach whichever instance was constructed last. Subclasses raise
 * the scores and activePlayers, and SetWinner reads the scores once the match ends. DestroyObject
 * destroys the object locally in single-player; otherwise it calls DestroyObjectRPC with the
 * object's name, which needs a delegate assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerScript : Photon.MonoBehaviour
{
    public static ManagerScript ins;

    public Dictionary<TankColors, float> eloScores = new Dictionary<TankColors, float>();
    public Dictionary<TankColors, int> playerLevels = new Dictionary<TankColors, int>();
    public List<GunsTypes> usedWeapons = new List<GunsTypes>();

    public int damageTaken;
    public int totalTanksLife;
    public int roundNumber;
    public bool iLoosed, iQuitFromGame, iPlayedWithFriends;
    public TankColors myPlayer, winner;

    public bool iDeadThisGame, iDestroyTwoEnemyTanksWithABomb, iUsedAllWeaponsAndIWinARound;

    public int kills, rockets, lasers, bombs;

    public int GetTankColorScore(TankColors color)
    {
        switch (color)
        {
            case TankColors.Green:  return greenScore;
            case TankColors.Blue:   return blueScore;
            case TankColors.Red:    return redScore;
            // Colours other than the three tanks score 0.
            default: return 0;
        }
    }

    protected int activePlayers;
    protected int redScore, blueScore, greenScore;
    protected bool isGreenDead, isBlueDead, isRedDead;


    protected System.Action<string> DestroyObjectRPC;


    public ManagerScript()
    {
        redScore = blueScore = greenScore = 0;
        ins = this;
    }

    /// <summary>
    /// Single-player mode is detected only by whether SinglePlayerScript.instance is set.
    /// </summary>
    public bool isSinglePlayerMode { get { return SinglePlayerScript.instance != null; } }

    protected bool isMatchOver
    {
        get
        {
            // The match ends when a score equals exactly 5; SetWinner uses >= 5 and checks green,
            // then blue, then red.
            if (greenScore == 5) return true;
            if (blueScore == 5) return true;
            if (redScore == 5) return true;
            return false;
        }
    }

    protected void SetWinner()
    {
        if (greenScore >= 5) winner = TankColors.Green;
        else
        if (blueScore >= 5) winner = TankColors.Blue;
        else
        if (redScore >= 5) winner = TankColors.Red;
        else winner = myPlayer;

        if (winner != myPlayer) iLoosed = true;
    }

    public void SetPlayerDead(TankColors color)
    {
        switch (color)
        {
            case TankColors.Green:  isGreenDead = true; break;
            case TankColors.Blue:   isBlueDead = true; break;
            case TankColors.Red:    isRedDead = true; break;
            default:break;
        }

        if (color == myPlayer)
        {
            iDeadThisGame = true;
            InitializationScript.ins.ShowDeadAnimation();
        }

        // The count drops on every call, including repeated calls for the same colour; round-end
        // logic compares it with 1.
        activePlayers--;
    }

    public void DestroyObject(GameObject ob)
    {
        if (isSinglePlayerMode)
            Destroy(ob);

        else
            DestroyObjectRPC(ob.name);
    }
}
