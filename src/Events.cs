using System;
using System.Collections.Generic;

/// <summary>
/// Base of every event class raised through the Events bus.
/// </summary>
public class GameEvent
{
}

/// <summary>
/// Game-wide event bus: listeners subscribe per event class; WorldEvents and SystemEvents raise.
/// </summary>
public class Events
{
    public delegate void EventDelegate<T>(T e) where T : GameEvent;

    private static Events _instance;

    private readonly Dictionary<Type, Delegate> delegates = new Dictionary<Type, Delegate>();

    public static Events instance
    {
        get
        {
            if (_instance == null)
                _instance = new Events();
            return _instance;
        }
    }

    public void AddListener<T>(EventDelegate<T> del) where T : GameEvent
    {
        Delegate d;
        delegates.TryGetValue(typeof(T), out d);
        // A handler is kept once, so a second AddListener of the same method does not double calls.
        delegates[typeof(T)] = Delegate.Combine(Delegate.Remove(d, del), del);
    }

    public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent
    {
        Delegate d;
        if (!delegates.TryGetValue(typeof(T), out d))
            return;

        d = Delegate.Remove(d, del);
        if (d == null)
            delegates.Remove(typeof(T));
        else
            delegates[typeof(T)] = d;
    }

    public void Raise<T>(T e) where T : GameEvent
    {
        Delegate d;
        if (delegates.TryGetValue(typeof(T), out d))
            ((EventDelegate<T>)d)(e);
    }
}
