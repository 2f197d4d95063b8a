/*
 * Keeps one persistent instance that, every frame, samples the local clock and checks each
 * subscribed listener against its start time and duration in milliseconds, reporting progress and
 * then ending and removing it once the duration has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimerService : MonoBehaviour
{
    public static TimerService Instance;

    public List<ITimerListener> _listeners;

    private DateTime _gameTime;
    public DateTime GameTime => _gameTime;

    /// <summary>
    /// Refreshed once per Update, so every listener checked in the same frame sees the same time.
    /// </summary>
    public long GameTimestamp => _gameTime.ToTimestamp();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            _listeners = new List<ITimerListener>();
            _gameTime = DateTime.Now;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnApplicationQuit()
    {
        Instance = null;
    }

    private void Update()
    {
        _gameTime = DateTime.Now;

        // Iterating backwards lets UpdateListener remove the current entry without shifting
        // entries not yet visited.
        for (int i = _listeners.Count - 1; i >= 0; i--)
        {
            UpdateListener(_listeners[i]);
        }
    }

    private bool UpdateListener(ITimerListener listener)
    {
        long elapsed = GameTimestamp - listener.StartTimestamp;

        //end of the timer
        if (elapsed >= listener.Duration)
        {
            // Removing before OnTimerEnded lets the callback call Sub again for a new run without
            // that subscription being undone.
            Unsub(listener);
            listener.OnTimerEnded();
            return true;
        }

        //running
        if (elapsed >= 0)
        {
            listener.UpdateProgress((float)elapsed / listener.Duration);
        }

        return false;
    }

    public void Sub(ITimerListener listener)
    {
        // Subscribing again restarts the timer from now and moves the listener to the end of the
        // list.
        listener.StartTimestamp = GameTimestamp;

        if (IsSub(listener)) _listeners.Remove(listener);

        _listeners.Add(listener);
    }
    
    public void Unsub(ITimerListener listener)
    {
        if (_listeners.Contains(listener)) _listeners.Remove(listener);
    }

    private bool IsSub(ITimerListener listener)
    {
        return _listeners.Contains(listener);
    }
}
