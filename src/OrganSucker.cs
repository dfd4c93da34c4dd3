/*
 * A suction device with up to four active sides, in the order left, right, up, down. Each side can
 * hold one object, handed over through the OrganChuckInterface found on the object's root. While
 * the device is open and not paused, each enabled side tests a box of 0.8 by 0.8 around its
 * center. A newly overlapping collider is offered with InToChuck. When a different collider
 * appears, the new one is captured and the old one released. When the box is empty, the held
 * object is released. Closing the device releases every held object. SwitchEnter and SwitchExit
 * use the same counting logic as the spikes, but a flip toggles three light children instead. The
 * player's put-down event clears every slot.
 */
using UnityEngine;
using System.Linq;

public class OrganSucker : BaseOrginItem , SwitchInterface
{
    /// <summary>
    /// 四个方向的吸盘
    /// </summary>
    private Transform     sucker_tran;
    /// <summary>
    /// 四个方向吸盘的动画组件
    /// </summary>
    private Animator[]  anims;
    /// <summary>
    /// 玩家的接口
    /// </summary>
    private PlayerInterface   playerinterface;

    /// <summary>
    /// suckobj[i] is the object held on side i, or null. Its indices match dirs and dircenter.
    /// </summary>
    private GameObject      sucker;

    /// <summary>
    /// 吸盘勾住了何种物体
    /// </summary>
    private GameObject[]    suckobj = new GameObject[4];

    /// <summary>
    /// 吸盘四个方向的中心点
    /// </summary>
    private Vector3[]       dircenter = { Vector3.zero, Vector3.zero, 
					  Vector3.zero, Vector3.zero };

    /// <summary>
    /// 记录吸盘的基本朝向
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool[]      dirs = { true , true, true, true };

    public bool[] Dirs {
	get {
	    return dirs;
	}
	set {
	    dirs = value;
	}
    }

    /// <summary>
    /// 设置是否是一次性开关
    /// </summary>
    [HideInInspector]
    [SerializeField]    
    private bool        onetime;

    public bool OneTime {
	get {
	    return onetime;
	}
	set {
	    onetime = value;
	}
    }

    /// <summary>
    /// 记录扳手开关的当前开关次数
    /// </summary>
    private int         currentswitchenter;

    /// <summary>
    /// 是否已经触发过开关
    /// </summary>
    private bool        switchontrigger;

    [SerializeField]
    [HideInInspector]
    private bool        isorstart;

    public bool IsOrStart {
	get {
	    return isorstart;
	}
	set {
	    isorstart = value;
	}
    }

    /// <summary>
    /// 绑定在杆子上的开关数量
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private int         switchcount;

    /// <summary>
    /// 记录开关的状态
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool        isopen;

    public bool IsOpen {
	get {
	    return isopen;
	}
	set {
	    isopen = value;
	}
    }
    /// <summary>
    /// 灯泡的动画节点
    /// </summary>
    private GameObject      inlight1;
    private GameObject      inlight2;
    private GameObject      inlight3;

    /// <summary>
    /// 吸盘的检测层级
    /// </summary>
    private LayerMask   mask;

    /// <summary>
    /// 游戏暂停
    /// </summary>
    private bool        stopgame;

	private void Awake() {
        GameManager.event_stop.Add(GameStopEvent);
        GameManager.event_play.Add(GameRePlayEvent);
        sucker_tran = transform;
        anims = GetComponentsInChildren<Animator>();
        // The same fixed layer mask is used by OrganSwitch.
        mask = 5632;
        stopgame = false;
        // Order matters here. sucker_tran must be set before the side centers are computed, and
        // the light children must be found before SetAnimator uses them.
        SetFourDirCenter();
        GetAnimator();
        SetAnimator(isopen);
    }
	
    void Start() {
        // This needs an object tagged Player that carries a PlayerInterface. Without one, the
        // lookup is null and the next call throws.
        playerinterface = GameObject.FindGameObjectWithTag("Player")
                                .GetComponent<PlayerInterface>();
        //注册事件
        playerinterface.event_putdownwool.Add(ResetSuckobj);
    }

    void GameStopEvent() {
        stopgame = true;
        // Animators stop through speed 0 and resume at speed 1, so any other speed set elsewhere
        // is not restored.
        for (int i = 0; i < anims.Length; i++) {
            anims[i].speed = 0;
        }
    }

    void GameRePlayEvent() {
        stopgame = false;
        for (int i = 0; i < anims.Length; i++) {
            anims[i].speed = 1;
        }
    }

    void ResetSuckobj() {
        // The array is replaced without calling OutToChuck, so receivers get no notice. A collider
        // that is still overlapping looks new in the next Update and gets InToChuck again.
        suckobj = new GameObject[4];
    }

	private void Update() {
	    if(stopgame) return;
	    OrganChuckInterface opchuck = null;
	if(isopen) {
	    for( int i = 0; i < 4; i++) {
		if(dirs[i]) {
		Vector3 leftup = new Vector3(dircenter[i].x - 0.4f,
						dircenter[i].y + 0.4f);
		Vector3 rightdown = new Vector3(dircenter[i].x + 0.4f, 
						dircenter[i].y - 0.4f);
	
		Collider2D hit = Physics2D 
		    .OverlapArea(leftup, rightdown, mask);
	
		// The same object still overlapping changes nothing. Only a new or different collider is
		// acted on.
		if(hit != null && hit.gameObject != suckobj[i]) {
		    if(suckobj[i] == null) {
			// The interface is looked up on the top-level parent of the collider, so a child
			// collider of a larger object works.
			opchuck = hit.transform.root.GetComponents<Component>()
			    .OfType<OrganChuckInterface>().FirstOrDefault();
			if(opchuck != null) {
			    bool success = opchuck
				.InToChuck(gameObject, hit.gameObject,
					   dircenter[i],i);
			    // A side takes the object only if it was accepted. A refused object is offered
			    // again every frame while it overlaps.
			    if(success) {
				suckobj[i] = hit.gameObject;
			    }
			}
		    }
		    else {
			opchuck = hit.transform.root.GetComponents<Component>()
			    .OfType<OrganChuckInterface>().FirstOrDefault();
			if(opchuck != null) {
			    // A swap captures the new object first and then releases the old one. If the
			    // release fails, the slot keeps the old object although the new one was accepted.
			    bool success = opchuck
				.InToChuck(gameObject , hit.gameObject , 
					   dircenter[i],i);
			    if(success) {
				opchuck = suckobj[i].transform.root.GetComponents
				    <Component>().OfType<OrganChuckInterface>()
				    .FirstOrDefault();
				if(opchuck != null) {
				    success = opchuck.OutToChuck(gameObject,
						 suckobj[i],i);
				    if(success) {
				    suckobj[i] = hit.gameObject;
				    }
				}
			    }
			}
		    }
		
		}
		else if(hit == null && suckobj[i] != null){
		    opchuck = suckobj[i].transform.root.GetComponents<Component>()
			.OfType<OrganChuckInterface>().FirstOrDefault();
		    if(opchuck != null) {
			bool success = opchuck
			    .OutToChuck(gameObject , suckobj[i] , i);
			if(success) {
			    suckobj[i] = null;
			}
		    }
		}
		}
	    }
	}
	else {
	    // When closed, all held objects are released, one attempt per frame per side, until each
	    // release succeeds.
	    for( int i = 0; i < 4; i++) {
		if(dirs[i]) {
		    if(suckobj[i] != null) {
			opchuck = suckobj[i].transform.root.GetComponents<Component>()
			    .OfType<OrganChuckInterface>().FirstOrDefault();
			if(opchuck != null) {
			    bool success = opchuck
				.OutToChuck(gameObject , suckobj[i] , i);
			    if(success) {
				suckobj[i] = null;
			    }
			}
		    }
		}
	    }
	}
	}

	private void OnDrawGizmos() {
	if(isopen) {
	    Gizmos.color = Color.blue;
	    for(int i = 0; i < 4; i++) {
		if(dirs[i]) {
		    Vector3 leftup = new Vector3(dircenter[i].x - 0.4f,
						    dircenter[i].y + 0.4f);
		    Vector3 rightdown = new Vector3(dircenter[i].x + 0.4f, 
						    dircenter[i].y - 0.4f);
		    
		    Gizmos.DrawLine(leftup, new Vector3(rightdown.x, leftup.y, 0));
		    Gizmos.DrawLine(leftup, new Vector3(leftup.x, rightdown.y, 0));
		    Gizmos.DrawLine(new Vector3(rightdown.x, leftup.y, 0), rightdown);
		    Gizmos.DrawLine(new Vector3(leftup.x, rightdown.y, 0), rightdown);
		}
	    }
	}
    }

    public void SwitchEnter(GameObject switchobj) {
        // This is the same any-or-all counting as in OrganSpikes. With switchcount 2 in "and"
        // mode, the second concurrent press opens or closes the device.
        currentswitchenter++;
        if (isorstart) {
            if (currentswitchenter > 0 && !switchontrigger) {
                SwitchTrigger();
                switchontrigger = true;
            }
        } else {
            if (currentswitchenter == switchcount && !switchontrigger) {
                SwitchTrigger();
                switchontrigger = true;
            }
        }
    }

    public void SwitchExit(GameObject switchobj) {
        currentswitchenter--;
        // The count drops even for a one-time trigger, so presses stay balanced while the state
        // stays flipped.
        if (onetime && switchontrigger) {
            return;
        }
        if (isorstart) {
            if (currentswitchenter == 0 && switchontrigger) {
                SwitchTrigger();
                switchontrigger = false;
            }
        } else {
            if (currentswitchenter != switchcount && switchontrigger) {
                SwitchTrigger();
                switchontrigger = false;
            }
        }
    }

    private void SwitchTrigger() {
        isopen = !isopen;
        SetAnimator(isopen);
    }

    /// <summary>
    /// 设置四个方向吸盘的中心点
    /// </summary>
    private void SetFourDirCenter() {
        // Each center sits one local unit from the pivot and is fixed in world space at Awake.
        // Index 0 is left, 1 right, 2 up, 3 down.
        dircenter[0] = sucker_tran.TransformPoint(-Vector3.right);
        dircenter[1] = sucker_tran.TransformPoint(Vector3.right);
        dircenter[2] = sucker_tran.TransformPoint(Vector3.up);
        dircenter[3] = sucker_tran.TransformPoint(-Vector3.up);
    }
    
    /// <summary>
    /// 获取专属的动画节点
    /// </summary>
    private void GetAnimator() {
        // A missing child path makes the .gameObject access throw.
        inlight1 = sucker_tran.FindChild("Sucker/Sucker_InsLight").gameObject;
        inlight2 = sucker_tran.FindChild("Sucker/Sucker_InsLight_2").gameObject;
        inlight3 = sucker_tran.FindChild("Sucker/Sucker_InsLight_3").gameObject;
    }

    /// <summary>
    /// 设置动画节点的显示
    /// </summary>
    /// <param name="isopen"></param>
    private void SetAnimator(bool isopen) {
        // All three lights show only while the device is open.
        inlight1.SetActive(isopen);
        inlight2.SetActive(isopen);
        inlight3.SetActive(isopen);
    }
}

public interface OrganChuckInterface
{
    /// <summary>
    /// The implementer gets the device, the captured object, the side center and the side index,
    /// and returns true to accept. Any return value other than true leaves the slot unchanged.
    /// </summary>
    bool InToChuck(GameObject chuckobj, GameObject chuckingobj, Vector3 center, int dir);
    bool OutToChuck(GameObject chuckobj, GameObject outobj, int dir);
}
