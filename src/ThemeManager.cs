/*
 * Drives Wwise music from the game's states. One persistent instance loads the theme sound banks,
 * sets initial game and music states, starts the main music, and then maps each GameManager state
 * change onto a Wwise state. The change events carry nothing it uses, so the handlers read the
 * current state back from GameManager.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
    public static ThemeManager instance;
    /// <summary>
    /// Guards the setup in Init, so banks are loaded and listeners added once per instance.
    /// </summary>
    private bool isInitialized;

    [Header("SoundBank")]
    [SerializeField] List<AK.Wwise.Bank> themeBank = null;

    [Header("GameState variables")]
    [SerializeField] private AK.Wwise.State Game_InGame = null;
    [SerializeField] private AK.Wwise.State Game_MainMenu = null;
    [SerializeField] private AK.Wwise.State Game_GameOver = null;
    [SerializeField] private AK.Wwise.State Game_Paused = null;
    [SerializeField] private AK.Wwise.State Game_None = null;

    [Header("MusicState variables")]
    [SerializeField] private AK.Wwise.State Music_Combat = null;
    [SerializeField] private AK.Wwise.State Music_Boss = null;
    [SerializeField] private AK.Wwise.State Music_BossFinal = null;
    [SerializeField] private AK.Wwise.State Music_Puzzles = null;
    [SerializeField] private AK.Wwise.State Music_Dungeon = null;
    [SerializeField] private AK.Wwise.State Music_Menu = null;
    [SerializeField] private AK.Wwise.State Music_Exploration = null;
    [SerializeField] private AK.Wwise.State Music_Town = null;
    [SerializeField] private AK.Wwise.State Music_None = null;

    [Header("Wwise Music Event")]
    [SerializeField] private AK.Wwise.Event MainMusic_Play = null;
    [SerializeField] private AK.Wwise.Event MainMusic_Stop = null;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // The first instance becomes the shared one; any later copy destroys its object and
        // returns before loading banks or adding listeners.
        if (instance == null)
        {
            instance = this;
            // Passing the component keeps its whole GameObject alive across scene loads.
            DontDestroyOnLoad(this);
       
        }
        else
        {
            Debug.LogWarning("ThemeManager already exist !  Destroying new instance.");
            Destroy(gameObject);
            return;
        }

        if (!isInitialized)
        {
            LoadSoundBanks();
            // Both states start at None here, and Start then moves them to the menu values.
            SetWwiseGameState(GameManager.States.None);
            SetWwiseMusicState(GameManager.WorldState.None);
            EventManager.AddListener("OnStateChanged", this.WwiseSwitchGameState);
            EventManager.AddListener("OnWorldStateChanged", this.WwiseSwitchMusicState);
        }

        isInitialized = true; 
    }

    private void LoadSoundBanks() //loads all the GameSound soundbanks in the field
    {
        // An empty list only logs a warning, and no bank is loaded.
        if (themeBank.Count > 0)
        {
            foreach (AK.Wwise.Bank bank in themeBank)
            {
                bank.Load();
            }
            Debug.Log("SoundBanks have been loaded.");
        }
        else
        {
            Debug.LogWarning("Soundbanks list is empty ! Are the banks assigned to the ThemeManager ?");
        }        
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener("OnStateChanged", this.WwiseSwitchGameState);
        EventManager.RemoveListener("OnWorldStateChanged", this.WwiseSwitchMusicState);
    }

    private void Start()
    {
        // The MainMenu case also sets GameManager's world state to Menu.
        SetWwiseGameState(GameManager.States.MainMenu);
        SetWwiseMusicState(GameManager.WorldState.Menu);
        MainMusic_Play.Post(this.gameObject);
        // Sets the MusicVolume game parameter to 50 once at start.
        AkSoundEngine.SetRTPCValue("MusicVolume", 50);           
    }

    /// <summary>
    /// Ignores the parameter and reads the current state from GameManager, so the Wwise state
    /// matches GameManager at the moment the event fires.
    /// </summary>
    private void WwiseSwitchGameState(ParamList _param){
        SetWwiseGameState(GameManager.GetCurrentState());
    }

    private void WwiseSwitchMusicState(ParamList _param){
        SetWwiseMusicState(GameManager.GetCurrentWorldState());
    }

    // switch the state of the game, tell wwise what to play {GameState}
    private void SetWwiseGameState(GameManager.States gameState)
    {
     // A state with no case here leaves the Wwise game state unchanged.
     switch (gameState)
        {
            case GameManager.States.MainMenu: 
                Game_MainMenu.SetValue();
                // Entering the main menu also forces the world state to Menu, so the world state
                // follows the game state here.
                GameManager.SetWorldState(GameManager.WorldState.Menu);
                break;

            case GameManager.States.InGame: 
                Game_InGame.SetValue(); 
                break;

            case GameManager.States.GameOver: 
                Game_GameOver.SetValue(); 
                break;

            case GameManager.States.Paused: 
                Game_Paused.SetValue(); 
                break;

            case GameManager.States.None:
                Game_None.SetValue();
                break;

        }
    }

    // switch the state of the music, tell wwise what to play {MusicState}
     private void SetWwiseMusicState(GameManager.WorldState musicState)
    {
        // Each WorldState maps to the Wwise music state of the same name; values without a case
        // leave the music state unchanged.
        switch (musicState)
        {
            case GameManager.WorldState.Menu:
                Music_Menu.SetValue();
                break;

            case GameManager.WorldState.Exploration:
                Music_Exploration.SetValue();
                break;

            case GameManager.WorldState.Combat:
                Music_Combat.SetValue();
                break;

            case GameManager.WorldState.Boss: 
                Music_Boss.SetValue(); 
                break;         

            case GameManager.WorldState.BossFinal:
                Music_BossFinal.SetValue();
                break;

            case GameManager.WorldState.Puzzles:
                Music_Puzzles.SetValue();
                break;

            case GameManager.WorldState.Dungeon:
                Music_Dungeon.SetValue();
                break;

            case GameManager.WorldState.Town:
                Music_Town.SetValue();
                break;            

             case GameManager.WorldState.None:
                Music_None.SetValue();
                break;
        }
    }
}
