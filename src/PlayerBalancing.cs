/// <summary>
/// Player level settings kept on GameData; the level tables themselves come from the backend balancing.
/// </summary>
[System.Serializable]
public class PlayerBalancing
{
}
