using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Script qui gère le comportement des villageois de type Maire, ils sont plus complexes puisqu'ils executent différentes actions en fontion de s'ils sont réveillés ou endormis.
/// </summary>
public class NPCBehaviorMayor : MonoBehaviour
{
    /// <summary>
    /// Overwritten in Start by the PlayerController found in the scene, so any inspector value is
    /// discarded.
    /// </summary>
    [SerializeField] private Transform player; // Référence au joueur
    public float detectionRadius = 10f; // Rayon de détection
    public Collider movementArea; // Zone de déplacement
    private NavMeshAgent agent; // Agent de navigation
    private Animator animator; // Animator du maire
    private bool isPlayerClose = false; // Si le joueur est à proximité ou non
    public int minimumMovements = 5; // Nombre minimum de déplacements avant de s'endormir
    private int movementCount = 0; // Nombre de déplacements effectués
    private float sleepDuration; // Durée du sommeil aléatoire
    private bool isPausing = false; // Indique si le maire est en attente
    /// <summary>
    /// Starts true so nothing is posted before the dialogue box has been shown once. It turns false
    /// while the box is visible, and the sound posts once when the box hides.
    /// </summary>
    private bool hasPlayedByeSound = true; // Son "au revoir" joué une seule fois

    // Sons
    [SerializeField] private AK.Wwise.Event mayorBye; // Son "au revoir" du maire

    // Effets de particules
    [SerializeField] private ParticleSystem sleepVFX; // Particules de 'sleep' au dessus de la tête du maire

    // Etats du maire
    private enum State
    {
        Wandering, // Etat de déplacement aléatoire
        Interacting, // Etat d'interaction (quand le joueur est à proximité et n'a pas encore parlé au maire)
        Sleeping, // Etat de sommeil
        Idle // Etat d'attente (quand des villageois sont en colère)
    }
    private State currentState; // Etat actuel du maire

    void Start()
    {
        // A PlayerController must exist in the scene, or the call to .transform throws.
        player = FindObjectOfType<PlayerController>().transform;
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        currentState = State.Wandering; // Etat initial
        // The walk animation is forced on, but UpdateAnimator resets isWalking from the agent's
        // real velocity every frame.
        animator.SetBool("isWalking", true); // Le maire commence en mode marche
    }

    void Update()
    {
        // Proximity is checked before the angry-villager test, so the angry branch below still
        // wins whenever the list is non-empty.
        CheckPlayerDistance();
        UpdateAnimator();

        // Si des villageois sont en colère, le maire passe en état Idle
        if (GameManager.Instance.VillagersAngry.Count > 0)
        {
            // The stop and the animator flags are applied only on entering Idle, not on every
            // frame of it.
            if (currentState != State.Idle)
            {
                currentState = State.Idle;
                agent.isStopped = true; // Arrête les déplacements
                animator.SetBool("isWalking", false);
                animator.SetBool("isIdle", true);
                animator.SetBool("withRabbit", true); // Pointe la grande chaussure du doigt
            }
        }
        else
        {
            animator.SetBool("withRabbit", false);
            animator.SetBool("isIdle", false);
            // Movement resumes only when leaving Idle; other states keep their own agent state.
            if (currentState == State.Idle)
            {
                currentState = State.Wandering; // Reviens à l'état Wandering
                agent.isStopped = false; // Resume les déplacements
                animator.SetBool("isIdle", false);
                animator.SetBool("isWalking", true);
            }
            
            // Gérer les états principaux du maire
            switch (currentState)
            {
                case State.Wandering:
                    // Stops a second pause-and-move from starting while the mayor is still waiting
                    // at his last destination.
                    if (!isPausing)
                    {
                        HandleWandering();
                    }
                    break;

                case State.Interacting:
                    LookAtPlayer();
                    break;

                // Sleeping is left only by PerformSleeping, once both of its waits are over.
                case State.Sleeping:
                    // Attendre l'animation de sommeil
                    break;
            }
        }
        
    }

    /// <summary>
    /// Méthode de gestion des états de sommeil
    /// </summary>
    private System.Collections.IEnumerator PerformSleeping()
    {
        // The state lasts sleepDuration plus 2 s, for example 4.5 + 2 = 6.5 s. While it lasts,
        // proximity never switches the mayor to Interacting.
        currentState = State.Sleeping;
        animator.SetBool("isSleeping", true); // Lance l'animation de sommeil
        // Float overload, so any value from 3 to 6 s is possible, not whole seconds only.
        sleepDuration = Random.Range(3f, 6f); // Choix d'une durée de sommeil aléatoire entre 3 et 6 secondes
        sleepVFX.Play(true); // Lance l'effet de particule

        yield return new WaitForSeconds(sleepDuration); // Attente de la fin du sommeil

        animator.SetBool("isSleeping", false); // Termine l'animation de sommeil
        sleepVFX.Stop(true, ParticleSystemStopBehavior.StopEmitting); // Arrête l'effet de particule

        yield return new WaitForSeconds(2f);

        currentState = State.Wandering;
        // Gives minimumMovements more trips before the next sleep.
        movementCount = 0; // Reset du compteur de trajets
    }

    /// <summary>
    /// Méthode de gestion des états d'attente
    /// </summary>
    private System.Collections.IEnumerator IdlePause()
    {
        isPausing = true;
        animator.SetBool("isWalking", false); // Arrête l'animation de marche
        yield return new WaitForSeconds(2f); // Pause d'attente

        animator.SetBool("isWalking", true); // Reprise de l'animation de marche
        isPausing = false;
    }

    /// <summary>
    /// Méthode de vérification de la distance entre le joueur et le maire pour changer son état
    /// </summary>
    private void CheckPlayerDistance()
    {
        float distanceToPlayer = Vector3.Distance(player.position, transform.position);
        isPlayerClose = distanceToPlayer <= detectionRadius;

        // Proximity overrides Wandering and Idle but never Sleeping. The agent is halted so the
        // mayor faces the player in place.
        if (isPlayerClose && currentState != State.Sleeping)
        {
            currentState = State.Interacting;
            agent.isStopped = true;
        }
        else if (!isPlayerClose && currentState == State.Interacting)
        {
            currentState = State.Wandering;
            agent.isStopped = false;
            // Picks the next step right away instead of waiting for the next Update.
            if (!isPausing)
                HandleWandering();
        }
    }

    /// <summary>
    /// Méthode de gestion de l'état de dépalcement et de la destination
    /// </summary>
    private void HandleWandering()
    {
        // Si le maire a atteint sa destination
        if (!isPlayerClose && !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            // Gestion du nombre de déplacements
            if (movementCount < minimumMovements)
            {
                // movementCount starts at 0, so with minimumMovements = 5 the mayor makes five
                // trips and falls asleep on reaching the end of the fifth.
                StartCoroutine(IdlePauseAndMove()); // Attends avant de choisir une nouvelle destination
            }
            else if (movementCount >= minimumMovements)
            {
                StartCoroutine(PerformSleeping()); // S'endort après un certain nombre de déplacements
            }
        }
    }

    /// <summary>
    /// Méthode de gestion de l'état d'attente avant de déplacement
    /// </summary>
    private System.Collections.IEnumerator IdlePauseAndMove()
    {
        // Attente de 2 secondes
        yield return IdlePause();

        // Sélection d'une nouvelle destination proche avant le déplacement
        Vector3 randomPosition = GetNearestNavMeshLocation(RandomNavSphere(transform.position, 10f, NavMesh.AllAreas));
        
        // bounds is the collider's axis-aligned box. A point outside it falls back to the area's
        // own position, snapped to the NavMesh.
        if (!movementArea.bounds.Contains(randomPosition))
        {
            randomPosition = GetNearestNavMeshLocation(movementArea.transform.position);
        }

        agent.SetDestination(randomPosition);
        // Counts destinations chosen, whether or not they are reached.
        movementCount++;
    }

    /// <summary>
    /// Méthode de gestion du regard du maire quand il converse avec le joueur
    /// </summary>
    private void LookAtPlayer()
    {
        Vector3 directionToPlayer = (player.position - transform.position).normalized;
        // Y is zeroed so the mayor only turns around the vertical axis.
        Quaternion lookRotation = Quaternion.LookRotation(new Vector3(directionToPlayer.x, 0, directionToPlayer.z));
        // Eases toward the player at a rate of 5 per second instead of snapping.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 5f);
    }

    /// <summary>
    /// Méthode de gestion de l'animator à chaque changement d'état
    /// </summary>
    private void UpdateAnimator()
    {
        // Driven by actual agent velocity, so explicit isWalking sets elsewhere hold only until
        // the next frame.
        if (agent.velocity.sqrMagnitude > Mathf.Epsilon)
        {
            animator.SetBool("isWalking", true);
        }
        else
        {
            animator.SetBool("isWalking", false);
        }

        // Activation du son d'au revoir quand la dialog box n'est pas active
        if (!UIController.Instance.IsScreenVisible(UIController.Instance.dialogBox))
        {
            if (!hasPlayedByeSound)
            {
                animator.SetBool("isTalking", false);
                mayorBye.Post(gameObject);

                hasPlayedByeSound = true;
            }
        }
        else
        {
            hasPlayedByeSound = false;
        }
    }

    /// <summary>
    /// Snaps within 10 units. If nothing is found, the current position is returned and that trip
    /// ends at once.
    /// </summary>
    private Vector3 GetNearestNavMeshLocation(Vector3 targetLocation)
    {
        NavMeshHit hit;

        // Recherche la position la plus proche dans le NavMesh
        if (NavMesh.SamplePosition(targetLocation, out hit, 10.0f, NavMesh.AllAreas))
        {
            return hit.position;
        }

        // Retourne la position actuelle du maire si aucun point valide n'est trouvé
        return transform.position;
    }

    /// <summary>
    /// Méthode de création d'une destination avec une distance aléatoire
    /// </summary>
    public static Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        // Layer mask -1 sets every bit, so every NavMesh area is accepted.
        Vector3 randomDirection = Random.insideUnitSphere * dist;
        randomDirection += origin;
        NavMeshHit navHit;
        NavMesh.SamplePosition(randomDirection, out navHit, dist, layermask);
        return navHit.position;
    }
}
