/*
 * Moves the camera rig toward a follow target, clamped inside the left/right/down/up rectangle,
 * and resizes every child camera's orthographic size. GameManager delegates and events supply the
 * target, size, vertical limits, x offset and game-phase changes. Coroutines handle the opening
 * zoom, vertical-limit transitions, the move to the end animation, and the closing shake. Update
 * yields to these coroutines while isbegin or istopos is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	public float left;
	public float right;
	public float up;
	public float down;

	/// <summary>
	/// startsizecurve eases ToSize and ToPos, changecurve eases y in _ToPos, and deadx/deady are
	/// the offsets CloseCamera applies.
	/// </summary>
	public AnimationCurve startsizecurve;
	public AnimationCurve changecurve;
	public AnimationCurve deadx;
	public AnimationCurve deady;

	private Transform _camera;
	private Camera[] cameras;
	private Animator endanim;
	private Transform animcamera;
	private Transform followobj;
	private string followobjtag;
	/// <summary>
	/// A local-space x offset applied to the follow target before clamping.
	/// </summary>
	private float x_offset;

	public float speed;
	public float size;

	private Vector3 current_speed;
	private Vector3 movepos;
	private bool creatmode;
	private bool isbegin;
	private bool istopos;

	private void Awake() {
		// These are assignments rather than additions, so another CameraFollow that wakes later
		// would replace these handlers.
		GameManager.ChangeCameraFollow = ChangeFollowObj;
		GameManager.ChangeCameraSize = ChangeSize;
		GameManager.CameraMinYMaxY = ChangeMinYMaxY;
		GameManager.CameraXOffset = SetCameraXOffset;
		GameManager.event_win.Add(GameWin);
		GameManager.event_begin.Add(GameBeginEvent);
		GameManager.event_staranim.Add(GameEndAnim);
		GameManager.event_end.Add(GameEnd);

		endanim = GameObject.FindGameObjectWithTag("Animtion").GetComponent<Animator>();
		animcamera = endanim.transform.FindChild("Main Camera");
		_camera = transform;
		creatmode = false;
		cameras = GetComponentsInChildren<Camera>();
	}

	private void Start() {
		PlayerInterface player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
		player.event_begincreatwool.Add(ChangeCreatMode);
		player.event_endcreatwool.Add(OutCreatMode);
		// Starts 0.5 above the player.
		_camera.position = new Vector3(player.transform.position.x, player.transform.position.y + 0.5f, _camera.position.z);
	}

	private void Update() {
		if(istopos) return;

		if(followobj != null && !isbegin) {
			movepos= followobj.TransformPoint(new Vector3(x_offset,0,0));
			// Clamps the target into the bounds, e.g. a target x of 12 with right at 10 gives 10;
			// z stays the camera's own.
			movepos = new Vector3(Mathf.Clamp(movepos.x, left, right),Mathf.Clamp(movepos.y, down, up),_camera.position.z);
			if(!creatmode) {
				// The lerp factor is speed × deltaTime: at speed 5 and 60 fps, the camera closes
				// about 8% of the gap each frame.
				_camera.position = Vector3.Lerp(_camera.position, movepos, Time.deltaTime * speed);
			} else {
				_camera.position = Vector3.Lerp(_camera.position, movepos, Time.deltaTime * speed);
			}
		}
	}

	private void ChangeCreatMode() {
		creatmode = true;
	}

	private void OutCreatMode() {
		creatmode = false;
		// After creation mode, keeps the camera's current horizontal distance from the target as
		// the offset, unless the target is outside the x bounds, in which case the offset resets
		// to 0.
		if(followobj.position.x < left || followobj.position.x > right) {
			x_offset = 0;
		} else {
			x_offset = _camera.position.x - followobj.position.x;
		}
	}

	private void ChangeFollowObj(Transform followobj) {
		this.followobj = followobj;
		followobjtag = followobj.tag;
	}

	private void ChangeSize(float size, float speed) {
		if(cameras[0].orthographicSize != size) {
			this.size = size;
			// Starting and stopping by name lets a running ToSize be stopped before a new one
			// begins.
			StopCoroutine("ToSize");
			StartCoroutine("ToSize", speed);
		}
	}

	private void ChangeMinYMaxY(float min, float max, float speed) {
		if(up != min || max != down) {
			StopCoroutine("_ToPos");
			up = min;
			down = max;
			// istopos pauses Update while _ToPos eases y to the new limits.
			istopos = true;
			StartCoroutine("_ToPos", speed);
		}
	}

	private void SetCameraXOffset(float x_offset) {
		this.x_offset = x_offset;
	}

	private void GameBeginEvent() {
		isbegin = true;
		StartCoroutine(BeginToSize());
	}

	private void GameWin() {
		// With no target, Update and _ToPos stop moving the camera.
		followobj = null;
	}

	private void GameEnd() {
		endanim.enabled = false;
		StartCoroutine(CloseCamera());
	}

	private void GameEndAnim() {
		StartCoroutine(ToAnimCameraPos());
		endanim.enabled = true;
	}

	private IEnumerator CloseCamera() {
		Vector3 orginpos = _camera.position;
		float lerp = 0;
		while(lerp <= 1) {
			lerp+=0.025f;
			// t steps 0.025 per frame, about 40 frames of deadx/deady offset; then, after 1.5 s,
			// every camera is disabled.
			_camera.position = new Vector3(orginpos.x + deadx.Evaluate(lerp), orginpos.y + deady.Evaluate(lerp), _camera.position.z);
			yield return null;
		}
		yield return new WaitForSeconds(1.5f);
		int i = 0;
		while(i < cameras.Length) {
			cameras[i].enabled = false;
			i++;
		}
	}

	private IEnumerator ToSize(float speed) {
		float lerp = 0;
		float orginsize = cameras[0].orthographicSize;
		// Stops early once the first camera already has the target size; size is reset to 0
		// afterwards.
		while(lerp <= 1 && cameras[0].orthographicSize != size) {
			lerp+=speed;
			int i = 0;
			while(i < cameras.Length) {
				// speed is the per-frame step of t, so 0.02 takes about 50 frames.
				cameras[i].orthographicSize = Mathf.Lerp(orginsize, size, startsizecurve.Evaluate(lerp));
				i++;
			}
			yield return null;
		}
		size = 0;
	}

	private IEnumerator ToPos(Vector3 pos, float speed) {
		float lerp = 0;
		Vector3 orginpos = _camera.position;
		while(lerp <= 1) {
			lerp+=speed;
			int i = 0;
			while(i < cameras.Length) {
				_camera.position = Vector3.Lerp(orginpos, pos, startsizecurve.Evaluate(lerp));
				i++;
			}
			yield return null;
		}
	}

	private IEnumerator _ToPos(float speed) {
		float lerp = 0;
		float y = _camera.position.y;
		while(lerp <= 1) {
			if(followobj != null) {
				movepos= followobj.TransformPoint(new Vector3(x_offset,0,0));
				movepos = new Vector3(Mathf.Clamp(movepos.x, left, right),Mathf.Clamp(movepos.y, down, up),_camera.position.z);
				// y eases along changecurve from its starting value, while x keeps the normal
				// follow smoothing.
				float toy = Mathf.Lerp(y, movepos.y, changecurve.Evaluate(lerp));
				float tox = Mathf.Lerp(_camera.position.x, movepos.x, Time.deltaTime * this.speed);
				_camera.position = new Vector3(tox,toy,_camera.position.z);
			}
			lerp+=speed;

			yield return null;
		}
		istopos = false;
	}

	private IEnumerator ToAnimCameraPos()
    {
		float time = 0;
		float currenttime = 0;
		
		Vector3 orginpos = _camera.position; 
		float[] camerasize = new float[cameras.Length];
		for(int i = 0;i < cameras.Length;i++) {
			camerasize[i] = cameras[i].orthographicSize;
		}
		yield return new WaitForSeconds(0.2f);
		while (currenttime <= 1)
        {
			time += Time.deltaTime;
			// The move lasts 3.03 s.
			currenttime = time / 3.03f;
			_camera.position = Vector3.Lerp(orginpos, new Vector3(animcamera.position.x, animcamera.position.y, _camera.position.z), currenttime);
			
			for(int i = 0;i < cameras.Length;i++) {
				// The animation camera's z is used as the target orthographic size.
				cameras[i].orthographicSize = Mathf.Lerp(camerasize[i], animcamera.position.z, currenttime);
			}
			if(currenttime == 1) {
				_camera.position = animcamera.position;
				followobj = animcamera;
			}


            yield return null;
        }
    }

	/// <summary>
	/// After 1.7 s, zooms to 3.5 and moves to the clamped target, each over about 50 frames (step
	/// 0.02). After another 0.5 s, it hands control back to Update; a follow target must already be
	/// set.
	/// </summary>
	private IEnumerator BeginToSize() {
		yield return new WaitForSeconds(1.7f);
		size = 3.5f;
		StartCoroutine("ToSize" , 0.02f);

		movepos= followobj.TransformPoint(new Vector3(x_offset,0,0));
		movepos = new Vector3(Mathf.Clamp(movepos.x, left, right),Mathf.Clamp(movepos.y, down, up),_camera.position.z);
		StartCoroutine(ToPos(movepos,0.02f));

		yield return new WaitForSeconds(0.5f);
		isbegin = false;
	}

 	void OnDrawGizmos()
    {

        // Draws the clamp rectangle in the editor.
        Gizmos.color = Color.green;

        Vector2 tl = new Vector2(left, up);
        Vector2 br = new Vector2(right,down);
 
        Gizmos.DrawLine(tl, new Vector3(br.x, tl.y, 0));
        Gizmos.DrawLine(tl, new Vector3(tl.x, br.y, 0));
 
        Gizmos.DrawLine(new Vector3(br.x, tl.y, 0), br);
        Gizmos.DrawLine(new Vector3(tl.x, br.y, 0), br);

 
    }
}
