/// <summary>
/// Level sources, scene 1 or prefab 2; the default value 0 matches neither.
/// </summary>
public enum LevelType
{
    scene = 1,
    prefab = 2,
}
