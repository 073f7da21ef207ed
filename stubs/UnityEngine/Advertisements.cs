// Stand-in for Unity Ads (UnityEngine.Advertisements): initializes at once, every placement is ready
// once initialized, and Show reports Finished on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
        public string gamerSid;
    }

    public static class Advertisement
    {
        static Advertisement() { Engine.OnReset += () => isInitialized = false; }

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            if (!string.IsNullOrEmpty(gameId)) isInitialized = true;
        }

        public static bool IsReady(string placementId = null) { return isInitialized && !isShowing; }

        /// <summary>The lower-case name of the same check, as older SDK versions spell it.</summary>
        public static bool isReady(string placementId = null) { return IsReady(placementId); }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            if (!IsReady(placementId))
            {
                if (options?.resultCallback != null) Engine.Later(() => options.resultCallback(ShowResult.Failed));
                return;
            }
            isShowing = true;
            Engine.Later(() =>
            {
                isShowing = false;
                options?.resultCallback?.Invoke(ShowResult.Finished);
            });
        }
    }
}
