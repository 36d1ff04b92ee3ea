/*
 * Serializable grass record of position, normal, two-part length and color vector.
 */
using System;
using UnityEngine;

[Serializable]
public struct GrassData {
    public Vector3 position;
    public Vector3 normal;
    public Vector2 length;
    public Vector3 color;
}
