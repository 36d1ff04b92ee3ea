/*
 * Keeps one manager alive across scene loads. Its static game and world states change only through
 * SetState and SetWorldState, and each real change raises exit, enter and changed events whose
 * names are built from the enum members. Scene changes go through the Loading scene: when Loading
 * becomes active it loads sceneToLoad, so SetSceneToLoad has to be called before Loading is
 * loaded. The fade starts only when the scene that becomes active is sceneToLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton kept across loads. It holds the game and world states and raises their enter, exit
/// and changed events; it takes every scene change through the Loading scene, which loads the
/// scene to load, and clears the screen once that scene is active.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// The event names come from these member names: moving from MainMenu to InGame raises
    /// "OnExitMainMenu" and then "OnEnterInGame", so renaming a member also renames its events.
    /// </summary>
    public enum States
    {
        None,
        MainMenu,
        InGame,
        Paused,
        GameOver
    }

    /// <summary>
    /// Built into event names the same way, for example Combat to Town raises "OnExitWorldCombat"
    /// and then "OnEnterWorldTown".
    /// </summary>
    public enum WorldState
    {
        None,
        Menu,
        Exploration,
        Combat,
        Town,
        Dungeon,
        Boss,
        BossFinal,
        Puzzles
    }

    public static GameManager Instance { get; private set; }

    public static bool isNewGame = true;
    public static bool isPlayerDead;

    /// <summary>
    /// Both states start at None, so the first SetState(MainMenu) raises "OnExitNone". Being
    /// static, they are shared by every instance and outlive any one manager.
    /// </summary>
    private static States currentState = States.None;
    private static WorldState currentWorldState = WorldState.None;

    public bool deactiveTuto;
    public List<string> VillagersAngry = new List<string>();

    private string teleporter = "";
    /// <summary>
    /// Used by the Loading scene; until SetSceneToLoad is called it stays "TutoIsland".
    /// </summary>
    private string sceneToLoad = "TutoIsland";
    private HashSet<string> greetedNPCs = new HashSet<string>();
    private HashSet<string> deactivatedScenes = new HashSet<string>();

    private void Awake()
    {
        // A duplicate from a reloaded scene destroys itself before it subscribes, so only the kept
        // manager reacts to scene changes.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.activeSceneChanged += OnActiveSceneChanged;
    }

    private void OnDestroy()
    {
        // Only the kept instance subscribed, so only that instance unsubscribes.
        if (Instance == this)
            SceneManager.activeSceneChanged -= OnActiveSceneChanged;
    }

    private void OnActiveSceneChanged(Scene previous, Scene next)
    {
        if (next.name == "Loading")
            SceneManager.LoadScene(sceneToLoad);
        else if (next.name == sceneToLoad)
            StartCoroutine(CameraFadeEffect.FadeOut());
    }

    /// <summary>
    /// The new state is set before the events, so listeners read it.
    /// </summary>
    public static void SetState(States state)
    {
        // Setting the current state again raises no event.
        if (state == currentState)
            return;

        States previous = currentState;
        currentState = state;
        EventManager.TriggerEvent("OnExit" + previous);
        EventManager.TriggerEvent("OnEnter" + state);
        EventManager.TriggerEvent(StateEvent.OnStateChanged);
    }

    public static States GetCurrentState()
    {
        return currentState;
    }

    public static void SetWorldState(WorldState state)
    {
        if (state == currentWorldState)
            return;

        WorldState previous = currentWorldState;
        currentWorldState = state;
        EventManager.TriggerEvent("OnExitWorld" + previous);
        EventManager.TriggerEvent("OnEnterWorld" + state);
        EventManager.TriggerEvent(StateEvent.OnWorldStateChanged);
    }

    public static WorldState GetCurrentWorldState()
    {
        return currentWorldState;
    }

    public void SetTeleporter(string key)
    {
        teleporter = key;
    }

    public string GetTeleporter()
    {
        return teleporter;
    }

    public void SetSceneToLoad(string sceneName)
    {
        sceneToLoad = sceneName;
    }

    public void DeactivateScene(string id)
    {
        // A set, so deactivating the same id twice has no further effect.
        deactivatedScenes.Add(id);
    }

    public bool IsAlreadyInteracting(string npc)
    {
        return greetedNPCs.Contains(npc);
    }

    public void AddFirstTimeDialogueNPC(string npc)
    {
        greetedNPCs.Add(npc);
    }
}
