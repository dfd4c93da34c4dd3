/*
 * Drives a clamp that hangs on a line from a roller, drops onto players, wool or boxes found in a
 * small box under it, carries them along a fixed four-point path and releases them, then returns.
 * Update runs a step counter from 1 to 4 and calls the delegate currently assigned for that step,
 * and each movement delegate swaps in the next one when its lerp reaches 1. CheckObj samples the
 * area under the clamp every frame; catches and releases go through the held object's
 * OrganClampInterface. After a 0.3 s animation delay, the InCatch and OutCatch coroutines call the
 * incatch and outcatch delegates, which change the motion. In auto mode a catch starts the cycle;
 * otherwise switches start it through SwitchEnter and SwitchExit.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Movement state lives in step, lerp and the step delegates, and only Update advances it, so it
/// stops while stopgame is set.
/// </summary>
public class OrganClamp : BaseOrginItem, SwitchInterface
{
	[HideInInspector][SerializeField]
	Vector3 startlinepoint;
	public Vector3 StartLinePoint { get { return startlinepoint; } set { startlinepoint = value; } }
	[HideInInspector][SerializeField]
	Vector3 endlinepoint;
	public Vector3 EndLinePoint { get { return endlinepoint; } set { endlinepoint = value; } }
	/// <summary>
	/// World units per second along the path; Awake turns it into per-segment lerp rates once, so
	/// it must be set before Awake runs.
	/// </summary>
	[SerializeField][HideInInspector]
	float speed;
	public float Speed { get { return speed; } set { speed = value; } }
	/// <summary>
	/// The path points, in world space: startdown to startup is the lift at the start, startup to
	/// endup the crossing, endup to enddown the drop at the end.
	/// </summary>
	[HideInInspector][SerializeField]
	Vector3 startuppoint;
	public Vector3 StartUpPoint { get { return startuppoint; } }
	[HideInInspector][SerializeField]
	Vector3 enduppoint;
	public Vector3 EndUpPoint { get { return enduppoint; } }
	[SerializeField][HideInInspector]
	Vector3 startdownpoint;
	public Vector3 StartDownPoint { get { return startdownpoint; } }
	[HideInInspector][SerializeField]
	Vector3 enddownpoint;
	public Vector3 EndDownPoint { get { return enddownpoint; } }
	/// <summary>
	/// Chooses which axis CheckObjCanCatch aligns on and how the drop at the end behaves.
	/// </summary>
	[SerializeField][HideInInspector]
	_ClampDir clampdir = _ClampDir.down;
	[HideInInspector][SerializeField]
	bool isauto;
	public bool IsAuto { get { return isauto; } set { isauto = value; } }
	[HideInInspector][SerializeField]
	int startdownlength;
	[HideInInspector][SerializeField]
	int enddownlength;
	/// <summary>
	/// When true, any one pressed switch turns the clamp on; when false, currentswitchenter must
	/// equal switchcount.
	/// </summary>
	[HideInInspector][SerializeField]
	bool isorstart;
	[SerializeField]
	int switchcount;
	public bool IsOrStart { get { return isorstart; } set { isorstart = value; } }
	/// <summary>
	/// Once set, SwitchExit ignores releases after the clamp has been switched on, so it stays on.
	/// </summary>
	bool onetime;
	public bool OneTime { get { return onetime; } set { onetime = value; } }
	bool isopen;
	public bool IsOpen { get { return isopen; } set { isopen = value; } }
	Transform clamp_tran;
	Transform clamp_line;
	Transform roll_father;
	Transform roll;
	Animator clamp_anim;
	/// <summary>
	/// Count of switches currently pressed; SwitchEnter raises it and SwitchExit lowers it.
	/// </summary>
	int currentswitchenter;
	bool switchontrigger;
	/// <summary>
	/// 1 is idle, 2 moves between startdown and startup, 3 carries to endup and down to enddown, 4
	/// returns.
	/// </summary>
	int step;
	Collider2D catchobj;
	Collider2D wallleft;
	Collider2D wallright;
	OrganClampInterface oi;
	GameObject parent;
	/// <summary>
	/// Progress from 0 to 1 along the current segment; it is reset or mirrored (1 - lerp) whenever
	/// the segment changes.
	/// </summary>
	float lerp;
	/// <summary>
	/// Lerp units per second for each segment, equal to speed divided by the segment length.
	/// </summary>
	float speed_sdowntosup;
	float speed_starttoend;
	float speed_edowntoeup;
	/// <summary>
	/// Cleared for 5 s by WaittimeCanCheck after a release, so the released object is not grabbed
	/// again at once.
	/// </summary>
	bool cancheck;
	bool stopgame;
	/// <summary>
	/// Called by InCatch and OutCatch after their 0.3 s delay; the step handlers reassign them
	/// through SetCatchEvent.
	/// </summary>
	Action incatch;
	Action outcatch;
	Action catchfalse;
	Action inswitch;
	Action outswitch;
	Action autostep1;
	Action autostep2;
	Action autostep3;
	Action autostep4;
	Action switchstep1;
	Action switchstep2;
	Action switchstep3;
	Action switchstep4;
	/// <summary>
	/// Registers the pause and replay handlers and looks up the child objects by name, so Line,
	/// wall2, wall3 and a sibling Clamp_Roll with a roll child must exist.
	/// </summary>
	void Awake()
	{
		GameManager.event_stop.Add(GameStopEvent);
		GameManager.event_play.Add(GameRePlayEvent);
		clamp_tran = transform;
		clamp_anim = GetComponent<Animator>();
		clamp_line = clamp_tran.FindChild("Line");
		roll_father = clamp_tran.parent.FindChild("Clamp_Roll");
		roll = roll_father.FindChild("roll");
		wallleft = clamp_tran.FindChild("wall3").GetComponent<BoxCollider2D>();
		wallright = clamp_tran.FindChild("wall2").GetComponent<BoxCollider2D>();
		wallleft.enabled = wallright.enabled = false;
		isopen = true;
		onetime = false;
		step = 1;
		cancheck = true;
		stopgame = false;
		// Example: with speed 2 and startdown 4 units below startup, the rate is 0.5, so the lift
		// takes 2 s. If two points coincide, float division gives infinity, or NaN when speed is
		// 0.
		speed_sdowntosup = speed / Vector3.Distance(startdownpoint, startuppoint);
		speed_starttoend = speed / Vector3.Distance(startuppoint, enduppoint);
		speed_edowntoeup = speed / Vector3.Distance(enduppoint, enddownpoint);
		// Auto mode reacts to catches from the start, while switch mode reacts only to switches
		// until step 1 hands it catch handlers.
		if (isauto)
		{
			incatch = AutoStep_1_Event;
			outcatch = AutoStep_1_Event;
			catchfalse = AutoStep_2_CatchFalseEvent;
		}
		else
		{
			inswitch = SwitchStep_1_Event;
			outswitch = SwitchStep_2_Event;
			catchfalse = SwitchStep_2_CatchFalse;
		}
	}
	/// <summary>
	/// Any time the player puts down or throws wool, whatever the clamp holds is let go.
	/// </summary>
	void Start()
	{
		PlayerInterface p = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
		p.event_putdownwool.Add(ResetClamp);
		p.event_throwwool.Add(ResetClamp);
	}
	void GameStopEvent()
	{
		stopgame = true;
	}
	void GameRePlayEvent()
	{
		stopgame = false;
	}
	/// <summary>
	/// Releases without the open animation or the check cooldown. If OutClamp refuses, the object
	/// stays held.
	/// </summary>
	void ResetClamp()
	{
		if (catchobj != null && oi != null)
		{
			if (oi.OutClamp(this.gameObject, catchobj.gameObject))
			{
				oi.event_clampout = null;
				catchobj = null;
				oi = null;
			}
			else return;
		}
	}
	/// <summary>
	/// Installed as the held object's event_clampout by CheckObjectIn, so the object can ask to
	/// leave. On success it plays the release and blocks re-catching for 5 s.
	/// </summary>
	void ClampOut()
	{
		if (catchobj != null && oi != null)
		{
			if (oi.OutClamp(this.gameObject, catchobj.gameObject))
			{
				oi.event_clampout = null;
				catchobj = null;
				oi = null;
				StartCoroutine(OutCatch());
				StartCoroutine(WaittimeCanCheck());
			}
		}
	}
	/// <summary>
	/// Step 1 has no movement, so it only checks. Checks are skipped throughout step 4, so nothing
	/// is caught on the way back.
	/// </summary>
	void Update()
	{
		if (stopgame)
			return;
		switch (step)
		{
			case 2:
				if(isauto)
					autostep2();
				else
					switchstep2();
				break;
			case 3:
				if (isauto)
					autostep3();
				else
					switchstep3();
				break;
			case 4:
				if (isauto)
					autostep4();
				else
					switchstep4();
				break;
		}
		if (cancheck && step != 4)
			CheckObj();
	}
	/// <summary>
	/// Draws the path in blue and the rectangle that CheckObj samples.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(startdownpoint, startuppoint);
		Gizmos.DrawLine(startuppoint, enduppoint);
		Gizmos.DrawLine(enduppoint, enddownpoint);
		Vector2 linelt = transform.TransformPoint(new Vector3(-0.45f, -0.55f, 0));
		Vector2 linebr = transform.TransformPoint(new Vector3(0.45f, -1, 0));
		Gizmos.DrawLine(linelt, new Vector3(linebr.x, linelt.y, 0));
		Gizmos.DrawLine(linelt, new Vector3(linelt.x, linebr.y, 0));
		Gizmos.DrawLine(new Vector3(linebr.x, linelt.y, 0), linebr);
		Gizmos.DrawLine(new Vector3(linelt.x, linebr.y, 0), linebr);
	}
	/// <summary>
	/// Compares what the area holds now with catchobj. It grabs a new object, swaps to a different
	/// one, or releases one that has left. OverlapArea returns at most one collider, so only one
	/// object is tracked.
	/// </summary>
	void CheckObj()
	{
		Vector2 linelt = transform.TransformPoint(new Vector3(-0.45f, -0.55f, 0));
		Vector2 linebr = transform.TransformPoint(new Vector3(0.45f, -1, 0));
		// In local space the rectangle spans x from -0.45 to 0.45 and y from -0.55 to -1, just
		// below the clamp pivot, on layers 9, 10 and 12.
		var checkobj = Physics2D.OverlapArea(linelt, linebr, 1 << 9 | 1 << 10 | 1 << 12);
		if (checkobj != null)
		{
			if (catchobj == null)
			{
				// A refused object goes to catchfalse, which in step 2 turns the clamp back up.
				if (!CheckObjCanCatch(checkobj.transform))
				{
					catchfalse();
					return;
				}
				// The side walls are enabled before the interface lookup, so they turn on even if
				// the object refuses.
				wallleft.enabled = wallright.enabled = true;
				// Searches the collider's own object and its parents for the first component that
				// implements the interface.
				oi = checkobj.transform.GetComponentsInParent<Component>().OfType<OrganClampInterface>().FirstOrDefault();
				if (oi != null)
				{
					if (oi.InClamp(gameObject, checkobj.gameObject))
						CheckObjectIn(ref checkobj);
				}
			}
			else if (catchobj != checkobj)
			{
				// Swapping requires the old object to agree to leave first; if it refuses, the new
				// one is ignored this frame. The new object is not run through CheckObjCanCatch.
				if (catchobj != null && oi != null)
				{
					if (oi.OutClamp(gameObject, catchobj.gameObject))
						CheckObjOut();
					else return;
				}
				oi = checkobj.transform.GetComponentsInParent<Component>().OfType<OrganClampInterface>().FirstOrDefault();
				if (oi != null)
				{
					if (oi.InClamp(gameObject, checkobj.gameObject))
						CheckObjectIn(ref checkobj);
				}
			}
		}
		else if (catchobj != null)
		{
			if (oi != null)
			{
				if (oi.OutClamp(gameObject, catchobj.gameObject))
					CheckObjOut();
				else return;
			}
		}
		else
		{
			// With the area empty and nothing held, OutCatch is started every frame. It ends at
			// once in step 1; in other steps it calls outcatch after 0.3 s.
			catchobj = null;
			oi = null;
			StartCoroutine(OutCatch());
		}
	}
	void CheckObjOut()
	{
		oi.event_clampout = null;
		catchobj = null;
		oi = null;
		StartCoroutine(OutCatch());
	}
	/// <summary>
	/// Links the object's release request to ClampOut, records the object as held, and starts the
	/// close animation and incatch.
	/// </summary>
	void CheckObjectIn(ref Collider2D checkobj)
	{
		oi.event_clampout = ClampOut;
		catchobj = checkobj;
		StartCoroutine(InCatch());
	}
	/// <summary>
	/// Example: with the clamp at x = 3 and clampdir down, an object at x = 3.4 is aligned but one
	/// at 3.6 is not. Tags other than Player, Wool and Box always fail.
	/// </summary>
	bool CheckObjCanCatch(Transform checkobj)
	{
		if (clampdir == _ClampDir.down)
		{
			if (Mathf.Abs(checkobj.transform.position.x - clamp_tran.position.x) > 0.5f)
				return false;
		}
		else if (Mathf.Abs(checkobj.transform.position.y - clamp_tran.position.y) > 0.5f)
			return false;
		// A player can be caught only when it carries no wool or its wool has been thrown.
		if (checkobj.CompareTag("Player"))
		{
			PlayerData pd = checkobj.GetComponent<PlayerData>();
			if (pd.wools.Count == 0)
				return true;
			if (pd.woolisthrow)
				return true;
		}
		else if (checkobj.CompareTag("Wool"))
		{
			// Probes 0.9-unit squares one unit to each side of the wool, along the object's local
			// x for down and local y for left and right. The wool is catchable only if both
			// squares are free of layers 9 and 10.
			Vector3 wltmp = checkobj.TransformPoint(clampdir == _ClampDir.down ? -Vector3.right : -Vector3.up);
			Vector3 wrtmp = checkobj.TransformPoint(clampdir == _ClampDir.down ? Vector3.right : Vector3.up);
			Vector3 wldlt = new Vector3(wltmp.x - 0.45f, wltmp.y + 0.45f);
			Vector3 wldbr = new Vector3(wltmp.x + 0.45f, wltmp.y - 0.45f);
			Vector3 wrdlt = new Vector3(wrtmp.x - 0.45f, wrtmp.y + 0.45f);
			Vector3 wrdbr = new Vector3(wrtmp.x + 0.45f, wrtmp.y - 0.45f);
			var woll = Physics2D.OverlapArea(wldlt, wldbr, 1 << 9 | 1 << 10);
			var wolr = Physics2D.OverlapArea(wrdlt, wrdbr, 1 << 9 | 1 << 10);
			if (woll == null && wolr == null)
				return true;
		}
		else if (checkobj.CompareTag("Box"))
		{
			// Same side test as for wool, but against layer 12.
			Vector3 wltmp = checkobj.TransformPoint(clampdir == _ClampDir.down ? -Vector3.right : -Vector3.up);
			Vector3 wrtmp = checkobj.TransformPoint(clampdir == _ClampDir.down ? Vector3.right : Vector3.up);
			Vector3 wldlt = new Vector3(wltmp.x - 0.45f, wltmp.y + 0.45f);
			Vector3 wldbr = new Vector3(wltmp.x + 0.45f, wltmp.y - 0.45f);
			Vector3 wrdlt = new Vector3(wrtmp.x - 0.45f, wrtmp.y + 0.45f);
			Vector3 wrdbr = new Vector3(wrtmp.x + 0.45f, wrtmp.y - 0.45f);
			var woll = Physics2D.OverlapArea(wldlt, wldbr, 1 << 12);
			var wolr = Physics2D.OverlapArea(wrdlt, wrdbr, 1 << 12);
			if (woll == null && wolr == null)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Passes the held object's unit direction of travel; with equal points the result is the zero
	/// vector.
	/// </summary>
	void UpDateDir(Vector3 end, Vector3 start)
	{
		if (oi != null)
		{
			oi.UpDateMoveDir((end - start).normalized);
		}
	}
	/// <summary>
	/// Both catch delegates always get the same handler; passing null silences both.
	/// </summary>
	void SetCatchEvent(Action action)
	{
		incatch = action;
		outcatch = action;
	}
	#region AutoGroup
	/// <summary>
	/// A catch while idle starts the lift. After the release that follows, the same handler
	/// reverses the lift.
	/// </summary>
	void AutoStep_1_Event()
	{
		if (step != 1 || !isauto)
			return;
		step++;
		autostep2 = AutoStep_2_startdowntostartup;
		SetCatchEvent(AutoStep_2_Event);
	}
	/// <summary>
	/// Flips direction so the clamp keeps its place: Lerp(a, b, t) equals Lerp(b, a, 1 - t).
	/// Example: lerp 0.3 on the way up becomes 0.7 on the way down. Holding and going up, or empty
	/// and going down, is left unchanged.
	/// </summary>
	void AutoStep_2_Event()
	{
		if (step != 2 || !isauto)
			return;
		if (catchobj == null && autostep2 == AutoStep_2_startdowntostartup)
		{
			lerp = 1 - lerp;
			autostep2 = AutoStep_2_startuptostartdown;
		}
		else if (catchobj != null && autostep2 == AutoStep_2_startuptostartdown)
		{
			lerp = 1 - lerp;
			autostep2 = AutoStep_2_startdowntostartup;
		}
	}
	/// <summary>
	/// An object that cannot be caught turns a descending clamp back up, but only in step 2.
	/// </summary>
	void AutoStep_2_CatchFalseEvent()
	{
		if (step != 2 || !isauto)
			return;
		if (autostep2 == AutoStep_2_startuptostartdown)
		{
			lerp = 1 - lerp;
			autostep2 = AutoStep_2_startdowntostartup;
		}
	}
	/// <summary>
	/// The line is rescaled each frame to the distance from clamp to roller. The roller turns at
	/// 200 degrees per second.
	/// </summary>
	void AutoStep_2_startdowntostartup()
	{
		UpDateDir(startuppoint, startdownpoint);
		lerp += Time.deltaTime * speed_sdowntosup;
		clamp_tran.position = Vector3.Lerp(startdownpoint, startuppoint, lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		// At the top, a held object moves the cycle to the crossing; otherwise the clamp drops
		// again.
		if (lerp >= 1)
		{
			lerp = 0;
			clamp_tran.position = startuppoint;
			if (catchobj != null)
			{
				step = 3;
				autostep3 = AutoStep_3_startuptoendup;
			}
			else
				autostep2 = AutoStep_2_startuptostartdown;
		}
	}
	/// <summary>
	/// Reaching startdown ends the cycle and re-arms AutoStep_1_Event for the next catch.
	/// </summary>
	void AutoStep_2_startuptostartdown()
	{
		UpDateDir(startdownpoint, startuppoint);
		lerp += Time.deltaTime * speed_sdowntosup;
		clamp_tran.position = Vector3.Lerp(startuppoint, startdownpoint,lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			lerp = 0;
			clamp_tran.position = startdownpoint;
			step = 1;
			SetCatchEvent(AutoStep_1_Event);
		}
	}
	/// <summary>
	/// Runs only after the clamp has arrived at enddown and the object has left, which happens in
	/// the left and right drop.
	/// </summary>
	void AutoStep_3_Event()
	{
		if (step != 3 || !isauto)
			return;
		if (autostep3 == AutoStep_3_enduptoenddown && catchobj == null)
		{
			step = 4;
			lerp = 0;
			autostep4 = AutoStep_4_enddowntoendup;
			SetCatchEvent(null);
		}
	}
	/// <summary>
	/// The roller is moved to one unit above the clamp, in the clamp's local space, so the line
	/// length stays constant on the crossing.
	/// </summary>
	void AutoStep_3_startuptoendup()
	{
		UpDateDir(enduppoint, startuppoint);
		lerp += Time.deltaTime * speed_starttoend;
		clamp_tran.position = Vector3.Lerp(startuppoint, enduppoint, lerp);
		roll_father.position = clamp_tran.TransformPoint(Vector3.up);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			lerp = 0;
			clamp_tran.position = enduppoint;
			autostep3 = AutoStep_3_enduptoenddown;
		}
	}
	/// <summary>
	/// With clampdir down the clamp opens itself at enddown. With left or right it waits at enddown
	/// until the object leaves the area, and AutoStep_3_Event then starts the return.
	/// </summary>
	void AutoStep_3_enduptoenddown()
	{
		switch (clampdir)
		{
			case _ClampDir.down:
				// Equal points mean there is no drop, which also keeps the infinite rate of a
				// zero-length segment out of use.
				if (enduppoint == enddownpoint)
				{
					if (catchobj != null)
					{
						// This local shadows the field oi, so the field and its event_clampout are
						// not cleared here.
						var oi = catchobj.transform.GetComponentsInParent<Component>().OfType<OrganClampInterface>().FirstOrDefault();
						if (oi != null)
						{
							// If OutClamp refuses, nothing changes and the release is retried on
							// the next frame.
							if (oi.OutClamp(this.gameObject, catchobj.gameObject))
							{
								catchobj = null;
								lerp = 0;
								step = 4;
								autostep4 = AutoStep_4_enddowntoendup;
								StartCoroutine(OutCatch());
								StartCoroutine(WaittimeCanCheck());
							}
						}
					}
					else
					{
						lerp = 0;
						step = 4;
						autostep4 = AutoStep_4_enddowntoendup;
					}
				}
				else
				{
					UpDateDir(enddownpoint, enduppoint);
					lerp += Time.deltaTime * speed_edowntoeup;
					clamp_tran.position = Vector3.Lerp(enduppoint, enddownpoint, lerp);
					roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
					clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
					if (lerp >= 1)
					{
						clamp_tran.position = enddownpoint;
						if (catchobj != null)
						{
							var oi = catchobj.transform.GetComponentsInParent<Component>().OfType<OrganClampInterface>().FirstOrDefault();
							if(oi != null)
							{
								if (oi.OutClamp(this.gameObject, catchobj.gameObject))
								{
									catchobj = null;
									lerp = 0;
									step = 4;
									autostep4 = AutoStep_4_enddowntoendup;
									StartCoroutine(OutCatch());
									StartCoroutine(WaittimeCanCheck());
								}
							}
						}
						else
						{
							lerp = 0;
							step = 4;
							autostep4 = AutoStep_4_enddowntoendup;
						}
					}
				}
				break;
			case _ClampDir.left:
			case _ClampDir.right:
				// After arrival, lerp keeps growing, but Vector3.Lerp clamps t, so the clamp stays
				// at enddown.
				if (enduppoint == enddownpoint)
					SetCatchEvent(AutoStep_3_Event);
				else
				{
					UpDateDir(enddownpoint, enduppoint);
					lerp += Time.deltaTime * speed_edowntoeup;
					clamp_tran.position = Vector3.Lerp(enduppoint, enddownpoint, lerp);
					roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
					clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
					if (lerp >= 1)
					{
						clamp_tran.position = enddownpoint;
						SetCatchEvent(AutoStep_3_Event);
					}
				}
				break;
		}
	}
	/// <summary>
	/// The return runs in three segments: up at the end, back across, and down to startdown.
	/// </summary>
	void AutoStep_4_enddowntoendup()
	{
		lerp += Time.deltaTime * speed_edowntoeup;
		clamp_tran.position = Vector3.Lerp(enddownpoint, enduppoint, lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = enduppoint;
			lerp = 0;
			autostep4 = AutoStep_4_enduptostartup;
		}
	}
	void AutoStep_4_enduptostartup()
	{
		lerp += Time.deltaTime * speed_starttoend;
		clamp_tran.position = Vector3.Lerp(enduppoint, startuppoint, lerp);
		roll_father.position = clamp_tran.TransformPoint(Vector3.up);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = startuppoint;
			lerp = 0;
			autostep4 = AutoStep_4_startuptostartdown;
		}
	}
	void AutoStep_4_startuptostartdown()
	{
		// Equal points send the held object the zero vector.
		UpDateDir(Vector3.zero, Vector3.zero);
		lerp += Time.deltaTime * speed_sdowntosup;
		clamp_tran.position = Vector3.Lerp(startuppoint, startdownpoint, lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = startdownpoint;
			lerp = 0;
			step = 1;
			SetCatchEvent(AutoStep_1_Event);
		}
	}
	#endregion
	#region SwitchGroup
	/// <summary>
	/// A switch turning on starts the descent. In switch mode the clamp rests at startup.
	/// </summary>
	void SwitchStep_1_Event()
	{
		if (step != 1 || isauto)
			return;
		step++;
		switchstep2 = SwitchStep_2_startuptostartdown;
		SetCatchEvent(SwitchStep_2_CatchEvent);
	}
	/// <summary>
	/// A switch turning off releases any held object and sends a descending clamp back up.
	/// </summary>
	void SwitchStep_2_Event()
	{
		if (step != 2 || isauto)
			return;
		if (catchobj != null)
		{
			StartCoroutine(OutCatch());
			ClampOut();
		}
		if (switchstep2 == SwitchStep_2_startuptostartdown)
		{
			lerp = 1 - lerp;
			switchstep2 = SwitchStep_2_startdowntostartup;
		}
	}
	/// <summary>
	/// A catch during the descent turns the clamp back up with the object.
	/// </summary>
	void SwitchStep_2_CatchEvent()
	{
		if (step != 2 || isauto)
			return;
		if (catchobj != null && switchstep2 == SwitchStep_2_startuptostartdown)
		{
			lerp = 1 - lerp;
			switchstep2 = SwitchStep_2_startdowntostartup;
		}
	}
	void SwitchStep_2_CatchFalse()
	{
		if (step != 2 || isauto)
			return;
		if (switchstep2 == SwitchStep_2_startuptostartdown)
		{
			lerp = 1 - lerp;
			switchstep2 = SwitchStep_2_startdowntostartup;
		}
	}
	/// <summary>
	/// Reaching startdown always turns the clamp back up.
	/// </summary>
	void SwitchStep_2_startuptostartdown()
	{
		UpDateDir(startdownpoint, startuppoint);
		lerp += Time.deltaTime * speed_sdowntosup;
		clamp_tran.position = Vector3.Lerp(startuppoint, startdownpoint, lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = startdownpoint;
			lerp = 0;
			switchstep2 = SwitchStep_2_startdowntostartup;
		}
	}
	void SwitchStep_2_startdowntostartup()
	{
		UpDateDir(startuppoint, startdownpoint);
		lerp += Time.deltaTime * speed_sdowntosup;
		clamp_tran.position = Vector3.Lerp(startdownpoint, startuppoint, lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = startuppoint;
			lerp = 0;
			// Empty at the top, the clamp drops again while the switch stays on, and otherwise
			// rests.
			if (catchobj != null)
			{
				step = 3;
				switchstep3 = SwitchStep_3_startuptoendup;
			}
			else if (switchontrigger)
				switchstep2 = SwitchStep_2_startuptostartdown;
			else step = 1;
		}
	}
	/// <summary>
	/// Same as AutoStep_3_Event, but it leaves the catch handlers in place.
	/// </summary>
	void SwitchStep_3_Event()
	{
		if (step != 3 || isauto)
			return;
		if (switchstep3 == SwitchStep_3_enduptoenddown && catchobj == null)
		{
			step = 4;
			lerp = 0;
			switchstep4 = SwitchStep_4_enddowntoendup;
		}
	}
	void SwitchStep_3_startuptoendup()
	{
		UpDateDir(enduppoint, startuppoint);
		lerp += Time.deltaTime * speed_starttoend;
		clamp_tran.position = Vector3.Lerp(startuppoint, enduppoint, lerp);
		roll_father.position = clamp_tran.TransformPoint(Vector3.up);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = enduppoint;
			lerp = 0;
			switchstep3 = SwitchStep_3_enduptoenddown;
		}
	}
	/// <summary>
	/// Mirrors AutoStep_3_enduptoenddown, setting switchstep4 instead.
	/// </summary>
	void SwitchStep_3_enduptoenddown()
	{
		switch (clampdir)
		{
			case _ClampDir.down:
				if (enduppoint == enddownpoint)
				{
					if (catchobj != null)
					{
						var oi = catchobj.transform.GetComponentsInParent<Component>().OfType<OrganClampInterface>().FirstOrDefault();
						if (oi != null)
						{
							if (oi.OutClamp(this.gameObject, catchobj.gameObject))
							{
								catchobj = null;
								lerp = 0;
								step = 4;
								switchstep4 = SwitchStep_4_enddowntoendup;
								StartCoroutine(OutCatch());
								StartCoroutine(WaittimeCanCheck());
							}
						}
					}
					else
					{
						lerp = 0;
						step = 4;
						switchstep4 = SwitchStep_4_enddowntoendup;
					}
				}
				else
				{
					UpDateDir(enddownpoint, enduppoint);
					lerp += Time.deltaTime * speed_edowntoeup;
					clamp_tran.position = Vector3.Lerp(enduppoint, enddownpoint, lerp);
					roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
					clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
					if (lerp >= 1)
					{
						clamp_tran.position = enddownpoint;
						if (catchobj != null)
						{
							var oi = catchobj.transform.GetComponentsInParent<Component>().OfType<OrganClampInterface>().FirstOrDefault();
							if (oi != null)
							{
								if (oi.OutClamp(this.gameObject, catchobj.gameObject))
								{
									catchobj = null;
									lerp = 0;
									step = 4;
									switchstep4 = SwitchStep_4_enddowntoendup;
									StartCoroutine(OutCatch());
									StartCoroutine(WaittimeCanCheck());
								}
							}
						}
						else
						{
							lerp = 0;
							step = 4;
							switchstep4 = SwitchStep_4_enddowntoendup;
						}
					}
				}
				break;
			case _ClampDir.left:
			case _ClampDir.right:
				if (enduppoint == enddownpoint)
					SetCatchEvent(SwitchStep_3_Event);
				else
				{
					UpDateDir(enddownpoint, enduppoint);
					lerp += Time.deltaTime * speed_edowntoeup;
					clamp_tran.position = Vector3.Lerp(enduppoint, enddownpoint, lerp);
					roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
					clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
					if (lerp >= 1)
					{
						clamp_tran.position = enddownpoint;
						SetCatchEvent(SwitchStep_3_Event);
					}
				}
				break;
		}
	}
	void SwitchStep_4_enddowntoendup()
	{
		lerp += Time.deltaTime * speed_edowntoeup;
		clamp_tran.position = Vector3.Lerp(enddownpoint, enduppoint, lerp);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * -200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = enduppoint;
			lerp = 0;
			switchstep4 = SwitchStep_4_enduptostartup;
		}
	}
	/// <summary>
	/// Ends at startup with step 1, the resting point for switch mode.
	/// </summary>
	void SwitchStep_4_enduptostartup()
	{
		UpDateDir(Vector3.zero, Vector3.zero);
		lerp += Time.deltaTime * speed_starttoend;
		clamp_tran.position = Vector3.Lerp(enduppoint, startuppoint, lerp);
		roll_father.position = clamp_tran.TransformPoint(Vector3.up);
		roll.localEulerAngles = new Vector3(0, 0, roll.localEulerAngles.z + Time.deltaTime * 200);
		clamp_line.localScale = new Vector3(1, Vector3.Distance(clamp_tran.position, roll_father.position), 1);
		if (lerp >= 1)
		{
			clamp_tran.position = startuppoint;
			lerp = 0;
			step = 1;
		}
	}
	#endregion
	/// <summary>
	/// The trigger fires only once per on-period because switchontrigger guards it.
	/// </summary>
	public void SwitchEnter(GameObject switchobj)
	{
		currentswitchenter++;
		if (isorstart)
		{
			if (currentswitchenter > 0 && !switchontrigger)
			{
				SwitchEnterTrigger();
				switchontrigger = true;
			}
		}
		else
		{
			// Example: with switchcount 3, the third press turns the clamp on.
			if (currentswitchenter == switchcount && !switchontrigger)
			{
				SwitchEnterTrigger();
				switchontrigger = true;
			}
		}
	}
	/// <summary>
	/// Without isorstart, releasing any one switch while all were pressed turns the clamp off.
	/// </summary>
	public void SwitchExit(GameObject switchobj)
	{
		currentswitchenter--;
		if (onetime && switchontrigger)
			return;
		if (isorstart)
		{
			if (currentswitchenter == 0 && switchontrigger)
			{
				SwitchExitTrigger();
				switchontrigger = false;
			}
		}
		else
		{
			if (currentswitchenter != switchcount && switchontrigger)
			{
				SwitchExitTrigger();
				switchontrigger = false;
			}
		}
	}
	/// <summary>
	/// inswitch and outswitch are set only in switch mode, so auto clamps ignore switches.
	/// </summary>
	void SwitchEnterTrigger()
	{
		if (inswitch != null)
			inswitch();
	}
	void SwitchExitTrigger()
	{
		if (outswitch != null)
			outswitch();
	}
	/// <summary>
	/// Closes the clamp and raises the walls, then hands the catch to the current step handler
	/// after 0.3 s.
	/// </summary>
	IEnumerator InCatch()
	{
		clamp_anim.SetBool("open", false);
		wallleft.enabled = wallright.enabled = true;
		yield return new WaitForSeconds(0.3f);
		if (incatch != null)
			incatch();
	}
	/// <summary>
	/// Does nothing in step 1, so an idle clamp neither animates nor reacts.
	/// </summary>
	IEnumerator OutCatch()
	{
		if(step == 1)
			yield break;
		clamp_anim.SetBool("open", true);
		wallleft.enabled = wallright.enabled = false;
		yield return new WaitForSeconds(0.3f);
		if (outcatch != null)
			outcatch();
	}
	/// <summary>
	/// Keeps CheckObj off for 5 s.
	/// </summary>
	IEnumerator WaittimeCanCheck()
	{
		cancheck = false;
		yield return new WaitForSeconds(5f);
		cancheck = true;
	}
}

/// <summary>
/// Implemented by catchable objects: InClamp and OutClamp return whether the object accepts being
/// held or freed, and UpDateMoveDir receives the carry direction.
/// </summary>
public interface OrganClampInterface
{
	bool InClamp(GameObject clampobj, GameObject catchobj);
	bool OutClamp(GameObject clampobj, GameObject catchobj);
	void UpDateMoveDir(Vector3 dir);
	/// <summary>
	/// Filled with ClampOut while the object is held and set to null when it is freed.
	/// </summary>
	Action event_clampout { get; set; }
}

/// <summary>
/// Down aligns catches on x and releases at enddown; left and right align on y and wait for the
/// object to leave.
/// </summary>
public enum _ClampDir
{
	down,
	left,
	right
}
