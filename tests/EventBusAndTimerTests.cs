/*
 * Two tests register listeners on a dispatcher, post an event and check which listeners ran. The
 * third boots the scenes until TimerService exists, starts a NormalTimeListener, and steps the
 * engine loop until it reports its end.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The event bus (APIEventManager) and the timers (TimerService / NormalTimeListener) driven by the loop.
public class EventBusAndTimerTests
{
    public EventBusAndTimerTests() => TestHost.Begin(); // a fresh bus: no listeners of earlier tests

    [Fact]
    public void PostedEventReachesListenersUntilRemoved()
    {
        var received = new List<object>();
        // The delegate is kept in a variable so the same instance goes to RegisterListener and
        // RemoveListener.
        System.Action<object> listener = received.Add;
        APIEventManager.Dispatcher.RegisterListener(EventID.GameBegin, listener);
        var data = new object();
        APIEventManager.Dispatcher.PostEvent(EventID.GameBegin, data);
        APIEventManager.Dispatcher.RemoveListener(EventID.GameBegin, listener);
        // Posted after removal, so received ends with data once; a listener left registered would
        // record it twice.
        APIEventManager.Dispatcher.PostEvent(EventID.GameBegin, data);
        Assert.Equal(new object[] { data }, received);
    }

    [Fact]
    public void ListenerThatThrowsDoesNotStopTheOthers()
    {
        int calls = 0;
        System.Action<object> bad = _ => throw new System.InvalidOperationException("listener failed");
        System.Action<object> good = _ => calls++;
        // bad is registered before good, so calls ending at 1 shows good still ran after bad
        // threw.
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.ButtonClick, bad);
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.ButtonClick, good);
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.ButtonClick, null);
        APIEventManager.TrackingDispatcher.RemoveListener(TrackingEventID.ButtonClick, bad);
        APIEventManager.TrackingDispatcher.RemoveListener(TrackingEventID.ButtonClick, good);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TimerListenerEndsAfterItsDuration()
    {
        // The timer service the InitResource scene holds.
        Start.Scenes.Install();
        UnityEngine.SceneManagement.SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        Assert.True(TestHost.Until(() => TimerService.Instance != null));
        bool ended = false;
        var progress = new List<float>();
        var timer = new NormalTimeListener { EndListener = () => ended = true, UpdateProgressListener = (p, _) => progress.Add(p) };
        timer.StartSub(30); // milliseconds of game time (TimerService reads the clock)
        // The cap of 1000000 steps bounds the run, so a timer that never ends fails the assertion
        // instead of hanging.
        Assert.True(EngineLoop.RunUntil(() => ended, 1000000));
        Assert.DoesNotContain(timer, TimerService.Instance._listeners);
    }
}
