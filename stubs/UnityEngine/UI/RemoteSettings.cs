// Stand-in of UnityEngine.RemoteSettings for running the game without the engine: no remote values, every key answers its default.
namespace UnityEngine
{
    public static class RemoteSettings
    {
        public static string GetString(string key, string defaultValue = "") { return defaultValue; }
    }
}
