using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level room (example/Level.cs) played as a player would, on a phone unless told otherwise.</summary>
public class LevelTests : Fresh
{
    static GameObject Player { get { return GameObject.Find("Player"); } }
    static PlayerState State { get { return Player.GetComponent<PlayerStateControl>().playerstate; } }
    static Vector3 At { get { return Player.transform.position; } }
    static GameUI UI { get { return Object.FindObjectOfType<GameUI>(); } }
    static bool Shown(string name) { GameObject go = GameObject.Find(name); return go != null && go.activeInHierarchy; }

    static void Load(string level = "level04-1") { Engine.LoadScene(level); Engine.Step(130); }
    static void Press(string button) { Host.Buttons[button].down(); Engine.Step(); }
    static void Release(string button) { Host.Buttons[button].up(); Engine.Step(); }
    static void Hold(string button, int frames) { Host.Buttons[button].down(); Engine.Step(frames); Host.Buttons[button].up(); Engine.Step(); }
    static void Click(string button) { Press(button); Release(button); }
    static void Tap(KeyCode key) { Input.Press(key); Engine.Step(); Input.Release(key); Engine.Step(); }

    /// <summary>Holds A and spins one segment a direction, then lets go of A.</summary>
    static void Spin(params string[] dirs)
    {
        Press("A");
        Engine.Step(2);
        foreach (string d in dirs) { Click(d); Engine.Step(10); }
        Release("A");
        Engine.Step(2);
    }

    [Fact]
    public void BeginPlaysThenRunsAndTheCameraZoomsInOnThePlayer()
    {
        Engine.LoadScene("level04-1");
        Engine.Step();
        Assert.Equal(GameState.begin, GameManager.gamestate);
        Engine.Step();
        Assert.Equal(GameState.running, GameManager.gamestate);
        Camera cam = Camera.main;
        Assert.Equal(6, cam.orthographicSize);
        Engine.Step(180);
        Assert.Equal(3.5f, cam.orthographicSize, 2);
        Hold("right", 200);
        Engine.Step(60);
        Assert.Equal(At.x, cam.transform.position.x, 1);
    }

    [Fact]
    public void WalkingTurnsFallsOffTheLedgeLandsStopsAtAWallAndSleeps()
    {
        Load();
        Hold("left", 20);
        Assert.Equal(1, GameObject.Find("Wolf_2D").transform.localScale.x);
        Hold("right", 70);
        Assert.Equal(-1, GameObject.Find("Wolf_2D").transform.localScale.x);
        Assert.Equal(PlayerState.fly, State);
        Engine.Step(20);
        Assert.Equal(PlayerState.idle, State);
        Assert.Equal(0, At.y);
        Hold("right", 30);
        Hold("left", 90);
        Assert.Equal(2, At.x, 1);
        Engine.Step(8 * 60 + 5);
        Assert.Equal(PlayerState.sleep, State);
        Press("right");
        Engine.Step(10);
        Assert.Equal(PlayerState.move, State);
    }

    [Fact]
    public void WalkingToTheFlagWinsSavesStarsAndShowsThem()
    {
        Load();
        Hold("right", 280);
        Assert.Equal(GameState.crossendpoint, GameManager.gamestate);
        Assert.Equal(2, GameDataManager.Init().GetLvStar("4-0"));
        Assert.Equal(2, GameDataManager.Init().GetPlayerAllStar());
        Assert.Equal(1, GameDataManager.Init().GetCurrentLv(4));
        Engine.Step(200);
        Assert.Null(Player);
        Assert.Equal(GameState.anim, GameManager.gamestate);
        Engine.Step(300);
        Assert.Equal(GameState.end, GameManager.gamestate);
        Assert.Equal(new[] { true, true, false }, UI.win_stars.Select(s => s.activeSelf));
        Assert.True(Shown("WinNext"));
    }
}
