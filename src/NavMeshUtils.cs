using UnityEngine;
using UnityEngine.AI;

public class NavMeshUtils
{
    /// <summary>
    /// Random point within distance of origin, snapped to the navmesh; the SamplePosition result is
    /// ignored, so on a miss the returned position comes from an unfilled hit.
    /// </summary>
    public static Vector3 RandomNavSphere(Vector3 origin, float distance, int layermask)
    {

        Vector3 randomDirection = Random.insideUnitSphere * distance;

        randomDirection += origin;

        NavMeshHit navHit;

        NavMesh.SamplePosition(randomDirection, out navHit, distance, layermask);

        return navHit.position;
    }

    /// <summary>
    /// Returns the point on the NavMesh to which a given point has snapped to OR original point if it was near to NavMesh.
    /// </summary>
    /// <param name="inputPoint">Presumably off the NavMesh.</param>
    /// <returns>On the NavMesh if nearby or the original point.</returns>
    public static Vector3 GetPointOnNavMesh(Vector3 inputPoint)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(inputPoint, out hit, 5f, NavMesh.AllAreas))
        {
            return hit.position;
        }

        return inputPoint;
    }
}
