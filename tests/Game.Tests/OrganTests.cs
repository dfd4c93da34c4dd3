/*
 * Loads level scenes that each contain an organ and drives them with InLevel's button helpers,
 * checking the organ's open state, the player's state and position, saved coins and tips, and UI
 * objects. Organ<T> finds the organ in the loaded scene. Some tests add their own objects through
 * Host, or call organ and player methods directly, to reach a case the room does not set up. The
 * last tests pin the rules under those behaviours: how switches count presses, and how the
 * help-tip shop pauses the game and takes a payment answer.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Each organ in its room (example/Organs.cs), played with the touch buttons as a player would.</summary>
public class OrganTests : InLevel
{
    static T Organ<T>() where T : Component { return Object.FindObjectOfType<T>(); }

    [Fact]
    public void TheFirstLevelPopupPausesTheGameAndClosingItResumes()
    {
        // level00-1 opens with its help popup and the game stopped. The player does not move and
        // Paper stays hidden until helpx is clicked; 12 frames later play resumes.
        Load("level00-1");
        Assert.Equal(GameState.stop, GameManager.gamestate);
        Assert.False(GameObject.Find("Paper").GetComponent<SkinnedMeshRenderer>().enabled);
        Walk("right", 30);
        Assert.Equal(0, At.x);
        Click("helpx");
        Engine.Step(12);
        Assert.Equal(GameState.running, GameManager.gamestate);
        Assert.True(GameObject.Find("Paper").GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.Null(GameObject.Find("one_1_HelpTips"));
        Walk("right", 30);
        Assert.True(At.x > 1);
    }

    [Fact]
    public void ACoinIsTakenAndSavedAtOnce()
    {
        Load("level00-1");
        Click("helpx");
        Engine.Step(12);
        Walk("right", 60);
        Assert.Equal(1, GameDataManager.Init().GetPlayerCoin());
        // Setting the prefs path again still reads 1 coin, so the coin was saved when it was
        // taken. The coin object is hidden 61 frames later.
        PlayerPrefs.path = prefs;
        Assert.Equal(1, GameDataManager.Init().GetPlayerCoin());
        Engine.Step(61);
        Assert.False(Shown("OrganCoin"));
    }

    [Fact]
    public void ThreeGoldWoolsCountInTheUIShowTheHintAndWinThreeStars()
    {
        Load("level00-1");
        Click("helpx");
        Engine.Step(12);
        var ui = Organ<GameUI>();
        // Two gold wools make Current_GoldWool 11, and three make 111. The count image uses
        // numsprite at index 2 and then 3, and the win saves 3 stars for "0-0".
        Walk("right", 178);
        Engine.Step(60);
        Assert.Equal(11, GameManager.Current_GoldWool);
        Assert.Same(ui.numsprite[2], ui.goldwoolimage.sprite);
        Walk("right", 150);
        Assert.Equal(111, GameManager.Current_GoldWool);
        Assert.Same(ui.numsprite[3], ui.goldwoolimage.sprite);
        Assert.InRange(GameObject.Find("HelpTrigger").transform.localScale.x, 0.2f, 0.25f);
        Assert.Equal(GameState.crossendpoint, GameManager.gamestate);
        Assert.Equal(3, GameDataManager.Init().GetLvStar("0-0"));
    }

    [Fact]
    public void ASwitchOpensTheDoorWhileHeldAndTheClosingDoorKillsThePlayerUnderIt()
    {
        Load("level00-2");
        var door = Organ<OrganDoor>();
        Transform leaf = door.transform.Find("Door");
        // Standing on the switch opens the door, with its leaf at y 3.5. Walking on under it lets
        // the switch go, and the door closes on the player, who dies, ending the game.
        Walk("right", 60 + 60);
        Engine.Step(30);
        Assert.True(door.IsOpen);
        Assert.Equal(3.5f, leaf.position.y, 2);
        Walk("right", 40);
        Engine.Step(20);
        Assert.False(door.IsOpen);
        Assert.Equal(PlayerState.dead, State);
        Assert.Equal(GameState.end, GameManager.gamestate);
    }

    [Fact]
    public void ADoorClosingOnWoolClearsItAndReopensWhenTheSwitchIsPressedAgain()
    {
        Load("level03-5");
        var door = Organ<OrganDoor>();
        Walk("right", 110);
        Assert.True(door.IsOpen);
        // Spinning three segments right ends with the door shut and the chain cleared, while the
        // player stays alive. Walking back left opens the door again.
        Spin(true, "right", "right", "right");
        Assert.False(door.IsOpen);
        Assert.Empty(Data.wools);
        Assert.NotEqual(PlayerState.dead, State);
        Walk("left", 30);
        Assert.True(door.IsOpen);
    }

    [Fact]
    public void AOneTimeSwitchLeavesTheDoorOpenForGood()
    {
        Load("level02-4");
        // A one-time switch passed on the way keeps the door open all the way to the flag.
        Walk("right", 280);
        Assert.True(Organ<OrganDoor>().IsOpen);
        Assert.Equal(GameState.crossendpoint, GameManager.gamestate);
    }

    [Fact]
    public void ASwitchAlsoLinkedToAPlainObjectStillOpensItsDoor()
    {
        Load("level00-2");
        // A second switch is made inactive at x 3. It gets a Button child with an Animator and
        // links to a plain Sign object and to the door, and is activated only after all of these
        // are added. Walking onto it still opens the door.
        GameObject pad = Host.Make("OrganSwitch", null, 3, 0);
        pad.SetActive(false);
        Host.Add<Animator>(Host.Make("Button", pad.transform, 0, -0.4f));
        Host.Add<OrganSwitch>(pad).Link_GameObject.AddRange(new[] { new GameObject("Sign"), Organ<OrganDoor>().gameObject });
        pad.SetActive(true);
        Walk("right", 70);
        Engine.Step(30);
        Assert.True(Organ<OrganDoor>().IsOpen);
    }

    [Fact]
    public void WoolOnBothLinkedPadsOpensTheirDoor()
    {
        Load("level02-2");
        var door = Organ<OrganDoor>();
        Walk("right", 90);
        Press("A");
        Click("right");
        Engine.Step(30);
        // With A held, the first segment covers one pad and the door stays shut. Three more reach
        // the second pad, and wool on both pads opens the door.
        Assert.False(door.IsOpen);
        foreach (int i in new[] { 1, 2, 3 }) { Click("right"); Engine.Step(10); }
        Engine.Step(30);
        Assert.True(door.IsOpen);
    }

    [Fact]
    public void TheLaserBeamStopsAtTheFloorKillsThePlayerAndItsSwitchTurnsItOff()
    {
        Load("level01-1");
        Transform end = Organ<OrganLaser>().transform.Find("Laser_LightEndPoint");
        Transform beam = Organ<OrganLaser>().transform.Find("Laser_Light_Beam");
        // The beam's end point rests at y -0.5, on the floor. The switch reached after 110 frames
        // turns the beam off; walking on, the beam is back on and the player is dead.
        Assert.Equal(-0.5f, end.position.y, 2);
        Walk("right", 110);
        Assert.False(beam.gameObject.activeSelf);
        Walk("right", 40);
        Assert.True(beam.gameObject.activeSelf);
        Assert.Equal(PlayerState.dead, State);
    }

    [Fact]
    public void TheLaserBeamStopsOnABox()
    {
        Load("level03-3");
        // Here the end point rests at y 0.5, on the box top.
        Assert.Equal(0.5f, Organ<OrganLaser>().transform.Find("Laser_LightEndPoint").position.y, 2);
    }

    [Fact]
    public void SpikesKillThePlayerOnTheirTop()
    {
        Load("level00-4");
        Walk("right", 40);
        Assert.Equal(PlayerState.dead, State);
        // The player dies on top of the spikes, at y 1.
        Assert.Equal(1, At.y);
    }

    [Fact]
    public void PausedSpikesHurtOnlyOnceTheGameResumes()
    {
        Load("level00-4");
        Click("stop");
        // While the game is paused, the player is set onto the spikes at (3, 1) and stays idle
        // through 40 frames. The hit comes on replay.
        Player.transform.position = new Vector3(3, 1, 0);
        Engine.Step(40);
        Assert.Equal(PlayerState.idle, State);
        Click("replay");
        Assert.Equal(PlayerState.dead, State);
    }

    [Fact]
    public void TheSuckerHoldsThePlayerAndLetsGoWhenWoolSwitchesItOff()
    {
        Load("level01-2");
        Walk("right", 150);
        Engine.Step(20);
        Assert.Equal(PlayerState.sucking, State);
        // The sucker holds the player at x 7 in the sucking state, and walking left does not move
        // it. A segment spun right switches the sucker off and frees the player.
        Assert.Equal(7, At.x, 2);
        Walk("left", 20);
        Assert.Equal(7, At.x, 2);
        Spin(true, "right");
        Assert.False(Organ<OrganSucker>().IsOpen);
        Assert.Equal(PlayerState.idle, State);
    }

    [Fact]
    public void TheWindLiftsThePlayerByItsWoolAndLeavingItEndsIt()
    {
        Load("level01-3");
        Walk("right", 80);
        Spin(true, "up");
        Walk("right", 60);
        // A segment spun up catches the wind, lifting the player above y 1 in the inwind state.
        // Walking out of the wind lands the player at y 0, past x 8.5.
        Assert.Equal(PlayerState.inwind, State);
        Assert.True(At.y > 1);
        Walk("right", 60);
        Engine.Step(120);
        Assert.Equal(PlayerState.idle, State);
        Assert.Equal(0, At.y);
        Assert.True(At.x > 8.5f);
    }

    [Fact]
    public void WoolSpunIntoTheWindFromTheGroundStillLiftsThePlayer()
    {
        Load("level01-3");
        Walk("right", 113);
        // 113 frames put the player exactly at (5, 0). A segment spun right from there into the
        // wind still lifts it.
        Assert.Equal(new Vector3(5, 0, 0), At);
        Spin(true, "right");
        Walk("right", 20);
        Assert.Equal(PlayerState.inwind, State);
        Assert.True(At.y > 1);
    }

    [Fact]
    public void WoolPutDownWhileOnlyPartOfItIsInTheWindLetsNewWoolIn()
    {
        Load("level01-3");
        Walk("right", 80);
        Spin(true, "up", "up");
        Walk("right", 60);
        Engine.Step(20);
        Click("down");
        Engine.Step(120);
        // The two up segments are put down while only partly in the wind. A new up segment spun
        // afterwards still lifts the player.
        Spin(true, "up");
        Assert.Equal(PlayerState.inwind, State);
    }

    [Fact]
    public void WoolThePoolTookBackWhileInTheWindCountsAsOutAndTheWindLiftsAgain()
    {
        Load("level01-3");
        Walk("right", 100);
        Spin(true, "right", "right");
        Click("down");
        Engine.Step(20);
        Spin(true, "left");
        Engine.Step(30);
        Walk("right", 90);
        // Two segments are put down, one more is spun left, and walking on into the wind lifts the
        // player above y 2.
        Assert.True(At.y > 2);
    }

    [Fact]
    public void WoolThatLeftTheWindWhileTheSuckerHeldThePlayerIsLiftedAgainOnReturn()
    {
        Load("level01-3");
        Walk("right", 80);
        Spin(true, "up");
        Walk("right", 60);
        Assert.Equal(PlayerState.inwind, State);
        var player = Player.GetComponent<PlayerInterface>();
        // A sucker made at (12, 2) pulls the player through InToChuck and lets it go through
        // OutToChuck while the player is in the wind. After walking back, the wind lifts the
        // player again and inwindcount is 1.
        GameObject cup = Host.Make("OrganSucker", null, 12, 2);
        Assert.True(player.InToChuck(cup, Player, new Vector3(11, 2, 0), 0));
        Engine.Step(30);
        Assert.Equal(PlayerState.sucking, State);
        Assert.True(player.OutToChuck(cup, Player, 0));
        Engine.Step(60);
        Walk("left", 60);
        Assert.Equal(PlayerState.inwind, State);
        Assert.Equal(1, Data.inwindcount);
    }

    [Fact]
    public void TheCrusherClosingOnThePlayerKillsIt()
    {
        Load("level01-4");
        Walk("right", 150);
        // The crusher is open when the player reaches it. Three left segments make it close,
        // killing the player.
        Assert.True(Organ<OrganBackBox>().IsOpen);
        Spin(true, "left", "left", "left");
        Assert.False(Organ<OrganBackBox>().IsOpen);
        Assert.Equal(PlayerState.dead, State);
    }

    [Fact]
    public void TheClampCarriesThePlayerAlongItsRailAndLetsGo()
    {
        Load("level01-5");
        Walk("right", 160);
        Engine.Step(60);
        Assert.Equal(PlayerState.clampcatch, State);
        // The clamp catches the player at x 6, lifts it to y 2 and carries it right past x 7. It
        // then lets go, leaving the player idle at (10, 0).
        Assert.Equal(6, At.x, 1);
        Engine.Step(150);
        Assert.Equal(2, At.y, 1);
        Assert.True(At.x > 7);
        Engine.Step(350);
        Assert.Equal(PlayerState.idle, State);
        Assert.Equal(new Vector3(10, 0, 0), At);
    }

    [Theory]
    [InlineData("level01-2")]
    [InlineData("level01-5")]
    public void AHazardWhileTheSuckerOrClampPullsThePlayerInKillsForGood(string level)
    {
        Load(level);
        Host.Buttons["right"].down();
        // Right is held until the pull makes the player cantcontrol, for at most 300 frames. A
        // spike hit during the pull then kills the player within 20 frames, in both the sucker and
        // the clamp rooms.
        for (int i = 0; i < 300 && State != PlayerState.cantcontrol; i++) Engine.Step();
        Host.Buttons["right"].up();
        Player.GetComponent<PlayerInterface>().SpikesHit(null);
        Engine.Step(20);
        Assert.Equal(PlayerState.dead, State);
    }

    [Fact]
    public void TheSwitchedClampTakesTheBoxUnderItToTheRailsEnd()
    {
        Load("level03-4");
        Transform box = GameObject.Find("Box").transform;
        Walk("right", 60 + 50);
        Engine.Step(900);
        // The switch runs the clamp, which carries the box to the rail's end at (10, 0) within 900
        // frames.
        Assert.Equal(new Vector3(10, 0, 0), box.position);
    }

    [Fact]
    public void AOneTimeClampGoesOnWhenItsSwitchIsLeft()
    {
        Load("level03-4");
        // Set to one-time, the clamp runs after the player steps on the switch and off again.
        Organ<OrganClamp>().OneTime = true;
        Walk("right", 80);
        Walk("left", 30);
        Engine.Step(700);
        Assert.Equal(new Vector3(10, 0, 0), GameObject.Find("Box").transform.position);
    }

    [Fact]
    public void ABoxWallStopsABoxOnlyWhileWoolIsSpun()
    {
        Load("level02-1");
        Transform box = GameObject.Find("Box").transform;
        Walk("right", 90);
        Spin(true, "right");
        // While the segment is spun, the box wall keeps the box at x 5. After walking on, the box
        // is pushed past 6.
        Assert.Equal(5, box.position.x, 2);
        Walk("right", 60);
        Assert.True(box.position.x > 6);
    }

    [Fact]
    public void TheDeadLineRemovesABoxPushedIntoThePit()
    {
        Load("level03-2");
        Transform box = GameObject.Find("Box").transform;
        Host.Buttons["left"].down();
        // Left is held until the box drops below y 0.9, for at most 120 frames. The second loop
        // ends when box turns false, as a destroyed Unity object does.
        for (int i = 0; i < 120 && box.position.y > 0.9f; i++) Engine.Step();
        Host.Buttons["left"].up();
        Engine.Step();
        Assert.Equal(1, At.y);
        for (int i = 0; i < 120 && box; i++) Engine.Step();
        Assert.Null(GameObject.Find("Box"));
        // The player stays on the ledge at y 1, and the box removed by the dead line does not end
        // the game.
        Assert.Equal(GameState.running, GameManager.gamestate);
    }

    [Fact]
    public void TheCameraZoneSetsTheCameraSize()
    {
        Load("level02-3");
        Engine.Step(60);
        float before = Camera.main.orthographicSize;
        Walk("right", 150);
        Engine.Step(120);
        Assert.NotEqual(3, before, 1);
        // The camera size, which is not 3 once the level has settled, becomes 3 after the player
        // walks into the zone.
        Assert.Equal(3, Camera.main.orthographicSize, 1);
    }

    [Fact]
    public void AHelpTipIsBoughtWithCoinsShownAndKept()
    {
        GameDataManager.Init().SetPlayerCoin(50);
        Load("level00-5");
        Walk("right", 120 + 30);
        Assert.True(Shown("HelpBtn"));
        Click("help");
        // With 50 coins, the help button shown after 150 frames buys tip "tips0-4" for 20 coins
        // and shows it. The tip hides after 200 frames, and a second click shows it again without
        // paying.
        Assert.Equal(30, GameDataManager.Init().GetPlayerCoin());
        Assert.Equal(1, GameDataManager.Init().GetHelpTips("tips0-4"));
        Assert.True(Shown("HelpShow"));
        Engine.Step(200);
        Assert.False(Shown("HelpShow"));
        Click("help");
        Assert.True(Shown("HelpShow"));
        Assert.Equal(30, GameDataManager.Init().GetPlayerCoin());
    }

    [Fact]
    public void TheWoolBudgetHintGrowsInOnlyOnceTheBudgetIsOverspent()
    {
        Load("level00-5");
        Transform hint = GameObject.Find("HelpTrigger").transform;
        Spin(true, "right", "right");
        Engine.Step(20);
        // Two segments let go leave the budget in range and the hint at scale 0. An empty spin and
        // then one left segment bring the budget to -1, and the hint grows to 0.2–0.25.
        Assert.Equal(0, hint.localScale.x);
        Spin(true);
        Engine.Step(20);
        Spin(true, "left");
        Engine.Step(20);
        Assert.Equal(-1, GameManager.Current_LvCanBorn);
        Assert.InRange(hint.localScale.x, 0.2f, 0.25f);
    }

    [Fact]
    public void TheGhostComesInFadesUpAndDriftsTowardThePlayer()
    {
        Load("level03-1");
        var ghost = Organ<OrganGhostSleep>();
        Vector3 start = ghost.transform.position;
        Engine.Step(6 * 60);
        // Within 6 s the ghost has moved from its start and become partly visible.
        Assert.NotEqual(start, ghost.transform.position);
        Assert.True(ghost.ghostsleep.color.a > 0);
    }

    [Fact]
    public void TheGhostStaysGoneOnceTheLevelHasEnded()
    {
        Random.InitState(1); // its first wait to be born is shorter than the ending
        Engine.LoadScene("level03-1");
        Engine.Step(2);
        var ghost = Organ<OrganGhostSleep>();
        Organ<GameManager>().GameEnd();
        Engine.Step(6 * 60);
        // Ending the game right after load leaves the ghost at its start, (10, 3), and fully
        // transparent, even past its first birth time.
        Assert.Equal(new Vector3(10, 3, 0), ghost.transform.position);
        Assert.Equal(0, ghost.ghostsleep.color.a);
    }

    [Fact]
    public void TheBackgroundTilesToItsSizeAndScrollsAndTheHotWaveFiltersEachFrame()
    {
        Load("level03-2");
        var back = Organ<TiledImage>();
        float x = back.uvRect.x;
        Engine.Step(10);
        // The background's uv x moves 0.1 in 10 frames, and its tile counts are 8 by 4.5.
        Assert.Equal(x + 0.1f, back.uvRect.x, 3);
        Assert.Equal((8f, 4.5f), (back.uvRect.width, back.uvRect.height));
        var hot = Camera.main.GetComponent<HotWave>();
        Assert.True(hot.enabled);
        // HotWave's material is private, so it is read by reflection to check that it uses
        // curShader.
        Assert.Same(hot.curShader, ((Material)typeof(HotWave).GetField("curMaterial", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hot)).shader);
    }

    // The rules the organs rest on.

    [Theory]
    [InlineData("level00-2", new[] { 1, 1, -1, -1, 1 }, new[] { true, true, true, false, true })]
    [InlineData("level00-3", new[] { 1, 1, -1, 1, -1 }, new[] { false, true, false, true, false })]
    [InlineData("level02-4", new[] { 1, -1, 1, -1, -1 }, new[] { true, true, true, true, true })]
    public void SwitchesCountOrAndOneTime(string level, int[] presses, bool[] open)
    {
        Load(level);
        var door = Organ<OrganDoor>();
        GameObject pad = Organ<OrganSwitch>().gameObject;
        for (int i = 0; i < presses.Length; i++)
        {
            // The level's first pad is pressed and left by direct calls. In level00-2 the door
            // stays open until every press has left: open at 1, 2 and back to 1, shut at 0. In
            // level00-3 it opens only while two presses are on. In level02-4 it stays open from
            // the first press on.
            if (presses[i] > 0) door.SwitchEnter(pad); else door.SwitchExit(pad);
            Assert.Equal(open[i], door.IsOpen);
        }
    }

    [Fact]
    public void WithTooFewCoinsTheShopOpensAndAnUnpaidAnswerLeavesTheTipUnbought()
    {
        Load("level00-5");
        var ui = Organ<GameUI>();
        Walk("right", 150);
        Click("help");
        Engine.Step(30);
        Assert.Equal(GameState.stop, GameManager.gamestate);
        Assert.True(ui.shopui.blocksRaycasts);
        Host.Buttons["buytips"].down();
        // With no coins, the help button opens the shop and stops the game. The buy button is off
        // while the unpaid default answer is awaited and on again two frames later, with nothing
        // bought.
        Assert.False(ui.shopbuy_btn.interactable);
        Engine.Step(2);
        Assert.True(ui.shopbuy_btn.interactable);
        Assert.Equal(0, GameDataManager.Init().GetHelpTips("tips0-4"));
        Assert.False(Shown("HelpShow"));
        Click("shopclose");
        Engine.Step(40);
        // Closing the shop resumes the game, and the coins stay at 0.
        Assert.False(ui.shopui.blocksRaycasts);
        Assert.Equal(GameState.running, GameManager.gamestate);
        Assert.Equal(0, GameDataManager.Init().GetPlayerCoin());
    }

    [Fact]
    public void TheBuyTipsHookHandsOutThePauseAndResume()
    {
        Load("level00-5");
        // The first action handed out stops the game, and the second runs it again.
        GameManager.SetBuyTipsAction(out System.Action stop, out System.Action begin);
        stop();
        Assert.Equal(GameState.stop, GameManager.gamestate);
        begin();
        Assert.Equal(GameState.running, GameManager.gamestate);
    }

    [Fact]
    public void APaidAnswerInTheShopBuysAndShowsTheTip()
    {
        // With the paid answer "0" set before load, buying in the shop saves the tip and shows it.
        // 40 frames later the game is running again.
        AndroidJavaObject.PayAnswer = "0";
        Load("level00-5");
        Walk("right", 150);
        Click("help");
        Engine.Step(30);
        Click("buytips");
        Engine.Step(2);
        Assert.Equal(1, GameDataManager.Init().GetHelpTips("tips0-4"));
        Assert.True(Shown("HelpShow"));
        Engine.Step(40);
        Assert.Equal(GameState.running, GameManager.gamestate);
    }
}
