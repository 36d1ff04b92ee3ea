/*
 * Lists the selected quests as cloned QuestSheet cards, shows the description of the card last
 * clicked, and lets the player make that quest the tracked one. Each card click stores its quest
 * in the description panel. The accept button reads that quest back, sets QuestManager's current
 * quest and refreshes the tracked-quest labels. The card list and the tracked quest are rebuilt
 * from QuestManager every time the screen opens, while the game is paused and the Screen element
 * slides in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenQuestBoard : UIScreen
{
    /// <summary>
    /// questData is assigned after the click callback is registered. Because the entry is a class
    /// instance, the callback holds the same entry and sees that value.
    /// </summary>
    private class QuestUI
    {
        public VisualElement  quest;
        public Button button;
        public Label  questName;
        public Label  questStatus;

        public Quest questData;
    }

    private struct CurrentQuest
    {
        public Label  questName;
        public Label  questStatus;
    }

    /// <summary>
    /// Kept as a field and read through it by the accept button's callback, so a click sees
    /// whichever quest UpdateQuestDescription stored last.
    /// </summary>
    private struct QuestDescription
    {
        public VisualElement  root;
        public Label  questName;
        public Label  questDescription;
        public Button button;

        public Quest questData;
    }


    /// <summary>
    /// One entry per quest shown, rebuilt with the list.
    /// </summary>
    private List<QuestUI> questUIs = new List<QuestUI>();
    private VisualElement screen;

    private VisualElement questList;

    private CurrentQuest currentQuest;

    private QuestDescription questDescription;


    public UIScreenQuestBoard() : base()
    {
        this.CloneFromVisualTree("QuestBoard");

        AddStyleSheet("QuestBoard");
        AddStyleSheet("ScreenTransitions");

        screen = this.Q<VisualElement>("Screen");

        priority = Priority.Medium;
    }

    public override void Init()
    {
        base.Init();

        InitQuestList();
        InitCurrentQuest();
        InitQuestDescription();

        // UpdateQuestList clears what InitQuestList just added and builds the cards again from the
        // same QuestManager data.
        UpdateQuestList();
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();

        GameManager.SetState(GameManager.States.Paused);

        schedule.Execute(UIController.PlayOpenMenuSound).StartingIn(400);

        // Rebuilt on every open so the cards and the tracked quest reflect progress and selection
        // changes made while the screen was closed.
        UpdateQuestList();
        UpdateCurrentQuest();

        schedule.Execute(() => screen.RemoveFromClassList("PopFromBottom")).StartingIn(400);
    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        UIController.PlayCloseMenuSound();
        // Scheduled before the class change but runs after it. PopFromBottom is added at 100 ms
        // and display becomes None at 1100 ms, which gives about one second of slide-out.
        schedule.Execute(() => style.display = DisplayStyle.None).StartingIn(1100);
        schedule.Execute(() => screen.AddToClassList("PopFromBottom")).StartingIn(100);
    }

    public void InitQuestList()
    {
        questList = this.Q<VisualElement>("QuestListScrollView");

        // One card per entry of SelectedQuests. Each entry carries the quest and the progress of
        // its current task.
        foreach (var quest in QuestManager.Instance.SelectedQuests)
        {
            var questUI = new QuestUI();

            var asset = Resources.Load<VisualTreeAsset>("Template/QuestSheet");
            questUI.quest = asset.CloneTree();

            questUI.questName = questUI.quest.Q<Label>("QuestTitle");
            questUI.questStatus = questUI.quest.Q<Label>("QuestObjectives");
            questUI.button = questUI.quest.Q<Button>("QuestSheet");

            questUI.button.RegisterCallback<MouseOverEvent>((ev) => UIController.PlayOverSound());
            questUI.button.RegisterCallback<ClickEvent>((ev) =>
            {
                OnQuestButtonClicked(questUI);
                UIController.PlayClickSound();
            });

            questUI.questData = quest.quest;
            questUI.questName.text = quest.quest.name;
            questUI.questStatus.text = "";

            questUI.questStatus.text = "";

            // The objectives label shows only the current task's ProgressionString and stays empty
            // when there is no task progress.
            if (quest.currentTaskProgress != null)
            {
                    questUI.questStatus.text += quest.currentTaskProgress.ProgressionString() + "\n";
            }

            questList.Add(questUI.quest);
            questUIs.Add(questUI);
        }
    }

    /// <summary>
    /// Clears the visual cards and the questUIs entries together before rebuilding, so repeated
    /// opens do not stack duplicate cards.
    /// </summary>
    public void UpdateQuestList()
    {
        questList.Clear();
        questUIs.Clear();
        InitQuestList();
    }

    private void OnQuestButtonClicked(QuestUI questUI)
    {
        UpdateQuestDescription(questUI.questData);
    }

    public void InitQuestDescription()
    {
        questDescription.root = this.Q<VisualElement>("QuestDescription");

        questDescription.questName = questDescription.root.Q<Label>("SelectedQuestName");
        questDescription.questDescription = questDescription.root.Q<Label>("SelectedQuestDescription");
        
        questDescription.button = this.Q<Button>("AcceptQuestButton");

        questDescription.button.RegisterCallback<MouseOverEvent>((ev) => UIController.PlayOverSound());
        questDescription.button.RegisterCallback<ClickEvent>((ev) =>
        {
            OnFollowQuestButtonClicked(questDescription.questData);
            UIController.PlayClickSound();
        });

        UpdateQuestDescription(null);
    }

    /// <summary>
    /// Null also clears questData, which makes the accept button do nothing until another card is
    /// clicked.
    /// </summary>
    public void UpdateQuestDescription(Quest quest)
    {
        // If no quest is passed by param, display default message
        if (quest == null)
        {
            questDescription.questName.text = "No quest selected";
            questDescription.questDescription.text = "";
            questDescription.questData = null;
            return;
        }

        questDescription.questName.text = quest.name;
        questDescription.questDescription.text = quest.description;
        questDescription.questData = quest;
    }

    private void OnFollowQuestButtonClicked(Quest quest)
    {
        if (quest == null)
            return;
        
        UIController.PlayQuestAcceptation();

        // The tracked quest is looked up again by ID through GetQuestdatas rather than taken from
        // the card. The tracked panel is then refreshed, and OnTrackedQuestChanged is raised for
        // any other listeners.
        QuestManager.Instance.CurrentQuest = QuestManager.Instance.GetQuestdatas(quest.ID);
        UpdateCurrentQuest();

        EventManager.TriggerEvent("OnTrackedQuestChanged");
    }

    public void InitCurrentQuest()
    {
        currentQuest = new CurrentQuest();

        currentQuest.questName = this.Q<Label>("CurrentQuestName");
        currentQuest.questStatus = this.Q<Label>("CurrentQuestObjectives");

        UpdateCurrentQuest();
    }

    public void UpdateCurrentQuest()
    {
        var currentQuestStat = QuestManager.Instance.CurrentQuest;

        // With no tracked quest, the panel shows the placeholder text and an empty objectives
        // line.
        if (currentQuestStat == null)
        {
            currentQuest.questName.text = "No quest selected";
            currentQuest.questStatus.text = "";
            return;
        }

        currentQuest.questName.text = currentQuestStat.quest.name;

        currentQuest.questStatus.text = "";

        if (currentQuestStat.currentTaskProgress != null)
        {
            currentQuest.questStatus.text = currentQuestStat.currentTaskProgress.ProgressionString() + "\n";
        }
    }


    #region Factory
    public new class UxmlFactory : UxmlFactory<UIScreenQuestBoard, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
    #endregion
}
