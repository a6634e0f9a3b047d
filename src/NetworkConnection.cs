using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene object named "NetworkConnection" that carries the match's messages outside the fight itself: the
/// players' info exchanged by matchmaking before the fight scene loads, and the win message at its end. The last
/// one to wake is the instance, so each scene may hold its own.
/// </summary>
public class NetworkConnection : MonoBehaviour
{
    public static NetworkConnection instance = null;

    public PhotonView pv;

    /// <summary>
    /// The user ids whose info has arrived, and the info arrays in the order they came.
    /// </summary>
    public List<string> DoneSendingUserInfo = new List<string>();
    [System.NonSerialized]
    public List<string[]> userInfos = new List<string[]>();

    //--------------------------------------------------------------
    void Awake()
    {
        instance = this;
        if (pv == null)
        {
            pv = GetComponent<PhotonView>();
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Matchmaking sends this to every client, itself included, and keeps sending it until two users are recorded.
    /// The other user's info (hero id, name, trophies, level, then arena and set bonus, then "level,itemId" per
    /// item) becomes GameData.otherPlayerDataString, from which InGameManager sets up the opponent.
    /// </summary>
    void DoneSendingUserInfoRPC(string aUserId, string[] aInfo)
    {
        if (!DoneSendingUserInfo.Contains(aUserId))
        {
            DoneSendingUserInfo.Add(aUserId);
            userInfos.Add(aInfo);
        }
        if (aUserId != PhotonNetwork.player.UserId)
        {
            GameData.GetInstance().otherPlayerDataString = aInfo;
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Tells the other client of a networked match that this side won; there it ends the fight as a loss. A single
    /// player fight has no one to tell.
    /// </summary>
    public void SendWinMessage()
    {
        if (GameData.GetInstance().Singelplayer)
        {
            return;
        }
        pv.RPC("WinMessageRPC", PhotonTargets.Others, PhotonNetwork.player.UserId);
    }

    void WinMessageRPC(string aWinnerUserId)
    {
        if (aWinnerUserId != PhotonNetwork.player.UserId && InGameManager.instance != null)
        {
            InGameManager.instance.LostMessageRecived();
        }
    }
}
