using System.Collections;
using UnityEngine;

/// <summary>
/// Base of everything the player can use with the interact key. While the player stands in its
/// trigger the scene's interaction panel is anchored over it, and leaving runs OffTrigger.
/// </summary>
public class Interactable : MonoBehaviour
{
    private InteractionPanel interactionPanel;

    protected virtual void Start()
    {
        // Scenes without an InteractionPanel keep this null, and the anchoring is skipped.
        interactionPanel = FindObjectOfType<InteractionPanel>();
    }

    /// <summary>
    /// Started by the player's interact key; subclasses run their own action here.
    /// </summary>
    public virtual IEnumerator OnTrigger()
    {
        yield break;
    }

    /// <summary>
    /// Started when the player leaves the trigger.
    /// </summary>
    public virtual IEnumerator OffTrigger()
    {
        yield break;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && interactionPanel != null)
            interactionPanel.SetAnchor(transform);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        if (interactionPanel != null)
            interactionPanel.UnsetAnchor();
        StartCoroutine(OffTrigger());
    }
}
