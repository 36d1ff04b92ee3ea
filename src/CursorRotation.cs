using UnityEngine;

/// <summary>
/// Marker that spins by a fixed amount each frame and bobs vertically.
/// </summary>
public class CursorRotation : MonoBehaviour
{
    [SerializeField]float rotateCursorSpeed;
    [SerializeField] private float amplitude = 0.5f;
    [SerializeField] private float frequency = 1f;
    void Update()
    {
        // Rotation is per frame, not per second, so the speed depends on frame rate.
        transform.Rotate(0, rotateCursorSpeed, 0);

        // The sine offset is added to the position each frame, so the real displacement builds up
        // over a cycle rather than staying within amplitude.
        float y = Mathf.Sin(Time.time * frequency) * amplitude;
        transform.position += Vector3.up * y;
    }
}
