/// <summary>
/// Defines one level load state, undefined, equal to the default value 0.
/// </summary>
public enum LevelLoadStates
{
    undefined = 0,
}
