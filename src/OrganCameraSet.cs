/*
 * OrganCameraSet is a trigger area that changes the camera through GameManager's static methods
 * when something on mask 1024 overlaps it. The area is fixed in Awake from the object's position,
 * with width scaled by 0.2 on each side and height by 0.5. Update applies the settings chosen by
 * settype once on the first frame of overlap and re-arms when the area becomes empty, so each new
 * entry applies them again. Properties clamp values set through them, while the serialized fields
 * hold whatever was stored.
 */
using UnityEngine;


//可設定摄影机参数组件
public class OrganCameraSet : BaseOrginItem
{
    //--设定参数---
    [HideInInspector]
    [SerializeField]
    private _CameraSetType settype;
    [SerializeField]
    [HideInInspector]
    private int height;
    [SerializeField]
    [HideInInspector]
    private int width;
    [SerializeField]
    [HideInInspector]
    private float speed = 0.01f;
    [SerializeField]
    [HideInInspector]
    private float camerasize; 
    [HideInInspector]
    [SerializeField]
    private Transform followobj;
    [HideInInspector]
    [SerializeField]
    private float maxup;
    [HideInInspector]
    [SerializeField]
    private float maxdown;
    [SerializeField]
    [HideInInspector]
    private float xoffset;
   



    //--移动判定检查----
    private Vector3 leftup;
    private Vector3 rightdown;
    /// <summary>
    /// True while something overlaps, so settings are applied once per entry and not every frame.
    /// </summary>
    private bool isenter;
    //-----
    private GameManager gamemanager;


    #region//定义参数
    public _CameraSetType CameraSetType
    {
        get
        {
            return settype;
        }

        set
        {
            settype = value;
        }
    }

    public int Height
    {
        get
        {
            return height;
        }

        set
        {
            // Only writes through this property are clamped to 1..99999; a serialized value of 0
            // still gives a zero-height area.
            height = Mathf.Clamp(value, 1, 99999);
        }
    }

    public int Width
    {
        get
        {
            return width;
        }

        set
        {
            width = Mathf.Clamp(value, 1, 99999);
        }
    }

    public float CameraSize
    {
        get
        {
            return camerasize;
        }

        set
        {
            camerasize = Mathf.Clamp(value, 0.1f, 99999);
        }
    }

    public float Speed
    {
        get
        {
            return speed;
        }

        set
        {
            // Passed on to the size and up-down changes; the x offset change does not use it.
            speed = Mathf.Clamp(value, 0, 99999);
        }
    }

    public Transform FollowObj
    {
        get
        {
            return followobj;
        }

        set
        {
            followobj = value;
        }
    }

    public float MaxUp
    {
        get
        {
            return maxup;
        }

        set
        {
            maxup = value;
        }
    }

    public float MaxDown
    {
        get
        {
            return maxdown;
        }

        set
        {
            maxdown = value;
        }
    }

    public float XOffset
    {
        get
        {
            return xoffset;
        }

        set
        {
            xoffset = value;
        }
    }
    #endregion

    //-----------------------------------------------------------------------------------//
    //--程式---

    //计算判定范围
    private void Awake()
    {
        // At (0,0) with width 10 and height 4, the area runs from x -2 to 2 and y -2 to 2.
        leftup = new Vector3(transform.position.x - width * 0.2f, transform.position.y + height * 0.5f, 0);
        rightdown = new Vector3(transform.position.x + width * 0.2f, transform.position.y - height * 0.5f, 0);

        isenter = false;
    }


    //判定范围
    private void Update()
    {
        // The area is not recomputed, so moving the object after Awake leaves the check where it
        // started.
        Collider2D col = Physics2D.OverlapArea(leftup, rightdown, 1024);
        if (col != null)
        {
            if (!isenter)
            {
                isenter = true;    
                switch (settype)
                {
                    case _CameraSetType.size:
                        SetSize();
                        break;
                    case _CameraSetType.updown:
                        SetUpAndDown();
                        break;
                    case _CameraSetType.xoffset:
                        SetXoffset();
                        break;
                    case _CameraSetType.sizeandupdown:
                        SetSize();
                        SetUpAndDown();
                        break;
                    case _CameraSetType.sizeandxoffset:
                        SetSize();
                        SetXoffset();
                        break;
                    case _CameraSetType.size_xoffset_updown:
                        SetSize();
                        SetXoffset();
                        SetUpAndDown();
                        break;
                    case _CameraSetType.follow:
                        SetFollow();
                        break;
                    // SetAll applies size, up-down limits and follow target, but not the x offset.
                    case _CameraSetType.all:
                        SetAll();
                        break;
                }
            }
        }
        else
        {
            isenter = false;
        }
    }

    //设定镜头大小
    void SetSize()
    {
        GameManager.ChangeCameraSize(camerasize, speed);
    }

    //设定跟随物件
    void SetFollow()
    {
        GameManager.ChangeCameraFollow(followobj);
    }

    //设定上下限
    void SetUpAndDown()
    {
        GameManager.CameraMinYMaxY(maxup, maxdown, speed);
    }

    //设定X偏移值
    void SetXoffset()
    {
        GameManager.CameraXOffset(xoffset);
    }

    //以上全部进行
    void SetAll()
    {
        SetSize();
        SetUpAndDown();
        SetFollow();
    }

    //--
    private void OnDrawGizmos()
    {
        //--
        Gizmos.color = Color.blue;
        // Recomputed from the current position, so in the editor the drawn box follows the object
        // even though the runtime area was fixed in Awake.
        Vector3 leftup = new Vector3(transform.position.x - width * 0.2f, transform.position.y + height * 0.5f, 0);
        Vector3 rightdown = new Vector3(transform.position.x + width * 0.2f, transform.position.y - height * 0.5f, 0);

        Gizmos.DrawLine(leftup, new Vector3(rightdown.x, leftup.y, 0));
        Gizmos.DrawLine(leftup, new Vector3(leftup.x, rightdown.y, 0));

        Gizmos.DrawLine(new Vector3(rightdown.x, leftup.y, 0), rightdown);
        Gizmos.DrawLine(new Vector3(leftup.x, rightdown.y, 0),rightdown);
    }
    //--
}

/// <summary>
/// Selects which camera changes Update applies when the area is entered.
/// </summary>
public enum _CameraSetType
{
    size,
    updown,
    xoffset,
    sizeandupdown,
    sizeandxoffset,
    size_xoffset_updown,
    follow,
    all
}
