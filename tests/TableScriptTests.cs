/*
 * Tests TableScript on its own, without a scene. NewTable builds a fresh world with a UserData at
 * the given level and a Table with ten circle renderers per stat and one button. Build.Fill
 * supplies the remaining references. The tests then save stat levels in PlayerPrefs, refresh the
 * table for a tank, and check texts, sprites, button visibility and saved levels.
 */
using UnityEngine;
using Xunit;

public class TableScriptTests
{
    static TableScript NewTable(byte playerLevel)
    {
        World.Fresh();
        var data = new GameObject("UserData").AddComponent<UserData>();
        data.SetLevel(playerLevel);
        var go = new GameObject("Table", typeof(RectTransform));
        var table = go.AddComponent<TableScript>();
        table.lifeCircles = new SpriteRenderer[10];
        table.speedCircles = new SpriteRenderer[10];
        table.powerCircles = new SpriteRenderer[10];
        table.armorCircles = new SpriteRenderer[10];
        table.buttons = new GameObject[1];
        Build.Fill(table, go.transform);
        // At scale 100 the table accepts stat changes. The last test shows that scale 1 blocks
        // them.
        table.thisTransform.localScale = new Vector3(100, 100, 1);
        World.Frames(1);
        return table;
    }

    [Fact]
    public void TablePaintsBoughtPlainAndBlockedCircles()
    {
        // Level 7 with 2 + 1 + 1 points already spent leaves 3 level points.
        var table = NewTable(7);
        PlayerPrefs.SetInt("LifeLevelForTank0", 2);
        PlayerPrefs.SetInt("SpeedLevelForTank0", 1);
        PlayerPrefs.SetInt("ArmorLevelForTank0", 1);
        table.UpdateTableValuesForTank(0);

        Assert.Equal("LEVEL POINTS : 3", table.levelPointsText.text);
        Assert.Equal("PANZER", table.tankNameText.text);
        int max = Matrix.maxLifesLevel[0];
        for (int i = 0; i < 10; i++)
        {
            // A saved life level of 2 marks circles 0 to 2 as bought. Circles above that up to the
            // tank's max use the plain sprite, and circles past the max use the blocked sprite.
            var expected = i <= 2 ? table.lifeSpriteBought : i <= max ? table.lifeSprite : table.blockedSprite;
            Assert.Same(expected, table.lifeCircles[i].sprite);
        }
        Assert.True(table.buttons[0].activeSelf);
    }

    [Fact]
    public void StatPointsMoveBetweenThePoolAndOneStat()
    {
        var table = NewTable(1);
        table.UpdateTableValuesForTank(0);
        Assert.Equal("LEVEL POINTS : 1", table.levelPointsText.text);

        table.UpdateStats("LifePlus");
        Assert.Equal(1, PlayerPrefs.GetInt("LifeLevelForTank0"));
        Assert.Same(table.lifeSpriteBought, table.lifeCircles[1].sprite);
        Assert.Equal("LEVEL POINTS : 0", table.levelPointsText.text);

        // With no points left, a plus on another stat is ignored.
        table.UpdateStats("SpeedPlus");
        Assert.Equal(0, PlayerPrefs.GetInt("SpeedLevelForTank0"));

        // Minus refunds the point and repaints circle 1 as plain.
        table.UpdateStats("LifeMinus");
        Assert.Equal(0, PlayerPrefs.GetInt("LifeLevelForTank0"));
        Assert.Same(table.lifeSprite, table.lifeCircles[1].sprite);
        Assert.Equal("LEVEL POINTS : 1", table.levelPointsText.text);
    }

    [Fact]
    public void StatsOfATankNotBoughtOrAtSmallScaleDoNotChange()
    {
        var table = NewTable(3);
        // Tank 1 is not bought, so its buttons are hidden and its stats cannot change.
        table.UpdateTableValuesForTank(1);
        Assert.False(table.buttons[0].activeSelf);
        table.UpdateStats("LifePlus");
        Assert.Equal(0, PlayerPrefs.GetInt("LifeLevelForTank1"));

        table.UpdateTableValuesForTank(0);
        table.thisTransform.localScale = Vector3.one;
        table.UpdateStats("LifePlus");
        Assert.Equal(0, PlayerPrefs.GetInt("LifeLevelForTank0"));
    }
}
