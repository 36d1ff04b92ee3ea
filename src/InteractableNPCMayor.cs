/*
 * Runs the mayor's dialogue, the "Quest_Mayor" quest, and the hand-in of "Quest_1", which uses the
 * CartQuest scenes. Start builds the mayor's offer choice, marks that quest completed if
 * QuestManager lists it, and sets dialogueId to 0 for a first meeting or to 5 otherwise. On each
 * trigger an active Quest_1 comes first, then an accepted mayor quest, and otherwise the
 * introduction, the offer choice or a random chat. Completing the mayor quest removes three
 * pearls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableNPCMayor : Interactable
{

    private DialogueManager dialogueManager;
    private NPCData npcData;
    private Animator animator;
    /// <summary>
    /// This flag is set by the scan in OnTrigger and cleared only after Quest_1 is completed in
    /// this class.
    /// </summary>
    private bool isQuest1;
    private QuestManager.QuestDatas quest1;
    public bool isQuestMayorAccepted;
    public bool isQuestMayorCompleted;
    private QuestManager.QuestDatas questMayor;
    public string id;
    public int dialogueId;
    private DialogChoice choice;

    [SerializeField]
    AK.Wwise.Event mayorHello;

    protected override void Start()
    {
        base.Start();

        choice = new DialogChoice
        {
            dialog = new Dialog("Mayor", "Protector, I need your help. It’s almost my granddaughter’s birthday, and I’d like to give her a pearl necklace. Could you bring one for me ?"),
            choice = new List<DialogChoice.Choice> {
                new DialogChoice.Choice { text = "I will help You", action = () => 
                { 
                    // Only the flag is set here, and questMayor is filled later by the
                    // SelectedQuests scan in OnTrigger.
                    isQuestMayorAccepted = true; 
                    QuestManager.Instance.AcceptQuest("Quest_Mayor");
                } 
                },
                new DialogChoice.Choice { text = "Not now, sorry.", action = () => Debug.Log("") }
            }
        };

        dialogueManager = FindFirstObjectByType<DialogueManager>();

        // Reading the completed list restores the finished state for this object, for example
        // after loading a save.
        foreach (var quest in QuestManager.Instance.completedQuests)
        {
            if(quest == "Quest_Mayor")
            {
                isQuestMayorCompleted = true;
            }
        }

        // A dialogueId of 0 plays the introduction, and 5 skips it and shows the offer choice
        // instead.
        if (!GameManager.Instance.IsAlreadyInteracting("Mayor"))
            dialogueId = 0;
        else
            dialogueId = 5;

        if (dialogueManager == null)
        {
            Debug.LogError("No DialogueManager found.");
        }
    }
    public override IEnumerator OnTrigger()
    {
        animator = GetComponent<Animator>();
        dialogueManager = FindFirstObjectByType<DialogueManager>();

        // A finished quest clears the accepted flag so the switch below can run, and the roll
        // gives 1 to 4 because the int upper bound is excluded.
        if (isQuestMayorCompleted)
        {
            isQuestMayorAccepted = false;
            dialogueId = UnityEngine.Random.Range(1, 5);
        }

        // Quest_1 is looked for on every trigger, while Quest_Mayor is looked for only until it is
        // completed; the loop keeps the last match for each.
        foreach (var quest in QuestManager.Instance.SelectedQuests)
        {
            if(quest.quest.ID == "Quest_1")
            {
                isQuest1 = true;
                quest1 = quest;
            }
            if (!isQuestMayorCompleted)
            {
                if(quest.quest.ID == "Quest_Mayor")
                {
                    questMayor = quest;
                    isQuestMayorAccepted = true;
                }
            }
        }

        // Quest_1 is checked first, so while it is active the mayor's own quest and chat scenes do
        // not play.
        if (isQuest1)
        {
            // Any task ID other than 2 replays CartQuest_1, and task 2 leads to the hand-in that
            // completes Quest_1.
            if(quest1.currentTaskID != 2)
            {
                dialogueManager.StartScene("CartQuest_1");
            }
            else
            {
                dialogueManager.StartScene("CartQuest_2");
                QuestManager.Instance.CompleteQuest("Quest_1");
                isQuest1 = false;
            }
        }
        else if (isQuestMayorAccepted)
        {

            if(questMayor.currentTaskID != 1)
            {
                dialogueManager.StartScene("MayorQuest_1");
            }
            else
            {
                dialogueManager.StartScene("MayorQuest_2");

                // Three pearls are removed before the quest is marked complete in QuestManager.
                Inventory.RemoveItem("Pearl", 3);
                QuestManager.Instance.CompleteQuest("Quest_Mayor");


                isQuestMayorCompleted = true;
                // Clearing the accepted flag as well sends the next trigger to the switch, where
                // the completed branch has rolled a chat scene.
                isQuestMayorAccepted = false;
            }
        }
        else
        {
            switch (dialogueId)
            {
                case 0:
                    dialogueManager.StartScene(id + "_0");
                    GameManager.Instance.AddFirstTimeDialogueNPC("Mayor");
                    // Switching to 5 makes the next trigger show the quest offer instead of the
                    // introduction.
                    dialogueId = 5;
                    break;
                case 1:
                    dialogueManager.StartScene(id + "_1");
                    break;
                case 2:
                    dialogueManager.StartScene(id + "_2");
                    break;
                case 3:
                    dialogueManager.StartScene(id + "_3");
                    break;
                case 4:
                    dialogueManager.StartScene(id + "_4");
                    break;
                case 5:
                    EventManager.TriggerEvent("OnAddChoice", new ParamList { { "choice", choice } });
                    break;
            }
        }


        animator.SetBool("isTalking", true);
        mayorHello.Post(gameObject);

        // The method has no yield, so its body, including the sound post, runs as soon as it is
        // called.
        return base.OnTrigger();
    }

    public override IEnumerator OffTrigger()
    {
        return base.OffTrigger();
    }
}
