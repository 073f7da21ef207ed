using System;
using UnityEngine;

/// <summary>A fresh engine with the player's scenes registered and preferences in memory.</summary>
public static class World
{
    public static void Fresh()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = null;
        PlayerPrefs.DeleteAll();
        GameScenes.Register();
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

    /// <summary>Runs frames until the condition holds or the real seconds pass.</summary>
    public static bool RunUntil(Func<bool> done, double seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            if (done()) return true;
            Engine.Run(0.02);
        }
        return done();
    }
}
