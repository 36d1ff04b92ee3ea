/*
 * A UI Toolkit screen for the fishing minigame that reacts to three named events: show the screen
 * with a timed start label, show one of two quick-time panels, or hide both. Init looks up the
 * elements and loads the two textures, and it must run before those events fire. Panels are shown
 * and hidden only through style.display, and that same value ends their looping background
 * animation.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenFishingGame : UIScreen
{

    /// <summary>
    /// Two frames filled by InitBackground and cycled by AddQTEAnim; a slot whose texture failed to
    /// load keeps its default value.
    /// </summary>
    Background[] background;

    /// <summary>
    /// Pairs a panel container with its key element; only the container's display is toggled here.
    /// </summary>
    private struct QTEPanel
    {
        public VisualElement background;
        public VisualElement key;
    }
    QTEPanel keyPanel;
    QTEPanel spacePanel;

    VisualElement startLabel;


    public UIScreenFishingGame() : base()
    {
        CloneFromVisualTree("Fishing");
        AddStyleSheet("FishingGame");   

        priority = Priority.Low;

    }

    public override void Init()
    {
        base.Init();

        InitStartLabel();
        InitBackground();
        InitQTE();
    }

    public override void InitEvents()
    {
        base.InitEvents();
        RegisterEvent("OnFishingStart", (ParamList param)=>
        {
            UIController.Instance.ShowScreen(this);
            ShowStartLabel();
        });
        RegisterEvent("OnFishingQTE", (ParamList param) =>
        {
            // The "key" entry is cast straight to ActionKey, so a missing or differently typed
            // value throws here.
            ActivateQTE((ActionKey)param["key"]);
        });
        RegisterEvent("OnFishingQTEEnd", (ParamList param) =>
        {
            HideQTE();
        });
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();

        this.style.display = DisplayStyle.Flex;
    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        this.style.display = DisplayStyle.None;
    }


    void InitBackground()
    {
        background = new Background[2];

        CreateBackground(ref background[0], "Textures/Fishing/Smash01");
        CreateBackground(ref background[1], "Textures/Fishing/Smash02");
    }

    void CreateBackground(ref Background background, string path)
    {

        Texture2D smashTexture = Resources.Load<Texture2D>(path);


        // On a missing texture the method returns early, leaving the referenced array slot
        // untouched.
        if (smashTexture == null)
        {
            Debug.LogError("Texture not found at path: " + path);
            return;
        }


        background = Background.FromTexture2D(smashTexture);
    }


    void InitQTE()
    {
        keyPanel.background = this.Q<VisualElement>("QTEPanel");
        keyPanel.key = this.Q<VisualElement>("Key");

        spacePanel.background = this.Q<VisualElement>("SpacePanel");
        spacePanel.key = this.Q<VisualElement>("Space");

        if (keyPanel.background == null || keyPanel.key == null
             || spacePanel.background == null || spacePanel.key == null)
        {
            Debug.LogError("QTE Panel or Key not found");
        }

        HideQTE();
    }

    public void ActivateQTE(ActionKey _key)
    {
        // FishingSpam selects the space panel; every other key goes to the key panel.
        if(_key == ActionKey.FishingSpam)
        {
            ShowSpaceQTE();
            return;
        }

        ShowKeyQTE(_key);
    }


    void ShowKeyQTE(ActionKey _key)
    {
        keyPanel.background.style.display = DisplayStyle.Flex;
        spacePanel.background.style.display = DisplayStyle.None;
        AddQTEAnim(keyPanel.background);
    }

    void ShowSpaceQTE()
    {
        spacePanel.background.style.display = DisplayStyle.Flex;
        keyPanel.background.style.display = DisplayStyle.None;
        AddQTEAnim(spacePanel.background);
    }

    void AddQTEAnim(VisualElement ve)
    {
        // id is captured by the closure, so it persists across ticks: every 200 ms the frame goes
        // background[0], [1], [0]…
        int id = 0;
        // The Until check stops this loop once the panel is hidden, whether by HideQTE or by the
        // other panel being shown. Each activation schedules a new loop.
        ve.schedule.Execute(() =>
        {
            ve.style.backgroundImage = background[id % 2];
            id++;
        }).Every(200).Until(() => ve.style.display == DisplayStyle.None);

    }

    public void HideQTE()
    {
        keyPanel.background.style.display = DisplayStyle.None;
        spacePanel.background.style.display = DisplayStyle.None;
    }


    void InitStartLabel()
    {
        startLabel = this.Q<VisualElement>("StartLabel");

        if (startLabel == null)
        {
            Debug.LogError("Start Label not found");
            return;
        }

        HideStartLabel();
    }

    void ShowStartLabel()
    {
        startLabel.style.display = DisplayStyle.Flex;

        // Sequence: shown at once, gets StartLabelOut after 1 s and is hidden at 2 s.
        // HideStartLabel swaps the classes back to StartLabelIn, ready for the next show.
        startLabel.RemoveFromClassList("StartLabelIn");

        startLabel.schedule.Execute(() =>
        {
            startLabel.AddToClassList("StartLabelOut");
        }).StartingIn(1000);

        startLabel.schedule.Execute(() =>
        {
            HideStartLabel();
        }).StartingIn(2000);

    }

    void HideStartLabel()
    {
        startLabel.style.display = DisplayStyle.None;

        startLabel.RemoveFromClassList("StartLabelOut");
        startLabel.AddToClassList("StartLabelIn");

    }

    /// <summary>
    /// Lets UXML documents instantiate this screen by type.
    /// </summary>
    public class UxmlFactory : UxmlFactory<UIScreenFishingGame, UxmlTraits> { }
    public new class UxmlTraits : VisualElement.UxmlTraits { }

}
