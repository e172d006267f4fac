// Stand-in of DOTween's Transform shortcuts and DOKill for running the game without the engine.
// Each shortcut reads its start value when the tween starts (after the delay).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Shortcut(DOTween.To(() => target.position, v => target.position = v, endValue, duration), target, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut(DOTween.To(() => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration), target, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut(DOTween.To(() => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration), target, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Shortcut(DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration), target, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Shortcut(DOTween.To(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration), target, snapping);
        }

        /// <summary>Rotates to the end euler angles the short way on each axis (relative: adds the angles).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // This stub takes no RotateMode argument and always turns each axis the shortest way,
            // which matches only DOTween's default RotateMode.Fast.
            Tweener t = DOTween.To(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
            ((ValueTweener<Vector3>)t).adjustEnd = (s, e) => new Vector3(s.x + Mathf.DeltaAngle(s.x, e.x), s.y + Mathf.DeltaAngle(s.y, e.y), s.z + Mathf.DeltaAngle(s.z, e.z));
            return Shortcut(t, target, false);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcut(DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration), target, false);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Shortcut(DOTween.To(() => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration), target, false);
        }

        /// <summary>Kills the running tweens whose target is this component (not those inside sequences); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillByTarget(target, complete);
        }

        internal static Tweener Shortcut(Tweener t, object target, bool snapping)
        {
            t.target = target;
            if (snapping)
            {
                if (t is ValueTweener<float>) ((ValueTweener<float>)t).snapping = true;
                else if (t is ValueTweener<Vector2>) ((ValueTweener<Vector2>)t).snapping = true;
                else if (t is ValueTweener<Vector3>) ((ValueTweener<Vector3>)t).snapping = true;
            }
            return t;
        }
    }
}
