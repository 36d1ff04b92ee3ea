/*
 * Plays menu, world and dungeon themes through Wwise on one object kept across scene loads. Menu
 * events switch between the menu and world themes. Update polls the active scene each frame: any
 * scene other than build index 0 swaps to the dungeon theme, and returning to index 0 swaps back
 * to the world theme. isPlaying marks whether a world or dungeon theme is meant to run, and it
 * gates re-posting a song when an event ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OldSoundManager : MonoBehaviour
{
    [SerializeField] private AK.Wwise.Event themeMenu;
    [SerializeField] private AK.Wwise.Event themeWorld;
    [SerializeField] private AK.Wwise.Event themeDungeon;

    bool isPlaying = false;
    /// <summary>
    /// Shared by the menu and world themes and by PlayOtherSound, so each stop call stops whichever
    /// of them was posted last.
    /// </summary>
    uint ThemeSongID;
    /// <summary>
    /// Kept separate so the dungeon theme can be faded out without touching the menu or world
    /// theme's ID.
    /// </summary>
    uint ThemeSongDungeonID;

    Scene scene;
    /// <summary>
    /// Latches the scene check in Update, so each swap runs once per scene change rather than every
    /// frame.
    /// </summary>
    private bool isInDungeon;

    static OldSoundManager instance;

    /// <summary>
    /// The first instance survives scene loads and the others are discarded.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            if (!instance)
            {
                instance = FindAnyObjectByType<OldSoundManager>();
            }
            else
            {
                Debug.Log("DESTROY SONG");
                Destroy(this.gameObject);
            }
        }
    }

    void Start()
    {
        // Copies destroyed in Awake skip listener registration, so each event reaches only the
        // surviving instance.
        if (instance != this)
            return;

        EventManager.AddListener("OnPlayThemeMenu", PlayThemeMenu);
        EventManager.AddListener("OnPlayThemeWorld", PlayThemeWorld);
        // StopThemeMenu is added before PlayThemeWorld, so if listeners run in the order added,
        // the menu's ID is stopped before PlayThemeWorld overwrites it.
        EventManager.AddListener("OnButtonPlayClicked", StopThemeMenu);
        EventManager.AddListener("OnButtonPlayClicked", PlayThemeWorld);
        EventManager.AddListener("OnReturnToMenu", StopThemeWorld);
        EventManager.AddListener("OnReturnToMenu", PlayThemeMenu);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener("OnPlayThemeMenu", PlayThemeMenu);
        EventManager.RemoveListener("OnPlayThemeWorld", PlayThemeWorld);
        EventManager.RemoveListener("OnButtonPlayClicked", StopThemeMenu);
        EventManager.RemoveListener("OnButtonPlayClicked", PlayThemeWorld);
        EventManager.RemoveListener("OnReturnToMenu", StopThemeWorld);
        EventManager.RemoveListener("OnReturnToMenu", PlayThemeMenu);
    }

    private void Update()
    {
        scene = SceneManager.GetActiveScene();
        if (scene.buildIndex != 0 && !isInDungeon)
        {
            Debug.Log("he1111re");
            isInDungeon = true;
            // Fades out the menu or world theme linearly over 1500 ms as the dungeon theme starts.
            AkSoundEngine.StopPlayingID(ThemeSongID, 1500, AkCurveInterpolation.AkCurveInterpolation_Linear);
            PlayThemeDungeon(null);
        }

        if (scene.buildIndex == 0 && isInDungeon)
        {
            Debug.Log("here");
            isInDungeon = false;
            StopThemeDungeon(null);
            PlayThemeWorld(null);
        }
    }

    void OnSoundEnded(object in_cookie, AkCallbackType callType, object in_info)
    {
        // When a posted event reports its end while a theme should be playing, the event named by
        // the callback cookie is posted again.
        if (callType == AkCallbackType.AK_EndOfEvent && isPlaying)
        {
            PlayOtherSound((string)in_cookie);
        }
    }

    void PlayOtherSound(string _songName)
    {
        if (isPlaying)
        {
            // The new playing ID replaces ThemeSongID, so StopThemeWorld can still stop the
            // replayed song.
            ThemeSongID = AkSoundEngine.PostEvent(_songName, this.gameObject);
        }
    }

    void PlayThemeMenu(ParamList _param)
    {
        // Playing the menu theme leaves isPlaying unchanged; only the world and dungeon themes set
        // it.
        ThemeSongID = themeMenu.Post(this.gameObject);
    }

    void StopThemeMenu(ParamList _param)
    {
        AkSoundEngine.StopPlayingID(ThemeSongID, 1500, AkCurveInterpolation.AkCurveInterpolation_Linear);
        Debug.Log("Stop Theme Menu");
    }
    void PlayThemeWorld(ParamList _param)
    {
        isPlaying = true;
        ThemeSongID = themeWorld.Post(this.gameObject);
    }

    void StopThemeWorld(ParamList _param)
    {
        isPlaying = false;
        AkSoundEngine.StopPlayingID(ThemeSongID, 1500, AkCurveInterpolation.AkCurveInterpolation_Linear);
    }
    void PlayThemeDungeon(ParamList _param)
    {
        isPlaying = true;
        ThemeSongDungeonID = themeDungeon.Post(this.gameObject);
    }

    void StopThemeDungeon(ParamList _param)
    {
        isPlaying = false;
        AkSoundEngine.StopPlayingID(ThemeSongDungeonID, 1500, AkCurveInterpolation.AkCurveInterpolation_Linear);
    }
}
