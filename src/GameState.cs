/// <summary>
/// Game states in numeric bands: spawn decisions 1–2, level loading 11–12, play and spawning 21–28;
/// the default value 0 matches none.
/// </summary>
public enum GameState 
{
    NoGame = -1,
    CanceledSpawn = 1,
    WillSpawn = 2,
    LevelLoading = 11,
    LevelReady = 12,
    Playing = 21,
    ReadyToStart = 22,
    ReadyToContinue = 23, 
    Paused = 24,
    Finished = 25,
    SpawningForStart = 26,
    SpawningForRestart = 27,
    SpawningForReset = 28,
}
