// Stand-in of DOTween's enums, callback delegate and ease formulas for running the game without the engine.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases src uses (standard Penner formulas). DOTween's default ease is OutQuad.</summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InCubic, OutCubic }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    internal static class Easing
    {
        /// <summary>Eased value of the normalised time t (0..1).</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            const float halfPi = (float)(Math.PI / 2);
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * halfPi);
                case Ease.OutSine: return (float)Math.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                default: return t;
            }
        }
    }
}
