// The organs and pickups of each level's room, each made by one builder as its prefab would be.
// The room (example/Level.cs) has its floor top at -0.5, so a 1x1 thing on the floor stands at y 0;
// the player starts on the ledge at (0, 1) and the flag is at x 14.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static void Furnish(string level)
    {
        GameManager manager = GameObject.Find("GameManager").GetComponent<GameManager>();
        switch (level)
        {
            case "level00-1":
                Coin(3, 0);
                GoldWool(5, 0, 1); GoldWool(7, 0, 10); GoldWool(9, 0, 100);
                Box("Box", 11, 0);
                Hint(9, 3, false);
                FirstHelp(manager);
                break;
            case "level00-2": Door(7, 2, 1, true, false, Switch(6)); break;
            case "level00-3": Door(8, 2, 2, false, false, Switch(3), Switch(5)); break;
            case "level00-4": Spikes(2, 0); Spikes(3, 0); Spikes(4, 0); break;
            case "level00-5":
                manager.lvcanborn = 2;
                Hint(4, 3, true);
                HelpTips(8, 0, 20, "tips0-4", manager);
                break;
            case "level01-1": Laser(7, 4, 180, 10, true, 1, true, false, Switch(4)); break;
            case "level01-2": Sucker(7, 1, true, 1, true, false, Switch(8)); break;
            case "level01-3": WindWall(7, 2.5f, new Vector2(3, 5), new Vector2(1, 5), true, 1, true, false); break;
            case "level01-4": BackBox(7, 0, true, 1, true, false, Switch(4)); break;
            case "level01-5": Clamp(6, 1, 3, 10, 1, true); break;
            case "level02-1": Box("Box", 5, 0); BoxWall(6, 0, true, false, false); break;
            case "level02-2": LinkSwitch(5, 8, Door(10, 2, 1, true, false)); break;
            case "level02-3": CameraSet(8, 0, 10, 4, 3); break;
            case "level02-4": Door(7, 2, 1, true, true, Switch(4)); break;
            case "level02-5": WindWall(7, 2.5f, new Vector2(3, 5), new Vector2(1, 5), false, 1, true, false, Switch(4)); break;
            case "level03-1": Ghost(10, 3); break;
            case "level03-2": Add<HotWave>(Camera.main.gameObject).curShader = new Shader(); ScrollingBack(); Box("Box", -1, 1); break;
            case "level03-3": Laser(7, 4, 180, 10, true, 1, true, false); Box("Box", 7, 0); break;
            case "level03-4": Clamp(6, 1, 3, 10, 1, false, Switch(4)); Box("Box", 6, 0); break;
            case "level03-5": Door(7, 2, 1, true, false, Switch(4)); break;
        }
    }

    /// <summary>Sets a field the scripts serialize, public or private, as a scene file would.</summary>
    static T Set<T>(T target, string field, object value)
    {
        typeof(T).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        return target;
    }

    /// <summary>The switch counting every switchable organ reads: how many, OR or AND, one-time.</summary>
    static void Switched<T>(T organ, int count, bool or, bool onetime) where T : Component
    {
        Set(organ, "switchcount", count);
        Set(organ, "isorstart", or);
        Set(organ, "onetime", onetime);
    }

    /// <summary>Links each switch to the organ it drives.</summary>
    static void Link(GameObject organ, GameObject[] switches)
    {
        foreach (GameObject s in switches) s.GetComponent<OrganSwitch>().Link_GameObject.Add(organ);
    }

    static GameObject Coin(float x, float y)
    {
        GameObject go = Make("OrganCoin", null, x, y);
        Add<BoxCollider2D>(go).isTrigger = true;
        Add<SpriteRenderer>(go).sprite = Blank("coin");
        Add<Animator>(go);
        Add<AudioSource>(go);
        Add<OrganCoin>(go);
        return go;
    }

    static GameObject GoldWool(float x, float y, int num)
    {
        GameObject go = Make("OrganGoldWool", null, x, y);
        Add<BoxCollider2D>(go).isTrigger = true;
        var gold = Add<OrganGoldWool>(go);
        gold.GlodenHair = Make("GlodenHair", go.transform);
        Add<SpriteRenderer>(gold.GlodenHair).sprite = Blank("GlodenHair");
        Add<Animator>(gold.GlodenHair);
        gold.GlodenFlyToUI = Make("GlodenFlyToUI", go.transform);
        Add<SpriteRenderer>(gold.GlodenFlyToUI).sprite = Blank("GlodenFlyToUI");
        gold.GlodenFlyToUI.SetActive(false);
        gold.effect = Make("effect", go.transform);
        gold.effect.SetActive(false);
        gold.curve_x = Curve(0, 0, 1, 1);
        gold.curve_y = Curve(0, 0, 0.5f, 0.3f, 1, 1);
        gold.Num = num;
        return go;
    }

    /// <summary>The first level's help popup over the game UI, with its close button; the popup's clip pauses the game and hides the pause paper once shown.</summary>
    static void FirstHelp(GameManager manager)
    {
        GameObject popup = new GameObject("one_1_HelpTips", typeof(RectTransform));
        popup.transform.SetParent(GameObject.Find("GameUI").transform, false);
        var tips = Add<one_1_HelpTips>(popup);
        tips.myrect = (RectTransform)popup.transform;
        RectTransform x = Img("X_Btn", popup.transform).rectTransform;
        Button("helpx", () => tips.X_BtnPutDonw(x), () => { tips.X_BtnPutUp(x); manager.GameOutHelp(); });
        var clip = Add<Animator>(manager.gameObject);
        clip.events.Add((0.1f, "GameStop"));
        clip.events.Add((0.1f, "GameInHelp"));
    }

    /// <summary>A hint that grows in on its condition: over the wool budget (0-5) or all gold wool (0-1).</summary>
    static GameObject Hint(float x, float y, bool lv0_5)
    {
        GameObject go = Make("HelpTrigger", null, x, y);
        go.transform.localScale = new Vector3(0, 0, 1);
        Add<SpriteRenderer>(go).sprite = Blank("hint");
        var hint = Add<HelpTrigger_In_lv0_5>(go);
        hint._0_5 = lv0_5;
        hint._0_1 = !lv0_5;
        return go;
    }

    static GameObject HelpTips(float x, float y, int cost, string id, GameManager manager)
    {
        GameObject go = Make("OrganHelpTips", null, x, y);
        var zone = Add<BoxCollider2D>(go);
        zone.isTrigger = true;
        zone.size = new Vector2(3, 3);
        var tips = Add<OrganHelpTips>(go);
        GameObject show = Make("HelpShow", go.transform, 0, 2);
        Add<SpriteRenderer>(show).sprite = Blank("helpshow");
        tips.helpobject = Add<Animator>(show);
        show.SetActive(false);
        tips.costcoin = cost;
        tips.waittime = 3;
        tips.helpid = id;
        tips.gamemanager = manager;
        return go;
    }

    /// <summary>A floor plate at x: pressed by the player, wool or a box standing on it.</summary>
    static GameObject Switch(float x)
    {
        GameObject go = Make("OrganSwitch", null, x, 0);
        GameObject btn = Make("Button", go.transform, 0, -0.4f);
        Add<SpriteRenderer>(btn).sprite = Blank("switch");
        Add<Animator>(btn);
        Add<OrganSwitch>(go);
        return go;
    }

    /// <summary>A door hung at (x, count - 0.5) that closes count units down to the floor.</summary>
    static GameObject Door(float x, int count, int switches, bool or, bool onetime, params GameObject[] links)
    {
        GameObject go = Make("OrganDoor", null, x, count - 0.5f);
        Add<SpriteRenderer>(Make("Door", go.transform)).sprite = Blank("door");
        Add<SpriteRenderer>(Make("Chilun1", go.transform, -0.3f, 0.3f)).sprite = Blank("chilun");
        Add<SpriteRenderer>(Make("Chilun2", go.transform, 0.3f, 0.3f)).sprite = Blank("chilun");
        Add<BoxCollider2D>(Make("BoxCollider", go.transform, 0, 0, "Wall", 8));
        var door = Add<OrganDoor>(go);
        door.DoorCount = count;
        door.LerpSpeed = 2;
        Switched(door, switches, or, onetime);
        Link(go, links);
        return go;
    }

    /// <summary>Two pads for wool at x1 (the anode) and x2; when both hold wool the linked organs switch.</summary>
    static void LinkSwitch(float x1, float x2, params GameObject[] links)
    {
        GameObject pad = Make("OrganLinkSwitch", null, x2, 0);
        Add<SpriteRenderer>(pad).sprite = Blank("linkswitch");
        Add<OrganLinkSwitch>(pad);
        GameObject anode = Make("OrganLinkSwitch_Anode", null, x1, 0);
        Add<SpriteRenderer>(anode).sprite = Blank("linkswitch");
        var a = Add<OrganLinkSwitch>(anode);
        a.IsAnode = true;
        var pair = new ListSwitchData(pad);
        pair.linkswitchinterface.AddRange(links);
        a.OtherLinkSwitch.Add(pair);
    }

    /// <summary>A laser head at (x, y) turned by angle (180: shooting down), its beam long units.</summary>
    static GameObject Laser(float x, float y, float angle, float length, bool open, int switches, bool or, bool onetime, params GameObject[] links)
    {
        GameObject go = Make("OrganLaser", null, x, y);
        go.transform.localEulerAngles = new Vector3(0, 0, angle);
        GameObject head = Make("LaserHead", go.transform);
        Add<SpriteRenderer>(head).sprite = Blank("laserhead");
        Add<Animator>(head);
        Add<Animator>(Make("Laser_LightPoint", head.transform, 0, 0.5f));
        Add<SpriteRenderer>(Make("Laser_LightEndPoint", go.transform)).sprite = Blank("laserend");
        Add<SpriteRenderer>(Make("Laser_Light_Beam", go.transform, 0, 0.5f)).sprite = Blank("laserbeam");
        Make("startpoint", go.transform, 0, 0.5f);
        var laser = Add<OrganLaser>(go);
        laser.LaserLength = length;
        laser.IsOpen = open;
        Switched(laser, switches, or, onetime);
        Link(go, links);
        return go;
    }

    /// <summary>One block of spikes on the floor; the player on its top dies.</summary>
    static GameObject Spikes(float x, float y)
    {
        GameObject go = Make("OrganSpikes", null, x, y, "Wall", 8);
        Add<BoxCollider2D>(go);
        Add<SpriteRenderer>(go).sprite = Blank("spikes");
        Add<OrganSpikes>(go);
        return go;
    }

    /// <summary>A sucker at (x, y) with its four pads one unit left, right, up and down.</summary>
    static GameObject Sucker(float x, float y, bool open, int switches, bool or, bool onetime, params GameObject[] links)
    {
        GameObject go = Make("OrganSucker", null, x, y, "Wall", 8);
        Add<BoxCollider2D>(go);
        GameObject body = Make("Sucker", go.transform);
        Add<SpriteRenderer>(body).sprite = Blank("sucker");
        foreach (string light in new[] { "Sucker_InsLight", "Sucker_InsLight_2", "Sucker_InsLight_3" })
            Add<Animator>(Make(light, body.transform));
        var sucker = Add<OrganSucker>(go);
        sucker.IsOpen = open;
        Switched(sucker, switches, or, onetime);
        Link(go, links);
        return go;
    }

    /// <summary>A wind zone of size centred at (x, y): wool in it is lifted and drifts with velocity.</summary>
    static GameObject WindWall(float x, float y, Vector2 size, Vector2 velocity, bool open, int switches, bool or, bool onetime, params GameObject[] links)
    {
        GameObject go = Make("OrganWindWall", null, x, y);
        GameObject wind = Make("WindSprite", go.transform);
        Add<SpriteRenderer>(wind).sprite = Blank("wind");
        Add<Animator>(wind);
        var wall = Add<OrganWindWall>(go);
        wall.WindSize = size;
        wall.WindVelocity = velocity;
        wall.IsOpen = open;
        Switched(wall, switches, or, onetime);
        Link(go, links);
        return go;
    }

    /// <summary>A crusher block: open it lets things through, closing it presses what is inside.</summary>
    static GameObject BackBox(float x, float y, bool open, int switches, bool or, bool onetime, params GameObject[] links)
    {
        GameObject go = Make("OrganBackBox", null, x, y, "Wall", 8);
        Add<BoxCollider2D>(go);
        Add<SpriteRenderer>(go).sprite = Blank("backbox");
        Add<Animator>(go);
        var box = Add<OrganBackBox>(go);
        box.IsOpen = open;
        Switched(box, switches, or, onetime);
        Link(go, links);
        return go;
    }

    /// <summary>
    /// A claw under its roll over x: it catches what is under it at y, rises to top, runs along the rail
    /// to endx and lets go at y there. Automatic (waiting at y), or run by the linked switches (waiting at top).
    /// </summary>
    static GameObject Clamp(float x, float y, float top, float endx, float speed, bool auto, params GameObject[] links)
    {
        GameObject go = Make("OrganClamp", null, x, y);
        GameObject roll = Make("Clamp_Roll", go.transform, 0, top - y + 1);
        Add<SpriteRenderer>(Make("roll", roll.transform)).sprite = Blank("roll");
        GameObject claw = Make("Clamp", go.transform, 0, auto ? 0 : top - y);
        Add<SpriteRenderer>(claw).sprite = Blank("clamp");
        Add<Animator>(claw);
        Add<SpriteRenderer>(Make("Line", claw.transform, 0, 0.5f)).sprite = Blank("line");
        Add<BoxCollider2D>(Make("wall3", claw.transform, -0.75f, -1, "Wall", 8)).size = new Vector2(0.5f, 1);
        Add<BoxCollider2D>(Make("wall2", claw.transform, 0.75f, -1, "Wall", 8)).size = new Vector2(0.5f, 1);
        var clamp = Add<OrganClamp>(claw);
        Set(clamp, "startdownpoint", new Vector3(x, y, 0));
        Set(clamp, "startuppoint", new Vector3(x, top, 0));
        Set(clamp, "enduppoint", new Vector3(endx, top, 0));
        Set(clamp, "enddownpoint", new Vector3(endx, y, 0));
        clamp.Speed = speed;
        clamp.IsAuto = auto;
        clamp.IsOrStart = true;
        Set(clamp, "switchcount", 1);
        Link(claw, links);
        return go;
    }

    /// <summary>A wall that boxes pass, except into the flagged sides while wool is being spun.</summary>
    static GameObject BoxWall(float x, float y, bool left, bool right, bool up)
    {
        GameObject go = Make("OrganBoxWall", null, x, y, "Wall", 14);
        Add<BoxCollider2D>(go);
        Add<SpriteRenderer>(go).sprite = Blank("boxwall");
        var wall = Add<OrganBoxWall>(go);
        wall.left = left; wall.right = right; wall.up = up;
        return go;
    }

    /// <summary>A camera zone at (x, y), width * 0.4 wide and height tall, that sets the camera size.</summary>
    static GameObject CameraSet(float x, float y, int width, int height, float size)
    {
        var set = Add<OrganCameraSet>(Make("OrganCameraSet", null, x, y));
        set.CameraSetType = _CameraSetType.size;
        set.Width = width;
        set.Height = height;
        set.CameraSize = size;
        set.Speed = 1;
        return set.gameObject;
    }

    static GameObject Ghost(float x, float y)
    {
        GameObject go = Make("OrganGhostSleep", null, x, y);
        var ghost = Add<OrganGhostSleep>(go);
        GameObject child = Make("GhostSleep", go.transform);
        ghost.ghostsleepchild = child.transform;
        SpriteRenderer Part(string name)
        {
            var r = Add<SpriteRenderer>(Make(name, child.transform));
            r.sprite = Blank(name);
            r.color = new Color(1, 1, 1, 0.8f);
            return r;
        }
        ghost.ghostsleep = Part("ghostsleep");
        ghost.ghostfire1 = Part("ghostfire1");
        ghost.ghostfire2 = Part("ghostfire2");
        ghost.flyY = Curve(0, 0, 1, 1);
        ghost.speedY = 1;
        return go;
    }

    /// <summary>A tiled background behind the game UI that scrolls on its own; the canvas lays out its size once it has its script.</summary>
    static void ScrollingBack()
    {
        GameObject go = new GameObject("ScrollingBack", typeof(RectTransform));
        go.transform.SetParent(GameObject.Find("GameUI").transform, false);
        Add<TiledImage>(go).texture = new Texture2D(240, 240);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1920, 1080);
    }
}
