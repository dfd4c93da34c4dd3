/*
 * OrganBoxWall blocks chosen movement directions, but only while the tagged Player is in
 * wool-creation mode, following the player's begin and end events. A left flag blocks movement to
 * the right, a right flag blocks movement to the left, and an up flag blocks downward movement.
 * Outside creation mode, CheckDir allows every direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrganBoxWall : MonoBehaviour
{
    //--
    public bool left;
    public bool right;
    public bool up;

    List<Vector2> lockdir;

    private bool creatmode;
    //--


    private void Awake()
    {
        lockdir = new List<Vector2>();
        if(left) lockdir.Add(Vector2.right);
        if(right) lockdir.Add(-Vector2.right);
        if(up) lockdir.Add(-Vector2.up);

        creatmode = false;
    }

    private void Start()
    {
        // Needs an object tagged Player with a PlayerInterface component when Start runs.
        PlayerInterface playerinterface = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInterface>();
        playerinterface.event_begincreatwool.Add(ChangeCreatMode);
        playerinterface.event_endcreatwool.Add(OutCreatMode);
    }

    public bool CheckDir(Vector2 dir)
    {
        // Lockdir is ignored outside creation mode.
        if (!creatmode) return true;

        for(int i=0; i<lockdir.Count; i++)
        {
            // Exact Vector2 equality, so only exact unit directions such as (1,0) match.
            if (dir == lockdir[i])
            {
                return false;
            }
        }
        return true;
    }

    //---

    void ChangeCreatMode()
    {
        creatmode = true;
    }

    void OutCreatMode()
    {
        creatmode = false;
    }
}
