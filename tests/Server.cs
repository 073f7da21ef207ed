/*
 * Runs the backend program as a child dotnet process on a free loopback port and points http_proxy
 * at it. Static helpers post forms to the game's server pages through that proxy to register
 * accounts, log in and set record fields, sending passwords encrypted as the game does. The
 * collection definition makes xUnit build one Server for the "server" collection and dispose of it
 * afterwards, which kills the process and removes its data file. Game starts the game as a player
 * and waits for the menu, forwarding commands and screen reads. ChatPeer is a chat listener that
 * ignores every callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The game server stand-in, started once for the tests; the game reaches it through
/// http_proxy as in ./play.</summary>
public sealed class Server : IDisposable
{
    readonly Process process;
    /// <summary>
    /// GetTempFileName creates the file. It is deleted before the backend starts, so the backend
    /// receives only a fresh path to keep its data in.
    /// </summary>
    readonly string dataFile = Path.GetTempFileName();
    public static string Proxy { get; private set; }

    public Server()
    {
        // Binding port 0 lets the system choose a free port. The listener stops at once so the
        // backend can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        File.Delete(dataFile);
        // The backend's build output is found four directories up from the test output directory.
        string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Backend/bin/Debug/net10.0/Backend.dll"));
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" \"{dataFile}\" --urls http://127.0.0.1:{port}")
        {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        });
        Proxy = "http://127.0.0.1:" + port;
        // Both variables are set for this whole process, so the game code running in the tests
        // sends its requests to the backend.
        Environment.SetEnvironmentVariable("http_proxy", Proxy);
        Environment.SetEnvironmentVariable("PING_HOST", "127.0.0.1");
        // Polls up to 100 times, 100 ms apart (about ten seconds), and returns at the first TCP
        // connection that succeeds.
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", port)) return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        throw new Exception("server stand-in did not start");
    }

    /// <summary>Posts to one of the game's server pages, as DBCon does.</summary>
    public static string Post(string page, params (string, string)[] form)
    {
        using (var client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Proxy), UseProxy = true }))
        {
            var content = new FormUrlEncodedContent(Array.ConvertAll(form, f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
            // The request names a fixed remote host, but the proxy routes it to the backend. The
            // call blocks on .Result until the reply text arrives.
            return client.PostAsync("http://203.0.113.10/v1/" + page, content).Result.Content.ReadAsStringAsync().Result;
        }
    }

    /// <summary>An account made on the server, as the register screen makes it.</summary>
    public static string NewAccount(string password = "secret")
    {
        // The name is "P" plus ten uppercase hex characters of a new GUID, so concurrent accounts
        // never share a name.
        string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
        Post("registerWithUserAndPass.php?", ("username", name), ("email", name + "@example.com"), ("password", StringCipher.Encrypt(password)));
        return name;
    }

    /// <summary>The player record the server gives at login (after the answer's first line).</summary>
    public static string Login(string name, string password = "secret")
    {
        return Post("loginWithUserAndPass.php?", ("username", name), ("password", StringCipher.Encrypt(password)));
    }

    /// <summary>Sets fields of an account's record, as the game's updates do.</summary>
    public static void Set(string name, params (string, string)[] fields)
    {
        // Set logs in with the default password, so it only works on accounts made with
        // NewAccount's default.
        var form = new List<(string, string)> { ("username", name), ("password", StringCipher.Encrypt("secret")) };
        form.AddRange(fields);
        Post("updateUserInformation.php?", form.ToArray());
    }

    public void Dispose()
    {
        // Kill can throw if the process has already exited. That is ignored so the data file is
        // still deleted.
        try { process.Kill(); } catch (Exception) { }
        File.Delete(dataFile);
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<Server> { }

/// <summary>The game as a user starts it, driven through the player's commands.</summary>
public static class Game
{
    /// <summary>
    /// Resets the world, sets the login statics only when a user is given, loads the first scene
    /// and waits for the menu. It fails if the menu does not open within ten seconds.
    /// </summary>
    public static void Start(string user = null, string password = "secret")
    {
        World.Fresh();
        if (user != null) { UserData.USERNAME = user; UserData.PASSWORD = password; }
        Engine.LoadSceneNow("FirstScene");
        Assert.True(World.RunUntil(() => Engine.ActiveScene == "MenuScene"), "the menu did not open");
        World.Frames(2);
    }

    public static void Do(string command) { Program.Run(command); }

    public static string Screen() { return Program.Screen(); }

    /// <summary>
    /// Passes only if the engine recorded no errors since the last reset.
    /// </summary>
    public static void NoErrors() { Assert.Empty(Engine.Errors); }
}

/// <summary>Another player's chat client in this process, which only sends.</summary>
public class ChatPeer : ExitGames.Client.Photon.Chat.IChatClientListener
{
    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message) { }
    public void OnDisconnected() { }
    public void OnConnected() { }
    public void OnChatStateChange(ExitGames.Client.Photon.Chat.ChatState state) { }
    public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
    public void OnPrivateMessage(string sender, object message, string channelName) { }
    public void OnSubscribed(string[] channels, bool[] results) { }
    public void OnUnsubscribed(string[] channels) { }
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
}
