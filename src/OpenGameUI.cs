/*
 * Runs the title screen: on wake it picks a random unlocked world, applies the music setting,
 * shows the coin total and wires three callbacks on msg for purchase, share and exit results.
 * Button handlers scale the pressed button, then buy, toggle music, open the about panel or open
 * the shop. The shop coroutines swap CanvasGroup raycast blocking between the title, shop and
 * about panels. A purchase or share stores its coin amount in buytype and blocks the shop until
 * the matching callback credits coins through CoinAddAnim. openshop and exitui decide what the
 * Escape key does.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OpenGameUI : MonoBehaviour
{
    //游戏标题
    public Animator wolfanim;
    public GameObject[] worlds;

    //设置部分
    public Sprite[] musicsprite;
    public Image musicimage;
    public Material wolfmat;
    public CanvasGroup group_openscene;
    public CanvasGroup group_shop;
    public CanvasGroup group_about;
    //视频免费获取
    public Sprite getfreecoinsprite;
    public Image freelookvideo;
    public Image aboutinfo;
    public Button freebtn;
    public Sprite[] num;
    //商城部分
    public Animator shopui;
    public Animator musicui;
    public Animator moregameui;
    public Animator aboutui;
    public Animator shopbkui;
    public Animator shop_x_ui;
    public Animator about_x_ui;

    //货币
    public Image[] currentplayercoin;

    public AndroidMsg msg;
    public AudioListener audiolistener;
    //购买的类型
    private int buytype;

    //退出游戏检测
    private bool exitui;
    //是否打开商城，关于
    private bool openshop;

    void Awake()
    {
        Application.targetFrameRate = 60;
        ApplicationManager.InitGame();
        // Random.Range with ints excludes the upper bound, so with GetLvLock() at 3 one of worlds
        // 0 to 2 is shown; the array must have at least that many entries.
        worlds[UnityEngine.Random.Range(0, GameDataManager.Init().GetLvLock())].SetActive(true);
        SetMusicUI(musicimage.rectTransform);
        wolfanim.speed = 0.8f;
        wolfanim.SetBool("isWalk", true);
        wolfmat.SetColor("_Color", Color.white);
        ApplicationManager.InitGame().CheckMenuMusic();
        // Muting goes through the global listener volume, 1 when music is on and 0 when off, the
        // same rule MusicBtnPutUp applies after a toggle.
        AudioListener.volume = ApplicationManager.GameMusicOpen ? 1 : 0;
        //初始化金币
        SetDataNum(currentplayercoin, GameDataManager.Init().GetPlayerCoin(), 9999);
        buytype = -1;
        openshop = false;
        //注册android事件
        msg.buysuccess = BuySuccess;
        msg.wxsharesuccess = PlayVideoSuccess;
        msg.exitgame = ExitGame;
        //判断广告免费播放
        var time = DateTime.Now.Subtract(DateTime.Parse(GameDataManager.Init().GetAdsLookTime())).TotalSeconds;
        if (time < 600)
        {
            freebtn.interactable = false;
        }
    }

    //初始化数据，测试用
    private void Reset()
    {
        var gamedb = GameDataManager.Init();
        gamedb.SetLvLock(1);
        gamedb.SetPlayerAllStar(0);
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                Debug.Log(i + "-" + j + "\t" + gamedb.GetLvStar(i + "-" + j));
                gamedb.SetLvStar(i + "-" + j, 0);
            }
        }
    }
    void Start()
    {
        SetFreeBtn();
        shopui.SetTrigger("showin");
        musicui.SetTrigger("showin");
        moregameui.SetTrigger("showin");
        aboutui.SetTrigger("showin");
    }

    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so a held key closes the shop or
        // asks to exit once. exitui stops ExitGame from being requested again until the exit
        // callback answers with false.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!exitui)
            {
                if (!openshop)
                {
                    ApplicationManager.InitGame().ExitGame();
                    exitui = true;
                }
                else if (openshop)
                {
                    ShopClose();
                }
            }
        }
    }

    public void StartBtnPutUp()
    {
        // The scene is chosen by build index 2, so reordering the build list changes which scene
        // the start button opens.
        Application.LoadLevel(2);
    }

    public void BuyBtnPutDown(RectTransform rect)
    {
        rect.localScale = new Vector2(1.1f, 1.1f);
    }
    public void BuyBtnPutUp(RectTransform rect)
    {
        rect.localScale = Vector2.one;
        // The shop opens asynchronously and takes input only after ShopUIShowIn's two waits, about
        // 0.95 seconds.
        StartCoroutine("ShopUIShowIn");
    }

    public void MusicBtnPutDown(RectTransform rect)
    {
        rect.localScale = new Vector2(1.1f, 1.1f);
    }
    public void MusicBtnPutUp(RectTransform rect)
    {
        rect.localScale = Vector2.one;
        // Flips the session flag, then lets ApplicationManager update the menu music before the
        // listener volume and the icon follow the new value.
        ApplicationManager.GameMusicOpen = !ApplicationManager.GameMusicOpen;
        ApplicationManager.InitGame().SetMenuBGM();
        AudioListener.volume = ApplicationManager.GameMusicOpen ? 1 : 0;
        SetMusicUI(rect);
    }


    public void MoreGameBtnPutDown(RectTransform rect)
    {
        rect.localScale = new Vector2(1.1f, 1.1f);
    }
    public void MoreGameBtnPutUp(RectTransform rect)
    {
        rect.localScale = Vector2.one;
        ApplicationManager.InitGame().MoreGame();
    }

    public void AboutBtnPutDown(RectTransform rect)
    {
        rect.localScale = new Vector2(1.1f, 1.1f);
    }
    public void AboutBtnPutUp(RectTransform rect)
    {
        rect.localScale = Vector2.one;
        // Title-screen buttons stop receiving clicks while the about panel is open; AboutClose
        // reverses each of these four steps.
        group_openscene.blocksRaycasts = false;
        aboutinfo.enabled = true;
        about_x_ui.SetTrigger("showin");
        group_about.blocksRaycasts = true;
    }
    public void AboutClose()
    {
        group_about.blocksRaycasts = false;
        aboutinfo.enabled = false;
        about_x_ui.SetTrigger("showout");
        group_openscene.blocksRaycasts = true;
    }
    public void ShopClose()
    {
        StartCoroutine("ShopUIShowOut");
    }

    /// <summary>
    /// The price passed from the button picks both the payment call and the coins granted: 6 gives
    /// 150, 12 gives 500, 20 gives 1500; buytype holds that amount until BuySuccess adds it.
    /// </summary>
    public void BuyCoin(int rmb)
    {
        switch (rmb)
        {
            case 6:
                buytype = 150; ApplicationManager.InitGame().PayNum1();
                break;
            case 12:
                buytype = 500; ApplicationManager.InitGame().PayNum2();
                break;
            case 20:
                buytype = 1500; ApplicationManager.InitGame().PayNum3();
                break;
        }
        //屏蔽商店按钮
        group_shop.blocksRaycasts = false;
    }

    public void FreeGetCoin()
    {
        ApplicationManager.InitGame().WXShare();
        // A successful share grants these 10 coins through PlayVideoSuccess, which also stamps the
        // time that Awake uses for its cooldown.
        buytype = 10;
        //屏蔽商店按钮
        group_shop.blocksRaycasts = false;
    }
    private void SetMusicUI(RectTransform rect)
    {
        // Index 1 is the music-on sprite and 0 the off sprite, so musicsprite needs at least two
        // entries.
        musicimage.sprite = ApplicationManager.GameMusicOpen ? musicsprite[1] : musicsprite[0];
        //修改边框距离
        rect.sizeDelta = new Vector2(ApplicationManager.GameMusicOpen ? 216 : 236.7f, rect.sizeDelta.y);
    }

    private IEnumerator ShopUIShowIn()
    {
        // openshop is set at the start, so from here Escape routes to ShopClose instead of asking
        // to exit.
        openshop = true;
        group_openscene.blocksRaycasts = false;
        shopui.SetTrigger("showout");
        musicui.SetTrigger("showout");
        moregameui.SetTrigger("showout");
        aboutui.SetTrigger("showout");
        shopbkui.SetTrigger("showin");
        yield return new WaitForSeconds(0.45f);
        // The close button's Animator runs only while its trigger plays and is disabled again
        // after 0.5 seconds, holding the pose reached; shop input opens only after that.
        shop_x_ui.enabled = true;
        shop_x_ui.SetTrigger("showin");
        yield return new WaitForSeconds(0.5f);
        shop_x_ui.enabled = false;
        group_shop.blocksRaycasts = true;
    }

    private IEnumerator ShopUIShowOut()
    {
        // Shop input is blocked first so no purchase can start during the close; the title buttons
        // return and openshop clears only after the full 0.9 seconds.
        group_shop.blocksRaycasts = false;
        shop_x_ui.enabled = true;
        shop_x_ui.SetTrigger("showout");
        yield return new WaitForSeconds(0.4f);
        shop_x_ui.enabled = false;
        shopui.SetTrigger("showin");
        musicui.SetTrigger("showin");
        moregameui.SetTrigger("showin");
        aboutui.SetTrigger("showin");
        shopbkui.SetTrigger("showout");
        yield return new WaitForSeconds(0.5f);
        group_openscene.blocksRaycasts = true;
        openshop = false;
    }

    /// <summary>
    /// 设置系统数字（补0）
    /// </summary>
    public void SetDataNum(Image[] images, int data, int max)
    {
        // The slots run right to left (slot 0 rightmost) and the low slots are hidden. With 4 slots
        // and a value of 37, slots 0 and 1 are hidden, slot 2 shows 7 and slot 3 shows 3.
        int datanum = Mathf.Clamp(data, 0, max); int digitnumber = 1;
        // num is indexed by the digit, so it needs sprites for 0 through 9; a negative value
        // clamps to 0 and shows only a 0 in slot Length - 1.
        for (int i = 0; i < images.Length; i++)
        {
            if (i >= images.Length - datanum.ToString().Length)
            {
                images[i].enabled = true;
                // digitnumber counts digits from the right as i rises. With 37 the first shown slot
                // gets 37 % 10 / 1 = 7, the ones digit, on the right of the tens. The value is clamped
                // to max, so a number with more digits than there are slots goes out of range low.
                images[i].sprite = num[(int)(datanum % Mathf.Pow(10, digitnumber) / Mathf.Pow(10, digitnumber - 1))];
                digitnumber++;
            }
            else
            {
                images[i].enabled = false;
            }
        }
    }

    private void BuySuccess(bool succ)
    {
        if (succ)
        {
            // Both totals are read before SetPlayerCoin, so the animation counts from the old
            // balance to the new one while the stored value updates at once; group_shop stays
            // blocked until CoinAddAnim ends, whereas a failed payment unblocks it straight away.
            StartCoroutine(CoinAddAnim(GameDataManager.Init().GetPlayerCoin(), GameDataManager.Init().GetPlayerCoin() + buytype));
            GameDataManager.Init().SetPlayerCoin(GameDataManager.Init().GetPlayerCoin() + buytype);
        }
        else
        {
            group_shop.blocksRaycasts = true;
        }
        buytype = -1;
    }

    private void PlayVideoSuccess(bool succ)
    {
        if (succ)
        {
            StartCoroutine(CoinAddAnim(GameDataManager.Init().GetPlayerCoin(), GameDataManager.Init().GetPlayerCoin() + buytype));
            GameDataManager.Init().SetPlayerCoin(GameDataManager.Init().GetPlayerCoin() + buytype);
            //记录免费获取时间
            GameDataManager.Init().SetAdsLookTime(DateTime.Now.ToString());
            // The free button goes non-interactable now, as Awake also makes it on later visits
            // within 600 seconds.
            freelookvideo.sprite = getfreecoinsprite;
            freebtn.interactable = false;
        }
        else
        {
            group_shop.blocksRaycasts = true;
        }
        buytype = -1;
    }

    private void ExitGame(bool succ)
    {
        // Receives the answer to the exit prompt: true quits, false clears exitui so Update may
        // ask again on the next Escape.
        if (succ)
        {
            Application.Quit();
        }
        else
        {
            exitui = false;
        }
    }

    private IEnumerator CoinAddAnim(int orgincoin, int nowcoin)
    {
        int _orgincoin = orgincoin;
        int upcoin = nowcoin - orgincoin;
        // Spreads the gain over up to 201 frames. With 40 coins and a gain of 150, fpscoin is
        // ceil(0.75) = 1, so frames show 41 to 190 and then stay at 190 because SetDataNum clamps
        // to nowcoin; with a gain of 1500, fpscoin is 8 and the clamp holds from the 188th frame.
        int fpscoin = Mathf.CeilToInt(upcoin / 200f);
        for (int i = 0; i <= 200; i++)
        {
            _orgincoin += fpscoin;
            SetDataNum(currentplayercoin, _orgincoin, nowcoin);
            yield return null;
        }
        // Shop input returns only after all 201 frames, about 3.4 seconds at the 60 fps targeted
        // in Awake.
        group_shop.blocksRaycasts = true;
    }

    private void SetFreeBtn()
    {
        // Before this fixed date the free-coin image and button component are disabled outright;
        // from then on both are enabled, and interactable alone decides whether the button can be
        // pressed.
        var enddate = DateTime.Parse("2015-11-16");
        var result = DateTime.Compare(enddate, DateTime.Now);
        if (result > 0)
        {
            freelookvideo.enabled = false;
            freebtn.enabled = false;
        }
        else
        {
            freelookvideo.enabled = true;
            freebtn.enabled = true;
        }
    }
}
