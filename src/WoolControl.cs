/*
 * Drives a pushable object made of child BoxCollider2D cells, each probed separately with
 * Physics2D overlap boxes. Unless it is locking, throwing or winding, Update drops it at 5 units/s
 * while every cell is clear below, then snaps y to an integer row and plays a landing clip once.
 * CheckCanMove is called by whatever pushes it, and pushes the next ICheckMove neighbour in turn,
 * caching that neighbour between frames. Clamp and chuck callbacks set the locking state and lerp
 * toward a target in coroutines, while the door, back-box and dead-line callbacks invoke every
 * remove-all-wool handler on the Player-tagged object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(AudioSource))]
public class WoolControl : MonoBehaviour , ICheckMove , OrganClampInterface , OrganDoorInterface , OrganWindWallInterface , OrganBackBoxInterface , OrganChuckInterface , OrganDeadLineInterface {

    /// <summary>
    /// Loaded from Resources in Awake and played once per fall, when the object lands.
    /// </summary>
    AudioClip wooldownground;

    public System.Action event_clampout { get; set; }

	/// <summary>
	/// Set by InClamp; UpDateMoveDir only probes while it is non-null and skips the cell whose
	/// GameObject matches it.
	/// </summary>
	GameObject catchobj;
	/// <summary>
	/// Only the sign of x is read in Update; the horizontal wind speed itself is fixed at 1 unit/s.
	/// </summary>
	Vector2 windvelocity;
	Transform box_tran;
	/// <summary>
	/// Every BoxCollider2D on this object and its children; each probe loops over these cells, so a
	/// multi-cell shape is blocked if any single cell is.
	/// </summary>
	List<BoxCollider2D> allobj;

	public BoxState boxstate;

    public BoxState orginstate;

	/// <summary>
	/// Cache of the last neighbour hit while pushing, so the GetComponentsInParent lookup runs only
	/// when the hit collider changes; cleared whenever a probe ends without a push.
	/// </summary>
	Collider2D boxcollider;
	ICheckMove boxicheckmove;

    /// <summary>
    /// True while falling, so the landing clip plays only on the first frame after a fall ends.
    /// </summary>
    bool beforefly;

    GameObject woolparent;

    void Awake()
    {
		boxstate = BoxState.control;
		box_tran = transform;
		allobj = new List<BoxCollider2D>();
        allobj = transform.GetComponentsInChildren<BoxCollider2D>().ToList();
        audio.playOnAwake = false;
        beforefly = false;
        wooldownground = Resources.Load("Audio/0011") as AudioClip;
    }

    void Update()
    {

        if (boxstate != BoxState.locking && boxstate != BoxState.throwing && boxstate != BoxState.winding)
        {
            // Something below any cell stops the fall; at 60 fps the drop is about 0.083 units per
            // frame.
            if (CheckCanFly(-Vector3.up))
            {
                beforefly = true;
                boxstate = BoxState.cantcontrol;
                transform.Translate(-Vector3.up * 5 * Time.deltaTime);
                OffsetPlayer();
            }
            else
            {
                if (beforefly)
                {
                    if (ApplicationManager.GameMusicOpen)
                    {
                        audio.PlayOneShot(wooldownground);
                    }
                   
                    beforefly = false;
                }
                // Rounds to the nearest row, e.g. a landing y of 2.96 becomes 3.
                box_tran.position = new Vector3(box_tran.position.x, Mathf.RoundToInt(box_tran.position.y));
                boxstate = BoxState.control;
            }
        }
        else if (boxstate == BoxState.winding)
        {
           // While in a wind wall the object rises at 5 units/s until a cell is blocked above,
           // then snaps to a row.
           if (CheckCanFly(Vector3.up))
             transform.Translate(Vector3.up * 5 * Time.deltaTime);
           else
			 box_tran.position = new Vector3(box_tran.position.x, Mathf.RoundToInt(box_tran.position.y));

           if (windvelocity.x < 0)
               WindLeft(1);
           else if (windvelocity.x > 0)
               WindRight(1);
        }

        if (boxstate == BoxState.cantcontrol)
        {
            return;
        }

    }

    private void WindLeft(float windspeed)
    {
        if (CheckCanMove(-Vector3.right, gameObject.GetInstanceID()))
        {
            box_tran.Translate(-Vector3.right * windspeed * Time.deltaTime);
        }
    }

    private void WindRight(float windspeed)
    {
        if (CheckCanMove(Vector3.right, gameObject.GetInstanceID()))
        {
            box_tran.Translate(Vector3.right * windspeed * Time.deltaTime);
        }
    }

    #region Check

    /// <summary>
    /// Returns false when falling, when anything on layer 10 sits above a cell, or when any cell is
    /// blocked; parentid is the instance id of the object asking, passed on so a neighbour does not
    /// push its own pusher back.
    /// </summary>
    public bool CheckCanMove(Vector3 dir,int parentid)
    {
        if (boxstate == BoxState.cantcontrol)
        {
            return false;
        }

        if (CheckPlayerInUp())
        {
            for (int i = 0; i < allobj.Count; i++)
            {
                if (!OneCheckCanMove(allobj[i].transform, dir , parentid))
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Throwing is allowed only when every cell has room directly above.
    /// </summary>
    public bool CheckCanThrow()
    {
        if (boxstate == BoxState.cantcontrol)
        {
            return false;
        }

        for (int i = 0; i < allobj.Count; i++)
        {
            if (!OneCheckCanFly(allobj[i].transform, Vector3.up))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The value is applied as a distance, not scaled by deltaTime; OneCheckCanMove passes 2.5 *
    /// deltaTime.
    /// </summary>
    public void Move(Vector3 dir, float speed)
    {
        transform.Translate(dir * speed);
    }

    /// <summary>
    /// Snaps x to an integer only when already within 0.1 of it, e.g. 4.93 becomes 5 while 4.85
    /// stays.
    /// </summary>
    private void OffsetPlayer()
    {
        float offsetmap_x = transform.position.x;

        if (Mathf.Abs(transform.position.x - Mathf.RoundToInt(transform.position.x)) < 0.1f)
        {
            offsetmap_x = Mathf.RoundToInt(transform.position.x);
        }

        transform.position = new Vector3(offsetmap_x, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Returns true only when no cell has a layer-10 collider above it; locking and falling states
    /// always give false.
    /// </summary>
    private bool CheckPlayerInUp()
    {
        if (boxstate == BoxState.locking)
        {
            return false;
        }

        if (boxstate == BoxState.cantcontrol)
        {
            return false;
        }
        
        for (int i = 0; i < allobj.Count; i++)
        {
            if (!OneCheckPlayerInUp(allobj[i].transform))
            {
                return false;
            }
        }

        

        return true;
    }

    private bool OneCheckPlayerInUp(Transform checkobj)
    {
        // The box covers x±0.43 and 0.7 to 1.2 units up, the row directly above the cell.
        Vector2 pos1 = new Vector2(checkobj.position.x - 0.43f, checkobj.position.y + 0.7f);
        Vector2 pos2 = new Vector2(checkobj.position.x + 0.43f, checkobj.position.y + 1.2f);
        Collider2D hitobj = Physics2D.OverlapArea(pos1, pos2, 1 << 10);
        if (hitobj != null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Probes a strip 0.8 to 1.2 units from the cell in the direction of travel, 0.9 units tall, on
    /// layers 8, 10 and 12; returns true when the path is clear or a neighbour could be pushed.
    /// </summary>
    private bool OneCheckCanMove(Transform checkobj, Vector3 dir ,int pushobjid )
    {
        Vector2 pos1 = new Vector2(checkobj.position.x + dir.x * 0.8f, checkobj.position.y + 0.45f);
        Vector2 pos2 = new Vector2(checkobj.position.x + dir.x * 1.2f, checkobj.position.y - 0.45f);
        Debug.DrawLine(pos1, pos2, Color.blue);

        Collider2D hitobj = Physics2D.OverlapArea(pos1, pos2, 1 << 8 | 1 << 10 | 1 << 12);
        if (hitobj != null)
        {
            Vector2 hitpoint = GetWallColliderDirPoint(-dir, hitobj);

            // Blocking requires the hit's facing edge to be within 0.5 of the cell centre: for a
            // cell at x=3 moving right, a 1-wide wall at x=4 has its edge at 3.5, giving 0, so it
            // blocks, while one at x=4.1 gives 0.1 and does not.
            if (Mathf.Abs(hitpoint.x - checkobj.position.x) - 0.5f < 0.001f)
            {
                if (hitobj.CompareTag("Wall"))
                {
                    OffsetPlayer();
                    boxcollider = null;
                    boxicheckmove = null;
                    return false;
                }
                else if (hitobj.CompareTag("Player"))
                {
                    boxcollider = null;
                    boxicheckmove = null;
                    return false;
                }
                else
                {
                    // While thrown, the cell is moved flush against the hit edge instead: a cell
                    // at 3.05 meeting an edge at 3.5 going right shifts by 3.5-0.5-3.05 = -0.05.
                    if (boxstate == BoxState.throwing)
                    {
                        box_tran.position = new Vector3(box_tran.position.x + (hitpoint.x - dir.x * 0.5f - checkobj.position.x), box_tran.position.y, box_tran.position.z);
                        return false;
                    }

                    if (boxcollider == null || boxcollider != hitobj)
                    {
                        boxcollider = hitobj;
                        boxicheckmove = boxcollider.transform.GetComponentsInParent<Component>().OfType<ICheckMove>().FirstOrDefault();
                    }

                    if (boxicheckmove != null)
                    {
                        // If the hit collider's parent is the object pushing this one, the move is
                        // allowed without pushing back, which keeps two objects from recursing
                        // into each other.
                        if (boxcollider.transform.parent.gameObject.GetInstanceID() == pushobjid)
                        {
                            return true;
                        }

                        // Chain push: the neighbour checks its own path with this object's id and
                        // then moves at 2.5 units/s.
                        if (boxicheckmove.CheckCanMove(dir , gameObject.GetInstanceID()))
                        {
                            boxicheckmove.Move(dir, 2.5f * Time.deltaTime);
                            return true;
                        }
                        else
                        {
                            // When the chain is blocked, x is snapped to an integer so the object
                            // rests on the grid.
                            float off_x = Mathf.RoundToInt(box_tran.position.x);
                            box_tran.position = new Vector3(off_x, box_tran.position.y, box_tran.position.z);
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

        boxcollider = null;
        boxicheckmove = null;
        return true;
    }

    

	/// <summary>
	/// Uses the transform position, not the bounds centre, plus half the bounds size in dir; a 1x1
	/// wall at (4, 2) with dir (-1, 0) gives (3.5, 2).
	/// </summary>
	private Vector2 GetWallColliderDirPoint(Vector2 dir, Collider2D wallcollider)
    {
        Vector2 size = wallcollider.bounds.size * 0.5f;
		Vector2 wallpoint = new Vector2(wallcollider.transform.position.x , wallcollider.transform.position.y);
        Vector2 hitpoint = wallpoint + new Vector2(size.x * dir.x, size.y * dir.y);

        return hitpoint;
    }

    #endregion

    #region ThrowUp

    private bool CheckCanFly(Vector3 dir)
    {
        for (int i = 0; i < allobj.Count; i++)
        {
            if (!OneCheckCanFly(allobj[i].transform, dir))
            {
                return false;
            }
        }
        return true;
    }

    private bool OneCheckCanFly(Transform checkobj, Vector3 dir)
    {
        // For dir down and a cell at y=3, the box spans x±0.42 between y 2.4 and 2.3.
        Vector3 pos1 = new Vector2(checkobj.position.x - 0.42f, checkobj.position.y + dir.y * 0.6f);
        Vector3 pos2 = new Vector2(checkobj.position.x + 0.42f, checkobj.position.y + dir.y * 0.7f);

        Debug.DrawLine(pos1, pos2, Color.red);

        // Every hit, tagged Wall or not, blocks if its facing edge is within 0.5 vertically: floor
        // at y=2 of height 1 faces at 2.5, giving exactly 0.5 against a cell at 3.
        Collider2D[] hitobjs = Physics2D.OverlapAreaAll(pos1, pos2, 1 << 8 | 1 << 10 | 1 << 12);
        if (hitobjs != null)
        {
            for (int i = 0; i < hitobjs.Length; i++)
            {
                if (hitobjs[i].CompareTag("Wall"))
                {
                    Vector2 hitpoint = GetWallColliderDirPoint(-dir, hitobjs[i]);

                    if (Mathf.Abs(hitpoint.y - checkobj.position.y) <= 0.5f)
                        return false;
                }
                else
                {
                    Vector2 hitpoint = GetWallColliderDirPoint(-dir, hitobjs[i]);

                    if (Mathf.Abs(hitpoint.y - checkobj.position.y) <= 0.5f)
                        return false;
                }
            }

            return true;
        }

        return true;
    }

    #endregion

    #region Clamp
    /// <summary>
    /// Always returns true; the move is skipped if already locking, but catchobj is still stored.
    /// </summary>
    public bool InClamp(GameObject clampobj, GameObject catchobj)
    {
		this.catchobj = catchobj;

        if (boxstate != BoxState.locking)
        {
                    
            StartCoroutine(MoveToClamp(catchobj, clampobj));
        }

        return true;
    }

    /// <summary>
    /// Returns control and detaches the object from the clamp it was parented to.
    /// </summary>
    public bool OutClamp(GameObject clampobj , GameObject catchobj)
    {
        catchobj = null;
        boxstate = BoxState.control;
        box_tran.parent = null;
        return true;
    }

    /// <summary>
    /// For each cell other than catchobj, probes a thin strip 0.4 to 0.48 units out along an
    /// axis-aligned dir on layer 8, and calls event_clampout once per cell that hits.
    /// </summary>
    public void UpDateMoveDir(Vector3 dir)
    {
        if (dir == Vector3.zero)
            return;

        Vector3 pos1 = Vector3.zero;
        Vector3 pos2 = Vector3.zero;

        for (int i = 0; i < allobj.Count; i++)
        {
			if(catchobj!=null&&allobj[i].gameObject != catchobj)
			{
	            if (dir.x == 0)
	            {
	                pos1 = new Vector2(allobj[i].transform.position.x - 0.4f, allobj[i].transform.position.y + dir.y * 0.4f);
	                pos2 = new Vector2(allobj[i].transform.position.x + 0.4f, allobj[i].transform.position.y + dir.y * 0.48f);
	            }
	            else if (dir.y == 0)
	            {
	                pos1 = new Vector2(allobj[i].transform.position.x + dir.x * 0.48f, allobj[i].transform.position.y + 0.4f);
	                pos2 = new Vector2(allobj[i].transform.position.x + dir.x * 0.4f, allobj[i].transform.position.y - 0.4f);
	            }

	            Debug.DrawLine(pos1, pos2, Color.red);

	            Collider2D hitcollider = Physics2D.OverlapArea(pos1, pos2, 1 << 8);

	            if (hitcollider != null)
	            {
	                event_clampout();
	            }
			}
        }
    }

	/// <summary>
	/// Each frame shifts the object by the offset from catchobj to the point one unit below the
	/// clamp in its local space, with a lerp factor growing by 0.1 from 0; then parents it to the
	/// clamp, leaving it locking until OutClamp.
	/// </summary>
	IEnumerator MoveToClamp(GameObject catchobj ,GameObject parent)
    {
        boxstate = BoxState.locking;
        
        float lerp = 0;
        while (lerp <= 1)
        {
            Vector3 dir = (parent.transform.TransformPoint(-Vector3.up) - catchobj.transform.position).normalized;

            dir *= Vector3.Distance(catchobj.transform.position, parent.transform.TransformPoint(-Vector3.up));
            Vector3 movepos = transform.position + dir;

            transform.position = Vector3.Lerp(transform.position, movepos, lerp);
            lerp += 0.1f;
            
            yield return null;
        }

        

        transform.parent = parent.transform;
    }

    #endregion

    #region 压力板门

    /// <summary>
    /// Looks up the Player-tagged object and calls each registered remove-all-wool handler; the
    /// back-box and dead-line callbacks below do the same.
    /// </summary>
    public void DoorPressure(GameObject doorobj, GameObject pressureobj)
    {
        PlayerInterface playerinterface = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
        for (int i = 0; i < playerinterface.event_removeallwool.Count; i++)
        {
            playerinterface.event_removeallwool[i]();
        }
    }

    #endregion

    #region 风墙

    /// <summary>
    /// Update takes over from here: the winding state stops falling and applies rise and sideways
    /// wind.
    /// </summary>
    public bool InToWindWall(GameObject windwall, GameObject inwindobj, Vector2 windvelocity)
    {
        boxstate = BoxState.winding;
        this.windvelocity = windvelocity;

        return true;
    }

    /// <summary>
    /// Clearing the velocity stops sideways wind, and the control state lets gravity resume.
    /// </summary>
    public bool OutToWindWall(GameObject windwall)
    {
        windvelocity = Vector2.zero;
        boxstate = BoxState.control;

        return true;
    }

    #endregion

    #region BackBoxPressure

    public void BackBoxPressure(GameObject backboxobj, GameObject pressureobj)
    {
        PlayerInterface playerinterface = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
        for (int i = 0; i < playerinterface.event_removeallwool.Count; i++)
        {
            playerinterface.event_removeallwool[i]();
        }
    }

    #endregion

    #region 托盘Chickplate

    /// <summary>
    /// Always returns true; starts the move that puts chuckingobj on center unless already locking.
    /// </summary>
    public bool InToChuck(GameObject chuckobj, GameObject chuckingobj ,Vector3 center , int dir)
    {

        if (boxstate != BoxState.locking)
        {

            StartCoroutine(MoveToChuckPoint(chuckingobj, center));

        }

        return true;
    }

    /// <summary>
    /// Only the state is restored; the object is not parented by the chuck, so nothing is detached.
    /// </summary>
    public bool OutToChuck(GameObject chuckobj , GameObject outobj , int dir)
    {
        boxstate = BoxState.control;

        return true;
    }

    IEnumerator MoveToChuckPoint(GameObject chuckingobj, Vector3 center)
    {
        boxstate = BoxState.locking;

        // The offset is computed once, e.g. chuckingobj at (2, 1) and center (2.5, 1) make movepos
        // this position plus (0.5, 0).
        Vector3 dir = (center - chuckingobj.transform.position).normalized;

        dir *= Vector3.Distance(chuckingobj.transform.position, center);
        Vector3 movepos = transform.position + dir;

        float lerp = 0;

        while (lerp <= 1)
        {
            // Stops early if the target is reached exactly; the state stays locking until
            // OutToChuck.
            if (transform.position == movepos)
                break;

            transform.position = Vector3.Lerp(transform.position, movepos, lerp);
            lerp += 0.1f;
            yield return null;
        }
    }

    #endregion

    /// <summary>
    /// Same handler invocation as the pressure callbacks above.
    /// </summary>
    public void DeadLineHit(GameObject hitobj)
    {
        PlayerInterface playerinterface = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
        for (int i = 0; i < playerinterface.event_removeallwool.Count; i++)
        {
            playerinterface.event_removeallwool[i]();
        }
    }
}
