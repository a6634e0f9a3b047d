/// <summary>
/// Holds an animation event with its owner string (empty, never null, by default), two per-player
/// validation flags and a perfect flag.
/// </summary>
public class FrameEvent
{
    public AnimationEventEnum AnimationEvent;
    public string PlayerOwner = string.Empty;
    public bool Player1Validated;
    public bool Player2Validated;
    public bool wasPerfect;
}
