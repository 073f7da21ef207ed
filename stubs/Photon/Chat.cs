// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): clients of this process only. Connect
// completes on Service(); a private message comes back to the sender's own OnPrivateMessage and
// reaches any other client here with that user name; status updates go to clients that added the
// user as a friend. Friends not connected here stay offline.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated,
        DisconnectingFromNameServer, ConnectingToFrontEnd, ConnectedToFrontEnd, DisconnectingFromFrontEnd,
        QueuedComingFromFrontEnd, Disconnecting, Disconnected, ConnectWithFallbackProtocol,
    }

    public static class ChatUserStatus
    {
        public const int Offline = 0;
        public const int Invisible = 1;
        public const int Online = 2;
        public const int Away = 3;
        public const int DND = 4;
        public const int LFG = 5;
        public const int Playing = 6;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatClient
    {
        static readonly List<ChatClient> clients = new List<ChatClient>();
        static ChatClient() { Engine.OnReset += () => clients.Clear(); }

        readonly IChatClientListener listener;
        readonly Queue<Action> inbox = new Queue<Action>();
        readonly HashSet<string> friends = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        int status = ChatUserStatus.Offline;

        public ChatState State { get; private set; } = ChatState.Uninitialized;
        public string UserId { get; private set; }
        public string AppId { get; private set; }
        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        /// <summary>
        /// The protocol is ignored here, while Photon Chat uses it to pick the transport to its
        /// server.
        /// </summary>
        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
        }

        static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        IEnumerable<ChatClient> Others { get { return clients.Where(c => c != this && c.CanChat); } }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            // App id and version are only stored, and no server is contacted, unlike Photon Chat,
            // which connects and authenticates with them.
            AppId = appId;
            UserId = authValues?.UserId;
            State = ChatState.ConnectingToNameServer;
            inbox.Enqueue(() =>
            {
                // The state jumps straight to connected with a single OnChatStateChange call,
                // whereas Photon Chat reports each step through the name server, authentication
                // and front end.
                State = ChatState.ConnectedToFrontEnd;
                if (!clients.Contains(this)) clients.Add(this);
                listener.OnChatStateChange(State);
                listener.OnConnected();
            });
            return true;
        }

        public void Service()
        {
            while (inbox.Count > 0) inbox.Dequeue()();
        }

        public void Disconnect()
        {
            if (State == ChatState.Disconnected || State == ChatState.Uninitialized) return;
            bool wasConnected = CanChat;
            if (wasConnected) SetOnlineStatus(ChatUserStatus.Offline);
            clients.Remove(this);
            State = ChatState.Disconnected;
            inbox.Enqueue(() =>
            {
                listener.OnChatStateChange(State);
                listener.OnDisconnected();
            });
        }

        public bool AddFriends(string[] names)
        {
            if (!CanChat || names == null) return false;
            foreach (var n in names)
            {
                friends.Add(n);
                var online = Others.FirstOrDefault(c => Same(c.UserId, n) && c.status != ChatUserStatus.Offline);
                if (online != null)
                {
                    string user = n; int s = online.status;
                    inbox.Enqueue(() => listener.OnStatusUpdate(user, s, false, null));
                }
            }
            return true;
        }

        public bool RemoveFriends(string[] names)
        {
            if (!CanChat || names == null) return false;
            foreach (var n in names) friends.Remove(n);
            return true;
        }

        public bool SetOnlineStatus(int status)
        {
            if (!CanChat) return false;
            this.status = status;
            foreach (var c in Others.Where(c => c.friends.Contains(UserId)))
            {
                var target = c; string user = UserId;
                target.inbox.Enqueue(() => target.listener.OnStatusUpdate(user, status, false, null));
            }
            return true;
        }

        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target)) return false;
            string sender = UserId, channel = sender + ":" + target;
            inbox.Enqueue(() => listener.OnPrivateMessage(sender, message, channel));
            foreach (var c in Others.Where(c => Same(c.UserId, target)))
            {
                var to = c;
                to.inbox.Enqueue(() => to.listener.OnPrivateMessage(sender, message, channel));
            }
            return true;
        }
    }
}
