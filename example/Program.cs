// The example host: starts the game at build index 0 (or the scene named on the command line), then
// reads commands from standard input, one a line, steps the frames and prints one status line after each:
//   hold KEY N | tap KEY | keydown KEY | keyup KEY | press BUTTON | release BUTTON | click BUTTON | mouse X Y | mousedown X Y |
//   mouseup X Y | wait N | quit
// --editor runs as the Unity editor (Test_GameInput reads the keyboard); otherwise as an Android phone.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.platform = args.Contains("--editor") ? RuntimePlatform.LinuxEditor : RuntimePlatform.Android;
        string start = args.FirstOrDefault(a => !a.StartsWith("--"));
        Host.Setup();
        if (start == null) Engine.LoadScene(0); else Engine.LoadScene(start);
        Engine.Step();
        Console.WriteLine(Host.Status());
        string line;
        while (!Application.isQuit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            try { if (!Host.Command(w)) break; }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Console.WriteLine(Host.Status());
        }
        return 0;
    }
}

public static partial class Host
{
    /// <summary>Runs one command; false for quit.</summary>
    public static bool Command(string[] w)
    {
        int Arg(int i, int d) { return w.Length > i ? int.Parse(w[i]) : d; }
        switch (w[0])
        {
            case "quit": return false;
            case "wait": Engine.Step(Arg(1, 1)); break;
            case "hold":
                Input.Press(Key(w[1])); Engine.Step(Arg(2, 1));
                Input.Release(Key(w[1])); Engine.Step(); break;
            case "tap": Input.Press(Key(w[1])); Engine.Step(); Input.Release(Key(w[1])); Engine.Step(); break;
            case "keydown": Input.Press(Key(w[1])); Engine.Step(); break;
            case "keyup": Input.Release(Key(w[1])); Engine.Step(); break;
            case "press": Buttons[w[1]].down(); Engine.Step(); break;
            case "release": Buttons[w[1]].up(); Engine.Step(); break;
            case "click": Buttons[w[1]].down(); Buttons[w[1]].up(); Engine.Step(); break;
            case "mouse": Input.mousePosition = new Vector3(Arg(1, 0), Arg(2, 0)); Engine.Step(); break;
            case "mousedown": Input.mousePosition = new Vector3(Arg(1, 0), Arg(2, 0)); Input.Press(KeyCode.Mouse0); Engine.Step(); Pointer?.Invoke(Input.mousePosition); break;
            case "mouseup": Input.mousePosition = new Vector3(Arg(1, 0), Arg(2, 0)); Input.Release(KeyCode.Mouse0); Engine.Step(); break;
            default: throw new ArgumentException("unknown command " + w[0] + "; buttons here: " + string.Join(" ", Buttons.Keys));
        }
        return true;
    }

    static KeyCode Key(string name)
    {
        switch (name.ToLowerInvariant())
        {
            case "left": return KeyCode.LeftArrow;
            case "right": return KeyCode.RightArrow;
            case "up": return KeyCode.UpArrow;
            case "down": return KeyCode.DownArrow;
            case "esc": return KeyCode.Escape;
            default: return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }
    }

    /// <summary>scene, player position and state, game state, coins, wool budget, stars.</summary>
    public static string Status()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        string p = player == null ? "-" : string.Format("({0:0.00}, {1:0.00}) {2}", player.transform.position.x,
            player.transform.position.y, player.GetComponent<PlayerStateControl>()?.playerstate);
        bool level = GameObject.FindObjectOfType<GameManager>() != null;
        // In the stage select: the stars each stage shows.
        ChooseMenu choose = GameObject.FindObjectOfType<ChooseMenu>();
        string stars = level ? GameManager.winstar.ToString() : choose == null ? "-" : string.Join(" ",
            Enumerable.Range(0, choose.lvstarimage.Count / 3).Select(i => choose.lvstarimage.Skip(i * 3).Take(3).Count(s => s.enabled)));
        return string.Format("scene {0} | player {1} | game {2} | coins {3} | wool {4} | stars {5}",
            Application.loadedLevelName, p, level ? GameManager.gamestate.ToString() : "-",
            GameDataManager.Init().GetPlayerCoin(), level ? GameManager.Current_LvCanBorn.ToString() : "-", stars);
    }
}
