// Stand-in for Photon PUN classic: one local client and an in-process master. Connecting, rooms and
// leaving complete on a later frame, and their callbacks go to every behaviour of the scene, as PUN
// sends them. Only rooms this process created exist, so random matchmaking finds none; RPCs run
// the [PunRPC] method on the view's object locally for All, AllBuffered and MasterClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
    ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
    ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
    ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating,
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12 }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class ServerSettings
{
    public enum HostingOption { NotSet = 0, PhotonCloud = 1, SelfHosted = 2, OfflineMode = 3, BestRegion = 4 }

    public HostingOption HostType = HostingOption.NotSet;
    public CloudRegionCode PreferredRegion = CloudRegionCode.none;
    public string AppID = string.Empty;

    public void UseCloud(string cloudAppid, CloudRegionCode code)
    {
        AppID = cloudAppid;
        HostType = HostingOption.PhotonCloud;
        PreferredRegion = code;
    }

    public void UseCloudBestRegion(string cloudAppid)
    {
        AppID = cloudAppid;
        HostType = HostingOption.BestRegion;
    }
}

public static class PhotonHandler
{
    /// <summary>The best region PUN saved after pinging the regions, or none.</summary>
    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get
        {
            string saved = PlayerPrefs.GetString("PUNCloudBestRegion", string.Empty);
            return Enum.TryParse(saved, out CloudRegionCode code) ? code : CloudRegionCode.none;
        }
    }
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name { get; set; } = string.Empty;
    public string NickName { get { return name; } set { name = value; } }
    public bool isLocal { get { return true; } }
    public bool isMasterClient { get { return PhotonNetwork.room != null; } }
}

public class Room
{
    public string name { get; internal set; }
    public bool open { get; set; } = true;
    public bool visible { get; set; } = true;
    public int maxPlayers { get; set; }
    public int playerCount { get { return players.Count; } }
    public Hashtable customProperties { get; internal set; } = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
}

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();
    public TypedLobby() { Name = string.Empty; }
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class PhotonStream
{
    readonly Queue<object> data = new Queue<object>();
    public bool isWriting { get; }
    public bool isReading { get { return !isWriting; } }
    public PhotonStream(bool write) { isWriting = write; }
    public void SendNext(object obj) { data.Enqueue(obj); }
    public object ReceiveNext() { return data.Dequeue(); }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public double timestamp;
}

public class NetworkingPeer
{
    public PeerStateValue PeerState
    {
        get
        {
            switch (PhotonNetwork.connectionStateDetailed)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected:
                case ClientState.Uninitialized: return PeerStateValue.Disconnected;
                case ClientState.ConnectingToMasterserver: return PeerStateValue.Connecting;
                case ClientState.Disconnecting: return PeerStateValue.Disconnecting;
                default: return PeerStateValue.Connected;
            }
        }
    }
}

public static class PhotonNetwork
{
    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static int nextViewId;
    static int ping;

    static PhotonNetwork() { Engine.OnReset += Reset; Reset(); }

    static void Reset()
    {
        rooms.Clear();
        room = null;
        player = new PhotonPlayer { ID = -1 };
        connectionStateDetailed = ClientState.PeerCreated;
        PhotonServerSettings = new ServerSettings();
        nextViewId = 1000;
        ping = 0;
    }

    public static ServerSettings PhotonServerSettings { get; private set; }
    public static ClientState connectionStateDetailed { get; private set; }
    public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();
    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static float BackgroundTimeout { get; set; }
    public static bool autoJoinLobby { get; set; } = true;
    /// <summary>
    /// The send rates are only stored here, and nothing sends or serializes on a timer as PUN does.
    /// </summary>
    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;
    /// <summary>
    /// This is local time from Engine.RealTime, not the server time PUN keeps in step across
    /// clients.
    /// </summary>
    public static double time { get { return Engine.RealTime; } }

    public static bool connected
    {
        get { return connectionStateDetailed == ClientState.ConnectedToMaster || connectionStateDetailed == ClientState.Joined || connectionStateDetailed == ClientState.Joining || connectionStateDetailed == ClientState.Leaving; }
    }

    public static bool isMasterClient { get { return room != null; } }
    public static string playerName { get { return player.name; } set { player.name = value; } }
    public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }
    public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }

    /// <summary>The round trip to the master: the echo time to this machine's server host
    /// (UnityEngine.Ping, PING_HOST), measured when connecting; 0 while not connected.</summary>
    public static int GetPing() { return connected ? ping : 0; }

    /// <summary>
    /// The game version and PhotonServerSettings are ignored here, where PUN connects to the cloud
    /// or its own server with the AppID, region and version.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.Disconnected) return false;
        connectionStateDetailed = ClientState.ConnectingToMasterserver;
        var echo = new UnityEngine.Ping("master");
        Engine.Later(() =>
        {
            if (connectionStateDetailed != ClientState.ConnectingToMasterserver) return;
            while (!echo.isDone) System.Threading.Thread.Sleep(1);
            ping = echo.time;
            connectionStateDetailed = ClientState.ConnectedToMaster;
            // OnConnectedToMaster is broadcast whatever autoJoinLobby holds, whereas PUN with
            // autoJoinLobby set joins the lobby and calls OnJoinedLobby instead.
            Engine.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnected) return;
        connectionStateDetailed = ClientState.Disconnecting;
        Engine.Later(() =>
        {
            if (room != null) { room.players.Remove(player); rooms.Remove(room.name); room = null; }
            connectionStateDetailed = ClientState.Disconnected;
            Engine.Broadcast("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// The lobby argument and CustomRoomPropertiesForLobby are ignored, as no lobby lists rooms
    /// here.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (connectionStateDetailed != ClientState.ConnectedToMaster) return false;
        roomName = roomName ?? Guid.NewGuid().ToString();
        connectionStateDetailed = ClientState.Joining;
        Engine.Later(() =>
        {
            if (rooms.ContainsKey(roomName))
            {
                connectionStateDetailed = ClientState.ConnectedToMaster;
                Engine.Broadcast("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            var options = roomOptions ?? new RoomOptions();
            var r = new Room { name = roomName, open = options.IsOpen, visible = options.IsVisible, maxPlayers = options.MaxPlayers };
            if (options.CustomRoomProperties != null) r.customProperties = options.CustomRoomProperties;
            rooms[roomName] = r;
            Enter(r);
            Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    static void Enter(Room r)
    {
        player.ID = r.players.Count + 1;
        r.players.Add(player);
        room = r;
        connectionStateDetailed = ClientState.Joined;
    }

    public static bool JoinRoom(string roomName)
    {
        if (connectionStateDetailed != ClientState.ConnectedToMaster) return false;
        connectionStateDetailed = ClientState.Joining;
        Engine.Later(() =>
        {
            if (rooms.TryGetValue(roomName, out var r) && r.open && (r.maxPlayers == 0 || r.playerCount < r.maxPlayers))
            {
                Enter(r);
                Engine.Broadcast("OnJoinedRoom");
                return;
            }
            connectionStateDetailed = ClientState.ConnectedToMaster;
            Engine.Broadcast("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (connectionStateDetailed != ClientState.ConnectedToMaster) return false;
        if (!rooms.ContainsKey(roomName)) return CreateRoom(roomName, roomOptions, typedLobby);
        return JoinRoom(roomName);
    }

    public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null); }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (connectionStateDetailed != ClientState.ConnectedToMaster) return false;
        connectionStateDetailed = ClientState.Joining;
        Engine.Later(() =>
        {
            // Every room of this process has its only possible player in it already: none to join.
            connectionStateDetailed = ClientState.ConnectedToMaster;
            Engine.Broadcast("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null) return false;
        connectionStateDetailed = ClientState.Leaving;
        Engine.Later(() =>
        {
            if (room != null) { room.players.Remove(player); if (room.playerCount == 0) rooms.Remove(room.name); room = null; }
            player.ID = -1;
            connectionStateDetailed = ClientState.ConnectedToMaster;
            Engine.Broadcast("OnLeftRoom");
            Engine.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static void LoadLevel(string levelName) { UnityEngine.SceneManagement.SceneManager.LoadScene(levelName); }

    /// <summary>
    /// Ids come from one counter starting at 1001 and are never given back, because
    /// UnAllocateViewID does nothing, while PUN frees an unallocated id for reuse.
    /// </summary>
    public static int AllocateViewID() { return ++nextViewId; }

    public static void UnAllocateViewID(int viewID) { }

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        foreach (var mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (var t = mb.GetType(); t != null; t = t.BaseType)
            {
                // A method is found only when its parameter count equals the number of sent
                // arguments. So a [PunRPC] method with a trailing PhotonMessageInfo parameter,
                // which PUN fills in itself, is never called here.
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == methodName && x.GetCustomAttribute<PunRPC>() != null && x.GetParameters().Length == parameters.Length);
                if (m == null) continue;
                try { m.Invoke(mb, parameters.Length == 0 ? null : parameters); }
                catch (Exception e) { Debug.LogException(e); }
                break;
            }
        }
    }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner { get { return PhotonNetwork.player; } }
    public bool isMine { get { return true; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, parameters ?? new object[0]);
    }
}

public static class PhotonExtensions
{
    public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    public class PunBehaviour : MonoBehaviour { }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out var v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1, WebSocket = 4, WebSocketSecure = 5 }
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
    public enum PeerStateValue : byte { Disconnected = 0, Connecting = 1, InitializingApplication = 10, Connected = 3, Disconnecting = 4 }
}
