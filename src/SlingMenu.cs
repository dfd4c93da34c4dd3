/*
 * Drives a level-select carousel: cards in lvimage are scaled and placed around a centre index,
 * dragged or flicked with the pointer, and tapped to enter an unlocked level or to open a purchase
 * panel for the first locked one. Update turns input into a new middleindex, then SetBackImage and
 * the OffsetPos coroutine ease every card and three cross-fading backgrounds to that layout.
 * Purchases with coins or stars are saved through GameDataManager and end in an unlock animation.
 * A shop panel buys coins through ApplicationManager payments or a share action, whose results
 * arrive through the AndroidMsg callbacks set in Awake. The cantmove flag and the CanvasGroup
 * group keep input off the carousel while panels or animations run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

//主菜单
public class SlingMenu : MonoBehaviour {
    public int movegrid = 1;                        //  每次最大滑动格数
    public List<int> buyforcoin;                    //  卡通币购买列表
    public List<int> buyforstar;                    //  星星购买列表
    public AnimationCurve unlockcurve_x;            //  解锁动画曲线
    public AnimationCurve unlockcurve_y;            //  解锁动画曲线
    public Animator buybk;                          //  购买界面背景动画
    public Animator coinbuyanim;                    //  卡通币购买动画
    public Animator starbuyanim;                    //  星星购买动画
    public Animator closebuy;                       //  关闭购买界面动画
    public Animator shopui;                         //  商店界面
    public Animator shop_x_ui;                      //  购物车
    public List<Image> lvimage;                     //  图片列表
    public List<Sprite> lvsprite;                   //  图片
    public List<Sprite> backgroundsprtie;           //  背景
    public List<Sprite> datanum_sprite;             //  数字图片
    public List<Sprite> buynum_sprite;              //  + 数字图片
    public Image[] coinsimage;                      //  卡通币数值
    public Image[] bigcoinsimage;                   //  星星数值
    public Image[] backimage;                       //  三个背景
    public Image[] coinbuy;                         //  卡通币需求
    public Image[] bigcoinbuy;                      //  星星需求
    public Image buycoinicon;                       //  卡通币  图标
    public Image buystaricon;                       //  星星  图标
    public Button coinbuy_btn;                      //  卡通币购买按键
    public Button bigcoinbuy_btn;                   //  星星购买按键
    public GameObject buy_ui;                       //  购买界面
    public GameObject unlock;                       //  解锁物体
    public CanvasGroup group;
    public CanvasGroup shopgroup;
    public AndroidMsg msg;
    public Sprite getfreecoinsprite;
    public Image freelookvideo;             //  免费观看广告的图片
    public Button freebtn;
    /// <summary>
    /// Index of the card laid out at the centre; every layout method measures each card's offset
    /// from it.
    /// </summary>
    private int middleindex=0;                      //  中间的索引
    private bool ismove;                            //  是否移动
    private bool cantmove;                          //  是否可以移动
    private bool isbuying;                          //  正在购买
    private Vector3 downpos;                        //  按下的坐标
    private Vector3 uppos;                          //  松开的坐标
    private float screenwidth;                      //  屏幕宽度
    /// <summary>
    /// Card index recorded by ChickImage or OnBuyBtn during the current press; -1 means none, and
    /// it is reset on every release.
    /// </summary>
    private int chickindex = -1;
    /// <summary>
    /// First locked level, which equals the count of unlocked levels; only this level can be
    /// bought, and backgrounds are capped just below it.
    /// </summary>
    private int beginlockindex;
    /// <summary>
    /// Seconds the current drag has lasted; on release it separates a slow drag from a flick.
    /// </summary>
    private float counttime;
    /// <summary>
    /// Prices of the level shown in the purchase panel, kept so ShopClose can refresh the buttons.
    /// </summary>
    private int buycoin;
    private int  buybigcoin;
    private string[] giftlist;
    /// <summary>
    /// Size lost per card of distance from the centre: offsets 0, 1 and 2 give 600x800, 480x640 and
    /// 360x480.
    /// </summary>
    private float scaleoffset = 0.2f;

    /// <summary>
    /// Coins granted when the pending payment or share succeeds; set to -1 once the result arrives.
    /// </summary>
    private int buytype;

    /// <summary>
    /// Static, so it survives scene loads: entering a level stores the centre index here and the
    /// menu reopens on that card; -1 opens on the first locked level.
    /// </summary>
    public static int MIDDLELV = -1;
    void Awake()
    {
        beginlockindex = GameDataManager.Init().GetLvLock();                   //  解锁到哪个关卡
        middleindex = MIDDLELV == -1 ? beginlockindex : MIDDLELV;
        middleindex = Mathf.Clamp(middleindex, 0, 5);
        cantmove = false;
        screenwidth = Screen.width;
        counttime = 0;

        // Payment and share results from the platform layer are routed to these two handlers.
        msg.buysuccess = BuySuccess;
        msg.wxsharesuccess = PlayVideoSuccess;
        ApplicationManager.InitGame().CheckMenuMusic();

        // Seconds since the last rewarded share was saved; the free-coin button stays disabled for
        // 600 seconds after it, and PlayVideoSuccess writes that time.
        double _leftsec = DateTime.Now.Subtract(DateTime.Parse(GameDataManager.Init().GetAdsLookTime())).TotalSeconds;
        if(_leftsec < 600)
        {
            freebtn.interactable = false;
        }
    }
    void Start()
    {
        SetImageSprite(beginlockindex);
        SortImage(middleindex);
        SetBackImage(middleindex);
        SetDataNum(coinsimage,GameDataManager.Init().GetPlayerCoin(), 9999);
        SetDataNum(bigcoinsimage, GameDataManager.Init().GetPlayerAllStar(), 999);
    }

    void Update()
    {
        // Set while the back button is held or the purchase panel is open, so no drag or tap
        // reaches the carousel.
        if (cantmove) return;

        if (Input.GetKey(KeyCode.Escape))
        {
            Application.LoadLevel(1);
        }

        if (Input.GetMouseButtonDown(0))
        {
            downpos = Input.mousePosition;
            counttime = 0;
        }
        if (Input.GetMouseButton(0) && !ismove)
        {
            // Any horizontal movement past 0.1 pixels turns the press into a drag, so only a press
            // held still counts as a tap.
            if (Mathf.Abs(Input.mousePosition.x - downpos.x) > 0.1f)
            {
                ismove = true;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            uppos = Input.mousePosition;
            if (ismove)
            {
                ismove = false;

                // Drag length in cards: the screen width maps to movegrid cards, e.g. a 540-pixel
                // drag on a 1080-pixel screen with movegrid 1 gives 0.5.
                float direction = Mathf.Abs(downpos.x -uppos.x) / screenwidth * movegrid;

                // A drag longer than 0.15 seconds is slow: the centre moves only if the centre
                // card has been pushed more than 200 units off centre, and then by whole cards
                // opposite the side it was pushed to.
                if(counttime > 0.15f)
                {
                    if (Mathf.Abs(lvimage[middleindex].rectTransform.localPosition.x) > 200)
                    {
                        // With movegrid 3 and direction 1.2 the centre shifts ceil(0.7) = 1 card,
                        // and above 2.5 it shifts the full 3; with movegrid 1 this first range is
                        // empty, so only the second branch applies.
                        if (direction > 0.5f && direction < movegrid - 0.5f)
                        {
                            middleindex += (int)Mathf.Sign(lvimage[middleindex].rectTransform.localPosition.x)* -Mathf.CeilToInt(direction - 0.5f);
                        }
                        else if (direction > movegrid - 0.5f)
                        {
                            middleindex += (int)Mathf.Sign(lvimage[middleindex].rectTransform.localPosition.x) * -(movegrid);
                        }
                    }
           
                    // Clamping keeps the index on an existing card before the backgrounds and
                    // layout are rebuilt.
                    middleindex = Mathf.Clamp(middleindex, 0, lvimage.Count-1);
                    SetBackImage(middleindex);
                    // OffsetPos eases all cards toward the layout around the new centre; its 0.05
                    // step takes about twenty frames.
                    StartCoroutine("OffsetPos", 0.05f);
                }                //  判断是否滑到一半以上，以及将中心物体置为次级物体
                else if (direction > 0.5f)
                {
                    // Quick flick over half a card: _side is the side the centre card was pushed
                    // to (0 at the centre), and the jump is 4, 3 or 2 cards for flicks under 0.05,
                    // under 0.1 or up to 0.15 seconds, e.g. a 0.07-second flick with the centre
                    // card left of centre raises the centre by 3.
                    int _side = Mathf.Abs(lvimage[middleindex].rectTransform.localPosition.x) < 0.1f ? 0 : (int)Mathf.Sign(Mathf.CeilToInt(lvimage[middleindex].rectTransform.localPosition.x));
                    if (counttime < 0.05f)
                    {
                        middleindex += _side * (-4);
                    }
                    else if (counttime < 0.1f)
                    {
                        middleindex += _side * (-3);
                    }
                    else 
                    {
                        middleindex += _side * (-2);
                    }
                    //每次终点的中心索引
                    middleindex = Mathf.Clamp(middleindex, 0, lvimage.Count - 1);
                    SetBackImage(middleindex);
                    // The step grows with frame time, so the ease lasts roughly a third of a
                    // second whatever the frame rate.
                    StartCoroutine("OffsetPos", Time.deltaTime * 3);
                }
                else
                {
                    // Drag too short: the cards ease back to the unchanged centre.
                    SetBackImage(middleindex);
                    StartCoroutine("OffsetPos", Time.deltaTime * 3);
                }                                                   //  滑动距离未达到，则回到原位
            }
            else
            {
                // A press without a drag is a tap: tapping the centre card opens its level only if
                // it is unlocked, storing the index for ChooseMenu and in MIDDLELV.
                if (chickindex == middleindex)
                {
                    if (chickindex < beginlockindex)
                    {
                        CancelListenClick();
                        ChooseMenu.lv = middleindex;
                        MIDDLELV = middleindex;
                        Application.LoadLevel("ChooseScene");
                    }
                }
                else if (chickindex != -1)
                {
                    // Tapping a side card makes it the centre instead of opening it, easing over
                    // about a fifth of a second.
                    middleindex = chickindex;
                    SetBackImage(middleindex);
                    StartCoroutine("OffsetPos", Time.deltaTime * 5);
                }
            }
            downpos = Vector3.zero;
            chickindex = -1;
            counttime = 0;
        }

        if (ismove)
        {
            // Live drag preview: each frame every card is placed between two layouts according to
            // how far the pointer has moved.
            counttime += Time.deltaTime;

            float _direction = Input.mousePosition.x - downpos.x;          //  X偏移量， 正值则滑到了左格子， 负值则滑到了右格子
            // 除以屏幕宽度得到移动格数
            float _fragment = Mathf.Abs(_direction) / screenwidth * movegrid;
            int _fragmentside = -(int)Mathf.Sign(_direction);// 正值为左， 负值为右。
            // Example with movegrid 3 on a 1000-pixel screen: dragging 500 pixels left gives
            // _direction -500, _fragment 1.5 and side +1, so _newwantpos is middleindex + 1 and
            // the remaining fraction is 0.5, halfway toward the layout centred on middleindex + 2.
            int _newwantpos = middleindex + _fragmentside * (Mathf.CeilToInt(_fragment) - 1);           //  中心位置值越大， 显示的位置就越靠左， 所以和偏移量相反
            _fragment -= Mathf.CeilToInt(_fragment) - 1;

            //边界值判断
            if (_newwantpos <= 0 && _fragmentside < 0 ||
                _newwantpos >= lvimage.Count - 1 && _fragmentside > 0)
            {
                // Dragging past the first or last card leaves the layout as it was for this frame.
                return;
            }

            for (int i = 0; i < lvimage.Count; i++)
            {

                // _willoffset measures from the layout being left and _notoffset from its
                // neighbour in the drag direction; _fragment blends the two.
                int _willoffset = i - _newwantpos;
                int _notoffset = i - (_newwantpos + _fragmentside);

                float _willscale = 1 - Mathf.Abs(_willoffset) * scaleoffset;
                float _notscale = 1 - Mathf.Abs(_notoffset) * scaleoffset;
                lvimage[i].rectTransform.sizeDelta = Vector2.Lerp(new Vector2(_willscale * 600, _willscale * 800), new Vector2(_notscale * 600, _notscale * 800), _fragment);
                // The position uses the size set on the previous line, so GetPos sees the blended
                // size.
                lvimage[i].rectTransform.localPosition = Vector3.Lerp(GetPos(_willoffset, lvimage[i].rectTransform.sizeDelta), GetPos(_notoffset, lvimage[i].rectTransform.sizeDelta), _fragment);
                SetBackImageSprite(_newwantpos);
                // Backgrounds fade toward the previous level when dragging toward lower indices,
                // otherwise toward the next; that second fade is skipped when both sprites match,
                // which happens once the next level is locked because SetBackImageSprite caps
                // indices below beginlockindex.
                if (_fragmentside < 0)
                {
                    backimage[1].color = new Color(1, 1, 1,Mathf.Lerp(1,0,_fragment));
                    backimage[0].color = new Color(1, 1, 1, Mathf.Lerp(0, 1, _fragment));
                }
                else if(backimage[1].sprite != backimage[2].sprite)  //判断三者不相同的情况
                {
                    backimage[1].color = new Color(1, 1, 1, Mathf.Lerp(1, 0, _fragment));
                    backimage[2].color = new Color(1, 1, 1, Mathf.Lerp(0, 1, _fragment));
                }
            }
        }
    }

    /// <summary>
    /// 点击跳转下一关
    /// </summary>
    public void ChickImage(int index)
    {
        // Records a card index; the next release in Update centres that card, or opens its level
        // if it is already the centre and unlocked.
        chickindex = index;
    }

    /// <summary>
    /// 根据偏移值缩放及设置位置
    /// </summary>
    private void SortImage(int middleindex)
    {
        // Places every card at once with no easing; Start uses it for the opening layout.
        for (int i = 0; i < lvimage.Count; i++)
        {
            int _offset = i - middleindex;
            float _scale = 1 - Mathf.Abs(_offset) * scaleoffset;
            lvimage[i].rectTransform.sizeDelta = new Vector2(_scale * 600, _scale * 800);
            lvimage[i].rectTransform.localPosition = GetPos(_offset, lvimage[i].rectTransform.sizeDelta);
        }
    }

    /// <summary>
    /// 根据偏移值获取物体坐标
    /// </summary>
    Vector3 GetPos(int offset, Vector2 sizedelta)
    {
        int _abs = Mathf.Abs(offset);
        // The raw value is the card's outer edge, with gaps shrinking by 60 per step outward;
        // subtracting half the width gives its centre: offset 0 at width 600 gives 300 - 300 = 0,
        // offset 1 at width 480 gives 780 + 20 - 240 = 560, offset 2 at width 360 gives 1140 + 40
        // - 180 = 1000, and negative offsets mirror these.
        int _x = (int)(600 * (0.5f + _abs*(0.8f-0.1f*(_abs-1)))* Mathf.Sign(offset)  + offset * 20 - sizedelta.x * 0.5f * Mathf.Sign(offset));
        float _y = 0;
        // The centre card sits at y 110; side cards hang half their height below a fixed line,
        // e.g. offset 1 at height 640 gives 362 - 320 = 42 and offset 2 at height 480 gives 258 -
        // 240 = 18.
        if (_abs == 0)
        {
            _y = 110;
        }
        else if (_abs == 1)
        {
            _y = 362-sizedelta.y*0.5f;
        }
        else
        {
            _y = 258 -sizedelta.y*0.5f;
        }
        return new Vector3(_x, _y, 0);
    }


    /// <summary>
    /// 移动到指定中心位置， 并设定缩放
    /// </summary>
    IEnumerator OffsetPos(float lerptime)
    {
        float _lerp = 0;
        // Each frame moves every card a growing fraction _lerp of the remaining way to its target,
        // so motion eases out and the last pass, with _lerp near 1, lands almost on target.
        while (_lerp <= 1)
        {
            _lerp = Mathf.Clamp01(_lerp);
            for (int i = 0; i < lvimage.Count; i++)
            {
                int _offset = i - middleindex;
                float _scale = 1 - Mathf.Abs(_offset) * scaleoffset;
                lvimage[i].rectTransform.sizeDelta = Vector2.Lerp(lvimage[i].rectTransform.sizeDelta, new Vector2(_scale * 600, _scale * 800), _lerp);
                lvimage[i].rectTransform.localPosition = Vector3.Lerp(lvimage[i].rectTransform.localPosition, GetPos(_offset, lvimage[i].rectTransform.sizeDelta), _lerp);
            }
            _lerp += lerptime;
            yield return null;
        }
    }

    /// <summary>
    /// 设置图片
    /// </summary>
    void SetImageSprite(int beginlock)
    {
        for (int i = 0; i < lvimage.Count; i++)
        {
            // Each card needs a child named bugbtn carrying a Button, its purchase button.
            Button _bugbtn = lvimage[i].transform.FindChild("bugbtn").GetComponent<Button>();
            // Locked cards show the placeholder lvsprite[6] and their buy button, but only the
            // first locked card's button responds; e.g. beginlock 2 gives art on cards 0 and 1, an
            // active buy button on card 2 and inactive ones beyond.
            if (i >= beginlock)
            {
                lvimage[i].sprite = lvsprite[6];                                         //  未解锁的显示 ？
                _bugbtn.gameObject.SetActive(true);
                if (i > beginlock)
                {
                    _bugbtn.interactable = false;
                }
                else if(i == beginlock)
                {
                    _bugbtn.interactable = true;
                }
            }
            else
            {
                lvimage[i].sprite = lvsprite[i];                                        //  已解锁的显示相应图片
                _bugbtn.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 背景设定
    /// </summary>
    void SetBackImageSprite(int middleindex)
    {
        // Slot 0 holds the previous level's background, 1 the current and 2 the next; clamping to
        // unlocked levels makes locked cards reuse the last unlocked background.
        backimage[1].sprite = backgroundsprtie[Mathf.Clamp(middleindex, 0, beginlockindex - 1)];
        backimage[0].sprite = backgroundsprtie[Mathf.Clamp(middleindex - 1, 0, beginlockindex - 1)];
        backimage[2].sprite = backgroundsprtie[Mathf.Clamp(middleindex + 1, 0, beginlockindex - 1)];
    }

    /// <summary>
    /// 移开手设置背景
    /// </summary>
    void SetBackImage(int middleindex)
    {
        // Only the middle layer stays visible, clearing any half-finished cross-fade left by a
        // drag.
        Color _nocolor = new Color(1, 1, 1, 0);
        backimage[2].color = _nocolor;
        backimage[0].color = _nocolor;
        backimage[1].color = new Color(1, 1, 1, 1);
        SetBackImageSprite(middleindex);
    }

    /// <summary>
    /// 返回主菜单
    /// </summary>
    public void OnBackBtnDown(Image btn)
    {
        btn.transform.localScale = new Vector3(1.2f,1.2f,1);
        // Input stays frozen while the back button is held; releasing it leaves the scene.
        cantmove = true;
    }

    public void OnBackBtnUp(Image btn)
    {
        btn.transform.localScale = Vector3.one;

        Application.LoadLevel(1);
    }

    /// <summary>
    /// 购买界面关闭
    /// </summary>
    public void OnBackBuyBtnDown(Image btn)
    {
        btn.transform.localScale = new Vector3(1.2f, 1.2f, 1);
    }

    public void OnBackBuyBtnUp(Image btn)
    {
        btn.transform.localScale = Vector3.one;
        // Closing without a purchase: the panel slides out with no unlock animation and the stored
        // prices are cleared.
        StartCoroutine(BuyUIAnimShowOut(false));
        buycoin = 0;
        buybigcoin = 0;
        cantmove = false;
        ActiveListenClick();
    }

    /// <summary>
    /// 购买方式 卡通币购买关卡
    /// </summary>
    public void OnBuyForCoin()
    {
        // isbuying blocks repeat taps until the unlock animation ends or the shop is closed.
        if (isbuying)
            return;
        isbuying = true;
        // With enough coins the level is paid for and unlocked at once: beginlockindex grows by
        // one and is saved with the new coin total.
        if(GameDataManager.Init().GetPlayerCoin() >= buycoin)
        {
            beginlockindex++;
            GameDataManager.Init().SetPlayerCoin(GameDataManager.Init().GetPlayerCoin() - buycoin);
            GameDataManager.Init().SetLvLock(beginlockindex);
            GameDataManager.Init().SetCurrentLv(beginlockindex, 0);
            SetDataNum(coinsimage, GameDataManager.Init().GetPlayerCoin(), 9999);
            StartCoroutine(BuyUIAnimShowOut(true));
            buycoin = 0;
            buybigcoin = 0;
        }
        else
        {
            // Too few coins: the shop opens over the panel and isbuying stays set until ShopClose.
            StartCoroutine("ShopUIShowIn");
        }
    }

    /// <summary>
    /// 购买方式  星星购买关卡
    /// </summary>
    public void OnBuyForBigCoin()
    {
        // There is no star check here; the star button is only interactable when SetBuyDataNum
        // found enough stars, and no stars are spent, so the price acts as a minimum total of
        // stars earned.
        if (isbuying)
             return;
        isbuying = true;
        beginlockindex++;
        GameDataManager.Init().SetLvLock(beginlockindex);
        GameDataManager.Init().SetCurrentLv(beginlockindex, 0);
        StartCoroutine(BuyUIAnimShowOut(true));
        buycoin = 0;
        buybigcoin = 0;
    }

    /// <summary>
    /// 点击购买关卡按键
    /// </summary>
    public void OnBuyBtn(int index)
    {
        // Pressing a side card's buy button only marks it to be centred on release; the panel
        // opens only for the centre card when it is the first locked level.
        if (index != middleindex)
        {
            chickindex = index;
        }
        else
        {
            if (middleindex == beginlockindex)
            {
                // Prices come from buyforstar and buyforcoin at the level's own index.
                SetBuyDataNum(buyforstar[middleindex],buyforcoin[middleindex]);
                cantmove = true;
                CancelListenClick();
                StartCoroutine(BuyUIAnimShowIn());
            }
        }
    }

    /// <summary>
    /// 设置数据值
    /// </summary>
    /// <param name="images"></param>
    /// <param name="data"></param>
    public void SetDataNum(Image[] images, int data, int max)
    {
        // Values above max show as max; digits fill the enabled images from the lowest index up,
        // ones digit first, and leading images are hidden, e.g. 37 in four images hides images 0
        // and 1, puts 7 in image 2 and 3 in image 3.
        int datanum = Mathf.Clamp(data, 0, max);
        int digitnumber = 1;
        for (int i = 0; i < images.Length; i++)
        {
            if (i >= (images.Length - datanum.ToString().Length))
            {
                images[i].enabled = true;
                images[i].sprite = datanum_sprite[(int)(datanum % (Mathf.Pow(10.0f, digitnumber)) / Mathf.Pow(10.0f, digitnumber - 1))];
                digitnumber++;
            }
            else
            {
                images[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// 设置购买需求
    /// </summary>
    private void SetBuyDataNum(int bigcoin, int coin)
    {
        buycoin = coin;
        buybigcoin = bigcoin;
        // The coin button stays clickable when coins fall short, only greyed to 126/255, so a tap
        // can open the shop; the star button is disabled instead when stars fall short.
        coinbuy_btn.interactable = true;
        ColorBlock _btncolor = coinbuy_btn.colors;
        _btncolor.normalColor = GameDataManager.Init().GetPlayerCoin() >= coin ? Color.white : new Color(126.0f/255.0f,126.0f/255.0f,126.0f/255.0f);
        _btncolor.highlightedColor = GameDataManager.Init().GetPlayerCoin() >= coin ? Color.white : new Color(126.0f / 255.0f, 126.0f / 255.0f, 126.0f / 255.0f);
        coinbuy_btn.colors = _btncolor;
        bigcoinbuy_btn.interactable = GameDataManager.Init().GetPlayerAllStar() >= buybigcoin ? true : false;
        SetBuyCoin(coinbuy, coin, 9999);
        SetBuyStar(bigcoinbuy, bigcoin, 99);
    }

    /// <summary>
    /// 设置购买需求UI适应位置
    /// </summary>
    private void SetBuyCoin(Image[] images, int data, int max)
    {
        // Builds a centred row of icon, the sprite at buynum_sprite index 10, then the digits most
        // significant first; e.g. for 50 the width is 66 + 3×65 = 261, half 130.5, so the icon
        // sits at x -97.5, sprite 10 at -27, 5 at 38 and 0 at 103.
        float _width = 66;
        List<Image> _glyphs = new List<Image>();
        int datanum = Mathf.Clamp(data, 0, max);
        int _index = datanum.ToString().Length-1;
        for (int i = 0; i < images.Length; i++)
        {
            if (i <= _index)
            {
                images[i].enabled = true;
                images[i].sprite = buynum_sprite[(int)(datanum % Mathf.Pow(10.0f, i + 1) / Mathf.Pow(10.0f, i))];
                _width += 65.0f;
                _glyphs.Add(images[i]);
            }
            else if(i == _index + 1)
            {
                images[i].enabled = true;
                images[i].sprite = buynum_sprite[10];
                _width += 65.0f;
                _glyphs.Add(images[i]);
            }
            else
            {
                images[i].enabled = false;
            }
        }

        float _halfwidth = _width * 0.5f;

        buycoinicon.rectTransform.anchoredPosition = new Vector2(-(_halfwidth - 33), 3.5f);
        int _placed = 0;
        for (int j = _glyphs.Count - 1; j >= 0; j--)
        {
            _glyphs[j].rectTransform.anchoredPosition = new Vector2(-(_halfwidth - (103.5f + _placed * 65.0f)), 3.5f);
            _placed++;
        }
    }

    /// <summary>
    /// 设置购买需求UI适应位置
    /// </summary>
    private void SetBuyStar(Image[] images, int data, int max)
    {
        // Same centring with a wider icon and no extra glyph, values above 99 showing as 99; e.g.
        // for 12 the width is 87 + 130 = 217, putting the icon at -65, 1 at 16 and 2 at 81.
        float _width = 87f;
        List<Image> _glyphs = new List<Image>();
        int datanum = Mathf.Clamp(data, 0, max);
        int _index = datanum.ToString().Length - 1;
        for (int i = 0; i < images.Length; i++)
        {
            if (i <= _index)
            {
                images[i].enabled = true;
                images[i].sprite = buynum_sprite[(int)(datanum % Mathf.Pow(10.0f, (i + 1)) / Mathf.Pow(10.0f, i))];
                _width += 65.0f;
                _glyphs.Add(images[i]);
            }
            else
            {
                images[i].enabled = false;
            }
        }

        float _halfwidth = _width * 0.5f;

        buystaricon.rectTransform.anchoredPosition = new Vector2(-(_halfwidth - 43.5f), 0);
        int _placed = 0;
        for (int j = _glyphs.Count - 1; j >= 0; j--)
        {
            _glyphs[j].rectTransform.anchoredPosition = new Vector2(-(_halfwidth - (124.5f + _placed * 65.0f)), 0);
            _placed++;
        }
    }

    //使不能点击界面上其他的东西
    private void CancelListenClick()
    {
        // Turns off interaction and raycasts for everything under group while a panel is up.
        group.interactable = false;
        group.blocksRaycasts = false;
    }

    //使能点击界面上其他的东西
    private void ActiveListenClick()
    {
        group.interactable = true;
        group.blocksRaycasts = true;
    }

    //购买界面弹出动画
    private IEnumerator BuyUIAnimShowIn()
    {
        // The background enters first, then after 0.3 s the coin, star and close parts 0.05 s
        // apart; their animators run only for this sequence and are disabled again after 0.5 s.
        buy_ui.SetActive(true);
        buybk.SetTrigger("showin");
        yield return new WaitForSeconds(0.3f);
        closebuy.enabled = starbuyanim.enabled = coinbuyanim.enabled = true;
        coinbuyanim.gameObject.SetActive(true);
        coinbuyanim.SetTrigger("showin");
        yield return new WaitForSeconds(0.05f);
        starbuyanim.gameObject.SetActive(true);
        starbuyanim.SetTrigger("showin");
        yield return new WaitForSeconds(0.05f);
        closebuy.gameObject.SetActive(true);
        closebuy.SetTrigger("showin");
        yield return new WaitForSeconds(0.5f);
        closebuy.enabled = starbuyanim.enabled = coinbuyanim.enabled = false;
    }

    //购买界面下发动画
    private IEnumerator BuyUIAnimShowOut(bool buysucc)
    {
        // The exit runs in reverse order before the panel objects are deactivated.
        closebuy.enabled = starbuyanim.enabled = coinbuyanim.enabled = true;
        closebuy.SetTrigger("showout");
        yield return new WaitForSeconds(0.05f);
        starbuyanim.SetTrigger("showout");
        yield return new WaitForSeconds(0.05f);
        coinbuyanim.SetTrigger("showout");
        yield return new WaitForSeconds(0.25f);
        buybk.SetTrigger("showout");
        yield return new WaitForSeconds(0.3f);
        closebuy.gameObject.SetActive(false);
        starbuyanim.gameObject.SetActive(false);
        coinbuyanim.gameObject.SetActive(false);
        buy_ui.SetActive(false);
        closebuy.enabled = starbuyanim.enabled = coinbuyanim.enabled = false;
        if (buysucc)
        {
            // After a purchase the centre card follows the two unlock curves for about a hundred
            // frames; the narrow windows show the unlock object near 0.3 and refresh card art and
            // backgrounds near 0.8, which now include the bought level because beginlockindex was
            // already raised.
            float _lerp = 0;
            Vector3 _orginpos = lvimage[middleindex].rectTransform.position;
            while (_lerp <= 1)
            {
                _lerp += 0.01f;
                Debug.Log(_lerp);
                if (_lerp > 0.3f && _lerp < 0.32f)
                {
                    unlock.SetActive(true);
                }
                else if (_lerp > 0.8f && _lerp < 0.82f)
                {
                    SetImageSprite(beginlockindex);
                    SetBackImage(middleindex);
                }
                lvimage[middleindex].rectTransform.position = new Vector3(_orginpos.x + unlockcurve_x.Evaluate(_lerp), _orginpos.y + unlockcurve_y.Evaluate(_lerp), _orginpos.z);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(1f);
            unlock.SetActive(false);
            // isbuying clears only after the unlock effect ends, so no second purchase can start
            // during it.
            isbuying = false;
        }
        // Input returns 0.4 s later whether or not a purchase was made.
        yield return new WaitForSeconds(0.4f);
        ActiveListenClick();
        cantmove = false;
    }


    //购物车弹出
    private IEnumerator ShopUIShowIn()
    {
        // Shop input depends on shopgroup.blocksRaycasts, turned on as the shop slides in and off
        // after it leaves.
        shopgroup.blocksRaycasts = true;
        shopui.SetTrigger("showin");
        yield return new WaitForSeconds(0.45f);
        shop_x_ui.enabled = true;
        shop_x_ui.SetTrigger("showin");
        yield return new WaitForSeconds(0.5f);
        shop_x_ui.enabled = false;
    }

    //购物车下降
    private IEnumerator ShopUIShowOut()
    {
        shop_x_ui.enabled = true;
        shop_x_ui.SetTrigger("showout");
        yield return new WaitForSeconds(0.4f);
        shop_x_ui.enabled = false;
        shopui.SetTrigger("showout");
        yield return new WaitForSeconds(0.5f);
        shopgroup.blocksRaycasts = false;
    }

    //购买界面关闭
    public void ShopClose()
    {
        StartCoroutine("ShopUIShowOut");
        // Clearing isbuying allows a new purchase; prices are reapplied so the buttons reflect any
        // coins bought in the shop.
        isbuying = false;
        SetBuyDataNum(buybigcoin, buycoin);
    }

    /// <summary>
    /// 购买卡通币
    /// </summary>
    /// <param name="rmb">买价</param>
    public void BuyCoin(int rmb)
    {
        // Maps the price to the coins it grants (6 gives 150, 12 gives 500, 20 gives 1500) and
        // starts the matching payment; shop input stays blocked until BuySuccess runs.
        switch (rmb)
        {
            case 6:
                //此价格6元
                buytype = 150;
                ApplicationManager.InitGame().PayNum1();
                break;
            case 12:
                //此价格12元
                buytype = 500;
                ApplicationManager.InitGame().PayNum2();
                break;
            case 20:
                //此价格20元
                buytype = 1500;
                ApplicationManager.InitGame().PayNum3();
                break;
        }
        shopgroup.blocksRaycasts = false;
    }

    public void FreeGetCoin()
    {
        ApplicationManager.InitGame().WXShare();
        // A successful share grants 10 coins through PlayVideoSuccess.
        buytype = 10;
        shopgroup.blocksRaycasts = false;
    }

    private void BuySuccess(bool succ)
    {
        if (succ)
        {
            // The counter animation starts from the old total before the new total is saved.
            StartCoroutine(CoinAddAnim(GameDataManager.Init().GetPlayerCoin(), GameDataManager.Init().GetPlayerCoin() + buytype));
            GameDataManager.Init().SetPlayerCoin(GameDataManager.Init().GetPlayerCoin() + buytype);
        }
        else
        {
            // On failure the shop takes input again; on success CoinAddAnim does this when it
            // ends.
            shopgroup.blocksRaycasts = true;
        }
        buytype = -1;
    }

    private void PlayVideoSuccess(bool succ)
    {
        if (succ)
        {
            StartCoroutine(CoinAddAnim(GameDataManager.Init().GetPlayerCoin(), GameDataManager.Init().GetPlayerCoin() + buytype));
            GameDataManager.Init().SetPlayerCoin(GameDataManager.Init().GetPlayerCoin() + buytype);
            // The saved time starts the 600-second cooldown that Awake checks.
            GameDataManager.Init().SetAdsLookTime(DateTime.Now.ToString());
            freelookvideo.sprite = getfreecoinsprite;
            freebtn.interactable = false;
        }
        else
        {
            shopgroup.blocksRaycasts = true;
        }
        buytype = -1;
    }

    IEnumerator CoinAddAnim(int orgincoin, int nowcoin)
    {
        int _orgincoin = orgincoin;
        int upcoin = nowcoin - orgincoin;
        // Adds ceil(gain/100) per frame for 101 frames, capped at the final total by SetDataNum;
        // e.g. 150 coins step by 2 and arrive after 75 frames, 10 coins step by 1 and arrive after
        // 10.
        int fpscoin = Mathf.CeilToInt(upcoin / 100.0f);
        for (int i = 0; i <= 100; i++)
        {
            _orgincoin += fpscoin;
            SetDataNum(coinsimage, _orgincoin, nowcoin);
            yield return null;
        }
        shopgroup.blocksRaycasts = true;
    }

}
