using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands a finished stroke to the point-cloud recognizer, which InGameManager.SetupSigns loads with the selected
/// hero's sign templates only. The hero's first sign (currentSigns[0]) is the attack Attack2, its second Attack3;
/// while the special sign is on, either sign is the rage attack of the equipped weapon instead.
/// </summary>
public class PointCloudGestureSample : MonoBehaviour
{
    public List<string> currentSigns = new List<string>();

    /// <summary>
    /// The recognizer's score (0 to 1) a stroke needs to count as a sign, and to count as a perfect one.
    /// </summary>
    public float minScore = 0.55f;
    public float perfectScore = 0.9f;

    //--------------------------------------------------------------
    /// <summary>
    /// True when the stroke is one of the hero's signs, whether or not the fight took the attack (during the
    /// first tutorial steps only the taught swipes count); false leaves the stroke to the swipes.
    /// </summary>
    public bool HandleStroke(List<Vector2> aStroke, bool aSpecialSignOn)
    {
        InGameManager manager = InGameManager.instance;
        if (manager == null || manager.pcr == null)
        {
            return false;
        }

        float score;
        string sign = manager.pcr.Recognize(aStroke, out score);
        if (sign == null || score < minScore)
        {
            return false;
        }
        int signIndex = currentSigns.IndexOf(sign);
        if (signIndex < 0 || signIndex > 1)
        {
            return false;
        }

        if (!manager.AllowAttack(Symbol.SymbolType.Z))
        {
            return true;
        }
        int attack = signIndex == 0 ? (int)AnimationEventEnum.Attack2 : (int)AnimationEventEnum.Attack3;
        if (aSpecialSignOn)
        {
            attack = manager.Players[(int)NetworkType.LOCAL].GetAttackIDFromEquipedItem();
        }
        manager.AddAttackToTimeline(NetworkType.LOCAL, attack, score >= perfectScore);
        return true;
    }
}
