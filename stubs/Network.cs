// Stand-in for UnityEngine's legacy Network class (one peer per process; reliable ordered messages over TCP on 127.0.0.1; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Network
    {
        // One TCP link to another peer. Its thread reads whole messages into the incoming queue;
        // sending is done on the main thread.
        sealed class Connection
        {
            readonly TcpClient client;
            readonly Socket socket;
            readonly NetworkStream stream;
            internal readonly int localPort, remotePort;
            // The peer at the other end (a client: the server, the default player).
            internal NetworkPlayer player;
            // Server: the client was let in. Client: the server welcomed us.
            internal bool accepted;
            bool closed;

            internal Connection(TcpClient client)
            {
                this.client = client;
                socket = client.Client;
                client.NoDelay = true;
                stream = client.GetStream();
                localPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;
                remotePort = ((IPEndPoint)client.Client.RemoteEndPoint).Port;
                new Thread(Read) { IsBackground = true, Name = "network read" }.Start();
            }

            // Each message is a 4-byte length and the values (see Encode); the end of the stream
            // or an error queues a null message.
            void Read()
            {
                BinaryReader reader = new BinaryReader(stream);
                try
                {
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        byte[] payload = reader.ReadBytes(length);
                        if (payload.Length < length) break;
                        lock (incoming) incoming.Enqueue((this, Decode(payload)));
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
                lock (incoming) incoming.Enqueue((this, null));
                client.Close();
            }

            internal void Send(byte[] frame)
            {
                if (closed) return;
                try
                {
                    stream.Write(frame, 0, frame.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }

            // Sends nothing more; what was sent still arrives. The socket closes when the reading ends.
            internal void Close()
            {
                if (closed) return;
                closed = true;
                try
                {
                    socket.Shutdown(SocketShutdown.Send);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                }
            }
        }

        static NetworkPeerType peer = NetworkPeerType.Disconnected;
        // This process's player: the unassigned id (-1) while it is neither server nor client.
        static NetworkPlayer self = new NetworkPlayer(-1);
        static int nextPlayer = 1;
        static int lastViewID;
        // Client: the server's clock minus ours, taken at connect.
        static double clockOffset;
        static double nextStateTime;
        static TcpListener listener;
        // Server: the clients (accepted ones are the connections). Client: the server.
        static readonly List<Connection> links = new List<Connection>();
        // Server: the buffered RPC messages, sent to each client that joins.
        static readonly List<object[]> buffered = new List<object[]>();
        // Messages from the reading threads, taken by Poll.
        static readonly Queue<(Connection from, object[] message)> incoming = new Queue<(Connection, object[])>();
        // Messages for the behaviours, sent by the Poll of a later frame.
        static readonly List<(int frame, Action message)> pending = new List<(int, Action)>();
        // Group flags: groups not sent, and (player, group) pairs not sent to / not received from.
        static readonly HashSet<int> sendingOff = new HashSet<int>();
        static readonly HashSet<(int, int)> sendingOffTo = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> receivingOffFrom = new HashSet<(int, int)>();

        internal static int listenPort;
        internal static int maxConnections;

        public static bool isServer { get { return peer == NetworkPeerType.Server; } }
        public static bool isClient { get { return peer == NetworkPeerType.Client; } }
        public static NetworkPeerType peerType { get { return peer; } }
        public static NetworkPlayer player { get { return self; } }

        public static NetworkPlayer[] connections
        {
            get { return links.FindAll(c => c.accepted).ConvertAll(c => c.player).ToArray(); }
        }

        // The server's clock in every process (virtual time; see Time.cs).
        public static double time { get { return Time.realtimeSinceStartup + clockOffset; } }
        public static float sendRate { get; set; } = 15f;
        public static bool isMessageQueueRunning { get; set; } = true;
        public static string incomingPassword { get; set; } = "";
        public static string natFacilitatorIP { get; set; }
        public static int natFacilitatorPort { get; set; }

        public static bool HavePublicAddress() { return true; }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, listenPort);
            try
            {
                server.Start();
            }
            catch (SocketException)
            {
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            listener = server;
            new Thread(() => Accept(server)) { IsBackground = true, Name = "network accept" }.Start();
            Network.maxConnections = connections;
            Network.listenPort = listenPort;
            peer = NetworkPeerType.Server;
            self = new NetworkPlayer();
            Queue(() => SendToAll("OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        static void Accept(TcpListener server)
        {
            try
            {
                while (true) new Connection(server.AcceptTcpClient());
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        public static NetworkConnectionError Connect(HostData hostData, string password)
        {
            return Connect(hostData.ip[0], hostData.port, password);
        }

        // The answer (OnConnectedToServer or OnFailedToConnect) comes in a later Poll.
        public static NetworkConnectionError Connect(string IP, int remotePort, string password)
        {
            peer = NetworkPeerType.Connecting;
            TcpClient client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                client.Connect(IP, remotePort);
            }
            catch (SocketException)
            {
                client.Close();
                Queue(() =>
                {
                    peer = NetworkPeerType.Disconnected;
                    SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
                });
                return NetworkConnectionError.NoError;
            }
            Connection server = new Connection(client);
            links.Add(server);
            server.Send(Encode("hello", password ?? ""));
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect() { Disconnect(200); }

        // Tells the other side(s); this peer gets OnDisconnectedFromServer(Disconnected) next frame.
        public static void Disconnect(int timeout)
        {
            bool connected = isServer || isClient;
            if (isServer) MasterServer.UnregisterHost();
            byte[] bye = Encode("bye", (int)NetworkDisconnection.Disconnected);
            foreach (Connection link in links)
                if (link.accepted) link.Send(bye);
            Reset();
            if (connected) Queue(() => SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
        }

        // Server: drops a client after what was sent to it; OnPlayerDisconnected follows next frame.
        // Without the notification the client finds the connection lost.
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            Connection link = Link(target);
            if (!isServer || link == null) return;
            if (sendDisconnectionNotification) link.Send(Encode("bye", (int)NetworkDisconnection.Disconnected));
            link.Close();
            links.Remove(link);
            MasterServer.WriteEntry();
            Queue(() => SendToAll("OnPlayerDisconnected", target));
        }

        public static int GetLastPing(NetworkPlayer player) { return 0; }

        // Unique per peer: the owner is this peer's player.
        public static NetworkViewID AllocateViewID()
        {
            return new NetworkViewID(self.index, ++lastViewID);
        }

        public static void SetSendingEnabled(int group, bool enabled)
        {
            if (enabled) sendingOff.Remove(group);
            else sendingOff.Add(group);
        }

        public static void SetSendingEnabled(NetworkPlayer player, int group, bool enabled)
        {
            if (enabled) sendingOffTo.Remove((player.index, group));
            else sendingOffTo.Add((player.index, group));
        }

        public static void SetReceivingEnabled(NetworkPlayer player, int group, bool enabled)
        {
            if (enabled) receivingOffFrom.Remove((player.index, group));
            else receivingOffFrom.Add((player.index, group));
        }

        static bool Sends(int group, NetworkPlayer to)
        {
            return !sendingOff.Contains(group) && !sendingOffTo.Contains((to.index, group));
        }

        static bool Receives(NetworkPlayer from, int group)
        {
            return !receivingOffFrom.Contains((from.index, group));
        }

        internal static int PortOf(NetworkPlayer player)
        {
            if (player == self && isServer) return listenPort;
            if (player == self && isClient) return links[0].localPort;
            Connection link = Link(player);
            return link == null ? 0 : link.remotePort;
        }

        static Connection Link(NetworkPlayer player)
        {
            return links.Find(c => c.accepted && c.player == player);
        }

        // Back to no connection: sockets closed, buffers and group flags cleared.
        static void Reset()
        {
            foreach (Connection link in links) link.Close();
            links.Clear();
            if (listener != null) listener.Stop();
            listener = null;
            buffered.Clear();
            sendingOff.Clear();
            sendingOffTo.Clear();
            receivingOffFrom.Clear();
            peer = NetworkPeerType.Disconnected;
            self = new NetworkPlayer(-1);
            clockOffset = 0;
        }

        // Called by the engine once a frame: the messages queued before this frame, then what the
        // other peers sent (only while isMessageQueueRunning), then the state of the views if due.
        internal static void Poll()
        {
            List<(int frame, Action message)> due = pending.FindAll(p => p.frame < Time.frameCount);
            pending.RemoveAll(p => p.frame < Time.frameCount);
            foreach ((int frame, Action message) p in due) p.message();
            while (isMessageQueueRunning)
            {
                (Connection from, object[] message) item;
                lock (incoming)
                {
                    if (incoming.Count == 0) break;
                    item = incoming.Dequeue();
                }
                Receive(item.from, item.message);
            }
            SendStates();
        }

        internal static void Queue(Action message) { pending.Add((Time.frameCount, message)); }

        // One message from another peer; null: the connection ended.
        static void Receive(Connection from, object[] message)
        {
            if (message == null)
            {
                Lost(from);
                return;
            }
            string kind = (string)message[0];
            if (isServer && kind == "hello" && !links.Contains(from))
            {
                Admit(from, (string)message[1]);
                return;
            }
            if (!links.Contains(from))
            {
                from.Close();
                return;
            }
            switch (kind)
            {
                case "welcome":
                    self = (NetworkPlayer)message[1];
                    clockOffset = (double)message[2] - Time.realtimeSinceStartup;
                    from.accepted = true;
                    peer = NetworkPeerType.Client;
                    SendToAll("OnConnectedToServer");
                    break;
                case "refused":
                    Reset();
                    SendToAll("OnFailedToConnect", (NetworkConnectionError)(int)message[1]);
                    break;
                case "rpc":
                    ReceiveRPC(from, message);
                    break;
                case "state":
                    ReceiveState(from, message);
                    break;
                case "bye":
                    if (isServer) Lost(from);
                    else
                    {
                        Reset();
                        SendToAll("OnDisconnectedFromServer", (NetworkDisconnection)(int)message[1]);
                    }
                    break;
            }
        }

        // Server: a client asks to join with a password.
        static void Admit(Connection from, string password)
        {
            NetworkConnectionError error = NetworkConnectionError.NoError;
            if (password != (incomingPassword ?? "")) error = NetworkConnectionError.InvalidPassword;
            else if (connections.Length >= maxConnections) error = NetworkConnectionError.TooManyConnectedPlayers;
            if (error != NetworkConnectionError.NoError)
            {
                from.Send(Encode("refused", (int)error));
                from.Close();
                return;
            }
            from.player = new NetworkPlayer(nextPlayer++);
            from.accepted = true;
            links.Add(from);
            from.Send(Encode("welcome", from.player, time));
            foreach (object[] rpc in buffered) from.Send(Encode(rpc));
            MasterServer.WriteEntry();
            SendToAll("OnPlayerConnected", from.player);
        }

        // The other end went away (or, server, said goodbye).
        static void Lost(Connection from)
        {
            if (!links.Contains(from)) return;
            if (isServer)
            {
                from.Close();
                links.Remove(from);
                MasterServer.WriteEntry();
                SendToAll("OnPlayerDisconnected", from.player);
            }
            else if (isClient)
            {
                Reset();
                SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
            }
            else
            {
                Reset();
                SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            }
        }

        // An RPC message: "rpc", sender, timestamp, group, view id, name, mode (-1: to target), target, arguments...
        static object[] RPCMessage(NetworkView view, string name, int mode, NetworkPlayer target, object[] args)
        {
            if (args == null) args = new object[0];
            object[] message = new object[8 + args.Length];
            new object[] { "rpc", self, time, view.group, view.viewID, name, mode, target }.CopyTo(message, 0);
            args.CopyTo(message, 8);
            return message;
        }

        static object[] Arguments(object[] message)
        {
            object[] args = new object[message.Length - 8];
            Array.Copy(message, 8, args, 0, args.Length);
            return args;
        }

        // The message as bytes, or null (logged) when an argument cannot cross the wire.
        static byte[] EncodeRPC(object[] message)
        {
            try
            {
                return Encode(message);
            }
            catch (NotSupportedException e)
            {
                Debug.LogError("RPC " + message[5] + ": " + e.Message);
                return null;
            }
        }

        // NetworkView.RPC with a mode. On a client everything goes to the server, which runs it
        // and passes Others/All on to the other clients.
        internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args)
        {
            if (!isServer && !isClient) return;
            object[] message = RPCMessage(view, name, (int)mode, new NetworkPlayer(), args);
            byte[] frame = EncodeRPC(message);
            if (frame == null) return;
            if (isServer)
            {
                if (mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered) buffered.Add(message);
                if (mode != RPCMode.Server)
                    foreach (Connection link in links)
                        if (link.accepted && Sends(view.group, link.player)) link.Send(frame);
                if (mode == RPCMode.Server || mode == RPCMode.All || mode == RPCMode.AllBuffered)
                    DeliverRPC(view.viewID, name, Arguments(message), self, time);
            }
            else
            {
                if (mode == RPCMode.All || mode == RPCMode.AllBuffered)
                    DeliverRPC(view.viewID, name, Arguments(message), self, time);
                if (Sends(view.group, links[0].player)) links[0].Send(frame);
            }
        }

        // NetworkView.RPC to one player (a client's goes through the server).
        internal static void SendRPC(NetworkView view, string name, NetworkPlayer target, object[] args)
        {
            if (!isServer && !isClient) return;
            object[] message = RPCMessage(view, name, -1, target, args);
            if (target == self)
            {
                DeliverRPC(view.viewID, name, Arguments(message), self, time);
                return;
            }
            Connection link = isServer ? Link(target) : links[0];
            if (link == null || !Sends(view.group, link.player)) return;
            byte[] frame = EncodeRPC(message);
            if (frame != null) link.Send(frame);
        }

        // An RPC from another peer. The server runs what is meant for it and passes on what is
        // meant for other clients, with the client as sender.
        static void ReceiveRPC(Connection from, object[] message)
        {
            if (isServer) message[1] = from.player;
            NetworkPlayer sender = (NetworkPlayer)message[1];
            int group = (int)message[3];
            int mode = (int)message[6];
            NetworkPlayer target = (NetworkPlayer)message[7];
            if (!Receives(sender, group)) return;
            bool here = !isServer || mode != -1 || target == self;
            if (isServer && mode != -1 && mode != (int)RPCMode.Server)
            {
                byte[] frame = Encode(message);
                foreach (Connection link in links)
                    if (link.accepted && link != from && Sends(group, link.player)) link.Send(frame);
                if (mode == (int)RPCMode.OthersBuffered || mode == (int)RPCMode.AllBuffered) buffered.Add(message);
            }
            else if (isServer && mode == -1 && target != self)
            {
                Connection link = Link(target);
                if (link != null && Sends(group, target)) link.Send(Encode(message));
            }
            if (here) DeliverRPC((NetworkViewID)message[4], (string)message[5], Arguments(message), sender, (double)message[2]);
        }

        // Runs the [RPC] method `name` on every MonoBehaviour of the view's GameObject, adding a
        // NetworkMessageInfo when the method's last parameter takes one. The view is looked up now.
        internal static void DeliverRPC(NetworkViewID viewID, string name, object[] args, NetworkPlayer sender, double timestamp)
        {
            NetworkView view = FindView(viewID);
            if (view == null)
            {
                Debug.LogError("RPC " + name + ": no NetworkView with " + viewID);
                return;
            }
            if (args == null) args = new object[0];
            bool found = false;
            foreach (Component component in view.gameObject.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour == null) continue;
                MethodInfo method = FindMethod(behaviour.GetType(), name, m =>
                    m.IsDefined(typeof(RPC), false) && (m.GetParameters().Length == args.Length ||
                    (m.GetParameters().Length == args.Length + 1 && m.GetParameters()[args.Length].ParameterType == typeof(NetworkMessageInfo))));
                if (method == null) continue;
                found = true;
                object[] call = args;
                if (method.GetParameters().Length > args.Length)
                {
                    call = new object[args.Length + 1];
                    args.CopyTo(call, 0);
                    call[args.Length] = new NetworkMessageInfo(sender, timestamp, view);
                }
                Call(behaviour, method, call);
            }
            if (!found) Debug.LogError("RPC " + name + " with " + args.Length + " arguments was not found on " + view.gameObject.name);
        }

        internal static NetworkView FindView(NetworkViewID viewID)
        {
            foreach (NetworkView view in Object.FindObjectsOfType<NetworkView>())
                if (view.viewID.Equals(viewID)) return view;
            return null;
        }

        // Sends a network message (OnServerInitialized, OnFailedToConnect ...) to every MonoBehaviour.
        internal static void SendToAll(string message, params object[] args)
        {
            Engine.SendToAll(message, args);
        }

        // Finds an instance method of any access, declared on the type or a base type below MonoBehaviour.
        static MethodInfo FindMethod(Type type, string name, Predicate<MethodInfo> fits)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && fits(m)) return m;
            return null;
        }

        // Calls the method; an IEnumerator result runs as a coroutine. Errors are logged, as Unity does.
        static void Call(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            try
            {
                IEnumerator routine = method.Invoke(behaviour, args) as IEnumerator;
                if (routine != null) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogError(method.Name + ": " + e.Message);
            }
        }

        // The component a view serializes: its observed one, else the first with OnSerializeNetworkView.
        static MonoBehaviour Observer(NetworkView view)
        {
            if (view.observed != null) return view.observed as MonoBehaviour;
            foreach (Component component in view.gameObject.components)
                if (component is MonoBehaviour behaviour && behaviour.HasMessage("OnSerializeNetworkView")) return behaviour;
            return null;
        }

        static bool Owns(NetworkViewID id)
        {
            if (id.isUnassigned) return false;
            return id.owner < 0 ? isServer : id.owner == self.index;
        }

        // At sendRate: each enabled view this peer owns writes its state, sent to the peers in its
        // scope and group; a view that wrote nothing sends nothing.
        static void SendStates()
        {
            if (!isServer && !isClient) return;
            double now = Time.realtimeSinceStartup;
            if (now < nextStateTime) return;
            nextStateTime += 1.0 / sendRate;
            if (nextStateTime < now) nextStateTime = now;
            foreach (NetworkView view in Object.FindObjectsOfType<NetworkView>())
            {
                if (!view.enabled || view.stateSynchronization == NetworkStateSynchronization.Off || !Owns(view.viewID)) continue;
                List<Connection> targets = links.FindAll(c => c.accepted && view.InScope(c.player) && Sends(view.group, c.player));
                MonoBehaviour observer = Observer(view);
                if (targets.Count == 0 || observer == null) continue;
                BitStream stream = new BitStream();
                observer.CallMessage("OnSerializeNetworkView", stream, new NetworkMessageInfo(self, time, view));
                byte[] data = stream.ToArray();
                if (data.Length == 0) continue;
                byte[] frame = Encode("state", self, time, view.group, view.viewID, data);
                foreach (Connection link in targets) link.Send(frame);
            }
        }

        // A state message: "state", sender, timestamp, group, view id, bytes. Read by the enabled view with that id.
        static void ReceiveState(Connection from, object[] message)
        {
            NetworkPlayer sender = isServer ? from.player : (NetworkPlayer)message[1];
            if (!Receives(sender, (int)message[3])) return;
            NetworkView view = FindView((NetworkViewID)message[4]);
            if (view == null || !view.enabled) return;
            MonoBehaviour observer = Observer(view);
            if (observer != null)
                observer.CallMessage("OnSerializeNetworkView", new BitStream((byte[])message[5]), new NetworkMessageInfo(sender, (double)message[2], view));
        }

        // The wire: a message is a 4-byte length, the number of values, then each value as a type
        // byte and its data.
        enum Tag : byte { Int, Float, Double, Bool, String, Vector3, Quaternion, Player, ViewID, Bytes }

        static byte[] Encode(params object[] message)
        {
            MemoryStream buffer = new MemoryStream();
            BinaryWriter w = new BinaryWriter(buffer);
            w.Write(0);
            w.Write(message.Length);
            foreach (object value in message)
            {
                switch (value)
                {
                    case int v: w.Write((byte)Tag.Int); w.Write(v); break;
                    case float v: w.Write((byte)Tag.Float); w.Write(v); break;
                    case double v: w.Write((byte)Tag.Double); w.Write(v); break;
                    case bool v: w.Write((byte)Tag.Bool); w.Write(v); break;
                    case string v: w.Write((byte)Tag.String); w.Write(v); break;
                    case Vector3 v: w.Write((byte)Tag.Vector3); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                    case Quaternion v: w.Write((byte)Tag.Quaternion); w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); break;
                    case NetworkPlayer v: w.Write((byte)Tag.Player); w.Write(v.index); break;
                    case NetworkViewID v: w.Write((byte)Tag.ViewID); w.Write(v.owner); w.Write(v.id); break;
                    case byte[] v: w.Write((byte)Tag.Bytes); w.Write(v.Length); w.Write(v); break;
                    default: throw new NotSupportedException("a " + (value == null ? "null" : value.GetType().Name) + " value cannot be sent");
                }
            }
            buffer.Position = 0;
            w.Write((int)buffer.Length - 4);
            return buffer.ToArray();
        }

        static object[] Decode(byte[] payload)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(payload));
            object[] message = new object[r.ReadInt32()];
            for (int i = 0; i < message.Length; i++)
            {
                switch ((Tag)r.ReadByte())
                {
                    case Tag.Int: message[i] = r.ReadInt32(); break;
                    case Tag.Float: message[i] = r.ReadSingle(); break;
                    case Tag.Double: message[i] = r.ReadDouble(); break;
                    case Tag.Bool: message[i] = r.ReadBoolean(); break;
                    case Tag.String: message[i] = r.ReadString(); break;
                    case Tag.Vector3: message[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
                    case Tag.Quaternion: message[i] = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
                    case Tag.Player: message[i] = new NetworkPlayer(r.ReadInt32()); break;
                    case Tag.ViewID: message[i] = new NetworkViewID(r.ReadInt32(), r.ReadInt32()); break;
                    case Tag.Bytes: message[i] = r.ReadBytes(r.ReadInt32()); break;
                }
            }
            return message;
        }
    }
}
