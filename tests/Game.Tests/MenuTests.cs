using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu jobs, played through the example's scenes as a player would.</summary>
public class MenuTests : Fresh
{
    public MenuTests() { Restart(); }

    /// <summary>A new start of the program on the same save file: the game's process-wide state is new.</summary>
    protected void Restart()
    {
        Engine.Reset();
        PlayerPrefs.path = prefs;
        typeof(ApplicationManager).GetField("appmanager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        SlingMenu.MIDDLELV = -1;
    }

    protected static void Do(params string[] commands)
    {
        foreach (string c in commands) Host.Command(c.Split(' '));
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    protected static GameDataManager Data { get { return GameDataManager.Init(); } }

    protected static void Open(string scene) { Engine.LoadScene(scene); Engine.Step(); }

    [Fact]
    public void SplashGivesFiftyCoinsOnceThenShowsBothLogosAndOpensTheStartMenu()
    {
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
        Assert.True(Find<AudioSource>().isPlaying);

        Do("click music");
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        Assert.Equal(0, AudioListener.volume);
        Do("click music");
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.Equal(1, AudioListener.volume);

        Do("click about");
        Assert.True(ui.aboutinfo.enabled);
        Do("click play");
        Assert.Equal("StartScene", Application.loadedLevelName);
        Do("click aboutclose");
        Assert.False(ui.aboutinfo.enabled);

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
        Do("click shop", "wait 60", "click coin1", "wait 2");
        Assert.Equal(50, Data.GetPlayerCoin());
        Assert.True(ui.group_shop.blocksRaycasts);

        AndroidJavaObject.PayAnswer = "0";
        Do("click coin2", "wait 2");
        Assert.Equal(550, Data.GetPlayerCoin());
        Do("wait 200");
        Assert.True(ui.group_shop.blocksRaycasts);
    }

    [Fact]
    public void SharingGivesTenCoinsOnlyWhenSharedThenWaitsTenMinutes()
    {
        Open("StartScene");
        Data.SetPlayerCoin(50);
        var ui = Find<OpenGameUI>();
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
        Do("hold esc 1");
        Assert.True(Application.isQuit);
    }

    [Fact]
    public void CarouselCentresTappedAndDraggedChaptersAndOpensTheCentredUnlockedOne()
    {
        Data.SetLvLock(3);
        Open("SlingMenu");
        var cards = Find<SlingMenu>().lvimage;
        Assert.Equal(0, cards[3].rectTransform.localPosition.x, 0);

        Do("mousedown 400 582", "mouseup 400 582", "wait 30");
        Assert.Equal(0, cards[2].rectTransform.localPosition.x, 0);

        Do("mousedown 1500 600", "mouse 1000 600", "wait 10", "mouse 400 600", "mouseup 400 600", "wait 40");
        Assert.Equal(0, cards[3].rectTransform.localPosition.x, 0);
        Do("mousedown 960 650", "mouseup 960 650", "wait 1");
        Assert.Equal("SlingMenu", Application.loadedLevelName);

        Do("mousedown 400 582", "mouseup 400 582", "wait 30", "mousedown 960 650", "mouseup 960 650");
        Assert.Equal("ChooseScene", Application.loadedLevelName);
        Assert.Equal(2, ChooseMenu.lv);

        Open("SlingMenu");
        Assert.Equal(0, Find<SlingMenu>().lvimage[2].rectTransform.localPosition.x, 0);
        Do("click back");
        Assert.Equal("StartScene", Application.loadedLevelName);
    }
}
