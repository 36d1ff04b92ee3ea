/*
 * Builds the title screen from the MainMenu tree, slides it in when it is enabled, and pulses the
 * PressKey label while it stays open. Button clicks and the StartGame key only raise named events.
 * The handlers registered in InitEvents turn those events into opening settings, quitting, or
 * switching the game into exploration. Disabling stops the pulse and hides the element at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenMainMenu : UIScreen
{
    // The amount of width of the game button
    public float ButtonWidth = 400.0f;

    // The amount of height of the game button
    public float ButtonHeight = 120.0f;

    // The position anchor of the game button
    public Vector2 ButtonAnchorPosition = new(256.0f, 400.0f);

    private Label pressKey;
    private Button settingsButton;
    private Button quitButton;

    /// <summary>
    /// True while the repeating PressKey toggle is scheduled. It stops a second toggle from being
    /// started, and setting it back to false ends the running one.
    /// </summary>
    private bool isFading = false;

    // Constructor
    public UIScreenMainMenu() : base()
    {
        this.CloneFromVisualTree("MainMenu");
        AddStyleSheet("MainMenu02");
        AddStyleSheet("ScreenTransitions");

        // The element starts with PopFromBottom and enabling removes it, so the one-second
        // EaseInOutBack transition set below animates the slide in.
        this.AddToClassList("PopFromBottom");
        priority = Priority.High;

        style.transitionDuration = (new List<TimeValue>()
        {
            new TimeValue(1.0f, TimeUnit.Second),
        });

        style.transitionTimingFunction = (new List<EasingFunction>()
        {
            new EasingFunction(EasingMode.EaseInOutBack)
        });
    }

    /// <summary>
    ///   Initialize the main menu
    /// </summary>
    public override void Init()
    {
        base.Init();

        pressKey = this.Q<Label>("PressKey");
        if (pressKey == null)
        {
            Debug.LogError("PressKey not found");
        }

        quitButton = this.Q<Button>("QuitButton");
        if (quitButton == null)
        {
            Debug.LogError("QuitButton not found");
        }
        quitButton.RegisterCallback<ClickEvent>(ev => EventManager.TriggerEvent("OnQuitButtonClicked"));     
        
        settingsButton = this.Q<Button>("SettingsButton");
        if (settingsButton == null)
        {
            Debug.LogError("SettingsButton not found");
        }
        settingsButton.RegisterCallback<ClickEvent>(ev => EventManager.TriggerEvent("OnSettingsButtonClicked"));
    }

    /// <summary>
    ///   Initialize the menu event listeners
    /// </summary>
    public override void InitEvents()
    {
        // These handlers answer the event names raised by the button callbacks in Init and by
        // Update. The settings click is passed on as OnUIScreenSettings.
        RegisterEvent("OnSettingsButtonClicked", x => EventManager.TriggerEvent("OnUIScreenSettings"));
        RegisterEvent("OnQuitButtonClicked", x => Application.Quit());
        RegisterEvent("OnButtonPlayClicked", x =>
        {
            GameManager.SetState(GameManager.States.InGame);
            GameManager.SetWorldState(GameManager.WorldState.Exploration);
        });
    }

    public override void Update()
    {
        // The StartGame key is polled on each update and takes the same path as the play button,
        // through the OnButtonPlayClicked handler registered in InitEvents.
        if (Inputs.GetKeyDown(ActionKey.StartGame))
            EventManager.TriggerEvent("OnButtonPlayClicked");
    }

    /// <summary>
    ///   Actions when the screen is enabled
    /// </summary>
    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();

        GameManager.SetState(GameManager.States.Paused);
        GameManager.SetState(GameManager.States.MainMenu);

        this.RemoveFromClassList("PopFromBottom");

        if (isFading)
            return;

        isFading = true;

        // Flips the Fade class on the label every 1500 ms, so it alternates between its two styles
        // until OnScreenDisabled clears isFading.
        schedule.Execute(() => pressKey.ToggleInClassList("Fade"))
                .Every(1500)
                .Until(() => !isFading);
    }

    /// <summary>
    ///   Actions when the screen is disabled
    /// </summary>
    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        this.AddToClassList("PopFromBottom");

        isFading = false;
        style.display = DisplayStyle.None;
    }

    #region Factory
    public new class UxmlFactory : UxmlFactory<UIScreenMainMenu, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
    #endregion
}
