/*
 * A trigger volume that sets the world state to onEnter when an object tagged Player enters it and
 * to onExit when it leaves. CheckWarp also reads onEnter to restore the state after play resumes.
 */
using UnityEngine;

public class warpZone : MonoBehaviour
{
    public GameManager.WorldState onEnter;
    public GameManager.WorldState onExit;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            GameManager.SetWorldState(onEnter);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            GameManager.SetWorldState(onExit);
        }
    }
}
