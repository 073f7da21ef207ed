// Scene and prefab building helpers: objects, UI elements, and blank placeholders for the
// serialized fields a builder leaves empty (named after the field, of the field's type; a field
// whose name matches an object already in the scene gets that object).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        return Obj(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return (T)Add(typeof(T), name, parent);
    }

    /// <summary>A new object carrying a component of the type (a UI one gets a RectTransform).</summary>
    static Component Add(Type type, string name, Transform parent)
    {
        bool ui = type.Namespace == "UnityEngine.UI" || type == typeof(RectTransform);
        var go = ui ? Ui(name, parent) : Obj(name, parent);
        return type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, string label = null)
    {
        var b = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (label != null) Text("Text", b.transform, label);
        return b;
    }

    /// <summary>The objects a lookup by name may match: the prefab being built, or the scene's.</summary>
    static IEnumerable<GameObject> Scope(GameObject prefabRoot)
    {
        if (prefabRoot != null) return prefabRoot.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject);
        return Engine.LiveObjects().Where(g => g.sceneName == Engine.ActiveScene);
    }

    /// <summary>Fields an inspector shows. References to game scripts are left to the builders:
    /// the scripts read null there as "none" (a shot's _AI, say).</summary>
    static bool IsSerialized(FieldInfo f)
    {
        if (f.IsStatic || f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || f.GetCustomAttribute<HideInInspector>() != null) return false;
        if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(UserData).Assembly) return false;
        return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
    }

    /// <summary>Fills every empty serialized field of a game script with a placeholder under 'under'.</summary>
    public static void Fill(object target, Transform under, GameObject prefabRoot = null)
    {
        for (var t = target.GetType(); t != null && t.Assembly == target.GetType().Assembly && t.Namespace != "UnityEngine"; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!IsSerialized(f)) continue;
                var value = f.GetValue(target);
                if (value is UnityEngine.Object o && o) continue;
                if (value == null && f.FieldType == typeof(string)) f.SetValue(target, string.Empty);
                else if (value == null && f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(f.FieldType));
                else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(target, Placeholder(f.FieldType, f.Name, under, prefabRoot));
                }
                else if (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()) && value is Array a)
                {
                    for (int i = 0; i < a.Length; i++)
                        if (!(a.GetValue(i) is UnityEngine.Object e && e)) a.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name + i, under, prefabRoot), i);
                }
                else if (f.FieldType.IsClass && f.FieldType.GetCustomAttribute<SerializableAttribute>() != null && f.FieldType.Assembly == target.GetType().Assembly)
                {
                    if (value == null) { value = Activator.CreateInstance(f.FieldType); f.SetValue(target, value); }
                    var holder = Find(f.Name, prefabRoot) ?? Obj(f.Name, under);
                    Fill(value, holder.transform, prefabRoot);
                }
            }
        }
    }

    /// <summary>Fills every game script of the scene just built (or of a prefab).</summary>
    public static void FillAll(GameObject prefabRoot = null)
    {
        foreach (var go in Scope(prefabRoot).ToList())
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (mb.GetType().Assembly == typeof(UserData).Assembly) Fill(mb, mb.transform, prefabRoot);
    }

    static GameObject Find(string name, GameObject prefabRoot)
    {
        return Scope(prefabRoot).FirstOrDefault(g => g.name == name);
    }

    public static UnityEngine.Object Placeholder(Type type, string name, Transform under, GameObject prefabRoot = null)
    {
        if (typeof(GameObject) == type) return Find(name, prefabRoot) ?? Obj(name, under);
        if (typeof(Component).IsAssignableFrom(type))
        {
            var existing = Scope(prefabRoot).Where(g => g.name == name).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
            return existing ?? Add(type, name, under);
        }
        var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
        asset.name = name;
        return asset;
    }
}
