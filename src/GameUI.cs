using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameUI : MonoBehaviour
{
    public static Action input_right, inputup_left, inputup_up, inputup_down, inputup_right, inputdown_left, inputdown_right, inputdown_A, input_A, inputup_A;

    public static Action input_left = null;
    private bool longclick_left, longclick_right;

    public static Action stopgame, stopgame_bg, replaygame, replaygame_bg, skipanim, backmenu, nextlv, restartgame;

    private bool tipsshowshop = false;

    private Animator goldwoolanim;

    public Animator stop_menu, stop_repaly, stop_close, lose_bk, lose_gameover, lose_menu, lose_replay, win_coin, win_goldwool, win_backmenu, win_next, win_replay, win_uibk, winskip, gamerunui, loadinganim, helpanim, shop_bk, shop_x;
    public GameObject winui;
    public GameObject[] win_stars;
    public Sprite[] numsprite, buynumsprite;
    public Image[] coinsimage;
    public Image goldwoolimage, wingoldwoolimage, winuibkimage, stopcloseimage,helpbtn,helpcoin,woolbornui;
    public Image[] lvcanbornimage, currentlvcanbornimage, wincoinimage,helpbuynum;
    public RectTransform goldwool;
    public CanvasGroup stopui, gameui, shopui;
    public TiledImage bkimage;
    public Texture[] winbkimages;
    public Sprite helpclose,helpopen,beyondmaxbornsprite;
    public UnityEngine.UI.Button shopbuy_btn;

    private int currentteachnum = 0;
    
    private int maxlvcanborn;

    private Action helpaction;

    private Action buytips;
    private Action endbuytips;

    void Awake()
    {
        GameManager.event_begin.Add(GameBeginEvent);
        GameManager.event_end.Add(GameEndEvent);
        GameManager.event_win.Add(GameToWinEvent);
        GameManager.event_lvgetcoin = SetGetCoin;
        GameManager.goldwoolpos = new Vector2((goldwool.anchoredPosition.x + 79f) / 1920f * Screen.width, Screen.height - (goldwool.anchoredPosition.y - 79) / 1080f * -Screen.height);
        GameManager.HelpUIUpdate = this.UpDateHelpData;
        goldwoolanim = goldwool.GetComponent<Animator>();
    }

    void Start()
    {
        GameManager.event_lvcanborn.Add(SetLvCanBorn);
        GameManager.event_lvgetgoldwool.Add(SetGoldWool);
        FindObjectOfType<AndroidMsg>().buysuccess = this.BuySuccess;

        maxlvcanborn = GameManager.Current_LvCanBorn;
        SetMaxLvCanBorn(maxlvcanborn);

        var gamemanager = GameObject.FindObjectOfType<GameManager>();

        buytips = gamemanager.GameStop;
        endbuytips = gamemanager.GameRePlay;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape) && GameManager.gamestate == GameState.running)
        {
            StopGameEvent();
            if (stopgame != null)
            {
                stopgame_bg();
                stopgame();
            }
        }


        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Menu) && GameManager.gamestate == GameState.running)
            {
                StopGameEvent();
                if (stopgame != null)
                {
                    stopgame_bg();
                    stopgame();
                }
            }
        }

        if (longclick_left)
        {
            if (input_left != null)
            {
                input_left();
            }
        }

        else if (longclick_right)
        {
            if (input_right != null)
            {
                input_right();
            }
        }
    }

    void OnDestroy()
    {
        Clean();
    }

    public static void CleanInput()
    {
        input_left = null;
        input_right = null;
        inputup_left = null;
        inputup_up = null;
        inputup_down = null;
        inputup_right = null;
        inputdown_left = null;
        inputdown_right = null;
        inputdown_A = null;
        input_A = null;
        inputup_A = null;
    }

    public static void Clean()
    {
        stopgame = null;
        stopgame_bg = null;
        replaygame = null;
        skipanim = null;
        backmenu = null;
        nextlv = null;
        restartgame = null;
    }

    public void LeftPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
        longclick_left = true;
        if (inputdown_left != null)
        {
            inputdown_left();
        }
    }

    public void LeftPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        longclick_left = false;
        if (inputup_left != null)
        {
            inputup_left();
        }
    }

    public void RightPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
        longclick_right = true;
        if (inputdown_right != null)
        {
            inputdown_right();
        }
    }

    public void RightPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        longclick_right = false;
        if (inputup_right != null)
        {
            inputup_right();
        }
    }

    public void UpPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void UpPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (inputup_up != null)
        {
            inputup_up();
        }
    }

    public void DownPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void DownPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (inputup_down != null)
        {
            inputup_down();
        }
    }

    public void APutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
        if (inputdown_A != null)
        {
            inputdown_A();
        }
    }

    public void APutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (inputup_A != null)
        {
            inputup_A();
        }
    }

    public void StopBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void StopBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        StopGameEvent();
        if (stopgame != null)
        {
            stopgame_bg();
            stopgame();
        }
    }

    public void StopGameEvent()
    {
        StartCoroutine(StopUIAnimShowIn());
    }

    public void RePlayEvent()
    {
        StartCoroutine(StopUIAnimShowOut());
    }

    void GameBeginEvent()
    {
        loadinganim.SetTrigger("openclose");
        StartCoroutine(BeginLvAnim());
    }

    void GameEndEvent()
    {
        if (GameManager.iswin)
        {
            StartCoroutine(WinUIAnimShowIn());
        }
        else
        {
            StartCoroutine(LoseUIAnimShowIn());
        }
    }

    void GameToWinEvent()
    {
        gamerunui.SetTrigger("showout");
        winskip.enabled = true;
        winskip.SetTrigger("skipin");
    }

    public void SkipBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void SkipBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (skipanim != null)
        {
            skipanim();
        }
    }

    public void BackMenuBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void BackMenuBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (backmenu != null)
        {
            backmenu();
        }
    }

    public void NextBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void NextBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (nextlv != null)
        {
            nextlv();
        }
    }

    public void ReStartBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void ReStartBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        if (restartgame != null)
        {
            restartgame();
        }
    }

    public void RePlayBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void RePlayBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        RePlayEvent();
        if (replaygame != null)
        {
            replaygame();
            replaygame_bg();
        }
    }

    public void HelpBtnPutDown(RectTransform image)
    {
        if (helpaction != null)
            image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void HelpBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;

        if (helpaction != null && GameManager.gamestate != GameState.end)
        {
            if (tipsshowshop)
            {
                buytips();
                StartCoroutine("ShopShowIn");
            }
            
            else
            {
                helpaction();
                helpcoin.enabled = helpbuynum[0].enabled = helpbuynum[1].enabled = helpbuynum[2].enabled = false;
            }
        }
    }




    public void BuyTipsBtnClick()
    {
        shopbuy_btn.interactable = false;
        ApplicationManager.InitGame().PayTips();
    }

    public void ShopCloseBtnPutDown(RectTransform image)
    {
        image.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void ShopCloseBtnPutUp(RectTransform image)
    {
        image.localScale = Vector3.one;
        StartCoroutine("ShopShowOut");
    }

    #region 动画们

    public IEnumerator StopUIAnimShowIn()
    {
        gamerunui.SetTrigger("showout");
        yield return new WaitForSeconds(0.3f);
        stop_menu.gameObject.SetActive(true);
        stop_menu.SetTrigger("showin");

        yield return new WaitForSeconds(0.02f);
        stop_close.gameObject.SetActive(true);
        stop_close.SetTrigger("showin");

        yield return new WaitForSeconds(0.02f);
        stop_repaly.gameObject.SetActive(true);
        stop_repaly.SetTrigger("showin");

        yield return new WaitForSeconds(0.3f);
        stopui.blocksRaycasts = true;
        stop_menu.enabled = stop_close.enabled = stop_repaly.enabled = false;
    }

    public IEnumerator StopUIAnimShowOut()
    {
        stopui.blocksRaycasts = false;
        stop_menu.enabled = stop_close.enabled = stop_repaly.enabled = true;

        stop_repaly.SetTrigger("showout");
        yield return new WaitForSeconds(0.025f);
        stop_close.SetTrigger("showout");
        yield return new WaitForSeconds(0.025f);
        stop_menu.SetTrigger("showout");

        yield return new WaitForSeconds(0.2f);
        gamerunui.SetTrigger("showin");

        yield return new WaitForSeconds(0.3f);
        stop_menu.gameObject.SetActive(false);
        stop_repaly.gameObject.SetActive(false);
        stop_close.gameObject.SetActive(false);
    }

    public IEnumerator LoseUIAnimShowIn()
    {
        yield return new WaitForSeconds(1f);
        gamerunui.SetTrigger("showout");
        lose_bk.gameObject.SetActive(true);
        lose_bk.SetTrigger("showui");

        yield return new WaitForSeconds(0.2f);
        lose_gameover.gameObject.SetActive(true);
        lose_gameover.SetTrigger("showin");

        yield return new WaitForSeconds(0.8f);
        lose_menu.gameObject.SetActive(true);
        lose_replay.gameObject.SetActive(true);

        lose_menu.SetTrigger("showin");
        lose_replay.SetTrigger("showin");
        yield return new WaitForSeconds(0.5f);
        lose_menu.enabled = lose_replay.enabled = false;
    }

    public IEnumerator WinUIAnimShowIn()
    {
        bkimage.texture = winbkimages[UnityEngine.Random.Range(0, winbkimages.Length)];
        winui.SetActive(true);
        win_uibk.SetTrigger("showin");

        yield return null;
        winuibkimage.enabled = true;

        yield return new WaitForSeconds(0.5f);
        win_goldwool.gameObject.SetActive(true);
        win_goldwool.SetTrigger("showin");
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(WinShowGetGoldWool());

        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < GameManager.winstar; i++)
        {
            win_stars[i].SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForSeconds(0.5f);
        win_backmenu.gameObject.SetActive(true);
        win_next.gameObject.SetActive(true);
        win_replay.gameObject.SetActive(true);

        win_backmenu.SetTrigger("showin");
        win_next.SetTrigger("showin");
        win_replay.SetTrigger("showin");
        yield return new WaitForSeconds(0.5f);
        win_backmenu.enabled = win_replay.enabled = win_next.enabled = false;
    }

    IEnumerator WinShowGetCoin()
    {
        int showcoin = 0;
        while (showcoin < GameManager.Lv_GetCoin)
        {
            showcoin += 1;
            SetWinUICoin(showcoin);
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator WinShowGetGoldWool()
    {
        int get_goldwool = 0;
        switch (GameManager.Current_GoldWool)
        {
            case 10:
            case 100:
            case 1: get_goldwool = 1; break;
            case 11:
            case 101:
            case 110: get_goldwool = 2; break;
            case 111: get_goldwool = 3; break;
            default: get_goldwool = 0; break;
        }

        int showgoldwool = 0;
        while (showgoldwool < get_goldwool)
        {
            showgoldwool += 1;
            wingoldwoolimage.sprite = numsprite[showgoldwool];
            yield return new WaitForSeconds(0.1f);
        }
    }

    void SetWinUICoin(int showcoin)
    {
        var data = Mathf.Clamp(showcoin, 0, 99);
        wincoinimage[0].sprite = numsprite[data / 10];
        wincoinimage[1].sprite = numsprite[data % 10];
    }

    void SetGetCoin(int coinnum)
    {
        var getcoin = Mathf.Clamp(coinnum, 0, 9999);

        int digitnumber = 1;
        for (int i = 0; i < coinsimage.Length; i++)
        {
            if (i >= coinsimage.Length - getcoin.ToString().Length)
            {
                coinsimage[i].enabled = true;
                coinsimage[i].sprite = numsprite[(int)((getcoin % (Mathf.Pow(10, digitnumber))) / Mathf.Pow(10, (digitnumber - 1)))];
                digitnumber++;
            }
            else
            {
                coinsimage[i].enabled = false;
            }
        }
    }


    void SetMaxLvCanBorn(int canborn)
    {
        if (canborn <= 0)
        {
            return;
        }

        var data1 = canborn % 10;
        var data10 = canborn / 10;
        lvcanbornimage[0].sprite = buynumsprite[data1];

        if (data10 == 0)
        {
            lvcanbornimage[1].enabled = false;
        }
        else
        {
            lvcanbornimage[1].sprite = buynumsprite[canborn / 10];
        }
    }

    void SetLvCanBorn(int canborn)
    {
        var data = Mathf.Clamp((maxlvcanborn - canborn), 0, 99);

        int digitnumber = 1;
        if (data > 0)
        {
            for (int i = 0; i < currentlvcanbornimage.Length; i++)
            {
                if (i >= currentlvcanbornimage.Length - (data).ToString().Length)
                {
                    currentlvcanbornimage[i].enabled = true;
                    currentlvcanbornimage[i].sprite = numsprite[(int)((data % (Mathf.Pow(10, digitnumber))) / Mathf.Pow(10, (digitnumber - 1)))];
                    digitnumber++;
                }
                else
                {
                    currentlvcanbornimage[i].enabled = false;
                }
            }
        }

        else
        {
            currentlvcanbornimage[0].enabled = false;
            currentlvcanbornimage[1].sprite = numsprite[0];
        }

        if (maxlvcanborn < data)
        {
            woolbornui.sprite = beyondmaxbornsprite;
        }
    }

    void SetGoldWool(int goldwool)
    {
        StartCoroutine(SetGoldWoolAnim(goldwool));
    }

    IEnumerator SetGoldWoolAnim(int goldwool)
    {
        goldwoolanim.enabled = true;
        goldwoolanim.SetTrigger("quake");
        switch (goldwool)
        {
            case 10:
            case 100:
            case 1: goldwoolimage.sprite = numsprite[1]; break;
            case 11:
            case 101:
            case 110: goldwoolimage.sprite = numsprite[2]; break;
            case 111: goldwoolimage.sprite = numsprite[3]; break;
            default: goldwoolimage.sprite = numsprite[0]; break;
        }

        yield return new WaitForSeconds(1f);
        goldwoolanim.enabled = false;
    }
    
    IEnumerator BeginLvAnim()
    {
        loadinganim.enabled = true;
        loadinganim.SetTrigger("open");
        yield return new WaitForSeconds(1.4f);
        loadinganim.SetTrigger("showout");
        gamerunui.SetTrigger("showin");

        yield return new WaitForSeconds(0.5f);
        loadinganim.gameObject.SetActive(false);
        Destroy(loadinganim.gameObject);
        Resources.UnloadUnusedAssets();
    }


    void UpDateHelpData(int buynum, int canbuy, int showshop, Action callback)
    {
        tipsshowshop = showshop == 1 ? true : false;

        if (buynum < 0)
        {
            helpcoin.enabled = helpbuynum[0].enabled = helpbuynum[1].enabled = helpbuynum[2].enabled = false;
        }
        else
        {
            helpcoin.enabled = true;
            SetBuyCoinNum(helpbuynum, buynum, 999);
        }

        if (canbuy == 1)
        {
            helpbtn.sprite = helpopen;
            helpaction = callback;
            StopCoroutine("HelpBtnAnimShowOut");
            StartCoroutine("HelpBtnAnimShowIn");
            StopCoroutine("HelpAnim");
            StartCoroutine("HelpAnim");
        }
        else if (canbuy == 0)
        {
            helpbtn.sprite = helpclose;
            helpaction = null;
            StartCoroutine("HelpBtnAnimShowIn");
            StopCoroutine("HelpAnim");
        }
        else
        {
            helpaction = null;
            StartCoroutine("HelpBtnAnimShowOut");
            StopCoroutine("HelpAnim");
        }
    }

    IEnumerator HelpAnim()
    {
        int i = -2;
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            helpbtn.rectTransform.localEulerAngles = new Vector3(0, 0, i);
            i *= -1;
        }
    }

    IEnumerator HelpBtnAnimShowIn()
    {
        helpanim.gameObject.SetActive(true);
        helpanim.enabled = true;
        helpanim.SetTrigger("showin");
        yield return new WaitForSeconds(0.3f);
        helpanim.enabled = false;
    }

    IEnumerator HelpBtnAnimShowOut()
    {
        helpanim.enabled = true;
        helpanim.SetTrigger("showout");
        yield return new WaitForSeconds(0.3f);
        helpanim.enabled = false;
        helpanim.gameObject.SetActive(false);
    }

    public void SetBuyCoinNum(Image[] images, int data, int max)
    {
        var datanum = Mathf.Clamp(data, 0, max);

        int digitnumber = 1;
        for (int i = 0; i < images.Length; i++)
        {
            if (i >= images.Length - datanum.ToString().Length)
            {
                images[i].enabled = true;
                images[i].sprite = buynumsprite[(int)((datanum % (Mathf.Pow(10, digitnumber))) / Mathf.Pow(10, (digitnumber - 1)))];
                digitnumber++;
            }
            else
            {
                images[i].enabled = false;
            }
        }

        if (data / 100 == 0)
        {
            helpcoin.rectTransform.anchoredPosition = new Vector2(-149f, -185f);
            images[2].rectTransform.anchoredPosition = new Vector2(-109f, -185f);
            images[1].rectTransform.anchoredPosition = new Vector2(-72f, -185f);
        }
        else if (data / 1000 == 0)
        {
            helpcoin.rectTransform.anchoredPosition = new Vector2(-158f, -185f);
            images[2].rectTransform.anchoredPosition = new Vector2(-118f, -185f);
            images[1].rectTransform.anchoredPosition = new Vector2(-83f, -185f);
            images[0].rectTransform.anchoredPosition = new Vector2(-48.5f, -185f);
        }
    }

    IEnumerator ShopShowIn()
    {
        gameui.blocksRaycasts = false;
        shop_bk.SetTrigger("showin");
        yield return new WaitForSeconds(0.3f);
        shop_x.SetTrigger("showin");
        shopui.blocksRaycasts = true;
    }

    IEnumerator ShopShowOut()
    {
        shopui.blocksRaycasts = false;
        shop_x.SetTrigger("showout");
        yield return new WaitForSeconds(0.3f);
        shop_bk.SetTrigger("showout");
        yield return new WaitForSeconds(0.3f);
        gameui.blocksRaycasts = true;
        shopbuy_btn.interactable = true;
        endbuytips();
    }

    void BuySuccess(bool succ)
    {
        if (succ)
        {
            if (helpaction != null)
            {
                helpaction();
                StartCoroutine("ShopShowOut");
            }
        }
        else
        {
            shopbuy_btn.interactable = true;
        }
    }

    #endregion

}
