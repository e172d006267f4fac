/// <summary>
/// Six alignment options, implicitly numbered in declared order from None 0 to RightOut 5.
/// </summary>
public enum BoxAlignment
{
    None,
    LeftOut,
    LeftIn,
    Center,
    RightIn,
    RightOut
}
