/*
 * Configures a sword goblin on the shared enemy logic. Start sets level-scaled stats, BasicAttack
 * swings on a cooldown when the player is within 1 unit, and Special plays a one-shot animation;
 * applyDamage adds a death sound.
 */
using UnityEngine;
using UnityEngine.AI;

public class GobelinSword : Ennemies
{
    [SerializeField] private GobelinSound sound;

    private bool specialTriggered;
    /// <summary>
    /// Stats grow with m_level: at level 3, health is 30, basic damage 9 and special damage 16.
    /// Starting timers are random within their cooldowns, and the special is ready at once.
    /// </summary>
    private void Start()
    {   
        m_agent = GetComponent<NavMeshAgent>();
        m_hp = 20+5*(m_level-1);
        m_MaxTimerAttack = 2f;
        m_attackTimer = UnityEngine.Random.Range(0f, m_MaxTimerAttack);
        m_MaxSpecialTimer = 7f;
        m_SpecialTimer = UnityEngine.Random.Range(0f, m_MaxSpecialTimer);
        m_attackDamage = 5+2*(m_level-1);
        isAttacking = false;
        m_usingAttack=false;
        m_usingSpecial = false;
        m_SpecialAvailable = true;
        m_rangeBasic = 1;
        m_rangeSpecial = 1;
        m_specialDamage = 10+3*(m_level-1);
        getBackForce = 3;
        m_getBackDivergence = 80;

    }

   
    protected override void Special(Vector3 _target)
    {
        if (m_usingSpecial)
        {
            
            if (!specialTriggered)
            {
                specialTriggered = true;
                animator.SetTrigger("attackUlti");
            }

            // The special ends once layer 0's current state has played through once, read from the
            // frame after the trigger; specialTriggered keeps the trigger from firing again each
            // frame.
            else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                m_SpecialAvailable = false;
                m_usingSpecial = false;
                specialTriggered = false;


            }
        }
    }

    /// <summary>
    /// The timer only counts down when no swing is in progress or a special is running; a swing
    /// needs the player within m_rangeBasic and the timer at 0, then restarts the 2 s cooldown.
    /// </summary>
    protected override void BasicAttack()
    {
            
        if (!m_usingAttack || m_usingSpecial)
        {
            m_attackTimer -= Time.deltaTime;
            if ((m_playerTarget.position - transform.position).magnitude <= m_rangeBasic &&
                m_attackTimer <= 0f)
            {
                m_usingAttack = true;
                animator.SetTrigger("attackMass");
                m_attackTimer = m_MaxTimerAttack;
            }
        }
    
    }

    /// <summary>
    /// Forwards to the GobelinSound component; nothing in this class calls these sound methods.
    /// </summary>
    private void PlayGobelinAttackSound()
    {
        sound.GobelinAttackSound();
    }
    
    private void PlayGobelinSpecialAttackSound()
    {
        sound.GobelinSpecialAttackSound();
    }
    
    private void PlayGobelinFootstepSound()
    {
        sound.GobelinFootstepSound();
    }
    /// <summary>
    /// Compares isDead before and after the base call so the death sound plays only on the killing
    /// hit.
    /// </summary>
    public override void applyDamage(float _amount)
    {
        bool wasDead = isDead;
        base.applyDamage(_amount);
        if(!wasDead && isDead){
            sound.GobelinDeathSound();

        }
    }
}
