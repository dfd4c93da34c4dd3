/*
 * Runs the player's wool-making mode: while enabled it rebinds the keyboard and on-screen inputs,
 * shows the creation UI, and builds a chain of wool segments outward from the player. Each frame
 * Update calls CheckBorn, which asks CheckFunc per direction whether a segment can be placed and
 * stores the target (bornpos), the player shift (backdir) and any box push (boxdir,
 * organboxcollider) in four direction-indexed slots. A direction press goes through
 * InputCreatWool, which starts WaitWoolBorn to add a segment at the chain head (beforecreatwool),
 * or RemoveWoolAnim when the press reverses the last direction in beforecreatdir. Both coroutines
 * hold the state at cantcontrol while animating and then restore the saved state, which also
 * blocks further input. SpaceBtnUp hands control back to PlayerNormalControl by disabling this
 * component, and OnDisable then settles the level counter and raises the end events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shares the wool list with PlayerData and reads and writes the GameManager counters, so other
/// components see every segment added or removed here.
/// </summary>
public class PlayerCreatWoolControl : MonoBehaviour
{
    //玩家操作
    public PlayerNormalControl playernormalcontrol;

    //接口集
    public PlayerInterface playerinterface;

    //数据集
    public PlayerData playerdata;

    //状态集
    public PlayerStateControl playerstatecontrol;

    //撞击层
    public LayerMask mask;
    /// <summary>
    /// maskcheckall is used by the locked-chain branch of CheckFunc and by CheckAllWools unless the
    /// player is sucking, in which case mask is used there.
    /// </summary>
    public LayerMask maskcheckall;
    /// <summary>
    /// Used in place of mask for the one-cell probe in CheckFunc when CheckBorn runs in first mode
    /// (finished or no wools).
    /// </summary>
    public LayerMask firstcheckmask;

    //UI层
    public Transform creatui;
    /// <summary>
    /// Shows two digits through woolnumsprite, so both GameManager counts must stay within that
    /// array's length.
    /// </summary>
    public Transform woolnumui;
    /// <summary>
    /// Arrow renderers indexed 0 up, 1 down, 2 left, 3 right; this differs from the slot order of
    /// bornpos, backdir and boxdir.
    /// </summary>
    public SpriteRenderer[] uidir;
    /// <summary>
    /// Slot 0 shows GameManager.current_playercanborn and slot 1 shows GameManager._playercanborn.
    /// </summary>
    public SpriteRenderer[] woolcount;

    //包体
    public Sprite[] woolnumsprite;
    /// <summary>
    /// Its localScale.x is read as the facing sign, both for placing woolnumui and for deciding
    /// when to shift the camera.
    /// </summary>
    public Transform wolftran;

    //制作前的方向向量
    private List<Vector3> beforecreatdir;

    //玩家Transform
    private Transform player_tran;

    //总共毛线
    List<Wool> wools;

    //标记玩家初始状态
    PlayerState orginstate;

    //记录制毛线前的最后一个物体的Transform用于生成毛线
    Transform beforecreatwool;

    //判断完成制作
    private bool finishcreat;
    //判断能否左边生成
    private bool checkbornleft;
    //判断能否右边生成
    private bool checkbornright;
    //判断能否上边生成
    private bool checkbornup;
    //判断能否下边生成
    private bool checkborndown;

    //碰撞ui前置毛线，用于碰撞处理移动
    Collider2D[] organboxcollider; 

    //碰撞范围
    float collidersize;

    //生成过毛线
    bool havecreat;

    //是否触地
    bool toground;

    //当前生成毛线数量
    int borncount;

    //生成的目标位置
    Vector3[] bornpos;
  
    //玩家与物体最后的方向
    Vector3[] backdir;

    //箱子方向
    Vector3[] boxdir;

	/// <summary>
	/// Registers stop, win, death and destroy handlers once for the object's lifetime; most of them
	/// end up in SpaceBtnUp.
	/// </summary>
	private void Awake()
    {
        // Same list instance as playerdata.wools, so Add and RemoveAt here change the player's
        // data directly.
        wools = playerdata.wools;
        GameManager.event_stop.Add(GameStopEvent);
        playerinterface.event_wingame.Add(SpaceBtnUp);
        playerinterface.event_dead.Add(SpaceBtnUp);
        // Assigned rather than added, so it replaces any handler already held in
        // event_creatwooldestory.
        playerinterface.event_creatwooldestory = SpaceBtnUp;
        beforecreatdir = new List<Vector3>();
        player_tran = transform;
        // The chain head starts at the player; each new segment becomes a child of the current
        // head and then the head itself.
        beforecreatwool = gameObject.transform;
        finishcreat = false;
        // One unit is the cell size the distance tests compare against; a gap counts as blocking
        // when gap plus any push room is under this value.
        collidersize = 1f;
        // Slot index for a unit direction is ((int)(3*x+y)+3)/2: left (-1,0) gives 0, down (0,-1)
        // gives 1, up (0,1) gives 2, right (1,0) gives 3.
        organboxcollider = new Collider2D[4];
        bornpos = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        backdir = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        boxdir = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    }

    /// <summary>
    /// Runs on every entry into the mode, clearing and rebinding both input sources so the previous
    /// mode's handlers no longer fire.
    /// </summary>
    void OnEnable()
    {
        // Keeps the state at cantcontrol for two end-of-frames, so neither Update's direction
        // check nor InputCreatWool acts in the first frames.
        StartCoroutine("WaitOneTime");
        // Test_GameInput is cleared before the four directions and space are bound; GameUI below
        // is cleared and bound the same way.
        Test_GameInput.Clean();
        Test_GameInput.inputup_a = CreatLeft;
        Test_GameInput.inputup_d = CreatRight;
        Test_GameInput.inputup_s = CreatDown;
        Test_GameInput.inputup_w = CreatUp;
        Test_GameInput.inputup_space = SpaceBtnUp;
        GameUI.CleanInput();
        GameUI.inputup_left = CreatLeft;
        GameUI.inputup_right = CreatRight;
        GameUI.inputup_up = CreatUp;
        GameUI.inputup_down = CreatDown;
        GameUI.inputup_A = SpaceBtnUp;
        // Resets the chain head to the player, because the previous session left it at its last
        // segment.
        beforecreatwool = gameObject.transform;
        // Snaps x to the grid first, so the probes in CheckBorn start from a cell-aligned
        // position.
        OffsetPlayer();
        SetPlayerUI(true);
        for (int i = 0; i < playerinterface.event_begincreatwool.Count; i++)
        {
            playerinterface.event_begincreatwool[i]();
        }
        // havecreat and borncount are read in OnDisable; borncount rises in WaitWoolBorn and falls
        // in RemoveWoolAnim, so it holds the net number of segments added this session.
        havecreat = false;
        borncount = 0;
    }

    /// <summary>
    /// Started by name from OnEnable; the state returns to idle after two end-of-frame waits.
    /// </summary>
    IEnumerator WaitOneTime()
    {
        playerstatecontrol.playerstate = PlayerState.cantcontrol;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        playerstatecontrol.playerstate = PlayerState.idle;
    }

    /// <summary>
    /// Also called directly by GameEndEvent, so it must tolerate running while the component stays
    /// enabled.
    /// </summary>
    void OnDisable()
    {
        Cleanboxcollider();
        beforecreatdir.Clear();
        // With finishcreat set, the next session's Update checks in first mode, and its first
        // InputCreatWool calls CleanWool before creating.
        finishcreat = true;
        //将没生成的毛线生成
        if (havecreat)
        {
            // Takes the net segments of this session off the level counter, but only when at least
            // one segment was created.
            GameManager.Current_LvCanBorn -= borncount;
        }
        //清除生成UI
        SetPlayerUI(false);
        // Raised after the UI is hidden; listeners are called in list order.
        for (int i = 0; i < playerinterface.event_endcreatwool.Count; i++)
        {
            playerinterface.event_endcreatwool[i]();
        }
    }

	// Update is called once per frame
    void Update()
    {
        //检查能用生成的方向
        if (playerstatecontrol.playerstate !=PlayerState.cantcontrol&& playerstatecontrol.playerstate != PlayerState.dead&&playerstatecontrol.playerstate!=PlayerState.anim)
        {
            // First mode restricts CheckBorn: down is never offered and CheckFunc probes with
            // firstcheckmask.
            if (finishcreat||wools.Count==0)
            {
                CheckBorn(true);
            }
            else
            {
                CheckBorn(false);
            }
        }
        else
        {
            // Clearing all four flags makes CreatUp, CreatDown, CreatLeft and CreatRight return
            // early while control is locked, dead or animating.
            checkbornleft = checkbornright = checkbornup = checkborndown = false;
        }
        //检查是不是需要锁住的毛线
        if (beforecreatdir.Count > 0 && beforecreatdir[beforecreatdir.Count - 1] == -Vector3.up && CheckLock())
        {
           
            // Only the last segment is locked, and only when the last direction was down and
            // CheckLock finds the player and every segment except the last two supported from
            // below.
            wools[wools.Count - 1].islock = true;
        }
        else
        {
            // Any other frame unlocks every segment, so the lock never outlives the condition
            // above.
            for (int i = 0; i < wools.Count; i++)
            {
                wools[i].islock = false;
            }
        }
        //下落对齐
        Vector3 dir = -Vector3.up;
        // Falls at 5 units per second while the player and every segment have room below, unless
        // the current or saved state is sucking or clampcatch; OffsetPlayer keeps x snapped during
        // the fall.
        if (CheckCanFly(dir ) && playerstatecontrol.playerstate != PlayerState.sucking && playerstatecontrol.playerstate != PlayerState.clampcatch && orginstate != PlayerState.sucking && orginstate != PlayerState.clampcatch )
        {
            player_tran.Translate(dir * 5 * Time.deltaTime);
            playerstatecontrol.playerstate= PlayerState.fly;
            OffsetPlayer();
        }
        else
        {
            if (playerstatecontrol.playerstate != PlayerState.cantcontrol && playerstatecontrol.playerstate != PlayerState.inwind)
            {
                playerstatecontrol.playerstate = PlayerState.idle;
            }
            // When supported, y is rounded to the nearest integer, e.g. 3.97 becomes 4.
            player_tran.position = new Vector3(player_tran.position.x, Mathf.RoundToInt(player_tran.position.y), player_tran.position.z);
        }
    }

    //玩家碰撞检测
    public bool CheckCanMove(Vector3 dir)
    {
        // The player is checked first, then each segment in list order; the first blocked one
        // returns false.
        if (OneCheckCanMove(player_tran,dir))
        {
            for (int i = 0; i < wools.Count; i++)
            {
                if (!OneCheckCanMove(wools[i].woolobj.transform, dir))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public void Move(Vector3 dir, float speed)
    {
    }

    //单独碰撞检测
    bool OneCheckCanMove(Transform checkobj, Vector3 dir)
    {
        // Probe box runs 0.8 to 1.4 units ahead along dir.x and 0.45 above and below; for an
        // object at x=3 moving right it spans x 3.8 to 4.4.
        Vector2 centerup = new Vector2(checkobj.position.x + dir.x * 0.8f, checkobj.position.y + 0.45f );
        Vector2 centerdown = new Vector2(checkobj.position.x + dir.x * 1.4f, checkobj.position.y - 0.45f );
        Debug.DrawLine(centerup, centerdown, Color.red);
        Collider2D hitwall =  Physics2D.OverlapArea(centerup, centerdown, 1 << 8 | 1 << 9 | 1 << 12);
        if (hitwall != null)
        {
            // Takes the hit collider's edge that faces back toward the object.
            Vector2 point = GetWallColliderDirPoint(-dir, ref hitwall);
            // Blocks only when that edge is under half a unit away: a unit-wide wall at x=4 has
            // its edge at 3.5, which stops an object at 3.1 (0.4 away) but not one at 3.0 (exactly
            // 0.5).
            if (Mathf.Abs(point.x - checkobj.position.x) < 0.5f)
            {
                if (hitwall.tag.Equals("Wall"))
                {
                    return false;
                }
                //如果碰到是线球，可以直接穿透
                else if (hitwall.tag.Equals("Wool")&&!playerdata.woolisthrow)
                {
                    return true;
                }
                else
                {
                    //箱子接口
                    var icheckmove = hitwall.transform.GetComponentsInParent<Component>().OfType<ICheckMove>().FirstOrDefault();
                    if (icheckmove != null)
                    {
                        if (icheckmove.CheckCanMove(dir, gameObject.GetInstanceID()))
                        {
                            icheckmove.Move(dir, 5 * Time.deltaTime);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    //飞行撞击检测
    bool CheckCanFly(Vector3 dir)
    {
        // Bit 9 joins the mask only while woolisthrow is true; the same choice is repeated for
        // every segment and in CheckLock.
        if (OneCheckCanFly(player_tran, dir, playerdata.woolisthrow ? (1 << 8 | 1 << 9 | 1 << 12) : (1 << 8 | 1 << 12)))
        {
            for (int i = 0; i < wools.Count; i++)
            {
                if (!OneCheckCanFly(wools[i].woolobj.transform, dir, playerdata.woolisthrow ? (1 << 8 | 1 << 9 | 1 << 12) : (1 << 8 | 1 << 12)))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    //单独飞行检测
    bool OneCheckCanFly(Transform checkobj, Vector3 dir, LayerMask mask)
    {
        // Probe box is 0.86 wide and runs 0.6 to 1.0 units along dir.y; for dir down at y=5 it
        // spans y 4.4 to 4.0.
        Vector2 point_upleft = new Vector2(checkobj.position.x - 0.43f, checkobj.position.y+dir.y*0.6f);
        Vector2 point_downright =new Vector2(checkobj.position.x + 0.43f, checkobj.position.y + dir.y * 1f);
        Debug.DrawLine(point_upleft, point_downright, Color.red);
        Collider2D[] hitwalls = Physics2D.OverlapAreaAll(point_upleft, point_downright, mask);
        if (hitwalls.Length>0)
        {
            for (int i = 0; i <hitwalls.Length; i++)
            {
                Vector2 point = GetWallColliderDirPoint(-dir, ref hitwalls[i]);
                // Any hit whose facing edge is within half a unit of the object's y stops the
                // fall; the loop returns on the first such hit.
                if (Mathf.Abs(point.y - checkobj.position.y) <= 0.5f)
                {
                    // toground is shared state: it is overwritten by every call, so the last
                    // object checked decides the value WaitWoolBorn later reads.
                    toground = true;
                    return false;
                }
            }
            // Something overlapped the probe but none was close enough to stand on, so the object
            // still counts as grounded while free to fall.
            toground = true;
            return true;
        }
        toground = false;
        return true;
    }

    //计算碰撞体边缘点
    Vector2 GetWallColliderDirPoint(Vector2 dir, ref Collider2D wallcollider)
    {
        // Returns the transform position plus half the bounds size along dir, e.g. a 1x1 collider
        // at (4,2) with dir (-1,0) gives (3.5,2); the position is the transform's, not the bounds
        // centre.
        Vector2 size = wallcollider.bounds.size*0.5f;
        return new Vector2(wallcollider.transform.position.x, wallcollider.transform.position.y) + new Vector2(size.x*dir.x,size.y*dir.y);
    }

    //对齐
    void OffsetPlayer()
    {
        //偏移连带物体
        if (Mathf.Abs(player_tran.position.x-Mathf.RoundToInt(player_tran.position.x))<0.25f)
        {
            // Runs only when x is within 0.25 of an integer; xdir points toward that integer, e.g.
            // x=2.8 rounds to 3 so xdir is +1 (Mathf.Sign gives +1 for zero too).
            float xdir = Mathf.Sign(Mathf.RoundToInt(player_tran.position.x) - player_tran.position.x);
            for (int i = 0; i < wools.Count; i++)
            {
                Transform checkobj =wools[i].woolobj.transform;
                // Each segment is probed beside itself on the bit 12 layer only, in the snap
                // direction.
                Vector2 woolcenterup = new Vector2(checkobj.position.x + xdir * 0.8f, checkobj.position.y - 0.4f);
                Vector2 woolcenterdown = new Vector2(checkobj.position.x + xdir * 1.4f, checkobj.position.y + 0.4f);
                Collider2D woolhitwall = Physics2D.OverlapArea(woolcenterup, woolcenterdown, 1 << 12);
                if (woolhitwall!=null)
                {
                    Vector2 point = GetWallColliderDirPoint(new Vector2( -xdir,0), ref woolhitwall);
                    if (Mathf.Abs(point.x - checkobj.position.x) < 0.5f)
                    {
                        // A close collider with ICheckMove is pushed by the exact snap offset when
                        // it agrees; a close collider without ICheckMove cancels the whole snap.
                        var icheckmove = woolhitwall.GetComponentsInParent<Component>().OfType<ICheckMove>().FirstOrDefault();
                        if (icheckmove != null)
                        {
                            if (icheckmove.CheckCanMove(new Vector3(Mathf.RoundToInt(player_tran.position.x) - player_tran.position.x, 0, 0), gameObject.GetInstanceID()))
                            {
                                icheckmove.Move(new Vector3(Mathf.RoundToInt(player_tran.position.x) - player_tran.position.x, 0, 0), 1);
                            }
                        }
                        else
                        {
                            // Returning here leaves the player's x unsnapped for this call.
                            return;
                        }
                    }
                }
                else
                {
                    continue;
                }
            }
            // Same probe for the player, with the same ICheckMove push and cancel rules.
            Vector2 centerup = new Vector2(player_tran.position.x + xdir * 0.8f, player_tran.position.y - 0.4f);
            Vector2 centerdown = new Vector2(player_tran.position.x + xdir * 1.4f, player_tran.position.y + 0.4f);
            Collider2D hitwall = Physics2D.OverlapArea(centerup, centerdown, 1 << 12);
            if (hitwall != null)
            {
                Vector2 point = GetWallColliderDirPoint(new Vector2(-xdir, 0), ref hitwall);
                if (Mathf.Abs(point.x - player_tran.position.x) < 0.5f)
                {
                    var icheckmove = hitwall.GetComponentsInParent<Component>().OfType<ICheckMove>().FirstOrDefault();
                    if (icheckmove != null)
                    {
                        if (icheckmove.CheckCanMove(new Vector3(Mathf.RoundToInt(player_tran.position.x) - player_tran.position.x, 0, 0), gameObject.GetInstanceID()))
                        {
                            icheckmove.Move(new Vector3(Mathf.RoundToInt(player_tran.position.x) - player_tran.position.x, 0, 0), 1);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // For the player, unlike the segments, a hit whose edge is not close also
                    // cancels the snap.
                    return;
                }
            }
            // Only x is rounded; segments follow because they are children in the chain.
            player_tran.position = new Vector3(Mathf.RoundToInt(player_tran.position.x), player_tran.position.y, player_tran.position.z);
        }
    }

    //设置UI
    void SetPlayerUI(bool active)
    {
        // Both roots are toggled together; hiding also turns off all four arrows, while showing
        // leaves the arrows to the next CheckBorn.
        creatui.gameObject.SetActive(active);
        woolnumui.gameObject.SetActive(active);
        if (active)
        {
            creatui.position = new Vector3(beforecreatwool.position.x, beforecreatwool.position.y, creatui.position.z);
            // Places the counter 0.9 units up and 0.9 toward the facing side, mirrored by
            // wolftran.localScale.x, in the player's local space.
            woolnumui.transform.position = player_tran.TransformPoint(new Vector3(0.9f * wolftran.localScale.x, 0.9f, woolnumui.transform.localPosition.z));
            // Sprites are picked by using the counts as indices.
            woolcount[0].sprite = woolnumsprite[GameManager.current_playercanborn];
            woolcount[1].sprite = woolnumsprite[GameManager._playercanborn];
        }
        else
        {
            uidir[0].enabled = false;
            uidir[1].enabled = false;
            uidir[2].enabled = false;
            uidir[3].enabled = false;
        }
    }

    //游戏停止前发生
    void GameStopEvent()
    {
        // Only acts when enabled; setting enabled false then runs OnDisable.
        if (!enabled)
        {
            return;
        }
        Test_GameInput.Clean();
        GameUI.CleanInput();
        enabled = false;
    }

    //游戏结束发生
    void GameEndEvent()
    {        
        // Clears inputs and runs OnDisable's cleanup directly, without changing enabled.
        Test_GameInput.Clean();
        GameUI.CleanInput();
        OnDisable();
    }

    //检查生成
    void CheckBorn(bool isfirst)
    {
        // Left, right and up are always probed, and each call overwrites its slot in the shared
        // arrays.
        checkbornleft = CheckFunc(-Vector2.right, ref isfirst);
        checkbornright = CheckFunc(Vector2.right, ref isfirst);
        checkbornup = CheckFunc(Vector2.up, ref isfirst);
        // Down is never offered in first mode.
        checkborndown = isfirst ? false : CheckFunc(-Vector2.up, ref isfirst);

        // Slots for unavailable directions are zeroed, so WaitWoolBorn never reads a stale target
        // or shift from an earlier frame.
        bornpos[1] = checkborndown ? bornpos[1] : Vector3.zero;
        bornpos[2] = checkbornup ? bornpos[2] : Vector3.zero;
        bornpos[3] = checkbornright ? bornpos[3] : Vector3.zero;
        bornpos[0] = checkbornleft ? bornpos[0] : Vector3.zero;

        backdir[1] = checkborndown ? backdir[1] : Vector3.zero;
        backdir[2] = checkbornup ? backdir[2] : Vector3.zero;
        backdir[3] = checkbornright ? backdir[3] : Vector3.zero;
        backdir[0] = checkbornleft ? backdir[0] : Vector3.zero;

        boxdir[1] = checkborndown ? boxdir[1] : Vector3.zero;
        boxdir[2] = checkbornup ? boxdir[2] : Vector3.zero;
        boxdir[3] = checkbornright ? boxdir[3] : Vector3.zero;
        boxdir[0] = checkbornleft ? boxdir[0] : Vector3.zero;

        // Arrow order differs from slot order: uidir 0 is up, while slot 0 is left.
        uidir[0].enabled = checkbornup;
        uidir[1].enabled = checkborndown;
        uidir[2].enabled = checkbornleft;
        uidir[3].enabled = checkbornright;
    }

    //碰撞检测
    bool CheckFunc( Vector2 dir,ref bool isfirst)
    {
        // Maps dir to its slot, e.g. up (0,1): (1+3)/2 = 2.
        int pos = ((int)(3*dir.x+dir.y)+3)/2;
        Collider2D hitwall = null;

        Vector2 checkwall = Vector2.zero;
        // is_backborn is true when a previous direction exists and dir is not its reverse; with no
        // previous direction it is false.
        bool is_backborn = beforecreatdir.Count > 0 && beforecreatdir[beforecreatdir.Count - 1] + new Vector3(dir.x, dir.y, 0) != Vector3.zero;

        // Once current_playercanborn equals _playercanborn, only the reverse of the last direction
        // stays available, and pressing it removes a segment.
        if ( is_backborn  && GameManager.current_playercanborn == GameManager._playercanborn)
        {
            return false;
        }

        //如果没有完成生成，而且是在最上层
        if (!isfirst && !is_backborn && wools.Count>0 && wools[wools.Count-1].islock)
        {
            // Locked branch: every segment except the last, and the player, must have a free cell
            // one step against dir on maskcheckall, otherwise the direction is refused.
            for (int i = 0; i < wools.Count-1 ; i++)
            {              
                checkwall = new Vector2(wools[i].woolobj.transform.position.x, wools[i].woolobj.transform.position.y) - dir;
                hitwall = CheckWall(ref checkwall, ref maskcheckall);
                if (hitwall != null)
                {
                    return false;
                }
            }
            checkwall = new Vector2(player_tran.position.x, player_tran.position.y) - dir;
            hitwall = CheckWall(ref checkwall, ref maskcheckall);
            if (hitwall != null)
            {
                return false;
            }
            // Targets the head itself, with backdir taken from the head position minus dir.
            bornpos[pos] = beforecreatwool.position;
            backdir[pos] = beforecreatwool.position - new Vector3(dir.x, dir.y, beforecreatwool.position.z);
            return true;

        }
        // Probes the cell one step ahead of the head; first mode uses firstcheckmask.
        checkwall = new Vector2(beforecreatwool.position.x, beforecreatwool.position.y) + dir;
        var CheckMask = isfirst ? firstcheckmask : mask;
        hitwall = CheckWall(ref checkwall, ref CheckMask );
        //判断撞击面
        if (hitwall != null)
        {
            // A wall in the cell ahead allows placement only if the whole chain can be shoved back
            // by the overlap.
            if (hitwall.CompareTag("Wall"))
            {
                // The wall's near edge is projected onto the head's row or column.
                Vector2 concactpoint = GetWallColliderDirPoint(-dir, ref hitwall);
                concactpoint = dir.x == 0 ? new Vector2(beforecreatwool.position.x, concactpoint.y) : new Vector2(concactpoint.x, beforecreatwool.position.y);
                // Gap from the head minus half a cell: head at (2,0), dir right, unit wall at
                // (3.4,0) gives edge 2.9 and distance 0.9 - 0.5 = 0.4.
                float distance = Vector2.Distance(concactpoint, new Vector2(beforecreatwool.position.x, beforecreatwool.position.y))-collidersize * 0.5f;
                if (CheckAllWools(-dir, distance, playerstatecontrol.playerstate == PlayerState.sucking ? mask : maskcheckall))
                {
                    // Continuing the example, the segment goes to x 2.4 and backdir becomes (2.9 -
                    // 1.5) - 2 = -0.6, so the player is shifted 0.6 back.
                    bornpos[pos] = concactpoint - dir * 0.5f;
                    Vector2 poss = concactpoint - dir * 1.5f - new Vector2(beforecreatwool.position.x, beforecreatwool.position.y);
                    backdir[pos] = new Vector3(poss.x, poss.y, beforecreatwool.position.z);
                    return true;
                }
                return false;
            }
            // Hitting the player or a wool allows only a non-forward direction and returns without
            // writing the slot's bornpos or backdir.
            if (hitwall.CompareTag("Player") || hitwall.CompareTag("Wool"))
            {

                if (!is_backborn)
                {
                    return true;
                }
                return false;
            }
            // Boxes report through PlayerCreatWoolCheck; -1 is handled as its own case in the else
            // below.
            if (hitwall.CompareTag("Box" ))
            {
                var boxcontrol = hitwall.GetComponentInParent<BoxControl>();
                // offset is the room the box reports for this direction; it is added to the gap to
                // decide whether the box alone makes a full cell.
                float offset = boxcontrol.PlayerCreatWoolCheck(dir);
                if (offset != -1)
                {
                    Vector2 concactpoint = GetWallColliderDirPoint(-dir,  ref hitwall);
                    concactpoint = dir.x == 0 ? new Vector2(beforecreatwool.position.x, concactpoint.y) : new Vector2(concactpoint.x, beforecreatwool.position.y);
                    float distance = Vector2.Distance(concactpoint, new Vector2(beforecreatwool.position.x, beforecreatwool.position.y))-collidersize*0.5f;
                    // When gap plus reported offset is under one cell, the box cannot make room
                    // alone, so the chain must also be pushed back by that amount.
                    if (offset + distance < collidersize)
                    {
                        if (CheckAllWools(-dir, offset + distance, playerstatecontrol.playerstate == PlayerState.sucking ? mask : maskcheckall))
                        {
                            organboxcollider[pos] = hitwall;
                            // The box target is its position moved by offset along dir; boxdir
                            // stores that move for WaitWoolBorn to apply.
                            Vector3 poss=new Vector3(hitwall.transform.position.x+(dir.x==0?dir.x:Mathf.Sign(dir.x)*offset), hitwall.transform.position.y + (dir.y == 0 ? dir.y : Mathf.Sign(dir.y) * offset), beforecreatwool.position.z);
                            boxdir[pos] = poss-hitwall.transform.position;
                            bornpos[pos] = new Vector3(dir.x == 0 ? beforecreatwool.position.x : poss.x, beforecreatwool.position.y + dir.y, beforecreatwool.position.z) - new Vector3(dir.x, dir.y, beforecreatwool.position.z);
                            backdir[pos] = ( bornpos[pos] - new Vector3(dir.x, dir.y, beforecreatwool.position.z) )- beforecreatwool.position;
                            return true;
                        }
                        return false;

                    }
                    else
                    {
                        // Enough room: the box is scheduled to end two cells ahead of the head,
                        // and the code falls through to the normal placement.
                        organboxcollider[pos] = hitwall;
                        boxdir[pos] = beforecreatwool.position + new Vector3(dir.x * 2, dir.y * 2, beforecreatwool.position.z) - hitwall.transform.position;
                    }
                }
                else
                {
                    // For -1 the box keeps its cross-axis coordinate and takes the head's
                    // coordinate along dir, then is moved two cells ahead.
                    organboxcollider[pos] = hitwall;
                    Vector3 poss = new Vector3(dir.x==0?hitwall.transform.position.x:beforecreatwool.position.x, dir.y == 0 ? hitwall.transform.position.y : beforecreatwool.position.y, beforecreatwool.position.z);
                    boxdir[pos] =poss + new Vector3(dir.x * 2, dir.y * 2, beforecreatwool.position.z) - hitwall.transform.position;
                }
            }
        }
        // Default placement is one cell ahead of the head with no player shift.
        bornpos[pos] = beforecreatwool.position + new Vector3(dir.x, dir.y, beforecreatwool.position.z);
        backdir[pos] = Vector3.zero;
        return true;
    }

    //检查所有毛线方向是否可以生成
    bool CheckAllWools(Vector2 dir, float dirlength,LayerMask mask)
    {
        // dir here is opposite to the creation direction; the method tests whether every segment
        // and then the player can be shoved dirlength along it.
        Collider2D hitwall;
        Vector2 checkwall = Vector2.zero;
        Transform tran = null;
        float extent = 0;
        for (int i = 0; i < wools.Count; i++)
        {
            tran = wools[i].woolobj.transform;
            checkwall = new Vector2(tran.position.x, tran.position.y) + dir;
            hitwall = CheckWall(ref checkwall, ref mask);
            if (hitwall != null)
            {
                extent = 0;
                if (hitwall.CompareTag("Player"))
                {
                    // While clamping or sucking, meeting the player blocks if any playerislock
                    // entry is set.
                    if (playerstatecontrol.playerstate == PlayerState.clampcatch || playerstatecontrol.playerstate == PlayerState.sucking)
                    {
                        for (int j = 0; j < playerdata.playerislock.Length; j++)
                        {
                            if (playerdata.playerislock[j])
                            {
                                return false;
                            }
                        }
                    }
                }
                if (hitwall.CompareTag("Wool"))
                {
                    // While clamping or sucking, meeting a locked segment of this chain blocks.
                    if (playerstatecontrol.playerstate == PlayerState.clampcatch || playerstatecontrol.playerstate == PlayerState.sucking)
                    {
                        for (int j = 0; j < wools.Count; j++)
                        {
                            if (wools[j].woolobj == hitwall.gameObject&&wools[j].islock)
                            {
                                return false;
                            }
                        }
                    }
                }
                // extent is the extra room a box reports; it lowers the chance of blocking in the
                // distance test below.
                if (hitwall.CompareTag("Box"))
                {
                    var boxcontrol = hitwall.GetComponentInParent<BoxControl>();
                    extent = boxcontrol.PlayerCreatWoolCheck(dir);
                    if (extent == -1)
                    {
                        // -dir is the creation direction, so this writes the same slot CheckFunc
                        // uses; the box is scheduled to move and the distance test is skipped.
                        organboxcollider[((int)(3 * (-dir).x + (-dir.y) + 3) / 2)] = hitwall;
                        Vector2 concactpoint = GetWallColliderDirPoint(-dir,  ref hitwall);
                        Vector2 backpoint = new Vector2(tran.position.x, tran.position.y) + (-dir) * (dirlength - 1) + dir - new Vector2(hitwall.transform.position.x,hitwall.transform.position.y);
                        boxdir[((int)(3 * (-dir).x + (-dir.y) + 3) / 2)] = new Vector3(dir.x==0?0:backpoint.x,backpoint.y,beforecreatwool.position.z);
                        continue;
                    }
                }
                Vector2 point = GetWallColliderDirPoint(-dir,  ref hitwall);
                point = dir.x == 0 ? new Vector2(tran.position.x, point.y) : new Vector2(point.x, tran.position.y);
                float distance = Vector2.Distance(point, new Vector2(tran.position.x, tran.position.y))-collidersize*0.5f;
                // Blocks when gap plus extent plus dirlength stays under one cell, e.g. gap 0.2,
                // extent 0, dirlength 0.4 gives 0.6 and blocks, while dirlength 0.9 gives 1.1 and
                // passes.
                if (distance+extent < collidersize&& distance + extent+dirlength < collidersize)
                {
                    return false;
                }
            }
        }
        // The player is tested last, using the same rules as the segments.
        checkwall = new Vector2(transform.position.x, transform.position.y) + dir;
        hitwall = CheckWall(ref checkwall, ref mask);
        if (hitwall != null)
        {
            extent = 0;
            if (hitwall.CompareTag("Box"))
            {
                Debug.Log("box");
                var boxcontrol = hitwall.GetComponentInParent<BoxControl>();
                extent = boxcontrol.PlayerCreatWoolCheck(dir);
                if (extent == -1)
                {
                    organboxcollider[((int)(3 * (-dir).x + (-dir.y) + 3) / 2)] = hitwall;
                    Vector2 concactpoint = GetWallColliderDirPoint(-dir,  ref hitwall);
                    Vector2 backpoint = new Vector2(player_tran.position.x, player_tran.position.y) + (-dir) * (dirlength - 1) + dir - new Vector2(hitwall.transform.position.x, hitwall.transform.position.y);
                    boxdir[((int)(3 * (-dir).x + (-dir.y) + 3) / 2)] = new Vector3(dir.x == 0 ? 0 : backpoint.x, backpoint.y, beforecreatwool.position.z);
                    return true;
                }
            }
            Vector2 point = GetWallColliderDirPoint(-dir, ref hitwall);
            point = dir.x == 0 ? new Vector2(player_tran.position.x, point.y) : new Vector2(point.x, player_tran.position.y);
            float distance = Vector2.Distance(point, new Vector2(player_tran.position.x, player_tran.position.y))-collidersize*0.5f;
            // Only hits closer than dirlength matter; among them either placement fails, or the
            // hit collider is recorded with its push offset.
            if (distance + dirlength < collidersize)
            {
                if (distance + extent < collidersize && distance + extent + dirlength < collidersize)
                {
                    return false;
                }
                // Records the collider in the creation direction's slot; WaitWoolBorn later looks
                // up a BoxControl on it and calls CreatMove.
                organboxcollider[((int)(3 * (-dir).x + (-dir.y) + 3 )/ 2)] = hitwall;
                Vector2 backpoint = new Vector2(player_tran.position.x, player_tran.position.y) + (-dir) * (dirlength - 1) +dir- new Vector2(hitwall.transform.position.x, hitwall.transform.position.y);
                boxdir[((int)(3 * (-dir).x + (-dir.y) + 3) / 2)] = new Vector3(dir.x == 0 ? 0 : backpoint.x, backpoint.y, beforecreatwool.position.z);

            }
        }
        return true;
    }

    //生成函数
    void InputCreatWool(Vector3 dir)
    {
        // Refused while either coroutine runs, since both hold cantcontrol, so only one segment
        // animates at a time.
        if (playerstatecontrol.playerstate == PlayerState.cantcontrol)
        {
            return;
        }
        if (finishcreat)
        {
            // The first press after a finished session clears the old chain through the event
            // listeners and resets current_playercanborn.
            CleanWool();
        }
        // A press opposite the last direction removes instead; the direction is popped only when
        // the removal completes.
        if (beforecreatdir.Count>0&&beforecreatdir[beforecreatdir.Count-1]+dir==Vector3.zero)
        {
            StartCoroutine("RemoveWoolAnim");
        }
        else
        {
            CreatWoolObj( dir);
            beforecreatdir.Add(dir);
        }
    }

    /// <summary>
    /// Each handler acts only if the latest CheckBorn marked its direction available.
    /// </summary>
    void CreatUp() { if (!checkbornup) { return; } InputCreatWool(Vector3.up); }
    void CreatDown() { if (!checkborndown) { return; } InputCreatWool(-Vector3.up); }
    void CreatLeft() { if (!checkbornleft) { return;} InputCreatWool(-Vector3.right); }
    void CreatRight() { if (!checkbornright) { return; } InputCreatWool(Vector3.right); }

    //生成线动画
    void CreatWoolObj(Vector3 dir)
    {
        // Setting woolisthrow false also drops bit 9 from the fall masks.
        playerdata.woolisthrow = false;
        havecreat = true;
        StartCoroutine("WaitWoolBorn", dir);
    }


    IEnumerator WaitWoolBorn(Vector3 dir)
    {
        // The saved state is restored at the end, and Update also reads it to skip falling during
        // sucking or clampcatch.
        orginstate = playerstatecontrol.playerstate;
        playerstatecontrol.playerstate = PlayerState.cantcontrol;
        borncount++;
        // Slot for dir, matching the slot CheckFunc filled on the previous frames.
        int i = ((int)(3 * dir.x + (dir.y) + 3) / 2);
        for (int j = 0; j < playerinterface.event_creatonewool.Count; j++)
        {
            playerinterface.event_creatonewool[j](new Vector2(dir.x,dir.y));
        }
        // The new segment spawns at the head, becomes its child and then the new head, so moving
        // the player carries the whole chain.
        Wool wool = WoolsManager.GetInit().CreatWool(beforecreatwool.position);
        GameObject line = wool.woolobj;
        line.transform.parent = beforecreatwool;
        beforecreatwool = line.transform;
        wool.wool_dir = dir;
        wools.Add(wool);
        float lerp = 0.0f;
        //organboxcollider中包含箱子引用那么就让箱子移动吧，顺便把碰撞体清除了
        if (organboxcollider[i] != null)
        {
            // A box recorded for this slot is moved by boxdir before the segment animates.
            organboxcollider[i].GetComponentInParent<BoxControl>().CreatMove(boxdir[i]);
        }
        Vector3 orginpos = player_tran.position;
        Vector3 orgincreatpos = line.transform.localPosition;
        // The player target is its position plus the slot's backdir, which is zero unless
        // something had to be shoved back.
        Vector3 playermoveto = player_tran.position+backdir[i];
        // The segment's local target is measured from its own new position after the player shift;
        // y is rounded just below.
        Vector3 creatmoveto =  bornpos[i]-(beforecreatwool.position+backdir[i]);
        creatmoveto = new Vector3(creatmoveto.x , Mathf.RoundToInt(creatmoveto.y), line.transform.localPosition.z);
        if (playerinterface.audio_event_creatwool != null)
        {
            playerinterface.audio_event_creatwool();
        }
        // lerp grows by 0.2 each frame and Vector3.Lerp clamps t to 1; the loop stops early if the
        // segment is destroyed.
        while (lerp <= 1&&line!=null)
        {
            lerp += 0.2f;
            // The player's y is only rounded when toground was set by the last fly check.
            player_tran.position = Vector3.Lerp(orginpos, new Vector3(playermoveto.x, toground ? Mathf.RoundToInt(playermoveto.y) : player_tran.position.y, player_tran.position.z), lerp);
            line.transform.localPosition = Vector3.Lerp(orgincreatpos, creatmoveto, lerp);
            creatui.position = Vector3.Lerp(creatui.position, new Vector3(beforecreatwool.position.x, beforecreatwool.position.y, creatui.position.z), lerp);
            yield return null;
        }
        // On death the coroutine exits without restoring the saved state or counting the segment.
        if (playerstatecontrol.playerstate == PlayerState.dead)
        {
            yield break;
        }
        if (line!=null)
        {
            // The camera shifts by 0.4 of the segment's x offset when dir.x equals the facing
            // sign, or when the segment is more than 6 units away.
            if (-wolftran.localScale.x + dir.x==0)
            {
                GameManager.CameraXOffset((wool.woolobj.transform.position.x - player_tran.position.x) * 0.4f);
            }
            else if (Vector3.Distance(wool.woolobj.transform.position, player_tran.position) > 6)
            {
                GameManager.CameraXOffset((wool.woolobj.transform.position.x - player_tran.position.x) * 0.4f);
            }
            // Counted only when the segment survived the animation, and the on-screen digit is
            // updated to match.
            GameManager.current_playercanborn++;
            woolcount[0].sprite = woolnumsprite[GameManager.current_playercanborn];
        }

        Cleanboxcollider();
        // A segment destroyed mid-animation ends the mode.
        if (line == null)
        {
            SpaceBtnUp();
        }
        // Every segment except the last two is unlocked; the newest is relocked below only after a
        // down move.
        for (int j = 0; j < wools.Count-2; j++)
        {
            wools[j].islock = false;
        }
        //处理下落时的状态
        if (dir == -Vector3.up && playerstatecontrol.playerstate != PlayerState.sucking && playerstatecontrol.playerstate != PlayerState.clampcatch)
        {
            // As in Update, the lock needs the player and older segments supported below.
            if (CheckLock())
            {
                wool.islock = true;
            }
            else
            {
                wools[wools.Count - 1].islock = false;
            }
        }
        yield return new WaitForSeconds(0.05f);
        // The restore happens after a 0.05 second pause; InputCreatWool stays blocked until then.
        playerstatecontrol.playerstate = orginstate;
    }

    IEnumerator RemoveWoolAnim()
    {
        // Works on the last list entry; borncount is decremented before the animation starts.
        orginstate = playerstatecontrol.playerstate;
        playerstatecontrol.playerstate = PlayerState.cantcontrol;
        borncount--;
        float lerp = 0.0f;
        Transform removewooltran =wools[wools.Count - 1].woolobj.transform;

        if ( playerinterface.audio_event_removewool != null)
        {
            playerinterface.audio_event_removewool();
        }

        // A locked last segment stays put and the player is pulled toward it, instead of the
        // segment sliding back to the player.
        if (wools[wools.Count-1].islock)
        {
            Vector3 dir=Vector3.zero;
            Vector3 topos = Vector3.zero;
            Vector3 creatuitopos = Vector3.zero;
            Vector3 woolnumuitopos =Vector3.zero;
            if (orginstate != PlayerState.clampcatch)
            {
                // Unparenting keeps the segment in place while its former parent chain moves.
                removewooltran.parent = null;
                if (wools.Count >= 2)
                {
                    dir =removewooltran.position - wools[wools.Count - 2].woolobj.transform.position;
                }
                else
                {
                    dir = removewooltran.position - player_tran.position;
                }
                topos = player_tran.position + dir; 
                creatuitopos =creatui.localPosition-dir;
            }
            while (lerp <= 1 && removewooltran != null)
            {
                lerp += 0.2f;
                // While clamping, the segment stays parented and the target is recomputed every
                // frame as it slides back.
                if (orginstate == PlayerState.clampcatch)
                {
                    if (wools.Count >= 2)
                    {
                        dir = removewooltran.position - wools[wools.Count - 2].woolobj.transform.position;
                    }
                    else
                    {
                        dir = removewooltran.position - player_tran.position;
                    }
                    topos = player_tran.position + dir;
                    creatuitopos = creatui.localPosition - dir;
                    removewooltran.localPosition = Vector3.Lerp(removewooltran.localPosition, Vector3.zero, lerp);
                }
                player_tran.position = Vector3.Lerp(player_tran.position, topos, lerp);
                creatui.localPosition = Vector3.Lerp(creatui.localPosition, new Vector3(creatuitopos.x, creatuitopos.y, creatui.localPosition.z), lerp);
                yield return null;
            }
            if (wools.Count>0)
            {
                WoolsManager.GetInit()._DestoryWool(wools[wools.Count-1]);
            }

        }
        else
        {
            // Unlocked case: the segment slides back to its parent's origin and the creation UI
            // follows the head.
            Vector3 orginpos = removewooltran.localPosition;
            while (lerp <= 1&&removewooltran!=null)
            {
                lerp += 0.2f;
                removewooltran.localPosition = Vector3.Lerp(orginpos, Vector3.zero, lerp);
                creatui.position = Vector3.Lerp(creatui.position, new Vector3(beforecreatwool.position.x,beforecreatwool.position.y, creatui.position.z), lerp);
                yield return null;
            }
            if (wools.Count>0)
            {
                WoolsManager.GetInit()._DestoryWool(wools[wools.Count-1]);
            }
        }
        // On death the list, counters and saved state are left as they are.
        if (playerstatecontrol.playerstate == PlayerState.dead)
        {
            yield break;
        }
        for (int i = 0; i < playerinterface.event_removeonewool.Count; i++)
        {
            playerinterface.event_removeonewool[i]();
        }
        if (removewooltran!=null && wools.Count>0)
        {
            // List and head updates run only if the segment's transform still exists; the head
            // falls back to the player when the list empties.
            wools.RemoveAt(wools.Count-1);
            if (wools.Count == 0)
            {
                beforecreatwool = gameObject.transform;
            }
            else
            {
                beforecreatwool = wools[wools.Count - 1].woolobj.transform;
                for (int i = 0; i < wools.Count-2; i++)
                {
                    wools[i].islock = false;
                }
                if (wools[wools.Count-1].wool_dir == -Vector3.up && playerstatecontrol.playerstate != PlayerState.sucking && playerstatecontrol.playerstate != PlayerState.clampcatch)
                {
                    if (CheckLock())
                    {
                        wools[wools.Count - 1].islock = true;
                    }
                    else
                    {
                        wools[wools.Count - 1].islock = false;
                    }
                }
            }

            // current_playercanborn drops by one here, matching the increment in WaitWoolBorn.
            GameManager.current_playercanborn--;
            if ( beforecreatdir.Count > 0)
            {
                // Pops the reversed direction, then applies the same camera rule as WaitWoolBorn
                // using the new last direction.
                beforecreatdir.RemoveAt(beforecreatdir.Count - 1);
                if (beforecreatdir.Count > 0)
                {
                    if (-wolftran.localScale.x + beforecreatdir[beforecreatdir.Count - 1].x == 0)
                    {
                        GameManager.CameraXOffset((beforecreatwool.transform.position.x - player_tran.position.x) * 0.4f);
                    }
                    else if (Vector3.Distance(beforecreatwool.transform.position, player_tran.position) > 6)
                    {
                        GameManager.CameraXOffset((beforecreatwool.transform.position.x - player_tran.position.x) * 0.4f);
                    }
                }
            }
            Cleanboxcollider();
            woolcount[0].sprite = woolnumsprite[GameManager.current_playercanborn];
            // Recomputes availability at once, in first mode when no segments remain.
            CheckBorn(wools.Count == 0);
        }
        yield return new WaitForSeconds(0.05f);
        playerstatecontrol.playerstate = orginstate;
    }

    //检查线球内部碰撞
    Collider2D CheckWall(ref Vector2 center , ref LayerMask mask)
    {
        // A 0.82-unit square: a unit collider in the next cell has its edge 0.5 from the centre,
        // so it is not caught.
        Debug.DrawLine(new Vector2(center.x - 0.41f, center.y - 0.41f), new Vector2(center.x + 0.41f, center.y + 0.41f), Color.green);
        return Physics2D.OverlapArea(new Vector2(center.x - 0.41f, center.y - 0.41f), new Vector2(center.x + 0.41f, center.y + 0.41f), mask);

    }

    //检查是否能锁定毛线
    bool CheckLock()
    {
        // True only when every segment except the last two, and then the player, has ground within
        // half a unit below; with fewer than three segments only the player is checked.
        for (int i = 0; i < wools.Count-2; i++)
        {
            if ( !OneCheckCanFly(wools[i].woolobj.transform,-Vector3.up, playerdata.woolisthrow ? (1 << 8 | 1 << 9 | 1 << 12) : (1 << 8 | 1 << 12)))
            {
                return false;
            }
        }
        // Uses the same woolisthrow mask choice as CheckCanFly.
        if (!OneCheckCanFly(player_tran,-Vector3.up, playerdata.woolisthrow ? (1 << 8 | 1 << 9 | 1 << 12) : (1 << 8 | 1 << 12)))
        {
            return false;
        }
        return true;
    }

    //清理毛线
    void CleanWool()
    {
        // Segment objects are removed by the listeners; this method only resets the counter and
        // the finish flag.
        for (int i = 0; i < playerinterface.event_removeallwool.Count; i++)
        {
            playerinterface.event_removeallwool[i]();
        }
        GameManager.current_playercanborn = 0;
        finishcreat = false;
    }

    //玩家按X取消移动
    void SpaceBtnUp()
    {
        // Disabling runs OnDisable, which finishes the session.
        playernormalcontrol.enabled = true;
        enabled = false;
    }

    void Cleanboxcollider()
    {

        // Clears all four slots after each create and remove, so a box is never pushed twice.
        for (int i = 0; i < 4; i++)
        {
            organboxcollider[i] = null;
        }
    }
}
