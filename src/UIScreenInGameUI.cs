/*
 * Runs the in-game HUD: it builds from a UXML template, caches element references in small
 * structs, and redraws parts of itself when EventManager events arrive (quest tracking, loot,
 * skill casts and unlocks, XP, level up, health and mana, consumables). Most showing and hiding is
 * done by adding or removing USS classes such as "Pop", "Fade", "FadeOut", "HideSkill" and
 * "HideConsumables", with the steps spaced out by the element scheduler so that transitions play
 * in sequence. The event handlers read the references cached by the Init helpers, so Init has to
 * run before any registered event is delivered. Update counts skill cooldowns down every frame.
 * The level-up and quest-completion notices check whether the other is visible and wait 3500 ms if
 * it is, so the two do not overlap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenInGameUI : UIScreen
{
    /// <summary>
    /// These are value-type structs held in fields. The Init helpers write their members in place,
    /// which works because each field is itself a variable. Copying one into a local and editing
    /// the copy would leave the HUD's references unchanged.
    /// </summary>
    private ProgressBars progressBars;
    private QuestTracker questTracker;
    private LootNotification lootNotification;
    private SkillPanel skillPanel;
    private XPBar xpBar;
    private LevelUpNotification levelUpNotification;
    private Consumables consumables;

    private VisualElement questProgress;
    private Label questProgressLabel;

    /// <summary>
    /// Both delays are in milliseconds, as StartingIn expects. skillShowDelay also sets when the
    /// consumable slots start to appear.
    /// </summary>
    private readonly long skillShowDelay = 500;
    private readonly long interSkillShowDelay = 75;

    public UIScreenBossCombat bossCombatUI;

    /// <summary>
    /// This is a class, not a struct, so SkillPanel.Skills and SkillPanel.OnCooldown hold the same
    /// instances. Lowering Cooldown through the list therefore changes the array entry as well.
    /// </summary>
    private class Skill
    {
        public VisualElement Root;
        public VisualElement Icon;
        public VisualElement SkillKey;

        public Label CDText;
        public float Cooldown;

        public bool isUnlocked;
    }

    public UIScreenInGameUI()
    {
        // The loot stylesheet is attached here because loot entries are cloned at runtime from a
        // separate template and need its styles once they are added under this screen.
        CloneFromVisualTree("InGameUITemplate");
        AddStyleSheet("InGameUI");
        AddStyleSheet("LootNotification");
        RequestMouse = false;
        priority = Priority.High;
    }

    public override void Init()
    {
        base.Init();

        // Initialize the Boss Combat UI
        bossCombatUI = new UIScreenBossCombat();
        bossCombatUI.Init();
        // The boss screen's disable path runs right after its Init, so it starts in its disabled
        // state before it is added as a child.
        bossCombatUI.OnScreenDisabled();
        Add(bossCombatUI);

        InitProgressBars();
        InitQuestTracker();
        InitLootNotification();
        InitSkillPanel();
        InitXPBar();
        InitLevelUpNotification();
        InitConsumables();

        InitQuestProgress();

        // Firing the event at the end fills the quest tracker with whatever quest is already
        // current, provided the handler is registered by then.
        EventManager.TriggerEvent("OnTrackedQuestChanged");
    }

    public override void InitEvents()
    {
        RegisterEvent("OnTrackedQuestChanged", OnTrackedQuestChanged);
        RegisterEvent("OnLootReceived", OnLootReceived);
        RegisterEvent("OnItemRemoved", OnLootRemoved);
        RegisterEvent("OnSkillUnlocked", OnSkillUnlocked);
        RegisterEvent("OnPlayerCastSpell", OnSkillTriggered);
        RegisterEvent("OnPlayerTakeEXP", UpdateXPBar);
        RegisterEvent("OnPlayerLevelUp", OnLevelUp);
        RegisterEvent("OnPlayerBarChanged", UpdateProgressBars);
        RegisterEvent("OnItemsAssigned", OnConsumablesAssigned);
        RegisterEvent("OnItemsUsed", OnItemsUsed);
    }

    public override void Update()
    {
        UpdateCooldownVisuals();

        // Pressing U replays the completion notice for the current quest through ShowQuestUpdate.
        if (Input.GetKeyDown(KeyCode.U))
            ShowQuestUpdate();
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();
        GameManager.SetState(GameManager.States.InGame);
        UIController.Instance.CursorHiden();

        // The entry is staggered. The bars lose "Pop" at once, the quest tracker 500 ms later, and
        // the skills and consumables follow on their own delays. The XP bar is not shown here; it
        // appears only on XP events.
        progressBars.bars.RemoveFromClassList("Pop");

        questTracker.questTracker.schedule.Execute(() =>
        {
            questTracker.questTracker.RemoveFromClassList("Pop");
        }).StartingIn(500);

        ShowSkills();
        ShowConsumables();
    }

    public override void OnScreenDisabled()
    {

        // The exit runs in reverse order: the tracker first, the bars at 500 ms, and the whole
        // screen is set to display None at 1000 ms, which gives the class transitions time to play
        // before the screen disappears.
        base.OnScreenDisabled();

        questTracker.questTracker.AddToClassList("Pop");

        progressBars.bars.schedule.Execute(() =>
        {
            progressBars.bars.AddToClassList("Pop");
        }).StartingIn(500);

        schedule.Execute(() =>
        {
            style.display = DisplayStyle.None;
        }).StartingIn(1000);

        bossCombatUI.OnScreenDisabled();
        HideSkills();
        HideXPBar();
        HideConsumables();
    }

    /// <summary>
    /// Both bars share the child names "Progress" and "Number", so each is queried inside its own
    /// bar element rather than on the whole screen.
    /// </summary>
    private void InitProgressBars()
    {
        progressBars.bars = this.Q<VisualElement>("Bars");
        VisualElement healthBar = this.Q<VisualElement>("HealthBar");

        progressBars.healthBarProgress = healthBar.Q<VisualElement>("Progress");
        progressBars.healthLabel = healthBar.Q<Label>("Number");
        VisualElement manaBar = this.Q<VisualElement>("ManaBar");
        progressBars.manaBarProgress = manaBar.Q<VisualElement>("Progress");
        progressBars.manaLabel = manaBar.Q<Label>("Number");

        progressBars.bars.AddToClassList("Pop");
    }

    private void UpdateProgressBars(ParamList param)
    {
        PlayerStat playerStat = PlayerStat.Instance;

        // The progress element is slid left by the missing fraction of its own width. Example:
        // hpMax 100, hpCurrent 75, width 200 gives an offset of 25/100*200 = 50, so it moves to x
        // = -50. The y and z positions are kept.
        float offset = (playerStat.hpMax - playerStat.hpCurrent) / playerStat.hpMax * progressBars.healthBarProgress.layout.width;
        progressBars.healthBarProgress.transform.position = new Vector3(-offset, progressBars.healthBarProgress.transform.position.y, progressBars.healthBarProgress.transform.position.z);
        // The values are cast to int for display only, so the fraction is dropped (74.9 shows as
        // 74).
        progressBars.healthLabel.text = $"{(int)playerStat.hpCurrent}/{(int)playerStat.hpMax}";

        offset = (playerStat.manaMax - playerStat.manaCurrent) / playerStat.manaMax * progressBars.manaBarProgress.layout.width;
        progressBars.manaBarProgress.transform.position = new Vector3(-offset, progressBars.manaBarProgress.transform.position.y, progressBars.manaBarProgress.transform.position.z);
        progressBars.manaLabel.text = $"{(int)playerStat.manaCurrent}/{(int)playerStat.manaMax}";
    }

    private void InitQuestTracker()
    {
        questTracker.questTracker = this.Q<VisualElement>("QuestTracker");
        if (questTracker.questTracker == null)
            Debug.LogError("QuestTracker is null");

        questTracker.questName = questTracker.questTracker.Q<Label>("QuestName");
        if (questTracker.questName == null)
            Debug.LogError("QuestName is null");

        questTracker.questDescription = questTracker.questTracker.Q<Label>("QuestDescription");
        if (questTracker.questDescription == null)
            Debug.LogError("QuestDescription is null");

        questTracker.questStatus = questTracker.questTracker.Q<Label>("QuestStatus");
        if (questTracker.questStatus == null)
            Debug.LogError("QuestStatus is null");

        questTracker.questTracker.AddToClassList("Pop");
    }

    private void InitLootNotification()
    {
        lootNotification = new LootNotification();
        lootNotification.root = this.Q<VisualElement>("LootNotificationContainer");
        if (lootNotification.root == null)
            Debug.LogError("LootNotificationRoot is null");

        lootNotification.container = lootNotification.root.Q<VisualElement>("Container");
        if (lootNotification.container == null)
            Debug.LogError("LootNotificationContainer is null");
    }

    private void OnTrackedQuestChanged(ParamList param)
    {
        QuestManager.QuestDatas currentQuest = QuestManager.Instance.CurrentQuest;
        // When there is no quest or no task progress, all three labels are cleared instead of
        // showing stale text.
        if (currentQuest == null || currentQuest.currentTaskProgress == null)
        {
            questTracker.questName.text = "";
            questTracker.questDescription.text = "";
            questTracker.questStatus.text = "";
            return;
        }
        questTracker.questName.text = currentQuest.quest.name;
        questTracker.questDescription.text = currentQuest.quest.description;
        questTracker.questStatus.text = "";
        // The status is reset and then appended, so it holds exactly one progression line followed
        // by a newline.
        questTracker.questStatus.text += currentQuest.currentTaskProgress.ProgressionString() + "\n";
    }

    public void ToggleQuestTracker()
    {
        // Only an inline display of None counts as hidden, so a tracker whose display was never
        // set inline is treated as visible and the first call hides it.
        if (questTracker.questTracker.style.display != DisplayStyle.None)
        {
            questTracker.questTracker.AddToClassList("FadeOut");
            questTracker.questTracker.schedule.Execute(() =>
            {
                questTracker.questTracker.style.display = DisplayStyle.None;
            }).StartingIn(1000);
            // Hiding timeline: the tracker fades at once and collapses at 1000 ms; the bars start
            // to fade at 500 ms and collapse at 1500 ms. Showing reverses this, with the bars at
            // once and the tracker at 500 ms.
            progressBars.bars.schedule.Execute(() =>
            {
                progressBars.bars.AddToClassList("FadeOut");
            }).StartingIn(500);
            progressBars.bars.schedule.Execute(() =>
            {
                progressBars.bars.style.display = DisplayStyle.None;
            }).StartingIn(1500);
        }
        else
        {
            progressBars.bars.style.display = DisplayStyle.Flex;
            progressBars.bars.RemoveFromClassList("FadeOut");
            questTracker.questTracker.schedule.Execute(() =>
            {
                questTracker.questTracker.style.display = DisplayStyle.Flex;
            }).StartingIn(500);
            questTracker.questTracker.schedule.Execute(() =>
            {
                questTracker.questTracker.RemoveFromClassList("FadeOut");
            }).StartingIn(500);
        }
    }

    private void OnLootReceived(ParamList param)
    {
        Item item = (Item)param["item"];
        int quantity = (int)param["quantity"];

        // A null item or a zero quantity produces no notice.
        if (item == null || quantity == 0) return;

        OnLootChange(item, quantity);
    }

    private void OnLootRemoved(ParamList param)
    {
        Item item = (Item)param["item"];
        int quantity = (int)param["quantity"];

        if (item == null || quantity == 0) return;

        // The sign is forced negative, so a removal always reads as a loss. Example: a quantity of
        // 3 becomes -3 and shows "x -3"; -3 stays -3.
        if (quantity > 0) quantity = -quantity;
        OnLootChange(item, quantity);
    }

    private void OnLootChange(Item item, int quantity)
    {
        // The template is loaded and cloned on every call, so several notices can stack in the
        // container at once, each with its own timers.
        VisualElement loot = Resources.Load<VisualTreeAsset>("Template/LootNotificationUI").CloneTree();

        // The one-second transition applies to the "Show" class changes scheduled below.
        loot.style.transitionDuration = new StyleList<TimeValue>(new List<TimeValue> { new TimeValue(1, TimeUnit.Second) });
        loot.Q<VisualElement>("Icon").style.backgroundImage = item.Icon;
        loot.Q<Label>("ItemName").text = item.name;
        loot.Q<Label>("Quantity").text = $"x {quantity}";

        // These callbacks fire after the synchronous Add at the end of the method, so "Show" is
        // applied to an element that is already in the tree. The entry is visible from 100 ms to
        // 3000 ms and is detached 600 ms after "Show" is dropped.
        loot.schedule.Execute(() =>
        {
            loot.AddToClassList("Show");
        }).StartingIn(100);

        loot.schedule.Execute(() =>
        {
            loot.RemoveFromClassList("Show");
        }).StartingIn(3000);

        loot.schedule.Execute(() =>
        {
            lootNotification.container.Remove(loot);
        }).StartingIn(3600);

        lootNotification.container.Add(loot);
    }
    
    private void InitSkillPanel()
    {
        skillPanel = new SkillPanel();
        skillPanel.Container = this.Q<VisualElement>("SkillPanel");
        if (skillPanel.Container == null)
            Debug.LogError("Skill Container is null");

        // The panel has five slots. InitSkill takes a 1-based id to build the element names
        // Skill01 to Skill05 and stores each skill at index id - 1.
        skillPanel.Skills = new Skill[5];
        for(int i = 0; i < skillPanel.Skills.Length; i++)
        {
            InitSkill(i + 1);
        }

        skillPanel.OnCooldown = new List<Skill>();
    }

    private void InitSkill(int id)
    {
        Skill skill = new();
        // The name pattern puts a literal 0 before the id, so it yields the expected names only
        // for ids 1 to 9.
        skill.Root = skillPanel.Container.Q<VisualElement>($"Skill0{id}");
        if (skill.Root == null)
            Debug.LogError($"Skill0{id} is null");

        skill.CDText = skill.Root.Q<Label>("CDLabel");
        if (skill.CDText == null)
            Debug.LogError("CDLabel is null");

        // The cooldown label stays collapsed until OnSkillTriggered starts a cooldown.
        skill.CDText.style.display = DisplayStyle.None;

        skill.Icon = skill.Root.Q<VisualElement>("Icon");
        if (skill.Icon == null)
            Debug.LogError("Icon is null");

        skill.SkillKey = skill.Root.Q<VisualElement>("Key");
        if (skill.SkillKey == null)
            Debug.LogError("Key is null");

        // Every slot starts hidden. ShowSkills reveals only the unlocked ones.
        skill.Root.AddToClassList("HideSkill");

        skill.Cooldown = 0;

        skillPanel.Skills[id - 1] = skill;
    }

    public void ShowSkills()
    {
        for(int i = 0; i < skillPanel.Skills.Length; i++)
        {
            // The local is declared inside the loop, so each scheduled lambda captures its own
            // skill. The index is used only to compute the delay, outside the lambda.
            var skill = skillPanel.Skills[i];
            if (!skill.isUnlocked) continue;
            // Reveals are staggered by slot: slot 0 at 500 ms and slot 4 at 500 + 75*4 = 800 ms.
            // Locked slots keep "HideSkill".
            skill.Root.schedule.Execute(() => { skill.Root.RemoveFromClassList("HideSkill"); }).StartingIn(skillShowDelay + interSkillShowDelay * i);
        }
    }

    public void HideSkills()
    {
        for(int i = 0; i < skillPanel.Skills.Length; i++)
        {
            var skill = skillPanel.Skills[i];
            // All slots are hidden, locked or not, from 0 ms for slot 0 to 300 ms for slot 4.
            skill.Root.schedule.Execute(() => { skill.Root.AddToClassList("HideSkill"); }).StartingIn(interSkillShowDelay * i);
        }
    }

    private void OnSkillTriggered(ParamList param)
    {
        // Here skillID is used directly as a 0-based index into Skills, unlike the 1-based id in
        // InitSkill.
        int skillID = (int)param["skillID"];
        float coldown = (float)param["CD"];

        // A skill that is already cooling down is matched by its Icon element reference. Its
        // remaining time is extended rather than restarted: 2.0 s left plus a CD of 5 gives 7.0 s.
        if (skillPanel.OnCooldown.Where(skill => skill.Icon == skillPanel.Skills[skillID].Icon).Count() > 0)
        {
            skillPanel.OnCooldown.Where(skill => skill.Icon == skillPanel.Skills[skillID].Icon).First().Cooldown += coldown;
            return;
        }

        var CurrentSkill = skillPanel.Skills[skillID];

        CurrentSkill.Cooldown = coldown;
        CurrentSkill.Icon.AddToClassList("SkillIconCooldown");
        CurrentSkill.CDText.style.display = DisplayStyle.Flex;
        // "0.0" formats to one decimal place, so 4.25 shows as 4.3 or 4.2 depending on rounding.
        CurrentSkill.CDText.text = CurrentSkill.Cooldown.ToString("0.0");

        skillPanel.OnCooldown.Add(CurrentSkill);
    }

    private void OnSkillUnlocked(ParamList param)
    {
        int skillID = (int)param["skillID"];
        // Unlocking only sets the flag. The slot becomes visible on the next ShowSkills call.
        skillPanel.Skills[skillID].isUnlocked = true;
    }

    private void UpdateCooldownVisuals()
    {
        if (skillPanel.OnCooldown.Count == 0) return;
        for (int i = 0; i < skillPanel.OnCooldown.Count; i++)
        {
            Skill skill = skillPanel.OnCooldown[i];

            if (skill == null)
                continue;

            // Each frame subtracts the frame time. Example: 0.01 s left and a deltaTime of 0.016
            // gives -0.006, which takes the branch below.
            skill.Cooldown -= Time.deltaTime;

            if (skill.Cooldown < 0)
            {
                skill.Cooldown = 0;
                skill.Icon.RemoveFromClassList("SkillIconCooldown");
                skill.CDText.style.display = DisplayStyle.None;
                // Removing the skill shifts the later entries down one place, and stepping i back
                // makes the loop visit the entry that moved into this slot.
                skillPanel.OnCooldown.Remove(skill);
                i--;
            }
            // This runs for a skill that was just removed too, leaving its hidden label at "0.0".
            skill.CDText.text = skill.Cooldown.ToString("0.0");
        }
    }

    private void InitXPBar()
    {
        // XPBar is a struct field, so its members are assigned in place without a constructor.
        xpBar.bar = this.Q<VisualElement>("XPBar");
        xpBar.progress = xpBar.bar.Q<VisualElement>("Progress");
        xpBar.label = xpBar.bar.Q<Label>("Number");

        xpBar.bar.AddToClassList("Pop");
    }

    private void UpdateXPBar(ParamList param)
    {
        int exp = (int)param["exp"];
        int expMax = (int)param["expMax"];

        ShowXPBar();

        // Each call schedules its own hide and earlier ones are not cancelled, so in a burst of XP
        // events the bar hides 3 s after the first of them.
        schedule.Execute(() => HideXPBar()).StartingIn(3000);

        // exp is capped at expMax, so overflow XP shows a full bar. The division is done in float
        // so the fraction is not truncated. Example: exp 30, expMax 120, width 240 gives
        // (90/120)*240 = 180 px left.
        exp = exp > expMax ? expMax : exp;
        float offset = (expMax - exp) / (float)expMax * xpBar.progress.layout.width;
        xpBar.progress.transform.position = new Vector3(-offset, xpBar.progress.transform.position.y, xpBar.progress.transform.position.z);
        xpBar.label.text = $"{exp}/{expMax} xp";
    }

    private void ShowXPBar()
    {
        xpBar.bar.RemoveFromClassList("Pop");
    }

    private void HideXPBar()
    {
        xpBar.bar.AddToClassList("Pop");
    }

    private void InitLevelUpNotification()
    {
        levelUpNotification = new LevelUpNotification();
        levelUpNotification.root = this.Q<VisualElement>("LevelUpPanel");
        if (levelUpNotification.root == null)
            Debug.LogError("Level Up Panel is null");

        // The panel and both labels start with "Fade" and the panel is collapsed, so nothing shows
        // until a level-up arrives.
        levelUpNotification.root.AddToClassList("Fade");

        levelUpNotification.levelLabel = levelUpNotification.root.Q<Label>("NewLevelLabel");
        if (levelUpNotification.levelLabel == null)
            Debug.LogError("New Level Label is null");

        levelUpNotification.levelLabel.AddToClassList("Fade");

        levelUpNotification.skillPointsLabel = levelUpNotification.root.Q<Label>("SkillPointLabel");
        if (levelUpNotification.skillPointsLabel == null)
            Debug.LogError("SkillPointsLabel is null");

        levelUpNotification.skillPointsLabel.AddToClassList("Fade");

        levelUpNotification.root.style.display = DisplayStyle.None;
    }

    private void ShowLevelUpNotification()
    {
        levelUpNotification.root.style.display = DisplayStyle.Flex;
        // If the quest-completion panel is showing inline, the reveal waits 3500 ms for it to
        // finish. The panel is made Flex at once so the later class removals can animate.
        long showDelay = questProgress.style.display == DisplayStyle.Flex ? 3500 : 0;

        schedule.Execute(() =>
        {
            levelUpNotification.root.RemoveFromClassList("Fade");

            // The sound plays together with the level label at 200 ms, and the skill points follow
            // at 400 ms. These offsets count from the end of the outer delay.
            schedule.Execute(() => UIController.PlayLevelUp()).StartingIn(200);

            schedule.Execute(() =>
            {
                levelUpNotification.levelLabel.RemoveFromClassList("Fade");
            }).StartingIn(200);

            schedule.Execute(() =>
            {
                levelUpNotification.skillPointsLabel.RemoveFromClassList("Fade");
            }).StartingIn(400);

        }).StartingIn(showDelay);
    }

    private void HideLevelUpNotification()
    {
        // Hiding runs in reverse order: skill points, then the level label at 200 ms, the panel at
        // 400 ms, and the collapse at 1000 ms so the fade can finish first.
        levelUpNotification.skillPointsLabel.AddToClassList("Fade");

        schedule.Execute(() =>
        {
            levelUpNotification.levelLabel.AddToClassList("Fade");
        }).StartingIn(200);

        schedule.Execute(() =>
        {
            levelUpNotification.root.AddToClassList("Fade");
        }).StartingIn(400);

        schedule.Execute(() =>
        {
            levelUpNotification.root.style.display = DisplayStyle.None;
        }).StartingIn(1000);
    }

    private void OnLevelUp(ParamList param)
    {
        int level = (int)param["level"];
        int skillPoints = (int)param["skillPoints"];

        levelUpNotification.levelLabel.text = $"Level {level}";
        levelUpNotification.skillPointsLabel.text = $"Skill Points available {skillPoints}";

        ShowLevelUpNotification();

        // The hide time includes the reveal delay. With the quest panel showing, the notice is
        // revealed at 3500 ms and hidden at 6000 ms, the same 2.5 s window that is otherwise 0 to
        // 3000 ms.
        schedule.Execute(() => HideLevelUpNotification())
            .StartingIn(questProgress.style.display == DisplayStyle.Flex ? 6000 : 3000);
    }

    private void InitConsumables()
    {
        consumables = new Consumables();
        consumables.container = this.Q<VisualElement>("Consumables");
        if (consumables.container == null)
            Debug.LogError("Consumables Container is null");

        // The element names map the first slot to health and the second to mana. Both stay
        // collapsed until OnConsumablesAssigned gives a slot an item.
        consumables.manaPotion = consumables.container.Q<VisualElement>("SecondConsumable");
        if (consumables.manaPotion == null)
            Debug.LogError("ManaPotion is null");

        consumables.healthPotion = consumables.container.Q<VisualElement>("FirstConsumable");
        if (consumables.healthPotion == null)
            Debug.LogError("HealthPotion is null");

        consumables.manaPotion.style.display = DisplayStyle.None;
        consumables.healthPotion.style.display = DisplayStyle.None;

        consumables.healthPotion.AddToClassList("HideConsumables");
        consumables.manaPotion.AddToClassList("HideConsumables");
    }

    private void ShowConsumables()
    {
        consumables.container.style.display = DisplayStyle.Flex;
        // The slots appear after the skills start, at 600 ms for health and 750 ms for mana. This
        // only removes the hide class; a slot that was never assigned keeps display None.
        consumables.healthPotion.schedule.Execute(() =>
        {
            consumables.healthPotion.RemoveFromClassList("HideConsumables");
        }).StartingIn(skillShowDelay + 100);
        consumables.manaPotion.schedule.Execute(() =>
        {
            consumables.manaPotion.RemoveFromClassList("HideConsumables");
        }).StartingIn(skillShowDelay + 250);
    }

    private void HideConsumables()
    {
        // Mana hides first at 100 ms and health at 250 ms. The container collapses at 750 ms,
        // using the health slot's scheduler.
        consumables.manaPotion.schedule.Execute(() =>
        {
            consumables.manaPotion.AddToClassList("HideConsumables");
        }).StartingIn(100);
        consumables.healthPotion.schedule.Execute(() =>
        {
            consumables.healthPotion.AddToClassList("HideConsumables");
        }).StartingIn(250);
        consumables.healthPotion.schedule.Execute(() =>
        {
            consumables.container.style.display = DisplayStyle.None;
        }).StartingIn(750);
    }

    private void OnConsumablesAssigned(ParamList param)
    {
        Item.Buff buffData = param["buff"] as Item.Buff;

        if (buffData == null)
            return;

        // Health goes to the first slot. Every other type goes to the second slot (mana).
        VisualElement consumable = buffData.BuffType == Item.Buff.Type.Health ? consumables.healthPotion : consumables.manaPotion;
        // The icon, visibility and count are set here, but "HideConsumables" is left as it is;
        // ShowConsumables removes it.
        consumable.style.backgroundImage = new StyleBackground(Background.FromTexture2D(buffData.Icon));
        consumable.style.display = DisplayStyle.Flex;
        // The count comes from the Inventory at the moment of assignment.
        consumable.Q<Label>("Count").text = Inventory.GetItemCount(buffData).ToString();
    }

    private void OnItemsUsed(ParamList param)
    {
        // The array is read by position: index 0 is the health slot and index 1 is the mana slot.
        // A null entry means that slot is now empty.
        Item.Buff[] items = param["items"] as Item.Buff[];

        if (items == null)
            return;

        if (items[0] == null)
        {
            consumables.healthPotion.style.display = DisplayStyle.None;
            consumables.healthPotion.AddToClassList("HideConsumables");
        }

        if (items[1] == null)
        {
            consumables.manaPotion.style.display = DisplayStyle.None;
            consumables.manaPotion.AddToClassList("HideConsumables");
        }

        // When both slots are empty, the whole container is collapsed and no counts are updated.
        if (items[0] == null && items[1] == null)
        {
            consumables.container.style.display = DisplayStyle.None;
            return;
        }

        Label healthCount = consumables.healthPotion.Q<Label>("Count");
        // The label is rewritten only when the inventory count differs from the text already
        // shown.
        if (healthCount.text != Inventory.GetItemCount(items[0]).ToString())
            healthCount.text = Inventory.GetItemCount(items[0]).ToString();
        Label manaCount = consumables.manaPotion.Q<Label>("Count");
        if (manaCount.text != Inventory.GetItemCount(items[1]).ToString())
            manaCount.text = Inventory.GetItemCount(items[1]).ToString();
    }

    private void InitQuestProgress()
    {
        questProgress = this.Q<VisualElement>("QuestProgress");
        questProgressLabel = questProgress.Q<Label>("QuestProgressLabel");

        if (questProgress == null)
            Debug.LogError("QuestProgress is null");

        if (questProgressLabel == null)
            Debug.LogError("QuestProgressLabel is null");

        // The panel starts collapsed while the label is set to Flex, so showing the panel is
        // enough to make the label visible. Both start faded.
        questProgress.style.display = DisplayStyle.None;
        questProgressLabel.style.display = DisplayStyle.Flex;

        questProgress.AddToClassList("Fade");
        questProgressLabel.AddToClassList("Fade");
    }


    public void ShowQuestUpdate()
    {
        QuestManager.QuestDatas quest = QuestManager.Instance.CurrentQuest;

        if (quest == null)
            return;

        // If the cached label is missing, the references are rebuilt before use.
        if (questProgressLabel == null)
            InitQuestProgress();
        //Quests MainQuest1 to MainQuest6 show no completion notice
        if (quest.quest.ID.StartsWith("MainQuest") && quest.quest.ID[quest.quest.ID.Length-1] >= '1' && quest.quest.ID[quest.quest.ID.Length - 1] <= '6')
            return;

        questProgress.style.display = DisplayStyle.Flex;
        questProgressLabel.text = "Quest \"" + quest.quest.name + "\" Completed !";
        // The notice waits 3500 ms while the level-up panel is displayed inline, mirroring
        // ShowLevelUpNotification.
        long showDelay = levelUpNotification.root.style.display == DisplayStyle.Flex ? 3500 : 0;

        schedule.Execute(() =>
        {
            // Timeline after the delay: the panel fades in at 0 ms, the sound plays at 200 ms, the
            // label appears at 400 ms and fades at 2000 ms, the panel fades at 2200 ms, and it
            // collapses at 3000 ms.
            questProgress.RemoveFromClassList("Fade");

            schedule.Execute(() => UIController.PlayQuestCompletion()).StartingIn(200);

            schedule.Execute(() =>
            {
                questProgressLabel.RemoveFromClassList("Fade");
            }).StartingIn(400);

            schedule.Execute(() =>
            {
                questProgressLabel.AddToClassList("Fade");
            }).StartingIn(2000);

            schedule.Execute(() =>
            {
                questProgress.AddToClassList("Fade");

            }).StartingIn(2200);

            schedule.Execute(() =>
            {
                questProgress.style.display = DisplayStyle.None;
            }).StartingIn(3000);

        }).StartingIn(showDelay);
    }

    /// <summary>
    /// These are cached references for the health and mana bars. Each progress element is shifted
    /// horizontally by UpdateProgressBars.
    /// </summary>
    private struct ProgressBars
    {
        public VisualElement bars;

        public VisualElement healthBarProgress;
        public VisualElement manaBarProgress;

        public Label healthLabel;
        public Label manaLabel;
    }

    private struct QuestTracker
    {
        public VisualElement questTracker;
        public Label questName;
        public Label questDescription;
        public Label questStatus;
    }

    private struct LootNotification
    {
        public VisualElement root;
        public VisualElement container;
    }

    /// <summary>
    /// OnCooldown holds a subset of the instances in Skills, not copies of them.
    /// UpdateCooldownVisuals removes entries once their time has run out.
    /// </summary>
    private struct SkillPanel
    {
        public VisualElement Container;
        public Skill[] Skills;
        public List<Skill> OnCooldown;
    }

    private struct XPBar
    {
        public VisualElement bar;
        public VisualElement progress;
        public Label label;
    }

    private struct LevelUpNotification
    {
        public VisualElement root;

        public Label levelLabel;
        public Label skillPointsLabel;
    }

    private struct Consumables
    {
        public VisualElement container;
        public VisualElement healthPotion;
        public VisualElement manaPotion;
    }

    /// <summary>
    /// These let UXML create this screen by type name. The new modifier hides the nested factory
    /// and traits types inherited from VisualElement.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<UIScreenInGameUI, UxmlTraits> { }
    public new class UxmlTraits : VisualElement.UxmlTraits { }
}
