// Stand-in for Photon PUN: the plain types (players, rooms, lobbies, options, enums).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public enum ClientState { Uninitialized, PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, ConnectedToGameserver, Disconnected }

public enum ConnectionState { Disconnected, Connecting, Connected }

public enum LobbyType : byte { Default = 0, SqlLobby = 2 }

public enum MatchmakingMode : byte { FillRoom = 0, RandomMatching = 2 }

public enum PhotonTargets { All, Others, AllBuffered, AllViaServer, AllBufferedViaServer }

public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }

    internal bool SameAs(TypedLobby other)
    {
        return other != null && other.Name == Name && other.Type == Type;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
    public bool PublishUserId;
}

public class PhotonPlayer
{
    public string NickName { get; set; }
    public string UserId { get; internal set; }
    public bool IsLocal { get; internal set; }
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public byte MaxPlayers { get; internal set; }
    public Hashtable CustomProperties { get; internal set; }
    public int PlayerCount { get { return players.Count; } }

    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal TypedLobby lobby;
    internal string[] lobbyProperties;
    internal bool publishUserId;
}

/// <summary>
/// Room adds nothing to RoomInfo in this stub, unlike Photon PUN's Room, which has its own members
/// such as SetCustomProperties.
/// </summary>
public class Room : RoomInfo
{
}
