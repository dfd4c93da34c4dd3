/*
 * Controls a pushable box made of one or more cells, where each cell is a child BoxCollider2D
 * probed with small overlap areas. While visible and not locked, Update makes the box fall if no
 * cell has support below it, then snaps y to the grid once it lands. Pushers call CheckCanMove and
 * then Move, and a push can chain into whatever ICheckMove sits ahead. Clamps, chucks and a dead
 * line act on the box through their interfaces, setting boxstate to locking while coroutines lerp
 * it into place. The file also declares BoxState and ICheckMove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BoxControl : MonoBehaviour, ICheckMove, OrganClampInterface, OrganChuckInterface, OrganDeadLineInterface {
	public BoxState boxstate;
	public int ismove;
	/// <summary>
	/// cansee starts false, so Update does nothing until a renderer first becomes visible; when
	/// this flag is false, leaving view does not pause the box.
	/// </summary>
	public bool openOnBecameInvisible;

	private PlayerInterface playerinterface;
	private GameObject catchobj;
	private Transform box_tran;
	private List<BoxCollider2D> allobj;

	private Collider2D woolcollider;
	private ICheckMove woolicheckmove;
	/// <summary>
	/// Instance ID of the WoolControl that owns the cached blocker; it is reset to 999999 whenever
	/// the blocker cache is cleared.
	/// </summary>
	private int woolparentid;

	private bool playerinup;
	private bool cansee;

	public Action event_clampout { get; set; }

	private void Awake() {
		ismove = 0;
		boxstate = BoxState.control;
		box_tran = transform;
		allobj = new List<BoxCollider2D>();
		// GetComponentsInChildren also returns a collider on this object itself; every probe below
		// runs once per cell in this list.
		allobj = transform.GetComponentsInChildren<BoxCollider2D>().ToList();
	}

	private void Start() {
		// Needs a Player-tagged object carrying PlayerInterface; its move-to-wool event locks the
		// box briefly through MoveToWool.
		playerinterface = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
		playerinterface.event_movetowool.Add(MoveToWool);
	}

	private void Update() {
		if(!cansee) return;

		if(boxstate != BoxState.locking) {
			// Falls at 5 units per second, about 0.083 units a frame at 60 fps.
			if(CheckCanFly()) {
				boxstate = BoxState.cantcontrol;
				transform.Translate(-Vector3.up * 5f * Time.deltaTime);
				OffsetPlayer();
			} else {
				// Rounds y to the nearest integer when the box lands, e.g. 2.96 becomes 3, so
				// landed boxes sit on whole-unit rows.
				box_tran.position = new Vector3(box_tran.position.x, Mathf.RoundToInt(box_tran.position.y));
				boxstate = BoxState.control;
			}
		}
	}

	private void OnBecameInvisible() {
		if(openOnBecameInvisible) {
			cansee = false;
		}
	}

	private void OnBecameVisible() {
		cansee = true;
	}

	/// <summary>
	/// Returns true only if the box is supported, not locked or falling, has nothing above any
	/// cell, and every cell's path along dir is clear or can be pushed; parentid is the instance ID
	/// of the object pushing this box.
	/// </summary>
	public bool CheckCanMove(Vector3 dir, int parentid) {
		if(CheckCanFly()) {
			boxstate = BoxState.cantcontrol;
			OffsetPlayer();
			return false;
		}
		if(boxstate == BoxState.locking) return false;
		if(boxstate == BoxState.cantcontrol) return false;

		// Anything on layer 10 above any cell makes the box unpushable.
		if(CheckPlayerInUp()) {
			for(int i = 0;i < allobj.Count;i++) {
				if(!OneCheckCanMove(allobj[i].transform, dir, parentid)) {
					OffsetPlayer();
					return false;
				}
			}
		} else return false;

		return true;
	}

	/// <summary>
	/// Translate works in local space; callers pass a speed already scaled by deltaTime, as
	/// OneCheckCanMove does with 2.5 * deltaTime.
	/// </summary>
	public void Move(Vector3 dir, float speed) {
		transform.Translate(dir * speed);
	}

	/// <summary>
	/// Snaps x to the nearest integer only when it is within 0.1 of it: 3.06 becomes 3, but 3.3
	/// stays 3.3.
	/// </summary>
	private void OffsetPlayer() {
		float posx = box_tran.position.x;
		if(Mathf.Abs(box_tran.position.x - Mathf.RoundToInt(box_tran.position.x)) < 0.1f) {
			posx = Mathf.RoundToInt(box_tran.position.x);
		}
		box_tran.position = new Vector3(posx, box_tran.position.y, box_tran.position.z);
	}

	private bool CheckPlayerInUp() {
		if(boxstate == BoxState.locking) return false;
		if(boxstate == BoxState.cantcontrol) return false;

		for(int i = 0;i < allobj.Count;i++) {
			if(!OneCheckPlayerInUp(allobj[i].transform)) {
				return false;
			}
		}
		return true;
	}

	private bool OneCheckPlayerInUp(Transform checkobj) {
		// The probe band runs 0.7 to 1.4 above the cell center and is 0.86 wide.
		Vector2 pos1 = new Vector2(checkobj.position.x - 0.43f, checkobj.position.y + 0.7f);
		Vector2 pos2 = new Vector2(checkobj.position.x + 0.43f, checkobj.position.y + 1.4f);
		Collider2D player = Physics2D.OverlapArea(pos1, pos2, 1<<10);
		if(player != null) return false;
		return true;
	}

	private bool OneCheckCanMove(Transform checkobj, Vector3 dir, int pushobjid) {
		Vector2 pos1 = new Vector2(checkobj.position.x + dir.x * 0.8f, checkobj.position.y + 0.4f);
		Vector2 pos2 = new Vector2(checkobj.position.x + dir.x * 1.4f, checkobj.position.y - 0.4f);
		Debug.DrawLine(pos1, pos2, Color.blue);
		// The probe strip is 0.8 tall and covers 0.8 to 1.4 units ahead of the cell along dir.x.
		Collider2D block = Physics2D.OverlapArea(pos1, pos2, (1<<8 | 1<<9 | 1<<14));

		if(block != null) {
			// A hit counts only if its near face is within 0.5 of the cell center. For a cell at
			// x=0 pushed right against a one-unit block centered at 1, the face is at 0.5, so the
			// block counts.
			Vector2 wallpoint = GetWallColliderDirPoint(-dir, block);
			if(Mathf.Abs(wallpoint.x - checkobj.position.x) <= 0.5f) {
				if(block.CompareTag("Wall")) {
					if(block.gameObject.layer == 14) {
						// Layer 14 walls let OrganBoxWall.CheckDir decide whether the box may pass
						// in this direction.
						if(block.GetComponent<OrganBoxWall>().CheckDir(dir)) {
							return true;
						}
					} else {
						OffsetPlayer();
						woolcollider = null;
						woolicheckmove = null;
						woolparentid = 999999;
					}
					return false;
				}

				if(block.CompareTag("Player")) {
					woolcollider = null;
					woolicheckmove = null;
					woolparentid = 999999;
					return true;
				}

				// The blocker and its ICheckMove are cached, so later frames against the same
				// collider skip the lookups. A blocker under a PlayerData never blocks.
				if(woolcollider == null || woolcollider != block) {
					if(block.GetComponentInParent<PlayerData>() == null) {
						woolcollider = block;
						woolicheckmove = block.transform.GetComponentsInParent<Component>().OfType<ICheckMove>().FirstOrDefault();
						woolparentid = block.transform.GetComponentInParent<WoolControl>().gameObject.GetInstanceID();
					} else {
						woolcollider = null;
						woolicheckmove = null;
						woolparentid = 999999;
						return true;
					}
				}

				if(woolicheckmove != null) {
					// A blocker that belongs to the pusher counts as clear, so the push is not
					// sent back into the object that started it.
					if(woolparentid == pushobjid) return true;
					// Chained push: the blocker is asked with this box's ID as the pusher and, if
					// it agrees, moves 2.5 units per second.
					if(woolicheckmove.CheckCanMove(dir, gameObject.GetInstanceID())) {
						woolicheckmove.Move(dir, 2.5f * Time.deltaTime);
						return true;
					}
					return false;
				} else return false;
			}
		}

		woolcollider = null;
		woolicheckmove = null;
		woolparentid = 999999;
		return true;
	}

	/// <summary>
	/// True only when no cell has support, so a single supported cell holds up the whole box.
	/// </summary>
	private bool CheckCanFly() {
		for(int i = 0;i < allobj.Count;i++) {
			if(!OneCheckCanFly(allobj[i].transform)) {
				return false;
			}
		}
		return true;
	}

	private bool OneCheckCanFly(Transform checkobj) {
		Vector2 pos1 = new Vector2(checkobj.position.x - 0.42f, checkobj.position.y - 0.6f);
		Vector2 pos2 = new Vector2(checkobj.position.x + 0.42f, checkobj.position.y - 0.7f);
		Debug.DrawLine(pos1, pos2, Color.red);
		Collider2D[] grounds = Physics2D.OverlapAreaAll(pos1, pos2, (1<<8 | 1<<9 | 1<<10));

		if(grounds != null) {
			for(int i = 0;i < grounds.Length;i++) {
				if(grounds[i].CompareTag("Wall")) {
					Vector2 wallpoint = GetWallColliderDirPoint(Vector2.up, grounds[i]);
					// A hit supports the cell only if its top face is within 0.5 of the cell
					// center. For a cell at y=2 over a one-unit block centered at 1, the top face
					// is 1.5, so the cell is supported.
					if(Mathf.Abs(wallpoint.y - checkobj.position.y) <= 0.5f) {
						return false;
					}
				} else {
					Vector2 otherpoint = GetWallColliderDirPoint(Vector2.up, grounds[i]);
					if(Mathf.Abs(otherpoint.y - checkobj.position.y) <= 0.5f) {
						return false;
					}
				}
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// True when no cell has anything on layer 9 or 10 in the thin strip just beneath it.
	/// </summary>
	private bool CheckPlayerInDown() {
		for(int i = 0;i < allobj.Count;i++) {
			Vector2 pos1 = new Vector2(allobj[i].transform.position.x - 0.43f, allobj[i].transform.position.y - 0.6f);
			Vector2 pos2 = new Vector2(allobj[i].transform.position.x + 0.43f, allobj[i].transform.position.y - 0.7f);
			Debug.DrawLine(pos1, pos2, Color.red);
			Collider2D below = Physics2D.OverlapArea(pos1, pos2, (1<<9 | 1<<10));
			if(below != null) return false;
		}
		return true;
	}

	private void MoveToWool() {
		StartCoroutine(_MoveToWool());
	}

	/// <summary>
	/// Saves the current state, locks the box for 0.2 s, then restores the saved state.
	/// </summary>
	private IEnumerator _MoveToWool() {
		BoxState orginstate = boxstate;
		boxstate = BoxState.locking;
		yield return new WaitForSeconds(0.2f);
		boxstate = orginstate;
	}

	public void CreatMove(Vector2 dir) {
		StartCoroutine(MoveBox(dir));
	}

	/// <summary>
	/// Each frame the lerp factor grows by 0.1 from the current position, so the box eases in and
	/// reaches moveto after about ten frames.
	/// </summary>
	private IEnumerator MoveBox(Vector2 dir) {
		float lerp = 0;
		Vector3 moveto = new Vector3(box_tran.position.x + dir.x, box_tran.position.y + dir.y, box_tran.position.z);
		while(lerp <= 1) {
			lerp = lerp + 0.1f;
			box_tran.position = Vector3.Lerp(box_tran.position, moveto, lerp);
			yield return null;
		}
	}

	/// <summary>
	/// Returns the gap from the first cell that hits something one unit along dir to that
	/// collider's near face, minus half a cell. It returns 0 while locked, and -1 when nothing is
	/// hit, a layer 14 wall allows this direction, or something lies under the box. Example: a cell
	/// at x=0, moving right, with a wall centered at 1.5 and width 1 has its face at 1.0, so the
	/// result is 1.0 − 0.5 = 0.5.
	/// </summary>
	public float PlayerCreatWoolCheck(Vector2 dir) {
		if(boxstate == BoxState.locking) return 0;

		for(int i = 0;i < allobj.Count;i++) {
			Collider2D wall = CheckWall(new Vector2(allobj[i].transform.position.x, allobj[i].transform.position.y) + dir);
			if(wall != null) {
				if(wall.gameObject.layer == 14) {
					if(CheckPlayerInDown()) {
						if(!wall.GetComponent<OrganBoxWall>().CheckDir(dir)) {
							Vector2 posdir = GetWallColliderDirPoint(-dir, wall);
							// Keeps only dir's axis, so the distance is measured straight along
							// it.
							posdir = dir.x == 0 ? new Vector2(allobj[i].transform.position.x, posdir.y) : new Vector2(posdir.x, allobj[i].transform.position.y);
							float dis = Vector2.Distance(posdir, new Vector2(allobj[i].transform.position.x , allobj[i].transform.position.y ));
							dis = dis - 0.5f;
							return dis;
						} else return -1;
					} else return -1;
				}
				else {
					Vector2 posdir = GetWallColliderDirPoint(-dir, wall);
					posdir = dir.x == 0 ? new Vector2(allobj[i].transform.position.x, posdir.y) : new Vector2(posdir.x, allobj[i].transform.position.y);
					float dis = Vector2.Distance(posdir, new Vector2(allobj[i].transform.position.x , allobj[i].transform.position.y ));
					dis = dis - 0.5f;
					return dis;
				}
			}
		}

		return -1;
	}

	private Collider2D CheckWall(Vector2 center) {
		Vector2 pos1;
		Vector2 pos2;

		pos1 = new Vector2(center.x - 0.4f, center.y + 0.4f);
		pos2 = new Vector2(center.x + 0.4f, center.y - 0.4f);
		
		// The probe is a 0.8 by 0.8 square on layers 8, 9, 10 and 14.
		Collider2D wall = Physics2D.OverlapArea(pos1, pos2 ,(1<<8 | 1<<9 | 1<<10 | 1<<14));

		if(wall != null) return wall;
		else return null;
	}

	/// <summary>
	/// Returns the collider's transform position offset by half its bounds along dir. With up this
	/// gives the top face; with -dir it gives the face toward the caller.
	/// </summary>
	private Vector2 GetWallColliderDirPoint(Vector2 dir, Collider2D wallcollider) {
		Vector2 size;

		size = wallcollider.bounds.size;
		size *= 0.5f;
		
		return new Vector2(wallcollider.transform.position.x, wallcollider.transform.position.y) + new Vector2(size.x * dir.x, size.y * dir.y);
	}	


	
	#region clamp
	/// <summary>
	/// Starts moving toward the clamp unless the box is locked, and returns true in every case.
	/// </summary>
	public bool InClamp(GameObject clampobj, GameObject catchobj) {
		this.catchobj = catchobj;
		if(this.boxstate != BoxState.locking) {
			StartCoroutine(MoveToClamp(catchobj, clampobj));//跳动
		} 

		return true;
	}

	public bool OutClamp(GameObject clampobj, GameObject catchobj) {
		this.catchobj = null;
		this.boxstate = BoxState.control;
		box_tran.parent = null;
		return true;
	}

	/// <summary>
	/// While clamped, probes a strip 0.4 to 0.48 out from every cell except the gripped one, along
	/// dir, for layer 8; any hit raises event_clampout.
	/// </summary>
	public void UpDateMoveDir(Vector3 dir) {
		if(dir == Vector3.zero) return;
		Vector3 pos1 = Vector3.zero;
		Vector3 pos2 = Vector3.zero;
		for(int i = 0;i < allobj.Count;i++) {
			if (catchobj != null && allobj[i].gameObject != catchobj) {
				if(dir.x == 0) {
					pos1 = new Vector2(allobj[i].transform.position.x - 0.4f , allobj[i].transform.position.y + dir.y * 0.4f);
					pos2 = new Vector2(allobj[i].transform.position.x + 0.4f, allobj[i].transform.position.y  + dir.y * 0.48f);
					
				} else if(dir.y == 0){
					pos1 = new Vector2(allobj[i].transform.position.x + dir.x * 0.48f, allobj[i].transform.position.y + 0.4f);
					pos2 = new Vector2(allobj[i].transform.position.x + dir.x * 0.4f, allobj[i].transform.position.y - 0.4f);
					
				}
					
				Debug.DrawLine(pos1, pos2, Color.red);
				Collider2D block = Physics2D.OverlapArea(pos1, pos2, 1<<8);
				if(block != null) {
					event_clampout();
				}
			}
		}
	}
	#endregion
	
	#region chuck

	public bool InToChuck(GameObject chuckobj, GameObject chuckingobj, Vector3 center, int dir) {
		if(boxstate != BoxState.locking) {
			StartCoroutine(MoveToChuckPoint(chuckingobj, center));
		}
		return true;
	}

	public bool OutToChuck(GameObject chuckobj, GameObject outobj, int dir) {
		boxstate = BoxState.control;
		return true;
	}
	#endregion

	#region deadline

	/// <summary>
	/// Unsubscribes before destroying, so the player's event list keeps no handler for this box.
	/// </summary>
	public void DeadLineHit(GameObject hitobj) {
		playerinterface.event_movetowool.Remove(MoveToWool);
		Destroy(gameObject);
	}

	#endregion

	#region IEnumeretor

	private IEnumerator WaitSomeTime() {
		boxstate = BoxState.cantcontrol;
		yield return null;
		boxstate = BoxState.control;
	}

	private IEnumerator MoveToChuckPoint(GameObject chuckingobj, Vector3 center ) {
		boxstate = BoxState.locking;
		// dir becomes the full offset from chuckingobj to center; moving the box by that offset
		// places the gripped part on center.
		Vector3 dir = (center - chuckingobj.transform.position).normalized;
		dir = dir * Vector3.Distance(chuckingobj.transform.position, center);
		Vector3 movepos = transform.position + dir;
		float lerp = 0;
		
		// The box stays locking after this loop ends, until OutToChuck sets it back to control.
		while(lerp <= 1 && transform.position != movepos) {
			transform.position = Vector3.Lerp(transform.position, movepos, lerp) ;
			lerp = lerp + 0.1f;
			yield return null;
		} 
		
	}

	private IEnumerator MoveToClamp(GameObject catchobj, GameObject parent ) {
		boxstate = BoxState.locking;
		float lerp = 0;
		while(lerp <= 1) {
			// The target is recomputed every frame as one unit below the clamp in the clamp's
			// local space, so the box follows a moving clamp; afterwards it is parented to the
			// clamp.
			Vector3 dir = (parent.transform.TransformPoint(-Vector3.up) - catchobj.transform.position).normalized;
			dir = dir * Vector3.Distance(catchobj.transform.position, parent.transform.TransformPoint(-Vector3.up));
			Vector3 movepos = transform.position + dir;
			box_tran.position = Vector3.Lerp(box_tran.position, movepos, lerp);
			lerp = lerp + 0.1f;
			yield return null;
		} 
		transform.parent = parent.transform;
	}
	#endregion
}

/// <summary>
/// locking stops falling and pushing; cantcontrol is set while the box is falling.
/// </summary>
public enum BoxState
{
	control,
	cantcontrol,
	locking,
	throwing,
	winding
}

/// <summary>
/// Anything a box can push: it is first asked with the pusher's instance ID, then moved.
/// </summary>
public interface ICheckMove
{
	bool CheckCanMove(Vector3 dir, int parentid);
	void Move(Vector3 dir, float speed);
}
