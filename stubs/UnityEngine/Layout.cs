// Stand-in for Unity's scene and prefab files: reads the plain text layouts described in DESIGN.md (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class Layout
    {
        sealed class Node
        {
            public string name;
            public int line;
            public int depth;
            public readonly List<KeyValuePair<string, string>> attrs = new List<KeyValuePair<string, string>>();
            public readonly List<Comp> comps = new List<Comp>();
            public readonly List<Node> children = new List<Node>();
            public Node parent;
            public GameObject go;
        }

        sealed class Comp
        {
            public string type;
            public readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            public Component component;
        }

        sealed class Context
        {
            public string file;
            public List<Node> roots;
            public Node node;
            public int line;
        }

        static Dictionary<string, Type> types;

        internal static GameObject LoadPrefab(string file)
        {
            List<Node> roots = Build(file);
            return roots.Count > 0 ? roots[0].go : null;
        }

        internal static void LoadScene(string sceneName)
        {
            string file = Path.Combine(Engine.ContentRoot, "Scenes", sceneName + ".scene");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            List<Node> roots = Build(file);
            foreach (Node r in roots)
            {
                SetInScene(r);
                Engine.AddRoot(r.go);
            }
            foreach (Node r in roots) r.go.RefreshActive();
        }

        static void SetInScene(Node n)
        {
            n.go.isAsset = false;
            foreach (Node c in n.children) SetInScene(c);
        }

        // ---- reading the file ----

        static List<Node> Build(string file)
        {
            var roots = new List<Node>();
            var stack = new List<Node>();
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string raw = StripComment(lines[i].Replace("\t", "  "));
                if (raw.Trim().Length == 0) continue;
                int indent = raw.Length - raw.TrimStart(' ').Length;
                Node n = ParseLine(raw.Trim(), i + 1);
                n.depth = indent / 2;
                while (stack.Count > 0 && stack[stack.Count - 1].depth >= n.depth) stack.RemoveAt(stack.Count - 1);
                if (stack.Count == 0) roots.Add(n);
                else
                {
                    n.parent = stack[stack.Count - 1];
                    n.parent.children.Add(n);
                }
                stack.Add(n);
            }
            var ctx = new Context { file = Path.GetFileName(file), roots = roots };
            foreach (Node r in roots) Create(r, null, ctx);
            foreach (Node r in roots) Fill(r, ctx);
            return roots;
        }

        static string StripComment(string s)
        {
            if (s.TrimStart().StartsWith("#")) return "";
            int depth = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') quote = !quote;
                else if (quote) continue;
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (c == '#' && depth <= 0 && i > 0 && s[i - 1] == ' ') return s.Substring(0, i);
            }
            return s;
        }

        static Node ParseLine(string s, int line)
        {
            var n = new Node { line = line };
            int colon = IndexAtTop(s, ':', 0);
            string head = colon < 0 ? s : s.Substring(0, colon).Trim();
            if (head.EndsWith("]") && head.IndexOf('[') >= 0)
            {
                int open = head.LastIndexOf('[');
                string attrs = head.Substring(open + 1, head.Length - open - 2);
                head = head.Substring(0, open).Trim();
                foreach (string piece in attrs.Split(',', ';'))
                {
                    string p = piece.Trim();
                    if (p.Length == 0) continue;
                    int eq = p.IndexOf('=');
                    if (eq < 0 && p != "inactive" && n.attrs.Count > 0)
                    {
                        var last = n.attrs[n.attrs.Count - 1];
                        n.attrs[n.attrs.Count - 1] = new KeyValuePair<string, string>(last.Key, last.Value + "," + p);
                    }
                    else if (eq < 0) n.attrs.Add(new KeyValuePair<string, string>(p, ""));
                    else n.attrs.Add(new KeyValuePair<string, string>(p.Substring(0, eq).Trim(), p.Substring(eq + 1).Trim()));
                }
            }
            n.name = head;
            if (colon < 0) return n;
            foreach (string token in SplitTop(s.Substring(colon + 1), ' '))
            {
                string t = token.Trim();
                if (t.Length == 0) continue;
                int paren = t.IndexOf('(');
                var comp = new Comp { type = paren < 0 ? t : t.Substring(0, paren).Trim() };
                if (paren >= 0)
                {
                    string args = t.Substring(paren + 1, t.LastIndexOf(')') - paren - 1);
                    foreach (string a in SplitTop(args, ';'))
                    {
                        int eq = a.IndexOf('=');
                        if (eq > 0) comp.fields.Add(new KeyValuePair<string, string>(a.Substring(0, eq).Trim(), a.Substring(eq + 1).Trim()));
                    }
                }
                n.comps.Add(comp);
            }
            return n;
        }

        static int IndexAtTop(string s, char sep, int start)
        {
            int depth = 0;
            bool quote = false;
            for (int i = start; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') quote = !quote;
                else if (quote) continue;
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (c == sep && depth == 0) return i;
            }
            return -1;
        }

        static List<string> SplitTop(string s, char sep)
        {
            var parts = new List<string>();
            int start = 0;
            for (int i; (i = IndexAtTop(s, sep, start)) >= 0; start = i + 1) parts.Add(s.Substring(start, i - start));
            parts.Add(s.Substring(start));
            // a space before '(' belongs to the component: "Type (a=b)"
            for (int i = parts.Count - 1; i > 0 && sep == ' '; i--)
            {
                if (parts[i].StartsWith("(")) { parts[i - 1] += parts[i]; parts.RemoveAt(i); }
            }
            return parts;
        }

        // ---- making the objects ----

        static void Create(Node n, GameObject parent, Context ctx)
        {
            GameObject go = new GameObject(n.name, false);
            n.go = go;
            if (parent != null) go.transform.SetParent(parent.transform, false);
            Transform t = go.transform;
            ctx.line = n.line;
            foreach (var a in n.attrs)
            {
                switch (a.Key)
                {
                    case "inactive": go.SetActive(false); break;
                    case "tag": go.tag = a.Value; break;
                    case "layer":
                        int layer;
                        go.layer = int.TryParse(a.Value, out layer) ? layer : LayerMask.NameToLayer(a.Value);
                        break;
                    case "pos": t.localPosition = (Vector3)Convert(a.Value, typeof(Vector3), ctx); break;
                    case "rot": t.localRotation = Quaternion.Euler((Vector3)Convert(a.Value, typeof(Vector3), ctx)); break;
                    case "scale": t.localScale = (Vector3)Convert(a.Value, typeof(Vector3), ctx); break;
                    default: Error(ctx, "unknown attribute '" + a.Key + "'"); break;
                }
            }
            foreach (Comp c in n.comps)
            {
                Type type = FindType(c.type);
                if (type == null) Error(ctx, "unknown component '" + c.type + "'");
                else c.component = type == typeof(Transform) ? t : go.AddComponentSilent(type);
            }
            foreach (Node child in n.children) Create(child, go, ctx);
        }

        static void Fill(Node n, Context ctx)
        {
            ctx.node = n;
            ctx.line = n.line;
            foreach (Comp c in n.comps)
            {
                if (c.component == null) continue;
                foreach (var f in c.fields) SetMember(c.component, f.Key, f.Value, ctx);
            }
            foreach (Node child in n.children) Fill(child, ctx);
        }

        static void Error(Context ctx, string message)
        {
            Debug.LogError("layout " + ctx.file + ":" + ctx.line + ": " + message);
        }

        static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (Type t in typeof(Layout).Assembly.GetTypes())
                {
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                    types[t.FullName.Replace('+', '.')] = t;
                    Type old;
                    if (!types.TryGetValue(t.Name, out old) || old.Namespace != null && t.Namespace == null) types[t.Name] = t;
                }
            }
            Type found;
            return types.TryGetValue(name, out found) ? found : null;
        }

        // ---- values ----

        static void SetMember(object target, string name, string value, Context ctx)
        {
            const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                PropertyInfo p = f == null ? t.GetProperty(name, Any) : null;
                if (f == null && (p == null || !p.CanWrite)) continue;
                try
                {
                    if (f != null) f.SetValue(target, Convert(value, f.FieldType, ctx));
                    else p.SetValue(target, Convert(value, p.PropertyType, ctx));
                }
                catch (Exception ex)
                {
                    Error(ctx, "can't set " + name + ": " + (ex.InnerException ?? ex).Message);
                }
                return;
            }
            Error(ctx, target.GetType().Name + " has no field '" + name + "'");
        }

        static readonly string[][] memberSets =
        {
            new[] { "x", "y", "z", "w" }, new[] { "r", "g", "b", "a" }, new[] { "x", "y", "width", "height" }
        };

        static object Convert(string s, Type type, Context ctx)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') return s.Substring(1, s.Length - 2);
            try
            {
                if (type == typeof(string)) return s;
                if (type == typeof(object)) return s;
                if (type == typeof(bool)) return bool.Parse(s);
                if (type.IsEnum) return Enum.Parse(type, s, true);
                if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                if (typeof(Object).IsAssignableFrom(type) || type.IsInterface) return Reference(s, type, ctx);
                if (type == typeof(AnimationCurve)) return Curve(s);
                if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return List(s, type, ctx);
                if (s.StartsWith("{")) return Record(s, type, ctx);
                if (type == typeof(Quaternion) && s.Split(',').Length == 3) return Quaternion.Euler((Vector3)Convert(s, typeof(Vector3), ctx));
                if (type.IsValueType) return Numbers(s, type);
            }
            catch (Exception ex)
            {
                Error(ctx, "bad value '" + s + "' for " + type.Name + " (" + ex.Message + ")");
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            Error(ctx, "can't read a " + type.Name + " from '" + s + "'");
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        static object Numbers(string s, Type type)
        {
            object box = Activator.CreateInstance(type);
            float[] v;
            bool colour = s.StartsWith("#");
            if (colour)
            {
                string hex = s.Substring(1);
                v = new float[hex.Length / 2];
                for (int i = 0; i < v.Length; i++) v[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
            }
            else v = Array.ConvertAll(s.Split(','), x => float.Parse(x.Trim(), CultureInfo.InvariantCulture));
            foreach (string[] names in memberSets)
            {
                if (!HasMember(type, names[0]) || !HasMember(type, names[1])) continue;
                bool rgba = names[0] == "r";
                for (int i = 0; i < names.Length; i++)
                {
                    if (!HasMember(type, names[i])) continue;
                    float x = i < v.Length ? v[i] : rgba && i == 3 ? 1f : 0f;
                    SetNumber(box, names[i], colour || !rgba || type.Name != "Color32" ? x : x / 255f);
                }
                return box;
            }
            throw new FormatException("not a vector type");
        }

        static bool HasMember(Type type, string name)
        {
            return type.GetField(name) != null || type.GetProperty(name) != null;
        }

        static void SetNumber(object box, string name, float v)
        {
            Type type = box.GetType();
            FieldInfo f = type.GetField(name);
            Type nt = f != null ? f.FieldType : type.GetProperty(name).PropertyType;
            object value = nt == typeof(byte) ? (object)(byte)Math.Round(v * 255f) : System.Convert.ChangeType(v, nt, CultureInfo.InvariantCulture);
            if (f != null) f.SetValue(box, value);
            else type.GetProperty(name).SetValue(box, value);
        }

        static AnimationCurve Curve(string s)
        {
            int open = s.IndexOf('(');
            string inner = s.Substring(open + 1, s.LastIndexOf(')') - open - 1);
            var keys = new List<Keyframe>();
            foreach (string k in inner.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] tv = k.Split(':');
                keys.Add(new Keyframe(float.Parse(tv[0], CultureInfo.InvariantCulture), float.Parse(tv[1], CultureInfo.InvariantCulture)));
            }
            return new AnimationCurve(keys.ToArray());
        }

        static object List(string s, Type type, Context ctx)
        {
            Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var items = new List<object>();
            string inner = s.StartsWith("[") ? s.Substring(1, s.LastIndexOf(']') - 1) : s;
            if (inner.Trim().Length > 0)
            {
                foreach (string part in SplitTop(inner, '|')) items.Add(Convert(part, et, ctx));
            }
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object o in items) list.Add(o);
            return list;
        }

        static object Record(string s, Type type, Context ctx)
        {
            object o = Activator.CreateInstance(type, true);
            string inner = s.Substring(1, s.LastIndexOf('}') - 1);
            foreach (string a in SplitTop(inner, ';'))
            {
                int eq = a.IndexOf('=');
                if (eq > 0) SetMember(o, a.Substring(0, eq).Trim(), a.Substring(eq + 1).Trim(), ctx);
            }
            return o;
        }

        static object Reference(string s, Type type, Context ctx)
        {
            if (s.Length == 0 || s == "null") return null;
            if (s.StartsWith("res:"))
            {
                Object asset = Resources.Load(s.Substring(4), type.IsInterface ? typeof(Object) : type);
                if (asset == null) Error(ctx, "no resource '" + s.Substring(4) + "' of type " + type.Name);
                return asset;
            }
            if (!s.StartsWith("@")) throw new FormatException("object references start with @ or res:");
            GameObject go = Find(s.Substring(1).Trim(), ctx);
            if (go == null)
            {
                Error(ctx, "no object '" + s + "'");
                return null;
            }
            if (type.IsAssignableFrom(typeof(GameObject))) return go;
            object c = go.GetComponent(type.IsInterface ? typeof(Component) : type);
            if (type.IsInterface)
            {
                c = null;
                foreach (Component x in go.ComponentList) if (type.IsInstanceOfType(x)) { c = x; break; }
            }
            if (c == null) Error(ctx, "'" + s + "' has no " + type.Name);
            return c;
        }

        static GameObject Find(string path, Context ctx)
        {
            Node root = ctx.node;
            while (root.parent != null) root = root.parent;
            if (path.Length == 0 || path == ".") return root.go;
            string[] parts = path.Split('/');
            foreach (Node r in ctx.roots)
            {
                if (r.name != parts[0]) continue;
                Node n = Walk(r, parts, 1);
                if (n != null) return n.go;
            }
            Node m = Walk(root, parts, 0);
            if (m != null) return m.go;
            var found = new List<Node>();
            foreach (Node r in ctx.roots) Tails(r, parts, found);
            return found.Count == 1 ? found[0].go : null;
        }

        static Node Walk(Node n, string[] parts, int from)
        {
            for (int i = from; i < parts.Length && n != null; i++) n = n.children.Find(c => c.name == parts[i]);
            return n;
        }

        static void Tails(Node n, string[] parts, List<Node> found)
        {
            Node t = n;
            int i = parts.Length - 1;
            while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
            if (i < 0) found.Add(n);
            foreach (Node c in n.children) Tails(c, parts, found);
        }
    }
}
