/*
 * Plays the menu scenes through Host commands (clicks, waits, mouse and key presses) and checks
 * saved progress through GameDataManager, whose values live in the per-test prefs file that Fresh
 * sets up. MenuBase supplies the shared helpers. MenuTests walks each menu job as a player would,
 * and MenuRuleTests pins the thresholds those jobs depend on: answer codes, unlock prices, coin
 * pack sums, the free-coin wait and first-run defaults. Fresh sets the payment and share answers
 * to "1" before each test, so a test sets "0" when it wants the payment or share to succeed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu scenes of the example.</summary>
public abstract class MenuBase : Fresh
{
    /// <summary>
    /// Runs the commands in order. Each string is split on spaces, so "mousedown 400 582" reaches
    /// Host.Command as a name followed by its arguments.
    /// </summary>
    protected static void Do(params string[] commands)
    {
        foreach (string c in commands) Host.Command(c.Split(' '));
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    protected static GameDataManager Data { get { return GameDataManager.Init(); } }

    /// <summary>
    /// Opens a scene and steps once, so its start code has run before any assertion.
    /// </summary>
    protected static void Open(string scene) { Engine.LoadScene(scene); Engine.Step(); }

    /// <summary>The number a row of digit images shows, read left to right.</summary>
    protected static string Shown(Image[] slots, System.Collections.Generic.IList<Sprite> digits)
    {
        // Takes the enabled images from left to right by local x and writes each sprite's index in
        // digits; a sprite not in digits gives -1. Slots showing the sprites at indexes 5, 5 and 0
        // read "550".
        return string.Concat(slots.Where(i => i.enabled).OrderBy(i => i.transform.localPosition.x).Select(i => digits.IndexOf(i.sprite)));
    }
}

/// <summary>The menu jobs, played through the example's scenes as a player would.</summary>
public class MenuTests : MenuBase
{
    [Fact]
    public void SplashGivesFiftyCoinsOnceThenShowsBothLogosAndOpensTheStartMenu()
    {
        // Scene 0 is the splash, and the first start gives 50 coins. The first logo shows for 180
        // frames, then the second, and about 120 frames later the start menu opens.
        Engine.LoadScene(0);
        Engine.Step();
        var logo = Find<OpenLogo>();
        Assert.Equal(50, Data.GetPlayerCoin());
        Assert.True(logo.aiyouxi.enabled);
        Do("wait 180");
        Assert.False(logo.aiyouxi.enabled);
        Assert.True(logo.dtlogo.enabled);
        Do("wait 121");
        Assert.Equal("StartScene", Application.loadedLevelName);

        // With 7 coins saved, a restart on the same prefs file leaves them at 7: the 50 are given
        // only on the first open.
        Data.SetPlayerCoin(7);
        Restart();
        Engine.LoadScene(0);
        Do("wait 310");
        Assert.Equal(7, Data.GetPlayerCoin());
        Assert.Equal("StartScene", Application.loadedLevelName);
    }

    [Fact]
    public void StartMenuTogglesMusicOpensAboutAndShopAndPlays()
    {
        Open("StartScene");
        var ui = Find<OpenGameUI>();
        Assert.Equal(1, ui.worlds.Count(w => w.activeSelf));
        Assert.Equal("0", Shown(ui.currentplayercoin, ui.num));
        Assert.True(Find<AudioSource>().isPlaying);

        // The music button flips the saved "music" pref and the listener volume between 0 and 1.
        Do("click music");
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        Assert.Equal(0, AudioListener.volume);
        Do("click music");
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.Equal(1, AudioListener.volume);

        Do("click about");
        Assert.True(ui.aboutinfo.enabled);
        // While the about panel is open, play does not leave the start scene.
        Do("click play");
        Assert.Equal("StartScene", Application.loadedLevelName);
        Do("click aboutclose");
        Assert.False(ui.aboutinfo.enabled);

        // Once its 60-frame show is over, the shop takes raycasts from the start screen's group.
        // It gives them back when closed.
        Do("click shop", "wait 60");
        Assert.True(ui.group_shop.blocksRaycasts);
        Assert.False(ui.group_openscene.blocksRaycasts);
        Do("click shopclose", "wait 60");
        Assert.False(ui.group_shop.blocksRaycasts);
        Do("click play");
        Assert.Equal("SlingMenu", Application.loadedLevelName);
    }

    [Fact]
    public void BuyingCoinsAddsOnlyWhatTheBillingServiceSaysIsPaid()
    {
        Open("StartScene");
        Data.SetPlayerCoin(50);
        var ui = Find<OpenGameUI>();
        // coin1 with the unpaid default answer adds nothing and keeps the shop open. With answer
        // "0", coin2 adds 500, taking 50 to 550, and the coin row shows the new total.
        Do("click shop", "wait 60", "click coin1", "wait 2");
        Assert.Equal(50, Data.GetPlayerCoin());
        Assert.True(ui.group_shop.blocksRaycasts);

        AndroidJavaObject.PayAnswer = "0";
        Do("click coin2", "wait 2");
        Assert.Equal(550, Data.GetPlayerCoin());
        Do("wait 200");
        Assert.True(ui.group_shop.blocksRaycasts);
        Assert.Equal("550", Shown(ui.currentplayercoin, ui.num));
    }

    [Fact]
    public void SharingGivesTenCoinsOnlyWhenSharedThenWaitsTenMinutes()
    {
        Open("StartScene");
        Data.SetPlayerCoin(50);
        var ui = Find<OpenGameUI>();
        // Sharing with the default answer gives nothing and keeps the button on. With "0" it adds
        // 10 and turns the button off, which stays off 300 frames later and in SlingMenu too,
        // since the share time is saved.
        Do("click shop", "wait 60", "click freecoin", "wait 2");
        Assert.Equal(50, Data.GetPlayerCoin());
        Assert.True(ui.freebtn.interactable);

        AndroidJavaObject.ShareAnswer = "0";
        Do("click freecoin", "wait 2");
        Assert.Equal(60, Data.GetPlayerCoin());
        Assert.False(ui.freebtn.interactable);
        Do("wait 300", "click freecoin", "wait 2");
        Assert.Equal(60, Data.GetPlayerCoin());

        Open("SlingMenu");
        Assert.False(Find<SlingMenu>().freebtn.interactable);
    }

    [Fact]
    public void BackKeyInTheStartMenuQuitsOnceTheExitDialogConfirms()
    {
        Open("StartScene");
        // Escape held for one frame in the start menu ends with Application.isQuit set.
        Do("hold esc 1");
        Assert.True(Application.isQuit);
    }

    [Fact]
    public void HoldingTheBackKeyInTheShopClosesItOnce()
    {
        Open("StartScene");
        var ui = Find<OpenGameUI>();
        // Escape held for 20 frames closes the shop once: its Animator gets one "showout" between
        // the two "showin"s. A tap of Escape in the reopened shop closes the shop again rather
        // than quitting.
        Do("click shop", "wait 60", "hold esc 20", "wait 40", "click shop", "wait 60");
        Assert.Equal(new[] { "showin", "showout", "showin" }, ui.shopbkui.triggers);
        Assert.False(ui.group_openscene.blocksRaycasts);
        Do("tap esc", "wait 60");
        Assert.False(Application.isQuit);
        Assert.True(ui.group_openscene.blocksRaycasts);
    }

    [Fact]
    public void CarouselCentresTappedAndDraggedChaptersAndOpensTheCentredUnlockedOne()
    {
        // With lock 3, chapter 3 starts centred at x 0. A tap at (400, 582), left of centre,
        // centres chapter 2, and a drag from 1500 to 400 brings chapter 3 back.
        Data.SetLvLock(3);
        Open("SlingMenu");
        var cards = Find<SlingMenu>().lvimage;
        Assert.Equal(0, cards[3].rectTransform.localPosition.x, 0);

        Do("mousedown 400 582", "mouseup 400 582", "wait 30");
        Assert.Equal(0, cards[2].rectTransform.localPosition.x, 0);

        Do("mousedown 1500 600", "mouse 1000 600", "wait 10", "mouse 400 600", "mouseup 400 600", "wait 40");
        Assert.Equal(0, cards[3].rectTransform.localPosition.x, 0);
        // Tapping the centre while the locked chapter 3 is there stays in SlingMenu. Doing so on
        // chapter 2 opens ChooseScene for chapter 2.
        Do("mousedown 960 650", "mouseup 960 650", "wait 1");
        Assert.Equal("SlingMenu", Application.loadedLevelName);

        Do("mousedown 400 582", "mouseup 400 582", "wait 30", "mousedown 960 650", "mouseup 960 650");
        Assert.Equal("ChooseScene", Application.loadedLevelName);
        Assert.Equal(2, ChooseMenu.lv);

        // Reopening SlingMenu keeps chapter 2 centred.
        Open("SlingMenu");
        Assert.Equal(0, Find<SlingMenu>().lvimage[2].rectTransform.localPosition.x, 0);
        Do("click back");
        Assert.Equal("StartScene", Application.loadedLevelName);
    }

    [Fact]
    public void UnlockingTheNextChapterPaysCoinsOrNeedsStarsOrOpensTheShop()
    {
        Data.SetPlayerCoin(50);
        Open("SlingMenu");
        var sling = Find<SlingMenu>();
        // With 50 coins, buying chapter 1 opens the shop instead, and the lock stays 1.
        Do("click buy1", "wait 60", "click buycoin", "wait 60");
        Assert.True(sling.shopgroup.blocksRaycasts);
        Assert.Equal(1, Data.GetLvLock());

        AndroidJavaObject.PayAnswer = "0";
        // A paid coin2 pack adds 500, and the unlock then costs 200: 50 + 500 − 200 = 350, with
        // the lock at 2.
        Do("click coin2", "wait 200", "click shopclose", "wait 60", "click buycoin", "wait 240");
        Assert.Equal(350, Data.GetPlayerCoin());
        Assert.Equal(2, Data.GetLvLock());
        Do("mousedown 960 650", "mouseup 960 650");
        Assert.Equal("ChooseScene", Application.loadedLevelName);
        Assert.Equal(1, ChooseMenu.lv);

        Data.SetPlayerAllStar(24);
        Open("SlingMenu");
        // With 24 stars, a tap to the right centres chapter 2, and its star unlock raises the lock
        // to 3 without spending coins.
        Do("mousedown 1520 582", "mouseup 1520 582", "wait 30", "click buy2", "wait 60", "click buystar", "wait 240");
        Assert.Equal(3, Data.GetLvLock());
        Assert.Equal(350, Data.GetPlayerCoin());
    }

    [Fact]
    public void StageSelectShowsStarsLocksStagesPastTheFurthestAndOpensTheLoadingScreen()
    {
        Data.SetCurrentLv(1, 2);
        Data.SetLvStar("1-0", 3);
        Data.SetLvStar("1-1", 1);
        ChooseMenu.lv = 1;
        Open("ChooseScene");
        var choose = Find<ChooseMenu>();
        // Each stage has three star images. With stars 3 and 1 on the first two stages, the first
        // nine read four lit and then none. With furthest stage 2, stages 3 and 4 are locked.
        Assert.Equal(new[] { true, true, true, true, false, false, false, false, false },
            choose.lvstarimage.Take(9).Select(i => i.enabled));
        Assert.Equal(new[] { false, false, false, true, true }, choose.lockbuttom.Select(i => i.enabled));

        // A locked stage does nothing. Back returns to SlingMenu with chapter 1 in the middle.
        Do("click stage4");
        Assert.Equal("ChooseScene", Application.loadedLevelName);
        Do("click back");
        Assert.Equal("SlingMenu", Application.loadedLevelName);
        Assert.Equal(1, SlingMenu.MIDDLELV);

        ChooseMenu.lv = 1;
        Open("ChooseScene");
        // Stage 3 opens the loading screen for level01-3 and sets GameManager.smallv to its index,
        // 2. No AudioSource is left.
        Do("click stage3");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        Assert.Equal("level01-3", LoadingScene.loadinglv);
        Assert.Equal(2, GameManager.smallv);
        Assert.Null(Find<AudioSource>());
    }

    [Fact]
    public void LoadingScreenLoadsItsLevelInTheBackgroundThenOpensIt()
    {
        LoadingScene.loadinglv = "level02-5";
        Open("LoadingScene");
        var anim = Find<LoadingScene>().loadinganim;
        // The loading screen holds for 150 frames. By frame 210 it has played "open" and "close",
        // opened level02-5 and cleared loadinglv.
        Do("wait 150");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
        Do("wait 60");
        Assert.Equal(new[] { "open", "close" }, anim.triggers);
        Assert.Equal("level02-5", Application.loadedLevelName);
        Assert.Equal("", LoadingScene.loadinglv);
    }

    [Fact]
    public void SavedProgressSurvivesARestart()
    {
        Data.SetPlayerCoin(300);
        AndroidJavaObject.ShareAnswer = "0";
        Open("StartScene");
        // After the restart, coins are expected to be 300 + 10 shared − 200 for chapter 1 = 110,
        // with music off and the share wait still running.
        Do("click music", "click shop", "wait 60", "click freecoin", "wait 2");
        Open("SlingMenu");
        Do("click buy1", "wait 60", "click buycoin", "wait 240");
        Data.SetPlayerAllStar(4);
        Data.SetLvStar("1-0", 2);
        Data.SetCurrentLv(1, 1);
        Data.SetHelpTips("tips1-0", 1);

        Restart();
        Open("StartScene");
        var ui = Find<OpenGameUI>();
        Assert.Equal(0, AudioListener.volume);
        Assert.Same(ui.musicsprite[0], ui.musicimage.sprite);
        Assert.False(ui.freebtn.interactable);
        Assert.Equal("110", Shown(ui.currentplayercoin, ui.num));
        Open("SlingMenu");
        var sling = Find<SlingMenu>();
        Assert.Equal("4", Shown(sling.bigcoinsimage, sling.datanum_sprite));
        // Chapters 0 and 1 hide their buy button and chapter 2 shows it, so the unlock was saved.
        Assert.Equal(new[] { false, false, true }, sling.lvimage.Take(3).Select(c => c.transform.FindChild("bugbtn").gameObject.activeSelf));
        ChooseMenu.lv = 1;
        Open("ChooseScene");
        var choose = Find<ChooseMenu>();
        Assert.Equal(new[] { true, true, false }, choose.lvstarimage.Take(3).Select(i => i.enabled));
        // Stage 1-0's 2 stars come back, and with furthest stage 1, stages 2 to 4 are locked.
        Assert.Equal(new[] { false, false, true, true, true }, choose.lockbuttom.Select(i => i.enabled));
        Assert.Equal(1, Data.GetHelpTips("tips1-0"));
    }
}

/// <summary>The rules the menu jobs rest on.</summary>
public class MenuRuleTests : MenuBase
{
    [Fact]
    public void AndroidAnswersCountAsSuccessOnlyWhenTheyAreZero()
    {
        var msg = new GameObject("GameManager").AddComponent<AndroidMsg>();
        var seen = new System.Collections.Generic.List<string>();
        msg.buysuccess = ok => seen.Add("pay " + ok);
        msg.wxsharesuccess = ok => seen.Add("share " + ok);
        msg.exitgame = ok => seen.Add("exit " + ok);
        // Each answer goes to all three handlers. Only "0" counts as success; "1" and "" do not.
        foreach (string answer in new[] { "0", "1", "" })
        {
            msg.PaySuccess(answer);
            msg.WXShareSuccess(answer);
            msg.ExitGame(answer);
        }
        Assert.Equal(new[] { "pay True", "share True", "exit True", "pay False", "share False", "exit False",
            "pay False", "share False", "exit False" }, seen);
        // With a handler cleared, an answer must still go through without throwing.
        msg.buysuccess = null;
        msg.PaySuccess("0");
    }

    [Theory]
    [InlineData(200, 0, true, false)]
    [InlineData(199, 0, false, false)]
    [InlineData(0, 12, false, true)]
    [InlineData(0, 11, false, false)]
    public void AChapterUnlocksWithItsCoinPriceOrItsStarsAndNotWithLess(int coins, int stars, bool bycoins, bool bystars)
    {
        // Chapter 1 costs 200 coins or 12 stars, and one less of either is not enough. The star
        // button is interactable only with enough stars. A coin unlock takes all 200 coins,
        // leaving 0, and with neither enough coins nor stars, buycoin opens the shop and the lock
        // stays 1.
        Data.SetPlayerCoin(coins);
        Data.SetPlayerAllStar(stars);
        Open("SlingMenu");
        var sling = Find<SlingMenu>();
        Do("click buy1", "wait 60");
        Assert.Equal(bystars, sling.bigcoinbuy_btn.interactable);
        Do("click buystar", "wait 240");
        Do("click buycoin", "wait 240");
        Assert.Equal(bycoins || bystars ? 2 : 1, Data.GetLvLock());
        Assert.Equal(bycoins ? 0 : coins, Data.GetPlayerCoin());
        Assert.Equal(!bycoins && !bystars, sling.shopgroup.blocksRaycasts);
    }

    [Fact]
    public void EachCoinPackAddsItsAmountOncePaidAndOtherPricesStartNoPayment()
    {
        Open("SlingMenu");
        AndroidJavaObject.PayAnswer = "0";
        var sling = Find<SlingMenu>();
        // Prices 6, 12 and 20 together add 2150 coins, starting from 0. Price 7 is not a pack and
        // adds nothing.
        sling.BuyCoin(6); Do("wait 110");
        sling.BuyCoin(12); Do("wait 110");
        sling.BuyCoin(20); Do("wait 110");
        Assert.Equal(2150, Data.GetPlayerCoin());
        Assert.Equal("2150", Shown(sling.coinsimage, sling.datanum_sprite));
        sling.BuyCoin(7); Do("wait 110");
        Assert.Equal(2150, Data.GetPlayerCoin());
    }

    [Fact]
    public void FreeCoinsComeBackTenMinutesAfterTheLastShare()
    {
        // The share time is saved 590 and then 610 seconds back. Free coins return only once more
        // than 600 s have passed, in both menus.
        foreach (int ago in new[] { 590, 610 })
        {
            Data.SetAdsLookTime(DateTime.Now.AddSeconds(-ago).ToString());
            Open("StartScene");
            Assert.Equal(ago > 600, Find<OpenGameUI>().freebtn.interactable);
            Open("SlingMenu");
            Assert.Equal(ago > 600, Find<SlingMenu>().freebtn.interactable);
        }
    }

    [Fact]
    public void AFreshInstallStartsWithTheFirstChapterOpenMusicOnAndNothingBought()
    {
        // GetFirstOpen is true once and false after, so its first call marks the install as
        // opened.
        Assert.True(Data.GetFirstOpen());
        Assert.False(Data.GetFirstOpen());
        // The defaults are lock 1, music 1, and no coins, stars, progress, stage stars or tips.
        // The saved share time lies more than 600 s back, so free coins start available.
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 1, 0 }, new[] { Data.GetLvLock(), Data.GetPlayerCoin(), Data.GetPlayerAllStar(),
            Data.GetCurrentLv(3), Data.GetLvStar("3-2"), Data.GetMusicState(), Data.GetHelpTips("tips0-1") });
        Assert.True(DateTime.Now.Subtract(DateTime.Parse(Data.GetAdsLookTime())).TotalSeconds > 600);
    }
}
