/*
 * Checks the core game rules with xUnit facts that call the static event bus, GameManager,
 * Inventory and QuestManager directly, then assert on the state and events that follow. A Recorder
 * subscribes to named events for the length of a test and keeps each call's name and parameters in
 * order. Fresh resets the inventory and quest singletons and creates them when absent. Enemy and
 * Kill raise death events for a chosen enemy class. Every test is in the xUnit collection named
 * Game, so none of them runs in parallel with another test of that collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: the event bus, game and world states, inventory counts and their
// events, and quests moving through their tasks. Game statics live across tests, so every test
// sets the state it needs first.
[Collection("Game")]
public class RulesTests
{
    // Records, in order, the names of the events it listens to while it is alive.
    sealed class Recorder : IDisposable
    {
        /// <summary>
        /// Names and Params are filled together, so index i of both lists describes the same event
        /// call.
        /// </summary>
        public readonly List<string> Names = new List<string>();
        public readonly List<ParamList> Params = new List<ParamList>();
        /// <summary>
        /// RemoveListener needs the delegate that was added, so each hook is kept here for Dispose
        /// to hand back.
        /// </summary>
        readonly List<(string, Action<ParamList>)> hooks = new List<(string, Action<ParamList>)>();

        public Recorder(params string[] names)
        {
            foreach (string name in names)
            {
                // Each loop pass has its own `name` variable, so every hook records the name it
                // was registered under.
                Action<ParamList> hook = p => { Names.Add(name); Params.Add(p); };
                hooks.Add((name, hook));
                // Listening starts here, so events raised before the Recorder is built are not
                // recorded. The tests create it after their setup calls for that reason.
                EventManager.AddListener(name, hook);
            }
        }

        /// <summary>
        /// Reached through `using var` at the end of each test, so no recording hook stays on the
        /// static bus for later tests.
        /// </summary>
        public void Dispose()
        {
            foreach (var (name, hook) in hooks)
                EventManager.RemoveListener(name, hook);
        }
    }

    // An empty inventory and a quest manager with no quest under way.
    static QuestManager Fresh()
    {
        // Unity's bool conversion is false for a missing or destroyed object. A new GameObject
        // with the component is made only then, and later calls reuse the live singletons.
        if (!Inventory.Instance)
            new GameObject("Inventory").AddComponent<Inventory>();
        if (!QuestManager.Instance)
            new GameObject("QuestManager").AddComponent<QuestManager>();
        // The dictionary from GetItems is cleared in place, which empties the inventory.
        Inventory.GetItems().Clear();
        QuestManager qm = QuestManager.Instance;
        // Quests left from an earlier test are unhooked before the list is cleared, not just
        // dropped from the list.
        foreach (var datas in qm.SelectedQuests)
            datas.Unhook();
        qm.SelectedQuests.Clear();
        qm.completedQuests.Clear();
        qm.CurrentQuest = null;
        return qm;
    }

    /// <summary>
    /// List.Find gives null when no database item has that name.
    /// </summary>
    static Item ItemNamed(string name) => Inventory.Instance.ItemDatabase.items.Find(x => x.name == name);

    // An enemy that gets no engine messages, as the death events carry it.
    static Ennemies Enemy<T>() where T : Ennemies => StandIn.Prefab(typeof(T).Name).AddComponent<T>();

    /// <summary>
    /// The enemy travels under the key "Enemy", the same way the game's death event carries it.
    /// </summary>
    static void Kill(Ennemies enemy) => EventManager.TriggerEvent("OnDeathEnemy", new ParamList { { "Enemy", enemy } });

    // ---- Event bus

    [Fact]
    public void MissingEventsAndKeysAreHarmless()
    {
        // No listener exists for this name; the test passes when neither overload throws.
        EventManager.TriggerEvent("Rules.NoListener");
        EventManager.TriggerEvent("Rules.NoListener", new ParamList());

        // Every listener of a name removed: triggering it calls nothing and does not throw.
        int calls = 0;
        Action<ParamList> hook = p => calls++;
        EventManager.AddListener("Rules.Emptied", hook);
        EventManager.RemoveListener("Rules.Emptied", hook);
        // A name whose listeners were all removed must behave like one that never had any.
        EventManager.TriggerEvent("Rules.Emptied");
        Assert.Equal(0, calls);
        // Removing a listener from a name that never had one must not throw either.
        EventManager.RemoveListener("Rules.NeverAdded", hook);

        // Add returns the list so calls chain. A second Add under the same key leaves the later
        // value (2) readable, and a missing key reads as null rather than throwing.
        ParamList param = new ParamList().Add("a", 1).Add("a", 2);
        Assert.Null(param["missing"]);
        Assert.Equal(2, param["a"]);
    }

    [Fact]
    public void ListenersMayRemoveAndAddListenersWhileTheEventRuns()
    {
        var calls = new List<string>();
        Action<ParamList> late = p => calls.Add("late");
        // Set to null first so the lambda below can refer to itself when it unsubscribes.
        Action<ParamList> self = null;
        self = p =>
        {
            calls.Add("self");
            EventManager.RemoveListener("Rules.Running", self);
            EventManager.AddListener("Rules.Running", late);
        };
        Action<ParamList> other = p => calls.Add("other");
        EventManager.AddListener("Rules.Running", self);
        EventManager.AddListener("Rules.Running", other);

        EventManager.TriggerEvent("Rules.Running");
        // Every listener present when the trigger starts runs in the order it was added, even one
        // that `self` removed. `late`, added during the run, waits for the next trigger.
        Assert.Equal(new[] { "self", "other" }, calls);

        calls.Clear();
        EventManager.TriggerEvent("Rules.Running");
        // On the second trigger `self` is gone, and `late` runs after `other` because it was added
        // later.
        Assert.Equal(new[] { "other", "late" }, calls);

        // The bus is static, so the remaining listeners are removed by hand.
        EventManager.RemoveListener("Rules.Running", other);
        EventManager.RemoveListener("Rules.Running", late);
    }

    // ---- Game and world states

    [Fact]
    public void SetStateRaisesExitEnterChangedInOrderOnlyOnChange()
    {
        // Starting from MainMenu makes the move to InGame a real change, whatever an earlier test
        // left behind.
        GameManager.SetState(GameManager.States.MainMenu);
        using var rec = new Recorder(StateEvent.OnExitMainMenu, StateEvent.OnEnterInGame, StateEvent.OnStateChanged);
        var seen = new List<GameManager.States>();
        Action<ParamList> read = p => seen.Add(GameManager.GetCurrentState());
        // Reads the current state at the moment the exit event fires.
        EventManager.AddListener(StateEvent.OnExitMainMenu, read);

        GameManager.SetState(GameManager.States.InGame);
        // Setting the same state again must raise nothing, so exactly three names are expected.
        GameManager.SetState(GameManager.States.InGame);
        EventManager.RemoveListener(StateEvent.OnExitMainMenu, read);

        Assert.Equal(new[] { StateEvent.OnExitMainMenu, StateEvent.OnEnterInGame, StateEvent.OnStateChanged }, rec.Names);
        // The state already reads InGame when OnExitMainMenu is raised, so the new state is stored
        // before the exit event.
        Assert.Equal(new[] { GameManager.States.InGame }, seen);
        Assert.Equal(GameManager.States.InGame, GameManager.GetCurrentState());
    }

    [Fact]
    public void SetWorldStateRaisesExitEnterChangedInOrderOnlyOnChange()
    {
        GameManager.SetWorldState(GameManager.WorldState.Exploration);
        using var rec = new Recorder(StateEvent.OnExitWorldExploration, StateEvent.OnEnterWorldCombat,
            StateEvent.OnWorldStateChanged, StateEvent.OnStateChanged);

        GameManager.SetWorldState(GameManager.WorldState.Combat);
        GameManager.SetWorldState(GameManager.WorldState.Combat);

        // OnStateChanged is listened to but not expected: a world state change does not raise the
        // game state's change event.
        Assert.Equal(new[] { StateEvent.OnExitWorldExploration, StateEvent.OnEnterWorldCombat, StateEvent.OnWorldStateChanged }, rec.Names);
        Assert.Equal(GameManager.WorldState.Combat, GameManager.GetCurrentWorldState());
    }

    // ---- Inventory

    [Fact]
    public void AddItemCountsByNameOrItemAndAnnouncesEachLoot()
    {
        Fresh();
        Item guppy = ItemNamed("Guppy");
        using var rec = new Recorder("OnLootReceived");

        // Lookup by name and by Item add to the same entry, 2 + 3 = 5. The unknown name adds no
        // entry and raises no event, which leaves two events and one entry.
        Inventory.AddItem("Guppy", 2);
        Inventory.AddItem(guppy, 3);
        Inventory.AddItem("No such item", 4);

        Assert.Equal(5, Inventory.GetItemCount(guppy));
        Assert.Equal(2, rec.Params.Count);
        // The event carries the same Item instance that the database holds.
        Assert.Same(guppy, rec.Params[0]["item"]);
        Assert.Equal(2, rec.Params[0]["quantity"]);
        Assert.Equal(3, rec.Params[1]["quantity"]);
        Assert.Single(Inventory.GetItems());
    }

    [Fact]
    public void RemoveItemNeverGoesBelowZeroAndAnnouncesWhatWasRemoved()
    {
        Fresh();
        Item pearl = ItemNamed("Pearl");
        // The pearls are added before the Recorder, so only the removals are recorded.
        Inventory.AddItem(pearl, 3);
        using var rec = new Recorder("OnItemRemoved");

        Inventory.RemoveItem("Pearl", 1);
        Assert.Equal(2, Inventory.GetItemCount(pearl));
        // Asking for 5 when 2 remain clamps the count at 0 and drops the entry. The event reports
        // the 2 actually removed, not 5.
        Inventory.RemoveItem(pearl, 5);

        Assert.Equal(0, Inventory.GetItemCount(pearl));
        Assert.False(Inventory.GetItems().ContainsKey(pearl));
        Assert.Equal(new object[] { 1, 2 }, rec.Params.ConvertAll(p => p["quantity"]));
        Assert.Same(pearl, rec.Params[1]["item"]);
        // A null item counts as zero instead of throwing.
        Assert.Equal(0, Inventory.GetItemCount(null));
    }

    [Fact]
    public void GoldIsAnItemThatCanBeCountedCheckedAndSpent()
    {
        Fresh();
        Inventory.AddItem("Gold", 50);
        // 50 - 20 leaves 30 gold. HasEnoughtGold(30) is true, so the check is inclusive, and the
        // gold lives as an ordinary entry keyed by the Gold item.
        Inventory.RemoveGold(20);

        Assert.Equal(30, Inventory.GetGoldCount());
        Assert.True(Inventory.HasEnoughtGold(30));
        Assert.False(Inventory.HasEnoughtGold(31));
        Assert.Equal(30, Inventory.GetItems()[ItemNamed("Gold")]);
    }

    // ---- Quests

    [Fact]
    public void AcceptQuestStartsTaskZeroAndIgnoresSelectedOrCompletedQuests()
    {
        QuestManager qm = Fresh();
        qm.AcceptQuest("Quest_Mayor");
        QuestManager.QuestDatas datas = qm.GetQuestdatas("Quest_Mayor");
        // The second accept is ignored, so only one QuestDatas exists and `datas` stays the live
        // one.
        qm.AcceptQuest("Quest_Mayor");

        Assert.Single(qm.SelectedQuests);
        Assert.Equal(0, datas.currentTaskID);
        Assert.IsType<TaskProgress.Gathering>(datas.currentTaskProgress);

        // After completion the quest leaves SelectedQuests, and accepting it again is refused.
        qm.CompleteQuest("Quest_Mayor");
        qm.AcceptQuest("Quest_Mayor");
        Assert.Empty(qm.SelectedQuests);
    }

    [Fact]
    public void GatheringFollowsTheInventoryAndCompletesIntoTheNextTask()
    {
        QuestManager qm = Fresh();
        qm.AcceptQuest("Quest_Fisherman");
        QuestManager.QuestDatas datas = qm.GetQuestdatas("Quest_Fisherman");
        using var rec = new Recorder("OnTrackedQuestChanged");

        // Progress follows the net count: 2 added and 1 removed shows 1 of 3.
        Inventory.AddItem("Guppy", 2);
        Inventory.RemoveItem("Guppy", 1);
        Assert.Equal("Gather Guppy: 1/3", datas.currentTaskProgress.ProgressionString());
        Assert.NotEmpty(rec.Names);

        // 1 + 2 reaches 3 of 3, which completes task 0 and starts task 1 in the same call.
        Inventory.AddItem("Guppy", 2);
        Assert.Equal(1, datas.currentTaskID);
        Assert.Equal("Gather Piece of green Slime: 0/3", datas.currentTaskProgress.ProgressionString());

        // The finished guppy task no longer listens: more guppies do not move the quest on.
        Inventory.AddItem("Guppy", 3);
        Assert.Equal(1, datas.currentTaskID);

        Inventory.AddItem("Piece of green Slime", 3);
        // Three slime pieces finish task 1. Task 2 has no progress object, so the quest waits
        // there.
        Assert.Equal(2, datas.currentTaskID);
        Assert.Null(datas.currentTaskProgress);
    }

    [Fact]
    public void GatheringCountsTheInventoryAlreadyHeldWhenAccepted()
    {
        QuestManager qm = Fresh();
        // Four claws are held before the quest exists, and task 0 counts them at once on accept.
        Inventory.AddItem("Crab claws", 4);
        qm.AcceptQuest("Quest_Engineer");

        Assert.Equal(1, qm.GetQuestdatas("Quest_Engineer").currentTaskID);
    }

    [Fact]
    public void TalkingToTheNamedNpcThenKillingTheTaskEnemyReachesTheHandIn()
    {
        QuestManager qm = Fresh();
        qm.AcceptQuest("Quest_1");
        QuestManager.QuestDatas datas = qm.GetQuestdatas("Quest_1");

        // A dialogue with another name leaves task 0 as it is.
        EventManager.TriggerEvent("OnDialogueStart", new ParamList { { "Name", "Fisherman" } });
        Assert.Equal(0, datas.currentTaskID);
        EventManager.TriggerEvent("OnDialogueStart", new ParamList { { "Name", "Mayor" } });
        Assert.Equal(1, datas.currentTaskID);

        // A lava slime is a Slime subclass, but only the exact class name counts.
        Kill(Enemy<SlimeBoue>());
        Kill(Enemy<Slime>());
        // The SlimeBoue kill did not count, so one Slime kill gives 1/3.
        Assert.Equal("Kill Slime: 1/3", datas.currentTaskProgress.ProgressionString());
        Kill(Enemy<Slime>());
        Kill(Enemy<Slime>());

        Assert.Equal(2, datas.currentTaskID);
        Assert.Null(datas.currentTaskProgress);
    }

    [Fact]
    public void CompleteQuestMovesItToCompletedClearsTheTrackedQuestAndUnhooksItsTask()
    {
        QuestManager qm = Fresh();
        qm.AcceptQuest("Extermination_2");
        QuestManager.QuestDatas datas = qm.GetQuestdatas("Extermination_2");
        // Kept to check the task after the quest is gone.
        TaskProgress progress = datas.currentTaskProgress;
        // Tracked so that CompleteQuest has a current quest to clear.
        qm.CurrentQuest = datas;
        using var rec = new Recorder("OnTrackedQuestChanged");

        qm.CompleteQuest("Extermination_2");
        // A lava slime kill after completion must not reach the old task; its progress stays 0/3.
        Kill(Enemy<SlimeBoue>());

        Assert.Empty(qm.SelectedQuests);
        Assert.Equal(new[] { "Extermination_2" }, qm.completedQuests);
        Assert.Null(qm.CurrentQuest);
        // Completion raises OnTrackedQuestChanged exactly once.
        Assert.Equal(new[] { "OnTrackedQuestChanged" }, rec.Names);
        Assert.Equal("Kill Lava Slime: 0/3", progress.ProgressionString());

        // A quest never accepted is recorded only when the caller says so.
        qm.CompleteQuest("MainQuest8");
        Assert.DoesNotContain("MainQuest8", qm.completedQuests);
        // The second argument records a quest that was never accepted.
        qm.CompleteQuest("MainQuest8", true);
        Assert.Contains("MainQuest8", qm.completedQuests);
    }
}
