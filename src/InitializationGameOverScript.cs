/*
 * Settles the result screen after a match. Start reads the finished match from ManagerScript.ins
 * and picks one of three outcomes: retirement, win or loss. For that outcome it updates Elo, the
 * achievement counters and flags, coins, xp and level, writes them to DatabaseConnectionScript and
 * UserData, and fills the result texts. A coroutine then waits three seconds and tries an
 * interstitial ad. HandleShowResult serves both that ad and the rewarded-video button, and decides
 * when the replay, menu, share and video buttons appear. A Facebook share or a finished rewarded
 * video pays the match's coins and xp again through the same level-up loop, and any level gain
 * starts a zoom-out in Update that spawns the level-up prefab and plays CreateLevelUpEffect before
 * the buttons return.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

/// <summary>
/// Start runs once when the game-over scene opens. Every later step, from buttons and ad callbacks
/// to Update, reads the fields and flags it leaves behind.
/// </summary>
public class InitializationGameOverScript : MonoBehaviour
{
    /// <summary>
    /// Holds the SpriteRenderer whose background sprite and scale Start chooses from the screen
    /// size.
    /// </summary>
    public GameObject background;
    /// <summary>
    /// Resources paths for the flag sprite. The three won paths are chosen by this player's color
    /// on a win, the defeat…Won paths by the winner's color on a loss, and defeatPath on quitting
    /// or a multiplayer disconnect.
    /// </summary>
    public string greenWonPath;
    public string blueWonPath;
    public string redWonPath;
    public string defeatGreenWonPath;
    public string defeatBlueWonPath;
    public string defeatRedWonPath;
    public string defeatPath;
    /// <summary>
    /// Resources path of the prefab that Update spawns under levelUpParent once the zoom-out ends.
    /// </summary>
    public string levelUpPath;
    public Text coinsText;
    public Text xpText;
    public Text eloScoreText;
    public Text killsAndDamageText;
    public Text shareText;
    public Text watchVideoText;
    public Button replayButton;
    public Button menuButton;
    public Button fbButton;
    public Button watchVideoButton;
    /// <summary>
    /// Update scales this transform from 100 down to 0 and then destroys it. Its Animator is
    /// destroyed first in every place that starts the zoom, which leaves the scale to Update alone.
    /// </summary>
    public Transform flagEffectTransform;
    public Transform levelUpParent;
    /// <summary>
    /// Destroyed in the retirement and loss branches, so it stays on screen only after a win.
    /// </summary>
    public GameObject lightEffect;
    public GameObject gameObjectPivot;
    public SpriteRenderer flag;

    private int greenScore, blueScore, redScore;
    /// <summary>
    /// This match's reward after any single-player halving; a win's xp already includes the flat
    /// 50. OnShare and the rewarded-video path pay these same amounts a second time.
    /// </summary>
    private int coins, xp;

    private float backgroundHeight;
    private float scale;
    /// <summary>
    /// Start time shared by Update's 0.8 second zoom and by each 0.05 second pop in
    /// CreateLevelUpEffect; each of them resets it before use.
    /// </summary>
    private float _timeStartZoomIn;

    /// <summary>
    /// Set by the first successful share. It blocks a second share reward and turns the video
    /// reward's displayed multiplier from 2 into 4.
    /// </summary>
    private bool iShareOnFacebook;
    /// <summary>
    /// True when the latest xp grant crossed at least one level. Start's value decides whether the
    /// screen shows buttons or plays the zoom after the interstitial. OnShare and the video reward
    /// reset it before their own grant.
    /// </summary>
    private bool iIncreaseLevel;
    /// <summary>
    /// Set only by the retirement branch. It keeps the share and video buttons hidden in both
    /// places that bring the buttons back after the ad.
    /// </summary>
    private bool iAmDisconnected;
    /// <summary>
    /// iPressedWatchAVideo is set only when a rewarded video actually started; it tells
    /// HandleShowResult that a result belongs to the reward and not to the interstitial.
    /// iWatchAVideo marks a finished reward and doubles the share's displayed multiplier.
    /// </summary>
    private bool iWatchAVideo, iPressedWatchAVideo;
    /// <summary>
    /// Recorded by Start from which manager singleton it destroys; QuickPlay uses it to choose the
    /// replay route.
    /// </summary>
    private bool wasSinglePlayer;
    private bool _zoomIn;

    /// <summary>
    /// Bonus coins per level of the new level on a level-up. For example, reaching level 8 pays 50
    /// × 8 = 400.
    /// </summary>
    private int _bonusLevelCoins = 50;
    /// <summary>
    /// Null until Update spawns the prefab. Grants that arrive after that only rewrite its level
    /// and coin texts.
    /// </summary>
    private GameObject levelUpAnimation;


    void Start()
    {
        // An empty suffix loads the full-size background at scale 1. When the shorter screen side
        // is 750 px or less, the "750" variant is loaded and scaled by 1.534; for example, a
        // 720×1280 screen loads BackgroundGameOver750.
        string spriteResolution = Mathf.Min(Screen.width, Screen.height) > 750 ? string.Empty : "750";

        if (string.IsNullOrEmpty(spriteResolution))
        {
            background.transform.localScale = Vector3.one;
        }
        else
        {
            background.transform.localScale = new Vector3(1.534f, 1.534f, 1);
        }

        background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Backgrounds/BackgroundGameOver" + spriteResolution);

        PhotonNetwork.playerName = "Empty";

        // Elo moves only in matchmade multiplayer; single player and games with friends show "0".
        // A change of exactly zero leaves the text as the scene had it.
        if (!ManagerScript.ins.isSinglePlayerMode && !ManagerScript.ins.iPlayedWithFriends)
        {
            int eloScoreChange = UpdateEloPoints();

            if (eloScoreChange > 0)
                eloScoreText.text = "+" + eloScoreChange.ToString();
            else if (eloScoreChange < 0)
                eloScoreText.text = eloScoreChange.ToString();
        }
        else
            eloScoreText.text = "0";


        // The kill count is kept for the summary text and the coin formula. Match totals for
        // kills, rockets, lasers and bombs are added to lifetime counters that are stored as
        // strings and converted through uint.
        int beforeKills = ManagerScript.ins.kills;
        AchievementsScript.ins.kills = UserData.ConvertIntToString((uint)(beforeKills + UserData.ConvertStringToInt(AchievementsScript.ins.kills)));
        AchievementsScript.ins.rockets = UserData.ConvertIntToString((uint)(ManagerScript.ins.rockets + UserData.ConvertStringToInt(AchievementsScript.ins.rockets)));
        AchievementsScript.ins.lasers = UserData.ConvertIntToString((uint)(ManagerScript.ins.lasers + UserData.ConvertStringToInt(AchievementsScript.ins.lasers)));
        AchievementsScript.ins.bombs = UserData.ConvertIntToString((uint)(ManagerScript.ins.bombs + UserData.ConvertStringToInt(AchievementsScript.ins.bombs)));

        // achsValues holds one character per achievement, and '1' marks it unlocked. These flags
        // are granted only when the player did not quit.
        if (!ManagerScript.ins.iQuitFromGame && ManagerScript.ins.isSinglePlayerMode)
            AchievementsScript.ins.achsValues[0] = '1';

        if (!ManagerScript.ins.iQuitFromGame)
        {
            if (ManagerScript.ins.iUsedAllWeaponsAndIWinARound)
                AchievementsScript.ins.achsValues[4] = '1';
            if (ManagerScript.ins.iDestroyTwoEnemyTanksWithABomb)
                AchievementsScript.ins.achsValues[5] = '1';
        }


        // The outcomes are checked in this order. Quitting, or a lost connection in multiplayer,
        // counts as a retirement with no reward; otherwise iLoosed false is a win and true is a
        // loss.
        if (ManagerScript.ins.iQuitFromGame || (!ManagerScript.ins.isSinglePlayerMode && !PhotonNetwork.connected))
        {
            flag.sprite = Resources.Load<Sprite>(defeatPath);

            if (ManagerScript.ins.iQuitFromGame)
            {
                // achsValues[9] holds losses in a row as one digit. The increment is capped so
                // char.Parse still gets one character: '9' becomes 10 and is held at 9.
                int lossesInARow = 1 + int.Parse(AchievementsScript.ins.achsValues[9].ToString());
                lossesInARow = lossesInARow >= 10 ? 9 : lossesInARow;
                MyDebug.LogError(lossesInARow);
                AchievementsScript.ins.achsValues[9] = char.Parse(lossesInARow.ToString());
                AchievementsScript.ins.undefeatable = UserData.ConvertIntToString(0);
            }



            Destroy(lightEffect);

            // A retirement shows zero coins and xp. Only multiplayer writes the unchanged coins,
            // xp and Elo back, with -1 as the level, which this file passes whenever no level was
            // gained.
            killsAndDamageText.text = "YOU RETIRED!\n\nGOOD LUCK NEXT TIME!";
            coinsText.text = "0";
            xpText.text = "0";

            if (!ManagerScript.ins.isSinglePlayerMode)
                DatabaseConnectionScript.ins.UpdateCoinsXpLevelEloScoreAndAllAchievements(UserData.ins.GetCoins(), UserData.ins.GetXp(), -1, UserData.ins.GetElo());

            iAmDisconnected = true;
        }
        else if (!ManagerScript.ins.iLoosed)
        {
            // A win resets the losses-in-a-row digit to '0' and adds one to the undefeatable
            // streak that the other outcomes reset to 0.
            AchievementsScript.ins.achsValues[2] = '1';
            AchievementsScript.ins.achsValues[9] = '0';
            AchievementsScript.ins.undefeatable = UserData.ConvertIntToString((uint)(1 + UserData.ConvertStringToInt(AchievementsScript.ins.undefeatable)));

            if (!ManagerScript.ins.isSinglePlayerMode)
                AchievementsScript.ins.achsValues[1] = '1';

            if (ManagerScript.ins.roundNumber == 5)
                AchievementsScript.ins.achsValues[10] = '1';

            // These flags need a game where the player never died. achsValues[7] also needs both
            // opponents to be at least four levels higher: a level-10 player needs both at 14 or
            // above.
            if (!ManagerScript.ins.iDeadThisGame)
            {
                AchievementsScript.ins.achsValues[3] = '1';

                if (!ManagerScript.ins.iPlayedWithFriends)
                {
                    if (AchievementsScript.ins.achsValues[7] == '0')
                    {
                        // Both opponent levels start at 30 so a color outside the switch leaves
                        // them at that value.
                        int otherPlayer1Level = 30;
                        int otherPlayer2Level = 30;
                        int myLevel = UserData.ins.GetLevel();
                        // If playerLevels lacks a color, the lookup throws into the empty catch
                        // and the flag is left as it was.
                        try
                        {
                            switch (ManagerScript.ins.myPlayer)
                            {
                                case TankColors.Green:
                                    otherPlayer1Level = ManagerScript.ins.playerLevels[TankColors.Blue];
                                    otherPlayer2Level = ManagerScript.ins.playerLevels[TankColors.Red];
                                    break;

                                case TankColors.Blue:
                                    otherPlayer1Level = ManagerScript.ins.playerLevels[TankColors.Green];
                                    otherPlayer2Level = ManagerScript.ins.playerLevels[TankColors.Red];
                                    break;

                                case TankColors.Red:
                                    otherPlayer1Level = ManagerScript.ins.playerLevels[TankColors.Green];
                                    otherPlayer2Level = ManagerScript.ins.playerLevels[TankColors.Blue];
                                    break;

                                default:
                                    break;
                            }
                            if (myLevel + 4 <= otherPlayer1Level && myLevel + 4 <= otherPlayer2Level)
                                AchievementsScript.ins.achsValues[7] = '1';
                        }
                        catch (Exception) { }
                        
                    }
                }
            }


            switch (ManagerScript.ins.myPlayer)
            {
                case TankColors.Green:
                    flag.sprite = Resources.Load<Sprite>(greenWonPath);
                    break;

                case TankColors.Blue:
                    flag.sprite = Resources.Load<Sprite>(blueWonPath);
                    break;

                case TankColors.Red:
                    flag.sprite = Resources.Load<Sprite>(redWonPath);
                    break;

                default:
                    break;
            }


            // The fraction of all tanks' life taken, clamped to 0–1 for both the text and Xp. For
            // example, 150 of 600 gives 0.25 and "YOU DID 25%".
            float percentageDamageDid = ManagerScript.ins.damageTaken / (float)ManagerScript.ins.totalTanksLife;
            percentageDamageDid = Mathf.Clamp01(percentageDamageDid);

            killsAndDamageText.text = beforeKills + " KILLS!\n\nYOU DID " + (int)(percentageDamageDid * 100) + "%\nDAMAGE TO\nOPPONENTS!";


            // Example: a level-7 win with 3 kills gives 50 + 3 × 18 = 104 coins. A win adds a flat
            // 50 xp on top of Xp. Single player halves both with integer division, so 105 becomes
            // 52.
            coins = Coins(true, beforeKills);
            xp = Xp(true, percentageDamageDid) + 50;

            if (ManagerScript.ins.isSinglePlayerMode)
            {
                coins /= 2;
                xp /= 2;
            }


            // The level loop works on the total xp. The first threshold comes from
            // xpForCurrentLevel(-1) and later ones from xpForCurrentLevel(newLevel). If the
            // thresholds returned were 100 and then 150, a total of 270 goes 270 → 170 → 20 and
            // gains two levels. The loop stops at level 30 and keeps the leftover xp.
            int newLevel = UserData.ins.GetLevel();
            int xpToAdd = UserData.ins.GetXp() + xp;


            if (newLevel < 30)
            {
                int xpRequired = UserData.ins.xpForCurrentLevel(-1);

                while (xpToAdd >= xpRequired)
                {
                    iIncreaseLevel = true;
                    newLevel++;
                    xpToAdd = xpToAdd - xpRequired;
                    xpRequired = UserData.ins.xpForCurrentLevel(newLevel);

                    if (newLevel == 30)
                        break;
                }
            }

            newLevel = Mathf.Clamp(newLevel, 1, 30);


            AchievementsScript.ins.wins = UserData.ConvertIntToString((uint)(1 + UserData.ConvertStringToInt(AchievementsScript.ins.wins)));
            // The database gets the new coin total, while AdditiveCoins adds only the earned
            // amount to the local balance. Both include the level bonus: 104 earned plus reaching
            // level 8 adds 504. SetXp stores the leftover xp after any levels were taken off.
            DatabaseConnectionScript.ins.UpdateCoinsXpLevelEloScoreAndAllAchievements(coins + UserData.ins.GetCoins() + (iIncreaseLevel ? _bonusLevelCoins * newLevel : 0), xpToAdd, iIncreaseLevel ? newLevel : -1, UserData.ins.GetElo());
            UserData.ins.SetXp(xpToAdd);
            UserData.ins.AdditiveCoins(coins + (iIncreaseLevel ? _bonusLevelCoins * newLevel : 0));
            UserData.ins.SetLevel((byte)(newLevel));


            // The texts show only this match's coins and xp; the level bonus appears in the
            // level-up effect.
            coinsText.text = "" + coins;
            xpText.text = "" + xp;
        }
        else
        {
            // A loss resets the undefeatable streak and raises the losses-in-a-row digit the same
            // capped way as a retirement.
            AchievementsScript.ins.undefeatable = UserData.ConvertIntToString(0);
            int lossesInARow = 1 + int.Parse(AchievementsScript.ins.achsValues[9].ToString());
            lossesInARow = lossesInARow >= 10 ? 9 : lossesInARow;
            MyDebug.LogError(lossesInARow);
            AchievementsScript.ins.achsValues[9] = char.Parse(lossesInARow.ToString());

            if (!ManagerScript.ins.isSinglePlayerMode)
                AchievementsScript.ins.achsValues[1] = '1';

            switch (ManagerScript.ins.winner)
            {
                case TankColors.Green:
                    flag.sprite = Resources.Load<Sprite>(defeatGreenWonPath);
                    break;

                case TankColors.Blue:
                    flag.sprite = Resources.Load<Sprite>(defeatBlueWonPath);
                    break;

                case TankColors.Red:
                    flag.sprite = Resources.Load<Sprite>(defeatRedWonPath);
                    break;

                default:
                    break;
            }


            Destroy(lightEffect);


            float percentageDamageDid = ManagerScript.ins.damageTaken / (float)ManagerScript.ins.totalTanksLife;
            percentageDamageDid = Mathf.Clamp01(percentageDamageDid);

            // Loss rewards use the lower rates from Coins and Xp, with no flat 50 and no wins
            // counter. The write order and level loop match the win branch.
            coins = Coins(false, beforeKills);
            xp = Xp(false, percentageDamageDid);

            if (ManagerScript.ins.isSinglePlayerMode)
            {
                coins /= 2;
                xp /= 2;
            }

            killsAndDamageText.text = beforeKills + " KILLS!\n\nYOU DID " + (int)(percentageDamageDid * 100) + "%\nDAMAGE TO\nOPPONENTS!";


            int newLevel = UserData.ins.GetLevel();
            int xpToAdd = UserData.ins.GetXp() + xp;


            if (newLevel < 30)
            {
                int xpRequired = UserData.ins.xpForCurrentLevel(-1);

                while (xpToAdd >= xpRequired)
                {
                    iIncreaseLevel = true;
                    newLevel++;
                    xpToAdd = xpToAdd - xpRequired;
                    xpRequired = UserData.ins.xpForCurrentLevel(newLevel);

                    if (newLevel == 30)
                        break;
                }
            }

            newLevel = Mathf.Clamp(newLevel, 1, 30);


            DatabaseConnectionScript.ins.UpdateCoinsXpLevelEloScoreAndAllAchievements(coins + UserData.ins.GetCoins() + (iIncreaseLevel ? _bonusLevelCoins * newLevel : 0), xpToAdd, iIncreaseLevel ? newLevel : -1, UserData.ins.GetElo());
            UserData.ins.SetXp(xpToAdd);
            UserData.ins.AdditiveCoins(coins + (iIncreaseLevel ? _bonusLevelCoins * newLevel : 0));
            UserData.ins.SetLevel((byte)newLevel);


            coinsText.text = "" + coins;
            xpText.text = "" + xp;
        }

        // Whichever match manager still exists is destroyed. A present GameManagerScript marks a
        // multiplayer game; otherwise the SinglePlayerScript instance is removed.
        if (GameManagerScript.instance != null)
        {
            Destroy(GameManagerScript.instance.gameObject);
            wasSinglePlayer = false;
        }
        else
        {
            Destroy(SinglePlayerScript.instance.gameObject);
            wasSinglePlayer = true;
        }


        SoundsScript.instance.PlaySound(SoundType.Background_1);

        // The interstitial attempt starts three seconds after the screen opens.
        StartCoroutine(WaitAndLoadVideo(3f));
    }

    #region GiveCoinsAndXp

    /// <summary>
    /// Coins are a base plus a per-kill rate, both rising in five-level bands, and a loss pays
    /// about half. For example, a level-12 win with 2 kills pays 65 + 2 × 23 = 111.
    /// </summary>
    int Coins(bool iWon, int kills)
    {
        int level = UserData.ins.GetLevel();

        if (level < 5)
        {
            if (iWon)
                return 40 + kills * 12;
            else
                return 20 + kills * 8;
        }
        else if (level < 10)
        {
            if (iWon)
                return 50 + kills * 18;
            else
                return 25 + kills * 9;
        }
        else if (level < 15)
        {
            if (iWon)
                return 65 + kills * 23;
            else
                return 32 + kills * 12;
        }
        else if (level < 20)
        {
            if (iWon)
                return 75 + kills * 32;
            else
                return 35 + kills * 16;
        }
        else if (level < 25)
        {
            if (iWon)
                return 88 + kills * 40;
            else
                return 44 + kills * 20;
        }
        else
        {
            if (iWon)
                return 100 + kills * 46;
            else
                return 50 + kills * 23;
        }
    }

    /// <summary>
    /// Xp scales the damage fraction by a factor for the level band and loss or win, truncated to
    /// int. For example, a level-12 win with 0.4 gives (int)(340 × 0.4) = 136.
    /// </summary>
    int Xp(bool iWon, float percentageDamage)
    {
        int level = UserData.ins.GetLevel();

        if (level < 5)
        {
            int prevXp;

            if (iWon)
                prevXp = (int)(210 * percentageDamage);
            else
                prevXp = (int)(110 * percentageDamage);

            // At level 1 the result is raised to at least xpForCurrentLevel(1). A win with 0.1
            // damage would give only 21 here.
            if (level == 1)
                return Mathf.Max(prevXp, UserData.ins.xpForCurrentLevel(1));
            else
                return prevXp;
        }
        else if (level < 10)
        {
            if (iWon)
                return (int)(260 * percentageDamage);
            else
                return (int)(110 * percentageDamage);
        }
        else if (level < 15)
        {
            if (iWon)
                return (int)(340 * percentageDamage);
            else
                return (int)(140 * percentageDamage);
        }
        else if (level < 20)
        {
            if (iWon)
                return (int)(380 * percentageDamage);
            else
                return (int)(190 * percentageDamage);
        }
        else if (level < 25)
        {
            if (iWon)
                return (int)(480 * percentageDamage);
            else
                return (int)(140 * percentageDamage);
        }
        else
        {
            if (iWon)
                return (int)(510 * percentageDamage);
            else
                return (int)(200 * percentageDamage);
        }
    }

    #endregion GiveCoinsAndXp

    /// <summary>
    /// Rates the match as two Elo duels, one against each other color, with K = 16. It saves the
    /// new rating, floored at 0, and returns the change. If an opponent lookup in eloScores throws,
    /// it returns 0 and saves nothing.
    /// </summary>
    int UpdateEloPoints()
    {
        int EloK = 16;
        float eloRating, eloRatingP2, eloRatingP3;
        eloRating = eloRatingP2 = eloRatingP3 = 0;
        eloRating = UserData.ins.GetElo();
        try
        {
            switch (ManagerScript.ins.myPlayer)
            {
                case TankColors.Green:
                    eloRatingP2 = ManagerScript.ins.eloScores[TankColors.Blue];
                    eloRatingP3 = ManagerScript.ins.eloScores[TankColors.Red];
                    break;

                case TankColors.Blue:
                    eloRatingP2 = ManagerScript.ins.eloScores[TankColors.Green];
                    eloRatingP3 = ManagerScript.ins.eloScores[TankColors.Red];
                    break;

                case TankColors.Red:
                    eloRatingP2 = ManagerScript.ins.eloScores[TankColors.Green];
                    eloRatingP3 = ManagerScript.ins.eloScores[TankColors.Blue];
                    break;

                default:
                    break;
            }
        }
        catch (Exception)
        {
            return 0;
        }


        // Initialization. 
        float p1 = eloRating;
        float p2 = eloRatingP2;
        float p3 = eloRatingP3;

        // Expected score against the second player
        float Pb = 1.0f / (1.0f + Mathf.Pow(10f, (p2 - p1) / 400f));

        // Expected score against the third player
        float Pa = 1.0f / (1.0f + Mathf.Pow(10f, (p3 - p1) / 400f));


        // 1 when this player has won, 0 otherwise
        float ScoreA, ScoreB;
        // These are the same conditions Start treats as retirement or loss. Any of them scores 0
        // against both opponents; a win scores 1 against both.
        if (ManagerScript.ins.iLoosed || ManagerScript.ins.iQuitFromGame || (!ManagerScript.ins.isSinglePlayerMode && !PhotonNetwork.connected))
            ScoreA = ScoreB = 0;
        else
            ScoreA = ScoreB = 1;


        // Example: p1 1200, p2 1200, p3 1600 give Pb 0.5 and Pa ≈ 0.091. A win gives 8 + 14.55 →
        // 22. A loss gives −8 − 1.45 → −9, because the int cast truncates toward zero.
        int eloChange = (int)(EloK * (ScoreA - Pb) + EloK * (ScoreB - Pa));

        // Updating the Elo Ratings 
        p1 = p1 + eloChange;
        p1 = (p1 >= 0) ? p1 : 0;

        UserData.ins.SetElo((int)p1);

        return eloChange;
    }

    /// <summary>
    /// ShouldEntryUnity picks which ad provider is tried first, and the other is the fallback. When
    /// an ad shows, its HandleShowResult callback continues the flow. When neither shows, this
    /// coroutine brings up the buttons or the zoom itself. When no ad is due, it calls
    /// HandleShowResult with Failed so the same callback path runs.
    /// </summary>
    IEnumerator WaitAndLoadVideo(float time)
    {
        yield return new WaitForSeconds(time);

        if (UserData.ins.ShouldEntryAd())
        {
            bool didShowAd;
            if (UserData.ins.ShouldEntryUnity)
            {
                didShowAd = UnityAds.ins.PlayVideo(HandleShowResult, false);
                if (!didShowAd)
                    didShowAd = AdMobAds.ins.ShowInterstitial(HandleShowResult);
            }
            else
            {
                didShowAd = AdMobAds.ins.ShowInterstitial(HandleShowResult);
                if (!didShowAd)
                    didShowAd = UnityAds.ins.PlayVideo(HandleShowResult, false);
            }

            if (!didShowAd)
            {
                if (!iIncreaseLevel)
                {
                    if (UserData.SHOW_RATE_US)
                    {
                        // The rating prompt gets the main camera as its canvas camera. The buttons
                        // wait three more seconds behind it.
                        GameObject _rateUs = Instantiate<GameObject>(Resources.Load<GameObject>("RatingUs"));
                        _rateUs.GetComponent<Canvas>().worldCamera = Camera.main;
                        yield return new WaitForSeconds(3f);
                    }

                    replayButton.gameObject.SetActive(true);
                    menuButton.gameObject.SetActive(true);
                    // The share and video buttons are offered only when the match did not end in
                    // retirement.
                    if (!iAmDisconnected)
                    {
                        fbButton.gameObject.SetActive(true);
                        watchVideoButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // A level gained in Start replaces the buttons with the zoom.
                    // CreateLevelUpEffect brings the buttons back at its end.
                    _timeStartZoomIn = Time.time;
                    Destroy(flagEffectTransform.GetComponent<Animator>());
                    _zoomIn = true;
                }

                // Reached only when an ad was due but neither provider could show one.
                UserData.ins.GetBackAdsIndexByOne();
            }
        }
        else
            HandleShowResult(ShowResult.Failed);
    }


    #region ButtonsAndFacebook

    #region FirstButtons

    /// <summary>
    /// In single player this rebuilds the SinglePlayer object that Start destroyed.
    /// DontDestroyOnLoad keeps it alive through the GameScene load. Multiplayer goes back through
    /// the lobby.
    /// </summary>
    public void QuickPlay()
    {
        if (wasSinglePlayer)
        {
            GameObject gameObject = new GameObject("SinglePlayer");
            SinglePlayerScript script = gameObject.AddComponent<SinglePlayerScript>();
            script.enabled = true;
            DontDestroyOnLoad(gameObject);

            SceneManager.LoadScene("GameScene");
        }
        else
        {
            LoadingScript.instance.LoadLobby();
            PhotonNetwork.LoadLevel("LobbyScene");
        }
    }

    public void MainMenu()
    {
        PhotonNetwork.LoadLevel("MenuScene");
    }

    #endregion FirstButtons

    #region Share

    /// <summary>
    /// When logged in, this posts a feed share whose result goes to OnShare. Otherwise it asks for
    /// three read permissions, and LoginCallback shares once the login succeeds.
    /// </summary>
    public void ShareOnFacebook()
    {
        if (FB.IsLoggedIn)
        {
            Uri link = new Uri("http://www.game-site.example");

            FB.FeedShare(
                "",                                                                         //toId
                link,                                                                       //link
                "My Tanks",                                                                 //linkName
                "Online multiplayer tank battles right on your phone !",                    //linkCaption
                "Looking to have some fun with your friends ? Download My Tanks !",         //linkDescription
                new Uri("http://game-site.example/wp-content/uploads/2016/04/FacebookShareImage.png"),           //picture
                "",                                                                         //mediaSource
                OnShare                                                                     //callback
                );
        }
        else
        {
            List<String> perms = new List<string>();
            perms.Add("public_profile");
            perms.Add("email");
            perms.Add("user_friends");
            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
    }

    /// <summary>
    /// Only the first share that has no error and was not cancelled pays out. It sets achsValues[8]
    /// and grants the match's coins and xp again through the same level loop.
    /// </summary>
    void OnShare(IShareResult result)
    {
        if (result.Error == null && !result.Cancelled && !iShareOnFacebook)
        {
            iShareOnFacebook = true;
            fbButton.interactable = false;

            shareText.text = "THANKS FOR\nSHARING !";

            MyDebug.Log("SUCCES SHARE");

            AchievementsScript.ins.achsValues[8] = '1';

            int level = UserData.ins.GetLevel();
            int xpToAdd = UserData.ins.GetXp() + xp;

            // Cleared so that only a level crossed by this grant counts.
            iIncreaseLevel = false;

            if (level < 30)
            {
                int xpRequired = UserData.ins.xpForCurrentLevel(-1);

                while (xpToAdd >= xpRequired)
                {
                    iIncreaseLevel = true;
                    level++;
                    xpToAdd = xpToAdd - xpRequired;
                    xpRequired = UserData.ins.xpForCurrentLevel(level);

                    if (level == 30)
                        break;
                }
            }


            level = Mathf.Clamp(level, 1, 30);


            DatabaseConnectionScript.ins.UpdateCoinsXpLevelEloScoreAndAllAchievements(coins + UserData.ins.GetCoins() + (iIncreaseLevel ? _bonusLevelCoins * level : 0), xpToAdd, iIncreaseLevel ? level : -1, UserData.ins.GetElo());
            UserData.ins.SetXp(xpToAdd);
            UserData.ins.AdditiveCoins(coins + (iIncreaseLevel ? _bonusLevelCoins * level : 0));
            // The texts show the doubled total, or four times when a video reward was also paid.
            // For example, 104 coins shows 208, or 416 after the video; this display includes the
            // level bonus.
            coinsText.text = "" + (iWatchAVideo ? 4 : 2) * (coins + (iIncreaseLevel ? _bonusLevelCoins * level : 0));
            xpText.text = "" + (iWatchAVideo ? 4 : 2) * xp;


            UserData.ins.SetLevel((byte)(level));


            // Reconnects all services after the share, possibly because the Facebook share
            // interrupted them; the code itself does not say.
            StartCoroutine(ConnectionScript.ins.ReconnectToAllServices(null, true));



            // If the level-up prefab is not spawned yet, the buttons are hidden and the zoom
            // starts. Otherwise only its level and bonus texts are rewritten with the new level.
            if (iIncreaseLevel)
            {
                if (levelUpAnimation == null)
                {
                    replayButton.gameObject.SetActive(false);
                    menuButton.gameObject.SetActive(false);
                    fbButton.gameObject.SetActive(false);
                    watchVideoButton.gameObject.SetActive(false);
                    _timeStartZoomIn = Time.time;
                    Destroy(flagEffectTransform.GetComponent<Animator>());
                    _zoomIn = true;
                }
                else
                {
                    levelUpAnimation.GetComponent<LevelUpEffectScript>().levelText.text = "" + UserData.ins.GetLevel();
                    levelUpAnimation.GetComponent<LevelUpEffectScript>().coinsText.text = "+" + _bonusLevelCoins * UserData.ins.GetLevel() + "     ";
                }
            }
        }
    }

    /// <summary>
    /// Shares only if the login succeeded. A failed or cancelled login does nothing, and the button
    /// stays for another try.
    /// </summary>
    void LoginCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            Uri link = new Uri("http://www.game-site.example");

            FB.FeedShare(
                "",                                                                         //toId
                link,                                                                       //link
                "My Tanks",                                                                 //linkName
                "Online multiplayer tank battles right on your phone !",                    //linkCaption
                "Looking to have some fun with your friends ? Download My Tanks !",         //linkDescription
                new Uri("http://game-site.example/wp-content/uploads/2016/04/FacebookShareImage.png"),           //picture
                "",                                                                         //mediaSource
                OnShare                                                                     //callback
                );
        }
    }

    #endregion Share

    #region WatchAVideo

    /// <summary>
    /// ShouldEntryUnityReward picks which rewarded provider is tried first. If neither shows a
    /// video, the label is hidden. If one shows, iPressedWatchAVideo routes its result to the
    /// reward branch of HandleShowResult.
    /// </summary>
    public void WatchAVideo()
    {
        bool didShowAd;
        if (UserData.ins.ShouldEntryUnityReward)
        {
            didShowAd = UnityAds.ins.PlayVideo(HandleShowResult, true);
            if (!didShowAd)
                didShowAd = AdMobAds.ins.ShowRewardBasedVideo(HandleShowResult);
        }
        else
        {
            didShowAd = AdMobAds.ins.ShowRewardBasedVideo(HandleShowResult);
            if (!didShowAd)
                didShowAd = UnityAds.ins.PlayVideo(HandleShowResult, true);
        }


        if (!didShowAd)
        {
            watchVideoText.enabled = false;
        }
        else
            iPressedWatchAVideo = true;
    }

    /// <summary>
    /// One callback serves both the interstitial from WaitAndLoadVideo and the rewarded video from
    /// WatchAVideo; iPressedWatchAVideo tells the two apart.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                MyDebug.Log("Video completed.");

                // A finished reward pays the match's coins and xp again, marks the button as used,
                // and adds one to the respected counter.
                if (iPressedWatchAVideo)
                {
                    iWatchAVideo = true;
                    watchVideoText.text = "THANKS FOR\nWATCHING !";
                    watchVideoButton.gameObject.SetActive(true);
                    watchVideoButton.interactable = false;

                    int level = UserData.ins.GetLevel();
                    int xpToAdd = UserData.ins.GetXp() + xp;

                    iIncreaseLevel = false;

                    if (level < 30)
                    {
                        int xpRequired = UserData.ins.xpForCurrentLevel(-1);

                        while (xpToAdd >= xpRequired)
                        {
                            iIncreaseLevel = true;
                            level++;
                            xpToAdd = xpToAdd - xpRequired;
                            xpRequired = UserData.ins.xpForCurrentLevel(level);

                            if (level == 30)
                                break;
                        }
                    }

                    AchievementsScript.ins.respected = UserData.ConvertIntToString((uint)(1 + UserData.ConvertStringToInt(AchievementsScript.ins.respected)));
                    level = Mathf.Clamp(level, 1, 30);


                    DatabaseConnectionScript.ins.UpdateCoinsXpLevelEloScoreAndAllAchievements(coins + UserData.ins.GetCoins() + (iIncreaseLevel ? _bonusLevelCoins * level : 0), xpToAdd, iIncreaseLevel ? level : -1, UserData.ins.GetElo());
                    UserData.ins.SetXp(xpToAdd);
                    UserData.ins.AdditiveCoins(coins + (iIncreaseLevel ? _bonusLevelCoins * level : 0));
                    // The displayed amounts are doubled, or four times after a share. Unlike
                    // OnShare, this coin display leaves out the level bonus.
                    coinsText.text = "" + (iShareOnFacebook ? 4 : 2) * coins;
                    xpText.text = "" + (iShareOnFacebook ? 4 : 2) * xp;


                    UserData.ins.SetLevel((byte)(level));


                    if (iIncreaseLevel)
                    {
                        if (levelUpAnimation == null)
                        {
                            replayButton.gameObject.SetActive(false);
                            menuButton.gameObject.SetActive(false);
                            fbButton.gameObject.SetActive(false);
                            watchVideoButton.gameObject.SetActive(false);
                            _timeStartZoomIn = Time.time;
                            Destroy(flagEffectTransform.GetComponent<Animator>());
                            _zoomIn = true;
                        }
                        else
                        {
                            levelUpAnimation.GetComponent<LevelUpEffectScript>().levelText.text = "" + UserData.ins.GetLevel();
                            levelUpAnimation.GetComponent<LevelUpEffectScript>().coinsText.text = "+" + _bonusLevelCoins * UserData.ins.GetLevel() + "     ";
                        }
                    }
                }
                else
                {
                    // After a finished interstitial, the video button is hidden when neither
                    // provider has a rewarded video ready. The order of the availability checks
                    // follows ShouldEntryUnityReward.
                    bool showWatchVideoButton;
                    if (UserData.ins.ShouldEntryUnityReward)
                    {
                        showWatchVideoButton = UnityAds.ins.RewardVideoAvailable();
                        if (!showWatchVideoButton)
                            showWatchVideoButton = AdMobAds.ins.RewardVideoAvailable;
                    }
                    else
                    {
                        showWatchVideoButton = AdMobAds.ins.RewardVideoAvailable;
                        if(!showWatchVideoButton)
                            showWatchVideoButton = UnityAds.ins.RewardVideoAvailable();
                    }

                    if (!showWatchVideoButton)
                    {
                        watchVideoButton.gameObject.SetActive(false);
                    }
                }
                break;

            // A skipped or failed video pays nothing and only runs the same availability check on
            // the video button.
            case ShowResult.Skipped:
                MyDebug.LogWarning("Video was skipped.");
                bool showWatchVideoButton1;
                if (UserData.ins.ShouldEntryUnityReward)
                {
                    showWatchVideoButton1 = UnityAds.ins.RewardVideoAvailable();
                    if (!showWatchVideoButton1)
                        showWatchVideoButton1 = AdMobAds.ins.RewardVideoAvailable;
                }
                else
                {
                    showWatchVideoButton1 = AdMobAds.ins.RewardVideoAvailable;
                    if (!showWatchVideoButton1)
                        showWatchVideoButton1 = UnityAds.ins.RewardVideoAvailable();
                }

                if (!showWatchVideoButton1)
                {
                    watchVideoButton.gameObject.SetActive(false);
                }
                break;

            case ShowResult.Failed:
                MyDebug.LogError("Video failed to show.");
                bool showWatchVideoButton2;
                if (UserData.ins.ShouldEntryUnityReward)
                {
                    showWatchVideoButton2 = UnityAds.ins.RewardVideoAvailable();
                    if (!showWatchVideoButton2)
                        showWatchVideoButton2 = AdMobAds.ins.RewardVideoAvailable;
                }
                else
                {
                    showWatchVideoButton2 = AdMobAds.ins.RewardVideoAvailable;
                    if (!showWatchVideoButton2)
                        showWatchVideoButton2 = UnityAds.ins.RewardVideoAvailable();
                }

                if (!showWatchVideoButton2)
                {
                    watchVideoButton.gameObject.SetActive(false);
                }
                break;
        }

        // Services reconnect after every result, including the direct Failed call made when no ad
        // was due.
        StartCoroutine(ConnectionScript.ins.ReconnectToAllServices(null, true));

        // Only the interstitial path, or a call made when no ad was due, continues here. The
        // buttons come back after a delay, or the zoom plays if Start gained a level.
        if (!iPressedWatchAVideo)
        {
            if (!iIncreaseLevel)
            {
                StartCoroutine(WaitAndActivateButtonsAfterDefaultAds());
            }
            else
            {
                _timeStartZoomIn = Time.time;
                Destroy(flagEffectTransform.GetComponent<Animator>());
                _zoomIn = true;
            }
        }
    }

    /// <summary>
    /// Shows the rating prompt and waits three seconds, or waits two seconds without it. The replay
    /// and menu buttons then appear. Share and video appear only when the match did not end in
    /// retirement and each one is still unused.
    /// </summary>
    IEnumerator WaitAndActivateButtonsAfterDefaultAds()
    {
        if (UserData.SHOW_RATE_US)
        {
            GameObject _rateUs = Instantiate<GameObject>(Resources.Load<GameObject>("RatingUs"));
            _rateUs.GetComponent<Canvas>().worldCamera = Camera.main;
            yield return new WaitForSeconds(3f);
        }
        else
            yield return new WaitForSeconds(2f);

        replayButton.gameObject.SetActive(true);
        menuButton.gameObject.SetActive(true);

        if (!iAmDisconnected)
        {
            if (!iShareOnFacebook)
                fbButton.gameObject.SetActive(true);
            if (!iPressedWatchAVideo)
                watchVideoButton.gameObject.SetActive(true);
        }
    }

    #endregion WatchAVideo

    #region LevelUP

    /// <summary>
    /// After 2.5 seconds, this reveals each part of the level-up prefab in turn. Each part pops
    /// from about 0.0075 to 0.01 scale over 0.05 seconds and back again. Each loop yields before
    /// its check, so one extra frame stays at the end scale.
    /// </summary>
    IEnumerator CreateLevelUpEffect()
    {
        yield return new WaitForSeconds(2.5f);

        Vector3 _originalScale = new Vector3(0.007495716f, 0.007495716f, 0.007495716f);
        Vector3 _newScale = new Vector3(0.01f, 0.01f, 0.01f);
        RectTransform _rect = null;
        LevelUpEffectScript _levelEffectScript = levelUpAnimation.GetComponent<LevelUpEffectScript>();
        _levelEffectScript.text1.enabled = true;
        yield return new WaitForEndOfFrame();


        _timeStartZoomIn = Time.time;
        _rect = _levelEffectScript.text1.GetComponent<RectTransform>();

        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            // Vector3.Lerp clamps t to 1, so a slow frame past 0.05 seconds lands exactly on the
            // target scale.
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_originalScale, _newScale, percentageComplete);
            yield return new WaitForEndOfFrame();
            
            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForEndOfFrame();
        _timeStartZoomIn = Time.time;
        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_newScale, _originalScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForSeconds(.18f);
        _levelEffectScript.text2.enabled = true;
        yield return new WaitForEndOfFrame();


        _timeStartZoomIn = Time.time;
        _rect = _levelEffectScript.text2.GetComponent<RectTransform>();

        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_originalScale, _newScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForEndOfFrame();
        _timeStartZoomIn = Time.time;
        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_newScale, _originalScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForSeconds(.18f);
        // The level text first shows one below the stored level. It switches to the stored level
        // once the pop reaches full size.
        _levelEffectScript.levelText.text = "" + (UserData.ins.GetLevel() - 1);
        _levelEffectScript.levelText.enabled = true;
        yield return new WaitForSeconds(.5f);


        _timeStartZoomIn = Time.time;
        _rect = _levelEffectScript.levelText.GetComponent<RectTransform>();

        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_originalScale, _newScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        _levelEffectScript.levelText.text = "" + UserData.ins.GetLevel();
        yield return new WaitForEndOfFrame();
        _timeStartZoomIn = Time.time;
        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_newScale, _originalScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForSeconds(.18f);
        _levelEffectScript.lineGameobj1.SetActive(true);
        _levelEffectScript.lineGameobj2.SetActive(true);
        yield return new WaitForSeconds(.18f);
        _levelEffectScript.text3.enabled = true;
        yield return new WaitForEndOfFrame();


        _timeStartZoomIn = Time.time;
        _rect = _levelEffectScript.text3.GetComponent<RectTransform>();

        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_originalScale, _newScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForEndOfFrame();
        _timeStartZoomIn = Time.time;
        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_newScale, _originalScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForSeconds(.18f);
        // The bonus is recomputed from the stored level, so it matches what Start, OnShare or the
        // video reward paid.
        _levelEffectScript.coinsText.text = "+" + _bonusLevelCoins * UserData.ins.GetLevel() + "     ";
        _levelEffectScript.coinsText.enabled = true;
        _levelEffectScript.coin.SetActive(true);
        yield return new WaitForEndOfFrame();


        _timeStartZoomIn = Time.time;
        _rect = _levelEffectScript.coinsText.GetComponent<RectTransform>();

        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_originalScale, _newScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        yield return new WaitForEndOfFrame();
        _timeStartZoomIn = Time.time;
        while (true)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = (timeSinceStartedZoomIn / 0.05f);
            _rect.localScale = Vector3.Lerp(_newScale, _originalScale, percentageComplete);
            yield return new WaitForEndOfFrame();

            if (percentageComplete >= 1)
                break;
        }

        // All four buttons come back here after the last pop.
        yield return new WaitForSeconds(1f);
        replayButton.gameObject.SetActive(true);
        menuButton.gameObject.SetActive(true);
        fbButton.gameObject.SetActive(true);
        watchVideoButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// While _zoomIn is set, this shrinks the flag effect from 100 to 0 and the coin text's parent
    /// from 1 to 0 over 0.8 seconds; Lerp's clamping holds them at 0. It then destroys the flag
    /// effect and spawns the level-up prefab at y 2507 under levelUpParent before starting its
    /// reveal.
    /// </summary>
    void Update()
    {
        if (_zoomIn)
        {
            float timeSinceStartedZoomIn = Time.time - _timeStartZoomIn;
            float percentageComplete = timeSinceStartedZoomIn / 0.8f;
            float val = Mathf.Lerp(100, 0, percentageComplete);
            flagEffectTransform.localScale = new Vector3(val, val, val);
            val /= 100f;
            coinsText.transform.parent.localScale = new Vector3(val, val, val);
            if (percentageComplete >= 1)
            {
                // Cleared before spawning so that only one prefab and one reveal coroutine are
                // ever created.
                _zoomIn = false;
                Destroy(flagEffectTransform.gameObject);
                levelUpAnimation = Instantiate<GameObject>(Resources.Load<GameObject>(levelUpPath));
                levelUpAnimation.transform.SetParent(levelUpParent);
                levelUpAnimation.GetComponent<RectTransform>().localScale = Vector3.one;
                levelUpAnimation.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 2507, 0);
                StartCoroutine(CreateLevelUpEffect());
            }
        }
    }

    #endregion LevelUP
    #endregion ButtonsAndFacebook

}
