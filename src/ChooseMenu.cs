/*
 * Shows a chapter's level-select screen for the chapter index held in the static lv, which must be
 * set before this scene loads. Awake reads the unlocked-level value and five star counts from
 * GameDataManager, sets the background, then fills star icons and level name sprites and locks
 * every level above currentlv. A press scales the chosen button up and remembers it; the release
 * restores its scale and loads either the loading scene for that level or SlingMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ChooseMenu : MonoBehaviour
{
    /// <summary>
    /// Chapter index, set by another scene before this one opens; reset to -1 on destroy.
    /// </summary>
    public static int lv;
    public List<Image> lvnameimage, lvstarimage, lvunstarimage, lockbuttom;
    public Image bk;
    public Sprite[] lvsprite_bk;
    private Sprite[] lvsprite;
    private Image btndownimage;
    private int currentlv;
    public List<Sprite> numlist;
    // Use this for initialization
    void Awake()
    {
        ApplicationManager.InitGame().CheckMenuMusic();
        // Highest level index treated as unlocked; buttons and images with a larger index are
        // locked and ignore clicks.
        currentlv = GameDataManager.Init().GetCurrentLv(lv);
        int[] star = new int[5];
        for (int i = 0; i < 5; i++)
        {
            // Star keys take the form "chapter-level", e.g. "2-4" for chapter 2, level index 4.
            star[i] = GameDataManager.Init().GetLvStar(lv.ToString() + "-" + i);
        }
        bk.sprite = lvsprite_bk[lv];
        lvsprite = Resources.LoadAll<Sprite>("OKUI/MenuUI/choose_menu");
        SetLvStar(star);
        SetLvImage(lv);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.LoadLevel("SlingMenu");
        }
    }
    void OnDestroy()
    {
        lv = -1;
    }
    //放開
    public void OnClickBtnUp(int num)
    {
        if (num > currentlv)
        {
            return;
        }
        // Relies on OnClickBtnDown having stored the pressed image first.
        btndownimage.rectTransform.localScale = Vector3.one;
        if (num != -1)
        {
            GameManager.bigLv = lv;
            GameManager.smallv = num;
            // Pads a one-digit chapter with "0" and makes the level one-based, e.g. lv 3, num 0
            // gives "level03-1".
            LoadingScene.loadinglv = "level" + (lv.ToString().Length == 1 ? 0 + lv.ToString() : lv.ToString()) + "-" + (num + 1);
            Application.LoadLevel("LoadingScene");
            ApplicationManager.InitGame().DestoryMenuBGM();
        }
        else
        {
            SlingMenu.MIDDLELV = lv;
            Application.LoadLevel("SlingMenu");
        }
    }
    //按下去
    public void OnClickBtnDown(Image image)
    {
        if (!image.name.Equals("back"))
        { 
            // Takes the name's last character as a one-based level number, e.g. a name ending in
            // "4" means index 3.
            if (int.Parse(image.name.Substring(image.name.Length - 1, 1)) - 1 > currentlv)
            {
                return;
            }
        }
        
        btndownimage = image;

        btndownimage.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
    }

    private void SetLvImage(int lv)
    {
        for (int i = 0; i < lvnameimage.Count; i++)
        {
            // The sheet holds five sprites per chapter, e.g. chapter 2, level 1 uses sprite 11.
            lvnameimage[i].sprite = lvsprite[lv * 5 + i];
            if (i > currentlv)
            {
                lvnameimage[i].enabled = false;
                lvnameimage[i].transform.parent.FindChild("goldwools").gameObject.SetActive(false);
                lockbuttom[i].enabled = true;
            }
        }
        lvsprite = null;
    }

    private void SetLvStar(int[] star)
    {
        // Each level has three star images in a row, e.g. two stars fill the first two and show
        // the unfilled third.
        for (int i = 0; i < lvstarimage.Count / 3; i++)
        {
            int currentstar = star[i];
            lvstarimage[i * 3].enabled = currentstar > 0 ? true : false;
            lvstarimage[i * 3 + 1].enabled = currentstar > 1 ? true : false;
            lvstarimage[i * 3 + 2].enabled = currentstar > 2 ? true : false;

            lvunstarimage[i * 3].enabled = currentstar > 0 ? false : true;
            lvunstarimage[i * 3 + 1].enabled = currentstar > 1 ? false : true;
            lvunstarimage[i * 3 + 2].enabled = currentstar > 2 ? false : true;
        }
    }

}
