/*
 * Runs the engineer's dialogue and the "Quest_Engineer" quest. Start builds the offer choice,
 * marks the quest completed if QuestManager already lists it, and sets dialogueId to 0 for a first
 * meeting or to 5 otherwise. Each trigger takes one path: progress dialogue while the quest is
 * accepted, the introduction on a first meeting, the offer choice after that, or a random chat
 * once the quest is done. Handing the quest in removes four crab claws and completes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static QuestManager;

public class InteractableNPCEngineer : Interactable
{

    private DialogueManager dialogueManager;
    private NPCData npcData;
    private Animator animator;
    public bool isQuestEngineerAccepted;
    public bool isQuestEngineerCompleted;
    private QuestDatas questEngineer;
    public string id;
    public int dialogueId;
    private DialogChoice choice;

    [SerializeField]
    AK.Wwise.Event enginerHello;

    protected override void Start()
    {
        base.Start();

        choice = new DialogChoice
        {
            dialog = new Dialog("Engineer", "I have so much work. If only I had crab claws to enhance my tools, I would be much faster !"),
            choice = new List<DialogChoice.Choice> {
                new DialogChoice.Choice { text = "I will help You", action = () => 
                { 
                    // Only the flag is set here, and questEngineer is filled later by the
                    // SelectedQuests scan in OnTrigger.
                    isQuestEngineerAccepted = true;
                    QuestManager.Instance.AcceptQuest("Quest_Engineer");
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
            if(quest == "Quest_Engineer")
            {
                isQuestEngineerCompleted = true;
            }
        }

        // A dialogueId of 0 plays the introduction, and 5 skips it and shows the offer choice
        // instead.
        if (!GameManager.Instance.IsAlreadyInteracting("Engineer"))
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

        // A finished quest clears the accepted flag so the switch below is used, and the roll
        // gives 1 to 4 because the int upper bound is excluded.
        if (isQuestEngineerCompleted)
        {
            isQuestEngineerAccepted = false;
            dialogueId = UnityEngine.Random.Range(1, 5);
        }
        else
        {
            // The loop does not stop early, so if several entries match, the last one is kept.
            foreach (var quest in QuestManager.Instance.SelectedQuests)
            {
                if (quest.quest.ID == "Quest_Engineer")
                {
                    questEngineer = quest;
                    isQuestEngineerAccepted = true;
                }
            }
        }

        if (isQuestEngineerAccepted)
        {
            // Any task ID other than 1 replays the reminder scene, and task 1 leads to the
            // hand-in.
            if(questEngineer.currentTaskID != 1)
            {
                dialogueManager.StartScene("EngineerQuest_1");
            }
            else
            {
                dialogueManager.StartScene("EngineerQuest_2");

                Inventory.RemoveItem("Crab claws", 4);
                QuestManager.Instance.CompleteQuest("Quest_Engineer");

                // Setting the flag makes later triggers use the random chat path.
                isQuestEngineerCompleted = true;
            }
        }
        else
        {
            switch (dialogueId)
            {
                case 0:
                    dialogueManager.StartScene(id + "_0");
                    GameManager.Instance.AddFirstTimeDialogueNPC("Engineer");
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
        enginerHello.Post(gameObject);

        // The method has no yield, so its body, including the sound post, runs as soon as it is
        // called.
        return base.OnTrigger();
    }

    public override IEnumerator OffTrigger()
    {
        return base.OffTrigger();
    }
}
