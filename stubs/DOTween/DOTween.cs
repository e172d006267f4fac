// Stand-in of DOTween's DOTween class and tween manager for running the game without the engine:
// tweens auto-play, are advanced by the "[DOTween]" GameObject every frame on unscaled time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Safe mode (DOTween's default): a tween whose getter/setter throws is killed silently,
        /// and an exception inside a tween callback is logged as a warning instead of thrown.</summary>
        public static bool useSafeMode = true;
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;

        internal const Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
            EnsureComponent();
        }

        /// <summary>No effect in the stand-in (lists grow as needed).</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b) => a + b, (a, b, k) => a + (b - a) * k, v => (float)Math.Round(v)));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new ValueTweener<Vector2>(getter, setter, endValue, duration, (a, b) => a + b, (a, b, k) => a + (b - a) * k,
                v => new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y))));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b) => a + b, (a, b, k) => a + (b - a) * k,
                v => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z))));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new ValueTweener<Color>(getter, setter, endValue, duration, (a, b) => a + b, (a, b, k) => a + (b - a) * k, v => v));
        }

        /// <summary>Virtual tween: calls setter with a float going from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        /// <summary>Shakes the value along direction and returns to the start (vibrato half-swings, decaying;
        /// elasticity scales the backward swings).</summary>
        public static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Add(new PunchTweener(getter, setter, direction, duration, vibrato, elasticity));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        // ---- manager ----

        static T Add<T>(T t) where T : Tween
        {
            EnsureComponent();
            tweens.Add(t);
            return t;
        }

        /// <summary>Creates the "[DOTween]" object when missing. If it was destroyed (Engine.Reset), the tweens
        /// that belonged to it are dropped.</summary>
        static void EnsureComponent()
        {
            if (component != null) return;
            foreach (Tween t in tweens) t.Deactivate();
            tweens.Clear();
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            component = go.AddComponent<DOTweenComponent>();
        }

        internal static void ManagerUpdate(float dt)
        {
            // Tweens created during this update (e.g. in callbacks) start on the next one.
            Tween[] current = tweens.ToArray();
            foreach (Tween t in current)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (IsTargetDestroyed(t)) { t.Deactivate(); continue; }
                if (!t.isPlaying) continue;
                Guarded(t, () => t.Advance(dt));
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        /// <summary>Runs an operation on a tween; in safe mode a missing target kills the tween silently.</summary>
        internal static void Guarded(Tween t, Action action)
        {
            try { action(); }
            catch (TargetMissingException) { t.Deactivate(); }
        }

        internal static bool IsTargetDestroyed(Tween t)
        {
            UnityEngine.Object o = t.target as UnityEngine.Object;
            return (object)o != null && o == null;
        }

        /// <summary>Kills the running top-level tweens with the given target; returns how many.</summary>
        internal static int KillByTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null || !ReferenceEquals(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            if (!useSafeMode) { callback(); return; }
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }
    }

    /// <summary>Thrown (in safe mode) when a tween's getter or setter fails, e.g. on a destroyed target.</summary>
    internal sealed class TargetMissingException : Exception { }
}
