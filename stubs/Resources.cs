// Stand-in for Unity's resources (not Unity): Resources.Load reads src/Resources as copied beside the build, and
// the prefabs the start registers; JsonUtility maps the public fields of [Serializable] classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Stand-in only: registers an asset (such as a prefab) under a Resources path.
        public static void StandInRegister(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (assets.TryGetValue(key, out Object cached) && cached) return cached;
            if (assets.TryGetValue(path, out Object asset) && asset && type.IsInstanceOfType(asset)) return asset;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null) return null;
            Object loaded = Make(file, type);
            if (loaded == null) return null;
            loaded.name = Path.GetFileNameWithoutExtension(file);
            return assets[key] = loaded;
        }

        static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object))
                type = ext switch
                {
                    ".uxml" => typeof(VisualTreeAsset), ".uss" => typeof(StyleSheet), ".json" or ".txt" => typeof(TextAsset),
                    ".rendertexture" => typeof(RenderTexture), ".mat" => typeof(Material), _ => typeof(Texture2D)
                };
            if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file));
            if (type == typeof(VisualTreeAsset)) return VisualTreeAsset.StandInFromFile(file);
            if (type == typeof(StyleSheet)) return StyleSheet.StandInFromFile(file);
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // Other types get a new empty instance and the file's contents are never read, unlike
            // Unity, which imports the image or material.
            return (Object)Activator.CreateInstance(type, true);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties are read and written too, unlike Unity's JsonUtility, which maps
        /// fields only.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }
}
