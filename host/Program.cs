// The start: does the Unity player's part for the game's scripts (scenes by build index, frames, the device's input and screen).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// Runs the game from a script of one-line commands: Main boots scene 0 and hands each line to
    /// Run, and each command ends by advancing the engine through Engine.Step in whole FrameTime
    /// steps, so work the game schedules for the next frame runs before the next command.
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Root prefabs (paths under src/Resources) of each scene, by build index (FenleLio.Loading.SceneName).</summary>
        public static readonly Dictionary<int, string[]> Scenes = new Dictionary<int, string[]>
        {
            [0] = new[] { "CanvasController", "Scenes/Preloader" },
            [1] = new string[0],
            [2] = new[] { "Scenes/GameScene", "Fight/NetworkConnection" },
            [3] = new[] { "Scenes/HeroScene" },
            [4] = new[] { "Fight/InGameSceneManager", "Fight/NetworkConnection", "Fight/InGame" },
            // The developers' tool scenes (reached with `call LoadingController.LoadSceneNow N`).
            [5] = new[] { "Tools/MainActivity" },
            [6] = new[] { "Tools/ItemTester" },
            [7] = new[] { "Tools/PhotoBooth" },
            [8] = new[] { "Tools/NetworkTransportHandler" },
            [9] = new[] { "Tools/HierarchyScaner", "Tools/MoveScaleToKids", "Tools/DuplicateTilled", "Tools/animationTweaker", "Tools/SetCellSize", "Tools/PointDrawer" },
        };

        public static int Main(string[] args)
        {
            string input = null, save = "save", backend = "backend";
            // The flags --save, --backend and --device each take the following argument as their
            // value; any other argument names the command file, and the last such argument wins.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save") save = args[++i];
                else if (args[i] == "--backend") backend = args[++i];
                else if (args[i] == "--device") Engine.DeviceId = args[++i];
                else input = args[i];
            }
            Boot(save, backend);
            TextReader reader = input == null ? Console.In : new StreamReader(input);
            for (string line; (line = reader.ReadLine()) != null;)
            {
                // Blank lines and lines starting with // are skipped without being echoed.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("//")) continue;
                Console.WriteLine("> " + line.Trim());
                // A failing command prints its message after "! " and the script goes on with the
                // next line.
                try { Run(line); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
                // When the game has asked to quit, Main returns at once and skips the closing Quit
                // call.
                if (Engine.QuitRequested) return 0;
            }
            Quit();
            return 0;
        }

        /// <summary>Sets the save and backend folders, registers the scenes and loads scene 0.</summary>
        public static void Boot(string saveFolder, string backendFolder)
        {
            // Both folders are made absolute and created if missing, all before scene 0 loads, so
            // its scripts already see them.
            Application.persistentDataPath = Path.GetFullPath(saveFolder);
            Engine.BackendFolder = Path.GetFullPath(backendFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Engine.BackendFolder);
            foreach (var s in Scenes) Engine.RegisterScene(s.Key, s.Value);
            Engine.LoadNow(0);
        }

        public static void Wait(float seconds)
        {
            // The count is seconds divided by FrameTime, rounded, but at least one: wait 1 gives
            // 30 steps, and wait 0.01 rounds to 0 but still gives 1; a quit request stops the loop
            // early.
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i < n && !Engine.QuitRequested; i++) Engine.Step(FrameTime);
        }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationPause", true);
            Application.Quit();
        }

        /// <summary>One input command: wait, call, click, text, stroke, key, gui, screen, quit.</summary>
        public static void Run(string line)
        {
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // rest is the line after the command word, so click names and text values may contain
            // spaces.
            string rest = line.Trim().Substring(parts[0].Length).Trim();
            switch (parts[0])
            {
                case "wait": Wait(float.Parse(parts[1], CultureInfo.InvariantCulture)); break;
                case "call": Call(parts[1], parts.Skip(2).ToArray()); Engine.Step(FrameTime); break;
                case "click": Click(rest); Engine.Step(FrameTime); break;
                case "text":
                    {
                        // The first active input field with that name gets everything after the
                        // name: text Name Ann Lee sets field Name to Ann Lee.
                        var field = Live<TMPro.TMP_InputField>().FirstOrDefault(f => f.name == parts[1]) ?? throw new Exception("no input field " + parts[1]);
                        field.text = rest.Substring(parts[1].Length).Trim();
                        Engine.Step(FrameTime);
                        break;
                    }
                case "stroke": Stroke(parts.Skip(1).Select(ParsePoint).ToList()); break;
                case "key":
                    {
                        // Key names match without regard to case; the key is held for one frame
                        // and released on the next.
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
                        Input.SetKey(key, true); Engine.Step(FrameTime);
                        Input.SetKey(key, false); Engine.Step(FrameTime);
                        break;
                    }
                case "gui":
                    GUILayout.Pressed = parts.Length > 1 ? parts[1] : null;
                    GUILayout.PressedIndex = parts.Length > 2 ? int.Parse(parts[2]) : 1;
                    // Labels are cleared first, so only those gathered during this OnGUI pass are
                    // printed.
                    GUILayout.Labels.Clear();
                    Engine.Broadcast("OnGUI");
                    // A name that is still set with a positive index after the broadcast is
                    // reported as no such button, without an exception.
                    if (GUILayout.Pressed != null && GUILayout.PressedIndex > 0) Console.WriteLine("(no button " + parts[1] + ")");
                    foreach (string label in GUILayout.Labels) Console.WriteLine("  " + label);
                    break;
                case "screen": Console.Write(Screen()); break;
                case "quit": Quit(); break;
                default: throw new Exception("unknown command " + parts[0]);
            }
        }

        static List<T> Live<T>() where T : Component => Engine.Behaviours<T>().Where(c => c.gameObject.activeInHierarchy).ToList();

        /// <summary>What a button's inspector-wired click or the editor does: a public method, or a non-public instance one, on the live component of that type.</summary>
        public static object Call(string target, params string[] args)
        {
            int dot = target.LastIndexOf('.');
            // The target splits at the last dot: Shop.Panel.Open gives type Shop.Panel, matched by
            // simple or full name, and method Open.
            string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
            var comps = Engine.Behaviours<MonoBehaviour>().Where(c => c.GetType().Name == typeName || c.GetType().FullName == typeName).ToList();
            // An instance on an active object is preferred; an inactive one is used only when no
            // active one exists.
            MonoBehaviour comp = comps.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? comps.FirstOrDefault()
                ?? throw new Exception("no live " + typeName);
            // Picks the first method with that name that is public, or non-public but not static,
            // and that accepts the number of arguments given; for example, M(int a, bool b =
            // false) accepts one or two.
            MethodInfo m = comp.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == method && (x.IsPublic || !x.IsStatic) && x.GetParameters().Count(p => !p.HasDefaultValue) <= args.Length && x.GetParameters().Length >= args.Length)
                ?? throw new Exception("no " + typeName + "." + method + " taking " + args.Length + " arguments");
            // Arguments fill the parameters in order, and any parameters left over take their
            // declared defaults.
            object[] values = m.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            // DoNotWrapExceptions lets the game's own exception reach the "! " line in Main
            // instead of a TargetInvocationException.
            return m.Invoke(m.IsStatic ? null : comp, BindingFlags.DoNotWrapExceptions, null, values, null);
        }

        static object Convert(string s, Type t)
        {
            // Enum values parse by name without regard to case; other types go through ChangeType
            // with the invariant culture, so "2.5" becomes the float 2.5 on any machine.
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        public static void Click(string name)
        {
            // When several active buttons share the same name, the last one in Engine.Behaviours
            // order is clicked.
            var button = Live<UnityEngine.UI.Button>().LastOrDefault(b => b.name == name) ?? throw new Exception("no active button " + name);
            // A disabled button only prints a note; the command still counts as done, and Run
            // still steps a frame.
            if (!button.interactable) { Console.WriteLine("(button " + name + " is not interactable)"); return; }
            button.onClick.Invoke();
        }

        static Vector2 ParsePoint(string p)
        {
            string[] xy = p.Split(',');
            return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }

        /// <summary>Presses at the first point, drags through the others (a frame each), releases at the last.</summary>
        public static void Stroke(List<Vector2> points)
        {
            // n points take n + 1 frames: one to press, one for each further point, and one to
            // release; a single point presses and releases on consecutive frames.
            Input.SetMousePosition(points[0]);
            Input.SetMouseButton(0, true);
            Engine.Step(FrameTime);
            foreach (Vector2 p in points.Skip(1)) { Input.SetMousePosition(p); Engine.Step(FrameTime); }
            Input.SetMouseButton(0, false);
            Engine.Step(FrameTime);
        }

        /// <summary>The active panels and the texts shown on them.</summary>
        public static string Screen()
        {
            var sb = new System.Text.StringBuilder();
            // Panels are shown behaviours whose type derives from a class named UI_PanelBase.
            var panels = Live<MonoBehaviour>().Where(p => IsPanel(p) && Shown(p)).ToList();
            foreach (MonoBehaviour panel in panels)
            {
                sb.AppendLine("[" + panel.name + "]");
                foreach (Component t in panel.GetComponentsInChildren<Component>())
                {
                    // GetComponentsInChildren also returns the panel's own components; only
                    // TMP_Text and UI.Text components supply text.
                    string text = t is TMPro.TMP_Text tmp ? tmp.text : t is UnityEngine.UI.Text ut ? ut.text : null;
                    if (string.IsNullOrWhiteSpace(text) || !Shown(t)) continue;
                    // A text inside a shown panel nested in this one is skipped here, since it is
                    // listed under that inner panel.
                    if (panels.Any(p => p != panel && p.transform.IsChildOf(panel.transform) && t.transform.IsChildOf(p.transform))) continue;
                    // Line breaks become " | " so that each text stays on one output line.
                    sb.AppendLine("  " + t.name + ": " + text.Replace("\n", " | "));
                }
            }
            return sb.ToString();
        }

        /// <summary>Active and not under a switched-off Canvas.</summary>
        static bool Shown(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return false;
            // Every ancestor up to the root is checked, so any disabled Canvas above hides the
            // component.
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return false;
            return true;
        }

        static bool IsPanel(MonoBehaviour b)
        {
            // Only the type name is compared along the base chain, so a class named UI_PanelBase
            // in any namespace counts.
            for (Type t = b.GetType(); t != null; t = t.BaseType) if (t.Name == "UI_PanelBase") return true;
            return false;
        }
    }
}
