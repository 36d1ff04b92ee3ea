/*
 * Damages the player while they stay inside this zone, starting after one second, plays a sound,
 * and removes itself after six seconds.
 */
using UnityEngine;

public class BoueZone : MonoBehaviour
{
    [SerializeField] AK.Wwise.Event zoneSound;
    private float zoneDuration;
    private float zoneDamage;
    private float timerDamage;

    private bool canTick;
    //donnée du lvl de crabiboss
    public int level;

    private void Start()
    {
        zoneDuration = 6;
        // Level 1 gives 3 + 1 = 4 and level 2 gives 6, so level must be set before Start runs.
        zoneDamage = 3 + (2 * level - 1);
        timerDamage = 1;
        canTick = false;
        zoneSound.Post(gameObject);
    }

    private void Update()
    {
        timerDamage -= Time.deltaTime;
        zoneDuration -= Time.deltaTime;
        if (timerDamage<0)
        {
            canTick = true;
        }
        if (zoneDuration<0)
        {
            zoneSound.Stop(gameObject);
            Destroy(gameObject);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player") && canTick)
        {
            // Scaled by the step time, so contact drains about zoneDamage per second.
            PlayerStat.Instance.IsHit(zoneDamage * Time.deltaTime);
        }
    }

}
