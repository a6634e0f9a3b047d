/*
 * Drives the single-player opponent: each frame while the match is in progress and attacks are
 * allowed, it may queue a block when the other player is in a special attack, and otherwise feeds
 * attack IDs from a queue onto InGameManager's timeline for the Opponent side. The queue is
 * refilled with one of five fixed patterns, or a single ID when an only-flag is set, and each
 * refill also loads the timing and blocking values for the current difficulty. Start and OnEnable
 * link this component to ConnectedPlayer in single player, and OnDisable unlinks it.
 */
using UnityEngine;
using System.Collections.Generic;
using FenleLio.Notifications;

public class Ai : MonoBehaviour {

    public NetworkProxy NetworkProxyTarget;

    public Player ConnectedPlayer;

    /// <summary>
    /// Attack IDs consumed from index 0; Update refills it through RefilSeq only once it is empty.
    /// </summary>
    public List<int> AttackSequence = new List<int>();

    [System.NonSerialized]
    private float TweakValueTimeBetweenBigAttack;
    private float TweakValueTimeBetweenSmalAttack;
    private float TweakValueBlockingChance;
    private float TweakValueBlockingCooldown;

    /// <summary>
    /// Set to 0.2 seconds after each queued attack; while it runs, the attack cooldown does not
    /// count down.
    /// </summary>
    private float _DelayForAddingAttack = 0;


    /// <summary>
    /// RefilSeq checks these in this order, and the first one set turns every refill into that
    /// single attack ID.
    /// </summary>
    public bool onlyZAttack;
    public bool onlyWAttack;
    public bool onlyKicksAttack;

    /// <summary>
    /// Counts down only on frames where ConnectedPlayer is free to attack; reloaded from
    /// GetAttackCooldownTime after each attack.
    /// </summary>
    private float _AddedAttackCooldown = 0;

    public bool allowAttacks = true;

    public DifficultyEnum Difficulty;

    /// <summary>
    /// Seconds until the next block roll may happen; counts down every active frame.
    /// </summary>
    private float _BlockingTimer;

    /// <summary>
    /// While true, Update queues no attacks; cleared as soon as the other player leaves the special
    /// attack.
    /// </summary>
    private bool _BlockNextAttack;

    public enum DifficultyEnum
    {
        Child,
        Easy,
        Medium,
        Hard,
        Insane,
    }

    void Start()
    {
        if (GameData.GetInstance().Singelplayer)
        {
            ConnectedPlayer.ConnectedAI = this;
        }

        if (GameData.GetInstance ().playerData.IsShowingTutorial) 
        {
            // With allowAttacks false, Update returns early, so the opponent stays idle during the
            // tutorial.
            allowAttacks = false;
		}
    }

	void OnEnable()
    {
        if (GameData.GetInstance().Singelplayer)
        {
            ConnectedPlayer.ConnectedAI = this;
        }
    }

    void OnDisable()
    {
        ConnectedPlayer.ConnectedAI = null;
    }

    public void AddSeq1()
    {
        // Each AddSeq method replaces the whole queue with its own fixed pattern of attack IDs.
        AttackSequence.Clear();
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
    }

    public void AddSeq2()
    {
        AttackSequence.Clear();
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(3);
        AttackSequence.Add(1);
        AttackSequence.Add(1);
        AttackSequence.Add(1);
        AttackSequence.Add(2);
    }



    public void AddSeq3()
    {
        AttackSequence.Clear();
        AttackSequence.Add(0);
        AttackSequence.Add(2);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(2);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(2);
    }

    public void AddSeq4()
    {
        AttackSequence.Clear();
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(3);
        AttackSequence.Add(3);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(3);
    }

    public void AddSeq5()
    {
        AttackSequence.Clear();
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(1);
        AttackSequence.Add(0);
        AttackSequence.Add(0);
    }

    public void RefilSeq(DifficultyEnum aDifficulty)
    {
        // The difficulty checks are separate ifs; a value that matches none of them keeps the
        // earlier tweak values.
        if (aDifficulty == DifficultyEnum.Child)
        {
            TweakValueTimeBetweenBigAttack = 1.5f;
            TweakValueTimeBetweenSmalAttack = 0.6f;;
            TweakValueBlockingChance = 20f;
            TweakValueBlockingCooldown = 25f;


        }


        if (aDifficulty == DifficultyEnum.Easy)
        {
            TweakValueTimeBetweenBigAttack = 1.0f;
            TweakValueTimeBetweenSmalAttack = 0.4f;
            TweakValueBlockingChance = 20f;
            TweakValueBlockingCooldown = 25f;
        }

        if (aDifficulty == DifficultyEnum.Medium)
        {
            TweakValueTimeBetweenBigAttack = 0.5f;
            TweakValueTimeBetweenSmalAttack = 0.3f;
            TweakValueBlockingChance = 30f;
            TweakValueBlockingCooldown = 20f;




        }

        if (aDifficulty == DifficultyEnum.Hard)
        {
            TweakValueTimeBetweenBigAttack = 0.3f;
            TweakValueTimeBetweenSmalAttack = 0.2f;
            TweakValueBlockingChance = 40f;
            TweakValueBlockingCooldown = 15f;


        }

        if (aDifficulty == DifficultyEnum.Insane)
        {
            TweakValueTimeBetweenBigAttack = 0.2f;
            TweakValueTimeBetweenSmalAttack = 0.15f;
            TweakValueBlockingChance = 60f;
            TweakValueBlockingCooldown = 10f;


        }

        // Nothing is cleared here; when called from Update the queue is already empty, so it ends
        // up holding just this one ID.
        if (onlyZAttack)
        {
            AttackSequence.Add(3);
            return;
        }

        if (onlyWAttack)
        {
            AttackSequence.Add(2);
            return;

        }

        if (onlyKicksAttack)
        {
            AttackSequence.Add(1);
            return;
        }

        // The integer overload excludes the upper bound, so this yields 0 to 4, and each of the
        // five patterns is equally likely.
        int sequenceIndex = UnityEngine.Random.Range(0, 5);
        if (sequenceIndex == 0)
        {
            AddSeq1();

        }
        if (sequenceIndex == 1)
        {
            AddSeq2();
        }
        if (sequenceIndex == 2)
        {
            AddSeq3();
        }
        if (sequenceIndex == 3)
        {
            AddSeq4();
        }
        if (sequenceIndex == 4)
        {
            AddSeq5();
        }
      


    }

    /// <summary>
    /// Sets the wait from the next queued attack: IDs 0 and 1 get the short time, any other ID or
    /// an empty queue gets 0.4 plus the long time. On Medium, a next ID of 0 gives 0.3 seconds and
    /// a next ID of 3 gives 0.9.
    /// </summary>
    private float GetAttackCooldownTime()
    {
        if (AttackSequence.Count > 0)
        {
            if (AttackSequence[0] == 0 || AttackSequence[0] == 1)
            {
               return TweakValueTimeBetweenSmalAttack;
               
            }
            else
            {
               return 0.4f + TweakValueTimeBetweenBigAttack;
            } 
        }
        else
        {
            return 0.4f + TweakValueTimeBetweenBigAttack;
        }
    }

    void Update()
    {
        if (!GameData.GetInstance().Singelplayer)
        {
            return;
        }

        if (InGameManager.instance.GameStatus != GameStatusEnum.InProgress)
        {
            return;
        }

        if (!allowAttacks)
        {
            return;
        }

        _BlockingTimer -= Time.deltaTime;

        if (ConnectedPlayer.OtherPlayer.IsInSpecialAttack())
        {
            if (_BlockingTimer < 0)
            {
                bool Blocking = false;
                // The integer overload gives 0 to 99, so the roll succeeds for exactly
                // TweakValueBlockingChance values; for example, Medium's 30 blocks 30 percent of
                // the time.
                float BlockingChance = Random.Range(0, 100);

                if (BlockingChance < TweakValueBlockingChance)
                {
                    Blocking = true;
                }

                if (Blocking)
                {
                    InGameManager.instance.AddBlockToTimeline(NetworkType.Opponent);
                    _BlockNextAttack = true;
                }
                else
                {
                    _BlockNextAttack = false;
                }
                // Reset whether or not the roll blocked, so on Hard there is at most one roll
                // every 15 seconds.
                _BlockingTimer = TweakValueBlockingCooldown;
            }
        }

        if (!ConnectedPlayer.OtherPlayer.IsInSpecialAttack())
        {
            _BlockNextAttack = false;
        }

        _DelayForAddingAttack -= Time.deltaTime;
        // An attack can be queued only when the player is not attacking, the 0.2 second delay has
        // passed and no block is pending.
        if (ConnectedPlayer.isAttacking == false && ConnectedPlayer.IsInAttack() == false && _DelayForAddingAttack < 0 && _BlockNextAttack == false)
        {

            _AddedAttackCooldown -= Time.deltaTime;

            if (_AddedAttackCooldown < 0)
            {
                if (AttackSequence.Count == 0)
                {
                    RefilSeq(Difficulty);
                }

                // With full rage, the equipped item's attack is sent and the queue is left
                // untouched.
                if (ConnectedPlayer.Rage >= 100)
                {
                    InGameManager.instance.AddAttackToTimeline(NetworkType.Opponent, ConnectedPlayer.GetAttackIDFromEquipedItem(), false);

                }
                else
                {
                    InGameManager.instance.AddAttackToTimeline(NetworkType.Opponent, AttackSequence[0], false);
                    AttackSequence.RemoveAt(0);
                }

                // This runs after RemoveAt, so the wait depends on the attack that will be sent
                // next, not the one just sent.
                _AddedAttackCooldown = GetAttackCooldownTime();
                _DelayForAddingAttack = 0.2f;

            }

          
        }
    }
}
