using UnityEngine;

/// <summary>
/// Marks the child of an enemy that the lock-on camera aims at.
/// </summary>
public class TargetFocus : MonoBehaviour
{
}
