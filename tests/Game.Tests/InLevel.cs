using UnityEngine;

/// <summary>A level room of the example, played with its touch buttons as a player would.</summary>
public abstract class InLevel : Fresh
{
    protected static GameObject Player { get { return GameObject.Find("Player"); } }
    protected static PlayerState State { get { return Player.GetComponent<PlayerStateControl>().playerstate; } }
    protected static Vector3 At { get { return Player.transform.position; } }
    protected static PlayerData Data { get { return Player.GetComponent<PlayerData>(); } }
    protected static bool Shown(string name) { GameObject go = GameObject.Find(name); return go != null && go.activeInHierarchy; }

    /// <summary>Loads a level and plays past its begin.</summary>
    protected static void Load(string level = "level04-1") { Engine.LoadScene(level); Engine.Step(130); }
    protected static void Press(string button) { Host.Buttons[button].down(); Engine.Step(); }
    protected static void Release(string button) { Host.Buttons[button].up(); Engine.Step(); }
    protected static void Click(string button) { Press(button); Release(button); }
    protected static void Walk(string button, int frames) { Host.Buttons[button].down(); Engine.Step(frames); Host.Buttons[button].up(); Engine.Step(); }

    /// <summary>Holds A (spin mode) and spins one segment each direction; lets go of A unless told.</summary>
    protected static void Spin(bool letGo, params string[] dirs)
    {
        Press("A");
        Engine.Step(2);
        foreach (string d in dirs) { Click(d); Engine.Step(10); }
        if (letGo) { Release("A"); Engine.Step(2); }
    }
}
