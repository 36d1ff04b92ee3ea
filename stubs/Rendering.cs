// Stand-in for Unity's rendering (not Unity): materials hold values by name, cameras, renderers, particles,
// terrain splat maps, screen, cursor and UI parts keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal Renderer owner;

        Material() { }
        public Material(Shader shader) { }
        public Material(Material source) { name = source.name; foreach (var v in source.values) values[v.Key] = v.Value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;

        // Stand-in only: the values set, for the console's `objects`.
        internal string StandInValues() => string.Join(" ", values.Select(v => v.Key + "=" + (v.Value is float f
            ? f.ToString("0.###", CultureInfo.InvariantCulture) : v.Value is Object o ? (o ? o.name : "null") : v.Value?.ToString())));
    }

    public class Renderer : Component
    {
        Material instance;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; } // set by the start, as the scene would
        // Reading it gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (instance == null || instance.owner != this)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    instance.name = (sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)";
                    instance.owner = this;
                }
                return instance;
            }
        }

        // A clone shares the original's material (its own copy, if it had one), as in Unity.
        internal override void OnStandInCloned(Component original)
        {
            var o = (Renderer)original;
            if (o.instance != null && o.instance.owner == o) sharedMaterial = o.instance;
            instance = null;
        }

        // Stand-in only: hidden or not, and the values set on its own material, for the console's `objects`.
        public override string StandInState()
        {
            string values = instance != null && instance.owner == this ? instance.StandInValues() : "";
            string s = (enabled ? "" : "disabled ") + values;
            return s.Length == 0 ? null : s.Trim();
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, SolidColor, Depth, Nothing }

    public class Camera : Behaviour
    {
        float[] cullDistances = new float[32];
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public static Camera main => StandIn.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // A copy each way, as in Unity: the array read must be assigned back.
        public float[] layerCullDistances { get => (float[])cullDistances.Clone(); set => cullDistances = (float[])value.Clone(); }

        // A plain ray from the camera's position through the screen point (Screen size, vertical field of view).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = pos.x / Screen.width * 2f - 1f, y = pos.y / Screen.height * 2f - 1f;
            float aspect = (float)Screen.width / Screen.height;
            Transform t = transform;
            if (orthographic)
                return new Ray(t.position + t.right * (x * orthographicSize * aspect) + t.up * (y * orthographicSize), t.forward);
            float h = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(t.position, t.forward + t.right * (x * h * aspect) + t.up * (y * h));
        }

        public bool TryGetCullingParameters(out Rendering.ScriptableCullingParameters cullingParameters)
        {
            cullingParameters = default;
            return true;
        }

        // Stand-in only: lens, the layers' cull distances set and the fog it renders, for the console's `objects`.
        public override string StandInState() => (orthographic
            ? "orthographicSize=" + orthographicSize.ToString("0.##", CultureInfo.InvariantCulture)
            : "fov=" + fieldOfView.ToString("0.##", CultureInfo.InvariantCulture)) +
            string.Concat(cullDistances.Select((d, i) => d > 0 ? " cull[" + i + "]=" + d.ToString(CultureInfo.InvariantCulture) : "")) +
            (RenderSettings.fog ? " fog=" + RenderSettings.fogDensity.ToString("0.####", CultureInfo.InvariantCulture) : "");
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; }
        public static Color fogColor { get; set; }
        public static Material skybox { get; set; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        bool playing;

        public void Play(bool withChildren = true) => Set(true, withChildren);
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) =>
            Set(false, withChildren);

        void Set(bool value, bool withChildren)
        {
            if (!withChildren) { playing = value; return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = value;
        }

        // Stand-in only: whether it plays, for the console's `objects`.
        public override string StandInState() => playing ? "playing" : null;
    }

    public class TerrainData : Object
    {
        float[,,] splat = new float[0, 0, 0];
        public Vector3 size { get; set; } = Vector3.one;
        public int alphamapWidth => splat.GetLength(1);
        public int alphamapHeight => splat.GetLength(0);
        public int alphamapLayers => splat.GetLength(2);

        // Stand-in only: the splat map the terrain asset would hold, as [z, x, layer] weights.
        public void StandInSetSplat(float[,,] weights) => splat = weights;

        // Weights of each layer over the block, as [z, x, layer]; a texel outside the map reads the nearest edge.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var result = new float[height, width, alphamapLayers];
            if (alphamapWidth == 0 || alphamapHeight == 0) return result;
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    int sx = Math.Clamp(x + i, 0, alphamapWidth - 1), sy = Math.Clamp(y + j, 0, alphamapHeight - 1);
                    for (int l = 0; l < alphamapLayers; l++) result[j, i, l] = splat[sy, sx, l];
                }
            return result;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;

        // Stand-in only: the group's alpha, for the console's `objects`.
        public override string StandInState() => "alpha=" + alpha.ToString("0.##", CultureInfo.InvariantCulture);
    }

    // Stand-in: only the size a UI Image's rect holds; not the object's Transform.
    [Serializable]
    public class RectTransform
    {
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        RectTransform rect = new RectTransform();
        public RectTransform rectTransform => rect;

        // Stand-in only: the bar's width, for the console's `objects`.
        public override string StandInState() => "width=" + rect.sizeDelta.x.ToString("0.##", CultureInfo.InvariantCulture);
    }
}

namespace UnityEngine.Rendering
{
    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;

        // Raised once a frame for each live enabled camera (engine step 9).
        internal static void StandInStep()
        {
            if (beginCameraRendering == null) return;
            foreach (Camera camera in StandIn.Live<Camera>().Where(c => c.enabled).ToList())
                beginCameraRendering?.Invoke(default, camera);
        }
    }

    // Draws nothing.
    public struct ScriptableRenderContext
    {
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) { }
        public CullingResults Cull(ref ScriptableCullingParameters parameters) => default;
        public void SetupCameraProperties(Camera camera) { }
        public void DrawRenderers(CullingResults cullingResults, ref DrawingSettings drawingSettings, ref FilteringSettings filteringSettings) { }
        public void DrawSkybox(Camera camera) { }
        public void Submit() { }
    }

    public class CommandBuffer
    {
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void Release() { }
    }

    public struct ScriptableCullingParameters { }
    public struct CullingResults { }
    public struct ShaderTagId { public ShaderTagId(string name) { } }
    public struct SortingSettings { public SortingSettings(Camera camera) { } }
    public struct DrawingSettings { public DrawingSettings(ShaderTagId shaderPassName, SortingSettings sortingSettings) { } }
    public struct FilteringSettings { public static FilteringSettings defaultValue => default; }
}
