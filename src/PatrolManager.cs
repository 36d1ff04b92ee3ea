using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a group of Ennemies: wanders around m_patrollStart or through waypoints, switches to
/// combat when anyone sees the player, and gives up after the player stays away.
/// </summary>
public class PatrolManager : MonoBehaviour
{
    // liste des ennemis du groupe 
    [SerializeField]
    List<Ennemies> patrol;

    // si le groupe de patrouille reste à patrouiller
    public bool m_stay;
    [SerializeField]
    float m_MaxtimerStay;
    protected float m_timerStay;

    #region "privat field"
    // la destination de la patrouille 
    protected Vector3 m_WanderPos;

    // la range de la patrouille
    [SerializeField]
    float m_wanderRadius;
    // la range de détection du joueur
    [SerializeField]
    float m_detectionRadius;

    // pour savoir si on attaque ou pas
    public bool isAttacking;

    // timer de retour a la patrouille
    protected float m_timerChase;
    [SerializeField]
    float m_maxtimerChase;

    // la range du joeurs avant de retourner a la patouille
    [SerializeField]
    int m_rangeChase;
    #endregion

    [SerializeField]
    Transform m_player;

    [SerializeField]
    Transform m_patrollStart;

    [SerializeField]
    List<Transform> wayPointlist;

    [SerializeField]
    private bool isRAndomMovement;

    [SerializeField]
    int m_level;
    Vector3 center;
    int index;

    private int offsetwander = 2;
    private void Start()
    {
        m_player = FindObjectOfType<PlayerController>().transform;
        isAttacking = false;
        m_stay = false;
        m_timerStay = 0;
        m_timerChase = m_maxtimerChase;
        if(!isRAndomMovement)
        {
            // This uses the first waypoint; index is still 0 here.
            m_WanderPos = NavMeshUtils.GetPointOnNavMesh(wayPointlist[index].position);
        }
        foreach(Ennemies ennemi in patrol)
        {
            ennemi.m_playerTarget = m_player;
            MooveWander(ennemi);
        }
    }

    /// <summary>
    /// Awake sets the level before the members' Start runs, so they can scale stats from it.
    /// </summary>
    private void Awake()
    {
        foreach (Ennemies ennemi in patrol)
        {
            ennemi.m_level = m_level;
        }
    }

    private Vector3 returnCenterPoint()
    {
        Vector3 center = new Vector3(0, 0, 0);
        int nbPoint = 0;
        foreach(Ennemies ennemi in patrol)
        {
            if(ennemi.isActiveAndEnabled)
            {
                nbPoint++;
                center += ennemi.transform.position;
            }
        }

        // With no active members nbPoint is 0 and the result is NaN; Update avoids this only if
        // CheckPatrolCount has cleared isAttacking.
        center /= nbPoint;
        return center;
    }
    // methode de retour a la patrouille 
    private void MooveToPlayer(Vector3 _target, Ennemies _ennemies, int _activeCount)
    {
        // Passes each member's slot and the group size so members can spread around the player.
        _ennemies.AttackMoove(patrol.IndexOf(_ennemies), patrol.Count);

        center = returnCenterPoint();
        if((m_player.transform.position - center).magnitude >= m_rangeChase)
        {
            // This is called once per active member each frame, so each call takes its share of the
            // frame and the shared timer runs down at one second per second.
            m_timerChase -= Time.deltaTime / _activeCount;
            if(m_timerChase <= 0)
            {
                isAttacking = false;
                if (GameManager.GetCurrentWorldState() != GameManager.WorldState.Exploration)
                {
                    GameManager.SetWorldState(GameManager.WorldState.Exploration);
                }

                foreach (Ennemies ennemi in patrol)
                {
                    if (ennemi.isActiveAndEnabled)
                    {
                        ennemi.isAttacking = false;
                    }
                }
                // The chase ends by sending the wander target back to the patrol start.
                m_WanderPos = m_patrollStart.position;
                m_timerChase = m_maxtimerChase;
            }

        }
    }


    // méthode de déplacement d'un ennemi de la patrouille
    private void MooveWander(Ennemies _ennemies)
    {
        // Slot offsets of 2 units on a circle keep members from all taking the same point; the
        // random centre is still shared by none, since each member samples its own. Waypoint
        // patrols wander around the current waypoint.
        float angle = (float)patrol.IndexOf(_ennemies) / patrol.Count;
        float radianAngle = angle * Mathf.PI * 2; // Convertir l'angle en radians
        Vector3 offset = new Vector3(Mathf.Cos(radianAngle) * offsetwander, 0, Mathf.Sin(radianAngle)* offsetwander);
        Vector3 newLocation = NavMeshUtils.RandomNavSphere(isRAndomMovement ? m_patrollStart.position : m_WanderPos, m_wanderRadius, UnityEngine.AI.NavMesh.AllAreas) + offset;
        _ennemies.m_agent.SetDestination(newLocation);
    }


    // chronomètre de retour au centre
    private void OnStay()
    {
        m_timerStay -= Time.deltaTime;
        if (m_timerStay < 0)
        {
            m_stay = false;
            m_timerStay = m_MaxtimerStay;
            if (!isRAndomMovement)
            {
                // Waypoints loop back to the first after the last.
                index = (index + 1) % wayPointlist.Count;
                m_WanderPos = wayPointlist[index].position;
            }
            foreach (Ennemies ennemi in patrol)
            {
                if (ennemi.isActiveAndEnabled)
                {
                    MooveWander(ennemi);
                }
            }
        }
    }

    // méthode de check des ennemis
    private void CheckPatrolCount()
    {
        bool isDeath = true;
        foreach (Ennemies ennemi in patrol)
        {
            if (ennemi.isActiveAndEnabled)
            {
                isDeath = false;
            }
        }
        if(isDeath)
        {
            isAttacking = false;
            if (GameManager.GetCurrentWorldState() != GameManager.WorldState.Exploration)
            {
                GameManager.SetWorldState(GameManager.WorldState.Exploration);
            }
        }
    }

    // méthode de check des destination
    private void CheckDestination()
    {
        // Stay begins once every agent, including inactive members, has a complete path, not once
        // it has arrived.
        bool isFind = true;
        foreach (Ennemies ennemi in patrol)
        {
            if (ennemi.m_agent.pathStatus != UnityEngine.AI.NavMeshPathStatus.PathComplete)
            {
                isFind = false;
            }
        }
        if (isFind)
        {
            m_stay = true;
        }
    }
    // méthode de check du joeurs
    private void CheckDistanceToPlayr()
    {
        foreach (Ennemies ennemi in patrol)
        {
            if (ennemi.isActiveAndEnabled )
            {
                if ((m_player.position - ennemi.transform.position).magnitude < m_detectionRadius)
                {
                    isAttacking = true;
                    if (GameManager.GetCurrentWorldState() != GameManager.WorldState.Combat)
                    {
                        GameManager.SetWorldState(GameManager.WorldState.Combat);
                    }
                    m_stay = false;
                    m_timerStay = m_MaxtimerStay;

                    foreach (Ennemies _ennemi in patrol)
                    {
                        if (_ennemi.isActiveAndEnabled)
                        {
                            _ennemi.isAttacking = true;
                        }
                    }

                    // One detection is enough to alert the whole group, so the scan stops.
                    return;
                }
            }
        }
        
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(m_patrollStart.position, m_wanderRadius);
        // Couleur de la gizmo pour les lignes et les sphères de détection du joueur
        Gizmos.color = Color.blue;
        // Throws if patrol is empty.
        Gizmos.DrawWireSphere(patrol[0].transform.position, m_detectionRadius);
    }
    private void Update()
    {
        if (!isAttacking)
        {
            CheckDestination();
            CheckDistanceToPlayr();
            if (m_stay)
            {
                OnStay();
            }
        }
        else
        {
            CheckPatrolCount();
            int activeCount = patrol.FindAll(e => e.isActiveAndEnabled).Count;
            foreach (Ennemies ennemi in patrol)
            {
                if (ennemi.isActiveAndEnabled)
                {
                    MooveToPlayer(m_player.position, ennemi, activeCount);
                }
            }
        }
    }
}
