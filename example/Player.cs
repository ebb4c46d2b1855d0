// The host's part of the program: what the Unity player does for the game. It builds the scene
// objects the code looks up, runs the frame step in real time and reads typed commands, one per
// line, to act as the user and the phone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class PlayerHost
    {
        /// <summary>
        /// "UIRoot" with a Canvas, then "Global" with the program's start (Init) and GameSdkMgr.
        /// </summary>
        public static void BuildScene()
        {
            // A camera canvas: the UI is drawn at the scale of a 10-unit-high view, so world
            // objects are not under the buttons.
            GameObject uiRoot = new GameObject("UIRoot");
            uiRoot.AddComponent<Canvas>();
            uiRoot.transform.localScale = Vector3.one * (10f / Screen.height);
            GameObject global = new GameObject("Global");
            global.AddComponent<GameSdkMgr>();
            global.AddComponent<Init>();
        }

        /// <summary>
        /// One frame: the engine step and the model's pump (through Init's Update).
        /// </summary>
        public static void Frame(float seconds)
        {
            // Continuations of the game's async code run on this thread, whoever called.
            SynchronizationContext.SetSynchronizationContext(MainThreadSynchronizationContext.Instance);
            Engine.Tick(seconds);
        }

        /// <summary>
        /// The first active object whose trailing names match PATH, under UIRoot first.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            foreach (GameObject root in Engine.Roots.OrderBy(r => r.name == "UIRoot" ? 0 : 1).ToList())
            {
                GameObject found = Find(root.transform, names);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject Find(Transform node, string[] names)
        {
            if (!node.gameObject.activeSelf)
            {
                return null;
            }
            Transform t = node;
            int i = names.Length - 1;
            while (i >= 0 && t != null && t.name == names[i])
            {
                t = t.parent;
                i--;
            }
            if (i < 0)
            {
                return node.gameObject;
            }
            foreach (Transform child in node)
            {
                GameObject found = Find(child, names);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs one command; returns the seconds to wait before the next one, or -1 to quit.
        /// </summary>
        public static float Command(string line, StringBuilder output)
        {
            SynchronizationContext.SetSynchronizationContext(MainThreadSynchronizationContext.Instance);
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return 0;
            }
            string arg = parts.Length > 1 ? parts[1] : null;
            GameObject target = null;
            if (arg != null && (parts[0] == "click" || parts[0] == "type" || parts[0] == "toggle" || parts[0] == "tap" || parts[0] == "show"))
            {
                target = Find(arg);
                if (target == null)
                {
                    output.AppendLine("not found: " + arg);
                    return 0;
                }
                // click, type and toggle act on the widget of their kind.
                Type widget = parts[0] == "click" ? typeof(Button) : parts[0] == "type" ? typeof(InputField) : parts[0] == "toggle" ? typeof(Toggle) : null;
                if (widget != null && target.GetComponent(widget) == null)
                {
                    output.AppendLine("no " + widget.Name + ": " + arg);
                    return 0;
                }
            }
            switch (parts[0])
            {
                case "click":
                    Input.mousePosition = Center(target);
                    target.GetComponent<Button>().onClick.Invoke();
                    break;
                case "type":
                    target.GetComponent<InputField>().text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "toggle":
                    target.GetComponent<Toggle>().isOn = true;
                    break;
                case "tap":
                    Input.mousePosition = target.transform.position;
                    target.SendMessage("OnMouseUpAsButton");
                    break;
                case "wait":
                    return float.Parse(arg, CultureInfo.InvariantCulture);
                case "show":
                    Show(target != null ? target.transform : GameObject.Find("UIRoot").transform, 0, output);
                    break;
                case "sdk":
                    // pause and resume are the app leaving and coming back; anything else is a
                    // message of the native side to Global.
                    if (arg == "pause" || arg == "resume")
                    {
                        Engine.SendApplicationPause(arg == "pause");
                    }
                    else
                    {
                        GameObject.Find("Global").SendMessage(arg, parts.Length > 2 ? parts[2] : "");
                    }
                    break;
                case "network":
                    Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "quit":
                    return -1;
                default:
                    output.AppendLine("unknown command: " + parts[0]);
                    break;
            }
            return 0;
        }

        private static Vector3 Center(GameObject go)
        {
            Vector3[] corners = new Vector3[4];
            (go.transform as RectTransform).GetWorldCorners(corners);
            return (corners[0] + corners[2]) / 2;
        }

        /// <summary>
        /// The active tree with what a person reads on it: texts, toggles, sprites, fills, slider values.
        /// </summary>
        public static void Show(Transform node, int depth, StringBuilder output)
        {
            if (!node.gameObject.activeSelf)
            {
                return;
            }
            StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(node.name);
            Text text = node.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                line.Append(" \"").Append(text.text).Append('"');
            }
            Toggle toggle = node.GetComponent<Toggle>();
            if (toggle != null)
            {
                line.Append(toggle.isOn ? " [x]" : " [ ]");
            }
            Image image = node.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                line.Append(" sprite=").Append(image.sprite.name);
            }
            if (image != null && image.fillAmount < 1)
            {
                line.Append(" fill=").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            }
            Slider slider = node.GetComponent<Slider>();
            if (slider != null)
            {
                line.Append(" value=").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            }
            output.AppendLine(line.ToString());
            foreach (Transform child in node)
            {
                Show(child, depth + 1, output);
            }
        }

        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            BlockingCollection<string> commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            BuildScene();
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (true)
            {
                Thread.Sleep(16);
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
                if (now < waitUntil || !commands.TryTake(out string command))
                {
                    continue;
                }
                StringBuilder output = new StringBuilder();
                float wait = Command(command, output);
                Console.Write(output.ToString());
                if (wait < 0)
                {
                    return;
                }
                waitUntil = now + wait;
            }
        }
    }
}
