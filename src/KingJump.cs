/*
 * A ground zone that widens by 1 unit per second on x and z while waiting to tick and removes
 * itself after 3 s. It deals 50 damage at most once per second, first after 1.5 s, so it can hit
 * at most twice.
 */
using UnityEngine;

public class KingJump : MonoBehaviour
{  
    private float zoneDuration;
    private float zoneDamage;
    private float timerDamage;
    private bool canTick;

    private void Start()
    {
        zoneDuration=3f;
        zoneDamage=50;
        timerDamage=1.5f;
        canTick=false;
    }

    private void Update()
    {
        timerDamage-=Time.deltaTime;
        zoneDuration-=Time.deltaTime;

        if(timerDamage<0)
        {
            canTick=true;
        }
        else
        {
            transform.localScale += new Vector3(Time.deltaTime,0,Time.deltaTime);
        }

        if(zoneDuration<0)
        {
            Destroy (gameObject);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player") && canTick)
        {
            PlayerStat.Instance.IsHit(zoneDamage);
            canTick=false;
            timerDamage = 1f;
        }
    }
}
