/*
 * Fills one leaderboard row with rank, name and trophy text, tints the name with the given color,
 * then makes the row visible.
 */
using TMPro;
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
    public TextMeshProUGUI trophyText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI rankText;

    public void Setup(string rank, string name, string trophy, Color nameTextColor)
    {
        this.rankText.text = rank;
        this.nameText.text = name.AddColor(nameTextColor);
        this.trophyText.text = trophy;
        this.gameObject.SetActive(true);
    }
}
