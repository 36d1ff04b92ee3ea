/*
 * Floating name label for an interactable object. After a 0.1 second delay, Init writes the name
 * of the GameObject holding the parent Interactable into the text, and every frame Update turns
 * the label toward the main camera and fades its CanvasGroup with distance. Update fetches the
 * camera and the group itself when they are missing, so fading can start before Init has run.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InteractableUIPanel : MonoBehaviour
{
    //Variables
    [SerializeField] private float FadingDistance = 10f;
    [SerializeField] private float FadingTreshold = 5f;

    [SerializeField] private TextMeshProUGUI interactableName;
    [SerializeField] private Image FPanel;
    [SerializeField] private Material material;

    private CanvasGroup group;
    private Transform target;
    private bool isHidden = false;

    //Functions
    private void Start()
    {
        Invoke("Init", 0.1f);
    }
    private void Update()
    {
        if (target == null)
        {
            target = Camera.main.transform;
            if (target == null)
            {
                Debug.LogError("target not found");
                return;
            }
        }
        if (group == null)
        {
            group = GetComponent<CanvasGroup>();
            if (group == null)
            {
                Debug.LogError("CanvasGroup not found");
                return;
            }
        }

        transform.LookAt(target);

        float currentDistance = Vector3.Distance(target.position, transform.position);

        // Fully opaque within 10 units by default, hidden beyond 15, and linear in between: at 12
        // units alpha is 1 - (12 - 10) / 5 = 0.6.
        if (currentDistance < FadingDistance)
        {
            isHidden = false;
            group.alpha = 1;
        }
        else if (currentDistance > FadingDistance + FadingTreshold)
        {
            // Skips rewriting alpha while it is already 0.
            if (isHidden) return;

            isHidden = true;
            group.alpha = 0;
        }
        else
        {
            isHidden = false;
            currentDistance -= FadingDistance;
            currentDistance /= (FadingTreshold <= 0 ? 1 : FadingTreshold);
            group.alpha = 1f - currentDistance;
        }

    }
    private void Init()
    {
        target = Camera.main.transform;

        if (target == null)
        {
            Debug.LogError("target not found");
            return;
        }

        Interactable interactable = GetComponentInParent<Interactable>();
        if (interactable == null)
        {
            Debug.LogError("interactable not found");
            return;
        }

        // Uses the name of the GameObject that holds the Interactable component.
        SetInteractableName(interactable.name);

        group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            Debug.LogError("CanvasGroup not found");
            return;
        }

    }
    public void SetInteractableName(string name)
    {
        interactableName.text = name;
    }
}
