/*
 * Blinks this object's mesh material, in edit mode too: each frame it lazily fetches the material
 * and mask texture, then sets a pulsing ratio.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BloomFX1 : MonoBehaviour
{
    public Shader FXShaderMask;

    private Material FXMaterialMask = null;
    private Texture blinkMask;

    void CreateMaterials()
    {
        if (FXMaterialMask == null)
        {
            FXMaterialMask = GetComponent<MeshRenderer>().material;

            blinkMask = Resources.Load<Texture>("Textures/BlinkMask");

            if (blinkMask == null)
            {
                Debug.LogError("Mask Not Load");
            }
        }
    }

    void Update()
    {
        CreateMaterials();

        // PingPong swings from 0 to 0.5 and back each second, so at 0.7 s it gives 0.3.
        FXMaterialMask.SetFloat("blinkRatio", Mathf.PingPong(Time.time, 0.5f));
        FXMaterialMask.SetTexture("_BlinkMask", blinkMask);
    }
}
