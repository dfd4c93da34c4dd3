/*
 * Collects the coin once when a Player-tagged collider enters the trigger, adds it to
 * GameManager.Lv_GetCoin and hides the object one second after the pickup animation starts; stop
 * and play events freeze and resume the animator.
 */
using UnityEngine;
using System.Collections;

public class OrganCoin : MonoBehaviour {

	private Animator anim;

	private bool iseat;

	void Awake ()
	{
		GameManager.event_play.Add (GamePlayEvent);
		GameManager.event_stop.Add (GameStopEvent);
		anim = GetComponent<Animator> ();
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.CompareTag ("Player") && !iseat) {
			// Set first so that a second trigger entry during the one-second pickup cannot count
			// the coin again.
			iseat = true;
			GameManager.Lv_GetCoin++;
			if (ApplicationManager.GameMusicOpen) {
				audio.Play ();
			}
			StartCoroutine (GetCoin ());
		}
	}

	IEnumerator GetCoin ()
	{
		anim.SetTrigger ("coinGet");

		yield return new WaitForSeconds (1);

		gameObject.SetActive (false);
	}

	void GameStopEvent ()
	{
		anim.speed = 0;
	}

	void GamePlayEvent ()
	{
		anim.speed = 1;
	}
}
