/*
 * Keeps a Wwise event playing on this object for its lifetime, posting it at start and stopping it
 * when the object is destroyed.
 */
using System.Security.Cryptography;
using UnityEngine;

public class FontaineSound : MonoBehaviour
{
    [SerializeField] private AK.Wwise.Event fontaineSound;

    void Start()
    {
        fontaineSound.Post(this.gameObject);
    }
    private void OnDestroy()
    {
        fontaineSound.Stop(this.gameObject);
    }
}
