using System.Collections.Generic;
using UnityEngine;
using FenleLio.Audio;

/// <summary>
/// The fight's frame-locked event queue. It counts frames at 30 per second of scaled game time, so a timeScale of 0
/// (the tutorial's freeze) stops the fight. On every frame it carries out the events that are due, in the order
/// they were queued, for the player that owns them, and then lands the hits whose frame has come: on a blocking
/// defender the attacker is stunned, otherwise the defender takes the damage.
/// </summary>
public class TimeLine : MonoBehaviour
{
    //--------------------------------------------------------------
    public static TimeLine instance = null;
    public static int GlobalFrameNumber = 0;

    public float frameTime = 1.0f / 30.0f;

    class QueuedEvent
    {
        public int frame;
        public FrameEvent frameEvent;
    }

    List<QueuedEvent> _events = new List<QueuedEvent>();
    float _frameTimer;

    //--------------------------------------------------------------
    void Awake()
    {
        instance = this;
        GlobalFrameNumber = 0;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    //--------------------------------------------------------------
    void Update()
    {
        _frameTimer += Time.deltaTime;
        // The small margin keeps a frame step of exactly frameTime from missing a frame to rounding.
        while (_frameTimer >= frameTime - 0.0001f)
        {
            _frameTimer -= frameTime;
            GlobalFrameNumber++;
            RunFrame();
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Queues an event for aFrame. An event of the local player in a networked match is also sent to the other
    /// client, which queues it for the same frame as its opponent's.
    /// </summary>
    public void AddEvent(int aFrame, FrameEvent aEvent)
    {
        QueuedEvent queued = new QueuedEvent();
        queued.frame = aFrame;
        queued.frameEvent = aEvent;
        _events.Add(queued);

        InGameManager manager = InGameManager.instance;
        if (manager == null)
        {
            return;
        }
        NetworkType owner = GetOwner(aEvent);
        if (IsAttack(aEvent))
        {
            manager.Players[(int)owner].isAttacking = true;
        }
        if (owner == NetworkType.LOCAL && !GameData.GetInstance().Singelplayer && manager.Players[0].NetworkProxyClient != null)
        {
            manager.Players[0].NetworkProxyClient.SendEvent(aFrame, aEvent);
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// True when an attack of either player is queued for a frame later than aFrame.
    /// </summary>
    public bool CheckIfAttackQueuedAfterFrame(int aFrame)
    {
        for (int i = 0; i < _events.Count; i++)
        {
            if (_events[i].frame > aFrame && IsAttack(_events[i].frameEvent))
            {
                return true;
            }
        }
        return false;
    }

    //--------------------------------------------------------------
    void RunFrame()
    {
        InGameManager manager = InGameManager.instance;
        if (manager == null)
        {
            return;
        }

        //----- Due events (a late event from the network is carried out on the first frame it is here)
        List<FrameEvent> due = new List<FrameEvent>();
        for (int i = 0; i < _events.Count; i++)
        {
            if (_events[i].frame <= GlobalFrameNumber)
            {
                due.Add(_events[i].frameEvent);
                _events.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < due.Count; i++)
        {
            CarryOut(manager, due[i]);
        }

        //----- Hits: both fighters' due hits are taken first, so hits on the same frame land on both sides whichever
        // player is local
        int[] attackIds = { -1, -1 };
        bool[] perfect = { false, false };
        for (int i = 0; i < manager.Players.Count && i < 2; i++)
        {
            int attackId;
            bool wasPerfect;
            if (manager.Players[i].GetDueHit(GlobalFrameNumber, out attackId, out wasPerfect))
            {
                attackIds[i] = attackId;
                perfect[i] = wasPerfect;
            }
        }
        for (int i = 0; i < 2; i++)
        {
            if (attackIds[i] == -1)
            {
                continue;
            }
            NetworkType attacker = (NetworkType)i;
            NetworkType defender = i == 0 ? NetworkType.Opponent : NetworkType.LOCAL;
            if (manager.Players[(int)defender].IsBlocking())
            {
                manager.Stunned(attacker, attackIds[i]);
                SoundManager.PlaySingleFire("Block");
            }
            else
            {
                manager.TakeDamage(defender, attackIds[i], perfect[i]);
            }
        }
    }

    void CarryOut(InGameManager aManager, FrameEvent aEvent)
    {
        NetworkType owner = GetOwner(aEvent);
        if (owner == NetworkType.LOCAL)
        {
            aEvent.Player1Validated = true;
        }
        else
        {
            aEvent.Player2Validated = true;
        }

        if (aEvent.AnimationEvent == AnimationEventEnum.Block)
        {
            aManager.Block(owner);
        }
        else if (aEvent.AnimationEvent == AnimationEventEnum.Stun)
        {
            aManager.Stunned(owner, 0);
        }
        else
        {
            aManager.Players[(int)owner].isAttacking = HasQueuedAttack(owner);
            aManager.Attack(owner, (int)aEvent.AnimationEvent, aEvent.wasPerfect);
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Events of the local player carry its Photon user id; the Ai's carry "AI" and a networked opponent's its own
    /// user id.
    /// </summary>
    NetworkType GetOwner(FrameEvent aEvent)
    {
        if (aEvent.PlayerOwner != "AI" && aEvent.PlayerOwner == PhotonNetwork.player.UserId)
        {
            return NetworkType.LOCAL;
        }
        return NetworkType.Opponent;
    }

    bool HasQueuedAttack(NetworkType aOwner)
    {
        for (int i = 0; i < _events.Count; i++)
        {
            if (IsAttack(_events[i].frameEvent) && GetOwner(_events[i].frameEvent) == aOwner)
            {
                return true;
            }
        }
        return false;
    }

    static bool IsAttack(FrameEvent aEvent)
    {
        return aEvent.AnimationEvent != AnimationEventEnum.Block && aEvent.AnimationEvent != AnimationEventEnum.Stun;
    }
}
