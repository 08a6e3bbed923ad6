/*
 * Routes event messages to handlers by a key built from the event type and content.
 * WindowCallbackProcessor registers itself for type 1 with content "CallbackWindow". It forwards
 * those events to a second table keyed by the "WindowIdentifier" extra, so each window receives
 * only its own callbacks.
 */
using SeldaDex.Services.Events;
using System;
using System.Collections.Generic;
using SeldaDex.Utils;

public class EventCallbackProcessor
{
    protected Dictionary<string, Action<EventMessage>> eventListener;
    protected const string EMPTY_CONTENT = "Empty";

    public EventCallbackProcessor()
    {
        eventListener = new Dictionary<string, Action<EventMessage>>();
    }

    public void RegisterListener(Action<EventMessage> listener,int type, string content = null)
    {
        // The key format is type(content): type 1 with content "CallbackWindow" gives
        // "1(CallbackWindow)". Each key holds one listener, so registering again replaces the
        // previous one.
        string key = $"{type}({(TextUtils.HasData(content)?content:EMPTY_CONTENT)})";
        eventListener[key] = listener;
    }

    public void UnregisterListener(int type, string content = null)
    {
        string key = $"{type}({(TextUtils.HasData(content) ? content : EMPTY_CONTENT)})";
        // Removing a key that is not registered does nothing.
        eventListener.Remove(key);
    }

    public void ProcessEvent(EventMessage e)
    {
        // Blank content is looked up under "Empty", as RegisterListener stores it.
        string key = $"{e.Type}({(TextUtils.HasData(e.Content) ? e.Content : EMPTY_CONTENT)})";
        // Events with no matching key are dropped.
        if (eventListener.ContainsKey(key))
        {
            eventListener[key].Invoke(e);
        }
    }
}


public class WindowCallbackProcessor:EventCallbackProcessor
{
    protected Dictionary<string, Action<EventMessage>> windowCallbacks;

    public WindowCallbackProcessor()
    {
        windowCallbacks = new Dictionary<string, Action<EventMessage>>();

        RegisterListener(OnWindowCallback, 1, "CallbackWindow");
    }

    public void RegisterWindowCallback(string wid,Action<EventMessage> callback)
    {
        // Each window ID holds one callback, and a later registration replaces it.
        windowCallbacks[wid] = callback;
    }

    public void UnregisterWindowCallback(string wid)
    {
        windowCallbacks.Remove(wid);
    }

    protected virtual void OnWindowCallback(EventMessage e)
    {
        string sid = e.GetExtra<string>("WindowIdentifier");
        // Events for window IDs with no registered callback are ignored.
        if (windowCallbacks.ContainsKey(sid))
        {
            windowCallbacks[sid].Invoke(e);
        }
    }
}
