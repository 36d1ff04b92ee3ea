/*
 * Destroys TimeLineStart on every enable after the first one.
 */
using UnityEngine;

public class DestroyTimeLine : MonoBehaviour
{
    [SerializeField] GameObject TimeLineStart;
    bool activation;

    private void OnEnable()
    {
        if (activation)
            Destroy(TimeLineStart);
        activation = true;
    }
}
