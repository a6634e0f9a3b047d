// Stand-in for UnityEngine.Networking's low-level NetworkTransport: an in-process loopback. Hosts are kept by port;
// connecting to 127.0.0.1/localhost on a port that a host listens on gives both ends a ConnectEvent, Send delivers a
// DataEvent to the other end, and Receive answers one queued event per call (Nothing when idle).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public enum QosType { Reliable = 3 }
    public enum NetworkEventType { DataEvent = 0, ConnectEvent = 1, DisconnectEvent = 2, Nothing = 3 }
    public enum NetworkError { Ok = 0, WrongHost = 1, WrongConnection = 2, WrongChannel = 3, NoResources = 4, Timeout = 6, MessageToLong = 7 }

    public class ConnectionConfig
    {
        private readonly List<QosType> m_Channels = new List<QosType>();
        public byte AddChannel(QosType value)
        {
            m_Channels.Add(value);
            return (byte)(m_Channels.Count - 1);
        }
        public int ChannelCount { get { return m_Channels.Count; } }
    }

    public class HostTopology
    {
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            DefaultConfig = defaultConfig;
            MaxDefaultConnections = maxDefaultConnections;
        }
        public ConnectionConfig DefaultConfig { get; private set; }
        public int MaxDefaultConnections { get; private set; }
    }

    /// <summary>
    /// Unity's NetworkTransport also has Disconnect, RemoveHost and Shutdown; none exist here, so
    /// hosts, connections and queued events stay for the whole process.
    /// </summary>
    public static class NetworkTransport
    {
        private class Host
        {
            public int id, port;
            public HostTopology topology;
            public int nextConnection = 1;
            public readonly Dictionary<int, KeyValuePair<int, int>> peers = new Dictionary<int, KeyValuePair<int, int>>(); // conn -> (host, conn)
        }

        private struct Event
        {
            public NetworkEventType type;
            public int host, connection, channel;
            public byte[] data;
            public NetworkError error;
        }

        private static readonly Dictionary<int, Host> s_Hosts = new Dictionary<int, Host>();
        private static readonly Queue<Event> s_Events = new Queue<Event>();
        private static int s_NextHost;
        private static bool s_Init;

        public static void Init() { s_Init = true; }

        public static int AddHost(HostTopology topology, int port)
        {
            if (!s_Init) throw new InvalidOperationException("NetworkTransport.Init() must be called first");
            foreach (Host h in s_Hosts.Values) if (port != 0 && h.port == port) return -1;
            // A port of 0 is kept as 0, so no other host can connect to this one; Unity would bind
            // a free port instead.
            var host = new Host { id = s_NextHost++, port = port, topology = topology };
            s_Hosts[host.id] = host;
            return host.id;
        }

        public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
        {
            Host from;
            if (!s_Hosts.TryGetValue(hostId, out from)) { error = (byte)NetworkError.WrongHost; return 0; }
            if (from.peers.Count >= from.topology.MaxDefaultConnections) { error = (byte)NetworkError.NoResources; return 0; }
            error = (byte)NetworkError.Ok;
            int conn = from.nextConnection++;
            Host to = null;
            bool local = address == "127.0.0.1" || address == "localhost" || address == "::1";
            if (local) foreach (Host h in s_Hosts.Values) if (h.port == port && port != 0) to = h;
            if (to == null || to.peers.Count >= to.topology.MaxDefaultConnections)
            {
                // Nobody answers: the connecting end times out.
                s_Events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, host = hostId, connection = conn, error = NetworkError.Timeout });
                return conn;
            }
            int accepted = to.nextConnection++;
            from.peers[conn] = new KeyValuePair<int, int>(to.id, accepted);
            to.peers[accepted] = new KeyValuePair<int, int>(from.id, conn);
            s_Events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, host = to.id, connection = accepted });
            s_Events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, host = from.id, connection = conn });
            return conn;
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            Host from;
            KeyValuePair<int, int> peer;
            if (!s_Hosts.TryGetValue(hostId, out from)) { error = (byte)NetworkError.WrongHost; return false; }
            if (!from.peers.TryGetValue(connectionId, out peer)) { error = (byte)NetworkError.WrongConnection; return false; }
            if (channelId < 0 || channelId >= from.topology.DefaultConfig.ChannelCount) { error = (byte)NetworkError.WrongChannel; return false; }
            var data = new byte[size];
            Array.Copy(buffer, data, size);
            s_Events.Enqueue(new Event { type = NetworkEventType.DataEvent, host = peer.Key, connection = peer.Value, channel = channelId, data = data });
            error = (byte)NetworkError.Ok;
            return true;
        }

        /// <summary>One event per call, from any host; Nothing when the queue is empty.</summary>
        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            hostId = connectionId = channelId = receivedSize = 0;
            error = (byte)NetworkError.Ok;
            while (s_Events.Count > 0)
            {
                Event e = s_Events.Dequeue();
                if (!s_Hosts.ContainsKey(e.host)) continue;
                hostId = e.host;
                connectionId = e.connection;
                channelId = e.channel;
                error = (byte)e.error;
                if (e.data != null)
                {
                    receivedSize = e.data.Length;
                    if (e.data.Length > bufferSize)
                    {
                        error = (byte)NetworkError.MessageToLong;
                        return e.type;
                    }
                    Array.Copy(e.data, buffer, e.data.Length);
                }
                return e.type;
            }
            return NetworkEventType.Nothing;
        }
    }
}
