/*
 * A spike hazard that hurts whatever touches a thin strip along its top edge, and can also act as
 * a switch receiver. While GameManager's stop event has paused it, Update does nothing. Otherwise
 * it tests the strip against layer mask 1024 and calls SpikesHit on the first OrganSpikesInterface
 * of the hit collider. When the type is switchs_notwork, SwitchEnter and SwitchExit keep a count
 * of pressed switches. SwitchTrigger flips isopen in either of two modes: any one switch
 * (IsOrStart) or all switchcount switches. OneTime keeps the first flip.
 */
using UnityEngine;
using System.Linq;

public class OrganSpikes : BaseOrginItem , SwitchInterface
{
    /// <summary>
    /// 键刺的最低位置
    /// </summary>
    private Vector3         downpos;
    /// <summary>
    /// 键刺的最高位置
    /// </summary>
    private Vector3         uppos;
    /// <summary>
    /// 碰撞组件
    /// </summary>
    private BoxCollider2D   collider;
    /// <summary>
    /// 插值时间
    /// </summary>
    private float           lerptime;
    /// <summary>
    /// 插值的方向
    /// </summary>
    private int             lerpdir;

    /// <summary>
    /// 键刺类型
    /// </summary>
    [SerializeField][HideInInspector]
    private SpikesType      type;

    public SpikesType Spikestype {
	get {
	    return type;
	}
	set {
	    type = value;
	}
    }


    /// <summary>
    /// 动画的持续时间
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private float           animlooptime;

    /// <summary>
    /// 记录动画的持续时间
    /// </summary>
    private float           currentanimlooptime;

    public float  LoopTime {
	get {
	    return animlooptime;
	}
	set {
	    animlooptime = value;
	}
    }

    /// <summary>
    /// 记录扳手开关的当前开关次数
    /// </summary>
    private int             currentswitchenter;

    /// <summary>
    /// 是否已经触发过开关
    /// </summary>
    private bool            switchontrigger;

    /// <summary>
    /// 绑定在杆子上的开关数量
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private int             switchcount;

    /// <summary>
    /// 是否能开关触发
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool            onetime;

    public bool  OneTime {
	get {
	    return onetime;
	}
	set {
	    onetime = value;
	}
    }

    /// <summary>
    /// 当前为或操作还是逻辑操作
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private bool            isorstart;

    public bool IsOrStart {
	get {
	    return isorstart;
	}
	set {
	    isorstart = value;
	}
    }

    /// <summary>
    /// 记录扳手是否是开键刺
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool            isopen;

    public bool IsOpen {
	get {
	    return isopen;
	}
	set {
	    isopen = value;
	}
    }

    /// <summary>
    /// 锯齿
    /// </summary>
    private Transform           spikes_tran;
    /// <summary>
    /// 游戏的暂停状态
    /// </summary>
    private bool            stopgame;

	private void Awake() {
        GameManager.event_stop.Add(GameStopEvent);
        GameManager.event_play.Add(GameRePlayEvent);
        stopgame = false;
        spikes_tran = transform;
        collider = GetComponent<BoxCollider2D>();
    }

    void GameStopEvent() {
        stopgame = true;
    }

    void GameRePlayEvent() {
        stopgame = false;
    }

	private void Update() {
	    // While paused, no spike hits are reported.
	    if(stopgame) return;
	    // The strip covers local x from -0.4 to 0.4 and y from 0.5 to 0.55, so only contact from
	    // above counts.
	    Vector3 start = spikes_tran.TransformPoint(-0.4f, 0.5f, 0);
	    Vector3 end = spikes_tran.TransformPoint(0.4f, 0.55f, 0);
	    
	    Collider2D hit = Physics2D
		.OverlapArea(start, end, 1024);
	    if(hit != null) {
		// The hit object's pivot must also lie within 0.4 horizontally. For spikes at x 5, a body
		// whose pivot is at 5.45 but whose collider touches the strip is ignored.
		if(Mathf.Abs(hit.transform.position.x 
			     - spikes_tran.position.x) < 0.4f) {
		    hit.GetComponents<Component>().OfType<OrganSpikesInterface>()
			.FirstOrDefault().SpikesHit(gameObject);
		}
	    }
	}

	private void OnDrawGizmos() {
	Gizmos.color = Color.red;
        Vector3 leftup = transform.TransformPoint(-0.4f, 0.5f, 0);
        Vector3 rightdown = transform.TransformPoint(0.4f, 0.55f, 0);
        Gizmos.DrawLine(leftup, new Vector3(rightdown.x, leftup.y, 0));
        Gizmos.DrawLine(leftup, new Vector3(leftup.x, rightdown.y, 0));
        Gizmos.DrawLine(new Vector3(rightdown.x, leftup.y, 0), rightdown);
        Gizmos.DrawLine(new Vector3(leftup.x, rightdown.y, 0), rightdown);
	}

    private void CountTime() {
        // lerptime moves ten units per second in the lerpdir direction, clamped to 0..1. A full
        // sweep therefore takes 0.1 seconds.
        lerptime += lerpdir * Time.deltaTime * 10;
        lerptime = Mathf.Clamp(lerptime, 0, 1);
    }

    public void SwitchEnter(GameObject switchobj) {
        if (type == SpikesType.switchs_notwork) {
            // The counter goes up on every enter, even after the trigger has fired, so the
            // matching exits stay balanced.
            currentswitchenter++;
            if (isorstart) {
                // In "or" mode, the first pressed switch flips the state. Later presses are
                // ignored because switchontrigger is already set.
                if (currentswitchenter > 0 && !switchontrigger) {
                    SwitchTrigger();
                    switchontrigger = true;
                }
            } else {
                // In "and" mode with switchcount 3, only the third concurrent press flips the
                // state.
                if (currentswitchenter == switchcount && !switchontrigger) {
                    SwitchTrigger();
                    switchontrigger = true;
                }
            }
        }
    }

    public void SwitchExit(GameObject switchobj) {
        if (type == SpikesType.switchs_notwork) {
            currentswitchenter--;
            // The count is still decremented before this return, so a one-time trigger keeps a
            // correct count but never flips back.
            if (onetime && switchontrigger) {
                return;
            }
            if (isorstart) {
                // "Or" mode flips back only when the last pressed switch leaves.
                if (currentswitchenter == 0 && switchontrigger) {
                    SwitchTrigger();
                    switchontrigger = false;
                }
            } else {
                // "And" mode flips back as soon as any one switch leaves: with 3 required, the
                // count falls to 2 and the state reverts.
                if (currentswitchenter != switchcount && switchontrigger) {
                    SwitchTrigger();
                    switchontrigger = false;
                }
            }
        }
    }

    /// <summary>
    /// Each trigger both inverts isopen and reverses the direction used by CountTime.
    /// </summary>
    private void SwitchTrigger() {
        isopen = !isopen;
        lerpdir *= -1;
    }
}

public interface OrganSpikesInterface
{
    /// <summary>
    /// spikesobj is the spike object that touched the implementer.
    /// </summary>
    void SpikesHit(GameObject spikesobj);
}

public enum SpikesType
{
    // An unset type is the first member, so it must not be switchs_notwork: only that type
    // counts switch presses.
    normal,
    switchs_notwork
}
