/*
 * Slides a door between its closed and open ends, toggled by switch presses arriving through
 * SwitchInterface. A lerp value in [0,1] moves each frame toward 1 or 0 according to lerpdir, and
 * it places the door, resizes its collider and spins two gears while moving. While the door
 * closes, a small box at its lower edge is probed, and the root of any object hit gets an
 * OrganDoorInterface.DoorPressure call. Stop and end events freeze the motion until a play event
 * resumes it.
 */
using UnityEngine;
using System.Linq;

public class OrganDoor : BaseOrginItem ,SwitchInterface
{
	#region Variable
	[HideInInspector] [SerializeField] 	private int doorcount;//门的大小

	[HideInInspector] [SerializeField] 	private int switchcount;
	[HideInInspector] [SerializeField] 	private bool onetime;
	[HideInInspector] [SerializeField] 	private bool isorstart;
	[HideInInspector] [SerializeField] 	private bool isopen;
	[HideInInspector] [SerializeField] 	private float lerpspeed = 1;

	private Transform door_trans;
	private Transform chilun1;
	private Transform chilun2;
	private BoxCollider2D doorcollider;
	private LayerMask mask;

	private int currentswitchenter;//开关有无
	private bool switchontrigger;

	private Vector3 openpos;
	private Vector3 closepos;

	private Vector3 leftup;
	private Vector3 rightdown;
	private int lerpdir;
	private float lerp;

	private bool stopgame;
	#endregion

	#region Attribute
	public float LerpSpeed {
		get {
			return lerpspeed;
		}
		set {
			lerpspeed = value;
		}
	}
	public int DoorCount {
		get {
			return doorcount;
		}
		set {
			doorcount = value;
		}
	}
	public bool OneTime{
		get {
			return onetime;
		}
		set {
			onetime = value;
		}
	}
	public bool IsOrStart{
		get {
			return isorstart;
		}
		set {
			isorstart = value;
		}
	}
	public bool IsOpen{
		get {
			return isopen;
		}
		set {
			isopen = value;
		}
	}
	#endregion

	#region UnityFunc
	void Awake ()
	{
		GameManager.event_stop.Add (GameStopEvent);
		GameManager.event_play.Add (GameRePlayEvent);
		GameManager.event_end.Add (GameStopEvent);
		
		stopgame = false;
		currentswitchenter = 0;
		// Bit mask for layers 9 and 10; only these layers are probed under the closing door.
		mask = 1 << 9 | 1 << 10;
		door_trans = transform.FindChild ("Door");
		chilun1 = transform.FindChild ("Chilun1");
		chilun2 = transform.FindChild ("Chilun2");
		doorcollider = transform.FindChild ("BoxCollider").GetComponent<BoxCollider2D> ();
		// The serialized isopen sets the start. An open door starts at lerp 1, with its current
		// position as the open end. A closed door starts at lerp 0, with its open end doorcount
		// units along the door's local up axis.
		if (isopen) {
			openpos = door_trans.position;
			lerpdir = 1;
			lerp = 1;

		} else {
			openpos = door_trans.TransformPoint (new Vector3 (0, doorcount, 0));
			lerpdir = -1;
			lerp = 0;
		}
		// The closed end is the root object's own position, so a door that starts closed is
		// snapped there on the first Update.
		closepos = transform.TransformPoint (Vector3.zero);
	}

	void GameStopEvent ()
	{
		stopgame = true;
	}
	void GameRePlayEvent ()
	{
		stopgame = false;
	}

	void Update ()
	{
		if (stopgame) {
			return;
		}
		// Example: lerpspeed 1 and lerpdir -1 take lerp from 1 to 0 in one second. Clamp holds the
		// door at either end while lerpdir keeps its sign.
		lerp += lerpdir * Time.deltaTime * lerpspeed;
		lerp = Mathf.Clamp (lerp,0,1);
		door_trans.position = Vector3.Lerp (closepos, openpos, lerp);
		// The collider's offset moves from half the door length below to zero, and its length
		// shrinks to zero as the door opens. For example, doorcount 4 at lerp 0.5 gives offset -1
		// and length 2.
		doorcollider.transform.localPosition = Vector3.Lerp (new Vector3 (0, -doorcount * 0.5f, 0), Vector3.zero, lerp);
		// A collider rotated 0 or 180 degrees spans vertically, so its height is lerped. Any other
		// angle is treated as horizontal, and its width is lerped instead.
		if (Mathf.Abs (doorcollider.transform.localEulerAngles.z - 180) < 0.1f || doorcollider.transform.localEulerAngles.z == 0) {
			doorcollider.size = Vector2.Lerp (new Vector2 (1, doorcount), new Vector2 (1, 0), lerp);
		} else {
			doorcollider.size = Vector2.Lerp (new Vector2 (doorcount, 1), new Vector2 (0, 1), lerp);
		}
		if (lerp != 0&&lerp!=1) {
			// The gears turn only while the door is between its ends. The second turns twice as
			// fast in the opposite direction, and both reverse with lerpdir.
			chilun1.Rotate (new Vector3 (0, 0, 200 * lerpdir * Time.deltaTime));
			chilun2.Rotate (new Vector3 (0, 0, 400 * -lerpdir * Time.deltaTime));
		}
		// The probe box is 0.6 units wide in the door's local space. It lies between 0.5 and 0.2
		// units above the point doorcount below the door's origin.
		if (!isopen && lerp != 0 && lerp != 1) {
			leftup = door_trans.TransformPoint (new Vector3 (-0.3f, -doorcount + 0.5f, 0));
			rightdown = door_trans.TransformPoint (new Vector3 (0.3f, -doorcount + 0.2f, 0));
			Collider2D fall = Physics2D.OverlapArea (leftup, rightdown, mask);
			if (fall != null) {
				// The interface is looked up on the hit collider's root object, so a component on
				// a child object is not found.
				OrganDoorInterface pressure = fall.transform.root.GetComponents<Component> ().OfType<OrganDoorInterface> ().FirstOrDefault();
				if (pressure != null) {
					pressure.DoorPressure (gameObject, fall.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// In the editor, draws the last probe rectangle only while the closing door is between its
	/// ends.
	/// </summary>
	void OnDrawGizmos(){
		if (isopen || lerp == 0 || lerp == 1)
			return;
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(leftup,new Vector3(rightdown.x,leftup.y,0));
		Gizmos.DrawLine(leftup,new Vector3(leftup.x,rightdown.y,0));
		Gizmos.DrawLine(new Vector3(rightdown.x,leftup.y,0),rightdown);
		Gizmos.DrawLine(new Vector3(leftup.x,rightdown.y,0),rightdown);
	}

	#endregion
	// number
	public void SwitchEnter(GameObject switchobj)
	{
		// Counts pressed switches. In isorstart mode the first press toggles the door. Otherwise
		// it toggles only when the count reaches switchcount exactly. switchontrigger limits each
		// activation to one toggle.
		currentswitchenter++;
		if (isorstart) {
			if (currentswitchenter > 0 && !switchontrigger) {
				SwitchTrigger ();
				switchontrigger = true;
			}
		} else {
			if (currentswitchenter == switchcount && !switchontrigger) {
				SwitchTrigger ();
				switchontrigger = true;
			}
		}
	}

	public void SwitchExit(GameObject switchobj)
	{
		// With onetime set, a triggered door never toggles back, though the count still drops.
		// Otherwise, isorstart mode reverses when no switch remains pressed, and count mode
		// reverses as soon as the count leaves switchcount. For example, with switchcount 2 and
		// both pressed, releasing one gives 1 and reverses the door.
		currentswitchenter--;
		if (onetime && switchontrigger) {
			return;
		}
		if (isorstart) {
			if (currentswitchenter == 0&& switchontrigger) {
				SwitchTrigger ();
				switchontrigger = false;
			}
		} else {
			if (currentswitchenter != switchcount && switchontrigger) {
				SwitchTrigger ();
				switchontrigger = false;
			}
		}
	}
    
    private void SwitchTrigger()
    {
		// Flipping both together keeps isopen matched to the motion direction, so a reversal
		// mid-move sends the door back from where it is.
		isopen = !isopen;
        lerpdir *= -1;
    }
}

/// <summary>
/// Called on an object's root when a closing door's edge probe touches it, with the door's object
/// and the touched collider's object.
/// </summary>
public interface OrganDoorInterface
{
	void DoorPressure(GameObject gameobj, GameObject obj);
}
