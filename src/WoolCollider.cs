/*
 * Each frame, switches the object between a box collider and a polygon collider: the box is used
 * while nothing on layers 8, 9, 10 or 12 lies in a thin strip just under the object, and the
 * polygon once something does. my_tran caches the transform for these per-frame checks, and the
 * gizmo method draws red guide rectangles at the lower corners in the editor.
 */
using UnityEngine;

public class WoolCollider : MonoBehaviour {

	/// <summary>
	/// Both colliders must be assigned in the inspector; Update toggles their enabled flags every
	/// frame and never reads any other state of them.
	/// </summary>
	public BoxCollider2D box2d;
	public PolygonCollider2D poly2d;
	
	Transform my_tran;

	void Awake()
	{
		my_tran = transform;
	}

	void Update () {
	
		// The strip spans x-0.45 to x+0.45 and y-0.5 to y-0.58, so an object at (3, 2) tests the
		// area from (2.55, 1.5) to (3.45, 1.42).
		Collider2D downgroundcollider = Physics2D.OverlapArea(new Vector2(my_tran.position.x - 0.45f, my_tran.position.y - 0.5f), new Vector2(my_tran.position.x + 0.45f, my_tran.position.y - 0.58f), 1 << 8 | 1 << 9 | 1 << 10 | 1 << 12);

		if (downgroundcollider == null)
		{
			box2d.enabled = true;
			poly2d.enabled = false;
		}
		else
		{
			box2d.enabled = false;
			poly2d.enabled = true;
		}
	}

	/// <summary>
	/// my_tran is set here as well, since in edit mode Awake has not run yet.
	/// </summary>
	void OnDrawGizmos()
	{
		my_tran = transform;
		Gizmos.color = Color.red;
		// Outlines the left rectangle from x-0.44 to x-0.3 and y-0.46 to y-0.58; the block from
		// the next group of lines mirrors it on the right.
		Gizmos.DrawLine(new Vector3(my_tran.position.x - 0.44f, my_tran.position.y - 0.46f, 0), new Vector3(my_tran.position.x - 0.44f, my_tran.position.y - 0.58f, 0));
		Gizmos.DrawLine(new Vector3(my_tran.position.x - 0.44f, my_tran.position.y - 0.58f, 0), new Vector3(my_tran.position.x - 0.3f, my_tran.position.y - 0.58f, 0));
		Gizmos.DrawLine(new Vector3(my_tran.position.x - 0.3f, my_tran.position.y - 0.46f, 0), new Vector3(my_tran.position.x - 0.3f, my_tran.position.y - 0.58f, 0));
		Gizmos.DrawLine(new Vector3(my_tran.position.x - 0.44f, my_tran.position.y - 0.46f, 0), new Vector3(my_tran.position.x - 0.3f, my_tran.position.y - 0.46f, 0));
		
		
		Gizmos.DrawLine(new Vector3(my_tran.position.x + 0.44f, my_tran.position.y - 0.46f, 0), new Vector3(my_tran.position.x + 0.44f, my_tran.position.y - 0.58f, 0));
		Gizmos.DrawLine(new Vector3(my_tran.position.x + 0.44f, my_tran.position.y - 0.58f, 0), new Vector3(my_tran.position.x + 0.3f, my_tran.position.y - 0.58f, 0));
		Gizmos.DrawLine(new Vector3(my_tran.position.x + 0.3f, my_tran.position.y - 0.46f, 0), new Vector3(my_tran.position.x + 0.3f, my_tran.position.y - 0.58f, 0));
		Gizmos.DrawLine(new Vector3(my_tran.position.x + 0.44f, my_tran.position.y - 0.46f, 0), new Vector3(my_tran.position.x + 0.3f, my_tran.position.y - 0.46f, 0));
	}
}
