/*
 * Shows the map panel, pausing the game while it is open and sliding its Screen element in and out
 * with the PopFromBottom class.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenMap : UIScreen
{
    private VisualElement screen;

    public UIScreenMap() : base()
    {
        this.CloneFromVisualTree("MapUI");

        AddStyleSheet("MapUI");
        AddStyleSheet("Text");
        AddStyleSheet("ScreenTransitions");

        // This is queried right after cloning, so the MapUI tree has to contain an element named
        // Screen.
        screen = this.Q<VisualElement>("Screen");
        screen.AddToClassList("PopFromBottom");

        priority = Priority.Medium;
    }

    /// <summary>
    ///     Actions to do when the map is enabled.
    /// </summary>
    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();

        GameManager.SetState(GameManager.States.Paused);

        schedule.Execute(UIController.PlayOpenMenuSound).StartingIn(400);
        // Both the open sound and the slide-in wait 400 ms after enabling.
        schedule.Execute(() =>screen.RemoveFromClassList("PopFromBottom")).StartingIn(400);
    }

    /// <summary>
    ///     Actions to do when the map is disabled.
    /// </summary>
    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        UIController.PlayCloseMenuSound();
        schedule.Execute(() => screen.AddToClassList("PopFromBottom")).StartingIn(100);
        // The slide-out starts at 100 ms and display becomes None at 1100 ms, which leaves about
        // one second for the transition before the element is hidden.
        schedule.Execute(() => style.display = DisplayStyle.None).StartingIn(1100);
    }

    #region Factory
    public new class UxmlFactory : UxmlFactory<UIScreenMap, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
    #endregion
}
