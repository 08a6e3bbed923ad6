using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the part of the Unity player: starts the first scene and runs frames at a fixed step.
    /// Typed commands, one a line: wait SECONDS, click NAME, pick NAME N, down NAME, up NAME,
    /// drag NAME X Y, show, quit. NAME is an object's name or the tail of its path ("Box/Selector"),
    /// with "#N" for the N-th of several. Game time moves only with "wait" (and one frame after each
    /// other command).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            SceneTable.Register();
            EngineHost.StartScene(SceneTable.FirstScene);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                Console.WriteLine(Run(words));
            }
            EngineHost.Shutdown();
            return 0;
        }

        /// <summary>Carries out one command and tells what came of it.</summary>
        public static string Run(string[] words)
        {
            string name = words.Length > 1 ? words[1] : "";
            // The name of a click, down or up is the rest of the line, spaces and all.
            if (words[0] == "click" || words[0] == "down" || words[0] == "up") name = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "wait":
                    float seconds = float.Parse(name, CultureInfo.InvariantCulture);
                    int frames = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameStep));
                    for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) EngineHost.RunFrame();
                    return $"> waited {seconds}s, scene {EngineHost.ActiveSceneName}";
                case "click":
                    var selectable = EngineHost.Find(name)
                        .Select(o => (Component)o.GetComponent<Button>() ?? o.GetComponent<Toggle>()).FirstOrDefault(c => c != null);
                    if (selectable == null) return $"> no active button or toggle '{name}'";
                    ((UnityEngine.EventSystems.IPointerClickHandler)selectable).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
                    EngineHost.RunFrame();
                    return $"> clicked {name}";
                case "pick":
                    var dropdown = EngineHost.Find(name).Select(o => o.GetComponent<Dropdown>()).FirstOrDefault(d => d != null);
                    if (dropdown == null) return $"> no active dropdown '{name}'";
                    dropdown.value = int.Parse(words[2]);
                    EngineHost.RunFrame();
                    return $"> picked {name} {dropdown.value}";
                case "down":
                case "up":
                case "drag":
                    var position = words.Length > 3 ? new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)) : Vector2.zero;
                    if (!EngineHost.Pointer(name, words[0], position)) return $"> no active control '{name}'";
                    EngineHost.RunFrame();
                    return $"> {words[0]} {name}";
                case "show":
                    return Show();
                default:
                    return $"> unknown command '{words[0]}'";
            }
        }

        /// <summary>The active objects, indented by depth, with what their UI components show.</summary>
        public static string Show()
        {
            var sb = new StringBuilder($"> scene {EngineHost.ActiveSceneName}\n");
            string hidden = null;
            foreach (GameObject go in EngineHost.ActiveObjects())
            {
                string path = EngineHost.PathOf(go);
                // A view hidden by its CanvasGroup shows as one line, without what is under it.
                if (hidden != null && path.StartsWith(hidden + "/")) continue;
                hidden = null;
                CanvasGroup group = go.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0)
                {
                    hidden = path;
                    sb.Append(new string(' ', path.Count(c => c == '/') * 2)).Append(go.name).Append(" (hidden)\n");
                    continue;
                }
                int depth = path.Count(c => c == '/');
                var parts = new StringBuilder();
                if (go.GetComponent<Button>() != null) parts.Append(" [button]");
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null) parts.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
                Dropdown dropdown = go.GetComponent<Dropdown>();
                if (dropdown != null) parts.Append($" [dropdown {dropdown.value}]");
                if (go.GetComponent<Rigidbody2D>() != null || go.GetComponent<Collider2D>() != null) parts.Append($" at ({go.transform.position.x:F1}, {go.transform.position.y:F1})");
                Text text = go.GetComponent<Text>();
                if (text != null && text.text.Length > 0) parts.Append($" \"{text.text}\"");
                sb.Append(new string(' ', depth * 2)).Append(go.name).Append(parts).Append('\n');
            }
            return sb.ToString().TrimEnd();
        }
    }
}
