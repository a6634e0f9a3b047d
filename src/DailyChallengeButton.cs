using UnityEngine;
using TMPro;

/// <summary>
/// The daily challenge button: the wins so far out of ten, or the time until a new challenge can start.
/// </summary>
public class DailyChallengeButton : MonoBehaviour
{
    public TextMeshProUGUI progressText;

    void Update()
    {
        UpdateContent();
    }

    public void UpdateContent()
    {
        BackendBalancing.DailyChallenge challenge = GameData.GetInstance().playerData.dailyChallenge;
        bool waiting = challenge.matchesWon == 0 && !challenge.isChallengeReady;
        progressText.text = waiting ? challenge.timeToNextReady.GetXhXminText() : challenge.matchesWon + "/10";
    }
}
