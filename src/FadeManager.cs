using UnityEngine;
using TMPro;

public class FadeManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textStudio;

    private Color textColor;
    private float timer;

    private void Start()
    {
        // The text starts white and fully transparent.
        textColor = new Color(1, 1, 1, 0);
        textStudio.color = textColor;
    }
    private void Update()
    {
        TimerFadeText();
    }

    /// <summary>
    /// Hidden for 1 s, then fades in at 0.2 alpha per second until 4 s (about 0.6), then fades out
    /// at 0.5 per second, gone by about 5.2 s. Updates stop after 6 s.
    /// </summary>
    private void TimerFadeText()
    {
        if (timer < 6)
        {
            timer += Time.deltaTime;

            if (timer > 1 && timer < 4 && textColor.a < 1)
            {
                textColor.a += Time.deltaTime * 0.2f;
                textStudio.color = textColor;
            }
            if (timer > 4 && textColor.a > 0)
            {
                textColor.a -= Time.deltaTime * 0.5f;
                textStudio.color = textColor;
            }

        }
    }
}
