using UnityEngine;
using System.IO;
using UnityEngine.Networking;

public class NetworkTransportHandler : MonoBehaviour
{
    int reliableChanelId;
    int socketId;
    int connectionId;
    int maxConnections = 6;
    int socketPort = 8888;

    // Use this for initialization
    void Start()
    {
        NetworkTransport.Init();

        ConnectionConfig config = new ConnectionConfig();
        // The returned index is the channel id later passed to Send, and it must be added before
        // the topology is built from this config.
        reliableChanelId = config.AddChannel(QosType.Reliable);

        HostTopology topology = new HostTopology(config, maxConnections);

        socketId = NetworkTransport.AddHost(topology, socketPort);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("space"))
        {
            Connect();
        }
        if (Input.GetKeyDown("up"))
        {
            SendConnectionMessage("Player Command");
        }

        // Receive returns one event per call, so at most one queued event is handled each frame.
        ListenNetwork();
    }

    void ListenNetwork()
    {
        int hostId;
        // This local hides the connectionId field, so incoming connections do not change the
        // connection that Send uses.
        int connectionId;
        int channelId;

        byte[] recBuffer = new byte[1024];
        int bufferSize = 1024;
        int dataSize;
        byte error;
        NetworkEventType recNetworkEvent = NetworkTransport.Receive(out hostId, out connectionId, out channelId, recBuffer, bufferSize, out dataSize, out error);

        switch (recNetworkEvent)
        {
            case NetworkEventType.Nothing:
                break;
            case NetworkEventType.ConnectEvent:
                Debug.LogError("Someone Connected");
                break;
            case NetworkEventType.DataEvent:
                Stream stream = new MemoryStream(recBuffer);
                BinaryReader reader = new BinaryReader(stream);
                // ReadString reads the length prefix first, so the unused tail of the 1024-byte
                // buffer is ignored.
                string message = reader.ReadString();
                Debug.LogError(message);
                break;
        }
    }

    public void Connect()
    {
        byte error;
        // Connecting to the host's own port on loopback lets a single running instance talk to
        // itself.
        connectionId = NetworkTransport.Connect(socketId, "127.0.0.1", socketPort, 0, out error);
        Debug.LogError("Connected to server");
    }

    public void SendConnectionMessage(string message)
    {
        byte error;
        byte[] buffer = new byte[1024];
        Stream stream = new MemoryStream(buffer);
        BinaryWriter writer = new BinaryWriter(stream);
        // The MemoryStream wraps a fixed array and cannot grow, so a message whose encoded length
        // plus prefix exceeds 1024 bytes throws here.
        writer.Write(message);
        writer.Flush();

        int bufferSize = 1024;

        // The whole 1024-byte buffer is sent whatever the message length, addressed to the
        // connectionId stored by Connect.
        NetworkTransport.Send(socketId, connectionId, reliableChanelId, buffer, bufferSize, out error);
    }
}
