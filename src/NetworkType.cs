/// <summary>
/// Which side of the fight a call is for. The value is also the index into InGameManager.Players, so LOCAL must
/// stay 0 and Opponent 1.
/// </summary>
public enum NetworkType
{
    LOCAL,
    Opponent
}
