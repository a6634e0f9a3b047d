// Stand-in for Photon PUN's PhotonNetwork: an in-process master server with lobbies and rooms; callbacks by method name a frame later.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    static ClientState state = ClientState.PeerCreated;
    static TypedLobby lobby;
    static Room currentRoom;
    static RoomInfo[] roomList = new RoomInfo[0];
    static readonly List<Room> rooms = new List<Room>();
    static readonly PhotonPlayer localPlayer = new PhotonPlayer { IsLocal = true };

    public static ClientState connectionStateDetailed { get { return state; } }
    public static Room room { get { return state == ClientState.Joined ? currentRoom : null; } }
    public static PhotonPlayer player { get { return localPlayer; } }
    public static string playerName { get { return localPlayer.NickName; } set { localPlayer.NickName = value; } }

    public static ConnectionState connectionState
    {
        get
        {
            if (state == ClientState.PeerCreated || state == ClientState.Disconnected || state == ClientState.Uninitialized) return ConnectionState.Disconnected;
            return state == ClientState.ConnectingToMasterserver ? ConnectionState.Connecting : ConnectionState.Connected;
        }
    }

    public static bool connectedAndReady
    {
        get
        {
            return connectionState == ConnectionState.Connected && state != ClientState.Joining && state != ClientState.Leaving;
        }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room != null ? room.players.ToArray() : new[] { localPlayer }; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return room != null ? room.players.FindAll(p => !p.IsLocal).ToArray() : new PhotonPlayer[0]; }
    }

    public static RoomInfo[] GetRoomList()
    {
        return roomList;
    }

    /// <summary>
    /// The game version is ignored here, so all clients meet; PUN keeps clients of different game
    /// versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionState != ConnectionState.Disconnected)
        {
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        Later(() => { state = ClientState.ConnectedToMaster; }, "OnConnectedToMaster");
        return true;
    }

    public static bool Reconnect()
    {
        return ConnectUsingSettings(null);
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!OnMaster())
        {
            return false;
        }
        lobby = typedLobby;
        Later(() => { state = ClientState.JoinedLobby; }, "OnJoinedLobby");
        return true;
    }

    public static bool LeaveLobby()
    {
        if (state != ClientState.JoinedLobby)
        {
            return false;
        }
        lobby = null;
        state = ClientState.ConnectedToMaster;
        Later(null, "OnLeftLobby");
        return true;
    }

    /// <summary>
    /// options is read inside the next-frame action with no null check, so null fails there; PUN
    /// treats null options as defaults.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        if (!OnMaster())
        {
            return false;
        }
        state = ClientState.Joining;
        Engine.NextFrame(() =>
        {
            if (rooms.Exists(r => r.Name == roomName))
            {
                BackToMaster();
                Engine.Broadcast("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            Room created = new Room
            {
                Name = roomName,
                IsOpen = options.IsOpen,
                IsVisible = options.IsVisible,
                MaxPlayers = options.MaxPlayers,
                CustomProperties = options.CustomRoomProperties ?? new Hashtable(),
                lobby = typedLobby ?? lobby ?? new TypedLobby(null, LobbyType.Default),
                lobbyProperties = options.CustomRoomPropertiesForLobby ?? new string[0],
                publishUserId = options.PublishUserId,
            };
            rooms.Add(created);
            Enter(created);
            Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!OnMaster())
        {
            return false;
        }
        state = ClientState.Joining;
        Engine.NextFrame(() =>
        {
            Room found = rooms.Find(r => r.Name == roomName);
            if (found == null || !found.IsOpen || IsFull(found))
            {
                BackToMaster();
                Engine.Broadcast("OnPhotonJoinRoomFailed", (object)new object[] { found == null ? (short)32758 : (short)32764, found == null ? "Game does not exist" : "Game closed" });
                return;
            }
            Enter(found);
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!OnMaster())
        {
            return false;
        }
        TypedLobby inLobby = typedLobby ?? lobby ?? new TypedLobby(null, LobbyType.Default);
        state = ClientState.Joining;
        Engine.NextFrame(() =>
        {
            Room found = rooms.Find(r => r.IsOpen && r.IsVisible && !IsFull(r) && r.lobby.SameAs(inLobby)
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && HasProperties(r, expectedCustomRoomProperties) && MatchesFilter(r, sqlLobbyFilter));
            if (found == null)
            {
                BackToMaster();
                Engine.Broadcast("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
                return;
            }
            Enter(found);
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    public static bool GetCustomRoomList(TypedLobby typedLobby, string sqlLobbyFilter)
    {
        if (!OnMaster())
        {
            return false;
        }
        Later(() =>
        {
            roomList = rooms.FindAll(r => r.IsVisible && r.lobby.SameAs(typedLobby) && MatchesFilter(r, sqlLobbyFilter)).ToArray();
        }, "OnReceivedRoomListUpdate");
        return true;
    }

    public static bool LeaveRoom()
    {
        Room left = room;
        if (left == null)
        {
            return false;
        }
        left.players.Remove(localPlayer);
        if (left.PlayerCount == 0)
        {
            rooms.Remove(left);
        }
        currentRoom = null;
        state = ClientState.Leaving;
        Engine.NextFrame(() =>
        {
            Engine.Broadcast("OnLeftRoom");
            BackToMaster();
            Engine.Broadcast(lobby != null ? "OnJoinedLobby" : "OnConnectedToMaster");
        });
        return true;
    }

    // Test-only: a remote player joins the room this client is in (null if not in an open room with space).
    public static PhotonPlayer AddRemotePlayerForTest(string userId, string nickName = null)
    {
        Room inRoom = room;
        if (inRoom == null || !inRoom.IsOpen || IsFull(inRoom))
        {
            return null;
        }
        PhotonPlayer remote = new PhotonPlayer { NickName = nickName ?? userId, UserId = inRoom.publishUserId ? userId : null };
        inRoom.players.Add(remote);
        Engine.NextFrame(() => Engine.Broadcast("OnPhotonPlayerConnected", remote));
        return remote;
    }

    // Test-only: an RPC a remote player sent to this view arrives on the next frame.
    public static void RemoteRpcForTest(PhotonView view, string methodName, params object[] parameters)
    {
        Engine.NextFrame(() =>
        {
            if (view != null)
            {
                Engine.SendMessage(view.gameObject, methodName, parameters);
            }
        });
    }

    // Test-only: the connection drops (room and lobby lost); Reconnect() connects again.
    public static void DisconnectForTest()
    {
        if (currentRoom != null)
        {
            rooms.Remove(currentRoom);
        }
        currentRoom = null;
        lobby = null;
        roomList = new RoomInfo[0];
        state = ClientState.Disconnected;
        Engine.NextFrame(() => Engine.Broadcast("OnDisconnectedFromPhoton"));
    }

    static bool OnMaster()
    {
        return state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby;
    }

    static void BackToMaster()
    {
        state = lobby != null ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
    }

    static void Enter(Room joined)
    {
        if (joined.publishUserId && string.IsNullOrEmpty(localPlayer.UserId))
        {
            localPlayer.UserId = Guid.NewGuid().ToString();
        }
        joined.players.Add(localPlayer);
        currentRoom = joined;
        state = ClientState.Joined;
    }

    static bool IsFull(Room r)
    {
        return r.MaxPlayers != 0 && r.PlayerCount >= r.MaxPlayers;
    }

    static void Later(Action change, string callback)
    {
        Engine.NextFrame(() =>
        {
            if (change != null)
            {
                change();
            }
            Engine.Broadcast(callback);
        });
    }

    static bool HasProperties(Room r, Hashtable expected)
    {
        if (expected == null)
        {
            return true;
        }
        foreach (KeyValuePair<object, object> pair in expected)
        {
            if (!Equals(r.CustomProperties[pair.Key], pair.Value))
            {
                return false;
            }
        }
        return true;
    }

    // The SQL-lobby filter the game sends: numeric terms on lobby-listed properties joined by AND, e.g. "C0 > 10 AND C0 < 20".
    static bool MatchesFilter(Room r, string filter)
    {
        if (string.IsNullOrWhiteSpace(filter))
        {
            return true;
        }
        foreach (string term in Regex.Split(filter.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase))
        {
            Match m = Regex.Match(term, @"^(\w+)\s*(<=|>=|<>|=|<|>)\s*(-?[0-9.]+)$");
            object value = m.Success && Array.IndexOf(r.lobbyProperties, m.Groups[1].Value) >= 0 ? r.CustomProperties[m.Groups[1].Value] : null;
            if (value == null)
            {
                return false;
            }
            int order = Convert.ToDouble(value, CultureInfo.InvariantCulture).CompareTo(double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture));
            bool holds = m.Groups[2].Value == "<" ? order < 0 : m.Groups[2].Value == ">" ? order > 0 : m.Groups[2].Value == "<=" ? order <= 0
                : m.Groups[2].Value == ">=" ? order >= 0 : m.Groups[2].Value == "=" ? order == 0 : order != 0;
            if (!holds)
            {
                return false;
            }
        }
        return true;
    }
}
