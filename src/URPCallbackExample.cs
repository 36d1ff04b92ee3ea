using UnityEngine;
using UnityEngine.Rendering;

public class URPCallbackExample : MonoBehaviour
{
    [SerializeField]
    private Shader shader;

    void OnEnable()
    {
        RenderPipelineManager.beginCameraRendering += OnRender;
    }

    void OnDisable()
    {
        RenderPipelineManager.beginCameraRendering -= OnRender;
    }

    /// <summary>
    /// Runs for every camera each frame before that camera renders.
    /// </summary>
    void OnRender(ScriptableRenderContext context, Camera camera)
    {
        Debug.Log("OnRenderer");

        // Setup the camera backgound by clear colour and skybox
        CommandBuffer buffer = new CommandBuffer();
        // Clears depth and colour to black, so earlier content in the target is discarded.
        buffer.ClearRenderTarget(/* RT Clear Defaults */ true, true, Color.black);
        context.ExecuteCommandBuffer(buffer);
        buffer.Release();

        // Setup culling
        if (!camera.TryGetCullingParameters(out var cullingParameters))
            return;
        var cullingResults = context.Cull(ref cullingParameters);

        // Setup Camera Properties and View-Projection Matrix ( + also adds _WorldSpaceCameraPose and Screen params)
        context.SetupCameraProperties(camera);

        // Setup DrawSettings and FilterSettings
        ShaderTagId m_ShaderTagId = new ShaderTagId("Always"); // For more customizibility write your own shader pass
        // Only shader passes tagged LightMode "Always" are drawn by this pass.
        SortingSettings sortingSettings = new SortingSettings(camera);
        DrawingSettings drawingSettings = new DrawingSettings(m_ShaderTagId, sortingSettings);
        // The default filter accepts every render queue and layer.
        FilteringSettings filteringSettings = FilteringSettings.defaultValue;

        // Draw Opaques
        context.DrawRenderers(cullingResults, ref drawingSettings, ref filteringSettings);

        // Draw Skybox
        if (camera.clearFlags == CameraClearFlags.Skybox && RenderSettings.skybox != null)
        {
            // The skybox is drawn after the geometry, so depth testing keeps it behind what was
            // drawn.
            context.DrawSkybox(camera);
        }

        // Submit the context so the queued graphics commands are visible by the rendering pipeline
        context.Submit();
    }
}
