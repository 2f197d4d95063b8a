/*
 * Converts between DateTime and Unix-style millisecond or second counts from 1970-01-01, clamping
 * conversions back to DateTime at DateTime.MaxValue when out of range.
 */
using System;
using UnityEngine;

public static class TimeUtil
{
    /// <summary>
    /// The epoch has unspecified Kind and DateTime subtraction ignores Kind, so a local
    /// DateTime.Now is measured as local wall-clock time.
    /// </summary>
    private static DateTime _EPOCH = new DateTime(1970,1,1);
    
    public static DateTime EPOCH => _EPOCH;

    /// <summary>
    /// Transforms a DateTime into a Unix-style Timestamp.
    /// The amount of milliseconds elapsed since Jan 1st 1970.
    /// Note that we're passing a timestamp compatible with server requests, thus, it's in Milliseconds.
    /// </summary>
    public static long ToTimestamp(this DateTime time)
    {
        double totalMilliseconds = (time - EPOCH).TotalMilliseconds;
        
        try
        {
            // Convert.ToInt64 rounds to the nearest integer, with ties to even, rather than
            // truncating: 1.5 ms gives 2 and 2.5 ms also gives 2.
            return Convert.ToInt64(totalMilliseconds);
        }
        catch (OverflowException exception)
        {
            Debug.Log(
                $"Return value <b>{totalMilliseconds}</b> is outside the range of the type <b>{typeof(long).Name}</b>. Returning <b>{nameof(long.MaxValue)} : {long.MaxValue}</b> instead.");
            return long.MaxValue;
        }
    }

    public static long ToTimestampSeconds(this DateTime time)
    {
        double totalSeconds = (time - EPOCH).TotalSeconds;
        
        try
        {
            // Same rounding as the millisecond version, applied to whole seconds.
            return Convert.ToInt64(totalSeconds);
        }
        catch (OverflowException exception)
        {
            Debug.Log(
                $"Return value <b>{totalSeconds}</b> is outside the range of the type <b>{typeof(long).Name}</b>. Returning <b>{nameof(long.MaxValue)} : {long.MaxValue}</b> instead.");
            return long.MaxValue;
        }
    }
    
    public static DateTime ToDateTime(this long timestamp)
    {
        try
        {
            // AddMilliseconds throws ArgumentOutOfRangeException when the result leaves the
            // DateTime range, so a very large timestamp, and also a very negative one, yields
            // DateTime.MaxValue.
            DateTime result = EPOCH;
            result = result.AddMilliseconds(timestamp);
            return result;
        }
        catch (ArgumentOutOfRangeException exception)
        {
            return DateTime.MaxValue;
        }
    }

    public static DateTime ToDateTimeFromSeconds(this long secondTimestamp)
    {
        try
        {
            // Out-of-range second counts in either direction also fall back to DateTime.MaxValue.
            DateTime result = EPOCH;
            result = result.AddSeconds(secondTimestamp);
            return result;
        }
        catch (ArgumentOutOfRangeException e)
        {
            return DateTime.MaxValue;
        }
    }
}
