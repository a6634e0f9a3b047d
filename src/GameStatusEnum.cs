/// <summary>
/// Game states; MainActivity builds stroke effects only while the status is InProgress.
/// </summary>
public enum GameStatusEnum
{
    Victory,
    Defeated,
    InProgress,
    PreGame,

}
