using UnityEngine;

/// <summary>
/// A fighter's link to the other client of a networked match, over the PhotonView on the same object. It tells
/// both clients that this user has loaded the fight, and carries the local player's timeline events to the other
/// client, where they arrive as the opponent's.
/// </summary>
public class NetworkProxy : MonoBehaviour
{
    public PhotonView pv;

    //--------------------------------------------------------------
    void Awake()
    {
        if (pv == null)
        {
            pv = GetComponent<PhotonView>();
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Sent to every client, this one included, so each adds this user to InGameManager.DoneLoadingPlayers. It is
    /// sent again until both users are there, so a repeat adds nothing.
    /// </summary>
    public void DoneLoading()
    {
        pv.RPC("DoneLoadingRPC", PhotonTargets.All, PhotonNetwork.player.UserId);
    }

    void DoneLoadingRPC(string aUserId)
    {
        if (InGameManager.instance != null && !InGameManager.instance.DoneLoadingPlayers.Contains(aUserId))
        {
            InGameManager.instance.DoneLoadingPlayers.Add(aUserId);
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Hands a local timeline event to the other client for the same frame. The owner's user id goes with it, so
    /// the other side queues it for its opponent.
    /// </summary>
    public void SendEvent(int aFrame, FrameEvent aEvent)
    {
        pv.RPC("AddEventRPC", PhotonTargets.Others, aEvent.PlayerOwner, aFrame, (int)aEvent.AnimationEvent, aEvent.wasPerfect);
    }

    void AddEventRPC(string aUserId, int aFrame, int aAnimationEvent, bool aWasPerfect)
    {
        if (TimeLine.instance == null)
        {
            return;
        }
        FrameEvent timelineEvent = new FrameEvent();
        timelineEvent.AnimationEvent = (AnimationEventEnum)aAnimationEvent;
        timelineEvent.PlayerOwner = aUserId;
        timelineEvent.wasPerfect = aWasPerfect;
        TimeLine.instance.AddEvent(aFrame, timelineEvent);
    }
}
