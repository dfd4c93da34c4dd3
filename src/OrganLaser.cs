/*
 * While open, casts a laser each frame along the object's local up axis, up to laser_long units,
 * against layers 8, 9, 10 and 12. A hit places the end-point sprite there and scales the beam to
 * the hit distance, and a Player hit is reported through OrganLaserInterface. With no hit, the
 * beam is drawn at full length and the end point is moved away. Switch counts toggle isopen by the
 * same rules as the door, and stop and play events freeze the update and the child animators.
 */
using UnityEngine;
using System.Linq;

public class OrganLaser : BaseOrginItem,SwitchInterface {
	#region Variable

	[SerializeField] [HideInInspector] 	private int switchcount;
	[SerializeField] [HideInInspector] 	private bool onetime;
	[SerializeField] [HideInInspector] 	private bool isorstart;
	[HideInInspector] [SerializeField] 	private float laser_long;//激光长度
	[SerializeField] [HideInInspector] 	private bool isopen;

	private Transform laser_light_endpoint;//激光设计目标点
	private Transform laser_light_startpoint;//传送点
	private Transform laser_light_beam;//激光组件大小改变
	private Animator[] anims;
	private LayerMask mask;//需要碰撞的mask

	private Vector2 dir;//光束运动方向
	private Vector2 startpoint;

	private int currentswitchenter;//开关有无
	private bool switchontrigger;

	private bool stopgame;
	#endregion

	#region Attribute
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
	public float LaserLength {
		get {
			return laser_long;
		}
		set {
			laser_long = value;
			// The setter keeps the length between 0.1 and 1000.
			laser_long = Mathf.Clamp (laser_long, 0.1f, 1000);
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
		anims = GetComponentsInChildren<Animator> ();
		
		stopgame=false;
		currentswitchenter = 0;
		mask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 12;
		laser_light_startpoint = transform.FindChild ("LaserHead/Laser_LightPoint");
		laser_light_endpoint = transform.FindChild ("Laser_LightEndPoint");
		laser_light_beam = transform.FindChild ("Laser_Light_Beam");
		
		// Direction and start point are computed once here, so later moving or rotating the laser
		// does not change the beam's path.
		dir = transform.TransformDirection (Vector3.up);//y为正方向y 灯头的朝向是y方向
		// Converts the startpoint child's local position through this transform, which gives that
		// child's world position when it is a direct child.
		startpoint = transform.TransformPoint (transform.FindChild ("startpoint").localPosition);//startpoint为转发点
	}
	
	void GameStopEvent ()
	{
		stopgame = true;
		for (int i = 0; i < anims.Length; i++) {
			anims [i].speed = 0;
		}
	}
	void GameRePlayEvent ()
	{
		stopgame = false;
		for (int i = 0; i < anims.Length; i++) {
			anims [i].speed = 1;
		}
	}

	void Update ()
	{
		if(stopgame) return;
		if(isopen){
			// All three parts are re-enabled every frame before the cast, so the start-point check
			// below hides two of them only for the current frame.
			laser_light_startpoint.gameObject.SetActive(true);
			laser_light_beam.gameObject.SetActive(true);
			laser_light_endpoint.gameObject.SetActive(true);
			RaycastHit2D hit= Physics2D.Raycast(startpoint,dir,laser_long,mask);
			// A hit exactly at startpoint, as when the cast starts inside a collider, hides the
			// start and end sprites while the beam stays on.
			if(hit.point==startpoint){
				laser_light_startpoint.gameObject.SetActive(false);
				laser_light_endpoint.gameObject.SetActive(false);
			}
			if (hit.collider != null) {
				laser_light_endpoint.position = new Vector3 (hit.point.x, hit.point.y, laser_light_endpoint.position.z);
				// The beam's y scale is twice the distance, so a hit 3 units away gives 6. This
				// matches laser_long × 2 on a clear path.
				laser_light_beam.localScale = new Vector2 (1, Vector2.Distance (startpoint, hit.point) * 2);
				// Only Player-tagged hits are reported, and the interface is looked up on the hit
				// collider's own object.
				if (hit.collider.CompareTag ("Player")) {
					OrganLaserInterface target = hit.collider.GetComponents<Component> ().OfType<OrganLaserInterface> ().FirstOrDefault ();
					if (target != null) {
						target.LaserHit (gameObject, hit.collider.gameObject);
					}
				}
			} else {
				// With no hit, the end point is moved off to (999, 999).
				laser_light_endpoint.position = new Vector3(999,999,0);
				laser_light_beam.localScale = new Vector2 (1, laser_long*2);
			}
		}else{
			laser_light_startpoint.gameObject.SetActive(false);
			laser_light_beam.gameObject.SetActive(false);
			laser_light_endpoint.gameObject.SetActive(false);
		}
	}
	#endregion

	// number
	public void SwitchEnter(GameObject switchobj)
	{
		// Same counting as the door: isorstart mode toggles on the first press, otherwise only
		// when exactly switchcount switches are pressed.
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
		currentswitchenter--;
		// onetime keeps the laser in its triggered state after its first activation.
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
		// Only isopen flips, and Update reads it each frame to show or hide the beam.
		isopen = !isopen;
	}
}

/// <summary>
/// Called with the laser's object and the Player-tagged object it hit, on each frame the open beam
/// hits it.
/// </summary>
public interface OrganLaserInterface
{
	void LaserHit(GameObject gameobj, GameObject obj);
}
