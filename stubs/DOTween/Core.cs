// Stand-in of DOTween's DG.Tweening.Core (getter/setter delegates and the updating component) for running the game without the engine.
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Lives on the hidden "[DOTween]" GameObject and advances every tween each frame on unscaled time.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.ManagerUpdate(Time.unscaledDeltaTime);
        }
    }
}
