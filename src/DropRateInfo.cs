/// <summary>
/// Base weight of one rarity in the reward draw, plus the boost for items the player has few of.
/// </summary>
[System.Serializable]
public class DropRateInfo
{
    public ItemTemplate.ItemDropRate dropKind;
    public float dropRate;
    public float boostLowCount;
    public float maxBoost;
}
