using UnityEngine;

/// <summary>
/// Elo rating update used for trophies.
/// </summary>
public static class EloRating
{
    const float K = 32f;

    /// <summary>
    /// Returns the new rating after one match against the opponent.
    /// </summary>
    public static int UpdateScores(int rating, int opponentRating, bool won)
    {
        float expected = 1f / (1f + Mathf.Pow(10f, (opponentRating - rating) / 400f));
        return rating + Mathf.RoundToInt(K * ((won ? 1f : 0f) - expected));
    }
}
