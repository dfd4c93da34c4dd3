/*
 * LoadingScene loads the scene named in the static loadinglv in the background, keeping it hidden
 * until a frame-based counter reaches 100 and a close animation has played. BaseOrginItem only
 * holds a movement step and a position for the organ components that derive from it.
 * HelpTrigger_In_lv0_5 registers with one of two GameManager events in Awake and grows its
 * transform from zero to a quarter scale when that event's value meets its condition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScene : MonoBehaviour
{
    //---------------------------------------
    public Animator loadinganim;
    /// <summary>
    /// Kept as a field so the coroutine can switch activation back on after the animations finish.
    /// </summary>
    private AsyncOperation async;
   /// <summary>
   /// Counted up by one per frame after loading, so the display phase always lasts about 100 frames
   /// whatever the load time.
   /// </summary>
   private float progress;
    /// <summary>
    /// Set by the caller before this scene starts, since Start reads it at once.
    /// </summary>
    public static string loadinglv = "";
    //---------------------------------------

    //初始化
    private void Awake()
    {
    }

    //开始调用
    private void Start()
    {
       StartCoroutine(LoadScene());
    }

    //每次离开删除
    private void OnDestroy()
    {
       // Cleared so a later load cannot reuse a stale scene name.
       loadinglv = "";
    }

    //协程:读取场景
    IEnumerator LoadScene()
    {
        //演出动画出现
        loadinganim.SetTrigger("open");

        //等待0.5秒
        yield return new WaitForSeconds(0.5f);

        //开始读取场景
        async = Application.LoadLevelAsync(loadinglv);
        //加载场所完成前暂时停止
        async.allowSceneActivation = false;

        //加载场景过度
        while(async.progress < 0.9f)
        {
            // While allowSceneActivation is false, Unity's progress stops at 0.9, so waiting for
            // 1.0 here would never end.
            yield return null;
        }

        //设定加载预定值
        int toprogress = 100;

        //实际载入显示
        while (progress < toprogress)
        {
            progress++;
            yield return null;
        }

        //实际删除多余的资料
        System.GC.Collect();
        // Unused assets are released before the new scene is activated, while the close animation
        // still covers the switch.
        Resources.UnloadUnusedAssets();

        //播放关闭动画
        loadinganim.SetTrigger("close");

        //等待1秒
        yield return new WaitForSeconds(1f);

        //载入完成
        async.allowSceneActivation = true;

    }


}







//被所有组件继承
public class BaseOrginItem : MonoBehaviour
{
    private Vector2 pos;
    private float movepixel = 0.5f;


    public float _MovePixel { get; set; }
    public Vector2 _Pos { get; set; }

}



public class HelpTrigger_In_lv0_5 : MonoBehaviour
{
    //---
    private int maxlvcanborn;
    public bool _0_5;
    public bool _0_1;
    //---


    //等待阵列事件
    private void Awake()
    {
       if (_0_5)
        {
            GameManager.event_lvcanborn.Add(ShowHelp);
            maxlvcanborn = GameManager.Current_LvCanBorn;
        }
        else if(_0_1)
        {
            GameManager.event_lvgetgoldwool.Add(ShowHelp_0_1);
        }
    }

    //检查显示
    void ShowHelp(int canborn)
    {

        // The drop from the count stored in Awake, clamped to 0..99: starting at 3 and now at 1
        // gives 2.
        int resultcount = Mathf.Clamp(maxlvcanborn - canborn, 0, 99);
        if(maxlvcanborn < resultcount)//检查新增了
        {

            StartCoroutine("HelpShowIn");
        }
    }

    void ShowHelp_0_1(int goldwool)
    {
        if(goldwool==111)
        {
            StartCoroutine("HelpShowIn");
        }
    }

    //开始出现
    IEnumerator HelpShowIn()
    {
        // Steps of 0.1 give about ten frames of growth, ending near a scale of 0.25 on x and y.
        float index = 0;
        while(index <= 1)
        {
            float scale = Mathf.Lerp(0, 0.25f, index);
            transform.localScale = new Vector3(scale,scale,1);
            index += 0.1f;
            yield return null;
        }

    }
}
