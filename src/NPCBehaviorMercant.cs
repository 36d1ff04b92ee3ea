using UnityEngine;

/// <summary>
/// Script qui gère le comportement des villageois de type Marchand, ils sont très simples, il font face au joueur quand il se rapproche du marchant puis passent à un état qui déclenche son animation de discussion.
/// </summary>
public class NPCBehaviorMercant : MonoBehaviour
{
    [SerializeField] private Transform player; // Référence au joueur
    public float detectionRadius = 10f; // Rayon de détection
    private Animator animator; // Animator du marchand
    private bool isPlayerClose = false; // Si le joueur est à proximité ou non

    // Etats du marchand
    private enum State
    {
        Idle, // Etat initial
        Interacting, // Etat d'interaction (dés que le joueur est à proximité)
        Selling, // Etat de vente (quand la boutique est ouverte)
    }
    private State currentState; // Etat actuel du marchand

    void Start()
    {
        // A PlayerController must be in the scene; the inspector value is replaced.
        player = FindObjectOfType<PlayerController>().transform;
        animator = GetComponent<Animator>();
        currentState = State.Idle; // Etat initial
        // Removed in OnDestroy with the same method group, so the registration does not outlive
        // this merchant.
        EventManager.AddListener("OnItemBought", BuyItem);
    }

    void Update()
    {
        CheckPlayerDistance();

        // Gérer les états principaux du marchand
        switch (currentState)
        {
            case State.Idle:
                // Cleared here because isLooking is only set while Interacting.
                animator.SetBool("isLooking", false);
                break;

            case State.Interacting:
                LookAtPlayer();
                break;

            case State.Selling:
                // Set again every frame the shop stays open. CheckPlayerDistance clears it once
                // the shop closes with the player still near.
                animator.SetBool("isTalking", true);
                break;
        }
    }

    private void BuyItem(ParamList param)
    {
        animator.SetTrigger("Selling");
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener("OnItemBought", BuyItem);
    }

    /// <summary>
    /// Méthode de vérification de la distance entre le joueur et le marchand pour changer son état
    /// </summary>
    private void CheckPlayerDistance()
    {
        float distanceToPlayer = Vector3.Distance(player.position, transform.position);
        isPlayerClose = distanceToPlayer <= detectionRadius;

        // Si le joueur est à proximité du marchand et que la boutique n'est pas ouverte
        if(isPlayerClose)
        {
            // The distance test comes first; shop visibility only chooses between Interacting and
            // Selling.
            if (!UIController.Instance.IsScreenVisible(UIController.Instance.shop))
            {
                animator.SetBool("isTalking", false);
                currentState = State.Interacting;
            }
            else
            {
                currentState = State.Selling;
            }
        }
        else
        {
            currentState = State.Idle;
        }
    }

    /// <summary>
    /// Méthode de gestion du regard du marchand quand il converse avec le joueur
    /// </summary>
    private void LookAtPlayer()
    {
        animator.SetBool("isLooking", true);
        Vector3 directionToPlayer = (player.position - transform.position).normalized;
        Quaternion lookRotation = Quaternion.LookRotation(new Vector3(directionToPlayer.x, 0, directionToPlayer.z));
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 5f);
    }
}
