using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the scene builders make objects with: plain and UI objects, buttons with their label,
/// texts, blank art and sound, and an inactive holder for a scene's prefabs.
/// </summary>
public static class SceneKit
{
    public static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    /// <summary>A UI object, laid out below its elder siblings (so a pad can navigate between them).</summary>
    public static GameObject Ui(string name, Transform parent)
    {
        GameObject go = Go(name, parent, typeof(RectTransform));
        go.transform.localPosition = new Vector3(0f, -60f * go.transform.GetSiblingIndex(), 0f);
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button with an Image and a child Text holding the label; onClick may be null.</summary>
    public static T Button<T>(string name, Transform parent, UnityAction onClick, string label = null) where T : Button
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        T button = go.AddComponent<T>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        Text(name + "Text", go.transform, label ?? name);
        return button;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
    {
        return Button<Button>(name, parent, onClick, label);
    }

    /// <summary>An inactive root: what is made under it is a prefab, woken only in its copies.</summary>
    public static Transform Prefabs()
    {
        GameObject go = Go("Prefabs");
        go.SetActive(false);
        return go.transform;
    }

    /// <summary>Blank art: a sprite of one unit with nothing drawn.</summary>
    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name, bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)) };
    }

    /// <summary>Blank sound.</summary>
    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// Sets a serialized field by name, also a private or protected [SerializeField] one (of the
    /// type or a base type), as Unity does when it loads a scene file. An unknown or
    /// non-serialized name throws, so a typo shows at once.
    /// </summary>
    public static void Serialized(UnityEngine.Object target, string field, object value)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(field, flags);
            if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no serialized field " + field);
    }
}
