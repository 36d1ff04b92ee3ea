/*
 * Plays an NPC's dialogue scenes through DialogueManager, with scene names built from id plus a
 * suffix. In a new game the first trigger plays "<id>_0". Each later trigger, and every trigger in
 * a loaded game, picks one of the _1 to _4 scenes at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableNPC : Interactable
{
    DialogueManager dialogueManager;

    
    NPCData npcData;
    Animator animator;

    public string id;

    public int dialogueId;

    protected override void Start()
    {
        base.Start();

        dialogueManager = FindFirstObjectByType<DialogueManager>();

        if(GameManager.isNewGame)
        {
            // 0 selects the introduction scene, and 1 means the random chat scenes are used from
            // the first trigger on.
            dialogueId = 0;
        }
        else
        {
            dialogueId = 1;
        }

        if (dialogueManager == null)
        {
            Debug.LogError("No DialogueManager found.");
        }
    }
    public override IEnumerator OnTrigger()
    {
        animator = GetComponent<Animator>();
        dialogueManager = FindFirstObjectByType<DialogueManager>();

        if (dialogueId != 0)
        {
            // Random.Range with int arguments excludes the upper bound, so this gives 1 to 4,
            // which matches the switch cases.
            dialogueId = UnityEngine.Random.Range(1, 5);
        }

        switch (dialogueId)
        {
            case 0:
                dialogueManager.StartScene(id + "_0");
                // Moving to 1 makes the next trigger reroll, so the introduction plays only once
                // for this object.
                dialogueId += 1;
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
        }

        animator.SetBool("isTalking", true);

        // This method has no yield, so its body runs as soon as it is called and the base
        // enumerator is handed back.
        return base.OnTrigger();
    }

    public override IEnumerator OffTrigger()
    {
        return base.OffTrigger();
    }
}
