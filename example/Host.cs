// The host: Unity's part and no more. Builds the main scene ("Main Camera", "Canvas",
// "PopupCanvas", "UI Root" with Game, Engine and SDKCallback), points Config.APPCENTER_URL at the
// given app center, runs frames at 30 a second and carries out typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public class Host
    {
        public const float FrameTime = 1f / 30f;

        readonly Stopwatch m_clock = Stopwatch.StartNew();
        double m_nextFrameAt;

        public GameObject UIRoot { get; private set; }

        public Host(string appCenterUrl, string persistentDataPath)
        {
            Application.persistentDataPath = persistentDataPath;
            if (appCenterUrl != null) Config.APPCENTER_URL = appCenterUrl;

            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.AddComponent("Blur");
            new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            new GameObject("PopupCanvas", typeof(RectTransform), typeof(Canvas));
            UIRoot = new GameObject("UI Root");
            // By name: these scripts come into the build a part at a time.
            foreach (string script in new[] { "Engine", "Game", "SDKCallback" })
                if (UIRoot.AddComponent(script) == null) Console.Error.WriteLine("not in the build yet: " + script);
        }

        /// <summary>False runs frames as fast as they come (game time then runs ahead of real time).</summary>
        public bool Paced { get; set; } = true;

        /// <summary>One frame, kept to 30 a second in real time unless not Paced.</summary>
        public void Frame()
        {
            double wait = m_nextFrameAt - m_clock.Elapsed.TotalSeconds;
            if (wait > 0 && Paced) Thread.Sleep(TimeSpan.FromSeconds(wait));
            else if (!Paced) Thread.Yield();
            m_nextFrameAt = Math.Max(m_nextFrameAt, m_clock.Elapsed.TotalSeconds - FrameTime) + FrameTime;
            FrameLoop.RunFrame(FrameTime);
        }

        public void Wait(float seconds)
        {
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i < n && !FrameLoop.QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds; false when timeoutSeconds of real time
        /// run out first.</summary>
        public bool WaitUntil(Func<bool> condition, float timeoutSeconds = 30f)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < timeoutSeconds)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        static IEnumerable<GameObject> UnderCanvases()
        {
            return FrameLoop.RootObjects.Where(r => r.name == "Canvas" || r.name == "PopupCanvas").ToArray()
                .SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);
        }

        /// <summary>The newest active object under the canvases whose path ends with name; with
        /// "#N" after the name, the N-th (from 1, in the order Show lists them) of the objects that
        /// share that object's path.</summary>
        public static GameObject Find(string name)
        {
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            var found = UnderCanvases().Select(g => new { g, p = PathOf(g) }).Where(x => x.p == name || x.p.EndsWith("/" + name)).ToArray();
            var newest = found.OrderByDescending(x => x.g.GetInstanceID()).FirstOrDefault();
            if (n == 0 || newest == null) return newest?.g;
            return found.Where(x => x.p == newest.p).Select(x => x.g).ElementAtOrDefault(n - 1);
        }

        /// <summary>Every active Text, InputField and Button under the canvases, by path (with
        /// "#N" where objects share it), with its text.</summary>
        public static List<string> Show()
        {
            var lines = new List<string>();
            GameObject[] all = UnderCanvases().ToArray();
            var counts = all.GroupBy(PathOf).ToDictionary(g => g.Key, g => g.Count());
            var seen = new Dictionary<string, int>();
            foreach (GameObject go in all)
            {
                string path = PathOf(go);
                seen[path] = seen.TryGetValue(path, out int i) ? i + 1 : 1;
                if (counts[path] > 1) path += "#" + seen[path];
                foreach (Text text in go.GetComponents<Text>())
                    if (text.isActiveAndEnabled) lines.Add(path + " = " + text.text);
                foreach (InputField field in go.GetComponents<InputField>())
                    if (field.isActiveAndEnabled) lines.Add(path + " [input] " + field.text);
                foreach (Button button in go.GetComponents<Button>())
                    if (button.isActiveAndEnabled)
                        lines.Add(path + " [button" + (button.IsInteractable() ? "" : ", disabled") + "] "
                            + string.Join(" ", go.GetComponentsInChildren<Text>().Select(t => t.text)));
            }
            return lines;
        }

        /// <summary>The active pointer handlers of the object, or of its nearest parent that has
        /// any, as Unity's event system finds them; null when there are none.</summary>
        static IEventSystemHandler[] Handlers(GameObject go)
        {
            for (Transform t = go?.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<IEventSystemHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled).ToArray();
                if (handlers.Length > 0) return handlers;
            }
            return null;
        }

        /// <summary>A tap: pointer down, up and click on the object's handlers.</summary>
        public static bool Click(string name)
        {
            var handlers = Handlers(Find(name));
            if (handlers == null) return false;
            var data = new PointerEventData { pointerPress = ((Component)handlers[0]).gameObject };
            foreach (var h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(data);
            return true;
        }

        /// <summary>A drag and drop: pointer down, begin drag and drag on from's handlers, pointer
        /// up, drop on to's, end drag on from's.</summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            IEventSystemHandler[] source = Handlers(from), target = Handlers(to);
            if (source == null || target == null) return false;
            var data = new PointerEventData { pointerPress = ((Component)source[0]).gameObject, pointerDrag = ((Component)source[0]).gameObject };
            foreach (var h in source.OfType<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in source.OfType<IBeginDragHandler>()) h.OnBeginDrag(data);
            foreach (var h in source.OfType<IDragHandler>()) h.OnDrag(data);
            foreach (var h in source.OfType<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in target.OfType<IDropHandler>()) h.OnDrop(data);
            foreach (var h in source.OfType<IEndDragHandler>()) h.OnEndDrag(data);
            return true;
        }

        /// <summary>Carries out one typed command and returns what it prints.</summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            string arg = parts.Length > 1 ? parts[1] : null;
            switch (parts[0])
            {
                case "show":
                    return string.Join("\n", Show());
                case "click":
                    if (arg == null) return "usage: click NAME";
                    bool clicked = Click(arg);
                    Frame();
                    return clicked ? "" : "nothing to click: " + arg;
                case "type":
                    if (parts.Length < 2) return "usage: type NAME TEXT";
                    InputField field = Find(arg)?.GetComponent<InputField>();
                    if (field == null) return "no input field: " + arg;
                    field.Type(parts.Length > 2 ? parts[2] : "");
                    Frame();
                    return "";
                case "drag":
                    if (parts.Length < 3) return "usage: drag FROM TO";
                    bool dragged = Drag(Find(arg), Find(parts[2]));
                    Frame();
                    return dragged ? "" : "nothing to drag from " + arg + " to " + parts[2];
                case "scroll":
                    string[] xy = parts.Length > 2 ? parts[2].Split(' ') : new string[0];
                    float x, y;
                    if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return "usage: scroll NAME X Y";
                    ScrollRect scroll = Find(arg)?.GetComponent<ScrollRect>();
                    if (scroll == null) return "no scroll view: " + arg;
                    scroll.normalizedPosition = new Vector2(x, y);
                    Frame();
                    return "";
                case "wait":
                    float seconds;
                    if (arg == null || !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "usage: wait SECONDS";
                    Wait(seconds);
                    return "";
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    Frame();
                    return "";
                case "pause":
                case "resume":
                    FrameLoop.SendToAll("OnApplicationPause", parts[0] == "pause");
                    Frame();
                    return "";
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return "commands: show, click NAME, type NAME TEXT, drag FROM TO, scroll NAME X Y, wait SECONDS, back, pause, resume, quit";
            }
        }

        /// <summary>dotnet run --project example -- APPCENTER_URL [DATA_FOLDER]</summary>
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string url = args.Length > 0 ? args[0] : null;
            string data = args.Length > 1 ? args[1] : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "britero-player");
            var host = new Host(url, data);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.Add("quit");
            }) { IsBackground = true }.Start();
            while (!FrameLoop.QuitRequested)
            {
                if (lines.TryTake(out string command))
                {
                    string output = host.Execute(command);
                    if (output.Length > 0) Console.WriteLine(output);
                }
                else host.Frame();
            }
            return 0;
        }
    }
}
