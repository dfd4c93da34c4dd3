/*
 * Runs one level and its shared game state: static fields hold the level indices, state and
 * counters, and static action lists let other objects subscribe to play, pause, begin, end, win
 * and star-animation moments. Awake wires the UI callbacks to its own methods and reads saved
 * coins. Start subscribes to the tagged player's death, win and destroy events, then a coroutine
 * fires the begin handlers. Winning saves stars before the win handlers run, and ending swaps the
 * music to a win or lose clip. OnDestroy empties the static lists and counters so the next scene
 * starts without leftover handlers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Indices of the big and small level; they are static and not reset in OnDestroy, so they
    /// carry over into the next loaded scene for GameNextLv and GameBackMenu.
    /// </summary>
    public static int bigLv=0;
    public static int smallv=0;

    public static Action<Transform> ChangeCameraFollow;
    public static Action<float,float> ChangeCameraSize;
    public static Action<float> CameraXOffset;
    public static Action<float,float,float> CameraMinYMaxY;

    public static Action<int, int, int, Action> HelpUIUpdate;
    public delegate void BuyTipsAction(out Action stopaction, out Action beginaction);
    public static BuyTipsAction SetBuyTipsAction;

    public static GameState gamestate;
    public static int winstar;
    public static Action event_teachin;
    public static Action event_teachout;
    public static bool iswin = false;

    public int lvcanborn = 0;
    static int current_lvcanborn = 0;
    /// <summary>
    /// Setting this notifies every non-null handler in event_lvcanborn with the new value.
    /// </summary>
    public static int Current_LvCanBorn { 
        get { return current_lvcanborn; }
        set { 
            current_lvcanborn = value;
            for(int i = 0;i<event_lvcanborn.Count;i++)
            { if(event_lvcanborn[i] != null){event_lvcanborn[i](current_lvcanborn);}} 
        }
    }

    public int playercanborn = 0;
    public static int _playercanborn = 0;
    public static int current_playercanborn = 0;
    static int lv_getcoin = 0;
    /// <summary>
    /// Each set raises event_lvgetcoin and writes the value straight to saved coins, so assigning
    /// here persists immediately.
    /// </summary>
    public static int Lv_GetCoin { get { return lv_getcoin; } set { lv_getcoin = value; if( event_lvgetcoin != null){event_lvgetcoin(lv_getcoin);} GameDataManager.Init().SetPlayerCoin(lv_getcoin); } }

    public AudioSource bgm;
    public AudioSource bgm_effect;
    public AudioClip win_audioclip;
    public AudioClip lose_audioclip;
    public static List<Action> event_play = new List<Action>();
    public static List<Action> event_stop = new List<Action>();
    public static List<Action> event_begin = new List<Action>();
    public static List<Action> event_end = new List<Action>();
    public static List<Action> event_win = new List<Action>();
    public static List<Action> event_staranim = new List<Action>();
    public static List<Action<int>> event_lvgetgoldwool = new List<Action<int>>();    
    public static Action<int> event_lvgetcoin;

    public static List<Action<int>> event_lvcanborn = new List<Action<int>>();

    void Awake()
    {
        win_audioclip = (AudioClip)Resources.Load("Audio/win");
        lose_audioclip = (AudioClip)Resources.Load("Audio/fail");
        
        // Assigning through the properties fires their handlers and, for coins, re-saves the
        // stored value.
        Current_LvCanBorn = lvcanborn;
        _playercanborn = playercanborn;
        Lv_GetCoin = GameDataManager.Init().GetPlayerCoin();
        gamestate = GameState.running;

        GameUI.stopgame = GameStop;
        GameUI.replaygame = GameRePlay;
        GameUI.restartgame = GameReStart;
        GameUI.backmenu = GameBackMenu;
        GameUI.nextlv = GameNextLv;
        GameUI.skipanim = GameEnd;
        
        SetBuyTipsAction = _SetBuyTipsAction;

        WoolsManager.GetInit().InitializeWools(ref playercanborn);
        
        SetAudio();

    }

    void SetAudio()
    {
        // Remembered volumes let GameRePlay undo the lowering done by GameStop.
        bgm_vol = bgm.volume;
        if(bgm_effect != null)
        { bgm_effect_vol = bgm_effect.volume;}
        
    }

    void OnDestroy()
    {
        // The lists are static and outlive the scene, so leaving them filled would call handlers
        // of destroyed objects in the next level.
        event_play.Clear();
        event_stop.Clear();
        event_begin.Clear();
        event_end.Clear();
        event_win.Clear();
        event_staranim.Clear();
        event_lvgetcoin = null;
        event_lvgetgoldwool.Clear();
        event_lvcanborn.Clear();
        current_lvcanborn = 0;
        current_playercanborn = 0;
        lv_getcoin = 0;
        current_goldwool = 0;
        winstar = 0;
        iswin = false;
        WoolsManager.DestoryWoolsManager();
    }

    void Start()
    {
        // Needs an object tagged Player with a PlayerInterface and one tagged Animtion with an
        // EndAnimation, or these lookups throw.
        PlayerInterface player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
        player.event_dead.Add(PlayerBeDead);
        player.event_wingame.Add(PlayerCrossEndPoint);
        player.event_playerdestory.Add(GameStartAnim);

        GameObject.FindGameObjectWithTag("Animtion").GetComponent<EndAnimation>().endanim = GameEnd;
        
        // Awake left the state running; the coroutine switches it to begin for one frame while
        // begin handlers run, then back to running.
        StartCoroutine(ToGameRun());
        bgm.Play();
        if(bgm_effect != null)
        { bgm_effect.Play(); }
    } 
    float bgm_vol;
    float bgm_effect_vol;
    public void GameRePlay()
    {
        gamestate = GameState.running;
        bgm.volume = bgm_vol;
        if (bgm_effect != null)
        { bgm_effect.volume = bgm_effect_vol; }
        
        for (int i = 0; i < event_play.Count; i++)
        {
            if (event_play[i] != null)
            { event_play[i](); }
        }
    }
    public void GameStop()
    {
        
        gamestate = GameState.stop;
            // Pausing keeps music faintly audible at 0.1 and mutes the effects track.
            bgm.volume = 0.1f;
        if (bgm_effect != null)
        { bgm_effect.volume = 0f; }
            
        for (int i = 0; i < event_stop.Count; i++)
        {
            if (event_stop[i] != null)
            { event_stop[i](); }
        }  
    }
    public void GameReStart()
    {
        Application.LoadLevel(Application.loadedLevel);
    }
    public void GameBackMenu()
    {
        ChooseMenu.lv = bigLv;
        Application.LoadLevel("ChooseScene");

    }

    public void GameNextLv()
    {
       // Example: with lock 3, bigLv 2 is the newest big level. From smallv 1 it goes to smallv 2
       // and loads "level02-3", since the small index is shown one higher. After the fifth small
       // level (smallv 4) it opens SlingMenu instead.
       if(bigLv == GameDataManager.Init().GetLvLock()-1)
       {
           if(smallv !=4)
           { 
               smallv++;
               LoadingScene.loadinglv = "level0" + bigLv.ToString() + "-" + (smallv + 1).ToString();
               Application.LoadLevel("LoadingScene");
           }
           else
           { 
               SlingMenu.MIDDLELV = bigLv;
               Application.LoadLevel("SlingMenu");
           }
           
       }
       else if(bigLv < GameDataManager.Init().GetLvLock()- 1)
       {
           if(smallv !=4)
           { 
               smallv++;
               LoadingScene.loadinglv = "level0" + bigLv.ToString() + "-" + (smallv + 1).ToString();
               Application.LoadLevel("LoadingScene");
           }
           else
           {
               bigLv++;
               smallv = 0;
               LoadingScene.loadinglv = "level0" + bigLv.ToString() + "-" + (smallv + 1).ToString();
              Application.LoadLevel("LoadingScene");
           }
       }
    }
    public void GameEnd()
    {
        gamestate = GameState.end;
        if (bgm_effect != null)
        { bgm_effect.Stop(); }
        bgm.Stop();
        // GameToWin sets iswin, so ending after a win plays the win clip; otherwise the lose clip
        // plays.
        if(iswin)
        { bgm.clip = win_audioclip; }
        else
        { bgm.clip = lose_audioclip; }
        // Loop is turned off so the result clip plays once.
        bgm.loop = false;
        bgm.Play();
        for (int i = 0; i < event_end.Count; i++) 
        {
            if (event_end[i] != null)
            { event_end[i](); }
        }
    }
    public void GameToWin()
    {
        iswin = true;
        gamestate = GameState.crossendpoint;
        // Stars are saved before the win handlers run, so those handlers already see the new
        // winstar.
        WinSaveData();
        for (int i = 0; i < event_win.Count; i++)
        {
            if (event_win[i] != null)
            { event_win[i](); }
        }
    }
    public void GameStartAnim()
    {
        // A skip has already ended the game; the player walking out of view then starts nothing.
        if (gamestate == GameState.end) return;
        gamestate = GameState.anim;
        for (int i = 0; i < event_staranim.Count; i++)
         {
             if (event_staranim[i] != null)
             { event_staranim[i](); }
         }
    }
    
    public void GameInHelp()
    { if(event_teachin != null){ event_teachin();}}
    public void GameOutHelp()
    { if(event_teachout != null){ event_teachout();}}

    static int current_goldwool = 0;

    public static int Current_GoldWool { get { return current_goldwool;}
        set {
                current_goldwool = value;
                for (int i = 0; i < event_lvgetgoldwool.Count; i++)
                {
                    if (event_lvgetgoldwool[i] != null)
                    { event_lvgetgoldwool[i](current_goldwool); }
                }
        }
    }
    
    public static Vector2 goldwoolpos;

    void PlayerBeDead()
    {
        current_playercanborn = 0;
        GameEnd();
    }
    void PlayerCrossEndPoint()
    {
        current_playercanborn = 0;
        GameToWin();
    }

    /// <summary>
    /// winstar starts from its current value, which is reset to 0 only in OnDestroy. It gains one
    /// for finishing, one if current_lvcanborn is not negative and one if current_goldwool equals
    /// 111; e.g. starting at 0 with 2 and 111 gives 3.
    /// </summary>
    void WinSaveData()
    {
        winstar++;
        if( current_lvcanborn >= 0 )
        { winstar++; }
        if( current_goldwool == 111)
        { winstar++; }
        // Only improvement counts: with 1 stored and winstar 3, the total gains 2 and the level
        // stores 3; a lower or equal result changes nothing.
        if ( GameDataManager.Init().GetLvStar(bigLv.ToString()+"-"+ smallv.ToString())  < winstar)
        {
            GameDataManager.Init().SetPlayerAllStar(GameDataManager.Init().GetPlayerAllStar() + (winstar -  GameDataManager.Init().GetLvStar(bigLv.ToString()+"-"+ smallv.ToString())));
            GameDataManager.Init().SetLvStar(bigLv.ToString()+"-"+ smallv.ToString() ,winstar);
        }
        // Unlocks the next small level only when this one was the furthest reached, capped at 4;
        // e.g. smallv 4 keeps 4.
        if( smallv == GameDataManager.Init().GetCurrentLv(bigLv) )
        { GameDataManager.Init().SetCurrentLv(bigLv, (smallv+1) > 4? 4: (smallv+1)); }

    }

    IEnumerator ToGameRun()
    {
        gamestate = GameState.begin;
        for(int i = 0; i < event_begin.Count; i++)
        {
            if (event_begin[i] != null)
            { event_begin[i](); }
        }
        yield return null;
        gamestate = GameState.running;
    }


    /// <summary>
    /// Hands the caller the pause and resume actions through its out parameters.
    /// </summary>
    void _SetBuyTipsAction(out Action stopaction, out Action beginaction)
    {
        stopaction = GameStop;
        beginaction = GameRePlay;
    }
    


    

}

public enum GameState
{
    begin,
    running,
    stop,
    end,
    crossendpoint,
    anim
}
