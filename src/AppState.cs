public enum AppState
{
    unknown = -1,
    init = 0,
    loading = 1,
    menu = 11,
    game = 21
}
