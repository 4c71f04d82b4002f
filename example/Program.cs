// The start: plays the host's part. It builds the scene in code, as a Unity scene would hold it,
// with the project's own classes, then plays one frame per line of standard input and prints what
// the classes computed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using I2.Loc;
using LorreNix;
using LorreNix.Parameters;
using Solvira;
using Solvira.Utility;
using Solvira.Utility.VR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

class Program
{
    /// <summary>
    /// The objects of one scene that the input lines and the status line use.
    /// </summary>
    class Scene
    {
        /// <summary>
        /// The UI dropdown whose index the "pick" command writes directly.
        /// </summary>
        public Dropdown dropdown;
        /// <summary>
        /// Root of the camera rig; the status line prints its world pose.
        /// </summary>
        public Transform rig;
        /// <summary>
        /// Child of the rig; "head" sets its local position and yaw, so its world pose is the rig's
        /// pose plus this offset.
        /// </summary>
        public Transform camera;
    }

    static int Main(string[] args)
    {
        bool screenMode = false;
        int displays = 1;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--screen-mode": screenMode = true; break;
                // Consumes the next argument as the count; Status treats anything below 2 as
                // having no second display.
                case "--displays": displays = int.Parse(args[++i]); break;
                case "--language": LocalizationManager.CurrentLanguage = args[++i]; break;
                default:
                    Console.Error.WriteLine("usage: [--screen-mode] [--displays N] [--language NAME]");
                    return 2;
            }
        }
        // Display.displays is replaced before the scene is built, so Status can read index 1 as
        // the second display.
        Display.displays = Enumerable.Range(0, displays).Select(_ => new Display()).ToArray();

        Scene scene = Build(screenMode);
        string line;
        // The frame number goes up once per line read, empty and unreadable lines included,
        // because Engine.Frame runs after the try whatever the command did.
        for (int frame = 1; (line = Console.ReadLine()) != null; frame++)
        {
            // Trim first so leading spaces don't give an empty command; splitting into at most two
            // parts keeps the rest whole, e.g. "head 0 1.6 0 90" gives "head" and "0 1.6 0 90".
            string[] words = line.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1] : "";
            // Keys are collected fresh for each line and passed to this frame only.
            List<string> keys = new List<string>();
            try
            {
                switch (words[0])
                {
                    case "": break;
                    case "key": keys.Add(argument); break;
                    // "pick" changes only the UI dropdown and "set" only the parameter; the status
                    // line prints both values so the frame's effect on each can be compared.
                    case "pick": scene.dropdown.value = int.Parse(argument); break;
                    case "set": ParametersManager.GetParameter_Dropdown("level").value = int.Parse(argument); break;
                    case "head":
                        // Invariant culture so "1.6" parses the same under any locale; fewer than
                        // four numbers gives IndexOutOfRangeException and a non-number gives
                        // FormatException, both caught below, while extra numbers are ignored.
                        float[] pose = argument.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                        scene.camera.localPosition = new Vector3(pose[0], pose[1], pose[2]);
                        // Only yaw is set; pitch and roll are always zero.
                        scene.camera.localEulerAngles = new Vector3(0, pose[3], 0);
                        break;
                    // Fires the recenter request as the patient manager would; what happens
                    // depends on the listeners registered on it.
                    case "recenter": PatientManager.Communication.OnRecenter.Invoke(); break;
                    case "log": GameConsole.Log(argument); break;
                    case "load":
                        Engine.LoadScene();
                        // The scene is rebuilt after the load so that Status reads the new
                        // dropdown, rig and camera rather than destroyed ones.
                        scene = Build(screenMode);
                        break;
                    default: Console.WriteLine("unknown line: " + line); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("cannot read line: " + line);
            }
            // Runs even after an unknown or unreadable line, so every input line costs exactly one
            // frame.
            Engine.Frame(keys.ToArray());
            Console.WriteLine("[frame " + frame + "] " + Status(scene));
        }
        return 0;
    }

    /// <summary>
    /// English is listed first, so GetText falls back to the English text for any language other
    /// than English or French.
    /// </summary>
    static TranslatedTermList Terms(string english, string french)
    {
        return new TranslatedTermList
        {
            terms =
            {
                new TranslatedTermList.TranslatedTerm { language = "English", text = english },
                new TranslatedTermList.TranslatedTerm { language = "French", text = french }
            }
        };
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// In this engine AddComponent runs Awake at once on an active object, so fields assigned after
    /// it (the block's dropdown and parameter name, the console's panel and container) are only in
    /// place from the first frame's Start.
    /// </summary>
    static Scene Build(bool screenMode)
    {
        ParametersManager manager = new GameObject("ParametersManager").AddComponent<ParametersManager>();
        manager.parameters.Add(new Parameter
        {
            parameterID = "level",
            parameterName = Terms("Level", "Niveau"),
            parameterType = Parameter.ParameterType.DROPDOWN,
            valueDropdown = new DropdownParameter { options = { Terms("Easy", "Facile"), Terms("Medium", "Moyen"), Terms("Hard", "Difficile") } }
        });
        // The bool comes straight from the --screen-mode flag; the level dropdown starts at index
        // 0, Easy.
        manager.parameters.Add(new Parameter { parameterID = "screenMode", parameterType = Parameter.ParameterType.BOOL, valueBool = screenMode });

        GameObject levelObject = Child("Level", new GameObject("Canvas"));
        Dropdown dropdown = levelObject.AddComponent<Dropdown>();
        DropdownBlock block = levelObject.AddComponent<DropdownBlock>();
        block.Dropdown_AttachedDropdown = dropdown;
        block.controlledByParameterManager = true;
        block.parameterName = "level";
        // Each time the block raises OnValueChanged, a "[Level]" entry with its text value goes to
        // the game console.
        block.OnValueChanged.AddListener(value => GameConsole.Log("[Level] " + block.GetTextValue()));

        GameObject managers = new GameObject("Managers");
        GameConsole console = managers.AddComponent<GameConsole>();
        GameObject panel = Child("Panel", managers);
        // The panel starts hidden, so Status prints "hidden" and no rows until it is opened.
        panel.SetActive(false);
        GameObject template = Child("Template", panel);
        Child("Count", template).AddComponent<Text>();
        GameObject container = Child("Container", panel);
        container.AddComponent<OptimizedVerticalLayoutGroup>();
        console.mainPanel = panel;
        console.template = template.AddComponent<Text>();
        console.container = container.transform;
        managers.AddComponent<DontDestroyOnLoad>();

        GameObject target = new GameObject("RecenterTarget");
        // Recenter target at (2, 0.5, 3) facing yaw 90, passed to the recenter component as its
        // base position.
        target.transform.localPosition = new Vector3(2, 0.5f, 3);
        target.transform.localEulerAngles = new Vector3(0, 90, 0);
        GameObject rig = new GameObject("CameraRig");
        GameObject camera = Child("Main Camera", rig);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        // Head height 1.6 in rig space until a "head" line overrides it.
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        rig.AddComponent<SteamVR_Recenter>().basePosition = target.transform;

        new GameObject("ScreenMode").AddComponent<ScreenMode>();
        return new Scene { dropdown = dropdown, rig = rig.transform, camera = camera.transform };
    }

    /// <summary>
    /// Gives world position and the heading of the forward vector: atan2(x, z) in degrees rounded
    /// to one decimal, then brought into [0, 360); e.g. forward (-1, 0, 0) gives -90, and (-90 %
    /// 360 + 360) % 360 = 270.
    /// </summary>
    static string Pose(Transform t)
    {
        Vector3 p = t.position;
        Vector3 f = t.forward;
        double yaw = Math.Round(Math.Atan2(f.x, f.z) * 180 / Math.PI, 1);
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##}) yaw {3:0.#}", p.x, p.y, p.z, (yaw % 360 + 360) % 360);
    }

    static string Status(Scene scene)
    {
        GameConsole console = GameConsole.Instance;
        List<string> rows = new List<string>();
        for (int i = 0; i < console.container.childCount; i++)
        {
            Transform row = console.container.GetChild(i);
            // A row without a Count child gets a null count and so no suffix.
            string count = row.Find("Count")?.GetComponent<Text>().text;
            // Newlines become spaces to keep one status line per frame, e.g. "<b>[Test]
            // early</b>\n<i>before the console</i>" prints on one line, followed by " x3" when the
            // Count text is "3".
            rows.Add(row.GetComponent<Text>().text.Replace("\n", " ") + (string.IsNullOrEmpty(count) ? "" : " x" + count));
        }
        // With only one display there is no second one to report, and it prints as off.
        Display second = Display.displays.Length > 1 ? Display.displays[1] : null;
        return "dropdown " + scene.dropdown.value + ", level " + ParametersManager.GetParameter_Dropdown("level").value
            + " | rig " + Pose(scene.rig) + " | camera " + Pose(scene.camera)
            + " | panel " + (console.mainPanel.activeSelf ? "open" : "hidden") + ", " + rows.Count + " rows" + (rows.Count > 0 ? ": " + string.Join("; ", rows) : "")
            + " | display 2 " + (second != null && second.active ? "active " + second.renderingWidth + "x" + second.renderingHeight : "off")
            + ", XR " + (XRSettings.enabled ? "on" : "off")
            + ", copy camera " + (scene.camera.Find("[ScreenMode] SecondScreenCamera") != null ? "yes" : "no");
    }
}
