using UnityEngine;

public class Globals : MonoBehaviour
{
    public static int targetFramerate = 60;
    public static bool appInit = true;                                                          // handles initial resource loading and delegates new app state
    public static AppState appState = AppState.unknown;
    public static float fixedFrameTime = .02f;
    public static string currentLoadedScene = string.Empty;                                                            // last scene that was loaded
    public static int lastFinishedLevel = 0;                                                    // levels don't have save states.
    public static int highestFinishedLevel = 0;                                                 // levels don't have save states.

    public static float soundFactorRollBallFloor = 1f;
    public static float soundFactorRollBallPipe = .5f;

    public static int livesSpentPerCheckpoint;

    //================================================================
    // GAME SPECIFIC VARS

    public static int levelsCount = 54;                                                          // total amount of levels
    public static int arenaCount = 9;                                                          // total amount of arenas

    public static bool initialResourceLoading = true;

    //================================================================
    // VERSION

    public static string applicationVersion = "0.0.1";

    //================================================================
    // APP BACKGROUND REASON

    public static AppBackgroundReason appBackgroundReason = AppBackgroundReason.Unknown;

    //================================================================
    // COLORS

    public static Color colorWildcard = new Color(.5137255f, .8627451f, .63529414f);   // mint
}
