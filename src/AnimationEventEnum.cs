/// <summary>
/// Animation event kinds: twelve numbered Attack entries, then Block and Stun.
/// </summary>
public enum AnimationEventEnum
{
    Attack0,
    Attack1,
    Attack2,
    Attack3,
    Attack4_BamboStick,
    Attack5_Samurai,
    Attack6_SwordAndSheild,
    Attack7_Dagger,
    Attack8_BlackSticks,
    Attack9_BillyStick,
    Attack10_Uzi,
    Attack11_Revolver,
    Block,
    Stun
}
