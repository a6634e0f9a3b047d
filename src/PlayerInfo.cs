/// <summary>
/// Holds a shared static item loot price, 20 unless changed.
/// </summary>
public class PlayerInfo
{
    public static int ItemLootPrice = 20;
}
