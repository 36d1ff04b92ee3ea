/*
 * Posts a Wwise event on this object at start and stops it on destroy, so the sound lasts as long
 * as the object.
 */
using System.Security.Cryptography;
using UnityEngine;

public class PortalSound : MonoBehaviour
{
    [SerializeField] private AK.Wwise.Event portalSound;
    void Start()
    {
        portalSound.Post(this.gameObject);
    }
    private void OnDestroy()
    {
        portalSound.Stop(this.gameObject);
    }
}
