/*
 * Runs a stationary enemy that wakes when the player comes within detectionradius, turns to face
 * them and cycles between shooting and an invincible phase driven by animator triggers. Timers in
 * Update fire the "attack" and "invincible" triggers, while the public StartAnimShoot and
 * setInvincibleEvent fire the shots and set the invincible flag. Damage flashes the emission and
 * updates the health bar. At zero health the enemy plays a _TimeRatio ramp, grants 50 experience
 * and raises death events before the object is disabled.
 */
using UnityEngine;

public class Palourde : MonoBehaviour, IDamageable
{
    private bool isInvincible;
    private float isinvincibleTimer;
    private float isinvincibleTimerMax;

    private float shootTimer;
    private float shootTimerMax;

    Transform m_player;
    [SerializeField]
    GameObject m_shotPrefab;
    [SerializeField]
    float m_shotDispersion = 20;

    [HideInInspector]
    public float m_hp;
    /// <summary>
    /// Seconds until the next attack trigger; refilled to 2 by CooldownShoot and by resetShoot.
    /// </summary>
    float timerCooldown;
    float timerCooldownMax;
    // flip pour savoir si on atttaque
    bool isActive;
    [SerializeField]
    float detectionradius;
    /// <summary>
    /// Time spent with the player outside detectionradius while active; it is refilled only when
    /// the enemy goes idle, so 3 s outside in total, even across several exits, deactivates it.
    /// </summary>
    float m_timerChase;
    float m_timerChaseMax;

    Animator m_animator;

    bool isHit;
    [SerializeField]
    SkinnedMeshRenderer mesh;

    [SerializeField]
    Color onHitColor = Color.white;
    [SerializeField]
    public int m_level;
    float timerHit;

    [SerializeField]
    AK.Wwise.Event bubbleSound;

    [SerializeField]
    AK.Wwise.Event hitSound;
    [SerializeField]
    AK.Wwise.Event deathSound;

    /// <summary>
    /// Keeps the hit sound to one post per flash, even when new hits restart the timer.
    /// </summary>
    bool isSound;
    

    bool isDead;

    [SerializeField]
    ParticleSystem vfxDeath;

    [SerializeField]
    GameObject vfxLootPrefab;
    void Start()
    {
        m_player = FindObjectOfType<PlayerController>().transform;
        // With a maximum of 0, resetInvincible clears isInvincible on the first active Update
        // after setInvincibleEvent.
        isinvincibleTimerMax = 0f;
        isinvincibleTimer = isinvincibleTimerMax;
        shootTimerMax = 4f;
        shootTimer = shootTimerMax;
        // Health grows by 5 per level: level 1 gives 20, level 3 gives 30.
        m_hp = 20 + 5 * (m_level-1);
        timerCooldownMax = 2;
        timerCooldown = timerCooldownMax;
        isActive = false;
        m_timerChaseMax = 3;
        m_timerChase = m_timerChaseMax;

        m_animator = GetComponent<Animator>();
        timerHit = 0;
        isDead = false;
        // mesh.material gives this renderer its own material copy, so _TimeRatio and the hit
        // emission change only this enemy.
        mesh.material.SetFloat("_TimeRatio", 0f);

    }

    void Update()
    {
        // The flash runs before the death check so it can finish fading after death.
        IsHit();

        if (!isDead)
        {
            CheckPlayer();
            m_animator.SetBool("isActive", isActive);
            m_animator.SetBool("isInvincible", isInvincible);
            if (isActive)
            {
                Vector3 dir = m_player.position - transform.position;
                Quaternion rotDir = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z));
                transform.rotation = rotDir;
                // The shooting timers pause while invincible.
                if (isInvincible)
                {
                    resetInvincible();
                }
                else
                {
                    // resetShoot runs first: when both timers expire in the same frame it refills
                    // timerCooldown, so CooldownShoot fires no attack that frame and the next
                    // comes 2 s later.
                    resetShoot();
                    CooldownShoot();
                }

                
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, detectionradius);
    }
    private void CheckPlayer()
    {
        float distance = (m_player.position - transform.position).magnitude;
        if (!isActive)
        {
            if (distance <= detectionradius)
            {
                isActive = true;
            }
        }
        else
        {
            if (distance >= detectionradius)
            {
                m_timerChase -= Time.deltaTime;
                if(m_timerChase <= 0)
                {
                    isActive = false;
                    m_timerChase = m_timerChaseMax;
                }
            }
        }
    }
    public void setInvincibleEvent()
    {
        isInvincible = true;
    }
    public void StartAnimShoot()
    {
        bubbleSound.Post(gameObject);
        // The direction includes the height difference before normalising; it is then scaled to
        // speed 8 and given 3 units per second of upward velocity.
        Vector3 directionToPlayer = (m_player.position - transform.position);

        directionToPlayer.Normalize();

        directionToPlayer *= 8;

        directionToPlayer += (Vector3.up * 3);

        Vector3 initialPosition = transform.position + Vector3.up;
        GameObject shot01 = Instantiate(m_shotPrefab, initialPosition, Quaternion.identity);
        GameObject shot02 = Instantiate(m_shotPrefab, initialPosition, Quaternion.identity);
        GameObject shot03 = Instantiate(m_shotPrefab, initialPosition, Quaternion.identity);

        shot01.GetComponent<Rigidbody>().velocity = directionToPlayer;
        // The side shots use the same velocity turned by m_shotDispersion (20 degrees by default)
        // left and right around the world Y axis.
        shot02.GetComponent<Rigidbody>().velocity = Quaternion.Euler(0f, m_shotDispersion, 0f) * directionToPlayer;
        shot03.GetComponent<Rigidbody>().velocity = Quaternion.Euler(0f, -m_shotDispersion, 0f) * directionToPlayer;
    }

    private void CooldownShoot()
    {
        
        timerCooldown -= Time.deltaTime;
        if (timerCooldown <= 0)
        {
            m_animator.SetTrigger("attack");
            timerCooldown = timerCooldownMax;
        }
    }

    private void resetShoot()
    {
        shootTimer -= Time.deltaTime;
        if(shootTimer <= 0)
        {
            shootTimer = shootTimerMax;
            m_animator.SetTrigger("invincible");
            timerCooldown = timerCooldownMax;
        }
    }

    private void resetInvincible()
    {
        isinvincibleTimer -= Time.deltaTime;
        if (isinvincibleTimer <= 0)
        {
            isInvincible = false;
            isinvincibleTimer = isinvincibleTimerMax;
        }
    }

    private void IsHit()
    {
        if (isHit)
        {
            if(!isSound)
            {
                isSound = true;
                hitSound.Post(gameObject);
            }
            timerHit += Time.deltaTime;

            // t goes from 0 to 1 over 0.5 s and the emission fades with 1 - t², so at 0.25 s it is
            // still at 75 percent of onHitColor.
            float t = timerHit / 0.5f;
            Color modifiedColor = onHitColor * (1 - t * t);
            mesh.material.SetColor("_Emission", modifiedColor);
            if (timerHit > 0.5f)
            
            {
                isHit = false;
                isSound = false;
                mesh.material.SetColor("_Emission", Color.black);
            }
        }
    }

    public void applyDamage(float _amount)
    {
        // Hits are ignored while invincible or dead, so the death steps run only once.
        if (!isInvincible)
        {
            if (!isDead)
            {
                isHit = true;
                timerHit = 0;
                m_hp -= _amount;

                EnemyHealthBar.UpdateHealthBar(this);
                if (m_hp <= 0)
                {
                    isDead = true;
                    StartCoroutine(Death());
                    deathSound.Post(gameObject);
                    vfxDeath.Play(true);
                    Instantiate(vfxLootPrefab, transform.position, Quaternion.identity);
                    PlayerStat.Instance.TakeExp(50);

                    EventManager.TriggerEvent("RemoveFromTargetGroupe");

                    EventManager.TriggerEvent("OnDeathEnemy", new ParamList { { "Enemy", this } });
                }

            }

        }
    }

    private System.Collections.IEnumerator Death()
    {
        float timer = 0f;
        float duration = 2f;


        // _TimeRatio ramps from 0 toward 1 over 2 s, one step per frame; 1 s in it is 0.5.
        while (timer < duration)
        {
            float t = timer / duration;

            mesh.material.SetFloat("_TimeRatio", t);

            timer += Time.deltaTime;
            yield return null;
        }

        // Correction finale pour s'assurer que _TimeRatio est exactement à 1 à la fin
        mesh.material.SetFloat("_TimeRatio", 1f);

        gameObject.SetActive(false);
        // Claim still runs after deactivation because the coroutine only stops at its next yield,
        // and none is left.
        GetComponent<RewardList>()?.Claim();
    }
}
