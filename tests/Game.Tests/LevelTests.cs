/*
 * Drives level scenes frame by frame through the InLevel helpers and checks the game's state after
 * each input: GameManager's static gamestate and wool budget, the player's state and position,
 * stars saved through GameDataManager, and which UI objects are shown. Most tests call Load first,
 * so they begin after the level's opening, and many call Land so the player stands on the floor at
 * (2, 0) before spinning. Spun segments sit one unit apart, which the exact positions rely on. The
 * frame counts passed to Walk and Engine.Step are the timing each assertion depends on, so
 * changing movement speed or animation lengths moves them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level room (example/Level.cs) played as a player would, on a phone unless told otherwise:
/// the plain room level04-1: the start ledge at x -2.5..1.5 over a pit, the floor below it to the right, the flag at x 14.</summary>
public class LevelTests : InLevel
{
    /// <summary>
    /// Reads the x of each spun segment in chain order. From the player at x 2, spinning right
    /// twice gives { 3, 4 }.
    /// </summary>
    static float[] Wools { get { return Data.wools.Select(w => w.woolobj.transform.position.x).ToArray(); } }
    static GameManager Manager { get { return Object.FindObjectOfType<GameManager>(); } }
    /// <summary>
    /// The manager's bgm source, whose volume and clip the pause and ending tests read.
    /// </summary>
    static AudioSource Music { get { return Manager.bgm; } }

    /// <summary>Off the ledge onto the floor: the player stands at (2, 0).</summary>
    static void Land() { Walk("right", 45); Engine.Step(30); }

    [Fact]
    public void BeginPlaysThenRunsAndTheCameraZoomsInOnThePlayer()
    {
        // Loads without Load, so the single frame of GameState.begin can be seen before running
        // starts on the next step.
        Engine.LoadScene("level04-1");
        Engine.Step();
        Assert.Equal(GameState.begin, GameManager.gamestate);
        Engine.Step();
        Assert.Equal(GameState.running, GameManager.gamestate);
        Camera cam = Camera.main;
        // The camera starts at size 6 and has zoomed to 3.5 by the end of the opening. After a
        // long walk right, its x matches the player's to one decimal.
        Assert.Equal(6, cam.orthographicSize);
        Engine.Step(45);
        Assert.True(Shown("startfx"));
        Engine.Step(135);
        Assert.Null(GameObject.Find("startfx"));
        Assert.Null(GameObject.Find("Loading"));
        Assert.Equal(3.5f, cam.orthographicSize, 2);
        Walk("right", 200);
        Engine.Step(60);
        Assert.Equal(At.x, cam.transform.position.x, 1);
    }

    [Fact]
    public void PauseStopsThePlayerAndDucksTheMusicUntilReplay()
    {
        Load();
        Walk("right", 45);
        Assert.Equal(PlayerState.fly, State);
        // Stopping mid-fall ducks the music from 0.8 to 0.1 and freezes the player: 40 frames of
        // held right leave At unchanged.
        Click("stop");
        Assert.Equal(GameState.stop, GameManager.gamestate);
        Assert.Equal(0.1f, Music.volume);
        Vector3 paused = At;
        Walk("right", 40);
        Assert.Equal(paused, At);
        Assert.True(Shown("StopMenu") && Shown("StopReplay"));
        Assert.Equal(Vector3.zero, GameObject.Find("PausePaper").transform.localPosition);

        Click("replay");
        Assert.Equal(GameState.running, GameManager.gamestate);
        Assert.Equal(0.8f, Music.volume);
        // After replay the fall resumes, and the player lands idle at y 0 within 30 frames. The
        // stop menu is hidden 30 frames later.
        Engine.Step(30);
        Assert.Equal(PlayerState.idle, State);
        Assert.Equal(0, At.y);
        Engine.Step(30);
        Assert.False(Shown("StopMenu"));

        // The Escape key pauses the game, as the stop button does.
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Input.Release(KeyCode.Escape);
        Assert.Equal(GameState.stop, GameManager.gamestate);
    }

    [Fact]
    public void RestartReloadsTheStageAndMenuGoesBackToTheStageSelect()
    {
        Load("level04-2");
        Land();
        Click("stop");
        Engine.Step(40);
        // Restart reloads the same scene, level04-2, with the player back at (0, 1, 0). Menu then
        // opens the stage select with ChooseMenu.lv set to chapter 4.
        Click("restart");
        Assert.Equal("level04-2", Application.loadedLevelName);
        Assert.Equal(new Vector3(0, 1, 0), At);
        Engine.Step(130);
        Click("stop");
        Engine.Step(40);
        Click("menu");
        Assert.Equal("ChooseScene", Application.loadedLevelName);
        Assert.Equal(4, ChooseMenu.lv);
    }

    [Fact]
    public void FallingIntoThePitLosesAndShowsTheLosePanel()
    {
        Load();
        Walk("left", 80);
        Engine.Step(100);
        Assert.Equal(PlayerState.dead, State);
        Assert.Equal(GameState.end, GameManager.gamestate);
        Assert.Equal("fail", Music.clip.name);
        Engine.Step(150);
        Assert.True(Shown("LoseGameOver") && Shown("LoseMenu") && Shown("LoseReplay"));
        Assert.False(Shown("WinUI"));
        // A loss saves no stars for the level. The save key for level04-1 is "4-0": chapter 4,
        // stage index 0.
        Assert.Equal(0, GameDataManager.Init().GetLvStar("4-0"));
    }

    [Fact]
    public void WalkingToTheFlagWinsSavesStarsAndShowsThem()
    {
        Load();
        // 290 frames of walking right from the start reach the flag at x 14. Crossing it saves 2
        // stars, one for the win and one for staying in budget, with no gold wool. It also moves
        // the chapter's furthest stage from 0 to 1.
        Walk("right", 290);
        Assert.Equal(PlayerState.anim, State);
        Assert.Equal(GameState.crossendpoint, GameManager.gamestate);
        Assert.Equal(2, GameDataManager.Init().GetLvStar("4-0"));
        Assert.Equal(2, GameDataManager.Init().GetPlayerAllStar());
        Assert.Equal(1, GameDataManager.Init().GetCurrentLv(4));
        // The player is removed 150 frames after the crossing while the end animation plays. 300
        // frames later the game ends with the win music and two of the three win stars lit.
        Engine.Step(150);
        Assert.Null(Player);
        Assert.Equal(GameState.anim, GameManager.gamestate);
        Engine.Step(300);
        Assert.Equal(GameState.end, GameManager.gamestate);
        Assert.Equal("win", Music.clip.name);
        Assert.Equal(new[] { true, true, false }, Object.FindObjectOfType<GameUI>().win_stars.Select(s => s.activeSelf));
        Assert.True(Shown("WinNext") && Shown("WinMenu") && Shown("WinReplay"));
    }

    [Fact]
    public void SkipShowsTheWinPanelAtOnceAndOnlyOnce()
    {
        Load();
        Walk("right", 290);
        // Skip ends the game at once. After 600 more frames the win panel's Animator has received
        // "showin" exactly once, so the normal ending does not show the panel again.
        Click("skip");
        Assert.Equal(GameState.end, GameManager.gamestate);
        Engine.Step(600);
        Assert.Null(Player);
        Assert.Equal(GameState.end, GameManager.gamestate);
        Assert.Equal(new[] { "showin" }, GameObject.Find("WinUIBk").GetComponent<Animator>().triggers);
    }

    [Fact]
    public void WalkingTurnsFallsOffTheLedgeLandsStopsAtAWallAndSleeps()
    {
        Load();
        Walk("left", 20);
        // The sprite's x scale is 1 while facing left and -1 while facing right.
        Assert.Equal(1, GameObject.Find("Wolf_2D").transform.localScale.x);
        Walk("right", 70);
        Assert.Equal(-1, GameObject.Find("Wolf_2D").transform.localScale.x);
        // 70 frames of walking right carry the player off the ledge end at x 1.5. It is flying and
        // lands on the floor at y 0 within 20 frames.
        Assert.Equal(PlayerState.fly, State);
        Engine.Step(20);
        Assert.Equal(PlayerState.idle, State);
        Assert.Equal(0, At.y);
        Walk("right", 30);
        Walk("left", 90);
        // Walking back left stops at x 2, against the wall below the ledge.
        Assert.Equal(2, At.x, 1);
        // 8 s idle at 60 frames a second, plus 5 frames, puts the player to sleep. Holding right
        // wakes it into move.
        Engine.Step(8 * 60 + 5);
        Assert.Equal(PlayerState.sleep, State);
        Press("right");
        Engine.Step(10);
        Assert.Equal(PlayerState.move, State);
    }

    [Fact]
    public void SpinningLaysOneSegmentAKeyUpToTheLimitAndSpendsTheBudget()
    {
        Load();
        Land();
        // From x 2, the first right lays a segment at 3 and the second at 4. Up lays the third
        // above the second, at (4, 1).
        Spin(false, "right", "right", "up");
        Assert.Equal(new float[] { 3, 4, 4 }, Wools);
        Assert.Equal(1, Data.wools[2].woolobj.transform.position.y);
        // Down, back along the chain, takes the last segment off instead of laying a new one.
        Click("down");
        Engine.Step(10);
        Assert.Equal(new float[] { 3, 4 }, Wools);
        // Of three more rights, two lay segments at 5 and 6 and the third is refused, so four
        // segments is the limit here.
        foreach (string d in new[] { "right", "right", "right" }) { Click(d); Engine.Step(10); }
        Assert.Equal(new float[] { 3, 4, 5, 6 }, Wools);
        // Spinning does not spend the budget: it stays 6 while four segments hang. Letting go of A
        // spends them, 6 − 4 = 2, and hands control back from the spin component to the normal
        // one.
        Assert.Equal(6, GameManager.Current_LvCanBorn);
        Release("A");
        Assert.Equal(2, GameManager.Current_LvCanBorn);
        Assert.True(Player.GetComponent<PlayerNormalControl>().enabled);
        Assert.False(Player.GetComponent<PlayerCreatWoolControl>().enabled);
    }

    [Fact]
    public void AChainWithRoomBehindRecoilsFromAWallThoughAnEarlierSegmentHasAFreeBoxBehindIt()
    {
        Load();
        Land();
        Spin(false, "up", "up");
        float x = At.x;
        // Walls are set around the chain spun two up: Front to the upper left, Back and Under to
        // the right, with a loose box between them at height 1.
        Host.Wall("Front", x - 1.4f, 2, 1, 1);
        Host.Wall("Back", x + 1.8f, 2, 1, 1);
        Host.Wall("Under", x + 1.8f, 0, 1, 1);
        Host.Box("Box", x + 1.8f, 1);
        Engine.Step();
        Click("left");
        Engine.Step(10);
        Assert.Equal(3, Data.wools.Count);
        // After the left click meets Front, the chain keeps three segments and the player ends 0.6
        // to the right. The free box behind the earlier segment does not stop this move.
        Assert.Equal(x + 0.6f, At.x, 3);
    }

    [Fact]
    public void ThrownWoolArcsAndLandsAndPutDownWoolFallsWhenLeft()
    {
        Load();
        Land();
        Spin(true, "right", "right");
        // With A let go, up throws the two segments. 40 frames later they lie on the floor at (4,
        // 0) and (5, 0) and are listed in woolsout.
        Click("up");
        Engine.Step(40);
        Assert.Equal(new[] { new Vector3(4, 0, 0), new Vector3(5, 0, 0) }, Data.woolsout.Select(w => w.woolobj.transform.position));
        Assert.Equal(PlayerState.idle, State);

        Spin(true, "up");
        // Down puts the new segment at (2, 1), above the player. Once the player walks out from
        // under it, it falls to (2, 0).
        Click("down");
        Transform wool = Data.woolsout[0].woolobj.transform;
        Assert.Equal(new Vector3(2, 1, 0), wool.position);
        Walk("right", 40);
        Engine.Step(30);
        Assert.Equal(new Vector3(2, 0, 0), wool.position);
    }

    [Fact]
    public void PullingTheChainBringsThePlayerToItsGroundedEnd()
    {
        Load();
        Land();
        Spin(true, "right", "right", "right");
        // Holding A again while a chain is out pulls the player along it. 40 frames bring the
        // player to the far segment at (5, 0) and empty the chain.
        Press("A");
        Engine.Step(40);
        Release("A");
        Assert.Equal(new Vector3(5, 0, 0), At);
        Assert.Empty(Data.wools);
        Assert.Equal(PlayerState.idle, State);
    }

    [Fact]
    public void PutDownWoolWalkedIntoABoxPushesTheBox()
    {
        Load("level02-1");
        Land();
        Spin(true, "right");
        Click("down");
        Engine.Step(30);
        Walk("right", 60);
        // Put-down wool ahead of the player is pushed into the box, moving the box past x 6.
        Assert.True(GameObject.Find("Box").transform.position.x > 6);
    }

    [Fact]
    public void BoxesArePushedByWalkingAndSpinningAndFallWhenUnsupported()
    {
        Load();
        // Boxes are made after Load. The one at x 5 sits where the third segment goes, so spinning
        // shoves it to 6.
        GameObject box = Host.Box("Box", 5, 0), ledgebox = Host.Box("LedgeBox", -1, 1);
        Land();
        Spin(false, "right", "right", "right");
        Assert.Equal(6, box.transform.position.x);
        Release("A");
        Walk("right", 60);
        Assert.True(box.transform.position.x > 7);

        // Reloading the scene lets the ledge box be made before the opening plays. Walking left
        // pushes it off the ledge, and it falls below y 0 while the player stays on the ledge at y
        // 1.
        Engine.LoadScene("level04-1");
        ledgebox = Host.Box("LedgeBox", -1, 1);
        Engine.Step(130);
        Walk("left", 55);
        Engine.Step(10);
        Assert.True(ledgebox.transform.position.y < 0);
        Assert.Equal(1, At.y);
    }

    [Fact]
    public void ABoxStopsAtPutDownWoolThatAWallHolds()
    {
        Load();
        Host.Wall("Stop", 6, 0, 1, 1);
        Land();
        Walk("right", 40);
        Spin(true, "right");
        Click("down");
        Engine.Step(30);
        Walk("left", 60);
        GameObject box = Host.Box("Box", 4, 0);
        Walk("right", 60);
        // The segment is put down at x 5, against the wall at 6. A box made at 4 and walked into
        // stays at 4.
        Assert.Equal(4, box.transform.position.x);
    }

    [Fact]
    public void KeysInTheEditorReachTheSameActionsAsTheButtons()
    {
        Application.platform = RuntimePlatform.LinuxEditor;
        Load();
        // In the editor, keys drive the player: D walks, Space holds spin mode and W throws. One
        // segment spun this way leaves the budget at 5 of 6.
        Input.Press(KeyCode.D); Engine.Step(45); Input.Release(KeyCode.D); Engine.Step(30);
        Assert.Equal(0, At.y);
        Input.Press(KeyCode.Space); Engine.Step(3);
        Input.Press(KeyCode.D); Engine.Step(); Input.Release(KeyCode.D); Engine.Step(10);
        Input.Release(KeyCode.Space); Engine.Step(2);
        Assert.Equal(new float[] { 3 }, Wools);
        Assert.Equal(5, GameManager.Current_LvCanBorn);
        Input.Press(KeyCode.W); Engine.Step(); Input.Release(KeyCode.W); Engine.Step(40);
        Assert.True(Data.woolisthrow);

        Application.platform = RuntimePlatform.Android;
        // Back on Android, the A key no longer moves the player, which stays at x 2.
        Input.Press(KeyCode.A); Engine.Step(30); Input.Release(KeyCode.A); Engine.Step();
        Assert.Equal(2, At.x, 1);
    }

    // The rules the jobs rest on.

    [Fact]
    public void PausingInSpinModeSpendsTheSpunWoolOnce()
    {
        Load();
        Land();
        Spin(false, "right", "right");
        // Pausing while two segments hang spends them at once, 6 − 2 = 4. Letting go of A after
        // replay leaves 4, so they are not spent twice.
        Click("stop");
        Assert.Equal(4, GameManager.Current_LvCanBorn);
        Engine.Step(40);
        Click("replay");
        Release("A");
        Assert.Equal(4, GameManager.Current_LvCanBorn);
    }

    [Fact]
    public void SpinModeTakenWhilePausedKeepsThePlayerAfterReplayUntilLetGo()
    {
        Application.platform = RuntimePlatform.LinuxEditor;
        Load();
        Land();
        var normal = Player.GetComponent<PlayerNormalControl>();
        var spin = Player.GetComponent<PlayerCreatWoolControl>();
        Click("stop");
        // Asleep after 8 s of pause, the player has its keys bound again, so Space takes spin mode.
        Engine.Step(8 * 60 + 5);
        Input.Press(KeyCode.Space); Engine.Step(3);
        Assert.True(spin.enabled);
        Click("replay");
        // Replay does not bring back the normal control while Space is held. Releasing Space swaps
        // back to it.
        Assert.False(normal.enabled);
        Input.Release(KeyCode.Space); Engine.Step(2);
        Assert.True(normal.enabled);
        Assert.False(spin.enabled);
    }

    [Fact]
    public void StarsAreOneForTheWinOneForKeepingInBudgetOneForAllGoldWoolAndOnlyTheGainIsAdded()
    {
        var data = GameDataManager.Init();
        Load("level00-3");
        // GameToWin is called directly, without the walk to the flag. A gold wool count of 111,
        // the win and an untouched budget give 3 stars for "0-2", the key of level00-3.
        GameManager.Current_GoldWool = 111;
        Manager.GameToWin();
        Assert.Equal(3, GameManager.winstar);
        Assert.Equal(3, data.GetLvStar("0-2"));
        Assert.Equal(3, data.GetPlayerAllStar());
        // Winning stage index 2 moves chapter 0's furthest stage only when the two are equal: from
        // 0 it stays 0, and from 2 it becomes 3.
        Assert.Equal(0, data.GetCurrentLv(0));

        data.SetCurrentLv(0, 2);
        Load("level00-3");
        // A budget of -1 is overspent, so only the win star is earned. The saved 3 is kept and the
        // total does not grow, because only a gain over the saved stars is added.
        GameManager.Current_LvCanBorn = -1;
        Manager.GameToWin();
        Assert.Equal(1, GameManager.winstar);
        Assert.Equal(3, data.GetLvStar("0-2"));
        Assert.Equal(3, data.GetPlayerAllStar());
        Assert.Equal(3, data.GetCurrentLv(0));

        data.SetCurrentLv(0, 4);
        // Stage 0-4, with no gold wool, earns 2 stars, taking the total from 3 to 5. The furthest
        // stage stays 4.
        Load("level00-5");
        Manager.GameToWin();
        Assert.Equal(4, data.GetCurrentLv(0));
        Assert.Equal(5, data.GetPlayerAllStar());
    }

    [Theory]
    [InlineData(0, 1, 1, "LoadingScene", "level00-3")]
    [InlineData(0, 4, 1, "SlingMenu", "")]
    [InlineData(1, 4, 3, "LoadingScene", "level02-1")]
    [InlineData(1, 2, 3, "LoadingScene", "level01-4")]
    [InlineData(2, 1, 1, "level02-2", "")]
    public void NextGoesToTheNextStageTheNextChapterOrTheChapterMenu(int big, int small, int locklv, string scene, string loading)
    {
        // Each row loads stage small + 1 of chapter big. Chapter c counts as open when c is below
        // the lock, so the last stage of chapter 1 with lock 3 leads to level02-1, while the last
        // stage of chapter 0 with lock 1 leads to SlingMenu. For chapter 2 with lock 1, the level
        // stays loaded and no loading target is set.
        GameDataManager.Init().SetLvLock(locklv);
        Load("level0" + big + "-" + (small + 1));
        Manager.GameNextLv();
        // LoadingScene.loadinglv is set at once, but the scene change shows only after one step.
        Assert.Equal(loading, LoadingScene.loadinglv);
        Engine.Step();
        Assert.Equal(scene, Application.loadedLevelName);
    }
}
