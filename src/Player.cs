using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FenleLio.Audio;

/// <summary>
/// One fighter. It wears the hero and its items, keeps health and rage, and plays the moves the TimeLine hands
/// it. Every move lasts a fixed number of timeline frames (30 per second), so both clients of a match agree on
/// when a hit lands: an attack hits its HitDelay frames after it starts, a block covers BlockFrames frames, and a
/// blocked attack stuns the attacker.
/// </summary>
public class Player : MonoBehaviour
{
    //--------------------------------------------------------------
    public Ai ConnectedAI;
    public Player OtherPlayer;
    public NetworkProxy NetworkProxyClient;

    /// <summary>
    /// Set by the TimeLine while an attack of this fighter waits in the queue, so the Ai does not pile up attacks.
    /// </summary>
    public bool isAttacking;

    public float Rage;
    public float Health = 100.0f;
    public float maxHealth = 100.0f;

    //--------------------
    public HealthBar hpBar;
    public RageBar rageBarObj;
    public string playerName;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI trophieText;
    public Image heroImage;
    public int trophieCount;
    public int playerLevel;
    public string trophies;
    public Vector3 setBonus;

    //--------------------
    public FighterAnimation _animation;
    public GameObject PreCombatEffect;
    public AudioSource currentSound;

    /// <summary>
    /// The hero is spawned below this transform. side is -1 for the fighter on the left and 1 for the one on the
    /// right: the way it leaves the screen in MoveCharacterSpritesOut.
    /// </summary>
    public Transform characterParent;
    public float side = -1.0f;
    public float introDuration = 1.0f;

    /// <summary>
    /// The clips every fighter needs (idle, intro, the moves, block, hit, stun, victory, defeat).
    /// </summary>
    public List<AnimationClip> fightClips = new List<AnimationClip>();

    //--------------------------------------------------------------
    #region Balancing
    /// <summary>
    /// Frames from the start of an attack to its hit, and to its end, by attack id: 0 punch, 1 kick, 2 and 3 the
    /// hero's two signs, above 3 the rage attacks of the equipped weapon.
    /// </summary>
    static readonly int[] HitDelay = { 4, 6, 20, 20 };
    static readonly int[] AttackFrames = { 10, 14, 32, 32 };
    const int RageHitDelay = 30;
    const int RageAttackFrames = 50;

    const float PerfectMultiplier = 1.5f;

    const int BlockFrames = 24;
    const int StunFrames = 30;
    const int RageStunFrames = 45;
    const int HitFrames = 8;

    /// <summary>
    /// Rage gained by the attacker for a landed hit, by attack id, and by the defender for every hit taken or
    /// attack blocked. Rage attacks give none.
    /// </summary>
    static readonly float[] RageForHit = { 8.0f, 10.0f, 15.0f, 15.0f };
    const float RageForTakingHit = 10.0f;
    const float RageForBlock = 15.0f;
    #endregion

    //--------------------------------------------------------------
    enum State
    {
        Idle,
        Attack,
        Block,
        Hit,
        Stunned,
        Defeated,
        Victory
    }

    Hero _hero;
    int _heroIndex;
    ComboEffect _combo;
    List<ItemTemplate> _items = new List<ItemTemplate>();
    float _attackPower;
    float _defence;

    State _state = State.Idle;
    int _stateEndFrame;
    int _attackId = -1;
    bool _attackPerfect;
    int _hitFrame = -1;

    float _shownRage = -1.0f;
    float _shownHealth = -1.0f;

    Vector3 _homePosition;
    Vector3 _outPosition;
    float _introTimer = -1.0f;

    //--------------------------------------------------------------
    void Awake()
    {
        if (characterParent == null)
        {
            characterParent = transform;
        }
        _homePosition = characterParent.localPosition;
    }

    //--------------------------------------------------------------
    void Update()
    {
        // A move that has run its frames goes back to idle. Defeat and victory last until the scene ends.
        if (_state != State.Idle && _state != State.Defeated && _state != State.Victory && TimeLine.GlobalFrameNumber >= _stateEndFrame)
        {
            if (_state == State.Attack && _attackId > 3 && _hero != null)
            {
                _hero.IdleItems();
            }
            _state = State.Idle;
            _hitFrame = -1;
            PlayClip("Idle");
        }

        //----- Intro slide back to the home position
        if (_introTimer >= 0.0f)
        {
            _introTimer += Time.deltaTime;
            float t = introDuration > 0.0f ? Mathf.Clamp01(_introTimer / introDuration) : 1.0f;
            characterParent.localPosition = Vector3.Lerp(_outPosition, _homePosition, t);
            if (t >= 1.0f)
            {
                _introTimer = -1.0f;
            }
        }

        //----- The bars only change when the value does
        if (rageBarObj != null && Rage != _shownRage)
        {
            rageBarObj.SetRage(Rage);
            _shownRage = Rage;
        }
        if (hpBar != null && Health != _shownHealth)
        {
            hpBar.SetHealth(Health);
            _shownHealth = Health;
        }
    }

    //--------------------------------------------------------------
    public Hero GetHero()
    {
        return _hero;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Spawns the hero with its items and works out the fighter's stats: the hero's base values plus the items'
    /// values times the set bonus (x attack, y defence, z hp), as the fight-begin panel shows them. A set bonus that
    /// was never given (zero) is looked up for these items.
    /// </summary>
    public void SetCharacter(Hero aHero, List<ItemTemplate> aItems)
    {
        if (_hero != null)
        {
            Destroy(_hero.gameObject);
        }
        _items = new List<ItemTemplate>();
        if (aItems != null)
        {
            for (int i = 0; i < aItems.Count; i++)
            {
                if (aItems[i] != null)
                {
                    _items.Add(aItems[i]);
                }
            }
        }

        //----- Hero and items
        GameObject heroObject = Instantiate(aHero.gameObject);
        heroObject.transform.SetParent(characterParent, false);
        _hero = heroObject.GetComponent<Hero>();
        _heroIndex = GameData.GetInstance().allHeroes.IndexOf(aHero);
        _combo = heroObject.GetComponentInChildren<ComboEffect>(true);
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].itemObject == null)
            {
                continue;
            }
            ItemObject itemObject = Instantiate(_items[i].itemObject).GetComponent<ItemObject>();
            if (itemObject != null)
            {
                itemObject.template = _items[i];
                itemObject.PlaceOnHero(_hero);
                _hero.items.Add(itemObject);
            }
        }

        //----- Animation: the rig's Animation, or one on the hero when it has none
        Animation heroAnimation = heroObject.GetComponentInChildren<Animation>(true);
        if (heroAnimation == null)
        {
            heroAnimation = heroObject.AddComponent<Animation>();
        }
        _animation = heroAnimation.GetComponent<FighterAnimation>();
        if (_animation == null)
        {
            _animation = heroAnimation.gameObject.AddComponent<FighterAnimation>();
        }
        _animation.Setup(heroAnimation, fightClips);
        if (_animation.transform.FindChildTrans("Root_jnt") == null)
        {
            new GameObject("Root_jnt").transform.SetParent(_animation.transform, false);
        }

        //----- Stats
        Vector3 bonus = setBonus;
        if (bonus == Vector3.zero)
        {
            bonus = PlayFabHandler.instance != null && PlayFabHandler.instance.balancing != null ? PlayFabHandler.instance.balancing.GetSetBonus(_items, aHero.Id) : Vector3.one;
        }
        int attack = 0;
        int def = 0;
        int hp = 0;
        for (int i = 0; i < _items.Count; i++)
        {
            attack += _items[i].GetAttackValue();
            def += _items[i].GetDefenceValue();
            hp += _items[i].GetHpValue();
        }
        _attackPower = aHero.baseAttack + attack * bonus.x;
        _defence = aHero.baseDefence + def * bonus.y;
        // At least 1, so a hero without stats does not start the fight dead.
        maxHealth = Mathf.Max(1.0f, aHero.baseHp + hp * bonus.z);
        Health = maxHealth;
        Rage = 0.0f;

        _state = State.Idle;
        _hitFrame = -1;
        _attackId = -1;
        isAttacking = false;
        PlayClip("Idle");

        if (hpBar != null)
        {
            hpBar.SetMaxHealth(maxHealth);
        }
        if (rageBarObj != null)
        {
            rageBarObj.SetMaxRage(100.0f);
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Puts the hero aDistance pixels (100 per unit) off its side of the screen; PlayIntro slides it back.
    /// </summary>
    public void MoveCharacterSpritesOut(float aDistance)
    {
        _outPosition = _homePosition + new Vector3(side * aDistance / 100.0f, 0.0f, 0.0f);
        characterParent.localPosition = _outPosition;
        _introTimer = -1.0f;
    }

    public void PlayIntro()
    {
        _outPosition = characterParent.localPosition;
        _introTimer = 0.0f;
        PlayClip("Intro");
    }

    //--------------------------------------------------------------
    public void Defeated()
    {
        StopMove();
        _state = State.Defeated;
        PlayClip("Defeated");
    }

    public void Victory()
    {
        StopMove();
        _state = State.Victory;
        PlayClip("Victory");
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Starts an attack. It is refused while this fighter is down, stunned, reeling from a hit or already in an
    /// attack. A rage attack (id above 3) empties the rage on this side too, so the opponent's client agrees.
    /// </summary>
    public bool Attack(int aAttackId, bool aPerfect)
    {
        if (aAttackId < 0 || !CanAct() || _state == State.Hit || IsInAttack())
        {
            return false;
        }

        _state = State.Attack;
        _attackId = aAttackId;
        _attackPerfect = aPerfect;
        _hitFrame = TimeLine.GlobalFrameNumber + (aAttackId > 3 ? RageHitDelay : HitDelay[aAttackId]);
        _stateEndFrame = TimeLine.GlobalFrameNumber + (aAttackId > 3 ? RageAttackFrames : AttackFrames[aAttackId]);

        if (aAttackId > 3)
        {
            Rage = 0.0f;
            if (_hero != null)
            {
                _hero.ActivateItems();
            }
        }
        PlayClip(GetAttackClip(aAttackId));
        return true;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Raises the guard for BlockFrames frames. An attack in progress or a stun cannot be blocked out of.
    /// </summary>
    public bool Block()
    {
        if (!CanAct() || IsInAttack())
        {
            return false;
        }
        _state = State.Block;
        _stateEndFrame = TimeLine.GlobalFrameNumber + BlockFrames;
        PlayClip("Block");
        return true;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// This fighter's attack was blocked: the attack is cut off and the fighter is stunned, longer after a rage
    /// attack. The blocker gains rage.
    /// </summary>
    public bool Stunned(int aAttackId)
    {
        if (IsDown())
        {
            return false;
        }
        StopMove();
        _state = State.Stunned;
        _stateEndFrame = TimeLine.GlobalFrameNumber + (aAttackId > 3 ? RageStunFrames : StunFrames);
        PlayClip("Stunned");
        if (OtherPlayer != null)
        {
            OtherPlayer.AddRage(RageForBlock);
        }
        return true;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// The other fighter's attack aAttackId lands on this one. Nothing is taken while blocking or down. The damage
    /// is the move's base damage for the attacker's hero in the backend's table (attackBaseDamage: punch, kick, the
    /// two signs, rage) plus the attacker's attack power (times 1.5 for a perfect sign), lowered by this
    /// fighter's defence (100 / (100 + defence)) and by the DamageReductionList for the move's damage type against
    /// cloth. A hit cuts short a punch, kick or sign attack in progress, not a rage attack.
    /// </summary>
    public bool TakeDamage(int aAttackId, bool aPerfect)
    {
        if (IsDown() || _state == State.Block || aAttackId < 0)
        {
            return false;
        }

        float damage = OtherPlayer != null ? PlayFabHandler.instance.balancing.attackBaseDamage[Mathf.Min(aAttackId, 4)][OtherPlayer._heroIndex] + OtherPlayer._attackPower : 0.0f;
        if (aPerfect)
        {
            damage *= PerfectMultiplier;
        }
        damage *= 100.0f / (100.0f + Mathf.Max(_defence, 0.0f));

        DamageCalc.Damage hit = new DamageCalc.Damage();
        hit.damage = damage;
        hit.types.Add(GetDamageType(aAttackId));
        DamageCalc.Armour armour = new DamageCalc.Armour();
        armour.armour = _defence;
        armour.types.Add(DamageCalc.ArmourTypes.CLOTH);
        damage = Mathf.Max(1.0f, new DamageCalc().CalcDamage(hit, armour));

        Health -= damage;
        AddRage(RageForTakingHit);
        if (OtherPlayer != null && aAttackId <= 3)
        {
            OtherPlayer.AddRage(RageForHit[aAttackId]);
        }

        if (!(_state == State.Attack && _attackId > 3))
        {
            StopMove();
            _state = State.Hit;
            _stateEndFrame = TimeLine.GlobalFrameNumber + HitFrames;
            PlayClip("Hit");
        }

        //----- The stage shakes with the weight of the hit and slides away from the attacker
        Stage stage = InGameManager.instance != null ? InGameManager.instance.GetCurrentStage() : null;
        if (stage != null)
        {
            stage.AddShake(aAttackId > 3 ? 8.0f : (aAttackId > 1 ? 4.0f : 1.0f), 0.25f);
            stage.Move(new Vector3(side * 0.25f, 0.0f, 0.0f), 0.3f);
        }
        SoundManager.PlaySingleFire("Hit");
        return true;
    }

    //--------------------------------------------------------------
    public bool IsStunned()
    {
        return _state == State.Stunned && TimeLine.GlobalFrameNumber < _stateEndFrame;
    }

    public bool IsInAttack()
    {
        return _state == State.Attack && TimeLine.GlobalFrameNumber < _stateEndFrame;
    }

    /// <summary>
    /// An attack from one of the hero's signs or a rage attack, the ones the Ai tries to block.
    /// </summary>
    public bool IsInSpecialAttack()
    {
        return IsInAttack() && _attackId >= 2;
    }

    public bool IsBlocking()
    {
        return _state == State.Block && TimeLine.GlobalFrameNumber < _stateEndFrame;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Gives the attack whose hit falls on aFrame or earlier once, and false when none is due.
    /// </summary>
    public bool GetDueHit(int aFrame, out int aAttackId, out bool aPerfect)
    {
        aAttackId = _attackId;
        aPerfect = _attackPerfect;
        if (_hitFrame == -1 || aFrame < _hitFrame || _state != State.Attack)
        {
            return false;
        }
        _hitFrame = -1;
        return true;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// The rage attack of the equipped weapon, found by the weapon's id; a weapon that names none of them, or no
    /// weapon, gives the staff attack (4).
    /// </summary>
    public int GetAttackIDFromEquipedItem()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].type != ItemTemplate.ItemType.Weapon || string.IsNullOrEmpty(_items[i].Id))
            {
                continue;
            }
            string id = _items[i].Id.ToLowerInvariant();
            if (id.Contains("bambo") || id.Contains("staff"))
                return (int)AnimationEventEnum.Attack4_BamboStick;
            if (id.Contains("samurai") || id.Contains("katana"))
                return (int)AnimationEventEnum.Attack5_Samurai;
            if (id.Contains("sword") || id.Contains("shield") || id.Contains("sheild"))
                return (int)AnimationEventEnum.Attack6_SwordAndSheild;
            if (id.Contains("dagger") || id.Contains("knife"))
                return (int)AnimationEventEnum.Attack7_Dagger;
            if (id.Contains("blackstick"))
                return (int)AnimationEventEnum.Attack8_BlackSticks;
            if (id.Contains("billy") || id.Contains("stick"))
                return (int)AnimationEventEnum.Attack9_BillyStick;
            if (id.Contains("uzi"))
                return (int)AnimationEventEnum.Attack10_Uzi;
            if (id.Contains("revolver") || id.Contains("gun"))
                return (int)AnimationEventEnum.Attack11_Revolver;
        }
        return (int)AnimationEventEnum.Attack4_BamboStick;
    }

    //--------------------------------------------------------------
    public void AddRage(float aValue)
    {
        if (IsDown())
        {
            return;
        }
        Rage = Mathf.Clamp(Rage + aValue, 0.0f, 100.0f);
    }

    bool IsDown()
    {
        return _state == State.Defeated || _state == State.Victory || Health <= 0.0f;
    }

    bool CanAct()
    {
        return !IsDown() && !IsStunned();
    }

    void PlayClip(string aClip)
    {
        if (_animation != null)
        {
            _animation.CrossFade(aClip);
            // The combo's effects and weapons run while its clip plays; it switches itself off after.
            if (_combo != null && _combo.ComboAnimation.name == aClip)
            {
                _combo.gameObject.SetActive(true);
            }
        }
    }

    void StopMove()
    {
        if (_state == State.Attack && _attackId > 3 && _hero != null)
        {
            _hero.IdleItems();
        }
        _hitFrame = -1;
        isAttacking = false;
        _state = State.Idle;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// Clip names: the punch and kick, the two sign combos, and the rage attacks named like their event.
    /// </summary>
    static string GetAttackClip(int aAttackId)
    {
        switch (aAttackId)
        {
            case 0: return "Punch";
            case 1: return "Kick";
            case 2: return "Special01_Combo";
            case 3: return "Special02_Combo";
        }
        return ((AnimationEventEnum)aAttackId).ToString();
    }

    static DamageCalc.DamageTypes GetDamageType(int aAttackId)
    {
        switch ((AnimationEventEnum)aAttackId)
        {
            case AnimationEventEnum.Attack2:
            case AnimationEventEnum.Attack3:
            case AnimationEventEnum.Attack5_Samurai:
            case AnimationEventEnum.Attack6_SwordAndSheild:
                return DamageCalc.DamageTypes.SLASH;
            case AnimationEventEnum.Attack7_Dagger:
            case AnimationEventEnum.Attack10_Uzi:
            case AnimationEventEnum.Attack11_Revolver:
                return DamageCalc.DamageTypes.PIRCE;
        }
        return DamageCalc.DamageTypes.BLUNT;
    }
}
