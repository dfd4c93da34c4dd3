/*
 * Closes a help panel: pressing the X button enlarges it, and releasing starts CloseAnim, which
 * shrinks the panel in 0.1 steps, then calls the GameManager's GameRePlay and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class one_1_HelpTips : MonoBehaviour {

    public RectTransform myrect;

    Action closehelp;

    void Awake()
    { 
        GameManager _gamemanager = FindObjectOfType<GameManager>();
        // Bound in Awake, so a GameManager must already be in the scene by then.
        closehelp = _gamemanager.GameRePlay;
    }

    public void X_BtnPutDonw(RectTransform rect)
    {
        rect.localScale = new Vector3(1.1f,1.1f,1);
    }

    public void X_BtnPutUp(RectTransform rect)
    {
        rect.localScale = Vector3.one;
        StartCoroutine("CloseAnim");
    }

    IEnumerator CloseAnim()
    {
        for (float i = 1; i > 0; i -= 0.1f)
        {
            myrect.localScale = new Vector3(i,i,i);
            yield return null;
        }
        closehelp();
        Destroy(gameObject);
    }
}
