// Stand-in of UnityEngine.EventSystems.UIBehaviour for running the game without the engine: base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
