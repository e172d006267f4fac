/// <summary>
/// Horizontal camera follow modes numbered 0 to 2; normal is the default value.
/// </summary>
public enum CameraHorizontalFollowMode
{
    normal = 0,
    fix = 1,
    slow = 2
}
