using UnityEngine;

/// <summary>
/// A simple rock with collision to break on at an other layer than player  
/// </summary>
public class Rock : MonoBehaviour
{
    [SerializeField]
    private GameObject vfxUrsin;
    [SerializeField]
    private AK.Wwise.Event rockBoss;
    void Start()
    {
        rockBoss.Post(gameObject);
    }

    /// <summary>
    /// Layer 6 is the only layer the rock does not break on.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.layer != 6)
        {
            rockBoss.Stop(gameObject);
            Destroy(gameObject);
        }

        // Runs even after Destroy above, since Destroy takes effect at the end of the frame, so
        // the player is still hit.
        if (collision.gameObject.CompareTag("Player"))
        {
            Instantiate(vfxUrsin, this.transform.position, Quaternion.identity);
            PlayerStat.Instance.IsHit(10);
            
            

        }
    }


}
