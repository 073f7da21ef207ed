/*
 * Holds the player's profile for the running scene. Tank ownership and weapon upgrade levels are
 * strings with one character per tank. Coins, level, XP and Elo are kept in memory only as
 * StringCipher text. Settings are read and written straight through PlayerPrefs by static
 * properties. Level lookups index Matrix tables to turn a stored level into a stat value, a
 * maximum level or an upgrade cost. Other scripts reach the newest instance through ins.
 */
using System;
using UnityEngine;

public class UserData : MonoBehaviour
{
	public static UserData ins;

	[Header("Tanks Info")]
	public string tanksBought = "100000000000000";

	[Header("Weapons")]
	public string shieldDurationLevels = "000000000000000";

	public string shieldLifeLevels = "000000000000000";

	public string laserDamageLevels = "000000000000000";

	public string laserLengthLevels = "000000000000000";

	public string missileDamageLevels = "000000000000000";

	public string missileSpeedLevels = "000000000000000";

	public string bombDamageLevels = "000000000000000";

	public string bombRadiusLevels = "000000000000000";

	/// <summary>
	/// Read in a cycle by ShouldEntryAd. For "01011" the successive calls return false, true,
	/// false, true, true, and then it repeats.
	/// </summary>
	public char[] adsEntry = "01011".ToCharArray();

	private int adsEntryIndex;

	public char[] adsPrefer = "115".ToCharArray();

    public float gameVersion = 0.1f;

    public float ballShotForce = 140f;

	public float bombShotForce = 120f;

	public float rotationSpeed = 4.5f;

	public float rotationSpeedKeyboard = 35f;

	private string encryptedCoins = string.Empty;

	private string encryptedLevel = string.Empty;

	private string encryptedXp = string.Empty;

	private string encryptedElo = string.Empty;

	private void Awake()
	{
		// The newest instance wins: the previous one's GameObject is destroyed before ins is
		// replaced.
		if (ins != null)
		{
			Destroy(ins.gameObject);
		}
        ins = this;
	}

	public bool ShouldEntryAd()
	{
		try
		{
			// Wrapping the index before each read keeps it inside the array. If anything throws,
			// including a non-digit character, the catch answers true.
			adsEntryIndex %= adsEntry.Length;
			int result = int.Parse(adsEntry[adsEntryIndex++].ToString());
			return result == 1;
		}
		catch (Exception)
		{
			return true;
		}
	}

	public void GetBackAdsIndexByOne()
	{
		// Steps the cycle back so the next ShouldEntryAd call rereads the same entry.
		adsEntryIndex--;
	}

	/// <summary>
	/// Only the character '0' counts. Any other character, '1' included, gives false.
	/// </summary>
	public bool ShouldEntryUnity => adsPrefer[0].Equals('0');

	public bool ShouldEntryUnityReward => adsPrefer[1].Equals('0');

	public int xpForCurrentLevel(int _level = -1)
	{
		// -1 means "use the player's current level", which is 1 while no level has been set.
		if (_level == -1)
		{
			return Matrix.xpForLevel[GetLevel()];
		}
		return Matrix.xpForLevel[_level];
	}

	public int GetCostForTank(byte tank)
	{
		return Matrix.tanksCost[tank];
	}

	public bool IsTankBought(int tank)
	{
		// Only the digit 1 counts as bought. Any other digit gives false, while a non-digit
		// character throws.
		if (int.Parse(tanksBought.ToCharArray()[tank].ToString()) == 1)
		{
			return true;
		}
		return false;
	}

	public byte GetLevelForTankInfo(byte tank, UpGun tankInfoGun)
	{
		string key = string.Empty;
		// A stat outside these four leaves the key empty. GetInt then returns 0 unless that key
		// exists, so level 0 is the usual result.
		switch (tankInfoGun)
		{
		case UpGun.Life:
			key = "LifeLevelForTank" + tank;
			break;
		case UpGun.Speed:
			key = "SpeedLevelForTank" + tank;
			break;
		case UpGun.Power:
			key = "PowerLevelForTank" + tank;
			break;
		case UpGun.Armor:
			key = "ArmorLevelForTank" + tank;
			break;
		}
		return (byte)PlayerPrefs.GetInt(key);
	}

	public byte GetValueForTankInfo(byte tank, UpGun tankInfoGun)
	{
		switch (tankInfoGun)
		{
		case UpGun.Life:
			return Matrix.life[GetLevelForTankInfo(tank, UpGun.Life)];
		case UpGun.Speed:
			return Matrix.speed[GetLevelForTankInfo(tank, UpGun.Speed)];
		case UpGun.Power:
			return Matrix.power[GetLevelForTankInfo(tank, UpGun.Power)];
		case UpGun.Armor:
			return Matrix.armor[GetLevelForTankInfo(tank, UpGun.Armor)];
		default:
			return 0;
		}
	}

	public int CostForGunAtLevel(byte level, UpGun gun)
	{
		// Each table cost is scaled by 2.8 and the int cast drops any fraction. Stats without a
		// cost table here, such as Life or Armor, cost 100000.
		float costFactor = 2.8f;
		switch (gun)
		{
		case UpGun.LaserLength:
			return (int)(costFactor * Matrix.laserLengthCost[level]);
		case UpGun.LaserDamage:
			return (int)(costFactor * Matrix.laserDamageCost[level]);
		case UpGun.BombRadius:
			return (int)(costFactor * Matrix.bombRadiusCost[level]);
		case UpGun.BombDamage:
			return (int)(costFactor * Matrix.bombDamageCost[level]);
		case UpGun.RocketSpeed:
			return (int)(costFactor * Matrix.rocketSpeedCost[level]);
		case UpGun.RocketDamage:
			return (int)(costFactor * Matrix.rocketDamageCost[level]);
		case UpGun.ShieldLife:
			return (int)(costFactor * Matrix.shieldLifeCost[level]);
		case UpGun.ShieldDuration:
			return (int)(costFactor * Matrix.shieldDurationCost[level]);
		default:
			return 100000;
		}
	}

	public byte MaxLevelForGun(byte tank, UpGun gun)
	{
		switch (gun)
		{
		case UpGun.Life:
			return Matrix.maxLifesLevel[tank];
		case UpGun.Speed:
			return Matrix.maxSpeedLevel[tank];
		case UpGun.Power:
			return Matrix.maxPowerLevel[tank];
		case UpGun.Armor:
			return Matrix.maxArmorLevel[tank];
		case UpGun.LaserLength:
			return Matrix.maxLaserLengthLevel[tank];
		case UpGun.LaserDamage:
			return Matrix.maxLaserDamageLevel[tank];
		case UpGun.BombRadius:
			return Matrix.maxBombRadiusLevel[tank];
		case UpGun.BombDamage:
			return Matrix.maxBombDamageLevel[tank];
		case UpGun.RocketSpeed:
			return Matrix.maxRocketSpeedLevel[tank];
		case UpGun.RocketDamage:
			return Matrix.maxRocketDamageLevel[tank];
		case UpGun.ShieldLife:
			return Matrix.maxShieldLifeLevel[tank];
		case UpGun.ShieldDuration:
			return Matrix.maxShieldDurationLevel[tank];
		default:
			return 0;
		}
	}

	public byte CurrentLevelForGun(byte tank, UpGun gun)
	{
		switch (gun)
		{
		case UpGun.LaserLength:
			return byte.Parse(laserLengthLevels.ToCharArray()[tank].ToString());
		case UpGun.LaserDamage:
			return byte.Parse(laserDamageLevels.ToCharArray()[tank].ToString());
		case UpGun.BombRadius:
			return byte.Parse(bombRadiusLevels.ToCharArray()[tank].ToString());
		case UpGun.BombDamage:
			return byte.Parse(bombDamageLevels.ToCharArray()[tank].ToString());
		case UpGun.RocketSpeed:
			return byte.Parse(missileSpeedLevels.ToCharArray()[tank].ToString());
		case UpGun.RocketDamage:
			return byte.Parse(missileDamageLevels.ToCharArray()[tank].ToString());
		case UpGun.ShieldLife:
			return byte.Parse(shieldLifeLevels.ToCharArray()[tank].ToString());
		case UpGun.ShieldDuration:
			return byte.Parse(shieldDurationLevels.ToCharArray()[tank].ToString());
		default:
			return 0;
		}
	}

	public byte GetValueForTankAndWeaponByte(byte tank, UpGun gun)
	{
		// Only six weapon stats are integer values. RocketSpeed and BombRadius come from
		// GetValueForTankAndWeaponFloat, and they give 0 here.
		switch (gun)
		{
		case UpGun.LaserLength:
			return Matrix.laserLength[byte.Parse(laserLengthLevels.ToCharArray()[tank].ToString())];
		case UpGun.LaserDamage:
			return Matrix.laserDamage[byte.Parse(laserDamageLevels.ToCharArray()[tank].ToString())];
		case UpGun.BombDamage:
			return Matrix.bombDamage[byte.Parse(bombDamageLevels.ToCharArray()[tank].ToString())];
		case UpGun.RocketDamage:
			return Matrix.missileDamage[byte.Parse(missileDamageLevels.ToCharArray()[tank].ToString())];
		case UpGun.ShieldLife:
			return Matrix.shieldLife[byte.Parse(shieldLifeLevels.ToCharArray()[tank].ToString())];
		case UpGun.ShieldDuration:
			return Matrix.shieldDuration[byte.Parse(shieldDurationLevels.ToCharArray()[tank].ToString())];
		default:
			return 0;
		}
	}

	public float GetValueForTankAndWeaponFloat(byte tank, UpGun gun)
	{
		switch (gun)
		{
		case UpGun.RocketSpeed:
			return Matrix.missileSpeed[byte.Parse(missileSpeedLevels.ToCharArray()[tank].ToString())];
		case UpGun.BombRadius:
			return Matrix.bombRadius[byte.Parse(bombRadiusLevels.ToCharArray()[tank].ToString())];
		default:
			return 0f;
		}
	}

	public static string USERNAME
	{
		get
		{
			return PlayerPrefs.GetString("Username", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("Username", value);
		}
	}

	public static string PASSWORD
	{
		get
		{
			string password = PlayerPrefs.GetString("Password", string.Empty);
			try
			{
				// An empty string is returned as is, without decrypting, which matches the setter
				// storing empty values unencrypted.
				return password == string.Empty ? password : StringCipher.Decrypt(password);
			}
			catch (Exception)
			{
				// Saved in plain text by an earlier version; the next login saves it encrypted.
				return password;
			}
		}
		set
		{
			PlayerPrefs.SetString("Password", value == string.Empty ? value : StringCipher.Encrypt(value));
		}
	}

	public static string CURRENT_REGION
	{
		get
		{
			return PlayerPrefs.GetString("ConnectRegionHost", "AUTO");
		}
		set
		{
			// Stored in upper case, so reads never return lower-case letters unless PlayerPrefs
			// was written elsewhere.
			PlayerPrefs.SetString("ConnectRegionHost", value.ToUpper());
		}
	}

	public static string BEST_PING_IP
	{
		get
		{
			return PlayerPrefs.GetString("BestPingIp", "203.0.113.10");
		}
		set
		{
			PlayerPrefs.SetString("BestPingIp", value);
		}
	}

	public static bool I_USE_MONEY
	{
		get
		{
			return PlayerPrefs.GetInt("IUseMoney", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("IUseMoney", value ? 1 : 0);
		}
	}

	public static string PLAYER_INFO_STRING_DB
	{
		get
		{
			string defaultValue = "P;;0;1;0;100000000000000;;;000000000000000;000000000000000;000000000000000;000000000000000;000000000000000;000000000000000;000000000000000;000000000000000;010011;111111111111111|000000000000000;1|0;1|0;1|0;1|0;1|0;1|0;1|0;0;115";
			return PlayerPrefs.GetString("PlayerInfoFromDatabase", defaultValue);
		}
		set
		{
			PlayerPrefs.SetString("PlayerInfoFromDatabase", value);
		}
	}

	public static bool SHOW_RATE_US
	{
		get
		{
			// Reading the property has a side effect. Each read below 5 stores the incremented
			// count and returns false, so the first four reads always say no. Once the stored
			// count is 4, the count is no longer written, and every later read returns the
			// RATE_US_ON_STORE flag, which defaults to 1.
			int matchesPlayed = PlayerPrefs.GetInt("RATE_US_MATCH_PLAYED");
			matchesPlayed++;
			if (matchesPlayed < 5)
			{
				PlayerPrefs.SetInt("RATE_US_MATCH_PLAYED", matchesPlayed);
				return false;
			}
			return 1 == PlayerPrefs.GetInt("RATE_US_ON_STORE", 1);
		}
		set
		{
			if (!value)
			{
				PlayerPrefs.SetInt("RATE_US_ON_STORE", 0);
			}
			else
			{
				PlayerPrefs.SetInt("RATE_US_ON_STORE", 1);
			}
		}
	}

	public static byte SELECTED_TANK
	{
		get
		{
			return (byte)PlayerPrefs.GetInt("SelectedTank");
		}
		set
		{
			PlayerPrefs.SetInt("SelectedTank", value);
		}
	}

	/// <summary>
	/// Writes the decimal digits of number as the letters a to j, most significant digit first. For
	/// example, 305 gives f, then af, then daf.
	/// </summary>
	public static string ConvertIntToString(uint number)
	{
		string text = string.Empty;
		// Zero needs its own case because the loop below would still emit one letter; this return
		// gives "a" directly.
		if (number == 0)
		{
			return "a";
		}
		while (true)
		{
			uint digit = number % 10;
			number /= 10;
			switch (digit)
			{
			case 0:
				text = "a" + text;
				break;
			case 1:
				text = "b" + text;
				break;
			case 2:
				text = "c" + text;
				break;
			case 3:
				text = "d" + text;
				break;
			case 4:
				text = "e" + text;
				break;
			case 5:
				text = "f" + text;
				break;
			case 6:
				text = "g" + text;
				break;
			case 7:
				text = "h" + text;
				break;
			case 8:
				text = "i" + text;
				break;
			case 9:
				text = "j" + text;
				break;
			}
			if (number == 0)
			{
				break;
			}
		}
		return text;
	}

	/// <summary>
	/// Reverses ConvertIntToString by reading letters left to right and multiplying by 10 at each
	/// step. For example, daf gives 3, 30 and then 305. Characters outside a to j are skipped
	/// without changing the number.
	/// </summary>
	public static int ConvertStringToInt(string _string)
	{
		int num = 0;
		if (string.IsNullOrEmpty(_string))
		{
			return 0;
		}
		foreach (char c in _string)
		{
			switch (c)
			{
			case 'a':
				num *= 10;
				break;
			case 'b':
				num = num * 10 + 1;
				break;
			case 'c':
				num = num * 10 + 2;
				break;
			case 'd':
				num = num * 10 + 3;
				break;
			case 'e':
				num = num * 10 + 4;
				break;
			case 'f':
				num = num * 10 + 5;
				break;
			case 'g':
				num = num * 10 + 6;
				break;
			case 'h':
				num = num * 10 + 7;
				break;
			case 'i':
				num = num * 10 + 8;
				break;
			case 'j':
				num = num * 10 + 9;
				break;
			}
		}
		return num;
	}

	public int GetCoins()
	{
		// An empty field means no value has been set yet, so the default is returned without
		// calling Decrypt.
		if (encryptedCoins == string.Empty)
		{
			return 0;
		}
		return int.Parse(StringCipher.Decrypt(encryptedCoins));
	}

	public void AdditiveCoins(int _c)
	{
		// Decrypts, adds and re-encrypts, so a negative _c lowers the balance. Nothing here stops
		// the total from going below zero.
		int coins = GetCoins();
		coins += _c;
		encryptedCoins = StringCipher.Encrypt(coins.ToString());
	}

	public void SetCoins(int _c)
	{
		encryptedCoins = StringCipher.Encrypt(_c.ToString());
	}

	public byte GetLevel()
	{
		// Unlike the other values, an unset level reads as 1, not 0, which keeps xpForCurrentLevel
		// from indexing level 0.
		if (encryptedLevel == string.Empty)
		{
			return 1;
		}
		// byte.Parse limits a stored level to 0 to 255, and SetLevel can only write values in that
		// range.
		return byte.Parse(StringCipher.Decrypt(encryptedLevel));
	}

	public void SetLevel(byte _l)
	{
		encryptedLevel = StringCipher.Encrypt(_l.ToString());
	}

	public int GetXp()
	{
		if (encryptedXp == string.Empty)
		{
			return 0;
		}
		return int.Parse(StringCipher.Decrypt(encryptedXp));
	}

	public void SetXp(int _x)
	{
		encryptedXp = StringCipher.Encrypt(_x.ToString());
	}

	public int GetElo()
	{
		if (encryptedElo == string.Empty)
		{
			return 0;
		}
		return int.Parse(StringCipher.Decrypt(encryptedElo));
	}

	public void SetElo(int _x)
	{
		encryptedElo = StringCipher.Encrypt(_x.ToString());
	}
}
