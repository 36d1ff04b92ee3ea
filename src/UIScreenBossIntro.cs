/*
 * A Medium-priority intro screen built from its BossIntro template, with a 1000 ms transition.
 * Init puts the backdrop in the Fade class and the title in the ShowTitle class. Enabling removes
 * Fade at once and ShowTitle 10 ms later, and disabling adds both back and sets display to None
 * after TransitionTime.
 */
using System.Diagnostics;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;

public class UIScreenBossIntro : UIScreen
{
    private VisualElement screen;
    private VisualElement title;

    public UIScreenBossIntro()
    {
        CloneFromVisualTree("BossIntro");
        AddStyleSheet("BossIntro");
        AddStyleSheet("ScreenTransitions");
        this.priority = Priority.Medium;

        TransitionTime = 1000;
    }


    public override void Init()
    {
        base.Init();
        this.screen = this.Q<VisualElement>("Screen");
        this.title = this.Q<VisualElement>("BossName");


        // If either element is missing, no classes are set and the missing field stays null.
        if (this.screen == null || this.title == null)
        {
            Debug.LogError("UIScreenBossIntro: Screen or BossName is null");
            return;
        }

        this.screen.AddToClassList("Fade");
        this.title.AddToClassList("ShowTitle");
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();


        // remove screen fade
        this.screen.RemoveFromClassList("Fade");

        this.schedule.Execute(() =>
        {
            // remove title hide
            this.title.RemoveFromClassList("ShowTitle");
        }).StartingIn(10);
    }


    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        this.screen.AddToClassList("Fade");
        this.title.AddToClassList("ShowTitle");

        this.schedule.Execute(() => { style.display = DisplayStyle.None; }).StartingIn(TransitionTime);
    }


    public new class UxmlFactory : UxmlFactory<UIScreenBossIntro, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
}
