// Stand-in of DOTween's chainable settings for running the game without the engine: generic, so a chain keeps its type.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.easeType = ease;
            return t;
        }

        /// <summary>Seconds before the tween starts (OnStart fires after it). In a sequence it becomes an offset.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.startupDone && t.sequenceParent == null) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.sequenceParent == null) t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.sequenceParent == null) t.loopType = loopType;
            return SetLoops(t, loops);
        }

        /// <summary>The end value is added to the start value captured when the tween starts.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !t.startupDone) t.isRelative = isRelative;
            return t;
        }

        /// <summary>With false the finished tween stays alive (paused at the end) until killed or restarted.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null && t.sequenceParent == null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }
    }
}
