// The host's part that Unity plays for the game: it registers the scenes, the prefabs and the art
// that the scripts load, and the buttons each scene wires to the scripts' methods. The game's real
// scenes, prefabs and art can't be had: each scene is built in code here, with blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Host
{
    /// <summary>The buttons of the loaded scene: name -> (press, release).</summary>
    public static Dictionary<string, (Action down, Action up)> Buttons = new Dictionary<string, (Action, Action)>();
    /// <summary>The loaded scene's pointer-down handler for what the mouse presses at a screen point, or null.</summary>
    public static Action<Vector3> Pointer;

    static bool ready;

    /// <summary>Registers every scene and asset once; Engine.Reset keeps them.</summary>
    public static void Setup()
    {
        if (ready) return;
        ready = true;
        Engine.SceneFallback = name => name != null && name.StartsWith("level") ? () => { Buttons.Clear(); Pointer = null; BuildLevel(name); } : null;
        RegisterMenus();
        RegisterAssets();
    }

    static void Scene(string name, int index, Action build)
    {
        Engine.RegisterScene(name, index, () => { Buttons.Clear(); Pointer = null; build(); });
    }

    /// <summary>A button the scene wires to a method: press and release.</summary>
    static void Button(string name, Action down, Action up = null) { Buttons[name] = (down ?? (() => { }), up ?? (() => { })); }

    /// <summary>A new object, under parent when one is given, at its local position.</summary>
    public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, int layer = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        go.layer = layer;
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    /// <summary>A blank placeholder for art that can't be had.</summary>
    public static Sprite Blank(string name = "blank") { return new Sprite { name = name }; }
}
