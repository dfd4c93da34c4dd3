// The menu scenes, built in code as their scene files would hold them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Registers the four fixed scenes with their indices: Logo 0, StartScene 1 and SlingMenu 2,
    /// while ChooseScene and LoadingScene both take -1. Scene wraps each builder so that Buttons
    /// and Pointer are cleared first.
    /// </summary>
    static void RegisterMenus()
    {
        Scene("Logo", 0, () =>
        {
            var logo = Add<OpenLogo>(Make("OpenLogo"));
            // Both logo images start disabled when OpenLogo gets them.
            logo.aiyouxi = Img("aiyouxi", null, false);
            logo.dtlogo = Img("dtlogo", null, false);
        });
        Scene("StartScene", 1, BuildStart);
        Scene("SlingMenu", 2, BuildSling);
        Scene("ChooseScene", -1, BuildChoose);
        Scene("LoadingScene", -1, () => Add<LoadingScene>(Make("LoadingScene")).loadinganim = Add<Animator>(Make("loading")));
    }

    /// <summary>
    /// Builds the start menu from three canvas groups, of which only openscene takes raycasts at
    /// load. Each button is gated on the flag of the group that holds it.
    /// </summary>
    static void BuildStart()
    {
        var msg = Add<AndroidMsg>(Make("GameManager"));
        var listener = Add<AudioListener>(Make("Main Camera", tag: "MainCamera"));
        Transform canvas = Make("Canvas").transform;
        var open = Add<CanvasGroup>(Make("openscene", canvas));
        var shop = Add<CanvasGroup>(Make("shop", canvas));
        var about = Add<CanvasGroup>(Make("about", canvas));
        // Shop and about start refusing raycasts, so their gated buttons do nothing until
        // OpenGameUI turns the flag on.
        shop.blocksRaycasts = about.blocksRaycasts = false;
        var ui = Add<OpenGameUI>(Make("OpenGameUI", canvas));
        ui.msg = msg;
        ui.audiolistener = listener;
        ui.worlds = Enumerable.Range(0, 6).Select(i => Make("world" + i, canvas)).ToArray();
        // Six world objects, all inactive at load.
        foreach (GameObject w in ui.worlds) w.SetActive(false);
        ui.wolfanim = Add<Animator>(Make("wolf", canvas));
        ui.wolfmat = new Material((Shader)null);
        ui.musicsprite = Blanks("music", 2);
        ui.num = Blanks("num", 10);
        ui.getfreecoinsprite = Blank("getfreecoin");
        ui.group_openscene = open; ui.group_shop = shop; ui.group_about = about;
        ui.musicimage = Img("music", open.transform);
        ui.aboutinfo = Img("aboutinfo", about.transform, false);
        ui.freelookvideo = Img("freecoin", shop.transform);
        ui.freebtn = Add<Button>(ui.freelookvideo.gameObject);
        // The coin digits step left by 60: x 0, -60, -120 and -180 for slots 0 to 3.
        ui.currentplayercoin = Enumerable.Range(0, 4).Select(i => Img("coin" + i, open.transform, true, -60 * i)).ToArray();
        ui.shopui = Add<Animator>(Make("shopbtn", open.transform));
        ui.musicui = Add<Animator>(ui.musicimage.gameObject);
        ui.moregameui = Add<Animator>(Make("moregame", open.transform));
        ui.aboutui = Add<Animator>(Make("aboutbtn", open.transform));
        ui.shopbkui = Add<Animator>(shop.gameObject);
        ui.shop_x_ui = Add<Animator>(Make("shopclose", shop.transform));
        ui.about_x_ui = Add<Animator>(Make("aboutclose", about.transform));

        // Returns the RectTransform of the component's Graphic, adding an Image first when there
        // is none, so each button has a rect to hand to its handlers.
        RectTransform R(Component c) { return ((Graphic)c.GetComponent<Graphic>() ?? Add<Image>(c.gameObject)).rectTransform; }
        // music already has an Image. The shop, more-game and about Animators sit on bare objects,
        // so R adds Images to them.
        RectTransform musicrect = ui.musicimage.rectTransform, shoprect = R(ui.shopui), morerect = R(ui.moregameui), aboutrect = R(ui.aboutui);
        Func<bool> menu = () => open.blocksRaycasts, inshop = () => shop.blocksRaycasts;
        // play acts on release only, and only while the main group takes raycasts.
        Button("play", null, When(menu, ui.StartBtnPutUp));
        Button("music", When(menu, () => ui.MusicBtnPutDown(musicrect)), When(menu, () => ui.MusicBtnPutUp(musicrect)));
        Button("moregame", When(menu, () => ui.MoreGameBtnPutDown(morerect)), When(menu, () => ui.MoreGameBtnPutUp(morerect)));
        Button("about", When(menu, () => ui.AboutBtnPutDown(aboutrect)), When(menu, () => ui.AboutBtnPutUp(aboutrect)));
        // aboutclose checks the about group's own flag, not the main menu's.
        Button("aboutclose", null, When(() => about.blocksRaycasts, ui.AboutClose));
        Button("shop", When(menu, () => ui.BuyBtnPutDown(shoprect)), When(menu, () => ui.BuyBtnPutUp(shoprect)));
        Button("shopclose", null, When(inshop, ui.ShopClose));
        // The three coin buttons pass 6, 12 and 20 to BuyCoin.
        Button("coin1", null, When(inshop, () => ui.BuyCoin(6)));
        Button("coin2", null, When(inshop, () => ui.BuyCoin(12)));
        Button("coin3", null, When(inshop, () => ui.BuyCoin(20)));
        // freecoin also needs the Button component to be both enabled and interactable.
        Button("freecoin", null, When(() => inshop() && ui.freebtn.enabled && ui.freebtn.interactable, ui.FreeGetCoin));
    }

    /// <summary>
    /// Builds the world select: a card per world, a buy dialog, a shop, and a Pointer handler that
    /// turns a screen tap into a card index.
    /// </summary>
    static void BuildSling()
    {
        var msg = Add<AndroidMsg>(Make("GameManager"));
        Transform canvas = Make("Canvas").transform;
        var group = Add<CanvasGroup>(Make("group", canvas));
        var shop = Add<CanvasGroup>(Make("shop", canvas));
        shop.blocksRaycasts = false;
        var sling = Add<SlingMenu>(Make("SlingMenu", canvas));
        sling.msg = msg;
        sling.group = group; sling.shopgroup = shop;
        // Six prices in each list, with index 0 costing 0 in both. Each step after that adds 200
        // coins or 12 stars.
        sling.buyforcoin = new[] { 0, 200, 400, 600, 800, 1000 }.ToList();
        sling.buyforstar = new[] { 0, 12, 24, 36, 48, 60 }.ToList();
        sling.unlockcurve_x = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
        // The x curve stays at 0. The y curve rises to 40 at half time and falls back to 0 by the
        // end.
        sling.unlockcurve_y = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 40), new Keyframe(1, 0));
        sling.lvsprite = Blanks("lv", 7).ToList();
        sling.backgroundsprtie = Blanks("bg", 6).ToList();
        sling.datanum_sprite = Blanks("num", 10).ToList();
        sling.buynum_sprite = Blanks("buynum", 11).ToList();
        sling.getfreecoinsprite = Blank("getfreecoin");
        sling.backimage = Enumerable.Range(0, 3).Select(i => Img("back" + i, group.transform)).ToArray();
        sling.lvimage = Enumerable.Range(0, 6).Select(i => Img("lv" + i, group.transform)).ToList();
        // Every card gets a child named "bugbtn" with a Button. The buy wiring below finds it by
        // that name.
        foreach (Image card in sling.lvimage) Add<Button>(Make("bugbtn", card.transform));
        sling.coinsimage = Enumerable.Range(0, 4).Select(i => Img("coin" + i, group.transform, true, -60 * i)).ToArray();
        // Star digits use three slots at x 0, -60 and -120.
        sling.bigcoinsimage = Enumerable.Range(0, 3).Select(i => Img("star" + i, group.transform, true, -60 * i)).ToArray();
        Image back = Img("back", group.transform);
        sling.buy_ui = Make("buy", canvas);
        sling.buybk = Add<Animator>(sling.buy_ui);
        sling.coinbuyanim = Add<Animator>(Make("coinbuy", sling.buy_ui.transform));
        sling.starbuyanim = Add<Animator>(Make("starbuy", sling.buy_ui.transform));
        sling.closebuy = Add<Animator>(Make("closebuy", sling.buy_ui.transform));
        sling.coinbuy_btn = Add<Button>(sling.coinbuyanim.gameObject);
        sling.bigcoinbuy_btn = Add<Button>(sling.starbuyanim.gameObject);
        sling.coinbuy = Enumerable.Range(0, 5).Select(i => Img("price" + i, sling.coinbuyanim.transform)).ToArray();
        sling.bigcoinbuy = Enumerable.Range(0, 2).Select(i => Img("price" + i, sling.starbuyanim.transform)).ToArray();
        sling.buycoinicon = Img("icon", sling.coinbuyanim.transform);
        sling.buystaricon = Img("icon", sling.starbuyanim.transform);
        Image closebuy = Img("x", sling.closebuy.transform);
        // The three dialog parts start inactive, and so does buy_ui just after. buycoin, buystar
        // and buyclose are gated on activeInHierarchy, so they refuse presses until the dialog is
        // shown.
        foreach (Animator a in new[] { sling.coinbuyanim, sling.starbuyanim, sling.closebuy }) a.gameObject.SetActive(false);
        sling.buy_ui.SetActive(false);
        sling.unlock = Make("unlock", canvas);
        sling.unlock.SetActive(false);
        sling.shopui = Add<Animator>(shop.gameObject);
        sling.shop_x_ui = Add<Animator>(Make("shopclose", shop.transform));
        sling.freelookvideo = Img("freecoin", shop.transform);
        sling.freebtn = Add<Button>(sling.freelookvideo.gameObject);

        Func<bool> menu = () => group.blocksRaycasts, inshop = () => shop.blocksRaycasts;
        Pointer = p =>
        {
            // The cards' pointer-down trigger: the topmost card under the pointer (canvas origin at the screen centre).
            if (!menu()) return;
            // Screen coordinates start at the bottom-left; subtracting half the screen moves the
            // origin to the centre. Example: on a 1920x1080 screen, a pointer at (1000, 600)
            // becomes (40, 60).
            Vector2 at = new Vector2(p.x - Screen.width / 2f, p.y - Screen.height / 2f);
            // Among the cards whose rect (localPosition plus or minus half of sizeDelta) contains
            // the point, ordering by width and taking the last picks the widest. OrderBy keeps
            // list order for equal widths, so of two equal cards the later one wins.
            Image hit = sling.lvimage.OrderBy(c => c.rectTransform.sizeDelta.x).LastOrDefault(c =>
                Mathf.Abs(at.x - c.rectTransform.localPosition.x) <= c.rectTransform.sizeDelta.x / 2 &&
                Mathf.Abs(at.y - c.rectTransform.localPosition.y) <= c.rectTransform.sizeDelta.y / 2);
            // ChickImage gets the card's index in lvimage, 0 to 5. A point on no card calls
            // nothing.
            if (hit != null) sling.ChickImage(sling.lvimage.IndexOf(hit));
        };
        Button("back", When(menu, () => sling.OnBackBtnDown(back)), When(menu, () => sling.OnBackBtnUp(back)));
        for (int i = 0; i < 6; i++)
        {
            // A copy per pass, so each lambda keeps its own index rather than the loop variable's
            // final value.
            int n = i;
            // FindChild locates the "bugbtn" made for this card above.
            GameObject b = sling.lvimage[n].transform.FindChild("bugbtn").gameObject;
            // buy n needs the menu active, this card's bugbtn active in the hierarchy, and its
            // Button interactable.
            Button("buy" + n, null, When(() => menu() && b.activeInHierarchy && b.GetComponent<Button>().interactable, () => sling.OnBuyBtn(n)));
        }
        Button("buycoin", null, When(() => sling.coinbuy_btn.gameObject.activeInHierarchy && sling.coinbuy_btn.interactable, sling.OnBuyForCoin));
        Button("buystar", null, When(() => sling.bigcoinbuy_btn.gameObject.activeInHierarchy && sling.bigcoinbuy_btn.interactable, sling.OnBuyForBigCoin));
        // activeInHierarchy follows both the close image's own object and its inactive parents.
        Func<bool> canclose = () => closebuy.gameObject.activeInHierarchy;
        Button("buyclose", When(canclose, () => sling.OnBackBuyBtnDown(closebuy)), When(canclose, () => sling.OnBackBuyBtnUp(closebuy)));
        Button("shopclose", null, When(inshop, sling.ShopClose));
        Button("coin1", null, When(inshop, () => sling.BuyCoin(6)));
        Button("coin2", null, When(inshop, () => sling.BuyCoin(12)));
        Button("coin3", null, When(inshop, () => sling.BuyCoin(20)));
        // Unlike the start menu's gate, this freecoin gate checks only interactable, not enabled.
        Button("freecoin", null, When(() => inshop() && sling.freebtn.interactable, sling.FreeGetCoin));
    }

    /// <summary>
    /// Builds one world's stage list: five stage images with their names, stars and locks, each
    /// wired as a button.
    /// </summary>
    static void BuildChoose()
    {
        Transform canvas = Make("Canvas").transform;
        var choose = Add<ChooseMenu>(Make("ChooseMenu", canvas));
        choose.bk = Img("bk", canvas);
        choose.lvsprite_bk = Blanks("bk", 6);
        choose.numlist = Blanks("num", 10).ToList();
        choose.lvnameimage = new System.Collections.Generic.List<Image>();
        choose.lvstarimage = new System.Collections.Generic.List<Image>();
        choose.lvunstarimage = new System.Collections.Generic.List<Image>();
        choose.lockbuttom = new System.Collections.Generic.List<Image>();
        for (int i = 0; i < 5; i++)
        {
            int n = i;
            // Stages sit at x -600, -300, 0, 300 and 600 for n = 0 to 4, named stage1 to stage5.
            Image stage = Img("stage" + (n + 1), canvas, true, n * 300 - 600);
            choose.lvnameimage.Add(Img("name", stage.transform));
            Make("goldwools", stage.transform);
            // Stars go into flat lists, three per stage, so stage n owns entries 3n to 3n + 2 of
            // lvstarimage and lvunstarimage.
            for (int s = 0; s < 3; s++) choose.lvstarimage.Add(Img("star" + s, stage.transform));
            for (int s = 0; s < 3; s++) choose.lvunstarimage.Add(Img("unstar" + s, stage.transform));
            choose.lockbuttom.Add(Img("lock", stage.transform, false));
            // A press hands over the stage image; a release hands over the index n.
            Button(stage.name, () => choose.OnClickBtnDown(stage), () => choose.OnClickBtnUp(n));
        }
        Image back = Img("back", canvas);
        // back releases with -1, which OnClickBtnUp gets in place of a stage index.
        Button("back", () => choose.OnClickBtnDown(back), () => choose.OnClickBtnUp(-1));
    }

    /// <summary>
    /// Registers assets under Resources paths, giving Engine.BuildAsset a builder for each of the
    /// two prefabs.
    /// </summary>
    static void RegisterAssets()
    {
        Resources.Register("OKPerfab/menubgm", Engine.BuildAsset(() =>
        {
            var music = Add<AudioSource>(Make("menubgm"));
            music.clip = new AudioClip { name = "menubgm" };
            music.loop = true;
            return music.gameObject;
        }));
        Resources.Register("OKPerfab/wool", Engine.BuildAsset(() =>
        {
            // Tag Wool, layer 9, the layer that the player's wool masks include.
            GameObject wool = Make("wool", tag: "Wool", layer: 9);
            var box = Add<BoxCollider2D>(wool);
            box.size = Vector2.one;
            Add<Animator>(wool);
            // Resting on something, the block takes its polygon shape (WoolCollider swaps them).
            var shape = Add<WoolCollider>(wool);
            shape.box2d = box;
            shape.poly2d = Add<PolygonCollider2D>(wool);
            // A unit square matching the 1x1 box, listed counter-clockwise from the bottom-left.
            // It starts disabled, so only the box collider is active when the wool spawns.
            shape.poly2d.points = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
            shape.poly2d.enabled = false;
            // The sprite child shares layer 9.
            Add<SpriteRenderer>(Make("sprite", wool.transform, layer: 9)).sprite = Blank("SplitHair");
            return wool;
        }));
        // Thirty blanks, choose_menu0 to choose_menu29.
        Resources.Register("OKUI/MenuUI/choose_menu", Blanks("choose_menu", 30));
        Resources.Register("Texture/Wolf_002/SplitHair", Blank("SplitHair"));
        foreach (string clip in new[] { "win", "fail", "0011" })
            Resources.Register("Audio/" + clip, new AudioClip { name = clip });
    }

    /// <summary>
    /// Names each blank after name and index, so Blanks("num", 10) gives num0 to num9.
    /// </summary>
    static Sprite[] Blanks(string name, int count) { return Enumerable.Range(0, count).Select(i => Blank(name + i)).ToArray(); }

    /// <summary>An image; digit rows are laid out right to left (slot 0 rightmost), as the scripts fill them.</summary>
    static Image Img(string name, Transform parent, bool enabled = true, float x = 0)
    {
        // Make puts x into localPosition and leaves y at 0.
        var image = Add<Image>(Make(name, parent, x));
        image.enabled = enabled;
        return image;
    }

    /// <summary>A button's action that only runs while the button takes the pointer.</summary>
    static Action When(Func<bool> takes, Action action) { return () => { if (takes()) action(); }; }
}
