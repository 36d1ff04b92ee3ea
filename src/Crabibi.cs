/*
 * Drives a crab enemy whose stats scale with its level and whose special attack is a water beam.
 * BasicAttack, LookAtPlayer and Special override Ennemies hooks. Special spawns the beam on its
 * first call, stretches it on later calls and ends it after three seconds. LookAtPlayer lets the
 * crab aim vertically only while a beam exists. applyDamage also removes a live beam when the crab
 * dies.
 */
using UnityEngine;

public class Crabibi : Ennemies
{

    [SerializeField]
    GameObject hydrocanon_prefab;
    float hydrocanonMaxTimer;
    float hydrocanonTimer;
    bool starthydrocanon;
    GameObject hydrocanon;

    [Range(0.0f, 1.0f)] [SerializeField] float borne;

    int hydrocanonMaxSize = 6;
    public bool canGrow;

    [SerializeField] Transform starthydroPos;

    [SerializeField] AK.Wwise.Event hydroSound;
    [SerializeField] AK.Wwise.Event deathSound;
    [SerializeField] AK.Wwise.Event moveSound;
    float hydroSize;

    // Start is called before the first frame update
    void Start()
    {
        // Level 3 gives 20 + 10 = 30 hp and 2 + 4 = 6 special damage.
        m_hp = 20 + 5 * (m_level - 1);
        starthydrocanon = false;

        m_MaxTimerAttack = 3.5f;
        // Random start offsets stagger the first attack across crabs.
        m_attackTimer = Random.Range(0.0f, m_MaxTimerAttack);
        m_SpecialTimer = Random.Range(0.0f, m_MaxSpecialTimer);
        m_specialDamage = 2 + 2 * (m_level - 1);
        isAttacking = false;
        m_MaxSpecialTimer = 6;
        m_usingAttack = false;
        m_usingSpecial = false;
        m_SpecialAvailable = true;
        m_rangeBasic = 20;
        m_rangeSpecial = 20;
        hydrocanonMaxTimer = 3;
        hydrocanonTimer = hydrocanonMaxTimer;
        getBackForce = 3;
        m_getBackDivergence = 120;
        rotationSpeed = 60;
        canGrow = true;
    }

    public int getLvl()
    {
        return m_level;
    }

    protected override void BasicAttack()
    {
        if (m_usingAttack && !m_usingSpecial)
        {
            m_attackTimer -= Time.deltaTime;
            if (m_attackTimer <= 0)
            {
                m_attackTimer = m_MaxTimerAttack;
                m_usingAttack = false;
                // A world-space point with x and z each between 0.5 and 2.
                Vector3 _target = new Vector3(Random.Range(0.5f, 2f), 0f, Random.Range(0.5f, 2f));
                m_agent.SetDestination(_target);
            }
        }
    }

    /// <summary>
    /// Below borne the beam length ramps linearly, then stays full: with borne 0.5, a ratio of 0.25
    /// gives 0.5. A borne of 0 never reaches the division, since the ratio is never negative.
    /// </summary>
    float GrowthFactor(float ratio)
    {
        if (ratio < borne)
        {
            return ratio / borne;
        }
        else
        {
            return 1f;
        }
    }

    protected override void LookAtPlayer()
    {
        Vector3 dir = (m_playerTarget.position + Vector3.up) - transform.position;
        // Flattening keeps the crab turning only around the vertical axis; while a beam is out,
        // the snap below can also tilt it toward the player.
        if (!hydrocanon)
        {
            dir.y = 0;
        }
        float angle = Vector3.SignedAngle(transform.forward, dir, Vector3.up);
        // Snaps when the remaining angle fits in this frame's step; at 60 degrees per second and
        // 60 fps that step is 1 degree.
        if (Mathf.Abs(angle) < rotationSpeed * Time.deltaTime)
        {
            transform.forward = dir;
        }
        else
        {
            transform.Rotate(0, rotationSpeed * Time.deltaTime * Mathf.Sign(angle), 0);
        }
    }

    protected override void Special(Vector3 _target)
    {
        base.Special(_target);

        if (!starthydrocanon)
        {
            m_agent.ResetPath();
            starthydrocanon = true;
            hydroSound.Post(gameObject);
            hydroSize = 0;
            hydrocanonTimer = 0;
            // Parented to the crab so the beam follows its turns.
            hydrocanon = Instantiate(hydrocanon_prefab, starthydroPos.position, transform.rotation, transform);
            animator.SetTrigger("startAttack");
            rotationSpeed = 60;
        }
        else
        {
            hydrocanonTimer += Time.deltaTime;
            if (canGrow)
            {
                // hydroSize advances only while canGrow is set, but hydrocanonTimer advances every
                // call, so the beam still ends three seconds after it started.
                hydroSize += Time.deltaTime;
                // At 1.5 s with borne 0.5, the ratio of 0.5 gives a factor of 1 and a length of 6.
                float zScale = hydrocanonMaxSize * GrowthFactor(hydroSize/hydrocanonMaxTimer);
                Vector3 newScale = new Vector3(hydrocanon.transform.localScale.x, hydrocanon.transform.localScale.y, zScale);
                hydrocanon.transform.localScale = newScale;
            }
            if (hydrocanonTimer > hydrocanonMaxTimer)
            {
                hydroSound.Stop(gameObject);
                Destroy(hydrocanon);
                m_usingSpecial = false;
                m_SpecialAvailable = false;
                starthydrocanon = false;
                rotationSpeed = 60;
                canGrow = true;
            }
        }
    }

    public override void applyDamage(float _amount)
    {
        base.applyDamage(_amount);

        // On death, stops the beam sound and removes any beam still out.
        if (m_hp <= 0)
        {
            deathSound.Post(gameObject);
            if (hydrocanon != null)
            {
                hydroSound.Stop(gameObject);
                Destroy(hydrocanon);
            }
        }
    }
}
