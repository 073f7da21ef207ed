// The scenes and prefabs of the game, built in code (the scene files are not part of the scripts):
// each builder creates the objects that carry the scene's scripts and sets the inspector values the
// code needs; serialized fields left empty get blank placeholders.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    public static void Register()
    {
        Engine.RegisterScene("FirstScene", 0, FirstScene);
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static void FirstScene()
    {
        var sounds = Build.Obj("Sounds").AddComponent<SoundsScript>();
        Build.Fill(sounds, sounds.transform);

        var fading = Build.Obj("Fading").AddComponent<FadingScript>();
        Build.Fill(fading, fading.transform);

        var managers = Build.Obj("Managers");
        managers.AddComponent<UserData>();
        managers.AddComponent<AchievementsScript>();
        managers.AddComponent<AdMobAds>();
        var unityAds = managers.AddComponent<UnityAds>();
        Set(unityAds, "androidGameId", "1486550");
    }
}
