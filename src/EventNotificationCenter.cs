/*
 * Keeps one multicast delegate per event name in eventTable and calls it on broadcast, with
 * listeners running in the order they were added. The first listener added under a name fixes that
 * name's delegate type. Later adds and broadcasts of another type are logged and do nothing, and
 * removes of another type are ignored silently.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named events: listeners register a callback under an event name, Broadcast calls every
/// callback registered under that name with matching argument types.
/// </summary>
public class EventNotificationCenter
{
    public delegate void Callback();
    public delegate void Callback<in T>(T arg1);
    public delegate void Callback<in T, in U>(T arg1, U arg2);

    private static EventNotificationCenter instance_;

    /// <summary>Listeners by event name.</summary>
    public Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static EventNotificationCenter GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new EventNotificationCenter();
        }
        return instance_;
    }

    public void AddListener(string eventType, Callback handler)
    {
        Add(eventType, handler);
    }

    public void AddListener<T>(string eventType, Callback<T> handler)
    {
        Add(eventType, handler);
    }

    public void AddListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Add(eventType, handler);
    }

    public void RemoveListener(string eventType, Callback handler)
    {
        Remove(eventType, handler);
    }

    public void RemoveListener<T>(string eventType, Callback<T> handler)
    {
        Remove(eventType, handler);
    }

    public void RemoveListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Remove(eventType, handler);
    }

    public void Broadcast(string eventType)
    {
        Callback callback = Find<Callback>(eventType);
        if (callback != null)
        {
            // An exception from one listener stops the rest of the invocation list and reaches the
            // caller.
            callback();
        }
    }

    public void Broadcast<T>(string eventType, T arg1)
    {
        Callback<T> callback = Find<Callback<T>>(eventType);
        if (callback != null)
        {
            callback(arg1);
        }
    }

    public void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Callback<T, U> callback = Find<Callback<T, U>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }

    private void Add(string eventType, Delegate handler)
    {
        Delegate current;
        eventTable.TryGetValue(eventType, out current);
        // Example: after AddListener<int>("x", f), a call to AddListener("x", g) finds a
        // Callback<int> against a Callback, so it logs the error and leaves g out.
        if (current != null && current.GetType() != handler.GetType())
        {
            BJDebug.LogError("[EventNotificationCenter] " + eventType + " has listeners of type " + current.GetType().Name
                + ", cannot add one of type " + handler.GetType().Name);
            return;
        }
        // Combine with a null current returns the handler itself. Adding the same handler twice
        // stores it twice, so it then runs twice per broadcast.
        eventTable[eventType] = Delegate.Combine(current, handler);
    }

    private void Remove(string eventType, Delegate handler)
    {
        Delegate current;
        if (!eventTable.TryGetValue(eventType, out current) || current == null || current.GetType() != handler.GetType())
        {
            return;
        }
        // Delegate.Remove drops only the last occurrence of the handler, so a handler added twice
        // needs two removes.
        current = Delegate.Remove(current, handler);
        if (current == null)
        {
            // An emptied name is removed, so Find returns null rather than an empty delegate.
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = current;
        }
    }

    private D Find<D>(string eventType) where D : class
    {
        Delegate current;
        if (!eventTable.TryGetValue(eventType, out current) || current == null)
        {
            return null;
        }
        // On a type mismatch this logs and returns null, so the Broadcast that asked does nothing.
        D callback = current as D;
        if (callback == null)
        {
            BJDebug.LogError("[EventNotificationCenter] " + eventType + " has listeners of type " + current.GetType().Name
                + ", broadcast as " + typeof(D).Name);
        }
        return callback;
    }
}
