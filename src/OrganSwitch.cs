/*
 * A pressure button that tests a thin strip just below its pivot against a fixed layer mask each
 * frame. On the first overlap it sets the animator bool "btndown", marks itself pressed and calls
 * SwitchEnter on each linked receiver. When the strip empties it does the reverse with SwitchExit,
 * unless it is one-time. Receivers are resolved once in Awake: linkobj holds, at the same index as
 * link_gameobject, the first SwitchInterface on that object, or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrganSwitch : BaseOrginItem {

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
    private Animator        switchanim;

    //开关是否是只能开关一次
    [SerializeField][HideInInspector]
    private bool            isonetime;

    /// <summary>
    /// 开关关联的物体
    /// </summary>
    [SerializeField][HideInInspector]
    private List<GameObject>    link_gameobject = new List<GameObject>();
    private List<SwitchInterface>   linkobj;

    public List<GameObject> Link_GameObject {
	get { 
	    return link_gameobject; 
	}
	set {
	    link_gameobject = value;
	}
    }

    public bool IsOneTime {
	get { 
	    return isonetime;
	}
	set {
	    isonetime = value;
	}
    }

	private void Awake() {
        switch_trans = transform;
        switchanim = GetComponentInChildren<Animator>();
        switchenable = false;
        // The strip spans local x from -0.36 to 0.36 and y from -0.3 to -0.4, and is fixed in
        // world space at Awake.
        leftup = switch_trans.TransformPoint(new Vector3(-0.36f, -0.3f, 0));
        rightdown = switch_trans.TransformPoint(new Vector3(0.36f, -0.4f, 0));
        SetInterface();
    }

    private void SetInterface() {
        linkobj = new List<SwitchInterface>();
        // Objects added to link_gameobject after Awake get no matching linkobj entry.
        for (int i = 0; i < link_gameobject.Count; i++) {
            linkobj.Add(link_gameobject[i].GetComponents<Component>()
                                                      .OfType<SwitchInterface>()
                                                      .FirstOrDefault());
        }
    }

	private void Update() {
        Collider2D hit = Physics2D.OverlapArea(leftup, rightdown, 5632);
        if (hit != null) {
            // Enter is sent only on the press transition, not every frame while the button is
            // held.
            if (!switchenable) {
                switchanim.SetBool("btndown", true);
                switchenable = true;
                for (int i = 0; i < link_gameobject.Count; i++) {
                    // A linked object without a SwitchInterface is skipped.
                    if (linkobj[i] == null) continue;
                    linkobj[i].SwitchEnter(gameObject);
                }
            }
        }
        else {
            // A one-time button stays down, so its receivers never get SwitchExit from it.
            if (switchenable && !isonetime) {
                switchanim.SetBool("btndown", false);
                switchenable = false;
                for (int i = 0; i < link_gameobject.Count; i++) {
                    if (linkobj[i] == null) continue;
                    linkobj[i].SwitchExit(gameObject);
                }
            }
        }
    }

	private void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Vector2 leftup = transform.TransformPoint(new Vector3(-0.36f, -0.3f, 0));
        Vector2 rightdown = transform.TransformPoint(new Vector3(0.36f, -0.4f, 0));
        Gizmos.DrawLine(leftup, new Vector3(rightdown.x, leftup.y, 0));
        Gizmos.DrawLine(leftup, new Vector3(leftup.x, rightdown.y, 0));
        Gizmos.DrawLine(new Vector3(rightdown.x, leftup.y, 0), rightdown);
        Gizmos.DrawLine(new Vector3(leftup.x, rightdown.y, 0), rightdown);

	Gizmos.color = Color.red;
	for(int i = 0; i < link_gameobject.Count; i++)
	{
	    // Red lines show each link in the editor.
	    Gizmos.DrawLine(transform.position , link_gameobject[i].transform.position);
	}
    }
}

public interface SwitchInterface
{
    /// <summary>
    /// switchobj is the sender, which receivers may use to tell their sources apart.
    /// </summary>
    void SwitchEnter(GameObject switchobj);
    void SwitchExit(GameObject switchobj);
}
