using UnityEngine;

/// <summary>
/// Projectile of the fireball and slash spells: flies along its forward, damages the first
/// IDamageable it touches once and is destroyed, or is destroyed when its lifetime runs out.
/// </summary>
public class FireBalls : MonoBehaviour
{
    /// <summary>
    /// Set by PlayerSpell right after spawning.
    /// </summary>
    public float damage;

    [SerializeField] private float speed = 20f;
    [SerializeField] private float lifeTime = 3f;

    private bool hasHit;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    private void Update()
    {
        transform.position += transform.forward * speed * Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The player has no IDamageable, so the projectile flies out of its caster untouched.
        IDamageable target = other.GetComponentInParent<IDamageable>();
        if (hasHit || target == null)
            return;

        // Several contacts can arrive in one step, and Destroy waits for the end of the frame.
        hasHit = true;
        target.applyDamage(damage);
        Destroy(gameObject);
    }
}
