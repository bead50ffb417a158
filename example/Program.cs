// The console host: does the engine's part for the game. It starts the content server stand-in and
// points the game at it, registers a builder for each scene, builds the "__app" root, then reads
// commands from standard input and prints the screen after each.
using System;
using System.Linq;
using Cdn;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Kept between Main and Run so the offline and online commands stop and restart the same
    /// listener; it is built even with --offline, so its port and URLs exist either way.
    /// </summary>
    static ContentServer server;

    public static int Main(string[] args)
    {
        var desktop = args.Contains("--desktop");
        var dataIndex = Array.IndexOf(args, "--data");
        if (dataIndex >= 0)
        {
            Application.dataRoot = args[dataIndex + 1];
        }
        // Without --desktop the game is told it runs on an Android handheld; with it, on a Linux
        // desktop player.
        Application.platform = desktop ? RuntimePlatform.LinuxPlayer : RuntimePlatform.Android;
        SystemInfo.deviceType = desktop ? DeviceType.Desktop : DeviceType.Handheld;
        // Every log message reaches standard output prefixed by its type, e.g. "[Log] ...".
        Application.logMessageReceived += (message, stackTrace, type) => Console.WriteLine("[" + type + "] " + message);

        server = new ContentServer();
        // With --offline nothing listens on the probed port, yet the URLs below are still handed
        // to the game, so its requests get no answer.
        if (!args.Contains("--offline"))
        {
            server.Start();
        }
        Environment.SetEnvironmentVariable("CDN_BASE_PATH", server.AssetsUrl);
        RemoteSettings.Url = server.SettingsUrl;

        // Builders are registered and the URLs set before the root is activated, because
        // activation wakes Gameflow, which starts the game.
        Scenes.Register();
        Scenes.BuildApp().SetActive(true);
        // One unit of engine time, the same unit the wait command takes, passes before the first
        // screen is printed.
        Engine.Run(1f);
        Print();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // Splits at most once, at the first run of spaces: "toggle Music on" gives "toggle"
            // and "Music on".
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            if (parts[0] == "quit")
            {
                break;
            }
            // A failing command, such as an unknown key name or a missing object, is logged; the
            // loop keeps reading and the screen still prints.
            try
            {
                Run(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Print();
        }
        return 0;
    }

    static void Run(string command, string argument)
    {
        // Only toggle and select use these words: "Music on" gives "Music" and "on".
        var words = argument.Split(' ');
        switch (command)
        {
            case "click":
                // The whole argument is the object's name, so click works with names that contain
                // spaces.
                var button = Find<Button>(argument);
                if (button == null || !button.interactable)
                {
                    Console.WriteLine("(no button " + argument + " to press)");
                    break;
                }
                button.onClick.Invoke();
                break;
            case "tap":
                // Tap sends a pointer-down to the front-most active handler, whatever its object's
                // name.
                Find<IPointerDownHandler>(null)?.OnPointerDown(new PointerEventData());
                break;
            case "key":
                Input.Press(Enum.Parse<KeyCode>(argument));
                break;
            case "hold":
            case "release":
                Input.Hold(Enum.Parse<KeyCode>(argument), command == "hold");
                break;
            case "toggle":
                // Any word other than "on" switches the toggle off.
                Find<Toggle>(words[0]).isOn = words[1] == "on";
                break;
            case "select":
                // The number is the option's index, the same value Print shows before "of".
                Find<Dropdown>(words[0]).value = int.Parse(words[1]);
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same whatever the machine's locale.
                Engine.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "debug":
                typeof(SROptions).GetMethod(argument).Invoke(SROptions.Current, null);
                break;
            case "pick":
            case "cancel":
                // pick answers the file browser with the rest of the line as the path; cancel
                // answers with null.
                FileBrowser.Answer(command == "pick" ? argument : null);
                break;
            case "focus":
                Engine.ApplicationFocus(argument == "on");
                break;
            case "offline":
                server.Stop();
                break;
            case "online":
                server.Start();
                break;
        }
        // Every command, unknown ones too, is followed by half a unit of engine time, so its
        // effects show in the print that follows.
        Engine.Run(0.5f);
    }

    /// <summary>
    /// The front-most active component of that type whose object has that name (any name for null).
    /// </summary>
    static T Find<T>(string name) where T : class
    {
        // Keeps only objects active in the hierarchy and, unless name is null, named exactly so;
        // LastOrDefault takes the last match in AllObjects' order, so of two active buttons named
        // Close the later one is pressed.
        return Engine.AllObjects().Where(go => go.activeInHierarchy && (name == null || go.name == name))
            .Select(go => go.GetComponent<T>()).LastOrDefault(c => c != null);
    }

    static void Print()
    {
        // The header names the active scene and the screen size, e.g. "== Store (1080x1920)".
        Console.WriteLine("== " + SceneManager.GetActiveScene().name + " (" + Screen.width + "x" + Screen.height + ")");
        foreach (var root in Engine.Roots)
        {
            Print(root, 0);
        }
        Console.WriteLine("==");
    }

    static void Print(GameObject go, int depth)
    {
        // An inactive object hides its whole subtree, so inactive dialogs and Prefabs holders
        // never print.
        if (!go.activeSelf)
        {
            return;
        }
        var indent = new string(' ', depth * 2);
        var name = go.name;
        // Each recognised component gives its own line, in component order, so one object can
        // print more than once.
        foreach (var component in go.GetComponents<Component>())
        {
            switch (component)
            {
                case TMP_Text text:
                    Console.WriteLine(indent + "text " + name + ": " + text.text);
                    break;
                case Button button:
                    Console.WriteLine(indent + "button " + name + (button.interactable ? "" : " (disabled)"));
                    break;
                case Toggle toggle:
                    Console.WriteLine(indent + "toggle " + name + ": " + (toggle.isOn ? "on" : "off"));
                    break;
                case Slider slider:
                    Console.WriteLine(indent + "slider " + name + ": " + slider.value);
                    break;
                case Dropdown dropdown:
                    Console.WriteLine(indent + "dropdown " + name + ": " + dropdown.value + " of " + string.Join(" | ", dropdown.options.Select(o => o.text)));
                    break;
                case RawImage image:
                    // A RawImage shows its texture size, or its colour when it has no texture, and
                    // its x offset only when that offset is not zero.
                    Console.WriteLine(indent + "image " + name + ": " + (image.texture != null ? image.texture.width + "x" + image.texture.height : "colour " + Hex(image.color))
                        + (go.transform.localPosition.x != 0 ? " x=" + go.transform.localPosition.x : string.Empty));
                    break;
                case Image _:
                    Console.WriteLine(indent + "image " + name);
                    break;
                case AudioSource audio:
                    // A source that is not playing but whose time is past zero counts as paused.
                    Console.WriteLine(indent + "audio " + name + ": " + (audio.clip?.name ?? "none") + (audio.isPlaying ? " playing" : audio.time > 0 ? " paused" : " stopped"));
                    break;
            }
        }
        foreach (Transform child in go.transform)
        {
            Print(child.gameObject, depth + 1);
        }
    }

    static string Hex(Color c)
    {
        // Each channel is scaled by 255, rounded and written as two hex digits: (1, 0.5, 0, 1)
        // gives 255, 128, 0, 255 and so "#FF8000FF".
        return "#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
    }
}
