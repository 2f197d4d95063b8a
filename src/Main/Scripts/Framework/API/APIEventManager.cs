/// <summary>
/// Holds two shared dispatchers, created when the type initializes: one general and one keyed by
/// TrackingEventID.
/// </summary>
public class APIEventManager
{
    public static EventDispatcher Dispatcher { get; private set; } = new EventDispatcher();
    public static EventDispatcherT<TrackingEventID> TrackingDispatcher { get; private set; } = new ();
}
