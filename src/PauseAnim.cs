/*
 * Slows KingBoss's Animator to a stop over a few frames when enabled, and restores normal speed
 * when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseAnim : MonoBehaviour
{
    [SerializeField] GameObject KingBoss;

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        StartCoroutine(FadeOutSpeed());
    }

    private void OnDisable()
    {
        KingBoss.GetComponent<Animator>().speed = 1;
    }

    IEnumerator FadeOutSpeed()
    {
        float speed = KingBoss.GetComponent<Animator>().speed;

        // Speed drops by 0.1 per frame, so from 1 it stops in about ten frames; the final line
        // pins it to 0 when the last step overshoots, as 0.95 reaching -0.05.
        while (speed > 0)
        {
            speed -= 0.1f;
            KingBoss.GetComponent<Animator>().speed = speed;
            yield return null;
        }

        KingBoss.GetComponent<Animator>().speed = 0;
    }

    IEnumerator FadeInSpeed()
    {
        float speed = KingBoss.GetComponent<Animator>().speed;

        while (speed < 1)
        {
            speed += 0.1f;
            KingBoss.GetComponent<Animator>().speed = speed;
            Debug.Log(speed);
            yield return null;
        }

        KingBoss.GetComponent<Animator>().speed = 1;
    }
}
