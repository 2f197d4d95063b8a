/*
 * Holds a value with the time it was cached, a lifetime and a manual expiry flag.
 */
using System;

public class CachedData<T>
{
    public DateTime cachedTime;
    public TimeSpan lifeTime;
    public bool forceExpired;
    public T data;

    public bool IsValid()
    {
        // Valid strictly before cachedTime plus lifeTime (cached 10:00 with 5 minutes is invalid
        // at 10:05); forceExpired overrides this.
        return !forceExpired && DateTime.Now < cachedTime + lifeTime;
    }

}
