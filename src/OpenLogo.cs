/*
 * Gives 50 coins on first launch, shows two splash images in turn for three then two seconds, and
 * then loads StartScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OpenLogo : MonoBehaviour
{

    public Image aiyouxi;
    public Image dtlogo;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine.
    /// </summary>
    IEnumerator Start()
    {
        if (GameDataManager.Init().GetFirstOpen())
        {
            GameDataManager.Init().SetPlayerCoin(50);
        }
        aiyouxi.enabled = true;
        yield return new WaitForSeconds(3);
        aiyouxi.enabled = false;
        dtlogo.enabled = true;
        yield return new WaitForSeconds(2);
        yield return null;
        Application.LoadLevel("StartScene");
    }
}
