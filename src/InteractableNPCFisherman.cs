/*
 * Runs the fisherman's dialogue and the "Quest_Fisherman" quest. Start builds the offer choice,
 * marks the quest completed if QuestManager lists it, and sets dialogueId to 0 for a first meeting
 * or to 5 otherwise. Each trigger takes one path: a progress scene chosen by the quest's current
 * task while it is accepted, the introduction on a first meeting, the offer choice after that, or
 * a random chat once the quest is done. Handing the quest in takes fish and slime from Inventory
 * and completes the quest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableNPCFisherman : Interactable
{
    private DialogueManager dialogueManager;
    private NPCData npcData;
    private Animator animator;
    public bool isQuestFishermanAccepted;
    public bool isQuestFishermanCompleted;
    private QuestManager.QuestDatas questFisherman;
    public string id;
    public int dialogueId;
    private DialogChoice choice;

    [SerializeField]
    AK.Wwise.Event fisherManHello;

    protected override void Start()
    {
        base.Start();

        choice = new DialogChoice
        {
            dialog = new Dialog("Fisherman", "Oh misery. I would love to be able to prepare fish jelly for the village. But I'm missing the ingredients..."),
            choice = new List<DialogChoice.Choice> {
                new DialogChoice.Choice { text = "I will help You", action = () =>
                {
                    // Only the flag is set here, and questFisherman is filled later by the
                    // SelectedQuests scan in OnTrigger.
                    isQuestFishermanAccepted = true;
                    QuestManager.Instance.AcceptQuest("Quest_Fisherman");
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
            if (quest == "Quest_Fisherman")
            {
                isQuestFishermanCompleted = true;
            }
        }

        // A dialogueId of 0 plays the introduction, and 5 skips it and shows the offer choice
        // instead.
        if (!GameManager.Instance.IsAlreadyInteracting("Fisherman"))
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
        if (isQuestFishermanCompleted)
        {
            isQuestFishermanAccepted = false;
            dialogueId = UnityEngine.Random.Range(1, 5);
        }
        else
        {
            // The loop does not stop early, so if several entries match, the last one is kept.
            foreach (var quest in QuestManager.Instance.SelectedQuests)
            {
                if (quest.quest.ID == "Quest_Fisherman")
                {
                    questFisherman = quest;
                    isQuestFishermanAccepted = true;
                }
            }
        }

        if (isQuestFishermanAccepted)
        {
            // Task 0 and task 1 each play their own scene, and any other task ID, such as 2, leads
            // to the hand-in branch.
            if (questFisherman.currentTaskID == 0)
            {
                dialogueManager.StartScene("FishermanQuest_1");
            }
            else if (questFisherman.currentTaskID == 1)
            {
                dialogueManager.StartScene("FishermanQuest_2");
            }
            else
            {
                dialogueManager.StartScene("FishermanQuest_3");

                // The hand-in removes 3 Guppy, 3 green slime pieces and 2 orange slime pieces
                // before the quest is completed.
                Inventory.RemoveItem("Guppy", 3);
                Inventory.RemoveItem("Piece of green Slime", 3);
                Inventory.RemoveItem("Piece of orange Slime", 2);
                QuestManager.Instance.CompleteQuest("Quest_Fisherman");

                // Setting the flag makes later triggers use the random chat path.
                isQuestFishermanCompleted = true;
            }
        }
        else
        {
            switch (dialogueId)
            {
                case 0:
                    dialogueManager.StartScene(id + "_0");
                    GameManager.Instance.AddFirstTimeDialogueNPC("Fisherman");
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
        fisherManHello.Post(gameObject);

        // The method has no yield, so its body, including the sound post, runs as soon as it is
        // called.
        return base.OnTrigger();
    }

    public override IEnumerator OffTrigger()
    {
        return base.OffTrigger();
    }
}
