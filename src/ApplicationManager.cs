/*
 * Lazily built single instance that reads the saved music switch and keeps the screen awake. On
 * Android it holds the current Unity activity, so its methods can call named Java methods on it.
 * It also owns one menu music object that is kept across scene loads.
 */
using UnityEngine;

public class ApplicationManager {

    AndroidJavaClass jarc;
    AndroidJavaObject jaro;
    GameObject menumusic;
    

    public static bool GameMusicOpen;

    public ApplicationManager()
    {
        // Stored 0 means off; any other value, including the default 1 on a first run, means on.
        GameMusicOpen = (GameDataManager.Init().GetMusicState() == 0)? false: true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if(Application.platform == RuntimePlatform.Android)
        { 
            jarc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // Off Android jaro stays null, so the Call methods below throw there.
            jaro = jarc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    static ApplicationManager appmanager = null;
    public static ApplicationManager InitGame()
    {
        if( appmanager == null)
        { appmanager = new ApplicationManager(); }
        return appmanager;
    }

    public void PayNum1()
    { jaro.Call("GamePay","TOOL3","GameManager");  }
    public void PayNum2()
    { jaro.Call("GamePay","TOOL4","GameManager");  }
    public void PayNum3()
    { jaro.Call("GamePay","TOOL5","GameManager");  }
    public void PayTips()
    { jaro.Call("GamePay","TOOL6","GameManager"); }
    public void ExitGame()
    { jaro.Call("ExitGame","GameManager"); }
    public void MoreGame()
    { jaro.Call("MoveGame"); }
    public void WXShare()
    { jaro.Call("WXShare","http://www.play.cn/game/gamedetail/5069254.htm","这游戏的谜题太难啦！","小伙伴们，快来帮忙解谜吧！！！受不了了！！！"); }
    public void CheckMenuMusic()
    {
        // Unity's == treats a destroyed object as null, so after DestoryMenuBGM a later call
        // builds a fresh one.
        if(menumusic == null)
        {
            menumusic = (GameObject)MonoBehaviour.Instantiate(Resources.Load("OKPerfab/menubgm"));
            MonoBehaviour.DontDestroyOnLoad(menumusic);
        }
    }

    public void SetMenuBGM()
    {
        GameDataManager.Init().SetMusicState( GameMusicOpen? 1 :0 );
    }

    public void DestoryMenuBGM()
    {
        MonoBehaviour.Destroy(menumusic);
    }
    
}
