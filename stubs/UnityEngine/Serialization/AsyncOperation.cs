// Stand-in of UnityEngine.AsyncOperation and ResourceRequest for running the game without the engine: the work is done at once, isDone turns true one frame later.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly int startFrame = Time.frameCount;

        public bool isDone => Time.frameCount > startFrame;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }
}
