using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using Cinemachine;

/// <summary>
/// Script qui gère le comportement des villageois, ils sont complexes puisqu'ils se déplacent entre plusieurs états, en réponse de l'attaque du joueur. Il garde également la trace de villageois colérique afin que le maire ne puisse pas se mettre en sommeil.
/// </summary>
public class NPCBehaviorVillager : MonoBehaviour, IDamageable
{
    [SerializeField] private Transform player; // Référence au joueur
    public float detectionRadius = 10f; // Rayon de détection du joueur
    public Collider movementArea; // Zone de déplacement (terrain sans éléments qui bloquent les déplacements)
    public float idleDuration = 2f; // Durée d'attente
    public float angryDuration = 8f; // Durée d'état de colère
    /// <summary>
    /// Compared with velocity.sqrMagnitude, so 0.1 means a speed of about 0.32 units per second.
    /// </summary>
    public float minMoveSpeed = 0.1f; // Vitesse de menage minimum
    public float normalSpeed = 0.5f; // Vitesse de marche normal
    public float boundSpeed = 1f; // Vitesse de marche accelerée
    public float runningSpeed = 5f; // Vitesse de fuite
    private UnityEngine.AI.NavMeshAgent agent; // Agent de navigation
    private Animator animator; // Animator du villageois
    private bool isPlayerClose = false; // Si le joueur est à proximité du villageois ou non
    private bool isRunningToSafePosition = false; // S'il fuit ou non le joueur
    private bool isIdleSecondaryActive = false; // Si l'animation d'attente secondaire est activée ou non

    // Etats du villageois
    private enum State
    {
        Wandering,
        Idle,
        Running,
        Angry
    }
    private State currentState; // Etat actuel du villageois

    // Sons
    [SerializeField] private AK.Wwise.Event villagerCri; // Effet sonore du cri sur impact
    [SerializeField] private AK.Wwise.Event villagerGNEGNEGNE; // Effet sonore de la discussion au maire
    [SerializeField] private AK.Wwise.Event villagerStep; // Effet sonore de pas de villageois

    // Effets de particules
    [SerializeField] private ParticleSystem colereVFX; // Effet visuel de colère du villageois

    void Start()
    {
        player = FindObjectOfType<PlayerController>().transform;
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        // Reassigned every frame by UpdateAnimator from the walk and run flags.
        agent.speed = normalSpeed;
        currentState = State.Wandering; // Démarrer en déplacement libre;
        StartCoroutine(Wander());
    }

    void Update()
    {
        CheckPlayerDistance();
        UpdateAnimator();
    }

    /// <summary>
    /// Méthode de vérification de la distance entre le joueur et le villageois pour changer son état
    /// </summary>
    private void CheckPlayerDistance()
    {
        float distanceToPlayer = Vector3.Distance(player.position, transform.position);
        isPlayerClose = distanceToPlayer <= detectionRadius;

        // Ne rien changer si le villageois fuit
        if (isRunningToSafePosition)
        {
            return;
        }

        // Si le joueur est à proximité et que l'état actuel du villageois est Idle
        if (isPlayerClose && currentState == State.Idle)
        {
            // The flag makes the bool set only on entry rather than every frame.
            if (!isIdleSecondaryActive)
            {
                animator.SetBool("isIdleSecondary", true);
                isIdleSecondaryActive = true;
            }
        }
        else
        {
            animator.SetBool("isIdleSecondary", false);
            isIdleSecondaryActive = false;
        }     
    }

    /// <summary>
    /// Méthode de gestion de l'animator à chaque changement d'état
    /// </summary>
    private void UpdateAnimator()
    {
        // Vérifie la vitesse réelle de l'agent de navigation
        if (agent.velocity.sqrMagnitude > Mathf.Epsilon)
        {
            animator.SetBool("isWalking1", true);
        }
        else
        {
            animator.SetBool("isWalking1", false);
        }

        // Idle plays only when the agent has stopped and the state is Idle.
        animator.SetBool("isIdle", agent.velocity.sqrMagnitude <= Mathf.Epsilon && currentState == State.Idle);
        animator.SetBool("isRunning", isRunningToSafePosition);

        // Changement des vitesse selon l'état pour synchroniser avec l'animation de marche
        if(animator.GetBool("isWalking1"))
        {
            agent.speed = normalSpeed;
        }
        // Checked after walking so that runningSpeed wins when both flags are true during a
        // flight.
        if(animator.GetBool("isRunning"))
        {
            agent.speed = runningSpeed;
        }
    }

    /// <summary>
    /// Méthode de gestion de l'état de déplacement libre
    /// </summary>
    private IEnumerator Wander()
    {
        // The loop ends once a flight starts. RunToSafePosition starts a new Wander when the sulk
        // is over.
        while (!isRunningToSafePosition) // Ne pas exécuter pendant la fuite
        {
            if (currentState == State.Wandering)
            {
                // Choisir une nouvelle destination valide
                Vector3 targetPosition = GetValidNavMeshPosition(GetRandomNavMeshPosition());
                // The villager walks for 2 to 5 s whether or not it arrives, then idles for
                // idleDuration. For example, 3.2 + 2 = 5.2 s per cycle.
                agent.SetDestination(targetPosition);

                // Attente de 2 à 5 secondes
                yield return new WaitForSeconds(Random.Range(2f, 5f));

                currentState = State.Idle;

                // Pause d'attente
                yield return new WaitForSeconds(idleDuration);

                currentState = State.Wandering;
            }

            // Yields when not Wandering so the loop never spins within one frame.
            yield return null;
        }
    }

    /// <summary>
    /// Méthode de création d'une destination en vérifiant qu'elle soit dans la zone de déplacement
    /// </summary>
    private Vector3 GetRandomNavMeshPosition()
    {
        Vector3 result = Vector3.zero;
        bool isValidPosition = false;

        // Retries in the same frame with no attempt limit until a sample lands inside the area's
        // bounds. The villager must therefore stay within reach (10 units) of movementArea.
        while(!isValidPosition)
        {
            result = RandomNavSphere(transform.position, 10f, NavMesh.AllAreas);
            if(movementArea.bounds.Contains(result))
            {
                isValidPosition = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Méthode appelée quand le villageois est attaqué
    /// </summary>
    public void OnHit()
    {
        // Si le villageois n'est pas déjà remplit de colère
        if (!isRunningToSafePosition)
        {
            // Cancels Wander and any other routine on this villager. The guard above means a
            // running flight is never restarted.
            StopAllCoroutines();
            villagerCri.Post(gameObject);
            StartCoroutine(RunToSafePosition());
            colereVFX.Play(true);
        }
    }

    /// <summary>
    /// Méthode de gestion de l'état de fuite
    /// </summary>
    private IEnumerator RunToSafePosition()
    {
        isRunningToSafePosition = true;
        currentState = State.Running; // Change l'état du villageois en fuite

        // Trouver la position du maire
        GameObject mayor = GameObject.FindGameObjectWithTag("Mayor");
        // The name stays listed for the whole flight and sulk. The mayor stays Idle while any name
        // is listed.
        GameManager.Instance.VillagersAngry.Add(gameObject.name); // Ajoute le villageois dans la liste des villageois en colère
        Transform mayorTransform = mayor.transform;

        // Trouver une destination sûre près du maire
        Vector3 safePosition = GetValidNavMeshPosition(GetSafePositionNearMayor(mayorTransform.position));

        agent.SetDestination(safePosition); // Calcule le trajet du villageois en fuite
        animator.SetBool("isRunning", true);

        // Boucle de surveillance du stuck
        while (Vector3.Distance(transform.position, mayorTransform.position) > 2f)
        {
            // Vérifiez si l'agent est bien en mouvement
            if (agent.pathPending || agent.remainingDistance > agent.stoppingDistance)
            {
                // Défini une vitesse minimale pour détecter le blocage, once the path is computed
                if (!agent.pathPending && agent.velocity.sqrMagnitude < minMoveSpeed)
                {
                    // Trouver une nouvelle destination valide
                    safePosition = GetValidNavMeshPosition(GetSafePositionNearMayor(mayorTransform.position));
                    agent.SetDestination(safePosition);
                }
            }
            // The safe point is reached, even if it lies more than 2 units from the mayor.
            else break;

            yield return null; // Attend la prochaine frame
        }

        // Halts the agent so the villager sulks in place; it is released at the end of the sulk.
        agent.isStopped = true;
        animator.SetBool("isRunning", false);
        animator.SetBool("isAngry", true);

        // Rotation sur lui-même tout en gardant le contact visuel sur le maire
        villagerGNEGNEGNE.Post(gameObject);
        // Runs until isAngry is cleared below, which ends the rotation loop.
        StartCoroutine(LookAtMayor(mayorTransform));

        yield return new WaitForSeconds(angryDuration); // Attend que la colère se stabilise

        animator.SetBool("isAngry", false);
        colereVFX.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        // Removed after the sulk; the mayor leaves Idle only once every entry is gone.
        GameManager.Instance.VillagersAngry.Remove(gameObject.name); // Enlève le villageois dans la liste des villageois en colère

        // Reprend les déplacement libres
        isRunningToSafePosition = false;
        agent.isStopped = false;
        currentState = State.Wandering;
        StartCoroutine(Wander());
    }

    /// <summary>
    /// Méthode de recherche du point valide le plus proche sur le NavMesh
    /// </summary>
    private Vector3 GetValidNavMeshPosition(Vector3 targetPosition)
    {
        NavMeshHit hit;

        // Recherche la position la plus proche dans le NavMesh
        if (NavMesh.SamplePosition(targetPosition, out hit, 1.0f, NavMesh.AllAreas))
        {
            return hit.position;
        }

        // Retourne la position demandée si aucun point valide n'est trouvé
        return targetPosition;
    }

    /// <summary>
    /// Méthode de création d'une destination proche du maire
    /// </summary>
    private Vector3 GetSafePositionNearMayor(Vector3 mayorPosition)
    {
        // Vecteur pour une position proche du maire
        Vector3 offset = Random.insideUnitSphere.normalized * Random.Range(1f, 2f);
        Vector3 potentialPosition = mayorPosition + offset;

        // Vérifier si la position est valide dans le NavMesh
        return GetValidNavMeshPosition(potentialPosition);
    }

    /// <summary>
    /// Méthode de regard du villageois vers le maire
    /// </summary>
    private IEnumerator LookAtMayor(Transform mayorTransform)
    {
        while (animator.GetBool("isAngry"))
        {
            Vector3 directionToMayor = (mayorTransform.position - transform.position).normalized;
            Quaternion lookRotation = Quaternion.LookRotation(new Vector3(directionToMayor.x, 0, directionToMayor.z));
            // Turns at a rate of 2, slower than the rate of 5 used to face the player.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 2f);
            yield return null;
        }
    }

    /// <summary>
    /// Méthode de création d'une destination avec une distance aléatoire
    /// </summary>
    public static Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        Vector3 randomDirection = Random.insideUnitSphere * dist;
        randomDirection += origin;
        NavMeshHit navHit;
        NavMesh.SamplePosition(randomDirection, out navHit, dist, layermask);
        return navHit.position;
    }

    /// <summary>
    /// Méthode de création de sons de pas intégrée dans l'animation au déplacement
    /// </summary>
    public void PlayPNJFootstepSound()
    {
        villagerStep.Post(gameObject);
    }

    /// <summary>
    /// Méthode de lancement d'un déplacement du villageois lors d'une attaque du joueur
    /// </summary>
    public void applyDamage(float _amount)
    {
        // OnHit does nothing while a flight is already running, so repeated hits do not stack.
        OnHit();
    }
}
