/*
 * Runs a boss fight as a per-frame state machine: the boss walks to a random point near center,
 * then plays the next attack in a fixed rotation before walking again. Update drives everything
 * through shared flags (isMoving, isAttacking, nbAttackLast and m_timerAttack). PlayAttack starts
 * an attack, and Spin, SandZone, the Bubble coroutine or OnTriggerEnter end it by clearing
 * isAttacking. applyDamage reports health through EventManager and, at zero, stops every attack
 * and starts the death sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using UnityEngine.Events;

public class Crabiboss : MonoBehaviour, IDamageable
{
    public float m_hp;
    public float m_hpMax;

    /// <summary>
    /// Pause after an attack before the next walk; Update only decrements it while isAttacking is
    /// false, and CHARGE leaves it at 0 so PlayAttack runs again every frame of the charge.
    /// </summary>
    public float m_timerAttack;
    /// <summary>
    /// Attacks left before walking again; SelectNewAttack sets it to 1 and each PlayAttack call
    /// decrements it, so a charge drives it below zero, which the &lt;= 0 checks still read as none
    /// left.
    /// </summary>
    int nbAttackLast;
    Rigidbody rb;
    /// <summary>
    /// Captured once when a charge begins, so the charge direction stays fixed however the player
    /// moves afterwards.
    /// </summary>
    Vector3 chargeStart;
    Vector3 chargeStartPlayer;

    public bool isAttacking;
    public bool isMoving;
    bool isCharging;

    [SerializeField]
    Transform m_playerTarget;
    Animator animator;

    enum AttackKingCrabiboss
    {
        SPIN,
        CHARGE,
        BUBBLE,
        SANDZONE,
        SIZE
    }

    AttackKingCrabiboss m_attackKingCrabiboss;
    float speed=15;
    [SerializeField]
    GameObject rock_prefab;

    [SerializeField]
    float sandZoneSize=15;
    bool sandZone;
    float timerSandZone;
    float timerSandZoneMax;
    bool spining;
    float timerSpin;
    float timerSpinMax;


    [SerializeField] GameObject TimeLineDeath;
    [SerializeField] Material sandMat;

    public UnityEvent onDeath;

    /// <summary>
    /// Health is forced to 200 here, whatever the inspector holds. With nbAttackLast at 0 and
    /// isAttacking false, the first Update walks instead of attacking, so the CHARGE set here is
    /// replaced by SelectNewAttack before any attack plays.
    /// </summary>
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        animator=GetComponent<Animator>();

        m_hpMax = 200;
        m_hp = m_hpMax;
        m_attackKingCrabiboss = AttackKingCrabiboss.CHARGE;
        m_timerAttack = 0;
        isAttacking = false;
        timerSandZoneMax = 5f;
        timerSandZone = timerSandZoneMax;
        timerSpinMax = 5;
        timerSpin=timerSpinMax;
        sandMat.SetFloat("_AreaRadius",0);
        isHit = false;
        EventManager.TriggerEvent("OnEnterBossFight", new ParamList {{"bossName", "Crabiboss"},{"bossHealth", m_hp},{"bossMaxHealth", m_hpMax}});

        Physics.IgnoreCollision(GetComponent<BoxCollider>(),m_playerTarget.GetComponent<CapsuleCollider>() );
    }

    bool isHit;
    float timerHit;
    [SerializeField] SkinnedMeshRenderer mesh;
    /// <summary>
    /// Keeps the mesh red for 0.2 s after the latest hit; applyDamage resets timerHit, so repeated
    /// hits extend the tint.
    /// </summary>
    void IsHit()
    {
        if (isHit)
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

    bool isDead;
    GameObject crabChargeObj;
    /// <summary>
    /// Every call raises OnBossHealthChanged, even after death. The isDead guard fires the animator
    /// trigger and onDeath once, while the slowdown, timeline and effect stops repeat on each
    /// lethal or later hit.
    /// </summary>
    public void applyDamage(float _amount)
    {
        timerHit = 0;
        m_hp -= _amount;
        EventManager.TriggerEvent("OnBossHealthChanged", new ParamList {{"bossHealth", m_hp},{"bossMaxHealth", m_hpMax}});

        isHit = true;
        if (m_hp <= 0)
        {
            spining=false;
            isCharging=false;
            sandZone = false;
            if (!isDead)
            {
                isDead = true;
                animator.SetTrigger("isDead");
                Debug.Log("isDead != isDead");

                onDeath?.Invoke();
            }
            animator.speed=0.5f;
            TimeLineDeath.SetActive(true);

            foreach(ParticleSystem part in vfxTourbillon){
                part.Stop();
            }
            foreach(ParticleSystem part in vfxCrabCharge){
                part.Stop();
            }
            foreach(ParticleSystem part in vfxCrabSandZone){
                part.Stop();
            }
        }
    }

    public void DeathBoss(){
        EventManager.TriggerEvent("OnExitBossFight");
    }

    /// <summary>
    /// Animator parameters are written every frame, even when dead; everything else is skipped once
    /// isDead is set.
    /// </summary>
    void Update()
    {
        animator.SetFloat("velocity", rb.velocity.magnitude);
        animator.SetBool("isSpinning", spining);
        animator.SetBool("isSand",sandZone);
        if (!isDead)
        {
            IsHit();
            if (m_timerAttack <= 0 && !isMoving)
            {
                
                if(isAttacking){
                    PlayAttack();
                }
                if (nbAttackLast <= 0 && !isAttacking)
                    PlayMoove();
                
            }

            // While not attacking, the boss faces the player on the horizontal plane and runs the
            // cooldown down; a queued attack is armed here and played by PlayAttack on the next
            // frame.
            if (!isAttacking)
            {
                Vector3 targetDirection = m_playerTarget.position - transform.position;
                Quaternion targetRotation = Quaternion.LookRotation(new Vector3(targetDirection.x, 0f, targetDirection.z));
                transform.rotation = targetRotation;

                m_timerAttack -= Time.deltaTime;
                if (nbAttackLast > 0 && m_timerAttack <= 0)
                {
                    isAttacking = true;


                }
            }

            if (!isMoving)
            {
                if (sandZone)
                {
                    SandZone();
                }
                if (spining)
                {
                    Spin();
                }
            }
            else
            {
                mooveToPoint();
                // On arrival the boss stops, and SelectNewAttack sets m_timerAttack to 0 so the
                // chosen attack can begin on the following frames.
                if (checkDistance())
                {
                    isMoving = false;
                    rb.velocity=Vector3.zero;
                    SelectNewAttack();
                }

            }
        }

    }

    bool checkDistance()
    {

        if ((nextPos - transform.position).magnitude < 0.5f)
        {
            return true;
        }
        else
            return false;
    }


    void PlayMoove()
    {
        // A random point within radius of the center on each axis.
        nextPos = new Vector3(center.position.x + UnityEngine.Random.Range(-radius, radius), transform.position.y, center.position.z + UnityEngine.Random.Range(-radius, radius));
        isMoving = true;
    }

    void mooveToPoint()
    {
        Vector3 direction = (nextPos - transform.position).normalized;
        rb.velocity = direction * 8;
       
    }

    /// <summary>
    /// Fires three rocks 1.5 s apart, each aimed at the player's position at that moment, and ends
    /// the attack only after the last wait, about 4.5 s in.
    /// </summary>
    IEnumerator Bubble()
    {
        Debug.Log("bubble");

        int nbShot = 3;
        for (int i = 0; i < nbShot; i++)
        {
            animator.SetTrigger("rock");

            Vector3 pos = this.transform.position + new Vector3(0, 3, 0);
            
            Vector3 dir = (m_playerTarget.position - this.transform.position).normalized;
            
            // Rocks spawn 3 units above the boss and 7 units toward the player; adding straight
            // down to a level unit direction and scaling by 15 gives about 21.2 units per second
            // at 45 degrees downward.
            Vector3 spawnPosition = pos + dir*7;
            GameObject go = Instantiate(rock_prefab, spawnPosition, Quaternion.identity);
            go.GetComponent<Rigidbody>().velocity = (dir+Vector3.down)*15;
            yield return new WaitForSeconds(1.5f);
        }
        isAttacking = false;


    }

    /// <summary>
    /// Starts the current attack and sets the pause that follows it. SPIN, SANDZONE and BUBBLE only
    /// begin here and finish in Spin, SandZone or Bubble; CHARGE keeps the pause at 0, so this runs
    /// every frame and reapplies the charge velocity until OnTriggerEnter ends it.
    /// </summary>
    void PlayAttack()
    {
        switch (m_attackKingCrabiboss)
        {
            case AttackKingCrabiboss.SPIN:
                m_timerAttack = 2.5f;
                spining = true;
                SpinBoss.Post(gameObject);
                foreach(ParticleSystem part in vfxTourbillon){
                    part.Play();
                }
                break;

            case AttackKingCrabiboss.SANDZONE:
                m_timerAttack = 3;
                sandMat.SetVector("_Position",new Vector2(transform.position.x, transform.position.z));
                sandMat.SetFloat("_AreaRadius",sandZoneSize);
                sandZone = true;
                AspiBoss.Post(gameObject);
                
                foreach(ParticleSystem part in vfxCrabSandZone){
                    part.Play();
                }
                break;

            case AttackKingCrabiboss.BUBBLE:
                m_timerAttack = 2;
                StartCoroutine(Bubble());

                break;

            case AttackKingCrabiboss.CHARGE:
                if (!isCharging)
                {

                    foreach(ParticleSystem part in vfxCrabCharge){
                        part.Play();
                    }
                    
                    chargeStart = transform.position;
                    chargeStartPlayer = m_playerTarget.position;

                }
                isCharging = true;

                charge();

                break;
            default:
                break;
        }

        //remove 1 attaque
        nbAttackLast--;
       
        
    }


    /// <summary>
    /// A charge ends on any trigger contact not on layer 6, player or not, and then waits 3 s; only
    /// the player takes the 25 damage.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (m_attackKingCrabiboss == AttackKingCrabiboss.CHARGE)
            if (isCharging && other.gameObject.layer != 6)
            {
                foreach(ParticleSystem part in vfxCrabCharge){
                    part.Stop();
                }
                isAttacking = false;
                isCharging = false;
                m_timerAttack = 3;
                if (other.gameObject.CompareTag("Player"))
                {
                    PlayerStat.Instance.IsHit(25);
                }
            }   

        // OnTriggerEnter fires once per contact, so the spin hits the player for 10 per contact.
        if (m_attackKingCrabiboss == AttackKingCrabiboss.SPIN)
            if (spining && other.gameObject.layer != 6)
                if (other.gameObject.CompareTag("Player"))
                    PlayerStat.Instance.IsHit(10);
    }

    /// <summary>
    /// For timerSpinMax seconds the boss moves toward the player at 7 units per second while
    /// turning 720 degrees per second; then effects and sound stop, the timer refills and the
    /// attack ends.
    /// </summary>
    void Spin()
    {


        

        if (timerSpin >= 0)
        {
            timerSpin -=Time.deltaTime;
            Vector3 direction = (m_playerTarget.position - transform.position).normalized;
            rb.velocity=direction*7;
            transform.Rotate(0, 720 * Time.deltaTime, 0);
        }
        else
        {
            foreach(ParticleSystem part in vfxTourbillon){
                part.Stop(default, ParticleSystemStopBehavior.StopEmitting);
            }
            SpinBoss.Stop(gameObject, 0, AkCurveInterpolation.AkCurveInterpolation_Linear);
            timerSpin = timerSpinMax;
            isAttacking = false;
            spining = false;
            
        }
    }


    void charge()
    {
        Debug.Log("charge");

        // Velocity follows the fixed line from the charge start to where the player stood then, so
        // the boss keeps going past that point until it touches something.
        rb.velocity = (chargeStartPlayer - chargeStart).normalized * speed;
    }

   
    /// <summary>
    /// For timerSandZoneMax seconds the player is pulled toward the boss at 5 units per second and,
    /// within sandZoneSize, takes 5 damage per second; afterwards the timer refills and radius 0
    /// hides the sand area.
    /// </summary>
    void SandZone()
    {
        if (timerSandZone >= 0)
        {
            timerSandZone -= Time.deltaTime;
            m_playerTarget.position += (transform.position - m_playerTarget.position).normalized * Time.deltaTime * 5;
            if ((transform.position - m_playerTarget.position).magnitude <= sandZoneSize)
                PlayerStat.Instance.IsHit(5 * Time.deltaTime);
        }
        else
        {
            foreach(ParticleSystem part in vfxCrabSandZone){
                part.Stop();
            }
            AspiBoss.Stop(gameObject, 0, AkCurveInterpolation.AkCurveInterpolation_Linear);
            timerSandZone = timerSandZoneMax;
            isAttacking = false;
            sandZone = false;
            sandMat.SetFloat("_AreaRadius",0);
        }
    }

    [SerializeField] float radius = 10;
    [SerializeField]Transform center;
    /// <summary>
    /// Each attack gets one play; only CHARGE is armed at once, the others wait for Update's
    /// cooldown check. index starts at 0, so the fight's first attack is SPIN.
    /// </summary>
    void SelectNewAttack()
    {
        m_timerAttack = 0;
        
        // Cycles SPIN, CHARGE, BUBBLE, SANDZONE in enum order; SIZE is never reached because of
        // % SIZE.
        AttackKingCrabiboss nextAttack = (AttackKingCrabiboss)(index++ % (int)AttackKingCrabiboss.SIZE);
        m_attackKingCrabiboss = nextAttack;

        switch (m_attackKingCrabiboss)
        {
            default:

                break;
            case AttackKingCrabiboss.BUBBLE:
                nbAttackLast = 1;
                break;
            case AttackKingCrabiboss.SANDZONE:
                nbAttackLast = 1;
                break;
            case AttackKingCrabiboss.SPIN:
                nbAttackLast = 1;
                break;
            case AttackKingCrabiboss.CHARGE:
                nbAttackLast = 1;
                isAttacking = true;
                break;
        }

       
        
    }

    [SerializeField]ParticleSystem[] vfxTourbillon;
    [SerializeField]ParticleSystem[] vfxCrabCharge;
    [SerializeField]ParticleSystem[] vfxCrabSandZone;

    Vector3 nextPos;

    [SerializeField]AK.Wwise.Event SpinBoss;
    [SerializeField]AK.Wwise.Event AspiBoss;


    int index=0;
}
