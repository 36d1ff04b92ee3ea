using System;
using System.Collections.Generic;

/// <summary>
/// Events by name. Triggering calls the listeners registered at that moment, so a listener may add
/// or remove listeners while it runs.
/// </summary>
public static class EventManager
{
    private static Dictionary<string, Action<ParamList>> events = new Dictionary<string, Action<ParamList>>();

    public static void AddListener(string eventName, Action<ParamList> listener)
    {
        events.TryGetValue(eventName, out Action<ParamList> listeners);
        events[eventName] = listeners + listener;
    }

    public static void RemoveListener(string eventName, Action<ParamList> listener)
    {
        if (events.TryGetValue(eventName, out Action<ParamList> listeners))
            events[eventName] = listeners - listener;
    }

    public static void TriggerEvent(string eventName, ParamList param = null)
    {
        if (events.TryGetValue(eventName, out Action<ParamList> listeners))
            listeners?.Invoke(param);
    }
}
