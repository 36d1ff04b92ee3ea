/*
 * Drives a NavMesh agent through three states. In Wandering it pauses and walks to random points
 * inside a collider's bounds. In Interacting it stops and turns toward a nearby player. In
 * Crafting it walks to a fixed point and works for a while. Each frame, Update first re-evaluates
 * player distance, which can switch the state, then refreshes the animator, then acts on the
 * current state. Coroutines change the state and the shared fields isPausing and movementCount,
 * which Update reads to decide when a new wander or a crafting run may start. A goodbye sound
 * plays once each time the dialog box closes.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class NPCBehaviorEngineer : MonoBehaviour
{
    [SerializeField]
    private Transform player;
    public Collider movementArea;
    public Transform craftingPoint;
    public float detectionRadius = 10f;
    public int minimumMovements = 5;
    /// <summary>
    /// Starting true means no goodbye plays before the first dialog has been shown.
    /// </summary>
    private bool hasPlayedByeSound = true;

    [SerializeField]
    AK.Wwise.Event enginerBye;
    [SerializeField]
    public AK.Wwise.Event enginerAnvil;

    private NavMeshAgent agent;
    private Animator animator;

    private bool isPlayerClose;
    private int movementCount;
    private bool isPausing;

    private enum State { Wandering, Interacting, Crafting }
    private State currentState;

    void Start()
    {
        player = FindObjectOfType<PlayerController>().transform;
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        currentState = State.Wandering;
        animator.SetBool("isWalking", true); 
    }

    void Update()
    {
        CheckPlayerDistance();
        UpdateAnimator();

        switch (currentState)
        {
            case State.Wandering:
                if (!isPausing)
                {
                    HandleWandering();
                }
                break;
            case State.Interacting:
                LookAtPlayer();
                break;
            case State.Crafting:
                break;
        }
    }

    IEnumerator PerformCrafting()
    {
        currentState = State.Crafting;
        animator.SetBool("isWalking", false);
        agent.SetDestination(craftingPoint.position);

        // The loop waits until a path has been computed and the agent is within its stopping
        // distance of the crafting point.
        while (agent.pathPending || agent.remainingDistance > agent.stoppingDistance)
        {
            yield return null;
        }

        animator.SetBool("isCrafting", true);
        transform.rotation = craftingPoint.rotation;
        // With float arguments both ends are inclusive, so crafting lasts anywhere from 5 to 10
        // seconds.
        float craftingDuration = Random.Range(5f, 10f);
        yield return new WaitForSeconds(craftingDuration);

        animator.SetBool("isCrafting", false);
        currentState = State.Wandering;
        // Resetting the count starts a new cycle, which is five wanders with the default
        // minimumMovements.
        movementCount = 0;
    }

    IEnumerator IdlePause()
    {
        // While isPausing is true, Update does not call HandleWandering, so no second move starts
        // during the two seconds.
        isPausing = true;
        animator.SetBool("isWalking", false);
        yield return new WaitForSeconds(2f);
        animator.SetBool("isWalking", true);
        isPausing = false;
    }

    void CheckPlayerDistance()
    {
        float distance = Vector3.Distance(player.position, transform.position);

        isPlayerClose = distance <= detectionRadius;

        // In the Crafting state the player's distance is ignored, so the NPC finishes crafting
        // before it turns to interact.
        if (isPlayerClose && currentState != State.Crafting)
        {
            currentState = State.Interacting;
            agent.isStopped = true;
        }
        else if (!isPlayerClose && currentState == State.Interacting)
        {
            currentState = State.Wandering;
            agent.isStopped = false;
            // Leaving range resumes wandering in the same frame unless a pause is already running.
            if (!isPausing)
                HandleWandering();
        }
    }

    void HandleWandering()
    {
        if (!isPlayerClose && !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            // With minimumMovements at 5, counts 0 to 4 start a pause-and-move, and a count of 5
            // starts crafting once the agent has arrived.
            if (movementCount < minimumMovements)
            {
                StartCoroutine(IdlePauseAndMove());
            }
            else if (movementCount >= minimumMovements)
            {
                StartCoroutine(PerformCrafting());
            }
        }
    }

    IEnumerator IdlePauseAndMove()
    {
        yield return IdlePause();

        // The random point lies within 10 units and is snapped to the NavMesh by RandomNavSphere,
        // then sampled again within 10 units.
        Vector3 randomPoint = GetNearestNavMeshLocation(RandomNavSphere(transform.position, 10f, NavMesh.AllAreas));

        if (!movementArea.bounds.Contains(randomPoint))
        {
            // A point outside the movement bounds is replaced by the NavMesh position nearest the
            // area's transform.
            randomPoint = GetNearestNavMeshLocation(movementArea.transform.position);
        }

        agent.SetDestination(randomPoint);
        // The count goes up when a destination is set, not when the agent arrives.
        movementCount++;
    }

    void LookAtPlayer()
    {
        Vector3 lookDirection = (player.position - transform.position).normalized;
        // Zeroing y keeps the NPC upright, and a factor of deltaTime times 5 turns it about 0.083
        // of the remaining angle per frame at 60 fps.
        Quaternion rotationToPlayer = Quaternion.LookRotation(new Vector3(lookDirection.x, 0, lookDirection.z));
        transform.rotation = Quaternion.Slerp(transform.rotation, rotationToPlayer, Time.deltaTime * 5f);
    }

    void UpdateAnimator()
    {
        // isWalking follows the agent's velocity every frame, so a SetBool for it elsewhere holds
        // only until the next Update.
        if (agent.velocity.sqrMagnitude > Mathf.Epsilon)
        {
            animator.SetBool("isWalking", true);
        }
        else
        {
            animator.SetBool("isWalking", false);
        }
        // The bye sound plays once when the dialog box goes from visible to hidden, and seeing the
        // box visible again re-arms it.
        if (!UIController.Instance.IsScreenVisible(UIController.Instance.dialogBox))
        {
            if(hasPlayedByeSound == false)
            {
                animator.SetBool("isTalking", false);
                
                enginerBye.Post(gameObject);
                hasPlayedByeSound = true;
            }
        }
        else
        {
            hasPlayedByeSound = false;
        }
    }

    private Vector3 GetNearestNavMeshLocation(Vector3 targetLocation)
    {
        if (NavMesh.SamplePosition(targetLocation, out NavMeshHit hit, 10f, NavMesh.AllAreas))
        {
            return hit.position;
        }

        // If no NavMesh point lies within 10 units, the NPC's own position is returned, so it
        // stays where it is.
        return transform.position;
    }

    public static Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        // A random offset inside a sphere of radius dist is added to origin and then sampled
        // within the same distance.
        Vector3 randDirection = Random.insideUnitSphere * dist;
        randDirection += origin;

        NavMesh.SamplePosition(randDirection, out NavMeshHit navHit, dist, layermask);

        return navHit.position;
    }

    public void PlayAnvilSound()
    {
        enginerAnvil.Post(gameObject);
    }
}
