using UnityEngine;

// What a scene file would hold: objects with names, tags, layers, positions, components and serialised fields.
public static class Build
{
    public static GameObject Obj(string name, Vector3 position = default, Transform parent = null, string tag = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        if (tag != null) go.tag = tag;
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    // Adds a component and sets its serialised fields from name and value pairs.
    public static T Add<T>(this GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) StandIn.SetField(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    public static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
}
