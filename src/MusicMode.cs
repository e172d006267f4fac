/// <summary>
/// Two music mode enums; menu is 1 and game is 2 in both, while 0 differs.
/// </summary>
public enum MusicModeOld
{
    dontchange  = 0,
    menu        = 1,
    game        = 2
}

public enum MusicMode
{
    unknown     = 0,
    none        = unknown,
    menu        = 1,
    game        = 2
}
