/*
 * Damages the player while they stay in this trigger, at dmg × 2 per second, with dmg raised by 2
 * per parent Crabibi level above 1; while the player is inside, an effect follows them and the
 * parent's canGrow is off.
 */
using UnityEngine;

public class Hydrocanon : MonoBehaviour
{
    [SerializeField] float dmg;
    [SerializeField] GameObject vfxPrefab;

    GameObject go=null;
    void Start()
    {
        dmg += 2*(GetComponentInParent<Crabibi>().getLvl()-1);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Unity compares a destroyed object equal to null, so a new effect spawns on each
            // entry after an exit.
            if(go==null)
            {
                go=Instantiate(vfxPrefab,other.transform.position+Vector3.up,Quaternion.identity,other.transform);
                GetComponentInParent<Crabibi>().canGrow=false;
            }
            
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Destroy(go);
            GetComponentInParent<Crabibi>().canGrow=true;
        }
    }


    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerStat.Instance.IsHit(dmg * Time.deltaTime*2);
        }
    }

    private void OnDestroy() {
        
        if(go!=null)
        {
            Destroy(go);
        }
    }
}
