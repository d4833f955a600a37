// Stand-in for the Unity player on the phone (the host, see DESIGN.md "The player"): the program's entry, the frame
// loop in real time, and the console commands that play the touches, keys and native messages a phone would send.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        static readonly object gate = new object();
        static readonly Queue<string> lines = new Queue<string>();
        static bool inputEnded;
        static bool blockForInput;
        static bool hooked;
        static bool quit;
        static IEnumerator current;

        static GameObject pressed;      // NGUI object under the finger since press/touch PATH
        static bool dragged;
        static GameObject selected;     // last NGUI object pressed (gets OnSelect), where `type` writes

        public static int Main(string[] args)
        {
            string root = Environment.GetEnvironmentVariable("GAME_CONTENT_ROOT");
            if (!string.IsNullOrEmpty(root))
            {
                Engine.ContentRoot = root;
            }
            bool fast = Environment.GetEnvironmentVariable("PLAYER_FAST") == "1";
            blockForInput = fast;
            Hook();
            FirmwareServer.FromEnvironment(); // FIRMWARE_SERVER=VERSION[,FILE]: the firmware server stand-in
            Engine.LoadFirstScene("StartScene");
            new Thread(ReadInput) { IsBackground = true }.Start();
            Stopwatch clock = Stopwatch.StartNew();
            double due = 0;
            Engine.Step();
            while (!quit && !Done())
            {
                Engine.Step();
                if (!fast)
                {
                    due += 1.0 / FrameRate();
                    double ahead = due - clock.Elapsed.TotalSeconds;
                    if (ahead > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(ahead));
                    }
                    else if (ahead < -1)
                    {
                        due = clock.Elapsed.TotalSeconds;
                    }
                }
            }
            return 0;
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Enqueue(line);
            }
            lock (gate)
            {
                inputEnded = true;
                Monitor.PulseAll(gate);
            }
        }

        static void Enqueue(string line)
        {
            lock (gate)
            {
                lines.Enqueue(line);
                Monitor.PulseAll(gate);
            }
        }

        static bool Done()
        {
            lock (gate)
            {
                return inputEnded && lines.Count == 0 && current == null;
            }
        }

        static float FrameRate()
        {
            return Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
        }

        static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                Engine.BeforeFrame += OnBeforeFrame;
            }
        }

        // Runs one command (with the frames it needs) and returns when it is done; for tests and scripts.
        public static void Execute(string commandLine)
        {
            Hook();
            Enqueue(commandLine);
            do
            {
                Engine.Step();
            }
            while (current != null || lines.Count > 0);
        }

        // Forgets the queue, the finger, the keys and the pressed/selected objects (between test cases).
        public static void Reset()
        {
            lock (gate)
            {
                lines.Clear();
            }
            current = null;
            pressed = selected = null;
            dragged = false;
            quit = false;
            Input.Reset();
        }

        // Start of a frame: input states move on, then the running command goes on, or the next one starts.
        static void OnBeforeFrame()
        {
            Input.BeginFrame();
            if (current != null)
            {
                if (!Advance())
                {
                    current = null;
                }
                return;
            }
            string line = NextLine();
            if (line == null)
            {
                return;
            }
            Console.WriteLine("> " + line);
            try
            {
                current = Run(line);
            }
            catch (Exception e)
            {
                Say(e.GetType().Name + ": " + e.Message);
                return;
            }
            if (!Advance())
            {
                current = null;
            }
        }

        static bool Advance()
        {
            try
            {
                return current.MoveNext();
            }
            catch (Exception e)
            {
                Say(e.GetType().Name + ": " + e.Message);
                return false;
            }
        }

        static string NextLine()
        {
            lock (gate)
            {
                while (true)
                {
                    while (lines.Count > 0)
                    {
                        string line = lines.Dequeue().Trim();
                        if (line.Length > 0 && !line.StartsWith("#"))
                        {
                            return line;
                        }
                    }
                    if (!blockForInput || inputEnded)
                    {
                        return null;
                    }
                    Monitor.Wait(gate);
                }
            }
        }

        static void Say(string text)
        {
            Console.WriteLine("[player] " + text);
        }

        static IEnumerator Nothing()
        {
            yield break;
        }

        // A command as an iterator: each `yield return null` lets one frame run.
        static IEnumerator Run(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float a, b;
            switch (verb)
            {
                case "tap":
                    return Tap(rest);
                case "press":
                    return Press(rest);
                case "touch":
                    if (words.Length == 2 && Num(words[0], out a) && Num(words[1], out b))
                    {
                        return TouchAt(new Vector2(a, b));
                    }
                    return Press(rest);
                case "release":
                case "lift":
                    return Release();
                case "drag":
                    if (words.Length >= 3 && Num(words[words.Length - 2], out a) && Num(words[words.Length - 1], out b))
                    {
                        return Drag(string.Join(" ", words, 0, words.Length - 2), new Vector2(a, b));
                    }
                    break;
                case "move":
                    float seconds = 0;
                    if ((words.Length == 2 || words.Length == 3 && Num(words[2], out seconds))
                        && Num(words[0], out a) && Num(words[1], out b))
                    {
                        return Move(new Vector2(a, b), Frames(seconds));
                    }
                    break;
                case "type":
                    return TypeText(rest);
                case "key":
                    return Key(rest);
                case "native":
                    if (words.Length >= 2)
                    {
                        Native(words[0], words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : "");
                        return Nothing();
                    }
                    break;
                case "ar":
                    if (rest == "found" || rest == "lost")
                    {
                        if (Vuforia.TrackableBehaviour.SetTrackingAll(rest == "found") == 0)
                        {
                            Say("no active AR target");
                        }
                        return Nothing();
                    }
                    break;
                case "pause":
                    Engine.SendPause(true);
                    Engine.SendFocus(false);
                    return Nothing();
                case "resume":
                    Engine.SendPause(false);
                    Engine.SendFocus(true);
                    return Nothing();
                case "wait":
                    if (Num(rest, out a))
                    {
                        return Wait(Frames(a));
                    }
                    break;
                case "screen":
                    Console.Write(ScreenText());
                    return Nothing();
                case "quit":
                    quit = true;
                    lock (gate)
                    {
                        lines.Clear();
                    }
                    return Nothing();
            }
            Say("unknown command or arguments: " + line);
            return Nothing();
        }

        static bool Num(string s, out float v)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }

        static int Frames(float seconds)
        {
            return Math.Max(1, (int)Math.Ceiling(seconds * FrameRate() - 0.001));
        }

        static IEnumerator Wait(int frames)
        {
            for (int i = 1; i < frames; i++)
            {
                yield return null;
            }
        }

        // --- the finger ---

        static IEnumerator Tap(string path)
        {
            return Press(path, true);
        }

        static IEnumerator Press(string path, bool thenLift = false)
        {
            GameObject go = Target(path);
            if (go == null)
            {
                yield break;
            }
            if (Input.FingerDown)
            {
                LiftFinger();
                yield return null;
            }
            PutFinger(go);
            if (thenLift)
            {
                yield return null;
                LiftFinger();
            }
        }

        static IEnumerator TouchAt(Vector2 point)
        {
            if (Input.FingerDown)
            {
                LiftFinger();
                yield return null;
            }
            // A touch at bare coordinates only feeds Input and NGUI's touch position, and no
            // OnPress, OnSelect or OnClick reaches any object. NGUI's UICamera would instead
            // raycast the point and press the collider it hits.
            Input.Touch(point);
            SetNguiTouch(Camera.main, point);
        }

        static IEnumerator Release()
        {
            if (!Input.FingerDown)
            {
                Say("no finger on the screen");
                yield break;
            }
            LiftFinger();
        }

        static IEnumerator Move(Vector2 delta, int frames)
        {
            if (!Input.FingerDown)
            {
                Say("no finger on the screen");
                yield break;
            }
            Vector2 done = Vector2.zero;
            for (int i = 1; i <= frames; i++)
            {
                Vector2 step = delta * ((float)i / frames) - done;
                done = done + step;
                MoveFinger(step);
                if (i < frames)
                {
                    yield return null;
                }
            }
        }

        static IEnumerator Drag(string path, Vector2 delta)
        {
            IEnumerator press = Press(path);
            while (press.MoveNext())
            {
                yield return null;
            }
            if (!Input.FingerDown)
            {
                yield break;
            }
            yield return null;
            IEnumerator move = Move(delta, 5);
            while (move.MoveNext())
            {
                yield return null;
            }
            yield return null;
            LiftFinger();
        }

        // The object to touch, or null after saying why it takes no touch.
        static GameObject Target(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                GameObject hidden = FindAny(path, false);
                Say(hidden != null ? "'" + path + "' is not active: takes no tap" : "no object '" + path + "'");
                return null;
            }
            Collider col = go.GetComponent<Collider>();
            if (col != null && !col.enabled)
            {
                Say("'" + path + "' has its collider disabled: takes no tap");
                return null;
            }
            if (col == null && IsUI(go))
            {
                Say("'" + path + "' has no collider: takes no tap");
                return null;
            }
            return go;
        }

        static void PutFinger(GameObject go)
        {
            Camera cam;
            Vector2 point = ScreenPoint(go, out cam);
            Input.Touch(point);
            // The press goes straight to the named object, with no raycast from the screen point.
            // NGUI's UICamera sends OnPress to the first collider its raycast hits, but here a
            // widget covering this one does not take the touch.
            bool ngui = go.GetComponent<Collider>() != null && IsNguiTarget(go);
            SetNguiTouch(cam, point);
            pressed = ngui ? go : null;
            dragged = false;
            if (ngui)
            {
                if (selected != go)
                {
                    if (selected != null)
                    {
                        selected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                    }
                    selected = go;
                    go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
                }
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            }
        }

        static void MoveFinger(Vector2 step)
        {
            Input.Move(step);
            SetNguiTouch(null, Input.FingerPosition);
            if (pressed != null)
            {
                // Any move, however small, starts a drag here, while NGUI's UICamera waits until
                // the touch has moved past its drag threshold. A finger that moves at all before
                // lifting therefore sends OnDragEnd and no OnClick.
                if (!dragged)
                {
                    dragged = true;
                    pressed.SendMessage("OnDragStart", null, SendMessageOptions.DontRequireReceiver);
                }
                pressed.SendMessage("OnDrag", step, SendMessageOptions.DontRequireReceiver);
            }
        }

        static void LiftFinger()
        {
            Input.Lift();
            GameObject go = pressed;
            pressed = null;
            if (go == null)
            {
                return;
            }
            if (dragged)
            {
                go.SendMessage("OnDragEnd", null, SendMessageOptions.DontRequireReceiver);
            }
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            if (!dragged && go != null && go.activeInHierarchy)
            {
                go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        // NGUI's idea of the touch: where it is, and the camera that saw it (if it sends NGUI events).
        static void SetNguiTouch(Camera cam, Vector2 point)
        {
            if (cam != null && cam.GetComponent<UICamera>() != null)
            {
                UICamera.currentCamera = cam;
            }
            UICamera.lastTouchPosition = point;
        }

        // Where the object shows on the screen: the middle of its collider (else its position) through the camera that
        // renders its layer and has it in view (the deepest such camera), else Camera.main.
        static Vector2 ScreenPoint(GameObject go, out Camera cam)
        {
            Collider col = go.GetComponent<Collider>();
            Vector3 world = col != null ? col.WorldCenter : go.transform.position;
            cam = null;
            bool camInView = false;
            foreach (Camera c in Camera.Enabled())
            {
                if (!Shows(c, go))
                {
                    continue;
                }
                Vector3 s = c.WorldToScreenPoint(world);
                bool inView = s.z > 0 && s.x >= 0 && s.x <= c.pixelWidth && s.y >= 0 && s.y <= c.pixelHeight;
                if (cam == null || inView && !camInView || inView == camInView && c.depth > cam.depth)
                {
                    cam = c;
                    camInView = inView;
                }
            }
            if (cam == null)
            {
                cam = Camera.main;
            }
            if (cam == null)
            {
                return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            }
            return cam.WorldToScreenPoint(world);
        }

        static bool IsUI(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<UIRoot>() != null || t.GetComponent<UIPanel>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        // An object NGUI sends events to: a widget under a UI root, or a collider seen by a camera that has a UICamera.
        static bool IsNguiTarget(GameObject go)
        {
            return IsUI(go) || Camera.Enabled().Any(c => Shows(c, go) && c.GetComponent<UICamera>() != null);
        }

        // The camera renders the object: the UI root's camera renders the UI alone (NGUI's culling mask on the phone).
        static bool Shows(Camera c, GameObject go)
        {
            return c.Sees(go) && (IsUI(go) || !IsUI(c.gameObject));
        }

        // --- keys, text, native messages ---

        static IEnumerator Key(string name)
        {
            KeyCode key;
            string n = name.Equals("Enter", StringComparison.OrdinalIgnoreCase) ? "Return"
                : name.Equals("Esc", StringComparison.OrdinalIgnoreCase) ? "Escape" : name;
            if (!Enum.TryParse(n, true, out key) || int.TryParse(n, out _))
            {
                Say("no key '" + name + "'");
                yield break;
            }
            Input.PressKey(key);
        }

        static IEnumerator TypeText(string text)
        {
            UIInput input = UIInput.selection;
            if (input == null && selected != null && selected.activeInHierarchy)
            {
                input = selected.GetComponent<UIInput>();
            }
            if (input == null)
            {
                List<UIInput> inputs = Engine.AllGameObjects.Where(g => g != null && g.activeInHierarchy)
                    .Select(g => g.GetComponent<UIInput>()).Where(i => i != null).ToList();
                input = inputs.Count == 1 ? inputs[0] : null;
            }
            if (input == null)
            {
                Say("no selected text input");
                yield break;
            }
            input.value = input.value + text;
        }

        static void Native(string objectName, string method, string text)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null)
            {
                Say("no active object '" + objectName + "' for native message " + method);
                return;
            }
            go.SendMessage(method, text);
        }

        // --- finding objects by path ---

        // An active object whose hierarchy path is PATH or ends with it; "(Clone)" at the end of a name is optional.
        public static GameObject Find(string path)
        {
            return FindAny(path, true);
        }

        static GameObject FindAny(string path, bool activeOnly)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            bool fromRoot = path.StartsWith("/");
            // PATH#N: the Nth (from 1, in hierarchy order) of the objects PATH names, e.g. the copies of one list cell.
            int nth = 0, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
            {
                path = path.Substring(0, hash);
            }
            string[] parts = path.Trim('/').Split('/');
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (go != null && (!activeOnly || go.activeInHierarchy) && Matches(go.transform, parts, fromRoot))
                {
                    found.Add(go);
                }
            }
            if (nth > 0)
            {
                return nth <= found.Count ? found[nth - 1] : null;
            }
            if (found.Count > 1)
            {
                List<GameObject> whole = found.Where(g => Matches(g.transform, parts, true)).ToList();
                if (whole.Count == 1)
                {
                    return whole[0];
                }
                Say("'" + path + "' names " + found.Count + " objects: " + string.Join(", ", found.Select(PathOf)));
                return null;
            }
            return found.Count == 1 ? found[0] : null;
        }

        static bool Matches(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || BaseName(t.name) != BaseName(parts[i].Trim()))
                {
                    return false;
                }
            }
            return !fromRoot || t == null;
        }

        static string BaseName(string name)
        {
            return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7).TrimEnd() : name;
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        // --- the screen as text ---

        // The active objects under each UI root as an indented tree (labels' text, sprites, values, windows), then
        // the scene's active roots on one line.
        public static string ScreenText()
        {
            List<GameObject> all = Engine.AllGameObjects.Where(g => g != null && g.activeInHierarchy).ToList();
            List<GameObject> roots = all.Where(g => g.GetComponent<UIRoot>() != null).ToList();
            if (roots.Count == 0)
            {
                roots = all.Where(g => g.GetComponent<UIPanel>() != null && !HasPanelAbove(g)).ToList();
            }
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in roots)
            {
                Tree(sb, root.transform, 0);
            }
            sb.Append("scene: ").Append(string.Join(", ", all.Where(g => g.transform.parent == null).Select(g => g.name)));
            sb.Append('\n');
            return sb.ToString();
        }

        static bool HasPanelAbove(GameObject go)
        {
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (t.GetComponent<UIPanel>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        static void Tree(StringBuilder sb, Transform t, int depth)
        {
            sb.Append(' ', depth * 2).Append(t.name).Append(Describe(t.gameObject)).Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    Tree(sb, child, depth + 1);
                }
            }
        }

        static string Describe(GameObject go)
        {
            StringBuilder sb = new StringBuilder();
            if (go.transform.localScale != Vector3.one) sb.Append(" scale=").Append(go.transform.localScale);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is UILabel label)
                {
                    sb.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
                }
                else if (c is UISprite sprite)
                {
                    sb.Append(" sprite=").Append(sprite.spriteName);
                    if (sprite.alpha < 1f) sb.Append(" alpha=").Append(sprite.alpha.ToString("0.##", CultureInfo.InvariantCulture));
                }
                else if (c is UITexture tex)
                {
                    sb.Append(" texture=").Append(tex.mainTexture != null ? tex.mainTexture.name : "none");
                }
                else if (c is UIProgressBar bar)
                {
                    sb.Append(" value=").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture));
                }
                else if (c is UIInput input)
                {
                    sb.Append(" input=\"").Append(input.value).Append('"');
                }
                else if (c is UIToggle toggle)
                {
                    sb.Append(toggle.value ? " [on]" : " [off]");
                }
                else if (c != null && IsWindow(c.GetType()))
                {
                    object id = c.GetType().GetField("windowID")?.GetValue(c)
                        ?? c.GetType().GetProperty("windowID")?.GetValue(c);
                    sb.Append(" [window ").Append(id).Append(']');
                }
            }
            return sb.ToString();
        }

        static bool IsWindow(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                if (type.Name == "UIBaseWindow")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
