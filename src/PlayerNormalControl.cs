/*
 * Drives the player during normal play. Awake hooks the game stop, play and end events. Start
 * hooks the player's per-state begin, ongoing and end events on playerinterface: each begin
 * handler binds keyboard (Test_GameInput) and on-screen (GameUI) delegates for that state, each
 * end handler clears them, and the ongoing handlers run 2D overlap probes that change
 * playerstatecontrol.playerstate (fall, land, sleep, drift in wind, release a clamp). Horizontal
 * and vertical moves must pass a probe for the player and for every carried wool block, and a
 * blocking object found through ICheckMove is pushed. The wool chain in wools is the same list as
 * playerdata.wools, and playerdata.woolisthrow tells every method whether the chain is still
 * carried. MoveToWool either pulls the chain toward a marked block with coroutines or disables
 * this component and enables playercreatwoolcontrol, and every state handler with an enabled guard
 * then does nothing until control returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Implements ICheckMove so that other movers can ask the player, together with its whole chain,
/// whether it can be shifted one way; OneCheckCanMove looks up the same interface on the objects it
/// pushes.
/// </summary>
public class PlayerNormalControl : MonoBehaviour,ICheckMove
{
    public PlayerCreatWoolControl playercreatwoolcontrol;
    public PlayerInterface playerinterface;
    public PlayerData playerdata;
    public PlayerStateControl playerstatecontrol;
    public Transform player_tran;
    public LayerMask mask;
    public float speed;
    public float flyspeed;
    public Transform playersprite;
    /// <summary>
    /// Facing sign: 1 after turning or moving left, -1 after turning or moving right. The sprite's
    /// x scale takes this sign, and thrown wool travels along -dir.
    /// </summary>
    private int dir = -1;
    /// <summary>
    /// Seconds a direction key has been held since a turn; while istrun is set, movement is ignored
    /// until this reaches 0.1. Reset only in ButtonUp.
    /// </summary>
    private float waitmovetime;
    /// <summary>
    /// Set when a turn key is pressed while facing the other way, and cleared in ButtonUp, so only
    /// the first 0.1 s of that press is swallowed.
    /// </summary>
    private bool istrun;
    /// <summary>
    /// Assigned from playerdata.wools in Awake. Both names refer to one list, so the Clear in
    /// MoveToWollAnim also empties playerdata.wools.
    /// </summary>
    private List<Wool> wools;
    /// <summary>
    /// State saved by MoveToWool before the pull. The last pull coroutine restores it once the
    /// chain is gone.
    /// </summary>
    private PlayerState orginplayerstate;
    /// <summary>
    /// Idle time in seconds. Past 8 the player is put to sleep. Only OutSleep resets it.
    /// </summary>
    private float waitsleeptime;
    /// <summary>
    /// True from a stop event until the next play event. While set, CheckGroundInFly and
    /// CheckInWind do nothing, so falling and wind drift freeze.
    /// </summary>
    private bool stopgame;
    /// <summary>
    /// Last collider that OneCheckCanMove treated as pushable. Cached with boxicheckmove so the
    /// parent component search runs only when the blocking collider changes; cleared whenever the
    /// probe finds a wall, a carried wool, or nothing.
    /// </summary>
    private Collider2D boxcollider;//移动碰到箱子的时候
    private ICheckMove boxicheckmove;

    /// <summary>
    /// Runs before Start. It shares the wool list, hooks the game-wide events, points the camera at
    /// the player and starts in idle before any state handlers are attached.
    /// </summary>
    void Awake()
    {
        // Pull and throw animations advance by fixed steps per frame (0.25, 0.05), so their
        // duration depends on this frame rate.
        Application.targetFrameRate = 60;
        waitmovetime = 0;
        wools = playerdata.wools;
        // Only the stop, play and end handlers are registered here.
        GameManager.event_stop.Add(GameStopEvent);
        GameManager.event_play.Add(GamePlayEvent);
        GameManager.event_end.Add(GameEndEvent);
        GameManager.ChangeCameraFollow(player_tran);
        stopgame = false;
        playerstatecontrol.playerstate = PlayerState.idle;
    }

    /// <summary>
    /// Hooks every player state event. Because the begin handlers bind inputs and the end handlers
    /// unbind them, a state's controls exist only between its begin and end events.
    /// </summary>
    void Start()
    {
        playerinterface.event_beginidle.Add(InIdle);
        playerinterface.event_idling.Add(Idling);
        playerinterface.event_endidle.Add(OutIdle);

        playerinterface.event_beginfly.Add(InFly);
        playerinterface.event_flying.Add(Flying);
        playerinterface.event_endfly.Add(OutFly);

        playerinterface.event_beginsleep.Add(InSleep);
        playerinterface.event_sleeping.Add(Sleeping);
        playerinterface.event_endsleep.Add(OutSleep);

        playerinterface.event_beginmove.Add(InMove);
        playerinterface.event_moving.Add(Moving);
        playerinterface.event_endmove.Add(OutMove);

        playerinterface.event_dead.Add(ToBeDead);

        playerinterface.event_intosuck.Add(InChuck);
        playerinterface.event_outtosuck.Add(OutChuck);

        playerinterface.event_inwind.Add(InWind);
        playerinterface.event_winding.Add(Winding);
        playerinterface.event_outwind.Add(OutWind);

        playerinterface.event_inclamp.Add(InClamp);
        playerinterface.event_clamping.Add(Clamping);
        playerinterface.event_outclamp.Add(OutClamp);


        playerinterface.event_anim.Add(ToAnim);
    }

    /// <summary>
    /// Runs when control comes back from playercreatwoolcontrol, and from GamePlayEvent. It wipes
    /// whatever delegates were bound in the meantime, then rebinds the current state's inputs
    /// directly through ReSetStateAction.
    /// </summary>
    void OnEnable()
    {
        enabled = true;
        Test_GameInput.Clean();
        GameUI.CleanInput();
        // Must come after the two Clean calls, or the rebound delegates would be wiped again.
        ReSetStateAction();
        GameManager.ChangeCameraFollow(player_tran);
    }

    void GameBeginEvent()
    {
        Test_GameInput.Clean();
        GameUI.CleanInput();
        stopgame = true;
    }

    /// <summary>
    /// Clearing both input sources leaves no move or wool action callable while paused. stopgame
    /// additionally freezes falling and wind drift.
    /// </summary>
    void GameStopEvent()
    {
        Test_GameInput.Clean();
        GameUI.CleanInput();
        stopgame = true;
    }

    /// <summary>
    /// OnEnable runs first, while stopgame is still true, and only then is the game unpaused. It is
    /// skipped while the wool-creation control holds the player, so the two never run at once.
    /// </summary>
    void GamePlayEvent()
    {
        if (!playercreatwoolcontrol.enabled)
            OnEnable();
        stopgame = false;
    }

    /// <summary>
    /// Clears input only; stopgame keeps its current value.
    /// </summary>
    void GameEndEvent()
    {
        Test_GameInput.Clean();
        GameUI.CleanInput();
    }

    void GameWinEvent()
    {
        Test_GameInput.Clean();
        GameUI.CleanInput();
    }

    /// <summary>
    /// Replays the begin handler of the current state. Any state without a case here (for example
    /// cantcontrol, dead, anim) is left with no input bound at all.
    /// </summary>
    void ReSetStateAction()
    {
        switch (playerstatecontrol.playerstate)
        {
            case PlayerState.idle:
                InIdle();
                break;
            case PlayerState.sleep:
                InSleep();
                break;
            case PlayerState.move:
                InMove();
                break;
            case PlayerState.fly:
                InFly();
                break;
            case PlayerState.sucking:
                InChuck();
                break;
            case PlayerState.inwind:
                InWind();
                break;
            case PlayerState.clampcatch:
                InClamp();
                break;
        }
    }

    /// <summary>
    /// Idle allows turning, walking, throwing, putting down and pulling.
    /// </summary>
    void InIdle()
    {
        if (!enabled)
            return;

        // Snaps the player to the grid on entering idle; see OffsetPlayer for the rounding rule.
        OffsetPlayer();
        
        Test_GameInput.inputdown_a = TurnLeft;
        Test_GameInput.inputdown_d = TurnRight;
        Test_GameInput.input_a = MoveLeft;
        Test_GameInput.input_d = MoveRight;
        Test_GameInput.inputup_w = ThrowWool;//放线
        Test_GameInput.inputup_s = PutDownWool;//拉线
        Test_GameInput.inputdown_space = MoveToWool;//线去人

        GameUI.input_left = MoveLeft;
        GameUI.inputdown_left = TurnLeft;
        GameUI.input_right = MoveRight;
        GameUI.inputdown_right = TurnRight;
        GameUI.inputup_up = ThrowWool;//放线
        GameUI.inputup_down = PutDownWool;//拉线
        GameUI.inputdown_A = MoveToWool;//线去人
    }

    /// <summary>
    /// Order matters: the pull-marker and sleep checks run first, and CheckGroundInIdle may then
    /// switch the state to fly in the same call.
    /// </summary>
    void Idling()
    {
        if (!enabled)
            return;

        CheckCanMoveToWool();
        CheckCanSleep();
        CheckGroundInIdle();
    }

    void OutIdle()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_a = null;
        Test_GameInput.inputdown_d = null;
        Test_GameInput.input_a = null;
        Test_GameInput.input_d = null;
        Test_GameInput.inputup_w = null;//放线
        Test_GameInput.inputup_s = null;//拉线
        Test_GameInput.inputdown_space = null;//线去人

        GameUI.input_left = null;
        GameUI.inputdown_left = null;
        GameUI.input_right = null;
        GameUI.inputdown_right = null;
        GameUI.inputup_up = null;//放线
        GameUI.inputup_down = null;//拉线
        GameUI.inputdown_A = null;//线去玩家
    }

    /// <summary>
    /// While falling, only pulling and putting the chain down are bound; there is no horizontal
    /// control.
    /// </summary>
    void InFly()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_space = MoveToWool;//线去玩家
        Test_GameInput.inputup_s = PutDownWool;//拉线

        GameUI.inputdown_A = MoveToWool;//线去玩家
        GameUI.inputup_down = PutDownWool;//拉线

        // Passes -1 so no block is marked as a pull target on entering the fall; Flying refreshes
        // the marker on every call.
        playerinterface.event_checkmovewool(-1);
    }

    void Flying()
    {
        if (!enabled)
            return;

        CheckGroundInFly();
        CheckCanMoveToWool();
    }

    /// <summary>
    /// Landing snaps the player back to whole-number coordinates before idle begins.
    /// </summary>
    void OutFly()
    {
        if (!enabled)
            return;

        OffsetPlayer();

        Test_GameInput.inputdown_space = null;//线去玩家
        Test_GameInput.inputup_s = null;//拉线

        GameUI.inputdown_A = null;//线去玩家
        GameUI.inputup_down = null;//拉线
    }

    /// <summary>
    /// Sleep binds the same controls as idle, so any key wakes the player into action. The pull
    /// marker is computed once here, because Sleeping only checks the ground.
    /// </summary>
    void InSleep()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_a = TurnLeft;
        Test_GameInput.inputdown_d = TurnRight;
        Test_GameInput.input_a = MoveLeft;
        Test_GameInput.input_d = MoveRight;
        Test_GameInput.inputup_w = ThrowWool;//放线
        Test_GameInput.inputup_s = PutDownWool;//拉线
        Test_GameInput.inputdown_space = MoveToWool;//线去人

        GameUI.input_left = MoveLeft;
        GameUI.inputdown_left = TurnLeft;
        GameUI.input_right = MoveRight;
        GameUI.inputdown_right = TurnRight;
        GameUI.inputup_up = ThrowWool;//放线
        GameUI.inputup_down = PutDownWool;//拉线
        GameUI.inputdown_A = MoveToWool;//线去人

        CheckCanMoveToWool();
    }

    /// <summary>
    /// Only watches for the ground vanishing, which moves a sleeping player into fly.
    /// </summary>
    void Sleeping()
    {
        if (!enabled)
            return;

        CheckGroundInIdle();
    }

    void OutSleep()
    {
        if (!enabled)
            return;

        // Restarts the 8-second idle countdown for the next idle spell.
        waitsleeptime = 0;
        Test_GameInput.inputdown_a = null;
        Test_GameInput.inputdown_d = null;
        Test_GameInput.input_a = null;
        Test_GameInput.input_d = null;
        Test_GameInput.inputup_w = null;//放线
        Test_GameInput.inputup_s = null;//拉线
        Test_GameInput.inputdown_space = null;//线去人

        GameUI.input_left = null;
        GameUI.inputdown_left = null;
        GameUI.input_right = null;
        GameUI.inputdown_right = null;
        GameUI.inputup_up = null;//放线
        GameUI.inputup_down = null;//拉线
        GameUI.inputdown_A = null;//线去人
    }

    /// <summary>
    /// Moving binds hold and release for the two directions only; turning and throwing are
    /// unavailable until the player is idle again.
    /// </summary>
    void InMove()
    {
        if (!enabled)
            return;

        Test_GameInput.input_a = MoveLeft;
        Test_GameInput.input_d = MoveRight;
        // Releasing either key runs ButtonUp, which returns the move state to idle.
        Test_GameInput.inputup_a = ButtonUp;
        Test_GameInput.inputup_d = ButtonUp;

        GameUI.input_left = MoveLeft;
        GameUI.input_right = MoveRight;
        GameUI.inputup_left = ButtonUp;
        GameUI.inputup_right = ButtonUp;

        // Clears the pull marker for as long as the player walks.
        playerinterface.event_checkmovewool(-1);
    }


    void Moving()
    {
        if (!enabled)
            return;

        CheckGroundInIdle();
    }

    void OutMove()
    {
        if (!enabled)
            return;

        Test_GameInput.input_a = null;
        Test_GameInput.input_d = null;
        Test_GameInput.inputup_a = null;
        Test_GameInput.inputup_d = null;

        GameUI.input_left = null;
        GameUI.input_right = null;
        GameUI.inputup_left = null;
        GameUI.inputup_right = null;
    }

    /// <summary>
    /// Runs without the enabled guard, so death strips the input even while another control owns
    /// the player.
    /// </summary>
    void ToBeDead()
    {
        Test_GameInput.Clean();
        GameUI.CleanInput();
    }

    /// <summary>
    /// Restarts the walk-off animation by name. The stop call uses the string overload, which
    /// matches coroutines started by name, so at most one MoveOut runs.
    /// </summary>
    void ToAnim()
    {
        StopCoroutine("MoveOut");
        StartCoroutine("MoveOut");
    }

    /// <summary>
    /// While being sucked, the player can turn, pull and put down, but cannot walk or throw.
    /// </summary>
    void InChuck()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_a = TurnLeft;
        Test_GameInput.inputdown_d = TurnRight;

        Test_GameInput.inputdown_space = MoveToWool;//线去人

        Test_GameInput.inputup_s = PutDownWool;//拉线

        GameUI.inputdown_left = TurnLeft;
        GameUI.inputdown_right = TurnRight;


        GameUI.inputdown_A = MoveToWool;//线去人

        GameUI.inputup_down = PutDownWool;//拉线

        CheckCanMoveToWool();
    }

    void OutChuck()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_a = null;
        Test_GameInput.inputdown_d = null;

        Test_GameInput.inputdown_space = null;//线去人

        Test_GameInput.inputup_s = null;//拉线

        GameUI.inputdown_left = null;
        GameUI.inputdown_right = null;


        GameUI.inputdown_A = null;//线去人

        GameUI.inputup_down = null;//拉线
    }

    /// <summary>
    /// Wind binds the full idle set plus the release handlers, so the player can walk against the
    /// drift and ButtonUp still resets the turn delay.
    /// </summary>
    void InWind()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_a = TurnLeft;
        Test_GameInput.inputdown_d = TurnRight;
        Test_GameInput.input_a = MoveLeft;
        Test_GameInput.input_d = MoveRight;
        Test_GameInput.inputup_w = ThrowWool;//放线
        Test_GameInput.inputup_s = PutDownWool;//拉线
        Test_GameInput.inputdown_space = MoveToWool;//线去人
        Test_GameInput.inputup_a = ButtonUp;
        Test_GameInput.inputup_d = ButtonUp;

        GameUI.input_left = MoveLeft;
        GameUI.inputdown_left = TurnLeft;
        GameUI.input_right = MoveRight;
        GameUI.inputdown_right = TurnRight;
        GameUI.inputup_up = ThrowWool;//放线
        GameUI.inputup_down = PutDownWool;//拉线
        GameUI.inputdown_A = MoveToWool;//线去人
        GameUI.inputup_left = ButtonUp;
        GameUI.inputup_right = ButtonUp;
    }

    /// <summary>
    /// Applies the wind first, then refreshes the pull marker from the new block positions.
    /// </summary>
    void Winding()
    {
        if (!enabled)
            return;

        CheckInWind();
        CheckCanMoveToWool();
    }

    void OutWind()
    {
        if (!enabled)
            return;

        Test_GameInput.inputdown_a = null;
        Test_GameInput.inputdown_d = null;
        Test_GameInput.input_a = null;
        Test_GameInput.input_d = null;
        Test_GameInput.inputup_w = null;//放线
        Test_GameInput.inputup_s = null;//拉线
        Test_GameInput.inputdown_space = null;//线去人
        Test_GameInput.inputup_a = null;
        Test_GameInput.inputup_d = null;

        GameUI.input_left = null;
        GameUI.inputdown_left = null;
        GameUI.input_right = null;
        GameUI.inputdown_right = null;
        GameUI.inputup_up = null;//放线
        GameUI.inputup_down = null;//拉线
        GameUI.inputdown_A = null;//线去人
        GameUI.inputup_left = null;
        GameUI.inputup_right = null;
    }

    /// <summary>
    /// A clamped player can only pull or put down the chain.
    /// </summary>
    void InClamp()
    {
        if (!enabled)
            return;

        Test_GameInput.inputup_s = PutDownWool;//拉线
        Test_GameInput.inputdown_space = MoveToWool;//线去人

        GameUI.inputdown_A = MoveToWool;//线去人

        GameUI.inputup_down = PutDownWool;//拉线

        CheckCanMoveToWool();
    }

    /// <summary>
    /// Has no enabled guard. On each call it checks every unlocked carried block, and the player
    /// itself unless playerislock[0] is set, against playerdata.clampdir.
    /// </summary>
    void Clamping()
    {
        // Stops at the first block whose side is obstructed and raises event_clampout once for
        // that call.
        for (int i = 0; i < wools.Count; i++)
        {
            if (wools[i].woolobj != null && !wools[i].islock)
            {
                if (!CheckClamp(wools[i].woolobj.transform, playerdata.clampdir))
                {
                    playerinterface.event_clampout();
                    return;
                }
            }
        }
        // The player is tested only after every block has passed.
        if (!playerdata.playerislock[0])
        {
            if (!CheckClamp(player_tran, playerdata.clampdir))
            {
                playerinterface.event_clampout();
            }
        }
       
    }

    /// <summary>
    /// Returns true when nothing on mask 256 lies in a thin strip just past the object's edge in
    /// dir, meaning the clamp can hold. For example, an object at (3,2) with dir (0,-1) tests the
    /// area from (2.6,1.6) to (3.4,1.52).
    /// </summary>
    bool CheckClamp(Transform obj,Vector3 dir)//检查夹方向碰撞
    {
        Vector2 point1 = Vector2.zero;
        Vector2 point2 = Vector2.zero;

        // No clamp direction means nothing can break the clamp.
        if (dir == Vector3.zero)
            return true;

        // A vertical dir spans the strip across the object's width; a horizontal dir spans it
        // across the height.
        if (dir.x == 0)
        {
            point1 = new Vector2(obj.position.x - 0.4f, obj.position.y + dir.y * 0.4f);
            point2 = new Vector2(obj.position.x + 0.4f, obj.position.y + dir.y * 0.48f);
        }
        else if (dir.y == 0)
        {
            point1 = new Vector2(obj.position.x + dir.x * 0.48f, obj.position.y + 0.4f);
            point2 = new Vector2(obj.position.x + dir.x * 0.4f, obj.position.y - 0.4f);
        }

        Debug.DrawLine(point1, point2, Color.red);
        // Physics2D.OverlapArea returns one collider or null, so any overlap at all counts as
        // blocked.
        Collider2D CheckCollider = Physics2D.OverlapArea(point1, point2, 256);

        if (CheckCollider != null)
        {
            return false;
        }

        return true;
    }

    void OutClamp()
    {
        if (!enabled)
            return;

        Test_GameInput.inputup_s = null;//拉线
        Test_GameInput.inputdown_space = null;//线去人

        GameUI.inputdown_A = null;//线去人

        GameUI.inputup_down = null;//拉线
    }

    /// <summary>
    /// Runs from idle, move and sleep. It probes a strip 0.94 wide, from 0.6 to 0.7 below the
    /// player's centre, on mask 4864.
    /// </summary>
    void CheckGroundInIdle()
    {
        Collider2D CheckColliderground = Physics2D.OverlapArea(new Vector2(player_tran.position.x - 0.47f, player_tran.position.y - 0.6f), new Vector2(player_tran.position.x + 0.47f, player_tran.position.y - 0.7f), 4864);
        // Landing on a Wool-tagged collider while the chain is still carried drops the chain
        // through PutDownWool.
        if (CheckColliderground != null && CheckColliderground.CompareTag("Wool") && !playerdata.woolisthrow)
        {
            PutDownWool();
        }
        // Falls when OneCheckCanFly finds no face within 0.5 below the player. The check ignores
        // the carried blocks, which CheckGroundInFly includes.
        if (OneCheckCanFly(player_tran, -Vector3.up))
        {
            playerstatecontrol.playerstate = PlayerState.fly;
        }
    }

    /// <summary>
    /// Falls at flyspeed units per second while the player and every carried block are clear below.
    /// </summary>
    void CheckGroundInFly()
    {
        if (stopgame)
            return;

        // CheckCanFly also tests each block, so a block landing on something stops the whole
        // chain.
        if (CheckCanFly(-Vector3.up))
        {
            player_tran.Translate(-Vector3.up * flyspeed * Time.deltaTime);
        }
        else
        {
            // Only support under the player itself ends the fall. Then y is rounded, for example
            // 2.97 to 3, the landing sound plays, and the state becomes idle.
            if (!OneCheckCanFly(player_tran, -Vector3.up))
            {
                player_tran.position = new Vector3(player_tran.position.x, Mathf.RoundToInt(player_tran.position.y), player_tran.position.z);
                if(playerinterface.audio_event_toground != null)
                {
                    playerinterface.audio_event_toground();
                }
                playerstatecontrol.playerstate = PlayerState.idle;
            }
            else
            {
                // A block is supported but the player is not: y is still snapped to a whole
                // number, but the state stays fly, so the next call tries to fall again.
                player_tran.position = new Vector3(player_tran.position.x, Mathf.RoundToInt(player_tran.position.y), player_tran.position.z);
            }
        }
    }

    /// <summary>
    /// Per-frame wind handling: the same own-chain landing check as idle, an upward lift, then a
    /// horizontal drift.
    /// </summary>
    void CheckInWind()
    {
        if (stopgame)
            return;

        Collider2D CheckColliderground = Physics2D.OverlapArea(new Vector2(player_tran.position.x - 0.47f, player_tran.position.y - 0.6f), new Vector2(player_tran.position.x + 0.47f, player_tran.position.y - 0.7f) , 4864);
        if (CheckColliderground != null && CheckColliderground.CompareTag("Wool") && !playerdata.woolisthrow)
        {
            PutDownWool();
        }

        // The probe side and reach follow windvelocity.y, since OneCheckCanFly scales its offsets
        // by dir.y. The move itself is always upward at flyspeed.
        if (OneCheckCanFly(player_tran, new Vector3(0,playerdata.windvelocity.y,0)))
        {
            player_tran.Translate(Vector3.up * flyspeed * Time.deltaTime);
        }

        // Only the sign of windvelocity.x is used; the drift speed is a fixed 1 unit per second.
        if (playerdata.windvelocity.x < 0)
        {
            WindLeft(1);
        }
        else if (playerdata.windvelocity.x > 0)
        {
            WindRight(1);
        }
    }

    /// <summary>
    /// Counts up every Idling call. At 60 fps, sleep starts after about 480 idle frames.
    /// </summary>
    void CheckCanSleep()
    {
        waitsleeptime += Time.deltaTime;
        if (waitsleeptime > 8)
        {
            playerstatecontrol.playerstate = PlayerState.sleep;
        }
    }

    /// <summary>
    /// Editor-only outline of the ground probe under the player, drawn ±0.45 wide against the ±0.47
    /// the probe uses.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(player_tran.position.x - 0.45f, player_tran.position.y - 0.6f,0), new Vector3(player_tran.position.x - 0.45f, player_tran.position.y - 0.7f,0));
        Gizmos.DrawLine(new Vector3(player_tran.position.x - 0.45f, player_tran.position.y - 0.7f, 0), new Vector3(player_tran.position.x + 0.45f, player_tran.position.y - 0.7f, 0));
        Gizmos.DrawLine(new Vector3(player_tran.position.x + 0.45f, player_tran.position.y - 0.6f, 0), new Vector3(player_tran.position.x + 0.45f, player_tran.position.y - 0.7f, 0));
        Gizmos.DrawLine(new Vector3(player_tran.position.x - 0.45f, player_tran.position.y - 0.6f, 0), new Vector3(player_tran.position.x + 0.45f, player_tran.position.y - 0.6f, 0));
    }

    /// <summary>
    /// Pressing left while facing right arms the 0.1 s turn delay for the coming MoveLeft calls.
    /// </summary>
    void TurnLeft()
    {  
        if(dir == -1)
        {
            istrun = true;
        }
        // The facing only flips when the chain is out, there are no blocks, or the front block's
        // wool_dir is straight up, so a sideways chain pins the player's facing.
        if (playerdata.woolisthrow || wools.Count == 0 || wools[0].wool_dir == new Vector3(0, 1, 0))
        {
            dir = 1;
        }
        // The x scale gets dir's sign and keeps its magnitude, so an unchanged dir rewrites the
        // same scale.
        playersprite.localScale = new Vector3(dir * Mathf.Abs(playersprite.localScale.x), playersprite.localScale.y, 1);
    }

    void TurnRight()
    {
        if (dir == 1)
        {
            istrun = true;
        }
        if (playerdata.woolisthrow || wools.Count == 0 || wools[0].wool_dir == new Vector3(0, 1, 0))
        {
            dir = -1;
        }
        playersprite.localScale = new Vector3(dir * Mathf.Abs(playersprite.localScale.x), playersprite.localScale.y, 1);
    }

    /// <summary>
    /// Called every frame the key is held. It sets the move state, steps left at speed units per
    /// second when CheckCanMove allows, and reapplies the facing rule.
    /// </summary>
    void MoveLeft()
    {
        // After a turn, the first 0.1 s of holding is swallowed so a tap only turns. At 60 fps
        // that is about six frames.
        if (istrun)
        {
            waitmovetime += Time.deltaTime;
            if (waitmovetime < 0.1f)
                return;
        }

        // A player in wind stays in the inwind state while walking, so the wind handlers keep
        // running.
        if(playerstatecontrol.playerstate != PlayerState.inwind)
        {
            playerstatecontrol.playerstate = PlayerState.move;
        }
        if (CheckCanMove(-Vector3.right ,gameObject.GetInstanceID()))
        {
            player_tran.Translate(-Vector3.right * speed * Time.deltaTime);
        }
        // Same facing rule as TurnLeft; without it the player could walk backwards while the chain
        // points sideways.
        if (playerdata.woolisthrow || wools.Count == 0 || wools[0].wool_dir == new Vector3(0, 1, 0))
        {
            dir = 1;
            playersprite.localScale = new Vector3(dir * Mathf.Abs(playersprite.localScale.x), playersprite.localScale.y, 1);
        }

    }

    void MoveRight()
    {
        if (istrun)
        {
            waitmovetime += Time.deltaTime;
            if (waitmovetime < 0.1f)
                return;
        }
        if (playerstatecontrol.playerstate != PlayerState.inwind)
        {
            playerstatecontrol.playerstate = PlayerState.move;
        }
        if (CheckCanMove(Vector3.right, gameObject.GetInstanceID()))
        {
            player_tran.Translate(Vector3.right * speed * Time.deltaTime);
        }
        if (playerdata.woolisthrow || wools.Count == 0 || wools[0].wool_dir == new Vector3(0, 1, 0))
        {
            dir = -1;
            playersprite.localScale = new Vector3(dir * Mathf.Abs(playersprite.localScale.x), playersprite.localScale.y, 1);
        }

    }

    /// <summary>
    /// Wind drift uses the same collision test as walking, including box pushing, but moves at the
    /// given windspeed.
    /// </summary>
    void WindLeft(float windspeed)
    {
        if (CheckCanMove(-Vector3.right, gameObject.GetInstanceID()))
        {
            player_tran.Translate(-Vector3.right * windspeed * Time.deltaTime);
        }
    }

    void WindRight(float windspeed)
    {
        if (CheckCanMove(Vector3.right, gameObject.GetInstanceID()))
        {
            player_tran.Translate(Vector3.right * windspeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Releasing a direction key ends a walk, leaves wind and other states untouched, and rearms
    /// the turn delay.
    /// </summary>
    void ButtonUp()
    {
        if(playerstatecontrol.playerstate == PlayerState.move)
        {
            playerstatecontrol.playerstate = PlayerState.idle;
        }
        waitmovetime = 0;
        istrun = false;
    }

    /// <summary>
    /// ICheckMove entry point; parentid is not used. It probes the player first, then each carried
    /// block in order, and fails on the first one blocked. The probes can push boxes and shift
    /// player_tran as a side effect, so calling this is not read-only.
    /// </summary>
    public bool CheckCanMove(Vector3 dir,int parentid)
    {
        if (OneCheckCanMove(player_tran, dir))//如果玩家可以移动
        {
            // Stops at the first block that cannot move, so blocks after it are not probed on that
            // call.
            for (int i = 0; i < wools.Count; i++)//遍历有的毛线检查移动,如果毛线无法移动则玩家无法行动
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

    public void Move(Vector3 dir,float speed)
    {

    }

    /// <summary>
    /// Probes a strip from 0.8 to 1.2 units beyond checkobj in dir.x, 0.9 tall. For checkobj at
    /// (5,0) moving right, that is (5.8,0.45) to (6.2,-0.45).
    /// </summary>
    bool OneCheckCanMove(Transform checkobj,Vector3 dir)
    {
        Vector2 point1 = new Vector2(checkobj.position.x + dir.x * 0.8f, checkobj.position.y + 0.45f);
        Vector2 point2 = new Vector2(checkobj.position.x + dir.x * 1.2f, checkobj.position.y - 0.45f);
        Debug.DrawLine(point1, point2, Color.red);
        Collider2D CheckCollider = Physics2D.OverlapArea(point1, point2, 4864);
        if (CheckCollider != null)//如果检测到物体
        {
            // The near face of the hit collider: its centre shifted half its size back toward
            // checkobj.
            Vector2 posvec2 = GetWallColliderDirPoint(-dir, ref CheckCollider);
            // Only a face within 0.5 blocks. A unit wall centred at x=6 has its face at 5.5, which
            // blocks checkobj at 5 (distance 0.5) but not at 4.9 (distance 0.6).
            if (Mathf.Abs(posvec2.x - checkobj.position.x) <= 0.5f)
            {
                if (CheckCollider.CompareTag("Wall"))//检测到的物体是墙壁,无法移动
                {
                    boxcollider = null;
                    boxicheckmove = null;
                    return false;
                }
                else if (CheckCollider.CompareTag("Wool")&&!playerdata.woolisthrow)
                {
                    // A Wool-tagged block on the carried chain never blocks its own chain. Once
                    // woolisthrow is set, a Wool collider falls through to the pushable branch
                    // below.
                    boxcollider = null;
                    boxicheckmove = null;
                    return true;
                }
                else
                {
                    // Any other collider is treated as pushable. The ICheckMove search over its
                    // parents runs only when the collider differs from the cached one.
                    if (boxcollider == null || boxcollider != CheckCollider)
                    {
                        boxcollider = CheckCollider;
                        boxicheckmove = CheckCollider.transform.GetComponentsInParent<Component>().OfType<ICheckMove>().FirstOrDefault();
                    }
                    if (boxicheckmove != null)
                    {
                        // The pushed object's own check runs first, so chains of pushable objects
                        // are resolved recursively.
                        if (boxicheckmove.CheckCanMove(dir, gameObject.GetInstanceID()))
                        {
                            boxicheckmove.Move(dir, 2.5f * Time.deltaTime);
                            // The box moves at 2.5 units per second. The player is then shifted by
                            // the amount that puts checkobj exactly 0.5 from the box's near face.
                            player_tran.position = new Vector3(player_tran.position.x + (posvec2.x - dir.x * 0.5f - checkobj.position.x), player_tran.position.y, player_tran.position.z);
                            return true;
                        }
                        else
                        {
                            // A stuck box leaves checkobj one unit from the box centre. Example:
                            // checkobj at 4.8, box at 6, moving right: the player moves by +0.2,
                            // so checkobj ends at 5.
                            float poschange = player_tran.position.x - (checkobj.position.x - (CheckCollider.transform.position.x - dir.x));
                            player_tran.position = new Vector3(poschange, player_tran.position.y, player_tran.position.z);
                            return false;
                        }
                    }
                    // A collider with no ICheckMove anywhere in its parents blocks like a wall,
                    // but the cache is kept.
                    return false;
                }
            }
        }
        // Nothing within reach clears the push cache.
        boxcollider = null;
        boxicheckmove = null;
        return true;
    }

    /// <summary>
    /// Vertical counterpart of CheckCanMove. It checks the player first, then each carried block,
    /// and has no pushing side effects.
    /// </summary>
    bool CheckCanFly(Vector3 dir)
    {
        if (OneCheckCanFly(player_tran, dir))//如果玩家可以移动
        {
            for (int i = 0; i < wools.Count; i++)//遍历有的毛线检查移动,如果毛线无法移动则玩家无法行动
            {
                if (!OneCheckCanFly(wools[i].woolobj.transform, dir))
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Probes a strip 0.86 wide from 0.6 to 1.0 units along dir.y. For a player at y=3 falling, the
    /// strip runs from 2.4 to 2.0.
    /// </summary>
    bool OneCheckCanFly(Transform checkobj, Vector3 dir)
    {
        Vector2 point1 = new Vector2(checkobj.position.x - 0.43f, checkobj.position.y + dir.y * 0.6f);
        Vector2 point2 = new Vector2(checkobj.position.x + 0.43f, checkobj.position.y + dir.y * 1f);
        Debug.DrawLine(point1, point2, Color.red);
        Collider2D[] CheckColliders;
        // Uses mask 4864 once the chain is out and mask 4352 while it is carried, so the carried
        // chain's own blocks are tested against a different set of layers.
        CheckColliders = Physics2D.OverlapAreaAll(point1, point2, playerdata.woolisthrow ? 4864 : 4352);
        if (CheckColliders.Length > 0)
        {
            for (int i = 0; i < CheckColliders.Length; i++)
            {
                Vector2 posvec2 = GetWallColliderDirPoint(-dir, ref CheckColliders[i]);
                // Any collider whose near face is within 0.5 blocks. A unit block centred at y=2
                // has its top at 2.5, which blocks a player at 3.
                if (Mathf.Abs(posvec2.y - checkobj.position.y) <= 0.5f)
                    return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// Returns the collider's transform position plus half its bounds along dir. The result is the
    /// midpoint of the face on the dir side only when the collider is centred on its transform.
    /// </summary>
    Vector2 GetWallColliderDirPoint(Vector2 dir, ref Collider2D wallcollider)//获取墙边用于比较的点
    {
        Vector2 boxsize = wallcollider.bounds.size * 0.5f;
        return new Vector2(wallcollider.transform.position.x, wallcollider.transform.position.y) + new Vector2(boxsize.x * dir.x, boxsize.y * dir.y);
    }

    /// <summary>
    /// y is always rounded to the nearest whole number. x is rounded only within 0.05 of a whole
    /// number: (3.03, 1.6) becomes (3, 2), but (3.2, 1.4) becomes (3.2, 1).
    /// </summary>
    void OffsetPlayer()
    {
        float xvalue = player_tran.position.x;
        if (Mathf.Abs(player_tran.position.x - Mathf.RoundToInt(player_tran.position.x)) < 0.05f)
        {
            xvalue = Mathf.RoundToInt(player_tran.position.x);
        }
        player_tran.position = new Vector3(xvalue, Mathf.RoundToInt(player_tran.position.y), player_tran.position.z);
    }


    /// <summary>
    /// Launches the front block (wools[0]) from the carried chain as a thrown box; the rest of the
    /// list is left untouched.
    /// </summary>
    void ThrowWool()
    {
        if (wools.Count == 0 || playerdata.woolisthrow)//无毛线
            return;
        // The strip 0.46 to 0.58 below the player must touch something on mask 4864, so a throw
        // needs footing.
        Collider2D CheckCollider = Physics2D.OverlapArea(new Vector2(player_tran.position.x - 0.45f, player_tran.position.y - 0.46f), new Vector2(player_tran.position.x + 0.45f, player_tran.position.y - 0.58f), 4864);
        if (CheckCollider == null)//检测到物体:地面
            return;
        // The player stays uncontrollable until _ThrowWool ends and resets the state to idle.
        playerstatecontrol.playerstate = PlayerState.cantcontrol;
        playerdata.woolisthrow = true;
        wools[0].woolobj.transform.parent = null;//毛线脱离
        playerinterface.event_checkmovewool(-1);//清除毛线标记
        if(playerinterface.audio_event_throwwool != null)
        {
            playerinterface.audio_event_throwwool();
        }
        // A front block pointing straight up uses throw type 0, which moves further sideways per
        // step; any other direction uses type 1.
        if (wools[0].wool_dir == new Vector3(0, 1, 0))
        {
            StartCoroutine(_ThrowWool(wools[0].woolobj.transform, 0));
        }
        else
        {
            StartCoroutine(_ThrowWool(wools[0].woolobj.transform, 1));
        }
    }

    /// <summary>
    /// Drops the front block where it is: it moves to the player's parent, gets a WoolControl and a
    /// kinematic non-rotating Rigidbody2D, and the putdown listeners then run.
    /// </summary>
    void PutDownWool()
    {
        if (wools.Count == 0 || playerdata.woolisthrow)//无毛线
            return;
        if (playerinterface.audio_event_putdownwool != null)
        {
            playerinterface.audio_event_putdownwool();
        }
        // Set before the listeners run, so they and every later check already see the chain as
        // out.
        playerdata.woolisthrow = true;
        wools[0].woolobj.transform.parent = player_tran.parent;//毛线脱离
        wools[0].woolobj.AddComponent<WoolControl>();
        Rigidbody2D rigibody = wools[0].woolobj.AddComponent<Rigidbody2D>();
        rigibody.fixedAngle = true;
        rigibody.isKinematic = true;
        for (int i = 0; i < playerinterface.event_putdownwool.Count; i++)
        {
            playerinterface.event_putdownwool[i]();
        }
        // The player is detached from its parent after the block has been handed that parent.
        player_tran.parent = null;
        GameManager.current_playercanborn = 0;
        playerstatecontrol.playerstate = PlayerState.idle;
    }

    /// <summary>
    /// Moves the thrown block in an arc, one step per unpaused frame. time rises by 0.05 and the
    /// vertical step (y - offset) falls by 0.01 per step, from 0.1 down to -0.1. Over the roughly
    /// 21 steps, the block rises about 0.55 and returns to its starting height.
    /// </summary>
    IEnumerator _ThrowWool(Transform target, int throwtype)
    {
        float time = 0;
        float y = 0.1f;
        float offset = 0.0f;
        // Sideways step per frame: 0.1 for type 0 and 0.05 otherwise, giving a throw roughly 2.1
        // or 1.05 units long.
        float x = throwtype == 0 ? 0.1f : 0.05f;
        WoolControl woolbox = target.gameObject.AddComponent<WoolControl>();
        Rigidbody2D t_rigidbody = target.gameObject.AddComponent<Rigidbody2D>();
        t_rigidbody.fixedAngle = true;
        t_rigidbody.isKinematic = true;
        woolbox.boxstate = BoxState.throwing;
        for (int i = 0; i < playerinterface.event_throwwool.Count; i++)
        {
            playerinterface.event_throwwool[i]();
        }
        // Frames while GameManager.gamestate is stop still yield but do not advance the arc.
        while (time <= 1)
        {
            if (GameManager.gamestate != GameState.stop)
            {
                // If the box state becomes cantcontrol during the throw, the coroutine ends at
                // once, handing the player back as idle without setting the box to control.
                if (woolbox.boxstate == BoxState.cantcontrol)
                {
                    GameManager.current_playercanborn = 0;
                    playerstatecontrol.playerstate = PlayerState.idle;
                    yield break;
                }
                // The arc stops early when the box cannot move sideways, CheckCanThrow fails, or
                // playerdata.woolsout is empty.
                if (woolbox.CheckCanMove(new Vector3(-dir, 0, 0), gameObject.GetInstanceID()) && woolbox.CheckCanThrow() && playerdata.woolsout.Count > 0)
                {
                    // When woolsout[0].wool_dir.x equals dir, the block only moves vertically.
                    if ((playerdata.woolsout[0].wool_dir.x - dir) == 0)
                    {
                        target.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + (y - offset), target.transform.position.z);
                    }
                    else
                    {
                        target.transform.position = new Vector3(target.transform.position.x + -dir * x, target.transform.position.y + (y - offset), target.transform.position.z);
                    }
                    time += 0.05f;
                    offset += 0.01f;
                }
                else
                {
                    break;
                }
            }
            yield return null;
        }
        // Waits one physics step so collisions settle before the box state is decided. A box
        // already locking keeps that state.
        yield return new WaitForFixedUpdate();
        if (woolbox.boxstate != BoxState.locking)
        {
            woolbox.boxstate = BoxState.control;
        }
        GameManager.current_playercanborn = 0;
        playerstatecontrol.playerstate = PlayerState.idle;
    }

    /// <summary>
    /// Handles the pull key. A carried chain with a marked block (moveindex not -1) is pulled. A
    /// carried chain without a mark hands control to playercreatwoolcontrol. With no chain, the
    /// same hand-off happens unless the player is falling or in wind.
    /// </summary>
    public void MoveToWool()
    {
        if (!playerdata.woolisthrow && wools.Count > 0)
        {
            // playerdata.moveindex is passed by reference into _MoveToWool: -2 pulls the blocks to
            // the player, any other value pulls everything to that block.
            if (playerdata.moveindex != -1)
            {
                orginplayerstate = playerstatecontrol.playerstate;
                playerstatecontrol.playerstate = PlayerState.cantcontrol;
                _MoveToWool(ref playerdata.moveindex);
            }
            else
            {
                // Disabling this component makes every guarded state handler return early until
                // OnEnable runs again.
                playercreatwoolcontrol.enabled = true;
                enabled = false;
            }
        }
        else
        {
            // Creating a new chain is refused while falling or in wind.
            if(playerstatecontrol.playerstate == PlayerState.fly || playerstatecontrol.playerstate == PlayerState.inwind)
            {
                return;
            }
            playercreatwoolcontrol.enabled = true;
            if (GameManager.CameraXOffset != null)
            {
                // Shifts the camera ahead of the facing: facing right (dir -1) gives +1.1, facing
                // left gives -1.8.
                GameManager.CameraXOffset.Invoke(-dir * (-dir == 1 ? 1.1f : 1.8f));
            }
            enabled = false;
        }
    }

    /// <summary>
    /// Chooses the block the chain can be pulled to and passes it to event_checkmovewool. -1 means
    /// none, -2 means the player is locked in place, and an index means that block. The highest
    /// locked or grounded block wins.
    /// </summary>
    void CheckCanMoveToWool()
    {
        if (wools.Count == 0 || playerdata.woolisthrow)
            return;
        int index = wools.Count-1;
        int lastindex = -1;
        // If any entry of playerislock is set, the starting result is -2.
        for (int i = 0; i < playerdata.playerislock.Length; i++)
        {
            if (playerdata.playerislock[i])
            {
                lastindex = -2;
                break;
            }
        }
        for (int i = 0; i < wools.Count; i++)
        {
            // Later indices are always larger, so a locked block always replaces the current
            // result, even -2.
            if (wools[i].islock)
            {
                if (lastindex < 0)
                {
                    lastindex = i;
                }
                else if (i > lastindex)
                {
                    lastindex = i;
                }
            }
            else
            {
                // An unlocked block counts as grounded when the strip 0.52 to 0.58 below it, 0.6
                // wide, touches mask 4352.
                Collider2D CheckCollider = Physics2D.OverlapArea(new Vector2(wools[i].woolobj.transform.position.x - 0.3f, wools[i].woolobj.transform.position.y - 0.52f), new Vector2(wools[i].woolobj.transform.position.x + 0.3f, wools[i].woolobj.transform.position.y - 0.58f), 4352);

                if (CheckCollider != null)
                {
                    // While sucking, a grounded block never replaces a player lock (-2) or a
                    // locked block. With block 0 locked and block 2 grounded, the result is 0 when
                    // sucking and 2 otherwise.
                    if(playerstatecontrol.playerstate == PlayerState.sucking)
                    {
                        if (lastindex != -2)
                        {
                            if (lastindex == -1)
                            {
                                lastindex = i;
                            }
                            else if (!wools[lastindex].islock)
                            {
                                lastindex = i;
                            }
                        }
                            
                    }
                    else
                    {
                        // Outside the sucking state, a grounded block replaces whatever was chosen
                        // before.
                        lastindex = i;
                    }
                }
            }
        }
        // The result goes out even when it is -1, which clears any earlier mark.
        if (playerinterface.event_checkmovewool != null)
        {
            playerinterface.event_checkmovewool(lastindex);
        }
    }

    /// <summary>
    /// Builds one list of local positions per carried block and one for the player, then animates
    /// them all. woolpath[i] matches wools[i], and the last entry is the player's. lastwoolindex
    /// records the longest path, whose coroutine finishes last and does the final cleanup.
    /// </summary>
    void _MoveToWool(ref int index)
    {
        //从玩家身上的毛线开始
        //将所有通到玩家的线全部收到玩家身上
        List<List<Vector3>> woolpath = new List<List<Vector3>>(); //每段毛线要移动的路径
        int maxcount = 0;
        int lastwoolindex = 0;//路线最长的那一段
        int pathcount = 0;

        // The movetowool listeners run before any block is reparented or moved.
        for (int i = 0; i < playerinterface.event_movetowool.Count; i++)//进入移动到毛线状态
        {
            if (playerinterface.event_movetowool[i] != null)//存在事件
            {
                playerinterface.event_movetowool[i]();
            }
        }
        // Each block is moved under the player's parent, so all local positions below share one
        // space and the blocks move independently of the player.
        for (int i = 0; i < wools.Count; i++)
        {
            wools[i].woolobj.transform.parent = this.transform.parent;
        }
        Vector3 startposvec3;
        // With a block target, all paths end at that block's position; with -2 they end at the
        // player's.
        if (index != -2)
        {
            startposvec3 = wools[index].woolobj.transform.localPosition;
        }
        else
        {
            startposvec3 = transform.localPosition;
        }

        for (int i = 0; i < wools.Count; i++)
        {
            GameObject gameobj = wools[i].woolobj;
            if (index != -2)
            {
                // With index 2, block 0 visits block 1 and then the target, giving a pathcount of
                // 2. Block 4 visits block 3 and then the target.
                if (i != index)//制作所有从毛线到index点的路径
                {
                    // pathcount starts at 1 and counts one more per intermediate block.
                    pathcount = 1;//移动总数从点到点的中数
                    // Steps toward index: +1 when the block lies before the target, -1 when it
                    // lies after.
                    int dirint = (int)Mathf.Sign(i - index) * -1;
                    List<Vector3> temppos = new List<Vector3>();
                    for (int j = i + dirint; j != index; j += dirint)
                    {
                        temppos.Add(wools[j].woolobj.transform.localPosition);
                        pathcount++;
                    }
                    temppos.Add(startposvec3);
                    woolpath.Add(temppos);
                }
                else//index位置到index的路径
                {
                    // The target block's path is its own position, so MoveToWollAnim treats it as
                    // already arrived.
                    List<Vector3> temppos = new List<Vector3>();
                    temppos.Add(startposvec3);
                    woolpath.Add(temppos);
                }
            }
            else
            {
                // Toward the player, block i walks back through blocks i-1 down to 0. Block 0's
                // path is the player's position alone.
                pathcount = 0;//移动总数从点到点的中数
                int dirint = -1;
                List<Vector3> temppos = new List<Vector3>();
                if(i != 0)
                {
                    for (int j = i + dirint; j >= 0; j--)
                    {
                        temppos.Add(wools[j].woolobj.transform.localPosition);
                        pathcount++;
                    }
                }
                temppos.Add(startposvec3);
                woolpath.Add(temppos);
            }
            // Strict comparison, so among paths of equal length the earliest block keeps the
            // cleanup role.
            if (pathcount > maxcount)
            {
                maxcount = pathcount;
                lastwoolindex = i;
            }
        }

        //玩家
        //玩家index对应路径,将玩家移动到index位置

        if (index != -2)//毛线不是最后一根点
        {
            // The player walks from block 0 up to and including the target block, giving a
            // pathcount of index + 2. If that is the longest path, the player's coroutine (index
            // -1) does the cleanup.
            pathcount = 1;
            List<Vector3> temppos = new List<Vector3>();
            for (int i = 0; i <= index; i++)
            {
                temppos.Add(wools[i].woolobj.transform.localPosition);
                pathcount++;
            }
            woolpath.Add(temppos);
            if (pathcount > maxcount)
            {
                maxcount = pathcount;
                lastwoolindex = -1;
            }
        }
        else
        {
            // When pulling to the player, the player's path is its own position, so it does not
            // move.
            List<Vector3> temppos = new List<Vector3>();
            temppos.Add(transform.localPosition);
            woolpath.Add(temppos);
        }


        if (playerinterface.audio_event_movetowool != null)
        {
            playerinterface.audio_event_movetowool();
        }
        for (int i = 0; i < wools.Count; i++)
        {
            StartCoroutine(MoveToWollAnim(wools[i].woolobj.transform, woolpath[i], i, lastwoolindex));//动画,在移动完后删除   
        }
        // The player's coroutine is given index -1, which can match lastwoolindex only when its
        // path was longest.
        StartCoroutine(MoveToWollAnim(transform, woolpath[woolpath.Count - 1], -1, lastwoolindex));
    }

    /// <summary>
    /// Walks movewool through movepos, one waypoint per four unpaused frames (lerptime +0.25).
    /// Blocks other than player_tran are then destroyed after 0.1 s, and the coroutine whose index
    /// equals lastindex clears the whole chain and restores the saved state.
    /// </summary>
    IEnumerator MoveToWollAnim(Transform movewool, List<Vector3> movepos, int index, int lastindex)
    {
        float lerptime = 0;
        int i = 0;
        Vector3 orginpos = movewool.localPosition;
        Vector3 topos = movepos[i];
        // Only the first waypoint is compared, so a transform already there skips movement and
        // goes straight to removal.
        if (movepos[0] != movewool.localPosition)
        {
            // Ends on reaching the last waypoint or when the transform is destroyed; lerptime is
            // reset at every waypoint.
            while (movewool != null && movewool.localPosition != movepos[movepos.Count - 1] && lerptime <= 1)
            {
                // Death or the walk-off animation abandons the pull mid-way, without the final
                // cleanup.
                if (playerstatecontrol.playerstate != PlayerState.dead && playerstatecontrol.playerstate != PlayerState.anim)
                {
                    if (GameManager.gamestate != GameState.stop)
                    {
                        lerptime += 0.25f;
                        movewool.localPosition = Vector3.Lerp(orginpos, topos, lerptime);

                        // At each waypoint the position is set exactly. The index is clamped so
                        // the last waypoint repeats until the loop sees arrival.
                        if (lerptime >= 1)
                        {
                            lerptime = 0;
                            i++;
                            i = Mathf.Clamp(i, 0, movepos.Count - 1);
                            movewool.localPosition = topos;
                            orginpos = topos;
                            topos = movepos[i];
                        }
                    }
                    yield return null;
                }
                else
                {
                    yield break;
                }
            }
            // A block destroyed by another coroutine ends this one quietly.
            if (movewool == null)
            {
                yield break;//无毛线时确保动画彼此停止调用
            }
            movewool.localPosition = movepos[movepos.Count - 1];
            if (movewool != player_tran)
            {
                for (int j = 0; j < playerinterface.event_removeonewool.Count; j++)//指令删除毛线
                {
                    playerinterface.event_removeonewool[j]();
                }
                // The 0.1 s wait lets the removal listeners run before the block is destroyed.
                yield return new WaitForSeconds(0.1f);
                // Once the cleanup coroutine has cleared the list, any later waiter skips
                // destruction.
                if (wools.Count > 0 && wools[index] != null)
                {
                    WoolsManager.GetInit()._DestoryWool(wools[index]);
                }
            }

        }
        else
        {
            if (movewool != player_tran)
            {
                yield return new WaitForSeconds(0.1f);
                if (wools.Count > 0 && wools[index] != null)
                {
                    WoolsManager.GetInit()._DestoryWool(wools[index]);
                }
            }
        }
        // Only the longest path reaches this point last. It raises one more removal event, marks
        // the chain as out, empties the list shared with playerdata, and after another 0.1 s
        // restores the state MoveToWool saved.
        if (index == lastindex)
        {
            yield return new WaitForSeconds(0.1f);
            for (int j = 0; j < playerinterface.event_removeonewool.Count; j++)//指令删除毛线
            {
                playerinterface.event_removeonewool[j]();
            }
            playerdata.woolisthrow = true;
            wools.Clear();
            GameManager.current_playercanborn = 0;
            yield return new WaitForSeconds(0.1f);
            playerstatecontrol.playerstate = orginplayerstate;
        }
        //目标移动到玩家处,将线删除

    }

    /// <summary>
    /// Walk-off animation. It forces the anim state on every pass, faces the sprite with a negative
    /// x scale, slides y to playerdata.wingame_y, then moves right 0.05 per frame until player_tran
    /// is gone.
    /// </summary>
    IEnumerator MoveOut()
    {
        while (player_tran != null)
        {
            playerstatecontrol.playerstate = PlayerState.anim;
            playersprite.localScale = new Vector3(-Mathf.Abs(playersprite.localScale.x), playersprite.localScale.y, 1);
            float lerp = 0;
            // The lerp factor grows by 0.05 per frame. Vector3.Lerp clamps it at 1, so y equals
            // wingame_y exactly within about 20 frames and the loop ends.
            while (player_tran.position.y != playerdata.wingame_y)
            {
                lerp += 0.05f;
                player_tran.position = Vector3.Lerp(player_tran.position, new Vector3(player_tran.position.x, playerdata.wingame_y, player_tran.position.z), lerp);
                yield return null;
            }
            // Later passes skip the vertical loop at once, because y already equals wingame_y.
            player_tran.Translate(Vector3.right * 0.05f);
            yield return null;
        }
    }

    /// <summary>
    /// Only a player in the anim state is removed when no camera renders it any more.
    /// </summary>
    void OnBecameInvisible()
    {
        if (playerstatecontrol.playerstate != PlayerState.anim)
            return;
        for (int i = 0; i < playerinterface.event_playerdestory.Count; i++)
        {
            playerinterface.event_playerdestory[i]();
        }
        // The 0.2 s delay lets the destroy listeners finish. Destroying the object also ends
        // MoveOut, since Unity stops the coroutines of a destroyed object.
        Destroy(gameObject,0.2f);
    }
}
