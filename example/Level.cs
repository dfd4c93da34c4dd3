// The level scenes: each "levelNN-M" builds a small room in code in place of the missing level.
// One grid unit is one wool block: the player, a wool and a box cell are 1x1, standing on whole
// units. The room: a start ledge (top 0.5) with a pit to its left, the floor (top -0.5) from the
// ledge to the right wall, the flag at x 14; the space between x 2 and 12 is left to Furnish.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Builds the shared room for any levelNN-M name, then passes the name to Furnish for that
    /// level's organs. It runs through Engine.SceneFallback after Buttons and Pointer are cleared,
    /// so every button it wires belongs to this load only.
    /// </summary>
    static void BuildLevel(string name)
    {
        // The stage the name tells, as the stage select sets it before loading (levelNN-M: NN big, M small from 1).
        GameManager.bigLv = int.Parse(name.Substring(5, 2));
        // The name must hold two digits at offsets 5 and 6 and a number from offset 8 on, or
        // Substring or int.Parse throws. Example: "level03-2" gives bigLv 3 and smallv 2 - 1 = 1.
        GameManager.smallv = int.Parse(name.Substring(8)) - 1;

        // Centre (-0.5, 0), 4 by 1, so the ledge spans x -2.5 to 1.5 with its top at 0.5. That is
        // where the player, placed at (0, 1), stands.
        Wall("Ledge", -0.5f, 0, 4, 1);
        // Centre (7.5, -1), 20 by 1: it spans x -2.5 to 17.5 with its top at -0.5, reaching the
        // inner face of WallRight at 17.5.
        Wall("Floor", 7.5f, -1, 20, 1);
        // Both side walls are 18 tall and centred at y 3, so they span y -6 to 12. Between
        // WallLeft's face at -5.5 and the floor's start at -2.5 there is no ground, and that gap
        // is the pit.
        Wall("WallLeft", -6, 3, 1, 18);
        Wall("WallRight", 18, 3, 1, 18);
        // A 30-wide trigger at y -7, one unit below the walls' bottom at -6, so whatever falls
        // through the pit reaches it. OrganDeadLine on the same object gets its trigger events.
        GameObject dead = Make("DeadLine", null, 6, -7);
        var line = Add<BoxCollider2D>(dead);
        line.size = new Vector2(30, 1);
        line.isTrigger = true;
        Add<OrganDeadLine>(dead);
        GameObject back = Make("BackGround", null, 0, 2);
        Add<SpriteRenderer>(back).sprite = Blank();
        Add<BackGroundMove>(back).percent = 0.5f;

        // The end clip: its camera child's z is the size the camera zooms to; it calls AnimEnd when it ends.
        GameObject anim = Make("Animtion", null, 0, 0, "Animtion");
        // Built disabled, so the clip stays idle until something enables the Animator.
        var clip = Add<Animator>(anim);
        clip.enabled = false;
        // The event fires 3.5 seconds into the clip.
        clip.events.Add((3.5f, "AnimEnd"));
        Add<EndAnimation>(anim);
        // Local x 15 is one unit right of the flag at x 14. Its z of 3 is half the orthographic
        // size of 6 that the main camera starts with.
        Make("Main Camera", anim.transform).transform.localPosition = new Vector3(15, 1, 3);

        GameObject cam = Make("MainCamera", tag: "MainCamera");
        // z -10 keeps the camera in front of the room, since Make puts every object at z 0.
        cam.transform.position = new Vector3(0, 1, -10);
        Add<Camera>(cam).orthographicSize = 6;
        var follow = Add<CameraFollow>(cam);
        follow.left = 0; follow.right = 12; follow.down = 1; follow.up = 4; follow.speed = 5;
        // Both size curves are straight lines from (0, 0) to (1, 1).
        follow.startsizecurve = Curve(0, 0, 1, 1);
        follow.changecurve = Curve(0, 0, 1, 1);
        // deadx swings to 0.2 at time 0.25, then to -0.2 at 0.5, and settles at 0 at time 1. deady
        // has the same shape mirrored, so the two axes move opposite ways.
        follow.deadx = Curve(0, 0, 0.25f, 0.2f, 0.5f, -0.2f, 1, 0);
        follow.deady = Curve(0, 0, 0.25f, -0.2f, 0.5f, 0.2f, 1, 0);

        GameObject gm = Make("GameManager");
        Add<DestoryWoolAnim>(gm);
        var manager = Add<GameManager>(gm);
        // These are defaults. Furnish runs last and can overwrite them for one level; level00-5
        // sets lvcanborn to 2.
        manager.lvcanborn = 6;
        manager.playercanborn = 4;
        // Two AudioSources sit on the same object. bgm gets volume 0.8; bgm_effect keeps the
        // defaults.
        manager.bgm = Add<AudioSource>(gm);
        manager.bgm.volume = 0.8f;
        manager.bgm_effect = Add<AudioSource>(gm);
        Add<AndroidMsg>(gm);

        // Player and GameUI are built before Furnish, so organ builders can find GameManager and
        // GameUI by name with GameObject.Find.
        BuildPlayer(0, 1);
        Add<OrganWinEnd>(Make("WinEnd", null, 14, 0.5f));
        BuildGameUI();
        Add<Test_GameInput>(Make("Test_GameInput"));

        // Must stay last: Furnish looks up objects built above and may change settings made above.
        Furnish(name);
    }

    /// <summary>A wall block (tag Wall, layer 8) centred at x, y, w by h units.</summary>
    public static GameObject Wall(string name, float x, float y, float w, float h, Transform parent = null)
    {
        // Tag Wall and layer 8. The player's wool masks below include bit 8.
        GameObject go = Make(name, parent, x, y, "Wall", 8);
        Add<BoxCollider2D>(go).size = new Vector2(w, h);
        return go;
    }

    /// <summary>A pushable box (tag Box, layer 12) of one cell at x, y, seen by the camera; its collider is on the child cell.</summary>
    public static GameObject Box(string name, float x, float y, Transform parent = null)
    {
        GameObject go = Make(name, parent, x, y, "Box", 12);
        // Only the child cell has a collider, left at its default size. The parent holds the
        // renderer and BoxControl, and both share one cell because the child sits at local (0, 0).
        Add<BoxCollider2D>(Make("Cell", go.transform, 0, 0, "Box", 12));
        Add<SpriteRenderer>(go).sprite = Blank();
        Add<BoxControl>(go);
        return go;
    }

    /// <summary>
    /// Reads tv as time/value pairs, so Curve(0, 0, 1, 1) makes the keys (0, 0) and (1, 1). An odd
    /// count drops the last number, because Length / 2 rounds down.
    /// </summary>
    static AnimationCurve Curve(params float[] tv)
    {
        var keys = new Keyframe[tv.Length / 2];
        for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
        return new AnimationCurve(keys);
    }

    /// <summary>
    /// Calls make once for each index from 0 to n - 1, in order, and keeps the results in that
    /// order. Many(3, ...) builds parts 0, 1 and 2.
    /// </summary>
    static T[] Many<T>(int n, Func<int, T> make) { var a = new T[n]; for (int i = 0; i < n; i++) a[i] = make(i); return a; }

    static SpriteRenderer Sprite(string name, Transform parent, float x = 0, float y = 0, bool enabled = true)
    {
        var r = Add<SpriteRenderer>(Make(name, parent, x, y));
        // Each blank is named after its object, so Sprite("dir0", ...) carries a blank named
        // "dir0".
        r.sprite = Blank(name);
        r.enabled = enabled;
        return r;
    }

    static void BuildPlayer(float x, float y)
    {
        // Layer 10 is the player's own. creat.mask below includes it, while firstcheckmask leaves
        // it out.
        GameObject p = Make("Player", null, x, y, "Player", 10);
        Add<BoxCollider2D>(p);
        Add<SpriteRenderer>(p).sprite = Blank("Player");
        var face = Make("Wolf_2D", p.transform);
        // The negative x scale mirrors this child horizontally. It is the transform that
        // normal.playersprite and creat.wolftran both point to.
        face.transform.localScale = new Vector3(-1, 1, 1);
        var animator = Add<Animator>(face);
        var hair = Make("wolf_hair", p.transform);
        // The hair, startfx, creatui and woolnumui children all start inactive; each is handed to
        // a script below.
        hair.SetActive(false);
        var fx = Make("startfx", p.transform);
        fx.SetActive(false);
        var creatui = Make("creatui", p.transform);
        creatui.SetActive(false);
        var numui = Make("woolnumui", p.transform);
        numui.SetActive(false);

        var inter = Add<PlayerInterface>(p);
        var data = Add<PlayerData>(p);
        var state = Add<PlayerStateControl>(p);
        var normal = Add<PlayerNormalControl>(p);
        var creat = Add<PlayerCreatWoolControl>(p);
        var anims = Add<PlayerAnimationControl>(p);
        var audio = Add<PlayerAudioControl>(p);
        // The chained assignment gives all six scripts the same PlayerInterface. The next two
        // lines do the same for PlayerData and PlayerStateControl among the scripts that hold
        // them.
        data.playerinterface = state.playerinterface = normal.playerinterface = creat.playerinterface = anims.playerinterface = audio.playerinterface = inter;
        inter.playerdata = normal.playerdata = creat.playerdata = data;
        inter.playerstatecontrol = normal.playerstatecontrol = creat.playerstatecontrol = state;
        data.woolsprite = Blank("wool");
        data.movewoolsprite = Blank("movewool");

        normal.playercreatwoolcontrol = creat;
        normal.player_tran = p.transform;
        normal.playersprite = face.transform;
        normal.speed = 3;
        normal.flyspeed = 5;
        normal.mask = 4864;

        creat.playernormalcontrol = normal;
        // Layers 8, 9, 10 and 12: walls and spikes, the wool prefab, the player, and boxes, as
        // this document assigns them.
        creat.mask = creat.maskcheckall = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 12;
        // The same set without the player's layer 10.
        creat.firstcheckmask = 1 << 8 | 1 << 9 | 1 << 12;
        creat.creatui = creatui.transform;
        creat.woolnumui = numui.transform;
        creat.uidir = Many(4, i => Sprite("dir" + i, creatui.transform));
        creat.woolcount = Many(2, i => Sprite("count" + i, numui.transform));
        // Eleven blanks, num0 to num10, against the ten digits GameUI gets.
        creat.woolnumsprite = Blanks("num", 11);
        creat.wolftran = face.transform;
        // The wool-creation script starts disabled; the other player scripts are left enabled.
        creat.enabled = false;

        anims.animator = animator;
        // The 12 renderers sit under the face object. playerwools is an array over the same
        // renderers, so a change to any one of them shows through both fields.
        anims.sleepwools = new System.Collections.Generic.List<SpriteRenderer>(Many(12, i => Sprite("sleepwool" + i, face.transform)));
        anims.playerwools = anims.sleepwools.ToArray();
        anims.wolf_hair = hair;
        // Three kinematic bodies, so gravity and collisions don't move them. They sit under the
        // inactive hair object.
        anims.wools = Many(3, i => { var b = Add<Rigidbody2D>(Make("hair" + i, hair.transform)); b.isKinematic = true; return b; });
        anims.startfx = fx;

        audio.playersource = Add<AudioSource>(p);
        // Reflection gives every public AudioClip field of PlayerAudioControl a blank clip named
        // after the field, so no clip field has to be named here.
        foreach (FieldInfo f in typeof(PlayerAudioControl).GetFields())
            if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, new AudioClip { name = f.Name });
    }

    /// <summary>An Animator on a new UI object under parent, shown or hidden.</summary>
    static Animator Anim(string name, Transform parent, bool active = false)
    {
        // Created with a RectTransform so it can sit on the GameUI canvas.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        // Activation is set before the Animator is added, so a hidden object gets its component
        // without ever being shown.
        go.SetActive(active);
        return go.AddComponent<Animator>();
    }

    static void BuildGameUI()
    {
        GameObject canvas = new GameObject("GameUI", typeof(RectTransform));
        Transform c = canvas.transform;
        var ui = canvas.AddComponent<GameUI>();
        // The run UI, loading, the shop background and close, and win-skip start shown; the other
        // panels start hidden.
        ui.gamerunui = Anim("GameRunUI", c, true);
        ui.loadinganim = Anim("Loading", c, true);
        ui.stop_menu = Anim("StopMenu", c); ui.stop_repaly = Anim("StopReplay", c); ui.stop_close = Anim("StopClose", c);
        ui.lose_bk = Anim("LoseBk", c); ui.lose_gameover = Anim("LoseGameOver", c);
        ui.lose_menu = Anim("LoseMenu", c); ui.lose_replay = Anim("LoseReplay", c);
        ui.win_coin = Anim("WinCoin", c); ui.win_goldwool = Anim("WinGoldWool", c);
        ui.win_backmenu = Anim("WinMenu", c); ui.win_next = Anim("WinNext", c); ui.win_replay = Anim("WinReplay", c);
        ui.helpanim = Anim("Help", c);
        ui.shop_bk = Anim("ShopBk", c, true); ui.shop_x = Anim("ShopX", c, true);
        ui.winskip = Anim("WinSkip", c, true);
        // win-skip is active but has its Animator off. The skip button below is taken only while
        // this Animator is enabled and WinUI is hidden.
        ui.winskip.enabled = false;
        GameObject win = new GameObject("WinUI", typeof(RectTransform));
        win.transform.SetParent(c, false);
        ui.winui = win;
        ui.win_uibk = Anim("WinUIBk", win.transform, true);
        ui.win_stars = Many(3, i => { var s = Make("Star" + i, win.transform); s.SetActive(false); return s; });
        ui.bkimage = Add<TiledImage>(Make("WinBkImage", win.transform));
        // A one-entry array holding a blank 240x240 texture.
        ui.winbkimages = new Texture[] { new Texture2D(240, 240) };
        ui.winuibkimage = Img("WinUIBkImage", win.transform);
        ui.winuibkimage.enabled = false;
        ui.wingoldwoolimage = Img("WinGoldWoolNum", win.transform);
        ui.wincoinimage = Many(2, i => Img("WinCoin" + i, win.transform));
        // WinUI is hidden only after all its children exist, so the stars and images start under
        // an inactive parent.
        win.SetActive(false);

        var gold = Anim("GoldWool", c, true);
        gold.enabled = false;
        ui.goldwool = (RectTransform)gold.transform;
        ui.goldwool.anchoredPosition = new Vector2(-800, -60);
        // numsprite holds num0 to num9, and buynumsprite holds buynum0 to buynum9.
        ui.numsprite = Blanks("num", 10);
        ui.buynumsprite = Blanks("buynum", 10);
        ui.coinsimage = Many(4, i => Img("Coin" + i, c));
        ui.goldwoolimage = Img("GoldWoolNum", c);
        ui.stopcloseimage = Img("StopCloseImage", c);
        ui.helpbtn = Img("HelpBtn", ui.helpanim.transform);
        ui.helpcoin = Img("HelpCoin", ui.helpanim.transform);
        ui.helpbuynum = Many(3, i => Img("HelpBuyNum" + i, ui.helpanim.transform));
        ui.woolbornui = Img("WoolBorn", c);
        ui.lvcanbornimage = Many(2, i => Img("LvCanBorn" + i, c));
        ui.currentlvcanbornimage = Many(2, i => Img("CurrentLvCanBorn" + i, c));
        ui.stopui = Add<CanvasGroup>(Make("StopUI", c));
        // StopUI and ShopUI start with blocksRaycasts off. The paused and inshop gates below read
        // exactly this flag, so those buttons refuse presses until it is turned on.
        ui.stopui.blocksRaycasts = false;
        ui.gameui = Add<CanvasGroup>(Make("GameButtons", c));
        ui.shopui = Add<CanvasGroup>(Make("ShopUI", c));
        ui.shopui.blocksRaycasts = false;
        ui.helpclose = Blank("helpclose"); ui.helpopen = Blank("helpopen"); ui.beyondmaxbornsprite = Blank("beyondmax");
        ui.shopbuy_btn = Add<UnityEngine.UI.Button>(Make("ShopBuy", ui.shopui.transform));

        GameObject paper = Make("PausePaper", null, 0, -12);
        Add<Animator>(paper);
        Add<PausePaperAnim>(paper).paperrender = Add<SkinnedMeshRenderer>(Make("Paper", paper.transform));

        // The touch buttons: each hands its own image to the method it is wired to, and takes a press only while
        // the part of GameUI that holds it is shown; as on a touch screen, the release goes to the button pressed.
        void Touch(string name, Action<RectTransform> down, Action<RectTransform> up, Func<bool> shown)
        {
            // Each touch image sits under GameButtons, named after the button plus "Btn", for
            // example "leftBtn".
            RectTransform image = Img(name + "Btn", ui.gameui.transform).rectTransform;
            bool pressed = false;
            // The gate is checked only at press, and the release reaches up only if that press
            // passed. Example: press "left" while playing and pause before letting go, and
            // LeftPutUp still runs; a press refused while paused leaves its release doing nothing.
            Button(name, () => { pressed = shown(); if (pressed) down(image); }, () => { if (pressed) up(image); pressed = false; });
        }
        // Playing needs both GameButtons taking raycasts and the game state at running.
        Func<bool> playing = () => ui.gameui.blocksRaycasts && GameManager.gamestate == GameState.running;
        Func<bool> paused = () => ui.stopui.blocksRaycasts, won = () => ui.win_next.gameObject.activeSelf;
        // panel accepts presses while paused, after a win, or while the lose replay object is
        // active.
        Func<bool> panel = () => paused() || won() || ui.lose_replay.gameObject.activeSelf, inshop = () => ui.shopui.blocksRaycasts;
        Touch("left", ui.LeftPutDown, ui.LeftPutUp, playing);
        Touch("right", ui.RightPutDown, ui.RightPutUp, playing);
        Touch("up", ui.UpPutDown, ui.UpPutUp, playing);
        Touch("down", ui.DownPutDown, ui.DownPutUp, playing);
        Touch("A", ui.APutDown, ui.APutUp, playing);
        Touch("stop", ui.StopBtnPutDown, ui.StopBtnPutUp, playing);
        Touch("replay", ui.RePlayBtnPutDown, ui.RePlayBtnPutUp, paused);
        Touch("restart", ui.ReStartBtnPutDown, ui.ReStartBtnPutUp, panel);
        Touch("menu", ui.BackMenuBtnPutDown, ui.BackMenuBtnPutUp, panel);
        Touch("next", ui.NextBtnPutDown, ui.NextBtnPutUp, won);
        Touch("skip", ui.SkipBtnPutDown, ui.SkipBtnPutUp, () => ui.winskip.enabled && !ui.winui.activeSelf);
        Touch("help", ui.HelpBtnPutDown, ui.HelpBtnPutUp, playing);
        Touch("shopclose", ui.ShopCloseBtnPutDown, ui.ShopCloseBtnPutUp, inshop);
        // buytips acts on press only and has no release action.
        Button("buytips", When(inshop, ui.BuyTipsBtnClick));
    }
}
