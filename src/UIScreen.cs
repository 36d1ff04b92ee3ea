/*
 * Base for every UI screen: a full-size, absolutely placed element that loads its layout and
 * styles from Resources and keeps the EventManager listeners it registers. Each enable and disable
 * raises a start transition event and, TransitionTime milliseconds later, an end event, which
 * UIController turns into its isScreenTransitioning flag. Subclasses override Init, InitEvents,
 * Update and the two hooks, calling the base versions so these events still fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreen : VisualElement
{
    /// <summary>
    /// UIController compares these numerically: a shown screen pops history entries whose priority
    /// is not above its own.
    /// </summary>
    public enum Priority
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public Priority priority;

    public bool RequestMouse { get; set; } = true;

    /// <summary>
    /// Holds, per event name, the callbacks added through RegisterEvent, so UnregisterEvent and
    /// UnregisterAllEvents can remove them from EventManager.
    /// </summary>
    protected Dictionary<string, List<Action<ParamList>>> eventList;
    protected Dictionary<string, VisualElement> visualElements;
    protected Dictionary<string, Label> labels;

    /// <summary>
    /// The delay in milliseconds between the start and end transition events.
    /// </summary>
    public long TransitionTime = 500;

    public UIScreen()
    {
        // Fixed at 1920x1080 from the top-left corner of its parent.
        style.position = Position.Absolute;
        style.top = 0f;
        style.left = 0f;
        style.width = 1920;
        style.height = 1080;
        eventList = new Dictionary<string, List<Action<ParamList>>>();
    }

    ~UIScreen()
    {
        UnregisterAllEvents();
    }

    public virtual void Init()
    {
        InitEvents();
    }

    public virtual void Update()
    {
    }

    public void AddStyleSheet(string styleName)
    {
        // Reads from Resources/StyleSheets here and Resources/Template below; a missing asset is
        // skipped without error.
        StyleSheet style = Resources.Load<StyleSheet>("StyleSheets/" + styleName);
        if (style != null)
        {
            styleSheets.Add(style);
        }
    }

    public void CloneFromVisualTree(string visualTree)
    {
        VisualTreeAsset visualTreeAsset = Resources.Load<VisualTreeAsset>("Template/" + visualTree);
        if (visualTreeAsset != null)
        {
            visualTreeAsset.CloneTree(this);
        }
    }


    public virtual void InitEvents()
    {
    }

    public void RegisterEvent(string name, Action<ParamList> callback)
    {
        // A callback already held for this name is ignored, so it is never added to EventManager
        // twice from here.
        if (eventList.ContainsKey(name) && eventList[name].Contains(callback))
        {
            return;
        }

        if (!eventList.ContainsKey(name))
        {
            eventList.Add(name, new List<Action<ParamList>>());
        }

        eventList[name].Add(callback);
        EventManager.AddListener(name, callback);
    }

    public void UnregisterEvent(string name, Action<ParamList> callback)
    {
        if (eventList.ContainsKey(name) && eventList[name].Contains(callback))
        {
            eventList[name].Remove(callback);
            EventManager.RemoveListener(name, callback);
        }
    }

    public void UnregisterAllEvents()
    {
        foreach (var keyValuePair in eventList)
        {
            foreach (var callback in keyValuePair.Value)
            {
                EventManager.RemoveListener(keyValuePair.Key, callback);
            }
        }
        eventList.Clear();
    }


    public virtual void OnScreenEnabled()
    {
        EventManager.TriggerEvent("OnUIScreenStartTransition");
        // Trigger end transition
        schedule.Execute(() => { EventManager.TriggerEvent("OnUIScreenEndTransition"); }).StartingIn(TransitionTime);
    }

    public virtual void OnScreenDisabled()
    {
        EventManager.TriggerEvent("OnUIScreenStartTransition");
        // Trigger end transition
        schedule.Execute(() => { EventManager.TriggerEvent("OnUIScreenEndTransition"); }).StartingIn(TransitionTime);
    }

    public bool IsVisible()
    {
        // Any display other than None counts, whatever screenHistory holds.
        return style.display != DisplayStyle.None;
    }

    /// <summary>
    /// Hides this screen after delay milliseconds, unless it has become the current screen again
    /// by then.
    /// </summary>
    protected void HideUnlessReopened(long delay)
    {
        schedule.Execute(() =>
        {
            if (UIController.Instance.currentScreen != this)
                style.display = DisplayStyle.None;
        }).StartingIn(delay);
    }

    public new class UxmlFactory : UxmlFactory<UIScreen, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
}
