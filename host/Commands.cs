/*
 * Drives the running game from text, one command per line. Each line is split on spaces and tabs
 * and dispatched by its first word. Input is faked by writing the held keys, mouse delta and mouse
 * position that Input exposes, advancing Engine by frames or seconds so the game sees them, then
 * undoing them. Click and Set search Engine.Objects for active objects, and Screen prints what the
 * current scene shows.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The commands of shared/HOST.md, one a line.
    public static class Commands
    {
        public static void Execute(string line)
        {
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # do nothing. A command missing
            // an argument throws IndexOutOfRangeException at parts[1] or parts[2].
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                return;
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(Number(parts[1]));
                    break;
                case "hold":
                    Hold(parts[1], Number(parts[2]));
                    break;
                case "press":
                    // The keys are held for one frame's time, then one more frame runs after
                    // release so the release is seen too.
                    Hold(parts[1], Engine.FrameTime);
                    Engine.Frame();
                    break;
                case "look":
                    // The delta lasts exactly one frame and is zeroed after it, so later frames
                    // see no mouse motion.
                    Input.mouseDelta = new Vector2(Number(parts[1]), Number(parts[2]));
                    Engine.Frame();
                    Input.mouseDelta = Vector2.zero;
                    break;
                case "drag":
                    Drag(Number(parts[1]));
                    break;
                case "click":
                    // This takes the rest of the trimmed line rather than parts[1], so a label
                    // with spaces such as Level chooser stays whole.
                    Click(line.Trim().Substring(parts[0].Length).Trim());
                    break;
                case "set":
                    Set(parts[1], parts[2]);
                    break;
                case "screen":
                    Screen();
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }

        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static void Hold(string keys, float seconds)
        {
            // Keys joined by +, such as LeftShift+D, are held for the same span. Each name must
            // match a KeyCode member exactly, or Enum.Parse throws.
            string[] names = keys.Split('+');
            foreach (string name in names)
            {
                Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), name));
            }
            Engine.Run(seconds);
            foreach (string name in names)
            {
                Input.held.Remove((KeyCode)Enum.Parse(typeof(KeyCode), name));
            }
        }

        static void Drag(float dx)
        {
            // The drag starts at the screen's centre with integer halves, so a width of 1921 gives
            // 960, and the button is down for one frame there.
            Input.mousePosition = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2, 0);
            Input.held.Add(KeyCode.Mouse0);
            Engine.Frame();
            // The move is ten equal steps of one frame each: a dx of 200 moves 20 a frame and ends
            // 200 right of centre, so the drag spans twelve frames in all.
            for (int i = 0; i < 10; i++)
            {
                Input.mousePosition += new Vector3(dx / 10, 0, 0);
                Engine.Frame();
            }
            Input.held.Remove(KeyCode.Mouse0);
            Engine.Frame();
        }

        // The Button of the object named so, else the one of the object whose Text reads so.
        static void Click(string name)
        {
            Button button = null;
            // The first pass looks for an active object whose own name matches and that carries a
            // Button. The first match in Engine.Objects order wins.
            foreach (GameObject go in Engine.Objects)
            {
                if (go.activeInHierarchy && go.name == name && go.GetComponent<Button>() != null)
                {
                    button = go.GetComponent<Button>();
                    break;
                }
            }
            if (button == null)
            {
                // The second pass looks for an active Text reading the name exactly and clicks the
                // Button on it or above it, such as the Label child under each scene button.
                foreach (GameObject go in Engine.Objects)
                {
                    Text text = go.GetComponent<Text>();
                    if (go.activeInHierarchy && text != null && text.text == name && go.GetComponentInParent<Button>() != null)
                    {
                        button = go.GetComponentInParent<Button>();
                        break;
                    }
                }
            }
            // A missing or non-interactable button does nothing and runs no frame.
            if (button == null || !button.interactable)
                return;
            button.onClick.Invoke();
            Engine.Frame();
        }

        static void Set(string name, string value)
        {
            foreach (GameObject go in Engine.Objects)
            {
                // Objects of that name with neither a Slider nor a Toggle are passed over. If
                // nothing fits, nothing changes and no frame runs.
                if (!go.activeInHierarchy || go.name != name)
                    continue;
                Slider slider = go.GetComponent<Slider>();
                Toggle toggle = go.GetComponent<Toggle>();
                // A slider takes the number, while a toggle is on only for the exact word on; any
                // other word turns it off.
                if (slider != null)
                    slider.value = Number(value);
                else if (toggle != null)
                    toggle.isOn = value == "on";
                else
                    continue;
                Engine.Frame();
                return;
            }
        }

        static void Screen()
        {
            Console.WriteLine("scene " + Engine.SceneName);
            foreach (GameObject go in Engine.Objects)
            {
                // What a disabled canvas holds is not shown.
                Canvas canvas = go.GetComponentInParent<Canvas>();
                // Only the nearest Canvas on the object or above it is checked for being enabled.
                if (!go.activeInHierarchy || canvas != null && !canvas.enabled)
                    continue;
                Text text = go.GetComponent<Text>();
                Slider slider = go.GetComponent<Slider>();
                Toggle toggle = go.GetComponent<Toggle>();
                // Each object gets one line from its first enabled Text, Slider, Toggle or image,
                // and newlines are written as \n. A control and its Label child print as two
                // lines, since the Text sits on the child.
                if (On(text))
                    Console.WriteLine(Path(go.transform) + ": " + text.text.Replace("\n", "\\n"));
                else if (On(slider))
                    Console.WriteLine(Path(go.transform) + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
                else if (On(toggle))
                    Console.WriteLine(Path(go.transform) + (toggle.isOn ? ": on" : ": off"));
                else if (On(go.GetComponent<Image>()) || On(go.GetComponent<RawImage>()))
                    Console.WriteLine(Path(go.transform));
            }
        }

        static bool On(Behaviour behaviour)
        {
            return behaviour != null && behaviour.enabled;
        }

        /// <summary>
        /// Names are joined from the root down with /, for example Canvas/Pause/Resume/Label.
        /// </summary>
        static string Path(Transform transform)
        {
            if (transform.parent == null)
                return transform.gameObject.name;
            return Path(transform.parent) + "/" + transform.gameObject.name;
        }
    }
}
