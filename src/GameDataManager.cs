/*
 * Lazily created shared wrapper over PlayerPrefs: each getter reads one key with a default for
 * first runs and each setter writes it back. Saved progress, coins, stars, music and help
 * purchases all live in one key space.
 */
using UnityEngine;

public class GameDataManager {

    public GameDataManager()
    { 
       
    }

    static GameDataManager gamedatamanager = null;
    public static GameDataManager Init()
    {
        if( gamedatamanager == null)
        {
            gamedatamanager = new GameDataManager();
        }
        return gamedatamanager;
    }

    public int GetLvLock()
    {
        // Default 1, so one big level is open on a fresh install.
        return PlayerPrefs.GetInt("locklv",1);
    }
    public void SetLvLock(int locklv)
    {
        PlayerPrefs.SetInt("locklv",locklv);
    }

    public int GetCurrentLv(int biglv)
    {
        // Key is "choose" plus the number, e.g. big level 2 reads "choose2".
        return PlayerPrefs.GetInt("choose"+ biglv.ToString(), 0);
    }
    public void SetCurrentLv(int biglv, int smalllv)
    {
        PlayerPrefs.SetInt("choose" + biglv.ToString(),smalllv);
    }

    public int GetPlayerCoin()
    {
        return PlayerPrefs.GetInt("coin",0);
    }
    public void SetPlayerCoin(int coin)
    {
        PlayerPrefs.SetInt("coin",coin);
    }

    public int GetPlayerAllStar()
    {
        return PlayerPrefs.GetInt("star",0);
    }
    public void SetPlayerAllStar(int allStar)
    {
        PlayerPrefs.SetInt("star",allStar);
    }

    public int GetLvStar(string lv)
    {
        // The key is the caller's string as is; GameManager passes "big-small", e.g. "2-1".
        return PlayerPrefs.GetInt(lv,0);
    }
    public void SetLvStar(string lv , int star)
    {
        PlayerPrefs.SetInt(lv,star);
    }

    public void SetMusicState(int isopen)
    {
        PlayerPrefs.SetInt("music",isopen);
    }
    public int GetMusicState()
    {
        return PlayerPrefs.GetInt("music",1);
    }

    public int GetHelpTips(string helpid)
    {
        // helpid is also used as a raw key, so it must differ from every other key written here.
        return PlayerPrefs.GetInt(helpid,0);
    }
    public void SetHelpTips(string helpid,int isbuy)
    {
        PlayerPrefs.SetInt(helpid,isbuy);
    }

    public void SetAdsLookTime(string time)
    {
        PlayerPrefs.SetString("videotime",time);
    }
    public string GetAdsLookTime()
    {
        return PlayerPrefs.GetString("videotime","01/01/1970 00:00:00 AM");
    }

    public bool GetFirstOpen()
    {
        // Marks the flag as it reads it, so only the first call ever returns true.
        if( PlayerPrefs.GetInt("first",0) == 0)
        {
            PlayerPrefs.SetInt("first",1);
            return true;
        }
        else
        { return false; }
    }
      
}
