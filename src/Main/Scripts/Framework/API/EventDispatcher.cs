/*
 * Keeps a list of callbacks for each enum id and calls them with the posted payload, in the order
 * they were registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// Event bus behind APIEventManager.Dispatcher: listeners per EventID receive the posted payload.
public class EventDispatcher : EventDispatcherT<EventID>
{
}

/// Event bus keyed by any enum (APIEventManager.TrackingDispatcher uses TrackingEventID).
public class EventDispatcherT<TEnum> where TEnum : struct, Enum
{
    private readonly Dictionary<TEnum, List<Action<object>>> listeners = new Dictionary<TEnum, List<Action<object>>>();

    public void RegisterListener(TEnum eventID, Action<object> callback)
    {
        if (callback == null) return;
        if (!listeners.TryGetValue(eventID, out var list))
        {
            list = new List<Action<object>>();
            listeners[eventID] = list;
        }
        // A null callback is ignored. Registering the same delegate twice keeps a single entry, so
        // a post calls it once.
        if (!list.Contains(callback)) list.Add(callback);
    }

    public void RemoveListener(TEnum eventID, Action<object> callback)
    {
        if (listeners.TryGetValue(eventID, out var list)) list.Remove(callback);
    }

    public void PostEvent(TEnum eventID, object param = null)
    {
        if (!listeners.TryGetValue(eventID, out var list) || list.Count == 0) return;
        // The loop runs over a copy, so callbacks may add or remove listeners during a post. An
        // exception from one callback is logged and the remaining callbacks still run.
        foreach (var callback in list.ToArray())
        {
            try
            {
                callback(param);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
