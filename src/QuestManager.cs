/*
 * Runs the quest lifecycle. AcceptQuest wraps a definition from quests in a QuestDatas, lists it
 * in SelectedQuests and hooks its first task. Each task's TaskProgress is given that QuestDatas
 * and subscribed to the events matching its task type. CompleteQuest unhooks the quest, drops it
 * and records its ID. Hook and Unhook must stay paired: Unhook removes the listeners by looking at
 * currentTaskProgress, so it has to run before that field or currentTaskID changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton kept across loads: the quests accepted and not done, the ids of the completed ones
/// and the quest the player follows.
/// </summary>
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Runtime state of one accepted quest; only the current task's progress listens to events.
    /// </summary>
    public class QuestDatas
    {
        /// <summary>
        /// Refers to the shared definition in quests; it is not a copy.
        /// </summary>
        public Quest quest;
        /// <summary>
        /// An index into quest.tasks. It equals the task count once every task is passed.
        /// </summary>
        public int currentTaskID;
        public TaskProgress currentTaskProgress;

        /// <summary>
        /// Unhook runs first because it reads the old progress, and Hook then replaces it. In
        /// Quest_Fisherman, for example, this moves from gathering 3 guppies (task 0) to gathering
        /// 3 green slime (task 1).
        /// </summary>
        public void NextTask()
        {
            Unhook();
            currentTaskID++;
            Hook();
        }

        /// <summary>
        /// A gathering task counts the inventory once it is hooked, so it can finish at once and
        /// move on again; that count is the last thing done here.
        /// </summary>
        public void Hook()
        {
            currentTaskProgress = null;
            // Past the last task nothing listens, but the quest stays in SelectedQuests until
            // CompleteQuest removes it.
            if (currentTaskID >= quest.tasks.Count)
                return;

            // A task of any type not handled here leaves currentTaskProgress null and listens to
            // nothing.
            switch (quest.tasks[currentTaskID])
            {
                case Task.Extermination task:
                    var extermination = new TaskProgress.Extermination { questDatas = this, task = task };
                    currentTaskProgress = extermination;
                    EventManager.AddListener("OnDeathEnemy", extermination.OnEnemyDeath);
                    break;
                case Task.Gathering task:
                    var gathering = new TaskProgress.Gathering { questDatas = this, task = task };
                    currentTaskProgress = gathering;
                    EventManager.AddListener("OnLootReceived", gathering.OnInventoryChanged);
                    EventManager.AddListener("OnItemRemoved", gathering.OnInventoryChanged);
                    // Called with null parameters because no event triggered this first count.
                    gathering.OnInventoryChanged(null);
                    break;
                case Task.Valaba task:
                    var valaba = new TaskProgress.Valaba { questDatas = this, task = task };
                    currentTaskProgress = valaba;
                    EventManager.AddListener("OnDialogueStart", valaba.OnNPCTalk);
                    break;
            }
        }

        public void Unhook()
        {
            // A null progress matches no type pattern, so this does nothing before the first Hook
            // or after the last task.
            switch (currentTaskProgress)
            {
                case TaskProgress.Extermination extermination:
                    EventManager.RemoveListener("OnDeathEnemy", extermination.OnEnemyDeath);
                    break;
                case TaskProgress.Gathering gathering:
                    EventManager.RemoveListener("OnLootReceived", gathering.OnInventoryChanged);
                    EventManager.RemoveListener("OnItemRemoved", gathering.OnInventoryChanged);
                    break;
                case TaskProgress.Valaba valaba:
                    EventManager.RemoveListener("OnDialogueStart", valaba.OnNPCTalk);
                    break;
            }
        }
    }

    public const string mainQuestID = "MainQuest";

    public static QuestManager Instance { get; private set; }

    /// <summary>
    /// Holds each accepted, unfinished quest at most once, because AcceptQuest rejects IDs already
    /// listed.
    /// </summary>
    public List<QuestDatas> SelectedQuests = new List<QuestDatas>();
    public List<string> completedQuests = new List<string>();
    /// <summary>
    /// CompleteQuest clears this when the tracked quest is completed.
    /// </summary>
    public QuestDatas CurrentQuest { get; set; }
    public ItemDatabase ItemDatabase => Inventory.Instance.ItemDatabase;

    private List<Quest> quests = new List<Quest>
    {
        new Quest
        {
            ID = "Quest_1", name = "The Broken Cart",
            description = "A supply cart lies wrecked on the road. Tell the Mayor, then make the road safe.",
            tasks = new List<Task>
            {
                new Task.Valaba { type = Task.Valaba.ValabaType.NPC, NPC_Name = "Mayor" },
                new Task.Extermination { enemyTypeAssemblyName = nameof(Slime), amount = 3 }
            }
        },
        new Quest
        {
            ID = "Quest_Engineer", name = "Claws for Tools",
            description = "The Engineer needs four crab claws to enhance his tools.",
            tasks = new List<Task> { new Task.Gathering { itemID = "crab_claws", amount = 4 } }
        },
        new Quest
        {
            ID = "Quest_Fisherman", name = "Fish Jelly",
            description = "The Fisherman needs three guppies and three pieces of green slime for his fish jelly.",
            tasks = new List<Task>
            {
                new Task.Gathering { itemID = "guppy", amount = 3 },
                new Task.Gathering { itemID = "green_slime", amount = 3 }
            }
        },
        new Quest
        {
            ID = "Quest_Mayor", name = "A Pearl Necklace",
            description = "The Mayor wants three pearls for his granddaughter's necklace.",
            tasks = new List<Task> { new Task.Gathering { itemID = "pearl", amount = 3 } }
        },
        new Quest
        {
            ID = "Extermination_1", name = "Slime Hunt",
            description = "Slimes are overrunning the fields around the village. Clear them out.",
            tasks = new List<Task> { new Task.Extermination { enemyTypeAssemblyName = nameof(Slime), amount = 5 } }
        },
        new Quest
        {
            ID = "Extermination_2", name = "Lava Slime Hunt",
            description = "Lava slimes burn the crops around the village. Clear them out.",
            tasks = new List<Task> { new Task.Extermination { enemyTypeAssemblyName = nameof(SlimeBoue), amount = 3 } }
        }
    };

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Ignored when the quest is already selected or completed; otherwise its first task starts.
    /// </summary>
    public void AcceptQuest(string id)
    {
        // Example: accepting "Quest_Mayor" twice, or after it is completed, changes nothing.
        if (GetQuestdatas(id) != null || completedQuests.Contains(id))
            return;

        var datas = new QuestDatas { quest = quests.Find(x => x.ID == id) };
        SelectedQuests.Add(datas);
        datas.Hook();
    }

    /// <summary>
    /// A quest that was never accepted is only recorded as completed when notAccepted is true.
    /// </summary>
    public void CompleteQuest(string id, bool notAccepted = false)
    {
        QuestDatas datas = GetQuestdatas(id);
        // Example: CompleteQuest("Quest_Mayor") on a quest never accepted returns here. With
        // notAccepted true it only records the ID and raises the event.
        if (datas == null && !notAccepted)
            return;

        if (datas != null)
        {
            datas.Unhook();
            SelectedQuests.Remove(datas);
            if (CurrentQuest == datas)
                CurrentQuest = null;
        }

        // Keeps completedQuests free of duplicates.
        if (!completedQuests.Contains(id))
            completedQuests.Add(id);

        // Raised on every completion that gets past the first check, even when the completed quest
        // was not the tracked one.
        EventManager.TriggerEvent("OnTrackedQuestChanged");
    }

    public QuestDatas GetQuestdatas(string id)
    {
        // Returns null for a quest that was never accepted or has already been completed.
        return SelectedQuests.Find(x => x.quest.ID == id);
    }
}
