// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): Init calls back, restoring the
// sign-in of FB_USER_ID as a cached token; a login signs in as the user in the settings FB_USER_ID
// and FB_EMAIL (cancelled when FB_USER_ID is unset), "/me" answers that user as JSON, and FeedShare
// calls back a success.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { string PostId { get; } }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; } = "{}";
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
        public string TokenString { get; }
        /// <summary>
        /// The token string here is built from the user id, where the SDK holds the token Facebook
        /// issued at sign-in.
        /// </summary>
        internal AccessToken(string userId) { UserId = userId; TokenString = "token-" + userId; }
    }

    public static class FB
    {
        static FB() { Engine.OnReset += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Restores the sign-in of an earlier run, as the SDK restores its cached token:
        /// signed in as FB_USER_ID when it is set, left signed out when it is not.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            string id = Environment.GetEnvironmentVariable("FB_USER_ID");
            if (!string.IsNullOrEmpty(id)) AccessToken.CurrentAccessToken = new AccessToken(id);
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Permissions are ignored, and the callback runs before this returns; the SDK asks for the
        /// permissions in a login dialog and answers later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string id = Environment.GetEnvironmentVariable("FB_USER_ID");
            var result = new Result();
            if (string.IsNullOrEmpty(id)) result.Cancelled = true;
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(id);
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string> { { "user_id", id } });
            }
            callback?.Invoke(result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        /// <summary>
        /// Only queries starting with /me are answered, with empty names, whatever the method or
        /// form data. The SDK sends any Graph API request to Facebook.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query.StartsWith("/me"))
            {
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "first_name", string.Empty },
                    { "last_name", string.Empty },
                    { "email", Environment.GetEnvironmentVariable("FB_EMAIL") ?? string.Empty },
                });
            }
            else result.Error = "Unsupported query";
            callback?.Invoke(result);
        }

        /// <summary>
        /// No share dialog appears here, and a signed-in user gets a random post id at once.
        /// </summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result { PostId = Guid.NewGuid().ToString("N") };
            if (!IsLoggedIn) { result.Error = "Not logged in"; result.PostId = null; }
            callback?.Invoke(result);
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
    }
}
