/*
 * The start: does the host's part of the Unity player for this game and no more. It registers
 * the three scenes with their root objects, loads Menu, and turns text commands into pointer,
 * key and lifecycle input for the engine stand-in (Host). Tests drive the game through Boot and
 * Run the same way the console program does.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Start {

    // Frames a tap holds the pointer down, and frames a swipe takes to move.
    const int TapFrames = 2;
    const int SwipeFrames = 8;

    /// <summary>
    /// Starts the game afresh with its saves in dataPath: registers Menu, Gameplay and Result and
    /// loads Menu.
    /// </summary>
    public static void Boot(string dataPath) {
        Host.Reset();
        Directory.CreateDirectory(dataPath);
        Host.PersistentDataPath = dataPath;
        // Web requests go to this machine: GAME_WEB_SERVER (host:port) when set.
        var server = Environment.GetEnvironmentVariable("GAME_WEB_SERVER");
        if(!string.IsNullOrEmpty(server))
            Host.WebServer = server;
        // Menu holds the SceneController object, which must exist before MainMenuController wakes.
        Host.RegisterScene("Menu", () => {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SceneController"));
            new GameObject("SceneRoot").AddComponent<MainMenuController>();
        });
        // The Gameplay scene's root sits at the screen's centre x.
        Host.RegisterScene("Gameplay", () => {
            var root = new GameObject("SceneRoot");
            root.transform.position = new Vector3(320f, 0f, 0f);
            root.AddComponent<GamePlay>();
        });
        Host.RegisterScene("Result", () => new GameObject("SceneRoot").AddComponent<ResultController>());
        Host.LoadScene("Menu");
    }

    /// <summary>
    /// Runs one command: tap X Y, swipe X1 Y1 X2 Y2, wait SECONDS, back, pause, resume, quit or
    /// screen (screen coordinates in pixels, origin bottom-left). Returns what the command shows
    /// (the screen for `screen`, else an empty string). Throws ArgumentException on a bad command.
    /// </summary>
    public static string Run(string commandLine) {
        var parts = commandLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if(parts.Length == 0)
            return "";
        switch(parts[0].ToLowerInvariant()) {
        case "tap": {
            Args(parts, 3);
            var p = Point(parts, 1);
            Host.SetPointer(p, true);
            Frames(TapFrames);
            Host.SetPointer(p, false);
            Host.Frame();
            break;
        }
        case "swipe": {
            Args(parts, 5);
            var from = Point(parts, 1);
            var to = Point(parts, 3);
            Host.SetPointer(from, true);
            Host.Frame();
            for(int i = 1; i <= SwipeFrames; i++) {
                float t = (float)i / SwipeFrames;
                Host.SetPointer(new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t), true);
                Host.Frame();
            }
            Host.SetPointer(to, false);
            Host.Frame();
            break;
        }
        case "wait":
            Args(parts, 2);
            Host.Wait(Number(parts[1]));
            break;
        case "back":
            Args(parts, 1);
            Host.PressKey(KeyCode.Escape);
            Host.Frame();
            break;
        case "pause":
            Args(parts, 1);
            Host.Pause(true);
            break;
        case "resume":
            Args(parts, 1);
            Host.Pause(false);
            break;
        case "quit":
            Args(parts, 1);
            Host.Quit();
            break;
        case "screen": {
            Args(parts, 1);
            var screen = Host.DescribeScreen();
            Console.WriteLine(screen);
            return screen;
        }
        default:
            throw new ArgumentException("unknown command: " + commandLine);
        }
        return "";
    }

    /// <summary>
    /// Reads commands from standard input, one a line, with a few frames between them. The saves
    /// go to the folder given as the first argument, else to one under local app data (or temp).
    /// </summary>
    public static int Main(string[] args) {
        string dataPath = args.Length > 0 ? args[0] : DefaultDataPath();
        Host.Log = s => Console.WriteLine(s);
        Boot(dataPath);
        Frames(2);
        string line;
        while((line = Console.ReadLine()) != null) {
            line = line.Trim();
            if(line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try {
                Run(line);
            }
            catch(ArgumentException e) {
                Console.WriteLine(e.Message);
                continue;
            }
            catch(Exception e) {
                Console.WriteLine(e);
            }
            if(line.StartsWith("quit", StringComparison.OrdinalIgnoreCase))
                break;
            Frames(2);
        }
        return 0;
    }

    static string DefaultDataPath() {
        var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        if(string.IsNullOrEmpty(root))
            root = Path.GetTempPath();
        return Path.Combine(root, "GameExample");
    }

    static void Frames(int count) {
        for(int i = 0; i < count; i++)
            Host.Frame();
    }

    static void Args(string[] parts, int count) {
        if(parts.Length != count)
            throw new ArgumentException("wrong number of arguments: " + string.Join(" ", parts));
    }

    static Vector2 Point(string[] parts, int index) {
        return new Vector2(Number(parts[index]), Number(parts[index + 1]));
    }

    static float Number(string text) {
        float value;
        if(!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            throw new ArgumentException("not a number: " + text);
        return value;
    }
}
