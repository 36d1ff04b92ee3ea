using UnityEngine;

/// <summary>
/// Script permettant de gérer le passage de la quête du charriot
/// </summary>
public class CartQuest : Interactable
{
    private DialogueManager dialogueManager;

    // Initialisation
    protected override void Start()
    {
        base.Start();
        dialogueManager = FindFirstObjectByType<DialogueManager>();

        // Vérification du manager
        if (dialogueManager == null)
        {
            Debug.LogError("No DialogueManager found.");
        }

        // Vérification de la quête en cours, si actif ou completé
        foreach (QuestManager.QuestDatas data in QuestManager.Instance.SelectedQuests)
        {
            if (data.quest.ID == "Quest_1")
            {
                gameObject.SetActive(false);
            }
        }

        // Vérification de la quête en cours, si actif ou completé
        foreach (string questId in QuestManager.Instance.completedQuests)
        {
            if (questId == "Quest_1")
            {
                gameObject.SetActive(false);
            }
        }
    }

    // Méthode de déclenchement de l'évènement, ici passage de la quête, lancement du nouveau dialogue et désactivation du trigger
    public override System.Collections.IEnumerator OnTrigger()
    {
        // The quest is accepted before its dialogue scene starts.
        QuestManager.Instance.AcceptQuest("Quest_1");
        dialogueManager.StartScene("CartQuest_0", null);
        // Marks the same scene id that was just started.
        GameManager.Instance.DeactivateScene("CartQuest_0");
        // Disabled so the trigger cannot fire again in this area.
        gameObject.SetActive(false);
        yield return null;
    }
}
