/// <summary>
/// Timer listener: long Duration and StartTimestamp, float progress updates, and an end callback.
/// </summary>
public interface ITimerListener
{
    long Duration { get; }

    long StartTimestamp { get; set; }

    void UpdateProgress(float progression);

    void OnTimerEnded();
}
