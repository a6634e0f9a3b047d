/*
 * Unity component holding inspector-set data for one arena: identifiers, a trophy unlock
 * threshold, sign and icon sprites, a background object, heroes it unlocks and a reward count; it
 * runs no per-frame logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arena : MonoBehaviour {
    public string id;
    public string ArenaName;
    public int unlockedAtTrophie;
    public Sprite signIcon;

    public Sprite signInf;
    public Sprite signTriangle;
    public Sprite signTime;
    public Sprite signCircle;
    public Sprite signSquare;
    public Sprite signW;
    public Sprite signZn;
    public Sprite signZi;
    public Sprite icon;
    public GameObject backGround;
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<Hero> unlocksHeroes = new List<Hero>();
    [Tooltip("Determines reward samples for this arena")]
    public int rewardCounts = 1;
    /// <summary>
    /// Start and Update are empty, so this component changes nothing at runtime.
    /// </summary>
    void Start() { 
    
    }

    // Update is called once per frame
    void Update() {
        
    }
}
