/*
 * The game's calls to its account server. Each call posts form data through DBCon.PostData to the
 * DBCon URL for it and returns the server's first line, one of DBCon's words (SUCCES, NO USER,
 * INCORRECT PASSWORD, ...). A login's or registration's second line is the player record.
 *
 * The player record is one ';' separated line (UserData.PLAYER_INFO_STRING_DB holds the default):
 *   0 "P"   1 user name   2 coins   3 level   4 xp   5 tanks bought (one digit per tank)
 *   6 friends ('|' separated)   7 friend requests ('|' separated)
 *   8..15 weapon levels (one digit per tank): shield duration, shield life, laser damage, laser
 *         length, missile damage, missile speed, bomb damage, bomb radius
 *   16 ads entry pattern   17 one-shot achievement levels '|' their progress (one digit each)
 *   18..24 level '|' progress of respected, undefeatable, wins, kills, rockets, lasers, bombs
 *   25 elo   26 ads preference
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DatabaseConnectionScript : DBCon
{
    public static DatabaseConnectionScript ins;

    void Awake()
    {
        ins = this;
    }

    #region Accounts
    public string LoginWithUsernameAndPassword(string username, string password)
    {
        string[] response = Post(loginWithUserAndPass, "username", username, "password", StringCipher.Encrypt(password));
        if (response[0] == succes)
        {
            SaveLogin(response, username, password, string.Empty);
        }
        return response[0];
    }

    public string LoginWithFacebook(string fbId)
    {
        if (string.IsNullOrEmpty(fbId))
        {
            return invalidFacebookId;
        }

        string[] response = Post(loginWithFacebook, "facebookId", fbId);
        if (response[0] == succes)
        {
            SaveLogin(response, null, string.Empty, fbId);
        }
        return response[0];
    }

    public string RegisterWithUsernameAndPassword(string username, string email, string encryptedPassword)
    {
        string[] response = Post(registerWithUserAndPass, "username", username, "email", email, "password", encryptedPassword);
        if (response[0] == succes)
        {
            SaveLogin(response, username, StringCipher.Decrypt(encryptedPassword), string.Empty);
        }
        return response[0];
    }

    public string RegisterWithFacebook(string fbId, string username, string email)
    {
        string[] response = Post(registerWithFacebook, "facebookId", fbId, "username", username, "email", email);
        if (response[0] == succes)
        {
            SaveLogin(response, username, string.Empty, fbId);
        }
        return response[0];
    }

    // Keeps the record and the credentials as the menu and ConnectionScript read them.
    void SaveLogin(string[] response, string username, string password, string facebookId)
    {
        string record = response.Length > 1 ? response[1] : UserData.PLAYER_INFO_STRING_DB;
        string[] properties = record.Split(';');
        UserData.USERNAME = username ?? properties[1];
        UserData.PASSWORD = password;
        PlayerPrefs.SetString("FacebookID", facebookId);
        UserData.PLAYER_INFO_STRING_DB = record;
        HandleProperties(properties);
    }

    public void HandleProperties(string[] properties)
    {
        UserData.ins.SetCoins(int.Parse(properties[2]));
        UserData.ins.SetLevel(byte.Parse(properties[3]));
        UserData.ins.SetXp(int.Parse(properties[4]));
        UserData.ins.tanksBought = properties[5];

        FriendInvitationScript.instance.friends = SplitNames(properties[6]);
        FriendInvitationScript.instance.friendsRequest = SplitNames(properties[7]);

        UserData.ins.shieldDurationLevels = properties[8];
        UserData.ins.shieldLifeLevels = properties[9];
        UserData.ins.laserDamageLevels = properties[10];
        UserData.ins.laserLengthLevels = properties[11];
        UserData.ins.missileDamageLevels = properties[12];
        UserData.ins.missileSpeedLevels = properties[13];
        UserData.ins.bombDamageLevels = properties[14];
        UserData.ins.bombRadiusLevels = properties[15];
        UserData.ins.adsEntry = properties[16].ToCharArray();

        string[] oneShot = properties[17].Split('|');
        AchievementsScript.ins.achsCurrentLevels = oneShot[0].ToCharArray();
        AchievementsScript.ins.achsValues = oneShot[1].ToCharArray();

        SplitTier(properties[18], out AchievementsScript.ins.respectedCurrentLevel, out AchievementsScript.ins.respected);
        SplitTier(properties[19], out AchievementsScript.ins.undefeatableCurrentLevel, out AchievementsScript.ins.undefeatable);
        SplitTier(properties[20], out AchievementsScript.ins.winsCurrentLevel, out AchievementsScript.ins.wins);
        SplitTier(properties[21], out AchievementsScript.ins.killsCurrentLevel, out AchievementsScript.ins.kills);
        SplitTier(properties[22], out AchievementsScript.ins.rocketsCurrentLevel, out AchievementsScript.ins.rockets);
        SplitTier(properties[23], out AchievementsScript.ins.lasersCurrentLevel, out AchievementsScript.ins.lasers);
        SplitTier(properties[24], out AchievementsScript.ins.bombsCurrentLevel, out AchievementsScript.ins.bombs);

        UserData.ins.SetElo(int.Parse(properties[25]));
        UserData.ins.adsPrefer = properties[26].ToCharArray();
    }

    static List<string> SplitNames(string names)
    {
        return names.Split('|').Where(n => n != string.Empty).ToList();
    }

    // "level|progress" in digits, kept by AchievementsScript in UserData's letter code.
    static void SplitTier(string tier, out string level, out string progress)
    {
        string[] parts = tier.Split('|');
        level = UserData.ConvertIntToString(uint.Parse(parts[0]));
        progress = UserData.ConvertIntToString(uint.Parse(parts[1]));
    }

    static string Tier(string level, string progress)
    {
        return UserData.ConvertStringToInt(level) + "|" + UserData.ConvertStringToInt(progress);
    }
    #endregion

    #region Player data
    public string UpdateCoins(int coins)
    {
        return Update("coins", coins.ToString());
    }

    public string UpdateAchievementAndCoins(AchEnum achievement, string value, int coins)
    {
        return Update("coins", coins.ToString(), AchievementField(achievement), value);
    }

    public string UpdateCoinsXpLevelEloScoreAndAllAchievements(int coins, int xp, int level, int elo)
    {
        AchievementsScript a = AchievementsScript.ins;
        List<string> fields = new List<string> {
            "coins", coins.ToString(), "xp", xp.ToString(), "elo", elo.ToString(),
            "achievements", new string(a.achsCurrentLevels) + "|" + new string(a.achsValues),
            "respected", Tier(a.respectedCurrentLevel, a.respected),
            "undefeatable", Tier(a.undefeatableCurrentLevel, a.undefeatable),
            "wins", Tier(a.winsCurrentLevel, a.wins),
            "kills", Tier(a.killsCurrentLevel, a.kills),
            "rockets", Tier(a.rocketsCurrentLevel, a.rockets),
            "lasers", Tier(a.lasersCurrentLevel, a.lasers),
            "bombs", Tier(a.bombsCurrentLevel, a.bombs),
        };
        if (level != -1)
        {
            fields.Add("level");
            fields.Add(level.ToString());
        }
        return Update(fields.ToArray());
    }

    public string UpdateGunsAndCoins(string levels, int coins, UpGun gun)
    {
        return Update("coins", coins.ToString(), WeaponField(gun), levels);
    }

    public string UpdateTanksAndCoins(string tanks, int coins)
    {
        return Update("coins", coins.ToString(), "tanks", tanks);
    }

    // A coin pack bought in the store.
    public string UpdateInApp(int coins, string product)
    {
        return PostAsPlayer(updateInApp, "coins", coins.ToString(), "product", product);
    }

    static string AchievementField(AchEnum achievement)
    {
        switch (achievement)
        {
            case AchEnum.TheRespected: return "respected";
            case AchEnum.Undefeatable: return "undefeatable";
            case AchEnum.Win: return "wins";
            case AchEnum.Kill: return "kills";
            case AchEnum.Rocket: return "rockets";
            case AchEnum.Laser: return "lasers";
            case AchEnum.Bomb: return "bombs";
            default: return "achievements";
        }
    }

    static string WeaponField(UpGun gun)
    {
        switch (gun)
        {
            case UpGun.ShieldDuration: return "shieldDuration";
            case UpGun.ShieldLife: return "shieldLife";
            case UpGun.LaserDamage: return "laserDamage";
            case UpGun.LaserLength: return "laserLength";
            case UpGun.RocketDamage: return "missileDamage";
            case UpGun.RocketSpeed: return "missileSpeed";
            case UpGun.BombDamage: return "bombDamage";
            default: return "bombRadius";
        }
    }

    string Update(params string[] fields)
    {
        return PostAsPlayer(updateUserInformations, fields);
    }

    // A change to the player's own data names the player and proves it with the password or the
    // Facebook id; the answer's first line is returned.
    string PostAsPlayer(string url, params string[] fields)
    {
        string[] credentials = { "username", UserData.USERNAME, "password", UserData.PASSWORD == string.Empty ? string.Empty : StringCipher.Encrypt(UserData.PASSWORD), "facebookId", PlayerPrefs.GetString("FacebookID", string.Empty) };
        return Post(url, credentials.Concat(fields).ToArray())[0];
    }
    #endregion

    #region Friends
    public string SendFriendRequestTo(string user)
    {
        return PostAsPlayer(addFriend, "friend", user);
    }

    public string AcceptFriendRequestFrom(string user)
    {
        return PostAsPlayer(acceptFriendRequest, "friend", user);
    }

    // The user names containing the text, or null when the server could not answer.
    public string[] SearchPlayers(string text)
    {
        string[] response = Post(searchPlayer, "username", UserData.USERNAME, "search", text);
        if (response[0] != succes)
        {
            return null;
        }
        return response.Length > 1 ? response[1].Split(';') : new string[0];
    }
    #endregion

    // Posts the name/value pairs form-encoded; the answer split into its lines.
    string[] Post(string url, params string[] pairs)
    {
        List<string> data = new List<string>();
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            data.Add(Uri.EscapeDataString(pairs[i]) + "=" + Uri.EscapeDataString(pairs[i + 1] ?? string.Empty));
        }
        string response = PostData(url, string.Join("&", data));
        if (string.IsNullOrEmpty(response))
        {
            return new[] { error };
        }
        return response.Replace("\r", string.Empty).Split('\n');
    }
}
