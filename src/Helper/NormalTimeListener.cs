/*
 * Turns timer service callbacks into two public delegates: StartSub stores a duration and
 * registers with the shared service, which sets the start time and then drives UpdateProgress and
 * OnTimerEnded; unassigned delegates are skipped.
 */
using System;

public class NormalTimeListener : ITimerListener
{
    public void StartSub(long duration)
    {
        this.Duration = duration;
        TimerService.Instance?.Sub(this);
    }

    public void UnSub()
    {
        TimerService.Instance?.Unsub(this);
    }

    #region ITimer

    public long Duration { get; set; }
    public long StartTimestamp { get; set; }

    public void OnTimerEnded()
    {
        EndListener?.Invoke();
    }

    public void UpdateProgress(float progression)
    {
        // The value passed on is the time still left, not the time spent: progression 0.25 with
        // Duration 1000 gives 750.
        long elapsed = (long) ((1 - progression) * this.Duration);
        UpdateProgressListener?.Invoke(progression,elapsed);
    }

    #endregion

    public System.Action<float, long> UpdateProgressListener;
    public System.Action EndListener;
}
