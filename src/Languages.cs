/// <summary>
/// Supported languages; none is -1, and the default value 0 matches no member.
/// </summary>
public enum Languages 
{
    none = -1,
    english = 1,
    chinese = 2,
}
