using Cinemachine;
using UnityEngine;
/// <summary>
/// Simple example of collider who can destroy them in a delay
/// </summary>
public class ShotBoue : MonoBehaviour
{
    [SerializeField]
    float delay;
    [SerializeField]
    float damage;
    [SerializeField]
    float timerFx;
    [SerializeField]
    GameObject vfxShotPrefab;
    public int level;
    void Start()
    {
        // Adds 2 damage per level above 1; level must be set before Start, right after
        // Instantiate.
        damage += 2 * (level - 1);
        Destroy(gameObject, delay);

    }

    private void OnDestroy()
    {
        // A scene unloading or the game quitting destroys the shot too; no effect then.
        if (!gameObject.scene.isLoaded)
            return;
        // Runs on every destroy, both timeout and hit, so each shot leaves an effect that removes
        // itself after timerFx.
        Destroy(Instantiate(vfxShotPrefab, transform.position, Quaternion.identity), timerFx);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerStat.Instance.IsHit(damage);
            Destroy(gameObject);
        }
    }
}
