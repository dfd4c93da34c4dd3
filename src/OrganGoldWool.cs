/*
 * Collects a golden wool when a Player-tagged collider in the trigger comes within 0.43 units of
 * it horizontally. The visible hair is swapped for a flying copy, and after half a second that
 * copy flies along two curves to the UI point in GameManager.goldwoolpos. Then num is added to
 * GameManager.Current_GoldWool and the object is hidden.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class OrganGoldWool : MonoBehaviour {

	private Animator anim;

	private bool iseat;

	public GameObject effect;

	public GameObject GlodenHair;
	public GameObject GlodenFlyToUI;
	public AnimationCurve curve_x;
	public AnimationCurve curve_y;

	[SerializeField] [HideInInspector] private int num;

	public int Num {
		get {
			return num;
		}
		set {
			num = value;
		}
	}

	void Awake ()
	{
		GameManager.event_play.Add (GamePlayEvent);
		GameManager.event_stop.Add (GameStopEvent);

		anim = GetComponentInChildren<Animator> ();
	}
	
	void OnTriggerStay2D (Collider2D other)
	{
		// Stay rather than Enter retries the horizontal check every physics step while the player
		// is inside. iseat is set as soon as the coroutine starts, which blocks repeats.
		if (other.CompareTag ("Player") && !iseat) {
			if (Mathf.Abs (other.transform.position.x - transform.position.x) < 0.43f) {
				if (ApplicationManager.GameMusicOpen) {
					audio.Play ();
				}
				StartCoroutine (DestoryAnim ());
			}
		}
	}

	IEnumerator DestoryAnim ()
	{
		iseat = true;
		GlodenFlyToUI.SetActive (true);
		GlodenHair.SetActive (false);
		effect.SetActive (true);

		yield return new WaitForSeconds (0.5f);

		float lerp = 0;
		Vector3 orginpos = GlodenFlyToUI.transform.position;
		while (lerp <= 1) {
			lerp += 0.05f;
			// The target is recomputed from its screen position on each of the roughly 20 steps,
			// so it follows the UI point as the camera moves. x and y are eased by separate
			// curves.
			Vector3 topos = Camera.main.ScreenToWorldPoint (GameManager.goldwoolpos);
			float x = Mathf.Lerp (orginpos.x, topos.x, curve_x.Evaluate (lerp));
			float y = Mathf.Lerp (orginpos.y, topos.y, curve_y.Evaluate (lerp));
			GlodenFlyToUI.transform.position = new Vector3 (x, y, GlodenFlyToUI.transform.position.z);
			yield return null;
		}
		GameManager.Current_GoldWool += num;
		yield return new WaitForSeconds (0.2f);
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
