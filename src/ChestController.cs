using UnityEngine;

/// <summary>
/// A chest on the main screen or in a reward panel. The ChestType order is data: the per-chest tables
/// (CombinedChestDropInfo.raritys, chestUnlockSeconds, the reward panels' prefab lists) are indexed by it.
/// </summary>
public class ChestController : MonoBehaviour
{
    public enum ChestType { None = -1, Wood, Silver, Gold, Magic, SuperMagic, Legendary, DailyGift, TOTAL, Wooden = Wood, Count = TOTAL }

    public ChestType chestType;
    public int chestLevel;
    // Shown while the chest is ready to be opened.
    public GameObject fullEffect;

    public int secondsToUnlock { get { return PlayFabHandler.instance.balancing.GetChestDuration(chestType); } }

    public void EnableCharging()
    {
        fullEffect.SetActive(false);
    }

    public void EnableFull()
    {
        fullEffect.SetActive(true);
    }

    public void Shake()
    {
        iTween.ShakePosition(gameObject, new Vector3(10f, 10f, 0f), 0.5f);
    }

    /// <summary>
    /// Plays the opening animation and returns how long to wait for it.
    /// </summary>
    public float Open()
    {
        AnimationManager anim = GetComponent<AnimationManager>();
        return anim.PlayAnim(anim.GetAnimId("_open", false, false), 1f, 0f);
    }

    public BackendBalancing.Vector2I GetStackLimits(ItemTemplate.ItemDropRate rarity)
    {
        return PlayFabHandler.instance.balancing.combinedChestDropInfo.GetDropSize(rarity, this);
    }
}
