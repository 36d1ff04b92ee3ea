using UnityEngine;

/// <summary>
/// Script qui permet de récuperer des données de NPC
/// </summary>
public class NPCData : MonoBehaviour
{
    public string id; // Nom du NPC
    public int dialogueId; // Id du dialogue du NPC

    void Start()
    {
        // ID pour le NPC selon si nouvelle partie ou non
        if (GameManager.isNewGame)
        {
            // A new game always uses dialogue 0 and a loaded game dialogue 1, overriding the
            // inspector value.
            dialogueId = 0;
        }
        else
        {
            dialogueId = 1;
        }
    }
}
