/// <summary>
/// Game modes; Unknown is -1, so the default value 0 matches no member.
/// </summary>
public enum GameMode 
{
    Unknown = -1,
    Normal = 1,
    NormalWildcard = 2,
}
