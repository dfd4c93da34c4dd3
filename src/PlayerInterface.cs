/*
 * Receives hazard and mechanism callbacks from the level's organ pieces and turns them into
 * changes of PlayerStateControl.playerstate and of the shared PlayerData fields: lock flags, chuck
 * slots, wind count and the wool list. It also exposes the Action lists that other player
 * components subscribe to. Clamp and chuck contacts start coroutines that slide the player into
 * place before settling into the clamp or chuck state. Methods returning bool give false while the
 * player is in cantcontrol, telling the caller the contact was refused. Awake must build the lists
 * before other components add handlers in their Start.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInterface : MonoBehaviour
    , OrganLaserInterface
    , OrganClampInterface
    , OrganDoorInterface
    , OrganWindWallInterface
    , OrganBackBoxInterface
    , OrganEndPointInterface
    , OrganSpikesInterface
    , OrganChuckInterface
    , OrganDeadLineInterface
{
    /// <summary>
    /// Every callback dereferences playerdata and playerstatecontrol, so both must be set before
    /// any organ piece calls in.
    /// </summary>
    public PlayerData playerdata;
    public PlayerStateControl playerstatecontrol;
    #region 事件
    #region 玩家状态切换事件
    /// <summary>
    /// 开始休眠状态事件
    /// </summary>
    public List<Action> event_beginsleep;
    /// <summary>
    /// 进入休眠时的活动事件
    /// </summary>
    public List<Action> event_sleeping;
    /// <summary>
    /// 结束休眠状态时候事件
    /// </summary>
    public List<Action> event_endsleep;
    /// <summary>
    /// 开始闲置状态时的事件
    /// </summary>
    public List<Action> event_beginidle;
    /// <summary>
    /// 闲置状态时的活动事件
    /// </summary>
    public List<Action> event_idling;
    /// <summary>
    /// 结束闲置状态的事件
    /// </summary>
    public List<Action> event_endidle;
    /// <summary>
    /// 开始移动状态的事件
    /// </summary>
    public List<Action> event_beginmove;
    /// <summary>
    /// 移动状态内的活动事件
    /// </summary>
    public List<Action> event_moving;
    /// <summary>
    /// 结束移动状态的事件
    /// </summary>
    public List<Action> event_endmove;
    /// <summary>
    /// 开始飞行状态时候的事件
    /// </summary>
    public List<Action> event_beginfly;
    /// <summary>
    /// 飞行状态时的活动事件
    /// </summary>
    public List<Action> event_flying;
    /// <summary>
    /// 结束飞行状态时候的事件
    /// </summary>
    public List<Action> event_endfly;
    /// <summary>
    /// 死亡状态时的事件
    /// </summary>
    public List<Action> event_dead;
    /// <summary>
    /// 动画状态时的事件
    /// </summary>
    public List<Action> event_anim;
    /// <summary>
    /// 玩家销毁事件
    /// </summary>
    public List<Action> event_playerdestory;
    /// <summary>
    /// 进入不可控制的活动事件
    /// </summary>
    public List<Action> event_begincantcontrol;
    /// <summary>
    /// 结束不可控制的活动事件
    /// </summary>
    public List<Action> event_endcantcontrol;
    #endregion
    #region 特殊状态事件
    #region 器官能力相关 
    /// <summary>
    /// 进入到夹具状态时的事件
    /// </summary>
    public List<Action> event_inclamp;
    /// <summary>
    /// 进入到夹具中状态时的事件
    /// </summary>
    public List<Action> event_clamping;
    /// <summary>
    /// 离开夹具状态时的事件
    /// </summary>
    public List<Action> event_outclamp;
    /// <summary>
    /// 开始吸附状态的事件
    /// </summary>
    public List<Action> event_intosuck;
    /// <summary>
    /// 吸附状态的事件
    /// </summary>
    public List<Action> event_sucking;
    /// <summary>
    /// 结束吸附状态的事件
    /// </summary>
    public List<Action> event_outtosuck;
    /// <summary>
    /// 开始吹风状态的事件
    /// </summary>
    public List<Action> event_inwind;
    /// <summary>
    /// 吹风状态内的活动事件
    /// </summary>
    public List<Action> event_winding;
    /// <summary>
    /// 结束吹风状态的事件
    /// </summary>
    public List<Action> event_outwind;
    #endregion
    /// <summary>
    /// 通关事件
    /// </summary>
    public List<Action> event_wingame;
    #region 物体制作相关
    /// <summary>
    /// 到达制作模式事件
    /// </summary>
    public List<Action> event_begincreatwool;
    /// <summary>
    /// 离开制作模式事件
    /// </summary>
    public List<Action> event_endcreatwool;
    /// <summary>
    /// 制作出毛球事件
    /// </summary>
    public List<Action<Vector2>> event_creatonewool;
    /// <summary>
    /// 制作出毛球时破坏回收物件事件
    /// </summary>
    public Action event_creatwooldestory;
    /// <summary>
    /// 销毁毛球事件
    /// </summary>
    public List<Action> event_removeonewool;
    /// <summary>
    /// 销毁所有毛球
    /// </summary>
    public List<Action> event_removeallwool;
    /// <summary>
    /// 将前方毛球拉过来队列最后
    /// </summary>
    public List<Action> event_movetowool;
    /// <summary>
    /// 吐出所有毛球
    /// </summary>
    public List<Action> event_throwwool;
    /// <summary>
    /// 正向吐出所有毛球
    /// </summary>
    public List<Action> event_putdownwool;
    /// <summary>
    /// 检测手臂移动毛球索引
    /// </summary>
    public Action<int> event_checkmovewool;
    #endregion
    #region 音效事件 
    /// <summary>
    /// 创建毛球音效
    /// </summary>
    public Action audio_event_creatwool;
    /// <summary>
    /// 销毁毛球音效
    /// </summary>
    public Action audio_event_removewool;
    /// <summary>
    /// 移动到前方毛球音效
    /// </summary>
    public Action audio_event_movetowool;
    /// <summary>
    /// 平放吐出毛球音效
    /// </summary>
    public Action audio_event_putdownwool;
    /// <summary>
    /// 抛掷毛球音效
    /// </summary>
    public Action audio_event_throwwool;
    /// <summary>
    /// 掉死音效
    /// </summary>
    public Action audio_event_downdead;
    /// <summary>
    /// 机关死音效
    /// </summary>
    public Action audio_event_organ_laserdead;
    /// <summary>
    /// 门箱尖刺死音效
    /// </summary>
    public Action audio_event_organ_doorboxspikesdead;
    #endregion
    /// <summary>
    /// 落地音效
    /// </summary>
    public Action audio_event_toground;
    /// <summary>
    /// 离开夹具事件
    /// </summary>
    public Action event_clampout { get; set; }
    #endregion
    #endregion
    /// <summary>
    /// Building the lists in Awake means they exist before PlayerData.Start adds its handlers.
    /// event_creatwooldestory, event_checkmovewool, event_clampout and the audio actions are not
    /// created here and stay null until assigned, which is why they are null-checked before
    /// calling.
    /// </summary>
    private void Awake()
    {
        Event_Init();
    }
    /// <summary>
    /// 初始化所有事件列表
    /// </summary>
    private void Event_Init()
    {
        event_beginsleep = new List<Action>();
        event_sleeping = new List<Action>();
        event_endsleep = new List<Action>();
        event_beginidle = new List<Action>();
        event_idling = new List<Action>();
        event_endidle = new List<Action>();
        event_beginmove = new List<Action>();
        event_moving = new List<Action>();
        event_endmove = new List<Action>();
        event_beginfly = new List<Action>();
        event_flying = new List<Action>();
        event_endfly = new List<Action>();
        event_dead = new List<Action>();
        event_anim = new List<Action>();
        event_playerdestory = new List<Action>();
        event_begincantcontrol = new List<Action>();
        event_endcantcontrol = new List<Action>();
        event_inclamp = new List<Action>();
        event_clamping = new List<Action>();
        event_outclamp = new List<Action>();
        event_intosuck = new List<Action>();
        event_sucking = new List<Action>();
        event_outtosuck = new List<Action>();
        event_inwind = new List<Action>();
        event_winding = new List<Action>();
        event_outwind = new List<Action>();
        event_wingame = new List<Action>();
        event_begincreatwool = new List<Action>();
        event_endcreatwool = new List<Action>();
        event_creatonewool = new List<Action<Vector2>>();
        event_removeonewool = new List<Action>();
        event_removeallwool = new List<Action>();
        event_movetowool = new List<Action>();
        event_throwwool = new List<Action>();
        event_putdownwool = new List<Action>();
    }
    #region 机关接口实现内容
    #region 激光接口实现
    /// <summary>
    /// 碰到激光时状态切换到死亡
    /// </summary>
    /// <param name="laserobj">触碰到的激光机关对象</param>
    public void LaserHit(GameObject laserobj,GameObject hitobj)
    {
        // Invincibility skips the laser entirely. The dead check makes the death sound play only
        // on the first hit.
        if (playerdata.wudi) return;
        if(playerstatecontrol.playerstate!=PlayerState.dead)
        {
            if (audio_event_organ_laserdead != null) audio_event_organ_laserdead();
            playerstatecontrol.playerstate=PlayerState.dead;
        }
    }
    #endregion
    #region 夹具接口实现
    /// <summary>
    /// 进入夹具状态，进入夹子后移动到夹具上
    /// </summary>
    /// <param name="catchobj">抓住的对象</param>
    /// <param name="clampobj">进入的夹具机关</param>
    public bool InClamp(GameObject clampobj, GameObject catchobj)
    {
        // Refused while a slide coroutine holds the player in cantcontrol.
        if (playerstatecontrol.playerstate != PlayerState.cantcontrol)
        {
            if (playerstatecontrol.playerstate != PlayerState.clampcatch)
            {
                // This value is replaced at once, because MoveToClamp sets cantcontrol before its
                // first yield.
                playerstatecontrol.playerstate = PlayerState.clampcatch;
            }
            // StartCoroutine runs MoveToClamp synchronously up to its first yield, so the state is
            // cantcontrol when this method returns.
            StartCoroutine(MoveToClamp(catchobj, clampobj));
            if (catchobj != gameObject)
            {
                // A wool was caught: the player's own clamp flag is cleared, every wool is
                // unlocked, then only the wool whose object matches catchobj is locked again.
                playerdata.playerislock[0] = false;
                for (int i = 0; i < playerdata.wools.Count; i++)
                {
                    playerdata.wools[i].islock = false;
                    if (playerdata.wools[i].woolobj == catchobj)
                    {
                        playerdata.wools[i].islock = true;
                    }
                }
            }
            else
            {
                // The player itself was caught, so slot 0 of playerislock records the clamp hold.
                playerdata.playerislock[0] = true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 离开夹具状态,解开锁定状态，回到空闲状态
    /// </summary>
    /// <param name="catchobj">夹具机关</param>
    public bool OutClamp(GameObject clampobj, GameObject catchobj)
    {
        // Returns true whenever the player is not in cantcontrol, even if it was not clamped and
        // nothing changed.
        if (playerstatecontrol.playerstate != PlayerState.cantcontrol)
        {
            if (playerstatecontrol.playerstate == PlayerState.clampcatch)
            {
                if (catchobj != gameObject)
                {
                    for (int i = 0; i < playerdata.wools.Count; i++)
                    {
                        if (playerdata.wools[i].woolobj == catchobj)
                        {
                            playerdata.wools[i].islock = false;
                        }
                    }
                }
                else
                {
                    playerdata.playerislock[0] = false;
                }
                // Undoes the parenting from MoveToClamp so the player stops following the clamp.
                transform.parent = null;
                playerstatecontrol.playerstate = PlayerState.idle;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 将移动方向更新到夹具被触碰时离开的方向
    /// </summary>
    /// <param name="dir">移动方向</param>
    public void UpDateMoveDir(Vector3 dir)
    {
        // Overwrites the stored direction on every call; nothing is accumulated.
        playerdata.clampdir = dir;
    }
    #endregion
    #region 开关接口实现
    /// <summary>
    /// 碰到开关时玩家撞到东西死亡或者下压毛球销毁
    /// </summary>
    /// <param name="doorobj">接触到开关对象</param>
    /// <param name="pressureobj">触碰的压力接收对象</param>
    public void DoorPressure(GameObject doorobj, GameObject pressureobj)
    {
        // A crush after death is ignored. Invincibility only protects the player branch; the wool
        // branch runs regardless.
        if (playerstatecontrol.playerstate != PlayerState.dead)
        {
            if (pressureobj.CompareTag("Player"))
            {
                if (playerdata.wudi) return;
                if (audio_event_organ_doorboxspikesdead != null) audio_event_organ_doorboxspikesdead();
                playerstatecontrol.playerstate = PlayerState.dead;
            }
            else if (pressureobj.CompareTag("Wool"))
            {
                // Sequence: optional destroy callback, an animated destroy of every held wool, the
                // list cleared, then every remove-all handler.
                if (event_creatwooldestory != null) event_creatwooldestory();
                for (int i = 0; i < playerdata.wools.Count; i++)
                {
                    // DestoryWool only starts the animation; the pool takes the wool back later
                    // through its callback, so clearing the list right after is enough here.
                    WoolsManager.GetInit().DestoryWool(playerdata.wools[i]);
                }
                playerdata.wools.Clear();
                // These handlers include PlayerData.CleanWools, which with woolisthrow true also
                // destroys the woolsout wools and resets the highlight index.
                for (int i = 0; i < event_removeallwool.Count; i++)
                {
                    event_removeallwool[i]();
                }
                // This reset happens only in the wool branch, never when the player is crushed.
                GameManager.current_playercanborn = 0;
            }
        }
    }
    #endregion
    #region 风墙状态实现
    /// <summary>
    /// 进入风墙机关给状态机切换到风状态
    /// </summary>
    /// <param name="inwindobj">风墙对象</param>
    /// <param name="windvelocity">风力</param>
    public bool InToWindWall(GameObject windwall, GameObject inwindobj, Vector2 windvelocity)
    {
        if (playerstatecontrol.playerstate != PlayerState.cantcontrol)
        {
            // Only the first wall entered sets the velocity and the wind state. For example,
            // entering wall A then B gives a count of 2 with A's velocity kept.
            if (playerstatecontrol.playerstate != PlayerState.inwind)
            {
                playerdata.windvelocity = windvelocity;
                playerstatecontrol.playerstate = PlayerState.inwind;
            }
            // Counted on every accepted entry, including while clamped or sucking, so
            // OutToWindWall can match each exit.
            playerdata.inwindcount++;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 离开风墙机关退出风状态
    /// </summary>
    public bool OutToWindWall(GameObject windwall)
    {
        // Returns false without touching the count during cantcontrol or when no wall is counted,
        // which keeps the count from going below zero. For example, with two walls, leaving one
        // gives a count of 1 and the player stays in wind.
        if (playerstatecontrol.playerstate != PlayerState.cantcontrol&& playerdata.inwindcount>0)
        {
            // The count drops in any state, so a piece that leaves while clamped, sucked or dead
            // is not counted later.
            playerdata.inwindcount--;
            // Only the last wall to be left resets velocity and returns to idle, and only from the
            // wind state.
            if (playerdata.inwindcount == 0 && playerstatecontrol.playerstate == PlayerState.inwind)
            {
                playerdata.windvelocity = Vector2.zero;
                playerstatecontrol.playerstate = PlayerState.idle;
            }
            return true;
        }
        return false;
    }
    #endregion
    #region 箱子接口实现
    /// <summary>
    /// 碰到箱子时玩家撞到东西死亡或者下压毛球销毁
    /// </summary>
    /// <param name="backboxobj">接触到箱体</param>
    /// <param name="pressureobj">触碰的压力接收对象</param>
    public void BackBoxPressure(GameObject backboxobj, GameObject pressureobj)
    {
        // Handled the same way as DoorPressure: the player is killed unless invincible, and a wool
        // clears all held wools and resets GameManager.current_playercanborn.
        if (playerstatecontrol.playerstate != PlayerState.dead)
        {
            if (pressureobj.CompareTag("Player"))
            {
                if (playerdata.wudi) return;
                if (audio_event_organ_doorboxspikesdead != null) audio_event_organ_doorboxspikesdead();
                playerstatecontrol.playerstate = PlayerState.dead;
            }
            else if (pressureobj.CompareTag("Wool"))
            {
                if (event_creatwooldestory != null) event_creatwooldestory();
                for (int i = 0; i < playerdata.wools.Count; i++)
                {
                    WoolsManager.GetInit().DestoryWool(playerdata.wools[i]);
                }
                playerdata.wools.Clear();
                for (int i = 0; i < event_removeallwool.Count; i++)
                {
                    event_removeallwool[i]();
                }
                GameManager.current_playercanborn = 0;
            }
        }
    }
    #endregion
    #region 终点通关实现
    /// <summary>
    /// 通过终点切换进入完成动画状态,通知game通关
    /// </summary>
    /// <param name="y"></param>
    public void InToEnd(float y)
    {
        // There is no state guard, so this runs from any state. The height is stored before the
        // switch to anim, and remove-all handlers run before the win handlers.
        playerdata.wingame_y = y;
        playerstatecontrol.playerstate = PlayerState.anim;
        for (int i = 0; i < event_removeallwool.Count; i++)
        {
            event_removeallwool[i]();
        }
        for (int i = 0; i < event_wingame.Count; i++)
        {
            event_wingame[i]();
        }
    }
    #endregion
    #region 尖刺实现
    /// <summary>
    /// 碰到尖刺时状态切换到死亡
    /// </summary>
    public void SpikesHit(GameObject spikesobj)
    {
        // Same pattern as LaserHit, with the door, box and spikes death sound.
        if (playerdata.wudi) return;
        if (playerstatecontrol.playerstate != PlayerState.dead)
        {
            if (audio_event_organ_doorboxspikesdead != null) audio_event_organ_doorboxspikesdead();
            playerstatecontrol.playerstate = PlayerState.dead;
        }
    }
    #endregion
    #region 吸盘实现
    /// <summary>
    /// 碰到吸盘接触吸到吸盘中时移动到吸盘中心
    /// </summary>
    /// <param name="suckingobj">碰到的物体</param>
    /// <param name="center">吸盘中心</param>
    public bool InToChuck(GameObject chuckobj,GameObject chuckingobj,Vector3 center,int dir)
    {
        // Refused while a slide is under way.
        if (playerstatecontrol.playerstate != PlayerState.cantcontrol)
        {
            // Only the first contact slides the player. Later contacts while already sucking just
            // record their slot and lock.
            if (playerstatecontrol.playerstate != PlayerState.sucking)
            {
                StartCoroutine(MoveToChuck(chuckingobj, center));
            }
            // dir must be 0 to 3, matching the keys of chucklist and the length of playerislock.
            playerdata.chucklist[dir] = chuckingobj;
            if (chuckingobj != gameObject)
            {
                // Only the matching wool is locked. Other wools keep their lock state, unlike in
                // InClamp.
                for (int i = 0; i < playerdata.wools.Count; i++)
                {
                    if(playerdata.wools[i].woolobj==chuckingobj)
                    {
                        playerdata.wools[i].islock = true;
                    }
                }
            }
            else
            {
                playerdata.playerislock[dir] = true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 离开吸盘时解除锁定，全部解除后返回空闲状态
    /// </summary>
    /// <param name="suckingobj">离开的物体</param>
    public bool OutToChuck(GameObject chuckobj,GameObject outobj,int dir)
    {
        if (playerstatecontrol.playerstate != PlayerState.cantcontrol)
        {
            // Outside the sucking state nothing changes, but true is still returned.
            if (playerstatecontrol.playerstate == PlayerState.sucking)
            {
                if (outobj != gameObject)
                {
                    for (int i = 0; i < playerdata.wools.Count; i++)
                    {
                        if (playerdata.wools[i].woolobj == outobj)
                        {
                            playerdata.wools[i].islock = false;
                        }
                    }
                }
                else
                {
                    playerdata.playerislock[dir] = false;
                }
                // The slot is cleared only if it still holds this object, so a newer object
                // recorded under the same dir is kept.
                if (playerdata.chucklist[dir] == outobj) playerdata.chucklist[dir] = null;
                // Idle returns only when all four slots are empty and all four player locks are
                // off. For example, held on sides 0 and 2, leaving side 0 keeps the player
                // sucking.
                if (playerdata.chucklist[0] == null 
                    && playerdata.chucklist[1] == null
                    && playerdata.chucklist[2] == null
                    && playerdata.chucklist[3] == null
                    && playerdata.playerislock[0] == false
                    && playerdata.playerislock[1] == false
                    && playerdata.playerislock[2] == false
                    && playerdata.playerislock[3] == false)
                {
                    playerstatecontrol.playerstate = PlayerState.idle;
                }
            }
            return true;
        }
        return false;
    }
    #endregion

    #region 死亡线实现
    /// <summary>
    /// 碰到死亡限直接死掉
    /// </summary>
    public void DeadLineHit(GameObject hitobj)
    {
        // Wools pass through. Any other object kills, whatever the current state or the wudi flag.
        if (hitobj.CompareTag("Wool"))
            return;
        if (audio_event_downdead != null) audio_event_downdead();
        playerstatecontrol.playerstate = PlayerState.dead;
    }
    #endregion


    #endregion


    #region 吸盘管理
    /// <summary>
    /// 放置到吸盘的中心
    /// </summary>
    /// <param name="chuckingobj">吸盘碰到的物体</param>
    /// <param name="center">吸盘中心</param>
    /// <returns></returns>
    private IEnumerator MoveToChuck(GameObject chuckingobj, Vector3 center)
    {
        // Set before the first yield, so InClamp, InToChuck and the other bool callbacks refuse
        // contacts during the slide.
        playerstatecontrol.playerstate = PlayerState.cantcontrol;
        // The offset from the touching object to the chuck centre, applied to the player. For
        // example, object at (2,0), centre (3,1), player at (0,0): the offset is (1,1), so movepos
        // is (1,1).
        Vector3 dir = (center - chuckingobj.transform.position).normalized;
        dir *= Vector3.Distance(chuckingobj.transform.position, center);
        Vector3 movepos = transform.position + dir;
        float lerp = 0;
        // The lerp factor rises by 0.1 per frame, so the slide ends after at most 10 frames; the
        // summed steps stop just short of 1, so the position is then set to the target.
        while (lerp <= 1 && transform.position != movepos)
        {
            // Each frame lerps from the current position, so the motion eases out. The first pass
            // uses factor 0 and does not move.
            transform.position = Vector3.Lerp(transform.position, movepos, lerp);
            lerp += 0.1f;
            yield return null;
        }
        transform.position = movepos;
        // A hazard met on the way leaves the player dead.
        if (playerstatecontrol.playerstate == PlayerState.dead) yield break;
        // Reached only if the slide was not interrupted by death.
        playerstatecontrol.playerstate = PlayerState.sucking;
    }
    #endregion

    #region 夹具管理
    /// <summary>
    /// 夹具时移动到夹子内侧
    /// </summary>
    /// <param name="catchobj">碰到物体位置</param>
    /// <param name="parent">夹子对象位置</param>
    /// <returns></returns>
    private IEnumerator MoveToClamp(GameObject catchobj, GameObject parent)
    {
        playerstatecontrol.playerstate = PlayerState.cantcontrol;
        float lerp = 0;
        // This loop has no position check and no final snap. It runs until the factor passes 1,
        // about ten frames.
        while (lerp <= 1)
        {
            // The target is the clamp's local point one unit below its pivot, recomputed every
            // frame in world space so it follows a moving or rotating clamp.
            Vector3 dir = (parent.transform.TransformPoint(-Vector3.up) - catchobj.transform.position).normalized;
            dir *= Vector3.Distance(catchobj.transform.position, parent.transform.TransformPoint(-Vector3.up));
            // Shifts the player by the gap between the caught object and that point, so the caught
            // object, not the player's pivot, is aimed at it.
            Vector3 movepos = transform.position + dir;
            transform.position = Vector3.Lerp(transform.position, movepos, lerp);
            lerp += 0.1f;
            yield return null;
        }
        // A hazard met on the way leaves the player dead, not caught.
        if (playerstatecontrol.playerstate == PlayerState.dead) yield break;
        // Parenting makes the player ride the clamp until OutClamp sets the parent back to null.
        transform.parent = parent.transform;
        playerstatecontrol.playerstate = PlayerState.clampcatch;
    }
    #endregion
}
