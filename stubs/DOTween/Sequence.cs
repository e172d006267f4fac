// Stand-in of DOTween's Sequence for running the game without the engine.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>Tweens, intervals and callbacks placed on one timeline. Nested tweens are driven by the
    /// sequence only (their delay becomes an offset, infinite loops become 1, they are never auto-killed).</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;        // callback: fired in the current pass
            internal float last = -1;   // tween: local time last rendered
        }

        readonly List<Item> items = new List<Item>();
        float lastInsertTime;
        int lastLoop;
        float lastPos;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Join(Tween t) { return Insert(lastInsertTime, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            // A null, inactive, already nested or already started tween is skipped silently here,
            // while DOTween logs a warning when it is asked to insert an inactive or nested tween.
            if (t == null || t == this || !t.active || t.sequenceParent != null || t.startupDone) return this;
            atPosition += t.delay;
            t.delay = t.elapsedDelay = 0;
            t.delayComplete = true;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            t.isPlaying = false;
            t.sequenceParent = this;
            lastInsertTime = atPosition;
            Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback == null) return this;
            lastInsertTime = duration;
            Add(new Item { at = duration, callback = callback });
            return this;
        }

        /// <summary>Keeps the items in time order (ties in insertion order).</summary>
        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item it in items) if (it.tween != null) it.tween.Deactivate();
        }

        internal override void Startup() { }

        internal override void Render(float e)
        {
            int loop;
            float pos = Eased(LoopPosition(e, out loop));
            while (lastLoop < loop && active)
            {
                // Finish the current loop, then start the next one.
                Move(loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : duration);
                lastLoop++;
                if (loopType != LoopType.Yoyo) Rewind();
            }
            lastLoop = loop;
            if (active) Move(pos);
        }

        float Eased(float pos)
        {
            return duration > 0 ? Easing.Evaluate(easeType, pos / duration) * duration : pos;
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item it = items[i];
                it.fired = false;
                if (it.tween == null || !it.tween.startupDone) continue;
                it.tween.Rewind();
                it.tween.elapsed = 0;
                it.tween.isComplete = false;
                it.last = 0;
            }
            lastPos = 0;
        }

        /// <summary>Moves the playhead from lastPos to pos, touching the items in time order (reverse order backwards).</summary>
        void Move(float pos)
        {
            bool forward = pos >= lastPos;
            lastPos = pos;
            for (int n = 0; n < items.Count && active; n++)
            {
                Item it = items[forward ? n : items.Count - 1 - n];
                if (it.callback != null)
                {
                    bool cross = forward ? !it.fired && pos >= it.at : it.fired && pos <= it.at;
                    if (!cross) continue;
                    it.fired = forward;
                    DOTween.Fire(it.callback);
                    continue;
                }
                Tween t = it.tween;
                if (!t.active || (!t.startupDone && (!forward || pos < it.at))) continue;
                if (DOTween.IsTargetDestroyed(t)) continue;
                float local = Math.Max(0, Math.Min(pos - it.at, t.FullDuration));
                if (local == it.last) continue;
                it.last = local;
                try { t.GotoElapsed(local, forward); }
                catch (TargetMissingException) { t.Deactivate(); }
            }
        }
    }
}
