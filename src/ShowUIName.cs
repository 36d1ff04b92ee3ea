using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ShowUIName : MonoBehaviour
{
    public UnityEvent onIntroEnd;

    public void StartUICoroutine()
    {
        StartCoroutine(ShowBossUI());
    }
    /// <summary>
    /// Shows the boss intro screen for three seconds, then switches back to the in-game UI and
    /// raises onIntroEnd.
    /// </summary>
    public IEnumerator ShowBossUI()
    {
        UIController.Instance.ShowScreen(UIController.Instance.bossIntro);
        Debug.Log("Show Boss UI");
        yield return new WaitForSeconds(3);
        UIController.Instance.ShowScreen(UIController.Instance.inGameUI);
        Debug.Log("Show InGame UI");
        onIntroEnd?.Invoke();
    }
}
