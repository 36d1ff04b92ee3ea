/*
 * Drives a boss with a fixed 200 health that alternates between walking to a random waypoint and
 * firing a series of one attack type. Update runs a small state machine over isMoving,
 * isAttacking, m_timerAttack and nbAttackLast. SelectNewAttack picks a type and a series length,
 * and PlayMoove sends the boss to a waypoint. Arrival sets isAttacking, after which PlayAttack
 * fires one attack and counts it down. Each attack clears isAttacking when it is done, either at
 * once or at the end of a coroutine. Damage is reported to the boss health bar through
 * EventManager, and death disables the object and raises onDeath.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class KingSlime : MonoBehaviour, IDamageable
{
    /// <summary>
    /// Attack types; SIZE is only a count for random picks, not an attack.
    /// </summary>
    enum AttackKingSlime
    {
        JUMP,
        SHOT1,
        SHOT2,
        ZONE,

        SIZE
    }
    public float m_hp;
    public float m_hpMax;

    [SerializeField]
    private GameObject KingZonePrefab;

    [SerializeField]
    private float initialVelocity = 40f;
    [SerializeField]
    private GameObject ShotKing;

    [SerializeField]
    private GameObject KingJumpPrefab;
    [SerializeField]
    Transform m_playerTarget;
    [SerializeField]
    List<Transform> m_wayPoint;

    /// <summary>
    /// Starts at JUMP, and SelectNewAttack rerolls repeats, so the first pick is never JUMP.
    /// </summary>
    AttackKingSlime m_attackKingSlime;
    /// <summary>
    /// Seconds before the next attack of the series; it only counts down while the boss is neither
    /// attacking nor moving.
    /// </summary>
    public float m_timerAttack;
    /// <summary>
    /// Attacks still to fire in the current series; at zero a new type and waypoint are chosen.
    /// </summary>
    int nbAttackLast;

    Rigidbody rb;
    Vector3 jumpStart;
    Vector3 jumpStartPlayer;


    public bool isAttacking;
    public bool isMoving;
    float distanceToPoint;
    Vector3 posWayPoint;

    Animator animator;

    int m_level;


    public UnityEvent onDeath;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Awake overwrites any inspector value, so the boss always starts at 200.
        m_hpMax = 200;
        m_hp = m_hpMax;
        animator = GetComponent<Animator>();
        m_level = 5;
    }

    public int getLvl()
    {
        return m_level;
    }

    void Update()
    {
        animator.SetFloat("velocity", rb.velocity.magnitude);
        if(!isMoving)
        {
            Vector3 dir = m_playerTarget.position - transform.position;
            Quaternion rotDir = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z));
            transform.rotation = rotDir;
        }
        // When an attack clears isAttacking at once (ZONE, SHOT1) and the series is spent, the
        // second check below runs in the same frame, and SelectNewAttack sets the timer back to 0,
        // so the boss leaves without the pause PlayAttack just set.
        if (m_timerAttack <= 0 && !isMoving)
        {
            if(isAttacking)
            {
                PlayAttack();
            }
            if (nbAttackLast <= 0 && !isAttacking)
            {
                SelectNewAttack();
                PlayMoove();
            }
        }
        // Between attacks the pause runs down; when it reaches 0 with attacks left, isAttacking is
        // raised and the check above fires the next attack. Example: a JUMP sets 2 s, and once its
        // 1.5 s coroutine ends the next jump comes 2 s later.
        if (!isAttacking &&  !isMoving)
        {
            m_timerAttack -= Time.deltaTime;
            if (nbAttackLast > 0 && m_timerAttack <= 0)
            {
                isAttacking = true;
            }
        }
        
        if(isMoving)
        {
            mooveToPoint();
            // Arrival within 1 unit starts the series; velocity is zeroed so the boss stops at the
            // waypoint.
            if(checkDistance())
            {
                isAttacking = true;
                isMoving = false;
                rb.velocity = Vector3.zero;
            }
        }
    }

    public void applyDamage(float _amount)
    {
        Debug.Log("ATTACK");
        animator.SetTrigger("ishit");
        timerHit = 0f;
        m_hp -= _amount;
        // The health bar gets the new value even when it drops below zero.
        EventManager.TriggerEvent("OnBossHealthChanged", new ParamList { { "bossHealth", m_hp }, { "bossMaxHealth", m_hpMax } });
        if (m_hp <= 0)
        {
            animator.SetTrigger("isDead");
            // Deactivating the object also stops its Update and any running attack coroutine.
            gameObject.SetActive(false);
            EventManager.TriggerEvent("OnExitBossFight", null);
            onDeath?.Invoke();
        }
    }

    /// <summary>
    /// Called when the intro is over: the fight starts and the boss bar shows.
    /// </summary>
    public void StartBossFight()
    {
        EventManager.TriggerEvent("OnEnterBossFight", new ParamList { { "bossName", "King Slime" }, { "bossHealth", m_hp }, { "bossMaxHealth", m_hpMax } });
    }

    bool isHit;
    float timerHit;
    [SerializeField]
    SkinnedMeshRenderer mesh;
    private void IsHit()
    {
        if(isHit)
        {
            mesh.material.color = Color.red;
            timerHit += Time.deltaTime;
            if (timerHit > 0.2f)
            {
                isHit = false;
            }
         }
        else
        {
            mesh.material.color = Color.white;
        }
    }

    void mooveToPoint()
    {
        // The velocity is re-aimed every frame at 8 units per second.
        Vector3 movedir = (posWayPoint - transform.position).normalized;
        rb.velocity = movedir * 8;
    }


    bool checkDistance()
    {
        distanceToPoint = (posWayPoint - transform.position).magnitude;
        return distanceToPoint < 1;
    }

    void PlayMoove()
    {
        // Any waypoint may be picked, the current one included; the list needs at least one entry.
        int index = Random.Range(0, m_wayPoint.Count);

        posWayPoint = m_wayPoint[index].position;
        Quaternion rotDir = Quaternion.LookRotation(new Vector3(posWayPoint.x - transform.position.x, 0, posWayPoint.z - transform.position.z));
        transform.rotation = rotDir;
        isMoving = true;
    }


    #region Enemies Attack
    void PlayAttack()
    {

        // Each case sets the pause before the next attack; it only starts counting once the attack
        // clears isAttacking.
        switch (m_attackKingSlime)
        {
            case AttackKingSlime.JUMP:
                jumpStart = transform.position;
                jumpStartPlayer = m_playerTarget.position;
                m_timerAttack = 2f;
                KingJump();
                break;
            case AttackKingSlime.SHOT1:
                animator.SetTrigger("attaque1");
                m_timerAttack = 1f;
                KingShot1();

                break;
            case AttackKingSlime.SHOT2:
                animator.SetTrigger("attaque2");
                m_timerAttack = 0.5f;
                KingShot2();
                break;
            case AttackKingSlime.ZONE:
                m_timerAttack = 2f;
                KingZone();
                break;
            default:
                m_timerAttack = 1f;
                KingJump();
                break;
        }
        
        nbAttackLast--;
    }

    void SelectNewAttack()
    {
        m_timerAttack = 0;
        // The int overload excludes SIZE, and the loop rerolls until the type differs from the
        // last one, so no type runs twice in a row.
        AttackKingSlime attackKingSlimeRdm =(AttackKingSlime)Random.Range(0, (int)AttackKingSlime.SIZE);
        while (attackKingSlimeRdm == m_attackKingSlime)
        {
            attackKingSlimeRdm = (AttackKingSlime)Random.Range(0, (int)AttackKingSlime.SIZE);
        }
        m_attackKingSlime = attackKingSlimeRdm;

        // Series lengths: 4 jumps, 5 of either shot, 1 zone.
        switch(m_attackKingSlime)
        {
            case AttackKingSlime.JUMP:
                nbAttackLast = 4;
                break;
            case AttackKingSlime.SHOT1:
                nbAttackLast = 5;
                break;
            case AttackKingSlime.SHOT2:
                nbAttackLast = 5;
                break;
            case AttackKingSlime.ZONE:
                nbAttackLast = 1;
                break;
        }
        
    }

    void KingZone()
    {


        int nbPrefab = 4;
        // Three rings of radius 12, 24 and 36 hold 4, 6 and 8 prefabs, 18 in all; j / nbPrefab is
        // a fraction of a turn, so the second ring places one every 60 degrees.
        for (int i = 1; i <= 3; i++)
        {
            for (int j = 0; j < nbPrefab; j++)
            {
                // Angle pour répartir les prefabs uniformément autour du boss
                float angle = j * 1.0f / nbPrefab; // Diviser l'angle total par le nombre de prefabs
                float radianAngle = angle * Mathf.PI * 2; // Convertir l'angle en radians

                // Calcul des positions x et z pour le cercle autour du boss
                Vector3 offset = new Vector3(Mathf.Cos(radianAngle) * 12 * i, 0.5f, Mathf.Sin(radianAngle) * 12 * i);
                Vector3 spawnPosition = transform.position + offset;

                // Instantiation du prefab à la position calculée
                Instantiate(KingZonePrefab, spawnPosition, Quaternion.identity);
            }
            nbPrefab += 2;
        }
        isAttacking = false;
    }

    void KingShot1()
    {
        rb.velocity = Vector3.zero;
        float count = 25;
        for (int i = 0; i < count; i++)
        {
            // The angle is a fraction of a turn: odd shots sit half a step (1/50) further, and an
            // odd nbAttackLast turns the whole ring by one step (1/25). Example: i = 3 with
            // nbAttackLast 4 gives 3/25 + 1/50 = 0.14 turn, about 50 degrees.
            float angle = i / count + i % 2 / (count * 2) + nbAttackLast %2  / count;
            float radianAngle = angle * Mathf.PI * 2; // Convertir l'angle en radians
            Vector3 direction = new Vector3(Mathf.Cos(radianAngle), 0, Mathf.Sin(radianAngle));
            Vector3 spawnPosition = transform.position + direction + new Vector3(0, 1, 0);
            GameObject shotObject = Instantiate(ShotKing, spawnPosition, Quaternion.identity);
            // This local rb is the shot's body and hides the boss's own rb field inside the loop.
            Rigidbody rb = shotObject.GetComponent<Rigidbody>();
            rb.velocity = direction * initialVelocity;
        }
        isAttacking = false;
    }

    void KingShot2()
    {
        StartCoroutine(KingShot2Coroutine());

    }

    private IEnumerator KingShot2Coroutine()
    {
        int nbShot = 10;
        // Ten volleys 0.25 s apart, each two shots in opposite directions; the first direction
        // turns 36 degrees per volley, and isAttacking clears after about 2.5 s.
        for(int i = 0; i < nbShot;i ++)
        {
            float angle = (float)i / nbShot;
            float radianAngle = angle * Mathf.PI * 2; // Convertir l'angle en radians
            Vector3 direction = new Vector3(Mathf.Cos(radianAngle), 0, Mathf.Sin(radianAngle));
            Vector3 spawnPosition = this.transform.position + direction + new Vector3(0, 1, 0);
            Vector3 spawnPosition2 = this.transform.position - direction + new Vector3(0, 1, 0);
            GameObject shotObject = Instantiate(ShotKing, spawnPosition, Quaternion.identity);
            GameObject shotObject2 = Instantiate(ShotKing, spawnPosition2, Quaternion.identity);
            Rigidbody rb = shotObject.GetComponent<Rigidbody>();
            Rigidbody rb2 = shotObject2.GetComponent<Rigidbody>();

            rb.velocity = direction * initialVelocity;
            rb2.velocity = -direction * initialVelocity;
            yield return new WaitForSeconds(0.25f);
        }
        isAttacking = false;
    }

    void KingJump()
    {
        StartCoroutine(JumpCoroutine(1.5f));
    }

    private IEnumerator JumpCoroutine(float duration)
    {
        float timer = 0f;
        // The marker goes where the player stands now, the same point PlayAttack stored as the
        // landing target in this frame.
        Vector3 pos = new Vector3(m_playerTarget.position.x, m_playerTarget.position.y , m_playerTarget.position.z);
        Instantiate(KingJumpPrefab, pos, Quaternion.identity);
        while (timer < duration)
        {
            timer += Time.deltaTime;
            // t runs from 0 to 1 over 1.5 s and the sine adds an arc peaking 5 units up at t =
            // 0.5; at 0.75 s the boss is halfway across and 5 units high.
            float t = timer / duration;
            Vector3 currentPosition = Vector3.Lerp(jumpStart, jumpStartPlayer, t);
            currentPosition.y += 5 * Mathf.Sin(t * Mathf.PI);
            transform.position = currentPosition;
            yield return null;
        }

        // The last frame can overshoot t = 1, so the position is snapped to the landing point.
        transform.position = jumpStartPlayer;
        isAttacking = false;
    }
    #endregion
}
