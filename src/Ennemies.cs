/*
 * Gives navmesh enemies their shared behaviour. Each frame Update flashes hits and runs the
 * special and bounce-back cooldowns. While isAttacking is set from outside, it also turns toward
 * the player and picks a special, a bounce-back or a basic attack, in that order. Subclasses
 * supply stats, BasicAttack and Special, and damage reaches the player when triggerAttack is
 * called. applyDamage drives hit flashes, knockback chains and death, where a dissolve coroutine
 * fades the renderers and deactivates the object. AttackMoove steers the agent toward the player
 * depending on range and state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

public class Ennemies : MonoBehaviour, IDamageable
{
    public NavMeshAgent m_agent;

    public float m_hp;

    public Animator animator;

    protected float m_MaxTimerAttack;
    protected float m_attackTimer;
    protected float m_attackDamage;
    protected int m_specialDamage;
    public bool isAttacking;

    public Transform m_playerTarget;

    protected float m_SpecialTimer;
    protected float m_MaxSpecialTimer;
    [SerializeField] protected bool m_usingAttack;
    [SerializeField] protected bool m_usingSpecial;
    [SerializeField] protected bool m_SpecialAvailable;

    protected Rigidbody m_rigidbody;

    protected int m_rangeBasic;
    protected int m_rangeSpecial;

    [SerializeField] private Color onHitColor = Color.white;

    /// <summary>
    /// Bounce-back cooldown: while unavailable it counts down from getBackTimerMax, and
    /// m_Getbackusing stays set for the first 1.5 s of that count.
    /// </summary>
    protected float getBackTimer;
    protected float getBackTimerMax;
    protected bool m_GetbackAvailable;
    protected bool m_Getbackusing;
    protected float m_getBackDivergence = 60;
    [SerializeField] protected float m_GetBackForce = 8;
    
    [SerializeField] protected float rotationSpeed = 720f;

    protected int getBackForce;

    private bool canBeKnockback = true;
  
    /// <summary>
    /// Hits within this time of a chain's first knockback also push; then immunity follows. With
    /// the defaults, hits at 0, 0.3 and 0.7 s all push, one at 1.0 s does not, and pushes return
    /// after 2.8 s.
    /// </summary>
    [SerializeField] private float knockbackChainDuration = 0.8f;
    [SerializeField] private float knockbackImmunityDuration = 2.0f;
    [SerializeField] private float knockbackForce = 4.0f;

    private bool isHit;
    [SerializeField] private Renderer[] renderers;
    private float timerHit;

    public int m_level;

    private float distanceToPlayer;

    protected bool isDead;
    private bool knobackChain;
    
    [SerializeField] private ParticleSystem vfxDeath;
    [SerializeField] private GameObject vfxLootPrefab;

    private void Awake()
    {
        m_agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        m_rigidbody = GetComponent<Rigidbody>();
        getBackTimerMax = 10;
        getBackTimer = UnityEngine.Random.Range(3.0f, getBackTimerMax);
        m_GetbackAvailable = false;
        m_Getbackusing = false;
        m_SpecialAvailable = false;
        isDead = false;
        getBackForce = 5;
    }

    /// <summary>
    /// Resets the dissolve value to 0 whenever the object is enabled, undoing the 1 that Death
    /// leaves before deactivating it.
    /// </summary>
    private void OnEnable()
    {
        foreach (var item in renderers)
        {
            item.material.SetFloat("_TimeRatio",0);
        }
    }

    private void Start()
    {
        m_playerTarget = PlayerController.Instance.transform;
    }
    
    public int GetRange()
    {
        return m_rangeBasic;
    }
    /// <summary>
    /// Applies the damage of whichever attacks are flagged as in progress; with both flags set, the
    /// player takes both amounts in one call.
    /// </summary>
    public void triggerAttack()
    {
        if (m_usingAttack)
        {
            PlayerStat.Instance.IsHit(m_attackDamage);
            Debug.Log("hitPlayer");
        }
        if (m_usingSpecial)
        {
            PlayerStat.Instance.IsHit(m_specialDamage);
            Debug.Log("hitPlayer");
        }
    }
    private System.Collections.IEnumerator KnockbackImmunity()
    {
        canBeKnockback = false;
        yield return new WaitForSeconds(knockbackImmunityDuration);

        canBeKnockback = true;
    }
    
    private System.Collections.IEnumerator KnockBackChain()
    {
        yield return new WaitForSeconds(knockbackChainDuration);
        knobackChain = false;
        StartCoroutine(KnockbackImmunity());
    }
    /// <summary>
    /// For 0.5 s after a hit, emission is onHitColor times (1 - r²) with r = elapsed/0.5, e.g. 0.75
    /// of full at 0.25 s, then black. During the flash the agent is pushed backward at 2 units per
    /// second each frame.
    /// </summary>
    private void IsHit()
    {
        //gestion couleur rouge sur le model de l'enemie qui vient de se faire hit
        if (isHit)
        {
            // applyDamage resets timerHit, so it is 0 only on the first frame of each hit.
            bool firstFrame = timerHit == 0;
            timerHit += Time.deltaTime;
            float r = timerHit/0.5f;
            var col = onHitColor * (1f -  (r*r));

            //le l'ennemie vient de se faire hit il slow en avancant
            m_agent.velocity = -transform.forward * 2;

            if (canBeKnockback && firstFrame)
            {
                KnockBack();
                if (!knobackChain)
                {
                    knobackChain = true;
                    StartCoroutine(KnockBackChain());
                }
            }

            foreach (var item in renderers)
            {
                item.material.SetColor("_Emission",col);
            }
            if (timerHit > 0.5f)
            {
                isHit = false;
                foreach (var item in renderers)
                {
                    item.material.SetColor("_Emission",Color.black);
                }      
            }
        }


    }

    public void onAnimEnd()
    {
        m_usingAttack = false;
    }

    /// <summary>
    /// Turns at most rotationSpeed degrees per second about the vertical axis, snapping once the
    /// remaining angle fits one frame's step. At 720 and 60 fps the step is 12 degrees: 30 degrees
    /// left turns 12, while 5 snaps.
    /// </summary>
    protected virtual void LookAtPlayer()
    {
        var dir = m_playerTarget.position - transform.position;
        dir.y = 0;
        float targetAngle = Vector3.SignedAngle(transform.forward, dir, Vector3.up);

        //interpolate when not snap
        if (Mathf.Abs(targetAngle) > rotationSpeed * Time.deltaTime)
        {
            transform.Rotate(0, rotationSpeed * Time.deltaTime * Mathf.Sign(targetAngle), 0f);
            return;
        }

        //snap to rotation
        transform.forward = dir;

    }

    /// <summary>
    /// The hit flash, the cooldowns and an in-progress special run before the isDead check, so they
    /// go on after death; only the attack choice below is skipped.
    /// </summary>
    protected void Update()
    {
        animator.SetFloat("velocity",m_agent.velocity.magnitude);

        IsHit();
        ResetTimer();

        if (m_usingSpecial)
            Special(m_playerTarget.position);

        if(isDead)
            return;
        
        if (isAttacking)
        {
            //player direction
            LookAtPlayer();

            //gets the player's distance
            distanceToPlayer = (m_playerTarget.position - transform.position).magnitude;

            // In range with a special ready, this only sets the flag; Special runs from the check
            // above starting next frame, and this frame does no other attack.
            if (m_SpecialAvailable && IsInAttackRange(distanceToPlayer, m_rangeSpecial))
            {
                m_usingSpecial = true;
                return;
            }
            

            //active the bounce back
            if (m_GetbackAvailable && !m_usingSpecial)
            {
                m_GetbackAvailable = false;
                m_Getbackusing = true;
                BounceOffPlayer(m_GetBackForce);
                return;
            }

            BasicAttack();
           
        }
    }

    private void ResetTimer()
    {
        ResetSpecial();
        ResetGetBack();
    }
    /// <summary>
    /// Sets the agent velocity to backward times _bouceforce, rotated about the vertical axis by a
    /// random offset within m_getBackDivergence plus the Atan2 term, then clears the agent's
    /// current path.
    /// </summary>
    protected virtual void BounceOffPlayer(float _bouceforce)
    {
        float offsetAngle = UnityEngine.Random.Range(-m_getBackDivergence, m_getBackDivergence) +
                            Mathf.Atan2(transform.position.y - m_playerTarget.position.y,
                                transform.position.x - m_playerTarget.position.x);
           
        Quaternion rotOffset = Quaternion.Euler(0, offsetAngle, 0);
        
        m_agent.velocity = rotOffset * (-transform.forward * _bouceforce);
        m_agent.ResetPath();
    }

    /// <summary>
    /// Each branch clears the agent's path and sets its destination to the player's position. The
    /// first branch applies while a special is ready and the enemy is farther than m_rangeSpecial -
    /// 1. Otherwise the agent chases only when out of basic range with no special or bounce-back in
    /// progress. The distance is the one Update last stored while attacking, which starts at 0.
    /// </summary>
    public void AttackMoove(int _index, int _total)
    {
        if (m_SpecialAvailable && !IsInAttackRange(distanceToPlayer, m_rangeSpecial - 1))
        {
            m_agent.ResetPath();

            if (!m_agent.pathPending)
            {
                float angle = (float) (_index) / _total;
                float angleInRadians = 2 * Mathf.PI * angle;
                Vector3 offset = new Vector3(Mathf.Cos(angleInRadians) * m_rangeSpecial, 0f, Mathf.Sin(angleInRadians) * m_rangeSpecial);
                Vector3 attackPosition = m_playerTarget.position + offset;
                m_agent.SetDestination(m_playerTarget.position);
            }
        }
        else if(!IsInAttackRange(distanceToPlayer,m_rangeBasic) && !m_usingSpecial && !m_Getbackusing)
        {
            m_agent.ResetPath();

            if (!m_agent.pathPending)
            {
                float angle = (float) (_index) / _total;
                float angleInRadians = 2 * Mathf.PI * angle;
                Vector3 offset = new Vector3(Mathf.Cos(angleInRadians) * (GetRange() - 1), 0f, Mathf.Sin(angleInRadians) * (GetRange() - 1));
                Vector3 attackPosition = m_playerTarget.position + offset;
                m_agent.SetDestination(m_playerTarget.position);
            }
        }
    }

    protected virtual void BasicAttack()
    {

    }

    /// <summary>
    /// Cancels any special or bounce-back and refills the special, attack and bounce-back
    /// cooldowns, then restarts the push, stopping any running push so only one coroutine sets the
    /// velocity.
    /// </summary>
    private void KnockBack()
    {
        animator.SetTrigger("knockback");
        m_SpecialAvailable = false;
        m_usingSpecial = false;
        m_SpecialTimer = m_MaxSpecialTimer;

        m_attackTimer = m_MaxTimerAttack;

        m_GetbackAvailable = false;
        m_Getbackusing = false;
        getBackTimer = getBackTimerMax;


        if (knockBackPushCoroutine != null)
        {
            StopCoroutine(knockBackPushCoroutine);
        }

        knockBackPushCoroutine = StartCoroutine(KnockBackPush());
    }

    private Coroutine knockBackPushCoroutine;

    /// <summary>
    /// Pushes away from the player for 0.05 s at knockbackForce × (1 - t/0.05)², e.g. 1 unit per
    /// second at 0.025 s with the default 4, then zeroes the velocity.
    /// </summary>
    IEnumerator KnockBackPush()
    {
        Vector3 direction = (transform.position - m_playerTarget.position).normalized;
        float timer = 0;
        while (timer < 0.05f)
        {
            float value = 1f-timer/0.05f;
            m_agent.velocity = direction * value * value * knockbackForce;
            timer += Time.deltaTime;
            yield return null;
        }

        m_agent.velocity=Vector3.zero;
        knockBackPushCoroutine = null;
    }
    
    public bool IsInAttackRange(float _dist, float _range)
    {
        return _dist <= _range;
    }

    protected virtual void Special(Vector3 _target)
    {
       
    }

    private void ResetSpecial()
    {
        if (!m_SpecialAvailable)
        {
            m_SpecialTimer -= Time.deltaTime;
            if (m_SpecialTimer <= 0f)
            {
                m_SpecialAvailable = true;
                m_SpecialTimer = m_MaxSpecialTimer;
            }
        }
    }

    /// <summary>
    /// With a maximum of 10, a bounce-back leaves the timer at 10. m_Getbackusing then clears at
    /// 8.5, 1.5 s later, and the next bounce-back is ready at 0, 10 s after the last was used.
    /// </summary>
    private void ResetGetBack()
    {
        if (!m_GetbackAvailable)
        {
            getBackTimer -= Time.deltaTime;
            if (getBackTimer <= getBackTimerMax - 1.5f)
            {
                m_Getbackusing = false;
            }

            if (getBackTimer <= 0f)
            {
                m_GetbackAvailable = true;
                getBackTimer = getBackTimerMax;
            }
        }
    }

    /// <summary>
    /// Hits after death are ignored, and the health bar updates on every other hit. A killing hit
    /// starts the dissolve, plays the death effect, spawns loot if assigned, grants 50 experience,
    /// stops the agent and announces the death.
    /// </summary>
    public virtual void applyDamage(float _amount)
    {
        if (isDead)
            return;
        
        isHit = true;
        timerHit = 0;
        m_hp -= _amount;
        
        
        EnemyHealthBar.UpdateHealthBar(this);
        
        //death
        if (m_hp <= 0)
        {
            isDead = true;
            StartCoroutine(Death());
            
            vfxDeath.Play(true);

            if (vfxLootPrefab != null)
            {
                Instantiate(vfxLootPrefab, transform.position, Quaternion.identity);
            }
            
            PlayerStat.Instance.TakeExp(50);
            m_agent.isStopped = true;
            EventManager.TriggerEvent("RemoveFromTargetGroupe");
            EventManager.TriggerEvent("OnDeathEnemy", new ParamList {{"Enemy", this}});
        }
    }

    /// <summary>
    /// Raises _TimeRatio over 2 s, sets it to exactly 1, deactivates the object and then claims its
    /// RewardList if it has one.
    /// </summary>
    private System.Collections.IEnumerator Death()
    {
        float timeRatio = 0;
        float timer = 0;
        float max = 2;
        while (timer < max)
        {
            timeRatio = timer / max;
            foreach (var item in renderers)
            {
                item.material.SetFloat("_TimeRatio",timeRatio);
            }
            timer += Time.deltaTime;
            yield return null;
        }
        foreach (var item in renderers)
        {
            item.material.SetFloat("_TimeRatio",1);
        }
        this.gameObject.SetActive(false);
        GetComponent<RewardList>()?.Claim();
    }
}
