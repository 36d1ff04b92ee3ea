/*
 * Slime enemy built on Ennemies. Start sets level-scaled stats. Update, after base.Update, runs
 * the special: within 3 units it launches the slime as a physics body that hurts the player, then
 * snaps it back onto the NavMesh and returns control to the agent. BasicAttack switches between
 * checking range and counting down a cooldown. applyDamage picks a hit or death sound from the
 * remaining m_hp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.AI;
using AK.Wwise;

public class Slime : Ennemies
{
    [SerializeField]
    private AK.Wwise.Event hitSound;
    [SerializeField]
    private AK.Wwise.Event deathSound;
    [SerializeField]
    private AK.Wwise.Event bounceSound;
    [SerializeField]
    private float timerFx;
    

    [SerializeField]
    private GameObject vfxPrefab;

    private bool isSound;
    private bool hasBounce;

    private float bounceForce = 5f;
    private float dashSpeedMultiplier = 3f;
    private float dashDuration = 1.5f;

    void Start()
    {

        // Stats grow per level above 1; at level 3, hp is 30, basic damage is 9 and special damage
        // is 16.
        m_hp = 20 + 5 * (m_level - 1);
        m_MaxTimerAttack = 2f;
        m_attackTimer = Random.Range(0f, m_MaxTimerAttack);
        m_SpecialTimer = Random.Range(0f, m_MaxSpecialTimer);
        m_attackDamage = 5 + 2 * (m_level - 1);
        m_specialDamage = 10 + 3 * (m_level - 1);
        isAttacking = false;
        m_MaxSpecialTimer = 10f;
        m_usingAttack = false;
        m_usingSpecial= false;
        m_SpecialAvailable=false;
        m_rangeBasic = 2;
        m_rangeSpecial = 10;
        getBackForce = 3;
        m_getBackDivergence = 80;
    }

    

    protected override void Special(Vector3 _target)
    {

    }

    // Update is called once per frame
    protected void Update()
    {
        
        // Returning before base.Update keeps a dead slime from running any shared enemy logic.
        if (isDead)
            return;

        base.Update();

        float distanceToPlayer;
        Vector3 playerVector = m_playerTarget.position - transform.position;
        distanceToPlayer = playerVector.magnitude;


        //spécial
        if(m_usingSpecial && hasBounce == false)
        {
            // hasBounce blocks a second launch while the slime is still airborne.
            if (distanceToPlayer < 3f)
                BounceSpecial(bounceForce);

            
        }

        if(hasBounce == true)
        {
            NavMeshHit hit;

            // The search radius of twice the agent height lets a slime that has bounced off the
            // mesh still find the nearest NavMesh point.
            if (NavMesh.SamplePosition(transform.position, out hit, m_agent.height * 2, NavMesh.AllAreas))
            {
                // Only x and z follow the NavMesh point, so the vertical arc of the bounce carries
                // on.
                transform.position = new Vector3(hit.position.x, transform.position.y, hit.position.z);

                // The slime counts as landed once the sampled NavMesh height is above its own y;
                // it is then placed on the mesh and handed back to the agent.
                if (hit.position.y > transform.position.y)
                {
                    transform.position = hit.position;
                    m_agent.enabled = true;
                    m_agent.isStopped = false;
                    m_rigidbody.isKinematic = true;
                    m_usingSpecial = false;
                    hasBounce = false;
                }

                
            }
            
        }





    }

    void BounceSpecial(float _bounceforce)
    {

        // ResetPath is only called while the agent is active and enabled.
        if (m_agent.isActiveAndEnabled)
            m_agent.ResetPath();

        hasBounce = true;
        m_agent.isStopped = true;
        m_agent.enabled = false;
        m_rigidbody.isKinematic = false;
        // Launch velocity is bounceForce backwards plus 5 upwards.
        m_rigidbody.velocity = -transform.forward * bounceForce + Vector3.up * 5f;
        bounceSound.Post(gameObject);
        // The special damage is applied at launch. The only range check is the 3-unit test in
        // Update.
        PlayerStat.Instance.IsHit(m_specialDamage);
        m_SpecialAvailable = false;
    }
   
    protected void checkAttack(Vector3 _target)
    {


        Vector3 toTarget = _target - transform.position;

        // A hit only lands when the target is within m_rangeBasic, which Start sets to 2.
        if (toTarget.magnitude <= m_rangeBasic)
        {
            m_usingAttack = true;
            animator.SetTrigger("attackbasic");
            this.bounceSound.Post(this.gameObject);
           
            var vfx = Instantiate(vfxPrefab, transform.position + Vector3.up, Quaternion.identity);
            Destroy(vfx, timerFx);
            PlayerStat.Instance.IsHit(m_attackDamage);
        }
    }

    protected override void BasicAttack()
    {
        if (m_usingAttack)
        {
            // While an attack is in progress the timer counts down; when it reaches zero it resets
            // to m_MaxTimerAttack and the next frame checks range again.
            m_attackTimer -= Time.deltaTime;

            if (m_attackTimer <= 0)
            {
                m_attackTimer = m_MaxTimerAttack;
                m_usingAttack = false;
                return;
            }
        }
        else
        {

            checkAttack(m_playerTarget.transform.position);
        }
    }

    IEnumerator Dash()
    {
        // For 1.5 seconds the agent speed is tripled, then the saved speed is restored.
        m_usingSpecial = true;
        float originalSpeed = m_agent.speed;
        m_agent.speed *= dashSpeedMultiplier;

        yield return new WaitForSeconds(dashDuration);

        m_agent.speed = originalSpeed;
        m_usingSpecial = false;
        m_SpecialAvailable = false;
    }

    public override void applyDamage(float _amount)
    {

        base.applyDamage(_amount);

        // This reads m_hp after base.applyDamage has run.
        if (m_hp > 0)
        {
            hitSound.Post(gameObject);
            return;
        }
        deathSound.Post(gameObject);
       
    }
}
