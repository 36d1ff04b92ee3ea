using UnityEngine;

/// <summary>
/// Marker that spins by a fixed amount each frame and bobs vertically.
/// </summary>
public class CursorRotation : MonoBehaviour
{
    [SerializeField]float rotateCursorSpeed;
    [SerializeField] private float amplitude = 0.5f;
    [SerializeField] private float frequency = 1f;
    private float lastOffset;
    void Update()
    {
        // Rotation is per frame, not per second, so the speed depends on frame rate.
        transform.Rotate(0, rotateCursorSpeed, 0);

        // Only the change of the sine offset since the last frame is applied, so the marker stays
        // within amplitude of its height.
        float y = Mathf.Sin(Time.time * frequency) * amplitude;
        transform.position += Vector3.up * (y - lastOffset);
        lastOffset = y;
    }
}
