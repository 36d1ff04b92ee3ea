/*
 * Drives a NavMesh agent through three states: wandering between random points, turning toward a
 * nearby player, and fishing at a fixed point. Each frame, Update checks the player's distance,
 * syncs the animator and then acts on the current state. When the agent reaches a wander
 * destination, it pauses for two seconds, picks a new point and counts the move. Once
 * movementCount reaches minimumMovements, the next arrival starts fishing instead, and the count
 * is reset when fishing ends. The isPausing flag, shared by the coroutines and Update, blocks a
 * new wander step during a pause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class NPCBehaviorFisherman : MonoBehaviour
{
    [SerializeField]
    private Transform player;

    /// <summary>
    /// The check is inclusive, so a player exactly 10 units away counts as close.
    /// </summary>
    public float detectionRadius = 10f;

    public Collider movementArea;
    public Transform fishingPoint;

    /// <summary>
    /// With 5, five pause-and-move steps run, and the sixth arrival starts fishing.
    /// </summary>
    public int minimumMovements = 5;

    private NavMeshAgent agent;
    private Animator animator;

    private GameObject fishingRod;
    private bool isPlayerClose;
    /// <summary>
    /// Starts true so no goodbye sound plays before the dialog box has first been shown.
    /// </summary>
    private bool hasPlayedByeSound = true;
    private int movementCount = 0;

    private bool isPausing = false;

    private enum State { Wandering, Interacting, Fishing }
    private State currentState;

    [SerializeField]
    private AK.Wwise.Event fisherManBye;


    void Start()
    {
        // Replaces any serialized player reference with the first PlayerController found.
        player = FindObjectOfType<PlayerController>().transform;

        fishingRod = GameObject.FindGameObjectWithTag("Fishing Rod Fisherman");
        fishingRod.SetActive(false);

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
                animator.SetBool("isLooking", false);
                if (!isPausing)
                {
                    HandleWandering();
                }
                break;
            case State.Interacting:
                LookAtPlayer();
                break;
            case State.Fishing:
                animator.SetBool("isLooking", false);
                break;
        }
    }

    IEnumerator PerformFishing()
    {
        currentState = State.Fishing;

        animator.SetBool("isWalking", false);

        agent.SetDestination(fishingPoint.position);

        // remainingDistance is only meaningful once the path is computed, so the loop also waits
        // while pathPending is true.
        while (agent.pathPending || agent.remainingDistance > agent.stoppingDistance)
        {
            yield return null;
        }

        animator.SetBool("isFishing", true);

        fishingRod.SetActive(true);

        // Snaps the rotation at once so the fisherman faces the fishing point's direction.
        transform.rotation = fishingPoint.rotation;

        float fishingTime = Random.Range(7f, 10f);
        yield return new WaitForSeconds(fishingTime);

        animator.SetBool("isFishing", false);
        fishingRod.SetActive(false);

        currentState = State.Wandering;
        // Resetting the count restarts the cycle of wander moves before the next fishing trip.
        movementCount = 0;
    }

    IEnumerator IdlePause()
    {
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

        // The state is Fishing from the start of PerformFishing, so a nearby player interrupts
        // neither the walk to the fishing point nor the fishing itself.
        if (isPlayerClose && currentState != State.Fishing)
        {
            currentState = State.Interacting;
            agent.isStopped = true;
        }
        else if (!isPlayerClose && currentState == State.Interacting)
        {
            currentState = State.Wandering;
            agent.isStopped = false;
            // Picks the next step in the same frame the player leaves, rather than waiting for the
            // next Update.
            if (!isPausing)
                HandleWandering();
        }
    }

    void HandleWandering()
    {
        // Acts only once the agent has arrived at its current destination and the player is out of
        // range.
        if (!isPlayerClose && !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            if (movementCount < minimumMovements)
            {
                StartCoroutine(IdlePauseAndMove());
            }
            else if (movementCount >= minimumMovements)
            {
                StartCoroutine(PerformFishing());
            }
        }
    }

    IEnumerator IdlePauseAndMove()
    {
        yield return IdlePause();

        Vector3 newDestination = GetNearestNavMeshLocation(RandomNavSphere(transform.position, 10f, NavMesh.AllAreas));

        // A point outside the movementArea bounds is replaced with the area's centre, snapped onto
        // the NavMesh.
        if (!movementArea.bounds.Contains(newDestination))
        {
            newDestination = GetNearestNavMeshLocation(movementArea.transform.position);
        }

        agent.SetDestination(newDestination);

        movementCount++;
    }

    void LookAtPlayer()
    {
        animator.SetBool("isLooking", true);

        Vector3 direction = (player.position - transform.position).normalized;
        // Zeroing y limits the turn to the vertical axis, so he never tilts toward the player.
        Quaternion lookRotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));
        // At 60 fps, t is about 0.083, so each frame closes roughly 8% of the remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 5f);
    }

    void UpdateAnimator()
    {
        if (agent.velocity.sqrMagnitude > Mathf.Epsilon)
        {
            animator.SetBool("isWalking", true);
        }
        else
        {
            animator.SetBool("isWalking", false);
        }

        // Acts on the frame the dialog box becomes hidden: it stops the talk animation and posts
        // the goodbye event once, and the flag re-arms while the box is visible.
        if (!UIController.Instance.IsScreenVisible(UIController.Instance.dialogBox))
        {
            if (!hasPlayedByeSound)
            {
                animator.SetBool("isTalking", false);
                fisherManBye.Post(gameObject);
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
        // Searches within 10 units; if no NavMesh point is found, it returns the current position,
        // so the agent stays put.
        if (NavMesh.SamplePosition(targetLocation, out NavMeshHit navMeshHit, 10f, NavMesh.AllAreas))
        {
            return navMeshHit.position;
        }
        return transform.position;
    }

    public static Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        // The offset can point in any direction, including up or down, and reaches at most dist
        // from origin.
        Vector3 randDirection = UnityEngine.Random.insideUnitSphere * dist;
        randDirection += origin;
        NavMeshHit navHit;
        NavMesh.SamplePosition(randDirection, out navHit, dist, layermask);
        return navHit.position;
    }
}
