// Small builders for the host's scenes and prefabs: UI objects and blank art, as the inspector would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class UiKit
{
    private static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();

    static UiKit()
    {
        EngineDriver.OnReset += sPrefabs.Clear;
    }

    /// <summary>
    /// The prefab of that name, built once per engine reset.
    /// </summary>
    public static GameObject Cached(string name, Func<GameObject> build)
    {
        GameObject prefab;
        if (!sPrefabs.TryGetValue(name, out prefab) || prefab == null)
        {
            prefab = EngineDriver.MakePrefab(build());
            sPrefabs[name] = prefab;
        }
        return prefab;
    }

    /// <summary>
    /// A root object built inactive, so its scripts wake only once the builder has set their fields.
    /// </summary>
    public static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// A UI object (RectTransform) under parent.
    /// </summary>
    public static GameObject Rect(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        Text label = Rect(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Picture(string name, Transform parent)
    {
        Image image = Rect(name, parent).AddComponent<Image>();
        image.sprite = BlankSprite(name);
        return image;
    }

    public static Button Button(string name, Transform parent)
    {
        Button button = Rect(name, parent).AddComponent<Button>();
        Rect("Image", button.transform).AddComponent<Image>();
        return button;
    }

    public static Sprite BlankSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    public static AudioClip BlankClip(string name, float seconds)
    {
        return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * 44100)), 1, 44100, false);
    }

    public static AudioMixer Mixer
    {
        get { return Resources.Load("Main") as AudioMixer; }
    }

    /// <summary>
    /// The mixer group whose path ends with name ("Music", "FX").
    /// </summary>
    public static AudioMixerGroup Group(string name)
    {
        foreach (AudioMixerGroup group in Mixer.FindMatchingGroups(name))
        {
            if (group.name == name)
            {
                return group;
            }
        }
        return null;
    }
}
