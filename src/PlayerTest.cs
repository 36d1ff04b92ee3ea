using UnityEngine;

/// <summary>
/// Basic player for testing the attack and shooting with a Cube. Obsolete
/// </summary>
public class PlayerTest : MonoBehaviour
{
    private float timer;
    private bool isHit;
    void Start()
    {
        timer = 0.5f;
        isHit = false;
    }

    // Update is called once per frame
    void Update()
    {

        if (isHit)
        {
            GetComponent<MeshRenderer>().material.color = Color.red;
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                isHit = false;
                timer = 0.5f;
            }
        }
        else
        {
            GetComponent<MeshRenderer>().material.color = Color.yellow;
        }
    }

    public void IsHit(float _damage)
    {
        isHit = true;
    }
}
