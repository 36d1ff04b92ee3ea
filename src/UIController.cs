/*
 * Runs the game's UI through one persistent controller. It builds every screen under the
 * UIDocument root, and it shows a screen only when the transition table lists that screen as a
 * target of the current one. Shown screens are stacked in screenHistory by priority, and the top
 * entry is what counts as visible. While a screen's enable or disable transition runs,
 * isScreenTransitioning is set, bound keys are ignored, and ShowScreen requests wait in
 * requestedScreens until Update replays them. Other code opens and drives screens through key
 * presses and EventManager events, and the sound helpers post Wwise events on the controller's
 * GameObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;


public class UIController : MonoBehaviour
{
    // list of all elements and their key to open
    private Dictionary<ActionKey, Action> inputActions;
    /// <summary>
    /// Maps a current screen to the screens it may switch to, and ShowScreen refuses any target not
    /// listed. Only hidden's list contains its own key, so re-showing the current screen is refused
    /// everywhere else.
    /// </summary>
    private Dictionary<UIScreen, List<UIScreen>> screenTransition = new Dictionary<UIScreen, List<UIScreen>>();
    /// <summary>
    /// Keeps each registered delegate by event name, so UnregisterEvents can remove the exact same
    /// instances from EventManager.
    /// </summary>
    private Dictionary<string, Action<ParamList>> eventFunctions = new Dictionary<string, Action<ParamList>>();
    /// <summary>
    /// Holds shows asked for during a transition. Because it is a stack, the latest request is
    /// replayed first, one per frame.
    /// </summary>
    public Stack<UIScreen> requestedScreens = new Stack<UIScreen>();


    /// <summary>
    /// ShowScreen sets this and HideScreen clears it to null. While it is null, the transition
    /// table is not checked, so any registered screen can be shown.
    /// </summary>
    public UIScreen currentScreen;
    private VisualElement root;
    /// <summary>
    /// Holds shown screens with the newest on top. IsScreenVisible treats only the top entry as
    /// visible, and ToggleScreen falls back to it after closing a screen.
    /// </summary>
    public Stack<UIScreen> screenHistory = new Stack<UIScreen>();


    /// <summary>
    /// Start fills this from the same GameObject, and the static sound helpers read it.
    /// </summary>
    public static UiSoundEvent soundEvents;

    /// <summary>
    /// Holds every screen created by AddScreen, in creation order. Update, HideAllScreens and
    /// ShowScreen's membership check all walk this list.
    /// </summary>
    private List<UIScreen> screens = new List<UIScreen>();


    /// <summary>
    /// The transition events registered in InitUIEvent set and clear this. It is a plain flag, so
    /// the first end event clears it even if a later start is still waiting for its own end.
    /// </summary>
    public bool isScreenTransitioning;
    public UIScreenFishingGame fishingScreen;
    public UIScreenMainMenu mainMenuScreen;
    public UIScreenSettings settingsScreen;
    public UIScreenQuestBoard questBoard;
    public UIScreenInventory inventory;
    public UIScreenDialogBox dialogBox;
    public UIScreenSkillTree skillTree;
    public UIScreenBossIntro bossIntro;
    public UIScreenInGameUI inGameUI;
    public UIScreenShopUI shop;
    public UIScreenMap mapUI;

    /// <summary>
    /// Screen off
    /// </summary>
    public UIScreen hidden;

    //===========DEBUG =================
    public bool PlayTitleScreen = true;

    //===========GETTER AND SETTERS =============

    private static UIController uiController;

    /// <summary>
    /// On first access, or after the stored instance is destroyed, finds a UIController in the
    /// scene or adds one to a new GameObject. It then runs Init on it and keeps it across scene
    /// loads. Init reads a UIDocument from that GameObject.
    /// </summary>
    public static UIController Instance
    {
        get
        {
            if (!uiController)
            {
                uiController = FindObjectOfType(typeof(UIController)) as UIController;
                if (!uiController)
                {
                    var obj = new GameObject("UIController");
                    uiController = obj.AddComponent<UIController>();
                }

                uiController.Init();
                DontDestroyOnLoad(uiController);
            }

            return uiController;
        }
    }

    //============ END GETTER AND SETTERS ==========

    //============= GAME EVENT ==========

    private void Awake()
    {
        // A second controller destroys its own GameObject. The assignment below then just returns
        // the existing instance.
        if (uiController != null && uiController != this)
        {
            Debug.LogWarning("Destroying duplicate UIController");
            Destroy(gameObject);
        }

        // For the first controller this goes through Instance, so Init has run before Start
        // initialises the screens.
        uiController = Instance;
    }


    private void Start()
    {
        soundEvents = GetComponent<UiSoundEvent>();
        // Screens are created in Init, but their own Init, which queries their cloned templates
        // and registers their events, waits until here.
        foreach (var screen in screens) screen.Init();
    }


    private void OnDestroy()
    {
        if (uiController != this) return;
        UnregisterEvents();
    }

    private void Update()
    {
        // Each frame runs debug keys, then bound keys unless a transition is running, then the
        // Update of each screen whose display is not None, then the player-bar event, and last at
        // most one queued screen request.
        UpdateDebugKeys();
        UpdateInputActions();
        foreach (var screen in screens)
            if (screen.IsVisible())
                screen.Update();

        // player stats update events
        EventManager.TriggerEvent("OnPlayerBarChanged");

        ShowRequestedScreens();
    }

    /// <summary>
    /// The other requests wait for later frames, newest first.
    /// </summary>
    private void ShowRequestedScreens()
    {
        // not transitioning and there is a request
        if (!isScreenTransitioning && requestedScreens.Count > 0) ShowScreen(requestedScreens.Pop());
    }

    //============================ END GAMEEVENT ==============================

    //============================ INIT EVENT =================================
    private void Init()
    {
        // The order matters: screens must exist before transitions, events and key bindings refer
        // to them, and every screen is hidden before the first one is shown.
        root = GetComponent<UIDocument>().rootVisualElement;
        InitScreens();
        InitEvents();
        InitInputActions();
        HideAllScreens();

        // currentScreen is still null here, so the transition table does not limit this first
        // ShowScreen.
        UIScreen showScreen = PlayTitleScreen ? mainMenuScreen : inGameUI;

        ShowScreen(showScreen);
    }

    private void InitScreens()
    {
        // Each call assigns a new screen to the field through ref, overwriting whatever the field
        // held.
        AddScreen(ref inGameUI);

        AddScreen(ref dialogBox);

        AddScreen(ref settingsScreen);
        AddScreen(ref mainMenuScreen);

        AddScreen(ref inventory);

        AddScreen(ref mapUI);

        AddScreen(ref questBoard);

        AddScreen(ref skillTree);

        AddScreen(ref shop);

        AddScreen(ref bossIntro);

        AddScreen(ref fishingScreen);

        AddScreen(ref hidden);

        // Highest priority, so showing hidden pops every history entry, because every priority is
        // <= High.
        hidden.priority = UIScreen.Priority.High;


        // Runs last because hidden's entry copies the finished screens list.
        InitScreenTransitions();
    }

    private void InitScreenTransitions()
    {
        screenTransition[mainMenuScreen] = new List<UIScreen> { inGameUI, settingsScreen };
        screenTransition[settingsScreen] = new List<UIScreen> { mainMenuScreen };

        screenTransition[inGameUI] = new List<UIScreen>
        {
            mainMenuScreen,
            inventory,
            questBoard,
            skillTree,
            mapUI,
            dialogBox,
            shop,
            fishingScreen,
            bossIntro
        };
        // The merchant's dialog opens the shop.
        screenTransition[dialogBox] = new List<UIScreen> { inGameUI, shop };
        screenTransition[inventory] = new List<UIScreen> { inGameUI, questBoard, skillTree, mapUI };
        screenTransition[mapUI] = new List<UIScreen> { inGameUI, inventory, questBoard, skillTree };
        screenTransition[questBoard] = new List<UIScreen> { inGameUI, inventory, skillTree, mapUI };
        screenTransition[skillTree] = new List<UIScreen> { inGameUI, inventory, questBoard, mapUI };


        screenTransition[shop] = new List<UIScreen> { inGameUI };
        screenTransition[bossIntro] = new List<UIScreen> { inGameUI };
        screenTransition[fishingScreen] = new List<UIScreen> { inGameUI };

        // A copy of the list as it stands, so hidden may go to any screen, itself included.
        screenTransition[hidden] = new List<UIScreen>(screens);
    }

    /// <summary>
    /// The new screen is attached under the UI root and recorded in screens, which ShowScreen
    /// requires before it will show it.
    /// </summary>
    private void AddScreen<T>(ref T screen) where T : UIScreen, new()
    {
        screen = new T();
        root.Add(screen);
        screens.Add(screen);
    }

    public void ShowScreen(UIScreen screen)
    {
        // Null and unregistered screens are ignored.
        if (screen == null || !screens.Contains(screen))
            return;


        // During a transition, the request is stored only once and replayed from Update.
        if (isScreenTransitioning)
        {
            if (!requestedScreens.Contains(screen))
                requestedScreens.Push(screen);
            return;
        }


        // Check if we transition to this screen is possible
        if (currentScreen != null && (!screenTransition.ContainsKey(currentScreen) ||
            !screenTransition[currentScreen].Contains(screen)))
            return;


        // if new priority is different from Low
        if (screen.priority != UIScreen.Priority.Low)
            HideScreen(currentScreen);

        // close other screens with lower or equal priority
        while (screenHistory.Count > 0 && screenHistory.Peek().priority <= screen.priority)
            screenHistory.Pop();


        // Example with history bottom-to-top [High, Low]: showing a Medium screen disables the
        // current one, pops the Low entry, stops at High and pushes the new screen. Showing a Low
        // screen such as the dialog box leaves the current screen enabled and pops only Low
        // entries.
        currentScreen = screen;
        screenHistory.Push(currentScreen);
        // HideScreen never resets display, so a previous screen stays displayed unless its own
        // OnScreenDisabled hides it.
        currentScreen.style.display = DisplayStyle.Flex;
        currentScreen.OnScreenEnabled();
    }

    private void HideScreen(UIScreen screen)
    {
        // Clears currentScreen even when the screen passed in was not the current one, and leaves
        // history and display alone.
        if (!screens.Contains(screen))
            return;
        screen.OnScreenDisabled();
        currentScreen = null;
    }

    public void ToggleScreen(UIScreen screen)
    {
        if (!screens.Contains(screen))
        {
            return;
        }

        // Visible here means the top of screenHistory, not the display style.
        if (!IsScreenVisible(screen))
        {
            ShowScreen(screen);
            return;
        }

        HideScreen(screen);

        // remove called screen on history, unless hiding it already did
        if (screenHistory.Count > 0 && screenHistory.Peek() == screen) screenHistory.Pop();

        // With an empty history, nothing is shown. Otherwise the new top is shown again with
        // currentScreen null, so the table is skipped, though the call is queued if the hide has
        // already set isScreenTransitioning.
        if (screenHistory.Count == 0)
        {
            return;
        }

        // show last opened screen
        ShowScreen(screenHistory.Peek());
    }


    public void HideAllScreens()
    {
        // Resets only display and history; currentScreen and pending requests are kept.
        foreach (var screen in screens) screen.style.display = DisplayStyle.None;

        screenHistory.Clear();
    }


    public bool IsScreenVisible(UIScreen screen)
    {
        // A screen still displayed beneath a newer history entry counts as not visible.
        if (screenHistory.Count == 0) return false;
        return screenHistory.Peek() == screen;
    }

    //============================ END INIT EVENT =============================

    //========================== INPUT ========================
    private void InitInputActions()
    {
        // The HideUI key toggles the quest tracker, not the whole UI.
        inputActions = new Dictionary<ActionKey, Action>
        {
            { ActionKey.Inventory, () => ToggleScreen(inventory) },
            { ActionKey.QuestBoard, () => ToggleScreen(questBoard) },
            { ActionKey.SkillTree, () => ToggleScreen(skillTree) },
            { ActionKey.Map, () => ToggleScreen(mapUI) },
            { ActionKey.Shop, () => ToggleScreen(shop) },
            { ActionKey.HideUI, ActivateQuestTracking },
            { ActionKey.Return, OnReturnKeyPressed },
            { ActionKey.ForceUIToInGameUI, ForceUIScreenToInGame }
        };
    }

    private void UpdateInputActions()
    {
        if (isScreenTransitioning)
            return;

        // Every bound key pressed this frame fires, and none fire during a transition.
        foreach (var action in inputActions)
            if (Inputs.GetKeyDown(action.Key))
                action.Value.Invoke();
    }

    //========================== END INPUT ========================

    //========================== EVENTS HANDLING ====================
    private void InitEvents()
    {
        InitUIEvent();
        InitGameEvent();
        InitSoundEvent();

        // Dictionary.Add throws on a repeated name, so each event name has exactly one handler
        // here.
        foreach (var key in eventFunctions.Keys) EventManager.AddListener(key, eventFunctions[key]);
    }


    private void InitUIEvent()
    {
        eventFunctions.Add("OnUIScreenSettings", param => { ShowScreen(settingsScreen); });

        eventFunctions.Add("OnUIScreenExitSettings", param => { ShowScreen(mainMenuScreen); });

        // The cursor helpers take an ignored ParamList so they fit Action<ParamList>.
        eventFunctions.Add("OnEnterPaused", CursorVisible);
        eventFunctions.Add("OnEnterInGame", CursorHiden);

        eventFunctions.Add("OnShopOpened", param =>
        {
            ShowScreen(shop);
            soundEvents.OnShopEntered.Post(gameObject);
        });
        eventFunctions.Add("OnButtonPlayClicked", param =>
        {
            // The main menu is disabled now and the in-game UI is shown 500 ms later. Because
            // HideScreen has nulled currentScreen, that later call is not limited by the table,
            // but it is queued if a transition is running then.
            HideScreen(mainMenuScreen);
            inGameUI.schedule.Execute(() => { ShowScreen(inGameUI); })
                .StartingIn(500);
        });
        eventFunctions.Add("OnEnterBossFight", param =>
        {
            if (param == null) return;

            // Values must be boxed floats such as 100f, because the unboxing casts fail for any
            // other numeric type. Without all three keys, the bar falls back to 100/100 and a
            // placeholder name.
            if (param.ContainsKey("bossName") && param.ContainsKey("bossHealth") && param.ContainsKey("bossMaxHealth"))
            {
                inGameUI.bossCombatUI.SetBossName(param["bossName"] as string);
                inGameUI.bossCombatUI.SetBossHealth((float)param["bossHealth"], (float)param["bossMaxHealth"]);
            }
            else
            {
                inGameUI.bossCombatUI.SetBossHealth(100, 100);
                inGameUI.bossCombatUI.SetBossName("Boss Name");
            }

            // The boss bar is enabled directly, so it never enters screenHistory or changes
            // currentScreen.
            inGameUI.bossCombatUI.OnScreenEnabled();
        });

        eventFunctions.Add("OnUIScreenStartTransition", param => { isScreenTransitioning = true; });
        eventFunctions.Add("OnUIScreenEndTransition", param => { isScreenTransitioning = false; });
    }

    private void InitGameEvent()
    {
        eventFunctions.Add("OnExitBossFight", param => { inGameUI.bossCombatUI.OnScreenDisabled(); });

        eventFunctions.Add("OnBossHealthChanged", param =>
        {
            if (param == null) return;

            // If either key is missing, the bar is left unchanged.
            if (param.ContainsKey("bossHealth") && param.ContainsKey("bossMaxHealth"))
                inGameUI.bossCombatUI.SetBossHealth((float)param["bossHealth"], (float)param["bossMaxHealth"]);
        });

        eventFunctions.Add("OnPlayerDeath", param =>
        {
            // Hiding first nulls currentScreen, so the main menu is reached from whatever screen
            // is current.
            HideScreen(inGameUI);
            ShowScreen(mainMenuScreen);
        });
    }

    private void InitSoundEvent()
    {
        eventFunctions.Add("PlayOpenMenuSound", param => { PlayOpenMenuSound(); });

        eventFunctions.Add("PlayCloseMenuSound", param => { PlayCloseMenuSound(); });

        eventFunctions.Add("PlayButtonHoverSound", param => { PlayOverSound(); });

        eventFunctions.Add("PlayButtonClickedSound", param => { PlayClickSound(); });
    }

    private void UnregisterEvents()
    {
        // Removes the same delegates that InitEvents added; OnDestroy calls this only on the
        // stored instance.
        foreach (var key in eventFunctions.Keys) EventManager.RemoveListener(key, eventFunctions[key]);
    }

    public void OnReturnKeyPressed()
    {
        // From settings or in-game, Return opens the main menu. When the main menu is itself
        // current, ShowScreen refuses, because its list lacks itself.
        if (IsScreenVisible(settingsScreen) || IsScreenVisible(mainMenuScreen) || IsScreenVisible(inGameUI))
        {
            ShowScreen(mainMenuScreen);
            return;
        }


        // Any other top screen gives way to inGameUI, subject to the table. The cursor is hidden
        // even if that call is refused or queued.
        ShowScreen(inGameUI);
        CursorHiden();
    }


    //========================== END EVENTS HANDLING ====================
    private void UpdateDebugKeys()
    {
        // Keypad 0 to 3 raise boss events with sample values, and the else-if chain handles at
        // most one of them per frame.
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            string eventName = "OnEnterBossFight";
            ParamList parameters = new ParamList();
            parameters.Add("bossName", "Boss");
            parameters.Add("bossHealth", 100f);
            parameters.Add("bossMaxHealth", 100f);

            EventManager.TriggerEvent(eventName, parameters);
        }
        else if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            EventManager.TriggerEvent("OnExitBossFight", null);
        }
        else if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            string eventName = "OnBossHealthChanged";
            ParamList parameters = new ParamList();
            parameters.Add("bossHealth", 50.0f);
            parameters.Add("bossMaxHealth", 100.0f);
            EventManager.TriggerEvent(eventName, parameters);
        }
        else if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            string eventName = "OnBossHealthChanged";
            ParamList parameters = new ParamList();
            parameters.Add("bossHealth", 100f);
            parameters.Add("bossMaxHealth", 100f);
            EventManager.TriggerEvent(eventName, parameters);
        }
    }

    public void ForceUIScreenToInGame()
    {
        // A different current screen goes through the table, so from settings, whose list holds
        // only the main menu, nothing happens.
        if (currentScreen == null || currentScreen != inGameUI)
        {
            ShowScreen(inGameUI);
            return;
        }


        // When already in-game, the screen is disabled and enabled again in place, which starts a
        // new transition.
        currentScreen.OnScreenDisabled();
        currentScreen = inGameUI;
        currentScreen.OnScreenEnabled();
        CursorHiden();
    }


    //==================== STATIC ================

    public static void HideUI()
    {
        if (Instance.currentScreen == null)
            return;

        // Only the hooks and display change, while currentScreen and history stay, so ShowUI
        // brings back the same screen.
        UIScreen screen = Instance.currentScreen;
        screen.OnScreenDisabled();

        // The lambda reads currentScreen again after 1000 ms, so if the screen changes in that
        // time the new one is hidden instead; if none is current by then, none is hidden.
        screen.schedule.Execute(() => { if (Instance.currentScreen != null) Instance.currentScreen.style.display = DisplayStyle.None; })
            .StartingIn(1000);
    }


    public static void ShowUI()
    {
        if (Instance.currentScreen == null)
            return;

        // Display returns at once, but a HideUI timer still pending from the last second sets it
        // back to None when it fires.
        Instance.currentScreen.style.display = DisplayStyle.Flex;
        Instance.currentScreen.OnScreenEnabled();
    }


    public static void ActivateQuestTracking()
    {
        if (Instance.inGameUI == null)
            return;

        Instance.inGameUI.ToggleQuestTracker();
    }


    public static bool IsMainMenuActive()
    {
        // Reads the display style, unlike IsScreenVisible, which reads the history.
        return Instance.mainMenuScreen.style.display == DisplayStyle.Flex;
    }


    public static void ShowBossTitle()
    {
        Instance.ShowScreen(Instance.bossIntro);
    }


    public static void HideBossTitle()
    {
        // Disables the intro and nulls currentScreen but leaves the intro in screenHistory.
        Instance.HideScreen(Instance.bossIntro);
    }


    //================== WWISE =======================
    public static void PlayClickSound()
    {
        PlaySound(soundEvents.ClicSound);
    }

    public static void PlayOverSound()
    {
        PlaySound(soundEvents.OverSound);
    }

    public static void PlayOpenMenuSound()
    {
        PlaySound(soundEvents.OpenMenu);
    }

    public static void PlayCloseMenuSound()
    {
        PlaySound(soundEvents.CloseMenu);
    }


    public static void PlayShopEntered()
    {
        PlaySound(soundEvents.OnShopEntered);
    }

    public static void PlayShopEnteredVoice()
    {
        PlaySound(soundEvents.OnShopEnteredVoice);
    }

    public static void PlayItemBought()
    {
        PlaySound(soundEvents.OnItemBought);
    }

    public static void PlayShopExited()
    {
        PlaySound(soundEvents.OnShopExited);
    }

    public static void PlayLevelUp()
    {
        PlaySound(soundEvents.LevelUp);
    }

    public static void PlayGainGold()
    {
        PlaySound(soundEvents.GainGold);
    }

    public static void PlayEatApple()
    {
        PlaySound(soundEvents.EatApple);
    }

    public static void PlayEquipePotion()
    {
        PlaySound(soundEvents.EquipePotion);
    }

    public static void PlayQuestAcceptation()
    {
        PlaySound(soundEvents.QuestAcceptation);
    }

    public static void PlayQuestCompletion()
    {
        PlaySound(soundEvents.QuestCompletion);
    }

    public static void PlaySound(AK.Wwise.Event sound)
    {
        // Unset events are skipped; the rest post on the controller's GameObject.
        if (sound == null)
            return;

        sound.Post(Instance.gameObject);
    }


    //================== END WWISE ===========================

    public void CursorVisible(ParamList _param = null)
    {
        // Confined keeps the visible cursor inside the game window.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
    }

    public void CursorHiden(ParamList _param = null)
    {
        // Locked hides the cursor and holds it at the window centre.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public bool IsCursorVisible()
    {
        return Cursor.visible;
    }
}
