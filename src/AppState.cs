/// <summary>
/// Application states; init, none, uninitialized and bootScene all share value 0.
/// </summary>
public enum AppState
{
    unknown = -1,
    init = 0,
    none = init,
    uninitialized = init,
    bootScene = init,
    loading = 1,
    menu = 11,
    game = 21
}
