/*
 * A finish flag that reports one win. Awake fixes a box from local (-1, height) to (1, -1). The
 * first collider on layer mask 1024 inside it makes the first OrganEndPointInterface on that
 * collider or its parents get InToEnd, with a y half a unit below the flag. After that, iswin
 * stops any further reports.
 */
using UnityEngine;
using System.Linq;

public class OrganWinEnd : BaseOrginItem {

    /// <summary>
    /// 胜利旗帜
    /// </summary>
    private Transform   end_trans;

    private Vector3     leftup;
    private Vector3     rightdown;

    private bool        iswin;

    [HideInInspector]
    [SerializeField]
    private int         height = 1;

    public int  Height {
	get {
	    return height;
	}
	set {
	    // Negative values are stored as 0. For example, -3 becomes 0, so the box top is at the
	    // pivot and its bottom one unit below.
	    height = Mathf.Clamp(value, 0, 99999);
	}
    }

	private void Awake() {
        end_trans = transform;
        // height is read only here, so later changes to Height move the gizmo but not the runtime
        // box.
        leftup = end_trans.TransformPoint(new Vector3(-1f, height, 0));
        rightdown = end_trans.TransformPoint(new Vector3(1, -1, 0));
        iswin = false;
    }

	private void Update() {
        Collider2D hit = Physics2D.OverlapArea(leftup, rightdown, 1024);
        // Setting iswin first means only the first hit reports a win.
        if (hit != null && !iswin) {
            iswin = true;
            hit.GetComponentsInParent<Component>()
                .OfType<OrganEndPointInterface>().FirstOrDefault()
                .InToEnd(end_trans.position.y - 0.5f);
        }
    }

	private void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Vector2 leftup = transform.TransformPoint(new Vector3(-1f, height, 0));
        Vector2 rightdown = transform.TransformPoint(new Vector3(1, -1, 0));
        Gizmos.DrawLine(leftup, new Vector3(rightdown.x, leftup.y, 0));
        Gizmos.DrawLine(leftup, new Vector3(leftup.x, rightdown.y, 0));
        Gizmos.DrawLine(new Vector3(rightdown.x, leftup.y, 0), rightdown);
        Gizmos.DrawLine(new Vector3(leftup.x, rightdown.y, 0), rightdown);
    }
}

public interface OrganEndPointInterface
{
    void InToEnd(float y);
}
