/*
 * Plays the player's sound effects as one-shot clips. Awake points single-delegate audio hooks on
 * the player interface at the clip methods, while the moving and end-animation event lists are
 * joined in Start. Footsteps are throttled by a countdown, and coroutines delay the transformation
 * sound and keep footsteps going after the win.
 */
using UnityEngine;
using System.Collections;

public class PlayerAudioControl : MonoBehaviour {
	
	public PlayerInterface playerinterface;
	public AudioSource playersource;
	public AudioClip creatwool;
	public AudioClip removewool;
	public AudioClip movetowool;
	public AudioClip putdownwool;
	public AudioClip throwwool;
	public AudioClip downdead;
	public AudioClip laserdead;
	public AudioClip doorboxspikesdead;
	public AudioClip toground;
	public AudioClip moving;
	public AudioClip transformation;
	float movingtimecount;

	void Awake ()
	{
		// Plain assignment, so each hook holds only this handler and replaces any earlier one.
		playerinterface.audio_event_creatwool=CreatWool;
		playerinterface.audio_event_removewool=RemoveWool;
		playerinterface.audio_event_movetowool=MoveToWool;
		playerinterface.audio_event_putdownwool=PutDownWool;
		playerinterface.audio_event_throwwool=ThrowWool;
		playerinterface.audio_event_downdead=DownDead;
		playerinterface.audio_event_organ_doorboxspikesdead=DoorBoxSpikesDead;
		playerinterface.audio_event_organ_laserdead=LaserDead;
		playerinterface.audio_event_toground=TOGround;
		GameManager.event_begin.Add (PlayerInTransformation);
		movingtimecount=0;
	}

	void Start ()
	{
		playerinterface.event_moving.Add (Moving);
		playerinterface.event_anim.Add (WinEnd);
	}

	void CreatWool ()
	{
		playersource.PlayOneShot (creatwool);
	}

	void RemoveWool ()
	{
		playersource.PlayOneShot (removewool);
	}

	void MoveToWool ()
	{
		playersource.PlayOneShot (movetowool);
	}

	void PutDownWool ()
	{
		playersource.PlayOneShot (putdownwool);
	}

	void ThrowWool ()
	{
		playersource.PlayOneShot (throwwool);
	}

	void DownDead ()
	{
		playersource.PlayOneShot (downdead);
	}

	void LaserDead ()
	{
		playersource.PlayOneShot (laserdead);
	}

	void DoorBoxSpikesDead ()
	{
		playersource.PlayOneShot (doorboxspikesdead);
	}

	void TOGround ()
	{
		playersource.PlayOneShot (toground);
	}

	void Moving ()
	{
		// Countdown throttle: the first call plays at once because the counter starts at 0, and
		// then at 60 fps a step sound plays about every 21 frames.
		movingtimecount=movingtimecount-Time.deltaTime;
		if(movingtimecount<=0)
		{
			movingtimecount=0.35f;
			playersource.PlayOneShot (moving);
		}
	}

	void PlayerInTransformation ()
	{
		// Started by name, so it can also be stopped by name.
		StartCoroutine ("TransformationAudio");
	}
	
	IEnumerator TransformationAudio ()
	{
		yield return new WaitForSeconds(0.7f);
		playersource.PlayOneShot (transformation);
	}

	void WinEnd ()
	{
		StartCoroutine ("WinEndAudio");
	}

	IEnumerator WinEndAudio ()
	{
		// Calls Moving every frame for as long as this object exists, so footsteps keep sounding
		// at the throttled rate.
		while(gameObject!=null)
		{
			Moving ();
			yield return null;
		}
	}
}
