/*
 * Runs a wool's destroy animation, waits a quarter second on a coroutine, then hands the same wool
 * to the optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestoryWoolAnim : MonoBehaviour {

    public void DestoryWool(Wool wool,Action<Wool> action)
    { StartCoroutine(_DestoryWoolAnim(wool, action));}

    IEnumerator _DestoryWoolAnim(Wool wool, Action<Wool> action)
    {
        wool.DestoryAnim();
        yield return new WaitForSeconds(0.25f);
        if(action != null)
        { action(wool); }
        yield return null;
    }
}
