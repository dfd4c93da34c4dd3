/*
 * OrganBackBox is a box that switches between open and closed when switch objects enter or leave
 * it, counting how many are inside. In or-mode any one switch toggles it; otherwise the count must
 * equal switchcount exactly, and onetime keeps the toggled state when switches leave. Each toggle
 * sets the animator bool and starts a coroutine that moves the top edge of a check area between
 * local y -0.3 and 0.3 in steps of 0.2 per frame. While the box is closing, any overlapping object
 * whose root has an OrganBackBoxInterface component is told it is being pressed. Game stop and
 * play events freeze and resume the animator.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class OrganBackBox : BaseOrginItem,SwitchInterface
{
    //--
    private Transform box_trans;
    private BoxCollider2D collider;
    /// <summary>
    /// Number of switches currently inside; raised by SwitchEnter and lowered by SwitchExit.
    /// </summary>
    private int currentswitchenter;

    /// <summary>
    /// True while the box is in its switch-toggled state, so repeated enters or exits do not toggle
    /// it twice.
    /// </summary>
    private bool switchontrigger;

    private Animator animator;
    private Vector3 leftup;
    private Vector3 rightdown;

    [SerializeField]
    [HideInInspector]
    private int switchcount;
    [SerializeField]
    [HideInInspector]
    private bool onetime;
    [SerializeField]
    [HideInInspector]
    private bool isorstart;
    [HideInInspector]
    [SerializeField]
    private bool isopen;


    /// <summary>
    /// True only while the closing coroutine runs, limiting the overlap checks in Update to that
    /// window.
    /// </summary>
    private bool cancheck;
    //--


    public bool OneTime
    {
        get
        {
            return onetime;
        }

        set
        {
            onetime = value;
        }
    }

    public bool IsOrStart
    {
        get
        {
            return isorstart;
        }

        set
        {
            isorstart = value;
        }
    }

    public bool IsOpen
    {
        get
        {
            return isopen;
        }

        set
        {
            isopen = value;
        }
    }

    private void Awake()
    {
        GameManager.event_stop.Add(GameStopEvent);
        GameManager.event_play.Add(GameRePlayEvent);

        box_trans = transform;
        collider = GetComponent<BoxCollider2D>();

        animator = GetComponent<Animator>();
        animator.SetBool("constopen", isopen);
        collider.enabled = !isopen;
        currentswitchenter = 0;

        cancheck = false;

        // Starting values match the resting state: closed means full height with the top at 0.3,
        // open means no height with the top at -0.3.
        lerptime = !isopen ? 1 : 0;
        collider_y = !isopen ? 0.3f : -0.3f;
    }

    private void GameStopEvent()
    {
        animator.speed = 0;
    }

    private void GameRePlayEvent()
    {
        animator.speed = 1;
    }

    private void Update()
    {
        if(cancheck)
        {
            leftup = box_trans.TransformPoint(new Vector3(-0.45f, collider_y, 0));
            rightdown = box_trans.TransformPoint(new Vector3(0.45f, -0.3f, 0));

            // Mask 1024 is checked first; mask 512 is checked only if nothing on 1024 overlaps, so
            // at most one object is pressed per frame.
            Collider2D col = Physics2D.OverlapArea(new Vector2(leftup.x, leftup.y), new Vector2(rightdown.x, rightdown.y), 1024);
            if (col != null)
            {
                // The interface is looked for on the root object, so a child collider still
                // reaches the handler on its top-level parent.
                OrganBackBoxInterface backbox = col.transform.root.GetComponents<Component>().OfType<OrganBackBoxInterface>().FirstOrDefault();
                if (backbox != null)
                {
                    backbox.BackBoxPressure(gameObject, col.gameObject);
                }
            }
            else
            {
                col = Physics2D.OverlapArea(new Vector2(leftup.x, leftup.y), new Vector2(rightdown.x, rightdown.y), 512);
                if (col != null)
                {
                    OrganBackBoxInterface backbox = col.transform.root.GetComponents<Component>().OfType<OrganBackBoxInterface>().FirstOrDefault();
                    if (backbox != null)
                    {
                        backbox.BackBoxPressure(gameObject, col.gameObject);
                    }
                }
            }
        }
       
    }

    private void OnDrawGizmos()
    {
        // The check area is drawn only while closed, with its top at the current collider_y.
        if (!isopen)
        {
            //--
            Gizmos.color = Color.blue;

            Vector3 tempv3_leftup = transform.TransformPoint(new Vector3(-0.45f, collider_y, 0));
            Vector3 tempv3_rightdown = transform.TransformPoint(new Vector3(0.45f, -0.3f, 0));

            Gizmos.DrawLine(tempv3_leftup, new Vector3(tempv3_rightdown.x, tempv3_leftup.y, 0));
            Gizmos.DrawLine(tempv3_leftup, new Vector3(tempv3_leftup.x, tempv3_rightdown.y, 0));

            Gizmos.DrawLine(new Vector3(tempv3_rightdown.x, tempv3_leftup.y, 0), tempv3_rightdown);
            Gizmos.DrawLine(new Vector3(tempv3_leftup.x, tempv3_rightdown.y, 0), tempv3_rightdown);
        }

        //--
        
    }


    //觸發範圍內
    public void SwitchEnter(GameObject switchobj)
    {
        currentswitchenter++;
        if (isorstart)
        {
            if (currentswitchenter > 0 && !switchontrigger)
            {
                SwitchTrigger();
                switchontrigger = true;
            }
        }
        else
        {
            // With switchcount 2, the first switch leaves the count at 1 and nothing happens; the
            // second makes it 2 and toggles the box.
            if (currentswitchenter == switchcount && !switchontrigger)
            {
                SwitchTrigger();
                switchontrigger = true;
            }
        }
    }

    //離開範圍內
    public void SwitchExit(GameObject switchobj)
    {
            currentswitchenter--;
            // The count is still lowered before this return, so later enters keep an accurate
            // total.
            if (onetime && switchontrigger)
            {
                return;
            }

            if (isorstart)
            {
                if (currentswitchenter == 0 && switchontrigger)
                {
                    SwitchTrigger();
                    switchontrigger = false;
                }
            }
            else
            {
                // With switchcount 2 and both switches inside, one leaving makes the count 1,
                // which toggles the box back.
                if (currentswitchenter != switchcount && switchontrigger)
                {
                    SwitchTrigger();
                    switchontrigger = false;
                }
            }
        
    }

    //--

    private void SwitchTrigger()
    {
        isopen = !isopen;
        animator.SetBool("constopen", isopen);

        //--
        StopAllCoroutines();
        

        if (isopen)
        {
            StartCoroutine(WaittimeCloseCollider());
        }
        else
        {
            StartCoroutine(WaittimeOpenCollider());

        }
    }

    /// <summary>
    /// lerptime runs from 0 (open) to 1 (closed); collider_y is the top edge of the check area,
    /// lerped from -0.3 to 0.3 by it.
    /// </summary>
    private float lerptime;
    private float collider_y;

    private IEnumerator WaittimeOpenCollider()
    {
        cancheck = true;
        while (lerptime < 1)
        {
            lerptime += 0.2f;
            lerptime = Mathf.Clamp01(lerptime);
            collider_y = Mathf.Lerp(-0.3f, 0.3f, lerptime);
            yield return null;
        }
        cancheck = false;
        // The collider is turned on only if the box is still closed when the animation ends.
        if(!isopen)
        collider.enabled = !isopen;
    }

    private IEnumerator WaittimeCloseCollider()
    {
        while (lerptime > 0)
        {
            lerptime -= 0.2f;
            lerptime = Mathf.Clamp01(lerptime);
            collider_y = Mathf.Lerp(-0.3f, 0.3f, lerptime);
            yield return null;
        }
        cancheck = false;
        // The collider is turned off only once the opening animation is done.
        if(isopen)
        collider.enabled = !isopen;
    }
}

/// <summary>
/// Implemented by objects that react to a closing box; receives the box and the overlapping
/// collider's object.
/// </summary>
public interface OrganBackBoxInterface
{
    void BackBoxPressure(GameObject backboxobj, GameObject pressureobj);
}
