// The host's helpers for building the scenes in code, the way the editor lays objects out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class SceneKit
{
    /// <summary>
    /// The buttons a player presses for a handler ("Type.Method"), from the tap's arguments (null: none
    /// recorded for them), where the scripts show, hide or disable those buttons. Each scene records its own.
    /// </summary>
    public static readonly Dictionary<string, Func<object[], IEnumerable<GameObject>>> Buttons =
        new Dictionary<string, Func<object[], IEnumerable<GameObject>>>();

    public static void Button(string handler, params GameObject[] buttons) => Buttons[handler] = _ => buttons;

    public static void Button(string handler, Func<object[], IEnumerable<GameObject>> buttons) => Buttons[handler] = buttons;

    /// <summary>An object with these components under parent, at its local origin.</summary>
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var g = new GameObject(name, components);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>A UI object: its transform is a RectTransform, its positions screen pixels.</summary>
    public static GameObject Ui(string name, Transform parent, params Type[] components) =>
        Obj(name, parent, components.Prepend(typeof(RectTransform)).ToArray());

    /// <summary>A UI object that starts closed, as a window does.</summary>
    public static GameObject Window(string name, Transform parent, params Type[] components)
    {
        var g = Ui(name, parent, components);
        g.SetActive(false);
        return g;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, Sprite sprite = null)
    {
        var i = Ui(name, parent, typeof(Image)).GetComponent<Image>();
        i.sprite = sprite;
        return i;
    }

    /// <summary>A blank sprite; the scripts compare sprites by name.</summary>
    public static Sprite Sprite(string name) => new Sprite { name = name };

    /// <summary>An inactive holder: the prefabs under it never run, their copies do.</summary>
    public static Transform PrefabHolder(string name) => Window(name, null).transform;

    /// <summary>An Animator whose clips call these functions on its object, as the clips' events do.</summary>
    public static Animator Animator(GameObject g, params (string clip, string function)[] events)
    {
        var a = g.GetComponent<Animator>() ?? g.AddComponent<Animator>();
        a.runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = events.Select(e =>
            {
                var clip = new AnimationClip { name = e.clip };
                clip.AddEvent(new AnimationEvent { functionName = e.function });
                return clip;
            }).ToArray()
        };
        return a;
    }
}
