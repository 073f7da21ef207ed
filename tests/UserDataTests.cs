/*
 * Tests UserData's helpers on a fresh world: the letter code for numbers, tank stats looked up in
 * the Matrix tables by saved level, gun costs, the encrypted coin, level, xp and elo values, and
 * the tanks-bought digit string. The assembly attribute turns off parallel runs for the whole test
 * assembly, because the tests share the static engine, PlayerPrefs and UserData state.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UserDataTests
{
    static UserData NewUserData()
    {
        World.Fresh();
        return new GameObject("UserData").AddComponent<UserData>();
    }

    [Fact]
    public void NumbersRoundTripThroughTheLetterCode()
    {
        Assert.Equal("a", UserData.ConvertIntToString(0));
        // Each decimal digit maps to a letter starting from a = 0. 120 has the digits 1, 2 and 0,
        // which become b, c and a. An empty string reads as 0.
        Assert.Equal("bca", UserData.ConvertIntToString(120));
        Assert.Equal(120, UserData.ConvertStringToInt("bca"));
        Assert.Equal(907, UserData.ConvertStringToInt(UserData.ConvertIntToString(907)));
        Assert.Equal(0, UserData.ConvertStringToInt(string.Empty));
    }

    [Fact]
    public void TankStatsComeFromTheSavedLevelThroughTheTables()
    {
        var data = NewUserData();
        PlayerPrefs.SetInt("ArmorLevelForTank2", 3);
        Assert.Equal(3, data.GetLevelForTankInfo(2, UpGun.Armor));
        // A stat's value is the Matrix entry at its saved level. A tank or stat with nothing saved
        // is at level 0.
        Assert.Equal(Matrix.armor[3], data.GetValueForTankInfo(2, UpGun.Armor));
        Assert.Equal(0, data.GetLevelForTankInfo(1, UpGun.Armor));
        Assert.Equal(Matrix.life[0], data.GetValueForTankInfo(2, UpGun.Life));
    }

    [Fact]
    public void GunCostIsTheTablePriceTimesTheFactor()
    {
        var data = NewUserData();
        // A weapon's cost is its table price times 2.8, truncated to an int. Life is not a weapon
        // and costs 100000.
        Assert.Equal((int)(2.8f * Matrix.laserDamageCost[4]), data.CostForGunAtLevel(4, UpGun.LaserDamage));
        Assert.Equal((int)(2.8f * Matrix.shieldDurationCost[0]), data.CostForGunAtLevel(0, UpGun.ShieldDuration));
        Assert.Equal(100000, data.CostForGunAtLevel(0, UpGun.Life));
    }

    [Fact]
    public void CoinsLevelXpAndEloAreKeptEncrypted()
    {
        var data = NewUserData();
        Assert.Equal(0, data.GetCoins());
        Assert.Equal(1, data.GetLevel());
        data.SetCoins(250);
        data.AdditiveCoins(-50);
        data.SetLevel(7);
        data.SetXp(1234);
        data.SetElo(1500);
        Assert.Equal(200, data.GetCoins());
        Assert.Equal(7, data.GetLevel());
        Assert.Equal(1234, data.GetXp());
        Assert.Equal(1500, data.GetElo());
        // Encryption changes the text, gives the same output for the same input and decrypts back
        // to the input.
        Assert.NotEqual("200", StringCipher.Encrypt("200"));
        Assert.Equal(StringCipher.Encrypt("secret"), StringCipher.Encrypt("secret"));
        Assert.Equal("secret", StringCipher.Decrypt(StringCipher.Encrypt("secret")));
    }

    [Fact]
    public void TankIsBoughtWhenItsDigitIsOne()
    {
        var data = NewUserData();
        // Character i of tanksBought is '1' when tank i is owned.
        data.tanksBought = "101000000000000";
        Assert.True(data.IsTankBought(0));
        Assert.False(data.IsTankBought(1));
        Assert.True(data.IsTankBought(2));
    }
}
