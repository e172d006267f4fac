/// <summary>
/// Rolling modes; previousMode is 0, so it is the default value.
/// </summary>
public enum RollingMode
{
    previousMode = 0,
    floor = 1,
    pipe = 2,
}
