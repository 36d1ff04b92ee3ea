/*
 * Shows NPC dialogue one character at a time. A list of Dialog lines arrives through the
 * OnDialogueTriggered or OnAddChoice event, the box asks UIController to show it, and Update types
 * the talker name and then the text. Return completes the line being typed, moves to the next
 * line, or after the last line toggles the box closed. A DialogChoice adds buttons that run their
 * action and then close the box. Opening pauses the game, and closing restores the in-game state
 * and edits the controller's history and currentScreen directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// One line of dialogue: who speaks and what they say.
/// </summary>
public struct Dialog
{
    public string talkerName;
    public string text;


    public Dialog(string talkerName, string text)
    {
        this.talkerName = talkerName;
        this.text = text;
    }
}

public class DialogChoice
{
    // Structure représentant un choix du joueur avec son texte et l'action associée
    public struct Choice
    {
        public string text;
        public Action action;
    }

    // Le dialogue principal
    public Dialog dialog;

    // Liste des choix du joueur pour ce dialogue
    public List<Choice> choice;
}

public class UIScreenDialogBox : UIScreen
{
    VisualElement dialogueBoxContainer;
    Label talkerName;
    Label dialogText;

    /// <summary>
    /// Seconds between typed characters. At 60 fps, about 0.0167 s per frame, each character needs
    /// two frames, so about 30 characters appear per second.
    /// </summary>
    float timeToWait = .025f;
    int dialogIndex;

    List<Dialog> dialogList = new List<Dialog>();

    /// <summary>
    /// The full strings of the current line, which ShowText types toward.
    /// </summary>
    string talkerTarget;
    string textTarget;

    /// <summary>
    /// Update reads this to decide whether Return finishes the line or advances.
    /// </summary>
    bool isWriting = false;
    float actualTime = 0f;

    KeyCode keyToSkip = KeyCode.Return;

    ChoicePanel choicePanel;


    public UIScreenDialogBox() : base()
    {
        CloneFromVisualTree("DialogueBoxTemplate");
        AddStyleSheet("DialogBox");
        AddStyleSheet("Text");

        // ShowScreen leaves the current screen enabled for this box, and showing it pops only Low
        // entries from history.
        priority = Priority.Low;
    }

    public override void Init()
    {
        base.Init();

        dialogueBoxContainer = this.Q<VisualElement>("Box");
        talkerName = this.Q<Label>("NPCName");
        dialogText = this.Q<Label>("Text");
        style.display = DisplayStyle.None;

        InitChoicesPanel();
    }

    public override void InitEvents()
    {
        RegisterEvent("OnDialogueTriggered", OnDialogTriggered);
        RegisterEvent("OnAddChoice", OnAddChoice);
    }

    public override void Update()
    {
        // Return presses made while a transition runs are ignored.
        if(UIController.Instance.isScreenTransitioning)
            return;

        if (Input.GetKeyDown(keyToSkip))
        {
            if (isWriting)
            {
                // Shows the whole line but leaves isWriting true; the next ShowText past the timer
                // finds nothing to add and clears it.
                ShowAllText(talkerTarget, textTarget);
            }
            else
            {
                ShowNextText(talkerTarget, textTarget);
            }
        }

        if (isWriting)
        {
            ShowText(talkerTarget, textTarget);
        }
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();
        GameManager.SetState(GameManager.States.Paused);
        UIController.Instance.inGameUI.HideSkills();

        this.style.display = DisplayStyle.Flex;
        // A second start event; the only end event is the one the base scheduled.
        EventManager.TriggerEvent("OnUIScreenStartTransition");


        // After 400 ms, the choice panel slides in only if AddChoice has filled it, and the box
        // slides up.
        schedule.Execute(() =>
        {
            if(choicePanel.choices.Count > 0)
            {
                ShowChoices();
            }
            else
            {
                HideChoices();
            }


            dialogueBoxContainer.AddToClassList("DialogueUp");
            UIController.PlayOpenMenuSound();
        }).StartingIn(400);
    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();
        GameManager.SetState(GameManager.States.InGame);
        dialogueBoxContainer.RemoveFromClassList("DialogueUp");
        HideChoices();
        EventManager.TriggerEvent("OnUIScreenStartTransition");

        var instance = UIController.Instance;
        instance.inGameUI.ShowSkills();
        // Pops itself and makes inGameUI current, so ToggleScreen skips its own pop, though
        // HideScreen then nulls currentScreen.
        if (instance.screenHistory.Count > 0 
            && instance.screenHistory.Peek() == instance.dialogBox) 
        {
            instance.screenHistory.Pop();
        }
        instance.currentScreen = instance.inGameUI;


        // Hiding is delayed one second so the closing animation can finish before display becomes
        // None, unless the box has been shown again by then.
        HideUnlessReopened(1000);

        UIController.PlayCloseMenuSound();
    }

    void OnDialogTriggered(ParamList param)
    {
        if (param == null)
        {
            return;
        }

        // The show may be refused or queued, but the text below loads either way.
        UIController.Instance.ShowScreen(UIController.Instance.dialogBox);


        ResetText();



        // A dialog list takes precedence and is used as passed, not copied. With neither form
        // present, the previous list is replayed from its first line.
        if (param.ContainsKey("dialog") && param["dialog"] != null)
        {
            dialogList = (List<Dialog>)param["dialog"];
        }
        else if (param.ContainsKey("talkerName") && param["talkerName"] != null 
            && param.ContainsKey("text") && param["text"] != null)
        {
            dialogList = new List<Dialog>
            {
                new Dialog
                {
                    talkerName = (string)param["talkerName"],
                    text = (string)param["text"]
                }
            };
        }



        dialogIndex = 0;

        talkerTarget = dialogList[dialogIndex].talkerName;
        textTarget = dialogList[dialogIndex].text;

        isWriting = true;
    }

    void ResetText()
    {
        talkerName.text = "";
        dialogText.text = "";
        actualTime = 0f;
    }

    void ShowNextText(string talker, string text)
    {
        // Example: with three lines, Return at index 2 closes the box instead of advancing. The
        // arguments go unused; the next line comes from dialogList.
        if (dialogIndex < dialogList.Count -1)
        {
            dialogIndex++;

            talkerTarget = dialogList[dialogIndex].talkerName;
            textTarget = dialogList[dialogIndex].text;

            ResetText();
            isWriting = true;
        }
        else
        {
            UIController.Instance.ToggleScreen(this);
        }
    }


    void ShowAllText(string talker, string text)
    {
        talkerName.text = talker;
        dialogText.text = text;
    }

    void ShowText(string talker, string text)
    {
        actualTime += Time.deltaTime;

        if (actualTime < timeToWait)
        {
            return;
        }

        // Adds one character per call once timeToWait has passed, name first and then text.
        // Example: talker "Bo" and text "Hi" take four steps, and the fourth step clears
        // isWriting.
        var talkerLength = talkerName.text.Length;
        var textLength = dialogText.text.Length;
        actualTime = 0f;

        if (talkerName.text.Length != talker.Length)
        {
            talkerName.text += talker[talkerLength].ToString();
        }
        else if (text.Length != dialogText.text.Length)
        {
            dialogText.text += text[textLength].ToString();
        }
        if(talkerName.text.Length == talker.Length 
                && dialogText.text.Length == text.Length )
        {
            isWriting = false;
        }
    }



    private void InitChoicesPanel()
    {
        choicePanel = new ChoicePanel();
        // The container starts in the off-screen class, which ShowChoices removes.
        choicePanel.container = this.Q<VisualElement>("ChoiceContainer");
        choicePanel.container.AddToClassList("ChoicePanel");
        choicePanel.container.AddToClassList("PanelComeFromRight");
        choicePanel.choices = new List<AutoButton>();
    }

    /// <summary>
    /// Holds the button container and the same buttons in a list. The delayed checks read
    /// choices.Count to tell whether any buttons are present.
    /// </summary>
    private class ChoicePanel
    {
        public VisualElement container;
        public List<AutoButton> choices;
    }

    public void AddChoice(DialogChoice choice)
    {
        // New choices are dropped while the panel is displayed.
        if(choicePanel.container.style.display == DisplayStyle.Flex)
        {
            return;
        }

        // Old buttons leave both the list and the container before the new set is built.
        choicePanel.choices.Clear();
        choicePanel.container.Clear();
        foreach (var _choice in choice.choice)
        {
            // Each foreach iteration has its own _choice, so every handler runs its own choice's
            // action.
            var btn = new AutoButton();
            btn.text = _choice.text;
            btn.AddToClassList("Choice");
            // Each choice runs its action, if it has one, and then closes the box, but only if it
            // is still visible, because the action may already have hidden it.
            btn.RegisterCallback<ClickEvent>((ev) =>
            {
                _choice.action?.Invoke();

                if (UIController.Instance.IsScreenVisible(this))
                {
                    UIController.Instance.ToggleScreen(this);
                }
            });

            choicePanel.choices.Add(btn);
            choicePanel.container.Add(btn);
        }
        // The choice's dialog becomes a one-line list and goes through the same path as a
        // triggered dialogue, which also opens the box.
        ParamList param = new ParamList();
        param.Add("dialog", new List<Dialog> { choice.dialog });
        OnDialogTriggered(param);
    }

    public void ShowChoices()
    {
        choicePanel.container.style.display = DisplayStyle.Flex;
        choicePanel.container.RemoveFromClassList("PanelComeFromRight");

    }
    public void HideChoices()
    {
        // Buttons are removed at once, so none can be clicked while the panel slides out.
        choicePanel.container.Clear();
        choicePanel.choices.Clear();
        choicePanel.container.AddToClassList("PanelComeFromRight");
        // The panel stays if new choices were added by then.
        schedule.Execute(() =>
        {
            if (choicePanel.choices.Count == 0)
                choicePanel.container.style.display = DisplayStyle.None;
        }).StartingIn(1000);

    }


    void OnAddChoice(ParamList param)
    {
        var dialogChoice = (DialogChoice)param["choice"];
        AddChoice(dialogChoice);

    }

    public class UxmlFactory : UxmlFactory<UIScreenDialogBox, UxmlTraits> { }
    public new class UxmlTraits : VisualElement.UxmlTraits { }
}
