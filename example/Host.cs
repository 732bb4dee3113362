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

        /// <summary>The newest active object under the canvases whose path ends with name.</summary>
        public static GameObject Find(string name)
        {
            return UnderCanvases().Where(g => { string p = PathOf(g); return p == name || p.EndsWith("/" + name); })
                .OrderByDescending(g => g.GetInstanceID()).FirstOrDefault();
        }

        /// <summary>Every active Text, InputField and Button under the canvases, by path, with its text.</summary>
        public static List<string> Show()
        {
            var lines = new List<string>();
            foreach (GameObject go in UnderCanvases())
            {
                foreach (Text text in go.GetComponents<Text>())
                    if (text.isActiveAndEnabled) lines.Add(PathOf(go) + " = " + text.text);
                foreach (InputField field in go.GetComponents<InputField>())
                    if (field.isActiveAndEnabled) lines.Add(PathOf(go) + " [input] " + field.text);
                foreach (Button button in go.GetComponents<Button>())
                    if (button.isActiveAndEnabled)
                        lines.Add(PathOf(go) + " [button" + (button.IsInteractable() ? "" : ", disabled") + "] "
                            + string.Join(" ", go.GetComponentsInChildren<Text>().Select(t => t.text)));
            }
            return lines;
        }

        /// <summary>A tap: pointer down, up and click on the object's handlers, or on its nearest
        /// parent that has any, as Unity's event system does.</summary>
        public static bool Click(string name)
        {
            GameObject go = Find(name);
            for (Transform t = go?.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<IEventSystemHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                var data = new PointerEventData { pointerPress = t.gameObject };
                foreach (var h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(data);
                foreach (var h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(data);
                foreach (var h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(data);
                return true;
            }
            return false;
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
                    return "commands: show, click NAME, type NAME TEXT, wait SECONDS, back, pause, resume, quit";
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
