/*
 * Drives a full-screen fade by writing a 0-to-1 "FadeAmount" onto one material that Awake loads.
 * FadeIn and FadeOut are static coroutines sharing that material and a single timer, so an
 * instance must have run Awake first, and overlapping fades would overwrite each other's timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFadeEffect : MonoBehaviour
{

    private static Material mat;
    private static float fadeTimer;
    public const float defaultFadeDuration = 2f;



    void Awake()
    {
        mat = Resources.Load<Material>("FadeEffectPostFX");
        if (mat == null)
        {
            Debug.LogError("Fade material not found");
        }
    }

    public static IEnumerator FadeIn(string sceneToLoad = "Loading", float duration = defaultFadeDuration)
    {
        EventManager.TriggerEvent("OnFadeIn");
        UIController.HideUI();

        fadeTimer = 0f;
        while (fadeTimer < duration)
        {
            fadeTimer += Time.deltaTime;
            // With duration 2 and timer 0.5 this writes 0.25; the final frame can overshoot past
            // 1, so the value is set to exactly 1 after the loop.
            mat.SetFloat("FadeAmount", fadeTimer / duration);
            yield return null;
        }
        mat.SetFloat("FadeAmount", 1f);

        // A null or empty scene name skips loading and leaves the screen fully faded.
        if (!string.IsNullOrEmpty(sceneToLoad))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneToLoad);
        }
    }

    public static IEnumerator FadeOut(float duration = defaultFadeDuration, bool showUI = true)
    {
        EventManager.TriggerEvent("OnFadeOut");

        fadeTimer = duration;
        while (fadeTimer > 0)
        {
            fadeTimer -= Time.deltaTime;
            // The last step can drop below zero, which is why the amount is reset to 0 at the end.
            mat.SetFloat("FadeAmount", fadeTimer / duration);
            yield return null;
        }

        if (showUI)
        {
            UIController.ShowUI();
        }

        mat.SetFloat("FadeAmount", 0f);
    }



}
