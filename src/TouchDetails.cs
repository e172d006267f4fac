/*
 * Holds one touch sample: its current point and time, the point and time where its touch began,
 * and its phase, which defaults to unknown.
 */
using UnityEngine;

public class TouchDetails
{
    public Vector2 point;
    public float time;

    public Vector2 startPoint;
    public float startTime;
    public Utils.TouchState phase;

    public TouchDetails(Vector2 point_, float time_, Vector2 startPoint_, float startTime_, Utils.TouchState phase_ = Utils.TouchState.unknown)
    {
        this.point = point_;
        this.time = time_;
        this.startPoint = startPoint_;
        this.startTime = startTime_;
        this.phase = phase_;
    }
}
