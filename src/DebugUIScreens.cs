/*
 * Every frame, rewrites a TextMeshPro label with two lists read from the UIController singleton:
 * the requested screens and the screen history, one entry per line.
 */
using TMPro;
using UnityEngine;

public class DebugUIScreens : MonoBehaviour
{
    //Variables
    public UIController UIController;
    public TextMeshProUGUI debugText;
    //Functions
    private void Start()
    {
        UIController = UIController.Instance;
        debugText = GetComponentInChildren<TextMeshProUGUI>();
    }
    private void Update()
    {
        debugText.text = "Debug UI Screens\n" +
        "requestedScreens : \n";
        foreach (UIScreen screen in UIController.requestedScreens)
        {
            // Keeps only the text before the first space of each requested screen's string form,
            // while the history list below prints the full string.
            debugText.text += screen.ToString().Substring(0, screen.ToString().IndexOf(" ")) + "\n";
        }
        debugText.text += "\nscreenHistory : \n";
        foreach (UIScreen screen in UIController.screenHistory)
        {
            debugText.text += screen + "\n";
        }
    }
}
