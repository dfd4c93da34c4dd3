/*
 * Holds the player's per-run state that other player components share: wool lists, lock flags,
 * wind data, chuck slots and the invincibility flag. Wool wraps one pooled wool GameObject and
 * drives its Animator through three parameters. In Start, PlayerData subscribes its handlers to
 * the PlayerInterface event lists. Death and remove-all events destroy wools, throw and put-down
 * events move them from wools to woolsout, and create-mode events toggle their warning animation.
 * Which list a handler works on depends on woolisthrow.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wool as tracked by the player. Each instance comes from the WoolsManager pool and is
/// returned to it there.
/// </summary>
public class Wool
{
    public GameObject woolobj;//毛球预制体
    public Vector3 wool_dir;//每个毛球的方向
    /// <summary>
    /// Set while a clamp or chuck holds this wool. It is cleared when that piece lets go and again
    /// when the pool takes the wool back.
    /// </summary>
    public bool islock;//毛球是否绑定
    private Animator woolanim;//毛球效果动画
    public BoxCollider2D woolcollider;
    /// <summary>
    /// 毛球初始化
    /// </summary>
    /// <param name="obj">毛球物体</param>
    public Wool(GameObject obj,Vector3 dir)
    {
        woolobj = obj;
        wool_dir = dir;
        // Both components are looked up once here, so obj must carry an Animator and a
        // BoxCollider2D for the methods below to work.
        woolanim = woolobj.GetComponent<Animator>();
        woolcollider = obj.GetComponent<BoxCollider2D>();
    }
    /// <summary>
    /// 播放毛球即将销毁动画
    /// </summary>
    /// <param name="animopen">动画状态</param>
    public void ReadyDestoryAnim(bool animopen)
    {
        woolanim.SetBool("readydestory", animopen);
    }
    /// <summary>
    /// 播放毛球销毁动画
    /// </summary>
    public void DestoryAnim()
    {
        woolanim.SetTrigger("destory");
    }
    /// <summary>
    /// 设置上一个毛球方向标识
    /// </summary>
    /// <param name="istarget">标识状态</param>
    public void SetTarget(bool istarget)
    {
        woolanim.SetBool("target", istarget);
    }
}
public class PlayerData : MonoBehaviour
{
    [HideInInspector] public Vector3 clampdir;//甩动拉鼻涕移动方向
    public PlayerInterface playerinterface;//玩家方法
    /// <summary>
    /// Four flags indexed like chucklist. Index 0 also marks the player itself being held by a
    /// clamp.
    /// </summary>
    [HideInInspector] public bool[] playerislock;//是否绑定（左右上下）
    [HideInInspector] public bool woolisthrow;//毛球是否进入吐出状态
    [HideInInspector] public Vector2 windvelocity;//风墙的力度
    [HideInInspector] public int inwindcount;//当前在几个风墙内
    [HideInInspector] public float wingame_y;//玩家进入终点需要到达的位置
    public List<Wool> wools = new List<Wool>();//吸进去的毛球列表
    public List<Wool> woolsout = new List<Wool>();//将要吐出来的毛球列表（销毁时候使用）
    /// <summary>
    /// -1 and -2 both mean no wool is highlighted.
    /// </summary>
    [HideInInspector] public int moveindex = -1;//相向各个毛球的索引
    public Sprite woolsprite;//毛球图片      
    public Sprite movewoolsprite;//前方毛球图片
    public Dictionary<int, GameObject> chucklist;//吸入玩家的物体（左右上下）
    public bool wudi;//是否无敌
    private void Awake()
    {
        InitChuckList();
        playerislock = new bool[4];
        woolisthrow = true;
        inwindcount = 0;
    }
    private void Start()
    {
        // Relies on PlayerInterface.Awake having built these lists, since Unity runs Awake on
        // active objects before any Start. event_checkmovewool is assigned rather than added,
        // replacing any earlier handler.
        playerinterface.event_dead.Add(CleanWools);
        playerinterface.event_removeallwool.Add(CleanWools);
        playerinterface.event_throwwool.Add(OutWoolEvent);
        playerinterface.event_putdownwool.Add(OutWoolEvent);
        playerinterface.event_checkmovewool = SetMoveWool;
        playerinterface.event_begincreatwool.Add(ToCreatModeWoolAnmim);
        playerinterface.event_endcreatwool.Add(OutCreatModeWoolAnim);
    }
    /// <summary>
    /// 初始化吸进去的物体列表
    /// </summary>
    private void InitChuckList()
    {
        chucklist = new Dictionary<int, GameObject>();
        // Keys 0 to 3 are preset because callers read chucklist[dir] directly, and reading a
        // missing key throws.
        chucklist.Add(0, null);
        chucklist.Add(1, null);
        chucklist.Add(2, null);
        chucklist.Add(3, null);
    }

    /// <summary>
    /// 当玩家之前拉出毛球进行吐出动作时，转移毛球到输出列表
    /// </summary>
    private void OutWoolEvent()
    {
        for (int i = 0; i < wools.Count; i++)
        {
            woolsout.Add(wools[i]);
        }
        // Highlights are cleared while wools still holds the moved wools; clearing the list first
        // would leave their target flag on.
        SetMoveWool(-1);
        wools.Clear();
    }
    /// <summary>
    /// 清除毛球
    /// </summary>
    private void CleanWools()
    {
        // With woolisthrow true only woolsout is destroyed, otherwise only wools. Either way the
        // highlight index is reset afterwards.
        if (woolisthrow)
        {
            for (int i = 0; i < woolsout.Count; i++)
            {
                WoolsManager.GetInit().DestoryWool(woolsout[i]);
            }
            woolsout.Clear();
        }
        else
        {
            for (int i = 0; i < wools.Count; i++)
            {
                WoolsManager.GetInit().DestoryWool(wools[i]);
            }
            wools.Clear();
        }
        SetMoveWool(-1);
    }
    /// <summary>
    /// 设置前一个毛球动画状态
    /// </summary>
    /// <param name="index">设置索引</param>
    private void SetMoveWool(int index)
    {
        moveindex = index;
        for (int i = 0; i < wools.Count; i++)
        {
            wools[i].SetTarget(false);
        }
        // For example, SetMoveWool(2) with four wools turns the flag off on all four, then on for
        // wools[2] only.
        if (moveindex != -1 && moveindex != -2) wools[index].SetTarget(true);
    }
    /// <summary>
    /// 播放毛球制作动画
    /// </summary>
    private void ToCreatModeWoolAnmim()
    {
        // The same list choice as CleanWools decides which wools show the warning animation.
        if (woolisthrow==true)
        {
            for (int i = 0; i < woolsout.Count; i++)
            {
                woolsout[i].ReadyDestoryAnim(true);
            }
        }
        else
        {
            for (int i = 0; i < wools.Count; i++)
            {
                wools[i].ReadyDestoryAnim(true);
            }
        }
    }
    /// <summary>
    /// 关闭毛球制作动画
    /// </summary>
    private void OutCreatModeWoolAnim()
    {
        if (woolisthrow==true)
        {
            for (int i = 0; i < woolsout.Count; i++)
            {
                woolsout[i].ReadyDestoryAnim(false);
            }
        }
        else
        {
            for (int i = 0; i < wools.Count; i++)
            {
                wools[i].ReadyDestoryAnim(false);
            }
        }
    }
}
