/*
 * Drives a ghost that appears beyond the screen edge after a random wait and drifts toward a point
 * just above the player while bobbing. Which side of the player it is on and the sign of the
 * player's localScale.x decide whether it fades in and follows or fades out in place. Coming
 * within about half a unit of that point fades it out fully and schedules a new appearance. Stop
 * and play events pause Update, while end and star-animation events cancel everything and fade it
 * out with no return.
 */
using System;
using UnityEngine;
using System.Collections;

public class OrganGhostSleep : MonoBehaviour
{
	public SpriteRenderer ghostsleep;
	public SpriteRenderer ghostfire1;
	public SpriteRenderer ghostfire2;
	public float ghostsleepA;
	public float ghostfire1A;
	public float ghostfire2A;

	public Transform ghostsleepchild;
	public AnimationCurve flyY;
	public float speedY;//速度
	public float moveScaleY = 1;//Y方向上的移动系数

	private Vector3 rootPosition;
	private Vector3 newPosition;
	
	private float nowTimeY;
	private float nowPresentY;

	private Transform player_tran;
	private Transform camera_tran;
	private Transform ghostsleep_tran;

	private bool isborn;//进入玩家范围内
	private bool stopgame;

	private float lerp;

	private float offset=1;

	void Awake ()
	{
		GameManager.event_stop.Add (StopGame);
		GameManager.event_play.Add (RestarGame);
		GameManager.event_end.Add (EndGame);
		GameManager.event_staranim.Add(EndGame);

		ghostsleep_tran = transform;

		// The child's starting local position is the base to which the bobbing offset is added.
		rootPosition = ghostsleepchild.localPosition;

		isborn = false;
		stopgame = false;
	}

	void Start ()
	{
		// The ghost follows this Wolf_2D child transform, not the Player root.
		player_tran = GameObject.Find ("Player").transform.FindChild ("Wolf_2D").transform;
		camera_tran = Camera.main.transform;
		// The alphas set on the sprites here become the full-visibility targets for every fade,
		// replacing the values in the public fields.
		ghostsleepA = ghostsleep.color.a;
		ghostfire1A = ghostfire1.color.a;
		ghostfire2A = ghostfire2.color.a;
		StartCoroutine(WaitToBorn());
	}

	void Update ()
	{
		if (isborn && !stopgame) {
			//看向玩家
			if ((ghostsleep_tran.position.x <= player_tran.position.x && player_tran.localScale.x == -1)||
				(ghostsleep_tran.position.x >= player_tran.position.x && player_tran.localScale.x == 1)) {
				// The check passes when localScale.x is -1 and the ghost is at or left of the
				// player, or localScale.x is 1 and it is at or right of the player. lerp rises at
				// one unit per second, so the alphas reach their captured values in one second.
				lerp += Time.deltaTime;
				lerp = Mathf.Clamp01 (lerp);
				ghostsleep.color = new Color (ghostsleep.color.r, ghostsleep.color.g, ghostsleep.color.b, Mathf.Lerp (0, ghostsleepA, lerp));
				ghostfire1.color = new Color (ghostfire1.color.r, ghostfire1.color.g, ghostfire1.color.b, Mathf.Lerp (0, ghostfire1A, lerp));
				ghostfire2.color = new Color (ghostfire2.color.r, ghostfire2.color.g, ghostfire2.color.b, Mathf.Lerp (0, ghostfire2A, lerp));
				// Mirrors the ghost on x so that it faces the player.
				ghostsleep_tran.localScale = new Vector3 (-Mathf.Sign (player_tran.position.x - ghostsleep_tran.position.x), 1, 1);
				// Each frame covers 0.2 × deltaTime of the remaining distance to the point 0.5
				// above the player, so the ghost slows as it nears that point.
				ghostsleep_tran.position = Vector3.Lerp (ghostsleep_tran.position, new Vector3 (player_tran.position.x, player_tran.position.y + 0.5f, player_tran.position.z), Time.deltaTime * 0.2f);	
				// The phase advances 1/speedY radians per second, and the sine is mapped into
				// [0,1] to sample flyY. The result is scaled by moveScaleY and raised 2 above the
				// root y, with x fixed at 0.
				nowTimeY += Time.deltaTime / speedY;
				nowPresentY = (Mathf.Sin (nowTimeY) + 1.0F) / 2.0F;		//幅度控制在0--2之间，再除以2，控制在0和1之间
				ghostsleepchild.localPosition = new Vector3 (0, rootPosition.y + flyY.Evaluate (nowPresentY) * moveScaleY + 2, rootPosition.z);
			}else {//淡隐
				// The other case runs lerp back down at the same rate, so the ghost fades out over
				// one second without moving.
				lerp -= Time.deltaTime;
				lerp = Mathf.Clamp01 (lerp);
				ghostsleep.color = new Color (ghostsleep.color.r, ghostsleep.color.g, ghostsleep.color.b, Mathf.Lerp (0, ghostsleepA, lerp));
				ghostfire1.color = new Color (ghostfire1.color.r, ghostfire1.color.g, ghostfire1.color.b, Mathf.Lerp (0, ghostfire1A, lerp));
				ghostfire2.color = new Color (ghostfire2.color.r, ghostfire2.color.g, ghostfire2.color.b, Mathf.Lerp (0, ghostfire2A, lerp));
			}
			// Counts as close when the ghost is within 0.5 horizontally and its y lies between the
			// player's y and one unit above it.
			if (Mathf.Abs(ghostsleep_tran.position.x - player_tran.position.x)< 0.5f) {
				if (Mathf.Abs(ghostsleep_tran.position.y - player_tran.position.y-0.5f)<=0.5f) {
					StartCoroutine (ToStealth (false));
				}
			} 	
		}
	}

	//淡隐
	IEnumerator ToStealth(bool isend)
	{
		// Clearing isborn first stops Update from starting this fade again on later frames. Each
		// frame moves the current alpha toward 0 by a growing fraction, reaching 0 after about 50
		// frames.
		isborn = false;
		float lerp = 0;
		while (lerp <= 1) {
			lerp += 0.02f;
			ghostsleep.color = new Color (ghostsleep.color.r, ghostsleep.color.g, ghostsleep.color.b, Mathf.Lerp (ghostsleep.color.a, 0, lerp));
			ghostfire1.color = new Color (ghostfire1.color.r, ghostfire1.color.g, ghostfire1.color.b, Mathf.Lerp (ghostfire1.color.a, 0, lerp));
			ghostfire2.color = new Color (ghostfire2.color.r, ghostfire2.color.g, ghostfire2.color.b, Mathf.Lerp (ghostfire2.color.a, 0, lerp));
			yield return null;
		}
		// With isend true the ghost stays hidden; otherwise another appearance is scheduled.
		if (!isend) {
			StartCoroutine(WaitToBorn());
		}
	}

	//渐显
	IEnumerator ToAppear()
	{
		// Raises the alphas from 0 to the captured values in steps of 0.05, about 20 frames,
		// separately from Update's own lerp.
		float lerp = 0;
		while (lerp <= 1) {
			lerp += 0.05f;
			ghostsleep.color = new Color (ghostsleep.color.r, ghostsleep.color.g, ghostsleep.color.b, Mathf.Lerp (0, ghostsleepA, lerp));
			ghostfire1.color = new Color (ghostfire1.color.r, ghostfire1.color.g, ghostfire1.color.b, Mathf.Lerp (0, ghostfire1A, lerp));
			ghostfire2.color = new Color (ghostfire2.color.r, ghostfire2.color.g, ghostfire2.color.b, Mathf.Lerp (0, ghostfire2A, lerp));
			yield return null;
		}
	}

	IEnumerator WaitToBorn()
	{
		// With int arguments Random.Range excludes the upper bound, so the wait is 1, 2, 3 or 4
		// seconds.
		yield return new WaitForSeconds (UnityEngine.Random.Range (1, 5));
		Born ();
		StartCoroutine(ToAppear());
		// isborn is set after Born moves the ghost, so following starts from the new spawn point.
		isborn = true;
		yield return null;
	}

	private void Born ()
	{
		Vector3 screen = Vector3.zero;
		// With localScale.x 1 the ghost spawns one unit past the right screen edge, otherwise one
		// unit past the left. Its height is random within the top 40 percent of the screen, and
		// the player's z is passed as the depth argument.
		if (player_tran.localScale.x==1) {
			Vector2 screenfromright= new Vector2 (Screen.width,UnityEngine.Random.Range(Screen.height*0.6f,Screen.height));
			screen = Camera.main.ScreenToWorldPoint (new Vector3 (screenfromright.x, screenfromright.y, player_tran.position.z));
			screen = new Vector3 (screen.x+1,screen.y,screen.z);
		} else {
			Vector2 screenfromleft= new Vector2 (0,UnityEngine.Random.Range(Screen.height*0.6f,Screen.height));
			screen = Camera.main.ScreenToWorldPoint (new Vector3 (screenfromleft.x, screenfromleft.y, player_tran.position.z));
			screen = new Vector3 (screen.x-1,screen.y,screen.z);
		}
		ghostsleep_tran.position = screen;
	}

	IEnumerator OffsetRandom ()
	{
		// Every four seconds while isborn holds, picks an integer offset from -5 to 4, replacing 0
		// with 1.
		while (isborn) {
			yield return new WaitForSeconds (4);
			offset = UnityEngine.Random.Range (-5, 5);
			if (offset == 0) {
				offset = 1;
			}
		}
	}

	private void StopGame ()
	{
		stopgame = true;
	}

	private void RestarGame ()
	{
		stopgame = false;
	}

	// 通关的时候女鬼表面淡隐
	void EndGame ()
	{
		// Cancels any pending respawn or fade before a final fade that schedules no return.
		StopAllCoroutines ();
		StartCoroutine (ToStealth (true));
	}
}
