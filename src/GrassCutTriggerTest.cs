/*
 * Briefly enables cutting on the sibling TestCutting component when StartCutting runs while
 * active; scene changes reset active by build index and stop cutting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GrassCutTriggerTest : MonoBehaviour
{
    public bool active = true;

    private TestCutting testCutting;
    private PlayerController playerController;

    private void Awake()
    {
        testCutting = GetComponent<TestCutting>();
        playerController = FindObjectOfType<PlayerController>();
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    private void OnDestroy()
    {
        // Pairs with the subscription in Awake so the static event stops calling this destroyed
        // object.
        SceneManager.activeSceneChanged -= OnSceneChanged;
    }

    private void OnSceneChanged(Scene old, Scene current)
    {
        // Build indices 0 to 2 allow cutting; index 3 disables it.
        active = current.buildIndex <= 2;
        testCutting.updateCuts = false;
    }

    public IEnumerator StartCutting()
    {
        if (active)
        {
            testCutting.updateCuts = true;
            // Keeps cuts updating for about 0.1 seconds of scaled time; StartCutting must be
            // started through StartCoroutine.
            yield return new WaitForSeconds(0.1f);
            testCutting.updateCuts = false;
        }
    }
}
