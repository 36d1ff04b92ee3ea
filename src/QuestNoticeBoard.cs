using UnityEngine;

/// <summary>
/// Script qui défini le comportement des tableaux de quêtes permettant l'acceptation de quête, elle hérite du parent interactable
/// </summary>
public class QuestNoticeBoard : Interactable
{
    private DialogueManager dialogueManager;

    // Initialisation
    protected override void Start()
    {
        base.Start();
        dialogueManager = FindFirstObjectByType<DialogueManager>();

        // Vérification du manager
        if(dialogueManager == null)
        {
            Debug.LogError("No DialogueManager found.");
        }
    }

    // Méthode de déclenchement de l'évènement, ici le trigger lance une scène de dialogue
    public override System.Collections.IEnumerator OnTrigger()
    {
        // Both quests are accepted on every trigger; this board has no accepted or completed check
        // of its own.
        QuestManager.Instance.AcceptQuest("Extermination_1");
        QuestManager.Instance.AcceptQuest("Extermination_2");
        dialogueManager.StartScene("First Exterminations", null);
        // Marks the same scene id that was just started.
        GameManager.Instance.DeactivateScene("First Exterminations");
        yield return null;
    }
}
