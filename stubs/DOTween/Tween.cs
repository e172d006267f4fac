// Stand-in of DOTween's Tween and Tweener for running the game without the engine.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Base of tweeners and sequences. Time runs as: delay, then loops of duration each.</summary>
    public abstract class Tween
    {
        /// <summary>The object the tween animates (set by the shortcuts; used by DOKill).</summary>
        public object target;

        internal float duration, delay, elapsedDelay, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal bool isRelative, autoKill = true;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal Sequence sequenceParent;
        internal bool active = true, isPlaying = true, delayComplete, startupDone, playedOnce, isComplete;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        /// <summary>Duration with or without loops (infinite loops give +Infinity).</summary>
        public float Duration(bool includeLoops = true)
        {
            return includeLoops ? FullDuration : duration;
        }

        /// <summary>Kills the tween (optionally completing it first). Ignored for a tween inside a sequence.</summary>
        public void Kill(bool complete = false)
        {
            if (!active || sequenceParent != null) return;
            if (complete && loops >= 0)
            {
                delayComplete = true;
                DOTween.Guarded(this, () => GotoElapsed(FullDuration, true));
            }
            Deactivate();
        }

        /// <summary>Resumes a paused tween (no effect on a completed one: use Restart).</summary>
        public void Play()
        {
            if (active && sequenceParent == null && !isComplete) isPlaying = true;
        }

        public void Pause()
        {
            if (active && sequenceParent == null) isPlaying = false;
        }

        /// <summary>Rewinds to the start values and plays again (after the delay, OnStart fires again).</summary>
        public void Restart(bool includeDelay = true)
        {
            if (!active || sequenceParent != null) return;
            DOTween.Guarded(this, Rewind);
            if (!active) return;
            elapsed = 0;
            isComplete = false;
            playedOnce = false;
            if (includeDelay) { delayComplete = false; elapsedDelay = 0; }
            isPlaying = true;
        }

        internal virtual void Deactivate()
        {
            active = false;
            isPlaying = false;
        }

        /// <summary>One manager update of a top-level tween: the delay first, then the tween itself.</summary>
        internal void Advance(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                delayComplete = true;
            }
            GotoElapsed(elapsed + dt, true);
        }

        /// <summary>Moves to the given elapsed time (loops included): startup and OnStart the first time,
        /// then the values, OnUpdate, and OnComplete when the end is reached going forward.</summary>
        internal void GotoElapsed(float e, bool forward)
        {
            if (!startupDone) { Startup(); startupDone = true; }
            if (!playedOnce)
            {
                playedOnce = true;
                DOTween.Fire(onStart);
                if (!active) return;
            }
            bool atEnd = loops >= 0 && e >= FullDuration;
            if (atEnd) e = FullDuration;
            if (e < 0) e = 0;
            elapsed = e;
            if (!atEnd) isComplete = false;
            Render(e);
            if (!active) return;
            DOTween.Fire(onUpdate);
            if (!active || !atEnd || !forward || isComplete) return;
            isComplete = true;
            if (sequenceParent == null) isPlaying = false;
            DOTween.Fire(onComplete);
            if (autoKill && sequenceParent == null) Deactivate();
        }

        /// <summary>Position inside the current loop (Yoyo odd loops run backwards) and the loop index.</summary>
        internal float LoopPosition(float e, out int loop)
        {
            int lastLoop = loops < 0 ? int.MaxValue : Math.Max(loops, 1) - 1;
            float pos;
            if (duration <= 0)
            {
                loop = loops < 0 ? 0 : lastLoop;
                pos = 0;
            }
            else
            {
                loop = (int)Math.Min(Math.Floor(e / duration), lastLoop);
                pos = Math.Min(e - loop * duration, duration);
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = duration - pos;
            return pos;
        }

        internal abstract void Startup();
        internal abstract void Render(float e);
        /// <summary>Back to the values at time 0 (only if started).</summary>
        internal abstract void Rewind();
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            easeType = DOTween.defaultEaseType;
        }

        internal override void Render(float e)
        {
            int loop;
            float pos = LoopPosition(e, out loop);
            float u = duration > 0 ? pos / duration : (loopType == LoopType.Yoyo && loop % 2 == 1 ? 0f : 1f);
            Apply(Easing.Evaluate(easeType, u), loopType == LoopType.Incremental ? loop : 0);
        }

        internal override void Rewind()
        {
            if (startupDone) Apply(0, 0);
        }

        /// <summary>Sets the value for the eased progress k, plus increments whole changes (Incremental loops).</summary>
        internal abstract void Apply(float k, int increments);

        internal static T Call<T>(DOGetter<T> getter)
        {
            if (!DOTween.useSafeMode) return getter();
            try { return getter(); }
            catch (Exception) { throw new TargetMissingException(); }
        }

        internal static void Call<T>(DOSetter<T> setter, T value)
        {
            if (!DOTween.useSafeMode) { setter(value); return; }
            try { setter(value); }
            catch (Exception) { throw new TargetMissingException(); }
        }
    }

    /// <summary>Tweener from the value read at startup to an end value (relative: start + end).</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endArg;
        readonly Func<T, T, T> add;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T> round;
        internal bool snapping;
        /// <summary>Optional fix of the absolute end value from the start (e.g. shortest rotation).</summary>
        internal Func<T, T, T> adjustEnd;
        T start, end;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, T> add, Func<T, T, float, T> lerp, Func<T, T> round)
        {
            this.getter = getter;
            this.setter = setter;
            endArg = endValue;
            this.duration = duration;
            this.add = add;
            this.lerp = lerp;
            this.round = round;
        }

        internal override void Startup()
        {
            start = Call(getter);
            if (isRelative) end = add(start, endArg);
            else end = adjustEnd != null ? adjustEnd(start, endArg) : endArg;
        }

        internal override void Apply(float k, int increments)
        {
            T v = lerp(start, end, increments + k);
            Call(setter, snapping ? round(v) : v);
        }
    }

    /// <summary>DOTween.Punch: decaying swings along a direction, back to the start value.</summary>
    internal sealed class PunchTweener : Tweener
    {
        readonly DOGetter<Vector3> getter;
        readonly DOSetter<Vector3> setter;
        readonly Vector3 direction;
        readonly int vibrato;
        readonly float elasticity;
        Vector3 start;

        internal PunchTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato, float elasticity)
        {
            this.getter = getter;
            this.setter = setter;
            this.direction = direction;
            this.duration = duration;
            this.vibrato = Math.Max(vibrato, 1);
            this.elasticity = elasticity;
        }

        internal override void Startup()
        {
            start = Call(getter);
        }

        internal override void Apply(float k, int increments)
        {
            float swing = (float)Math.Sin(k * vibrato * Math.PI);
            if (swing < 0) swing *= elasticity;
            Call(setter, start + direction * (swing * (1f - k)));
        }
    }
}
