/*
 * Slides this paper object between its starting local position and zero x and y, keeping its
 * current z, when GameUI's stop and replay events fire, and hides its mesh during the teaching UI.
 * Awake hooks its handlers into static delegates on GameUI and GameManager.
 */
using UnityEngine;
using System.Collections;

public class PausePaperAnim : MonoBehaviour
{
    public SkinnedMeshRenderer paperrender;
    private Animator anim;
    private Transform paper_tran;
    private Vector3 orginpos;
    void Awake()
    {
        // Plain assignment replaces any handler these static fields held, so only the most recent
        // instance to wake receives the events.
        GameUI.stopgame_bg = StopGameEvent;
        GameUI.replaygame_bg = RePlayEvent;
        GameManager.event_teachin = TeachUI_In;
        GameManager.event_teachout = TeachUI_Out;
        anim = GetComponent<Animator>();
        paper_tran = transform;
        orginpos = paper_tran.localPosition;
    }
    void StopGameEvent()
    {
        StartCoroutine(PaperAnimOpen());
    }
    void RePlayEvent()
    {
        StartCoroutine(PaperAnimClose());
    }
    void TeachUI_In()
    {
        paperrender.enabled = false;
    }
    void TeachUI_Out()
    {
        paperrender.enabled = true;
    }
    IEnumerator PaperAnimOpen()
    {
        float lerp = 0f;
        // Steps of 0.05 make the slide take about 20 frames.
        while (lerp <= 1)
        {
            lerp += 0.05f;
            if (lerp == 0.3f)
            {
                anim.SetTrigger("ToOpen");
            }
            paper_tran.localPosition = Vector3.Lerp(orginpos, new Vector3(0, 0, paper_tran.localPosition.z), lerp);
            yield return null;
        }


    }
    IEnumerator PaperAnimClose()
    {
        // The delay runs before the close trigger and the move back to orginpos.
        yield return new WaitForSeconds(0.35f);
        anim.SetTrigger("ToClose");
        float lerp = 0f;
        while (lerp <= 1)
        {
            lerp += 0.05f;
            paper_tran.localPosition = Vector3.Lerp(new Vector3(0, 0, paper_tran.localPosition.z), orginpos, lerp);
            yield return null;
        }
    }
}
