// Stand-in of UnityEngine.ForceMode for running the game without the engine (Unity's values).
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }
}
