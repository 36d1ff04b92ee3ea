/*
 * A UI Toolkit screen for the player's skill tree: it loads its layout in the constructor, then
 * wires labels, skill buttons and unlock buttons from a deferred Init. Opening the screen pauses
 * the game, slides it in and refreshes stats and points; closing slides it out and hides it.
 * Clicking a skill highlights it, shows its description and a stat preview, and swaps between an
 * unlock button and a status label. Unlocking goes through PlayerSkillTree, then stats, points and
 * description are redrawn. Every handler shares stats, skillTree and the looked-up elements, so
 * Init's work must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class UIScreenSkillTree : UIScreen
{
    /// <summary>
    /// Lets UXML documents instantiate this screen by type; it adds no custom attributes.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<UIScreenSkillTree, UxmlTraits> { }

    public new class UxmlTraits : VisualElement.UxmlTraits { }

    private struct PlayerStats
    {
        public Label currentStats;
        public Label changedStats;
    }

    private struct SkillDescription
    {
        /// <summary>
        /// The int values index statusText in UpdateLockSkillStatusText, so the order here must
        /// match that array.
        /// </summary>
        public enum Status : int
        {
            None,
            Unlocked,
            NotUnlockable,
            NotEnoughPoints,
        }

        public Label description;
        public Button unlockButton;
        public Label skillStatusLabel;
    }

    private PlayerStat stats;
    private PlayerSkillTree skillTree;

    private VisualElement screen;

    /// <summary>
    /// Button most recently clicked in the tree; its name is the key into skillTree.skills.
    /// </summary>
    private AutoButton selectedSkill;
    private List<AutoButton> skillList;

    private Label skillPointCount;
    private AutoButton unlockAll;

    private PlayerStats playerStats;

    private SkillDescription skillDescription;


    public UIScreenSkillTree()
    {
        CloneFromVisualTree("SkillTreeUI");

        AddStyleSheet("SkillTree");
        AddStyleSheet("Text");
        AddStyleSheet("ScreenTransitions");

        screen = this.Q<VisualElement>("Screen");
        // The screen starts in its PopFromBottom pose; OnScreenEnabled removes the class to play
        // the entry transition.
        screen.AddToClassList("PopFromBottom");

        priority = Priority.Medium;
    }

    /// <summary>
    /// skillList stays null when Init's deferred work never ran, hence the empty-list fallback.
    /// </summary>
    ~UIScreenSkillTree()
    {
        skillDescription.unlockButton?.UnregisterCallback<ClickEvent>(UnlockSelectedSkill);

        foreach (AutoButton skill in skillList ?? new List<AutoButton>())
        {
            skill.UnregisterCallback<ClickEvent>(OnSkillSelected);
        }
    }

    public override void Init()
    {
        base.Init();

        // Lookups run 10 ms after Init. Order matters: InitStat must fill stats and skillTree
        // before InitSkillList reads skillTree.skills and InitSkillPointsCount reads
        // stats.SkillPoints.
        schedule.Execute(() =>
        {
            InitStat();

            InitPlayerStats();
            InitSkillDescription();
            InitSkillList();
            InitSkillPointsCount();
            InitUnlockAllButton();

        }).StartingIn(10);
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();

        GameManager.SetState(GameManager.States.Paused);

        // The sound and the slide-in both start 400 ms after enabling.
        schedule.Execute(UIController.PlayOpenMenuSound).StartingIn(400);

        schedule.Execute(() =>
        {
            screen.RemoveFromClassList("PopFromBottom");

        }).StartingIn(400);

        // These updates read labels and stats filled by Init's deferred work, so they need it to
        // have run first.
        UpdatePlayerStats();
        ResetSkillDescription();

        UpdateSkillPointsCount();
    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        UIController.PlayCloseMenuSound();

        // Re-adding PopFromBottom starts the slide-out. Display becomes None a second later so the
        // transition can play before the element leaves the layout, unless it was reopened by then.
        schedule.Execute(() =>
        {
            screen.AddToClassList("PopFromBottom");

        }).StartingIn(100);

        HideUnlessReopened(1100);
    }

    private void InitStat()
    {
        stats = PlayerStat.Instance;

        // When stats is missing, the skill-tree lookup is skipped, which leaves skillTree null as
        // well.
        if (stats == null)
        {
            Debug.LogError("Player stats not found");

            return;
        }

        skillTree = GameObject.FindAnyObjectByType<PlayerSkillTree>();

        if (skillTree == null)
        {
            Debug.LogError("Skill tree not found");
        }
    }

    private void InitPlayerStats()
    {
        playerStats = new PlayerStats();

        playerStats.currentStats = this.Q<Label>("StatsLabel");
        playerStats.changedStats = this.Q<Label>("NewStatsLabel");

        if (playerStats.currentStats == null || playerStats.changedStats == null)
        {
            Debug.LogError("Player stats labels not found");
        }
    }

    /// <summary>
    /// Writes the current values from stats and stops with an error when InitStat found none.
    /// </summary>
    private void UpdatePlayerStats()
    {
        if (stats == null)
        {
            Debug.LogError("Player stats are null");

            return;
        }

        playerStats.currentStats.text = $"Level : {stats.level}\n"
            + $"Phys Atk : {stats.damage}\n"
            + $"Mag Atk : {stats.magic}\n"
            + $"Health : {stats.hpMax}\n"
            + $"Health Regen : {stats.hpRegen}\n"
            + $"Mana : {stats.manaMax}\n"
            + $"Mana Regen : {stats.manaRegen}";

        // Cleared so that no preview from a previously selected skill stays beside the current
        // values.
        playerStats.changedStats.text = "";
    }

    private void InitSkillDescription()
    {
        skillDescription = new SkillDescription();

        skillDescription.description = this.Q<Label>("SkillDescription");
        skillDescription.unlockButton = this.Q<AutoButton>("UnlockButton");
        skillDescription.skillStatusLabel = this.Q<Label>("SkillStatusLabel");

        if (skillDescription.description == null || skillDescription.unlockButton == null || skillDescription.skillStatusLabel == null)
        {
            Debug.LogError("Skill description elements not found");

            return;
        }

        skillDescription.unlockButton.RegisterCallback<ClickEvent>(UnlockSelectedSkill);
    }

    private void ResetSkillDescription()
    {
        skillDescription.description.text = "";

        // Status.None makes UpdateLockSkillStatusText hide the label again right after it is
        // shown.
        ShowLockSkillStatusLabel(SkillDescription.Status.None);
    }

    private void InitSkillList()
    {
        VisualElement skillTreeVisualElement = this.Q<VisualElement>("SkillTree");

        // Cast throws InvalidCastException if any child of SkillTree is not an AutoButton; the
        // null check below only catches null entries.
        skillList = new List<AutoButton>(skillTreeVisualElement.Children().Cast<AutoButton>().ToList());

        for (int i = 0; i < skillList.Count; ++i)
        {
            AutoButton skill = skillList[i];

            if (skill == null)
            {
                Debug.LogError("Skill not found");

                continue;
            }

            // Each button's name must match a key in skillTree.skills; unmatched buttons get no
            // click handler.
            if (!skillTree.skills.ContainsKey(skill.name))
            {
                Debug.LogError("Skill \"" + skill.name + "\"not found in skill tree");

                continue;
            }

            // LockedSkill styling marks buttons whose skill is not unlocked; a later unlock
            // removes it.
            if (skillTree.skills[skill.name].isUnlocked == false)
            {   
                skill.AddToClassList("LockedSkill");
            }

            skill.RegisterCallback<ClickEvent>(OnSkillSelected);
        }
    }

    private void InitSkillPointsCount()
    {
        skillPointCount = this.Q<Label>("SkillPointsCount");

        if (skillPointCount == null)
        {
            Debug.LogError("Skill points count not found");

            return;
        }

        UpdateSkillPointsCount();
    }

    private void UpdateSkillPointsCount()
    {
        if (skillPointCount == null)
        {
            Debug.LogError("Skill points count not found");

            return;
        }

        // Reads stats.SkillPoints, so InitStat must have found stats.
        skillPointCount.text = "Availiable Skills Point : " + stats.SkillPoints;
    }

    private void HideSkillStatusInfos()
    {
        // Fades both widgets first, then takes them out of layout after 100 ms so the fade can
        // play.
        skillDescription.unlockButton.AddToClassList("FadeElement");
        skillDescription.skillStatusLabel.AddToClassList("FadeElement");

        schedule.Execute(() =>
        {
            skillDescription.unlockButton.style.display = DisplayStyle.None;
            skillDescription.skillStatusLabel.style.display = DisplayStyle.None;

        }).StartingIn(100);
    }

    private void ShowUnlockButtonSkill()
    {
        skillDescription.unlockButton.style.display = DisplayStyle.Flex;
        skillDescription.unlockButton.RemoveFromClassList("FadeElement");
    }

    private void ShowLockSkillStatusLabel(SkillDescription.Status skillStatus)
    {
        // Display is set to Flex before the text update, which sets it back to None for
        // Status.None.
        skillDescription.skillStatusLabel.style.display = DisplayStyle.Flex;
        skillDescription.skillStatusLabel.RemoveFromClassList("FadeElement");

        UpdateLockSkillStatusText(skillStatus);
    }

    private void UpdateLockSkillStatusText(SkillDescription.Status skillStatus)
    {
        if (skillStatus == SkillDescription.Status.None)
        {
            skillDescription.skillStatusLabel.style.display = DisplayStyle.None;

            return;
        }

        // Entry 0 is never shown because None returns above; for example, Status.NotUnlockable is
        // 2 and picks "Unlock previous skills first".
        string[] statusText =
        {
            "",
            "Skill already unlocked",
            "Unlock previous skills first",
            "Not enough skill points"
        };

        skillDescription.skillStatusLabel.text = statusText[(int)skillStatus];
    }

    /// <summary>
    /// Checks run in order: a selected skill, at least one point, then whether the skill is
    /// unlockable. Any failure returns silently after the click sound. On success, the skill
    /// button, description, stats and point count are redrawn.
    /// </summary>
    private void UnlockSelectedSkill(ClickEvent ev)
    {
        UIController.PlayClickSound();

        if (selectedSkill == null)
        {
            return;
        }

        if (stats.SkillPoints <= 0)
        {
            return;
        }

        if (!skillTree.IsSkillUnlockable(selectedSkill.name))
        {
            return;
        }

        skillTree.UnlockSkill(selectedSkill.name);

        UpdateNewlyUnlockedSkills();
        UpdatePlayerStats();
        UpdateSkillPointsCount();
    }

    private void OnSkillSelected(ClickEvent ev)
    {
        UIController.PlayClickSound();

        if (selectedSkill != null)
        {
            selectedSkill.RemoveFromClassList("SelectedSkill");
        }

        // ev.target is the element that received the click; if it is not an AutoButton, the
        // selection becomes null and nothing is shown.
        selectedSkill = ev.target as AutoButton;

        if (selectedSkill == null)
        {
           return;
        }

        selectedSkill.AddToClassList("SelectedSkill");

        // Uses the same name key as InitSkillList; the null check only covers a null entry.
        PlayerSkillTree.Skill skill = skillTree.skills[selectedSkill.name];

        if (skill == null)
        {
            return;
        }

        UpdateSkillDescription(skill);
        ToggleSkillDescriptionButtons(skill);
    }

    /// <summary>
    /// Called after a successful unlock: it drops the locked styling from the selected button and
    /// redraws its description and controls from the updated skill.
    /// </summary>
    private void UpdateNewlyUnlockedSkills()
    {
        if (selectedSkill == null)
        {
            return;
        }

        PlayerSkillTree.Skill skill = skillTree.skills[selectedSkill.name];

        if (skill == null)
        {
            return;
        }

        selectedSkill.RemoveFromClassList("LockedSkill");

        UpdateSkillDescription(skill);
        ToggleSkillDescriptionButtons(skill);
    }

    private void ToggleSkillDescriptionButtons(PlayerSkillTree.Skill skill)
    {
        // Both widgets are always hidden first; the matching one is shown again after 100 ms.
        HideSkillStatusInfos();

        if (stats.SkillPoints <= 0 || !skillTree.IsSkillUnlockable(skill.name))
        {
            // Priority is Unlocked, then NotEnoughPoints, then NotUnlockable. For example, an
            // unlocked skill with 0 points shows "Skill already unlocked".
            SkillDescription.Status skillStatus;

            if (skill.isUnlocked)
            {
                skillStatus = SkillDescription.Status.Unlocked;
            }
            else if (stats.SkillPoints <= 0)
            {
                skillStatus = SkillDescription.Status.NotEnoughPoints;
            }
            else
            {
                skillStatus = SkillDescription.Status.NotUnlockable;
            }

            schedule.Execute(() =>
            {
                ShowLockSkillStatusLabel(skillStatus);

            }).StartingIn(100);
        }
        else
        {
            schedule.Execute(() =>
            {
                ShowUnlockButtonSkill();

            }).StartingIn(100);
        }
    }

    /// <summary>
    /// Sets the description, then builds the preview in changedStats for locked skills only.
    /// </summary>
    private void UpdateSkillDescription(PlayerSkillTree.Skill skill)
    {
        skillDescription.description.text = skill.name + " :\n" + skill.description;

        playerStats.changedStats.text = "";

        if (skill.isUnlocked)
        {
            return;
        }

        // One line per SkillType except None, each opened with a newline; only the row for
        // skill.Type gets text. If skill.Type is the second non-None value with Amount 5, the text
        // starts "\n\n+ 5" and then gets one newline per remaining type.
        foreach (PlayerSkillTree.SkillType type in Enum.GetValues(typeof(PlayerSkillTree.SkillType)))
        {
            if (type == PlayerSkillTree.SkillType.None)
            {
                continue;
            }

            playerStats.changedStats.text += "\n";

            if (skill.Type == type)
            {
                // A NewSkill row shows the skill name instead of an amount.
                if (type == PlayerSkillTree.SkillType.NewSkill)
                {
                    playerStats.changedStats.text += "Unlock : " + skill.name;
                }
                else
                {
                    playerStats.changedStats.text += "+ " + skill.Amount;
                }
            }
        }
    }

    private void InitUnlockAllButton()
    {
        unlockAll = this.Q<AutoButton>("UnlockAll");

        if (unlockAll == null)
        {
            Debug.LogError("Unlock all button not found");

            return;
        }

        // Hover and click sounds are attached here; the click then unlocks everything.
        unlockAll.RegisterCallback<MouseOverEvent>((ev) =>
        {
            UIController.PlayOverSound();
        });

        unlockAll.RegisterCallback<ClickEvent>((ev) =>
        {
            UIController.PlayClickSound();

            OnUnlockAllButtonPressed();
        });
    }

    /// <summary>
    /// After UnlockAllSkills, every listed button loses LockedSkill. The loop leaves selectedSkill
    /// pointing at the last button, while ResetSkillDescription clears the panel.
    /// </summary>
    private void OnUnlockAllButtonPressed()
    {
        skillTree.UnlockAllSkills();

        foreach (AutoButton skill in skillList)
        {
            selectedSkill = skill; 

            selectedSkill.RemoveFromClassList("LockedSkill");
        }

        UpdatePlayerStats();
        ResetSkillDescription();

        UpdateSkillPointsCount();
    }
}
