using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Counts path states across every NavMeshAgent found at start, for viewing in the Inspector.
/// </summary>
public class DebugAgent : MonoBehaviour
{
    [SerializeField] private float[] timerPending;

    [SerializeField] NavMeshAgent[] ennemies;
    [SerializeField] int pendingCount;
    [SerializeField] int hasPathCount;
    [SerializeField] int invalidCount;
    [SerializeField] int completedCount;
    [SerializeField] int partialCount;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Agents spawned after Start are never counted, and destroyed ones are skipped. timerPending
        // is indexed in step with this array.
        ennemies = FindObjectsOfType<NavMeshAgent>();
        timerPending = new float[ennemies.Length];
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < ennemies.Length; i++)
        {
            // Adds up the total seconds each agent has spent waiting on a path. It is never reset.
            if (ennemies[i] && ennemies[i].pathPending)
                timerPending[i] += Time.deltaTime;
        }

        pendingCount = ennemies.Where(x => x && x.pathPending == true).Count();
        hasPathCount = ennemies.Where(x => x && x.hasPath == true).Count();
        invalidCount = ennemies.Where(x => x && x.pathStatus == NavMeshPathStatus.PathInvalid).Count();
        completedCount = ennemies.Where(x => x && x.pathStatus == NavMeshPathStatus.PathComplete).Count();
        partialCount = ennemies.Where(x => x && x.pathStatus == NavMeshPathStatus.PathPartial).Count();
    }
}
