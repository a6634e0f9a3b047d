using UnityEngine;
using TMPro;

/// <summary>
/// The daily challenge button: the wins so far out of ten, or the time until a new challenge can start.
/// </summary>
public class DailyChallengeButton : MonoBehaviour
{
    public TextMeshProUGUI progressText;

    // Refreshed once a second, like the other timer buttons, so a claim or a new day shows without a tap.
    void OnEnable()
    {
        InvokeRepeating("UpdateContent", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    public void UpdateContent()
    {
        BackendBalancing.DailyChallenge challenge = GameData.GetInstance().playerData.dailyChallenge;
        bool waiting = challenge.matchesWon == 0 && !challenge.isChallengeReady;
        progressText.text = waiting ? challenge.timeToNextReady.GetXhXminText() : challenge.matchesWon + "/10";
    }
}
