/// <summary>
/// Immutable pair of an animation's start time and duration, fixed in the constructor and exposed
/// read-only.
/// </summary>
public struct AnimationTimeInfo
{
    private readonly float _startTime;
    private readonly float _duration;

    public AnimationTimeInfo(float startTime, float duration)
    {
        _startTime = startTime;
        _duration = duration;
    }

    public float StartTime { get { return _startTime; } }

    public float Duration { get { return _duration; } }
}
