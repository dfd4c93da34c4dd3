/*
 * Keeps one lazily created pool of wool objects. InitializeWools pre-instantiates and hides them,
 * CreatWool takes one from the queue and places it, and DestoryWool starts the removal animation
 * through DestoryWoolAnim, passing _DestoryWool to reset and re-queue the wool. InitializeWools
 * must run before CreatWool. DestoryWoolsManager drops the instance so the next GetInit binds to
 * the current scene again.
 */
using UnityEngine;
using System.Collections;

public class WoolsManager {
    DestoryWoolAnim woolanim;
    Sprite woolnormalsprite;
    System.Collections.Generic.Queue<Wool> woolqueue;

    private WoolsManager()
    {
        // Needs a GameObject named "GameManager" carrying DestoryWoolAnim to exist when GetInit
        // first runs.
        woolanim = GameObject.Find("GameManager").GetComponent<DestoryWoolAnim>();
        woolnormalsprite = Resources.Load<Sprite>("Texture/Wolf_002/SplitHair");
    }

    static WoolsManager woolsmanager = null;
    public static WoolsManager GetInit()
    {
        if( woolsmanager == null)
        {
            woolsmanager = new WoolsManager();
        }
        return woolsmanager;
    }
    public static void DestoryWoolsManager()
    { woolsmanager = null; }


    public void InitializeWools(ref int maxcount)
    {
        // The pool holds maxcount plus five wools; for example, maxcount 10 gives 15. maxcount is
        // passed by ref but not changed here.
        woolqueue = new System.Collections.Generic.Queue<Wool>(maxcount+5);
        for (int i = 0; i < maxcount + 5; i++)
        {
            // Each wool is parked far off-screen and deactivated until CreatWool hands it out.
            GameObject wooltemp = (GameObject)MonoBehaviour.Instantiate( Resources.Load("OKPerfab/wool"), new Vector3(999, 999, 999), Quaternion.identity);
            wooltemp.GetComponentInChildren<SpriteRenderer>().color = GetLvColor();
            Wool woolreal = new Wool(wooltemp, Vector3.zero);
            woolqueue.Enqueue(woolreal);
            wooltemp.SetActive(false);
        }
    }

    public Wool CreatWool(Vector3 position)
    {
        // Queue.Dequeue throws InvalidOperationException when every pooled wool is in use.
        Wool wooltemp = woolqueue.Dequeue();
        wooltemp.woolobj.transform.position = position;
        wooltemp.woolobj.SetActive(true);
        return wooltemp;
    }
    public void _DestoryWool(Wool wool)
    {
        // The Rigidbody2D is removed only when a WoolControl is present.
        if(wool.woolobj.GetComponent<WoolControl>())
        {
            MonoBehaviour.Destroy(wool.woolobj.GetComponent<Rigidbody2D>());
            MonoBehaviour.Destroy(wool.woolobj.GetComponent<WoolControl>());
        }
        wool.ReadyDestoryAnim(false);
        wool.islock = false;
        wool.woolcollider.enabled = true;
        wool.SetTarget(false);
        wool.woolobj.transform.parent = null;
        wool.woolobj.transform.position = new Vector3(999, 999, 999);
        wool.woolobj.SetActive(false);
        // The reset wool goes to the back of the queue for reuse.
        woolqueue.Enqueue(wool);
        
    }

    public void DestoryWool(Wool wool)
    {
        // The collider is disabled at once so the wool stops colliding during the animation;
        // _DestoryWool enables it again.
        wool.woolcollider.enabled = false;
        woolanim.DestoryWool(wool, _DestoryWool);
    }


    Color GetLvColor()
    {
        // Tint picked by GameManager.bigLv. Levels 0, 1 and any unlisted value give white. The
        // other colours are written as 0–255 values divided by 255.
        switch(GameManager.bigLv)
        {
            case 0: case 1:
                return new Color(1, 1, 1);
            case 2:
                return new Color(164.0f / 255.0f, 161.0f / 255.0f, 255.0f / 255.0f);
            case 3:
                return new Color(255.0f / 255.0f, 241.0f / 255.0f, 182.0f / 255.0f);
            case 4:
                return new Color(229.0f / 255.0f, 240.0f / 255.0f, 1);
            case 5:
                return new Color(1, 236.0f / 255.0f, 219.0f / 255.0f);
            default:
                return new Color(1, 1, 1);
        }
    }

    
 
}
