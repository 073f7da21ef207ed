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

    /// <summary>Runs frames until the condition holds or the seconds of game time (unscaled, so
    /// a paused game counts too) pass: a slow machine runs fewer frames, not less of the game.</summary>
    public static bool RunUntil(Func<bool> done, double seconds = 10)
    {
        double end = Time.unscaledTime + seconds;
        while (Time.unscaledTime < end && !Engine.QuitRequested)
        {
            if (done()) return true;
            Engine.Run(0.02);
        }
        return done();
    }
}
