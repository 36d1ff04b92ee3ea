/*
 * Builds the settings screen from the "SettingsUI" tree and keeps it hidden until it is opened.
 * Init sets up the slide transition, the return button and two volume sliders. Moving a slider
 * sends its value to a Wwise RTPC. Opening and closing the screen toggle a class that the
 * transition animates between.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenSettings : UIScreen
{
    private AutoButton returnToMenuButton;
    public class UxmlFactory : UxmlFactory<UIScreenSettings, UxmlTraits> { };
    public class UxmlTraits : VisualElement.UxmlTraits { };
    public UIScreenSettings()
    {
        // Display starts as None, so the cloned tree stays invisible until OnScreenEnabled sets it
        // to Flex.
        this.CloneFromVisualTree("SettingsUI");
        this.AddStyleSheet("Text");
        this.AddStyleSheet("MainMenu");
        this.style.display = DisplayStyle.None;
    }

    public override void Init()
    {
        // FX_MenuBounceFromLeft holds the off-screen pose. The one-second EaseInOutBack transition
        // animates toward or away from it whenever the class is removed or added.
        AddToClassList("FX_MenuBounceFromLeft");
        style.transitionDuration = new StyleList<TimeValue>(new List<TimeValue>() { new TimeValue(1.0f, TimeUnit.Second) });
        style.transitionTimingFunction = new StyleList<EasingFunction>(new List<EasingFunction>() { new EasingFunction(EasingMode.EaseInOutBack) });
        InitButtons();
        InitVolumeSlider();
        priority = Priority.Medium;
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();
        UIController.PlayOpenMenuSound();
        // Display must be Flex before the class is removed; a hidden element would not show the
        // slide-in.
        style.display = DisplayStyle.Flex;
        this.RemoveFromClassList("FX_MenuBounceFromLeft");
    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();
        UIController.PlayCloseMenuSound();
        this.AddToClassList("FX_MenuBounceFromLeft");
        // Display stays Flex until the slide-out finishes, otherwise the screen would vanish
        // instantly; a screen reopened by then stays.
        HideUnlessReopened(1000);
    }

    private void InitButtons()
    {
        returnToMenuButton = this.Q<AutoButton>("ReturnToMenuButton");

        returnToMenuButton.RegisterCallback<MouseOverEvent>(ev =>
        {
            UIController.PlayOverSound();
        });
        returnToMenuButton.RegisterCallback<ClickEvent>(ev =>
        {
            // Returns to the menu by asking the UIController to show its main menu screen.
            UIController.Instance.ShowScreen(UIController.Instance.mainMenuScreen);
        });
    }

    private void InitVolumeSlider()
    {
        VisualElement volumeRoot = this.Q<VisualElement>("Volume");
        VisualElement sfxRoot = this.Q<VisualElement>("SFX");

        // If either container is missing, no slider is added and neither RTPC gets its starting
        // value.
        if (volumeRoot == null || sfxRoot == null)
        {
            Debug.LogError("Volume root not found");
            return;
        }

        Slider volumeSlider = new Slider("Volume");
        volumeSlider.OnValueChanged += (value) =>
        {
            AkSoundEngine.SetRTPCValue("MusicVolume", value);
        };
        volumeRoot.Add(volumeSlider);

        Slider sfxSlider = new Slider("SFX");
        sfxSlider.OnValueChanged += (value) =>
        {
            AkSoundEngine.SetRTPCValue("SFXVolume", value);
        };
        sfxRoot.Add(sfxSlider);

        // Both RTPCs are set to 25 directly here rather than through the sliders.
        AkSoundEngine.SetRTPCValue("SFXVolume", 25.0f);
        AkSoundEngine.SetRTPCValue("MusicVolume", 25.0f);

    }


}
