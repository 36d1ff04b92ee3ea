/*
 * Loads every dialogue scene once from a JSON text asset and keeps one persistent instance. It
 * turns a named scene into a list of Dialog entries and broadcasts that list through EventManager.
 * StartScene runs the steps in a fixed order: SetCurrentScene picks the index by name, GetLines
 * rebuilds dialogList from that index, and then OnDialogueTriggered and OnDialogueStart are
 * raised. Because currentSceneIndex and dialogList are shared between these steps, SetCurrentScene
 * must run before GetLines. A one-off tutorial path plays the opening scene after a delay when
 * play is first pressed in a new game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// JsonUtility maps JSON keys to fields by name, so the field names in these serializable
    /// classes must match the keys in the asset.
    /// </summary>
    [System.Serializable]
    private class DialogueScene
    {
        public string sceneName;
        public List<DialogueLine> lines;
    }

    [System.Serializable]
    private class DialogueLine
    {
        public string speaker;
        public string text;
    }

    [System.Serializable]
    private class DialogueData
    {
        public List<DialogueScene> dialogues;
    }

    public static DialogueManager Instance { get; private set; }

    private List<DialogueScene> dialogueScenes;
    private int currentSceneIndex;
    private List<Dialog> dialogList;

    [SerializeField]
    private TextAsset dialogueText;

    private Scene scene;

    /// <summary>
    /// The first instance to wake becomes Instance and survives scene loads, and any later copy
    /// destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        if (dialogueText == null)
        {
            Debug.LogError("Failed to load dialogue data.");
            return;
        }

        // Start runs once per instance, so the asset is parsed once and the scene captured below
        // is the one that was active when this manager started.
        dialogueScenes = JsonUtility.FromJson<DialogueData>(dialogueText.text).dialogues;

        scene = SceneManager.GetActiveScene();

        if (GameManager.isNewGame)
        {
            // The tutorial listener is added only for a new game with the tutorial enabled and
            // only in the scene at build index 1.
            if(!GameManager.Instance.deactiveTuto && scene.buildIndex == 1)
                EventManager.AddListener("OnButtonPlayClicked", OnGameFirstStart);
        }
    }

    public List<string> GetAllSceneNames()
        {
            List<string> sceneNames = new List<string>();
            foreach (var scene in dialogueScenes)
            {
                sceneNames.Add(scene.sceneName);
            }
            return sceneNames;
        }

    public void GetLines()
    {
        // An index equal to or past Count is treated like a missing list, so an empty dialogues
        // array also stops here.
        if (dialogueScenes == null || dialogueScenes.Count <= currentSceneIndex)
        {
            Debug.LogError("DialogueScenes is null.");
            return;
        }

        DialogueScene currentScene = dialogueScenes[currentSceneIndex];

        if (currentScene == null)
        {
            Debug.LogError("CurrentScene is null.");
            return;
        }

        // A new list is allocated on each call, so a list already sent with OnDialogueTriggered
        // keeps its contents.
        dialogList = new List<Dialog>();

        foreach (var line in currentScene.lines)
        {
            Dialog dialog = new Dialog(line.speaker, line.text);
            dialogList.Add(dialog);
        }

        // Lines with an empty speaker only log a warning and are still added by the loop above.
        foreach (var line in currentScene.lines)
        {
            if (string.IsNullOrEmpty(line.speaker))
            {
                Debug.LogWarning($"talkerName is null or empty for line: {line.text}");
            }
        }
    }

    public void StartScene(string _sceneName, string talker = null)
    {
        SetCurrentScene(_sceneName);
        GetLines();
        if (dialogList == null)
        {
            Debug.LogError("DialogList is null.");
            return;
        }
        EventManager.TriggerEvent("OnDialogueTriggered", new ParamList { { "dialog", dialogList } });
        // When no talker is passed, the name sent is the talkerName of the first line.
        EventManager.TriggerEvent("OnDialogueStart", new ParamList { { "Name", talker == null ? dialogList[0].talkerName : talker } });
    }

    void OnGameFirstStart(ParamList param)
    {
        SetCurrentScene("Waking up on the island");
        GetLines();
        if (dialogList == null)
        {
            Debug.LogError("DialogList is null.");
            return;
        }
        StartCoroutine(StartFirstDialogWithDelay());
        // Removing the listener here makes the opening dialogue run only once.
        EventManager.RemoveListener("OnButtonPlayClicked", OnGameFirstStart);
    }

    private IEnumerator StartFirstDialogWithDelay()
    {
        // After the 1.5 second wait this path raises only OnDialogueTriggered and not
        // OnDialogueStart.
        yield return new WaitForSeconds(1.5f);
        EventManager.TriggerEvent("OnDialogueTriggered", new ParamList { { "dialog", dialogList } });
    }

    public void SetCurrentScene(string sceneName)
    {
        for (int i = 0; i < dialogueScenes.Count; i++)
        {
            if (dialogueScenes[i].sceneName == sceneName)
            {
                currentSceneIndex = i;
                return;
            }
        }

        // A name with no match only logs a warning and leaves currentSceneIndex unchanged.
        Debug.LogWarning("SceneName introuvable: " + sceneName);
    }
}
