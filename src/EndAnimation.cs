using System;
using UnityEngine;

/// <summary>
/// Sits on the object tagged Animtion. The end clip calls AnimEnd through an animation event when
/// it finishes, which runs endanim; GameManager sets endanim to GameEnd.
/// </summary>
public class EndAnimation : MonoBehaviour {

    public Action endanim;

    public void AnimEnd()
    {
        if(endanim != null)
        { endanim(); }
    }
}
