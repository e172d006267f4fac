/// <summary>
/// Horizontal alignment numbered 0 to 2 from left to right; left is the default.
/// </summary>
public enum HAlign
{
    left    = 0,
    center  = 1,
    right   = 2,
}
