/*
 * A square trigger pad that can either report its own state or, as the "anode", drive objects
 * linked to other pads. Each frame it tests a fixed box around itself for any collider on layer
 * mask 512. A plain pad only sets SwitchEnable from that test. An anode pad reads SwitchEnable
 * from each paired pad in otherlinkswitch and calls SwitchEnter or SwitchExit on that pair's
 * receivers when the pair's stored flag changes. That per-pair flag in ListSwitchData is the
 * shared state that makes each transition fire only once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrganLinkSwitch : BaseOrginItem {

    /// <summary>
    /// 开关
    /// </summary>
    private Transform       switch_trans;
    //开关状态
    private bool            switchenable;
    //检测碰撞的左上点
    private Vector2         leftup;
    //检测碰撞的右下点
    private Vector2         rightdown;
    //开关关联的物体
    private List<SwitchInterface>   linkobj;

    /// <summary>
    /// 关联的开关
    /// </summary>
    [SerializeField][HideInInspector]
    private List<ListSwitchData>       otherlinkswitch = new List<ListSwitchData>();

    /// <summary>
    /// 开关状态
    /// </summary>
    public bool SwitchEnable {
	get {
	    return switchenable;
	}
    }

    /// <summary>
    /// 关联的开关
    /// </summary>
    public List<ListSwitchData> OtherLinkSwitch {
	get { 
	    return otherlinkswitch; 
	}
	set {
	    otherlinkswitch = value;
	}
    }

    /// <summary>
    /// 是否是阳极
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool isanode;

    public bool    IsAnode {
	get {
	    return isanode;
	}
	set {
	    isanode = value;
	}
    }

	private void Awake() {
		switch_trans = transform;
        switchenable = false;
        // The corners are turned into world space once, so the runtime box stays where the object
        // was in Awake. With unit scale and no rotation at (3, 2), the box runs from (2.4, 2.6) to
        // (3.6, 1.4).
        leftup = switch_trans.TransformPoint(new Vector3(-0.6f, 0.6f, 0));
        rightdown = switch_trans.TransformPoint(new Vector3(0.6f, -0.6f, 0));
    }

	private void Update() {
        // OverlapArea returns one collider or null, and only whether a collider is present matters
        // here.
        Collider2D hit = Physics2D.OverlapArea(leftup, rightdown, 512);
        // A plain pad mirrors presence into switchenable, which paired anode pads read through
        // SwitchEnable.
        if (!isanode) {
	    if (hit != null) {
		switchenable = true;
	    }
	    else if (hit == null) {
		switchenable = false;    
	    }
	} else {
	    if (hit != null) {
		for (int i = 0; i < otherlinkswitch.Count; i++) {
		    // GetComponent runs every frame for every pair. Depending on Update order, the other
		    // pad's state may still be from the previous frame.
		    if (otherlinkswitch[i].switchobj.GetComponent<OrganLinkSwitch>()
			.SwitchEnable) {
			// This is edge detection against the pair's stored flag. While the other pad stays
			// enabled, SwitchEnter is sent only once.
			if (!otherlinkswitch[i].switchenable) {
			    otherlinkswitch[i].switchenable = true;
			    for (int j = 0; j < otherlinkswitch[i].linkswitchinterface
				 .Count; j++) {
				// Every object in the pair gets this anode's gameObject as the sender, not the
				// paired pad.
				otherlinkswitch[i].linkswitchinterface[j]
				    .GetComponents<Component>()
				    .OfType<SwitchInterface>().FirstOrDefault()
				    .SwitchEnter(gameObject);
			    }
			}
		    } 
		    else {
			// A pair that was active but whose pad is now released sends SwitchExit, so receiver
			// counters drop again.
			if (otherlinkswitch[i].switchenable) {
			    otherlinkswitch[i].switchenable = false;
			    for (int j = 0; j < otherlinkswitch[i].linkswitchinterface
				 .Count; j++) {
				otherlinkswitch[i].linkswitchinterface[j]
				    .GetComponents<Component>()
				    .OfType<SwitchInterface>().FirstOrDefault()
				    .SwitchExit(gameObject);
			    }
			}
		    }
		}
	    }
	    else {
		// When nothing stands on the anode, every active pair is closed with SwitchExit, even if
		// its paired pad is still pressed.
		for (int i = 0; i < otherlinkswitch.Count; i++) {
		    if (otherlinkswitch[i].switchenable) {
			otherlinkswitch[i].switchenable = false;
			for (int j = 0; j < otherlinkswitch[i].linkswitchinterface
			     .Count; j++) {
			    otherlinkswitch[i].linkswitchinterface[j]
				.GetComponents<Component>()
				    .OfType<SwitchInterface>().FirstOrDefault()
				    .SwitchExit(gameObject);
			}
		    }
		}
	    }
	}
    }

	private void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Vector2 leftup = transform.TransformPoint(new Vector3(-0.6f, 0.6f, 0));
        Vector2 rightdown = transform.TransformPoint(new Vector3(0.6f, -0.6f, 0));
        Gizmos.DrawLine(leftup, new Vector3(rightdown.x, leftup.y, 0));
        Gizmos.DrawLine(leftup, new Vector3(leftup.x, rightdown.y, 0));
        Gizmos.DrawLine(new Vector3(rightdown.x, leftup.y, 0), rightdown);
        Gizmos.DrawLine(new Vector3(leftup.x, rightdown.y, 0), rightdown);
	
	// Yellow lines join an anode to each paired pad.
	if(isanode) {
	    Gizmos.color = Color.yellow;
	    for (int i = 0; i < otherlinkswitch.Count; i++) {
		Gizmos.DrawLine(transform.position, otherlinkswitch[i]
				.switchobj.transform.position);
	    }
	}

	// Red lines go to every receiver, whether or not this pad is an anode.
	Gizmos.color = Color.red;
	for (int i = 0; i < otherlinkswitch.Count; i++) {
	    for (int j = 0; j < otherlinkswitch[i].linkswitchinterface.Count;
		 j++) {
		Gizmos.DrawLine(transform.position, otherlinkswitch[i]
				.linkswitchinterface[j].transform.position);
	    }
	}
    }
}
/// <summary>
/// switch的连接类
/// </summary>
[System.Serializable]
public class ListSwitchData {
    public GameObject switchobj;  //开关物体
    public List<GameObject>    linkswitchinterface;  //关联物体
    public bool      switchenable;  //是否发现开关

    /// <summary>
    /// The flag starts false, so the first time the paired pad is pressed with the anode occupied,
    /// SwitchEnter fires.
    /// </summary>
    public ListSwitchData(GameObject switchobj) {
		this.switchobj = switchobj;
		linkswitchinterface = new List<GameObject>();
		switchenable = false;
    }
}
