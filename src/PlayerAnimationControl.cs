/*
 * Drives the player's Animator and wool sprites from player and game events, with each handler
 * setting one Animator bool or trigger or adjusting sprites. A counter hides one sleep-wool sprite
 * per created wool and shows it again when a wool is removed. Death scatters the wool rigidbodies,
 * game begin runs a timed intro, stop and play set the animator speed, and Awake tints the wool
 * for the current level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAnimationControl : MonoBehaviour {
	
	public Animator animator;
	public SpriteRenderer[] playerwools;
	public PlayerInterface playerinterface;
	public List<SpriteRenderer> sleepwools;
	public GameObject wolf_hair;
	public Rigidbody2D[] wools;
	public GameObject startfx;
	/// <summary>
	/// Index of the last hidden sleepwools entry; -1 means none are hidden.
	/// </summary>
	int creatwoolcount;

	void Awake ()
	{
		creatwoolcount=-1;
		GameManager.event_stop.Add (GameStopEvent);
		GameManager.event_play.Add (GamePlayEvent);
		GameManager.event_begin.Add (GameBeginEvent);
		ChangeWoolsColor(GetLvColor());
	}

	void Start ()
	{
		playerinterface.event_beginsleep.Add (BeginSleep);
		playerinterface.event_endsleep.Add (EndSleep);
		playerinterface.event_beginmove.Add (Move);
		playerinterface.event_endmove.Add (NotMove);
		playerinterface.event_inclamp.Add (InToClamp);
		// Entering a clamp also ends sleep, walking and wool mode.
		playerinterface.event_inclamp.Add (EndSleep);
		playerinterface.event_inclamp.Add (NotMove);
		playerinterface.event_inclamp.Add(OutCreatWoolMode);
		playerinterface.event_outclamp.Add (OutToClamp);
		playerinterface.event_begincreatwool.Add (InCreatWoolMode);
		playerinterface.event_endcreatwool.Add (OutCreatWoolMode);
		playerinterface.event_creatonewool.Add (CreatOneWool);
		playerinterface.event_removeonewool.Add (RemoveOneWool);
		playerinterface.event_removeallwool.Add (RemoveAllWool);
		playerinterface.event_dead.Add (BeDead);
		playerinterface.event_beginfly.Add(OutToClamp);
		playerinterface.event_beginfly.Add(NotMove);
		playerinterface.event_beginfly.Add(EndSleep);
		playerinterface.event_anim.Add (Move);
	}

	void BeginSleep ()
	{
		animator.SetBool("isSleep",true);
	}

	void EndSleep ()
	{
		animator.SetBool("isSleep",false);
	}
	
	void Move ()
	{
		animator.SetBool ("isWalk", true);
	}
	
	void NotMove ()
	{
		animator.SetBool ("isWalk", false);
	}
	
	void InToClamp ()
	{
		animator.SetBool ("isClamp", true);
	}
	
	void OutToClamp ()
	{
		animator.SetBool ("isClamp", false);
	}
	
	void InCreatWoolMode ()
	{
		animator.SetBool("isSpline",true);
	}

	void OutCreatWoolMode ()
	{
		animator.SetBool("isSpline",false);
	}

	void CreatOneWool (Vector2 dir)
	{
		animator.SetTrigger("isSplining");
		creatwoolcount++;
		// Index 2 also hides entry 9: the third wool (count -1 to 0, 1, 2) hides entries 2 and 9.
		if(creatwoolcount==2)
		{
			sleepwools[9].enabled=false;
		}
		sleepwools[creatwoolcount].enabled=false;
	}

	void RemoveOneWool ()
	{
		// Guard so removing a wool with none created leaves the counter at -1.
		if(creatwoolcount>-1)
		{
			sleepwools[creatwoolcount].enabled=true;
			if(creatwoolcount==2)
			{
				sleepwools[9].enabled=true;
			}
			creatwoolcount--;
		}
	}

	void RemoveAllWool ()
	{
		creatwoolcount=-1;
		for(int i=0;i<sleepwools.Count;i++)
		{
			sleepwools[i].enabled=true;
		}
	}

	void BeDead ()
	{
		wolf_hair.SetActive (true);
		for(int i=0;i<sleepwools.Count;i++)
		{
			sleepwools[i].enabled=false;
		}
		for(int i=0;i<wools.Length;i++)
		{
			wools[i].isKinematic=false;
			// The upward push is 350 to 399, since the integer Random.Range excludes its maximum.
			wools[i].AddForce(new Vector2(Random.Range(120,-120),Random.Range(350,400)));
		}
		StartCoroutine (DeadCountTime ());
		animator.SetTrigger("Dead");
	}

	IEnumerator DeadCountTime ()
	{
		yield return new WaitForSeconds(3f);
		wolf_hair.SetActive(false);
	}

	/// <summary>
	/// Intro timeline: effect and Start trigger at 0.7 s, sleep wools shown at 1.3 s, effect
	/// destroyed at 2.25 s.
	/// </summary>
	IEnumerator BeginAnim ()
	{
		yield return new WaitForSeconds(0.7f);
		startfx.SetActive (true);
		animator.SetTrigger("Start");
		yield return new WaitForSeconds(0.6f);
		for(int i=0;i<sleepwools.Count;i++)
		{
			sleepwools[i].enabled=true;
		}
		yield return new WaitForSeconds(0.95f);
		startfx.SetActive(false);
		Destroy(startfx);
	}

	void GameStopEvent ()
	{
		animator.speed=0;
	}

	void GamePlayEvent ()
	{
		animator.speed=1;
	}

	void GameBeginEvent ()
	{
		StartCoroutine (BeginAnim ());
	}

	Color GetLvColor ()
	{
		// Levels 0 and 1 and any unlisted level give white.
		switch(GameManager.bigLv)
		{
		case 0:
		case 1:
			return new Color(255f/255f,255f/255f,255f/255f);
		case 2:
			// Channels are byte values scaled to 0 to 1, for example 164/255 is about 0.643.
			return new Color(164f/255f,161f/255f,255f/255f);
		case 3:
			return new Color(255f/255f,241f/255f,182f/255f);
		case 4:
			return new Color(229f/255f,240f/255f,255f/255f);
		case 5:
			return new Color(255f/255f,236f/255f,219f/255f);
		}
		return new Color(255f/255f,255f/255f,255f/255f);
	}

	void ChangeWoolsColor (Color color)
	{
		for(int i=0;i<playerwools.Length;i++)
		{
			playerwools[i].color=color;
		}

	}
}
