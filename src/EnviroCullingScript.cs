/*
 * At start, sets how far the main camera renders objects on one chosen layer; if the index exceeds
 * the camera's layer array, it logs an error and changes nothing.
 */
using UnityEngine;

public class EnviroCullingScript : MonoBehaviour
{
    public int layer = 10;
    public float distance = 200;

    void Start()
    {
        float[] layerCullDistances = Camera.main.layerCullDistances;
        if (this.layer >= layerCullDistances.Length)
        {
            Debug.LogError("Layer index out of range");
            return;
        }
        layerCullDistances[layer] = this.distance;
        // The property returns a copy, so the edited array takes effect only once it is assigned
        // back.
        Camera.main.layerCullDistances = layerCullDistances;
    }
}
