/*
 * A switchable rectangular wind zone: each frame while open it finds layer-9 colliders inside a
 * box centred on this object and hands each to the OrganWindWallInterface on its root, passing the
 * wind velocity. Accepted colliders and their root objects are kept in two parallel lists, and
 * those roots are released through OutToWindWall when they leave the box, when the zone closes, or
 * when the player puts down or throws wool. If a release is refused, Update or ResetWindWall
 * returns with the lists kept, so the release is retried later. Switch enter and exit counts flip
 * the open state, and game stop and play events pause Update and the child animators.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrganWindWall : BaseOrginItem, SwitchInterface {

	/// <summary>
	/// Number of switches currently entered; SwitchEnter raises it and SwitchExit lowers it.
	/// </summary>
	int currentswitchenter;
	/// <summary>
	/// True while the switch condition has flipped the wall, so the same condition never flips it
	/// twice in a row.
	/// </summary>
	bool switchontrigger;
	[SerializeField]
	[HideInInspector]
	Vector2 windsize;
	public Vector2 WindSize{get{return windsize;}set{windsize=value;}}
	[HideInInspector]
	[SerializeField]
	Vector2 windvelocity;
	public Vector2 WindVelocity{get{return windvelocity;}set{windvelocity=value;}}
	/// <summary>
	/// Switch count that must all be entered to flip the wall when isorstart is false.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	int switchcount;
	[HideInInspector]
	[SerializeField]
	bool onetime;
	public bool OneTime{get{return onetime;}set{onetime=value;}}
	/// <summary>
	/// When true, any single entered switch flips the wall; when false, all switchcount switches
	/// must be entered.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	bool isorstart;
	public bool IsOrStart{get{return isorstart;}set{isorstart=value;}}
	[SerializeField]
	[HideInInspector]
	bool isopen;
	public bool IsOpen{get{return isopen;}set{isopen=value;}}

	GameObject spriteobj;
	/// <summary>
	/// The corners are set only in Awake, so moving the object afterwards does not move the wind
	/// area.
	/// </summary>
	Vector2 leftup;
	Vector2 rightdown;
	/// <summary>
	/// Parallel to obj_parent: entry i of each list refers to the same captured piece.
	/// </summary>
	List<Collider2D> inwindobj;
	List<GameObject> obj_parent;
	bool stopgame;
	Animator[]anims;

	void Awake ()
	{
		GameManager.event_stop.Add(GameStopEvent);
		GameManager.event_play.Add (GameRePlayEvent);
		stopgame=false;
		anims=GetComponentsInChildren<Animator> ();
		spriteobj=transform.FindChild ("WindSprite").gameObject;
		// Example: position (0,0) and windsize (4,2) give leftup (-2,1) and rightdown (2,-1).
		leftup=new Vector2(transform.position.x-windsize.x*0.5f,transform.position.y+windsize.y*0.5f);
		rightdown=new Vector2(transform.position.x+windsize.x*0.5f,transform.position.y-windsize.y*0.5f);
		inwindobj=new List<Collider2D>();
		obj_parent=new List<GameObject>();
		spriteobj.SetActive (isopen);
	}

	void Start ()
	{
		// After this, the player's put-down and throw wool events run ResetWindWall.
		PlayerInterface pinter=GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
		pinter.event_putdownwool.Add (ResetWindWall);
		pinter.event_throwwool.Add (ResetWindWall);
	}

	void GameStopEvent ()
	{
		stopgame=true;
		for(int i=0;i<anims.Length;i++)
		{
			anims[i].speed=0;
		}
	}
	
	void GameRePlayEvent ()
	{
		stopgame=false;
		for(int i=0;i<anims.Length;i++)
		{
			anims[i].speed=1;
		}
	}

	void ResetWindWall ()
	{
		// Releases every tracked piece; if any one refuses OutToWindWall, the lists are kept so
		// the release is retried later. A piece the pool took back has no interface left and counts
		// as released.
		if(obj_parent.Count>0)
		{
			for(int i=0;i<obj_parent.Count;i++)
			{
				if(obj_parent[i]!=null)
				{
					// If the root has no interface, the null-conditional yields null and ?? true
					// counts it as released.
					bool success=obj_parent[i].transform.root.GetComponents<Component>().OfType<OrganWindWallInterface>().FirstOrDefault()?.OutToWindWall(gameObject)??true;
					if(!success)
					{
						return;
					}
				}
			}
		}
		inwindobj.Clear();
		obj_parent.Clear();
	}
	
	void Update ()
	{
		if(stopgame)
		{
			return;
		}
		if(isopen)
		{
			// The mask 1<<9 limits the search to layer 9.
			Collider2D[] colliders=Physics2D.OverlapAreaAll(leftup,rightdown,1<<9);
			if(colliders.Length>0)
			{
				// First capture: if any piece refuses, both lists are cleared and the whole set is
				// tried again next frame.
				if(inwindobj.Count==0)
				{
					for(int i=0;i<colliders.Length;i++)
					{
						// This call has no null check, so it expects every layer-9 root in the box
						// to implement the interface.
						bool success=colliders[i].transform.root.GetComponents<Component>().OfType<OrganWindWallInterface>().FirstOrDefault().InToWindWall(gameObject,colliders[i].gameObject,windvelocity);
						if(success)
						{
							inwindobj.Add(colliders[i]);
							obj_parent.Add(colliders[i].transform.root.gameObject);
						}
						else
						{
							inwindobj.Clear();
							obj_parent.Clear();
							return;
						}
					}
				}
				else
				{
					// Tracked colliders that are no longer inside the box.
					List<Collider2D> listout=inwindobj.Except(colliders).ToList();
					if(listout.Count>0)
					{
						for(int i=0;i<listout.Count;i++)
						{
							for(int j=0;j<inwindobj.Count;j++)
							{
								if(inwindobj[j]==listout[i])
								{
									bool success=obj_parent[j].GetComponents<Component>().OfType<OrganWindWallInterface>().FirstOrDefault()?.OutToWindWall(gameObject)??true;
									if(success)
									{
										// Both lists shrink at j, so they keep matching index for
										// index.
										obj_parent.RemoveAt(j);
										inwindobj.Remove(listout[i]);
									}
									else
									{
										// A refused release leaves that piece and the rest
										// tracked, so it is retried next frame.
										return;
									}
								}
							}
						}
						listout.Clear();
					}
					// Newly overlapping colliders; refused ones are not added, so they are offered
					// again next frame.
					List<Collider2D> listin=colliders.Except(inwindobj).ToList();
					if(listin.Count>0)
					{
						for(int i=0;i<listin.Count;i++)
						{
							bool success=listin[i].transform.root.GetComponents<Component>().OfType<OrganWindWallInterface>().FirstOrDefault().InToWindWall(gameObject,listin[i].gameObject,windvelocity);
							if(success)
							{
								inwindobj.Add(listin[i]);
								obj_parent.Add(listin[i].transform.root.gameObject);
							}
						}
					}
				}
			}
			else
			{
				// The box is empty: release every tracked piece, clearing only when none refuses.
				if(inwindobj.Count>0)
				{
					for(int i=0;i<inwindobj.Count;i++)
					{
						if(obj_parent[i]!=null)
						{
							bool success=obj_parent[i].transform.root.GetComponents<Component>().OfType<OrganWindWallInterface>().FirstOrDefault()?.OutToWindWall(gameObject)??true;
							if(!success )
							{
								return;
							}
						}
					}
					inwindobj.Clear();
					obj_parent.Clear();
				}
			}
		}
		else
		{
			// Zone closed: the same all-or-retry release as an empty box.
			if(inwindobj.Count>0)
			{
				for(int i=0;i<inwindobj.Count;i++)
				{
					if(obj_parent[i]!=null)
					{
						bool success=obj_parent[i].transform.root.GetComponents<Component>().OfType<OrganWindWallInterface>().FirstOrDefault()?.OutToWindWall(gameObject)??true;
						if(!success )
						{
							return;
						}
					}
				}
				inwindobj.Clear();
				obj_parent.Clear();
			}
		}
	}
	
	void OnDrawGizmos ()
	{
		if(!isopen)
		{
			return;
		}
		Gizmos.color=Color.blue;
		Gizmos.DrawLine(leftup,new Vector3(rightdown.x,leftup.y,0));
		Gizmos.DrawLine(leftup,new Vector3(leftup.x,rightdown.y,0));
		Gizmos.DrawLine(new Vector3(rightdown.x,leftup.y,0),rightdown);
		Gizmos.DrawLine(new Vector3(leftup.x,rightdown.y,0),rightdown);
	}

	//开关变化
	public void SwitchEnter (GameObject switchobj)
	{
		// Example with isorstart false and switchcount 3: only the third enter flips the wall.
		currentswitchenter++;
		if(isorstart)
		{
			if(currentswitchenter>0&&!switchontrigger)
			{
				SwitchTrigger();
				switchontrigger=true;
			}
		}
		else
		{
			if(currentswitchenter==switchcount&&!switchontrigger)
			{
				SwitchTrigger();
				switchontrigger=true;
			}
		}
	}
	
	public void SwitchExit (GameObject switchobj)
	{
		currentswitchenter--;
		// With onetime set, the wall stays flipped once triggered and exits are ignored.
		if(onetime&&switchontrigger)
		{
			return;
		}
		if(isorstart)
		{
			if(currentswitchenter==0&&switchontrigger)
			{
				SwitchTrigger();
				switchontrigger=false;
			}
		}
		else
		{
			// Dropping below switchcount switches flips the wall back.
			if(currentswitchenter!=switchcount&&switchontrigger)
			{
				SwitchTrigger();
				switchontrigger=false;
			}
		}
	}
	
	void SwitchTrigger ()
	{
		// A toggle, so a zone that starts open is closed by its switches.
		isopen=!isopen;
		spriteobj.SetActive (isopen);
	}
}

/// <summary>
/// Both methods return whether the piece accepted the capture or the release.
/// </summary>
public interface OrganWindWallInterface
{
	bool InToWindWall(GameObject windwall, GameObject inwindobj, Vector2 windvelocity);
	bool OutToWindWall(GameObject windwall);
}
