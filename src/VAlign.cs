/// <summary>
/// Vertical alignment numbered bottom 0 up to top 2, reversing the declared order.
/// </summary>
public enum VAlign
{
    top = 2,
    center = 1,
    bottom = 0,
}
