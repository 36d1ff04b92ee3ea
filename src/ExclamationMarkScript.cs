using UnityEngine;

/// <summary>
/// Script qui gère l'affichage du point d'exclamation quand une quête est disponible
/// </summary>
public class ExclamationMarkScript : MonoBehaviour
{
    public GameObject exclamationPrefab; // Point d'exclamation dans le prefab
    public float displayDistance = 20f; // Distance à laquelle le point d'exclamation est affiché
    private GameObject exclamationInstance;
    private Transform playerTransform;
    private bool isQuestAccepted;
    private bool isQuestCompleted;

    void Start()
    {
        // Vérifie la progression de la quête pour chaque PNJ
        switch (gameObject.name)
        {
            case "Fisherman":
                isQuestAccepted = gameObject.GetComponent<InteractableNPCFisherman>().isQuestFishermanAccepted;
                isQuestCompleted = gameObject.GetComponent<InteractableNPCFisherman>().isQuestFishermanCompleted;
                break;
            case "Mayor":
                isQuestAccepted = gameObject.GetComponent<InteractableNPCMayor>().isQuestMayorAccepted;
                isQuestCompleted = gameObject.GetComponent<InteractableNPCMayor>().isQuestMayorCompleted;
                break;
            case "Engineer":
                isQuestAccepted = gameObject.GetComponent<InteractableNPCEngineer>().isQuestEngineerAccepted;
                isQuestCompleted = gameObject.GetComponent<InteractableNPCEngineer>().isQuestEngineerCompleted;
                break;
        }        

        // Récupère la position du joueur
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerTransform = player.transform;
        }
        else
        {
            Debug.LogError("Le joueur avec le tag 'Player' n'a pas été trouvé dans la scène.");
        }

        // Initialise le point d'exclamation
        if (exclamationPrefab != null)
        {
            exclamationInstance = Instantiate(exclamationPrefab, transform);
            // Made a child so it follows the NPC, placed 3.25 units above its pivot.
            exclamationInstance.transform.localPosition = new Vector3(0, 3.25f, 0);
            exclamationInstance.SetActive(false); // Masqué jusqu'à ce que le joueur soit assez proche
        }
        else
        {
            Debug.LogError("Le prefab du point d'exclamation n'est pas assigné.");
        }
    }

    void Update()
    {
        if (playerTransform != null && exclamationInstance != null)
        {
            // Vérif de l'avancement d'une quête selon le PNJ
            switch (gameObject.name)
            {
                case "Fisherman":
                    isQuestAccepted = gameObject.GetComponent<InteractableNPCFisherman>().isQuestFishermanAccepted;
                    isQuestCompleted = gameObject.GetComponent<InteractableNPCFisherman>().isQuestFishermanCompleted;
                    break;
                case "Mayor":
                    isQuestAccepted = gameObject.GetComponent<InteractableNPCMayor>().isQuestMayorAccepted;
                    isQuestCompleted = gameObject.GetComponent<InteractableNPCMayor>().isQuestMayorCompleted;
                    break;
                case "Engineer":
                    isQuestAccepted = gameObject.GetComponent<InteractableNPCEngineer>().isQuestEngineerAccepted;
                    isQuestCompleted = gameObject.GetComponent<InteractableNPCEngineer>().isQuestEngineerCompleted;
                    break;
            }

            // Vérification d'une quête disponible, affichage du point si disponible
            float distance = Vector3.Distance(playerTransform.position, transform.position);
            // Shown only within displayDistance (20 by default) and only while the quest is
            // neither accepted nor completed.
            if (distance <= displayDistance && !isQuestAccepted && !isQuestCompleted)
            {
                exclamationInstance.SetActive(true);

                // Toujours faire face au joueur
                Vector3 directionToPlayer = playerTransform.position - exclamationInstance.transform.position;
                // Y is flattened so the mark turns only around the vertical axis toward the
                // player.
                directionToPlayer.y = 0; // Ignore l'inclinaison verticale
                // Sets a world rotation, so the NPC's own turning does not carry over.
                exclamationInstance.transform.rotation = Quaternion.LookRotation(directionToPlayer);
            }
            else
            {
                exclamationInstance.SetActive(false);
            }
        }
    }
}
