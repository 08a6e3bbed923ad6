// Stand-in for the Unity engine (UnityEngine): builds GameObjects from plain text layouts, in place of
// Unity's scene and prefab files, and clones hierarchies for Instantiate.
//
// Layout format, one GameObject a line:
//
//   Path/Of/Object [tag=TAG] [layer=LAYER] [active=false] | Component field=value ... | Component ...
//
// - The path names the object from the layout's root; a parent's line comes before its children.
//   A path with spaces is quoted: "Root/Upgrade (0)" (and so is a reference to it: @"Root/Upgrade (0)").
// - A component line sets fields or properties by name; "RectTransform" makes the transform a UI one.
// - Values: 12, 1.5, true, "text with spaces", (x,y) or (x,y,z), #RRGGBB or #RRGGBBAA, enum names,
//   @Path/Of/Object (a reference to that object, its Transform or its component of the field's type),
//   $Name (an asset: a blank placeholder of the field's type carrying the name), [a,b] (list/array).
// - A line starting with "|" adds components to the object above; "#" starts a comment line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class Layout
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static GameObject BuildTemplate(string name, string text)
        {
            bool was = Engine.BuildingTemplate;
            Engine.BuildingTemplate = true;
            try
            {
                List<GameObject> roots = Build(text, true);
                if (roots.Count == 0) return new GameObject(name);
                return roots[0];
            }
            finally { Engine.BuildingTemplate = was; }
        }

        internal static List<GameObject> Build(string text, bool template)
        {
            var objects = new Dictionary<string, GameObject>();
            var roots = new List<GameObject>();
            var pending = new List<(Component target, string member, string value)>();
            GameObject current = null;
            int lineNo = 0;
            foreach (string raw in text.Split('\n'))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                List<string> segments = SplitTop(line, '|');
                if (!line.StartsWith("|"))
                {
                    List<string> head = Tokens(segments[0]);
                    string path = Unquote(head[0]);
                    int slash = path.LastIndexOf('/');
                    current = new GameObject(slash < 0 ? path : path.Substring(slash + 1));
                    current.isTemplate = template;
                    if (slash < 0) roots.Add(current);
                    else if (objects.TryGetValue(path.Substring(0, slash), out GameObject parent)) current.transform.SetParent(parent.transform, false);
                    else throw new FormatException($"Layout line {lineNo}: the parent of '{path}' is not defined above it.");
                    objects[path] = current;
                    foreach (string attr in head.Skip(1))
                    {
                        string[] kv = attr.Split(new[] { '=' }, 2);
                        if (kv[0] == "tag") current.tag = Unquote(kv[1]);
                        else if (kv[0] == "layer") current.layer = int.TryParse(kv[1], out int l) ? l : Engine.LayerOf(Unquote(kv[1]));
                        else if (kv[0] == "active") current.SetActive(kv[1] == "true");
                    }
                }
                if (current == null) throw new FormatException($"Layout line {lineNo}: components without an object.");
                foreach (string segment in segments.Skip(1))
                {
                    List<string> tokens = Tokens(segment);
                    if (tokens.Count == 0) continue;
                    Type type = FindType(tokens[0]) ?? throw new FormatException($"Layout line {lineNo}: unknown component '{tokens[0]}'.");
                    Component c = current.GetComponent(type);
                    if (c == null || !typeof(Transform).IsAssignableFrom(type)) c = current.AddComponent(type);
                    Prefabs.FillSerialized(c);
                    foreach (string field in tokens.Skip(1))
                    {
                        string[] kv = field.Split(new[] { '=' }, 2);
                        pending.Add((c, kv[0], kv[1]));
                    }
                }
            }
            foreach (var (target, member, value) in pending)
            {
                Type memberType = MemberType(target.GetType(), member)
                    ?? throw new FormatException($"Layout: {target.GetType().Name} has no member '{member}'.");
                SetMember(target, member, Parse(value, memberType, objects));
            }
            return roots;
        }

        static bool referencesLoaded;

        /// <summary>Loads the program's own assemblies beside it that nothing has touched yet, so
        /// their component types can be found.</summary>
        static void LoadReferences()
        {
            if (referencesLoaded) return;
            referencesLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(file);
                if (loaded.Contains(name) || new[] { "System", "Microsoft", "xunit", "testhost", "Newtonsoft", "MoonSharp", "UnityEngine" }.Any(name.StartsWith)) continue;
                try { Assembly.Load(new AssemblyName(name)); } catch (Exception e) when (e is BadImageFormatException || e is System.IO.IOException) { }
            }
        }

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type t)) return t;
            LoadReferences();
            t = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name))
                .OrderBy(x => x.FullName == name ? 0 : 1).FirstOrDefault();
            return typeCache[name] = t;
        }

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static Type MemberType(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) return f.FieldType;
                PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) return p.PropertyType;
            }
            return null;
        }

        static void SetMember(object target, string name, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
                PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, value); return; }
            }
        }

        static object Parse(string value, Type type, Dictionary<string, GameObject> objects)
        {
            value = value.Trim();
            if (value == "null") return null;
            if (value.StartsWith("@"))
            {
                if (!objects.TryGetValue(Unquote(value.Substring(1)), out GameObject go)) throw new FormatException($"Layout: no object '{value}'.");
                if (type == typeof(GameObject) || type == typeof(Object)) return go;
                if (type == typeof(Transform)) return go.transform;
                return go.GetComponent(type) ?? throw new FormatException($"Layout: '{value}' has no {type.Name}.");
            }
            if (value.StartsWith("$")) return Engine.Placeholder(type, value.Substring(1));
            if (value.StartsWith("["))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = SplitTop(value.Substring(1, value.Length - 2), ',')
                    .Where(s => s.Trim().Length > 0).Select(s => Parse(s, element, objects)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (type == typeof(string)) return Unquote(value);
            if (type == typeof(bool)) return value == "true";
            if (type == typeof(int)) return int.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(double)) return double.Parse(value, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Color)) return ParseColor(value);
            if (type == typeof(LayerMask)) return (LayerMask)LayerMask.GetMask(Unquote(value).Split(','));
            if (type == typeof(RectOffset))
            {
                int[] o = value.Trim('(', ')').Split(',').Select(x => int.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
                return new RectOffset(o[0], o[1], o[2], o[3]);
            }
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Quaternion))
            {
                float[] n = value.Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                var v = new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
                // Only the z angle is kept, so a layout holds a 2D rotation but nothing about x or
                // y, which Unity's scene files can store.
                if (type == typeof(Quaternion)) return Quaternion.Euler(0, 0, v.z);
                return type == typeof(Vector2) ? (object)(Vector2)v : v;
            }
            throw new FormatException($"Layout: can't read '{value}' as {type.Name}.");
        }

        static Color ParseColor(string hex)
        {
            hex = hex.TrimStart('#');
            float Part(int i) => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
            return new Color(Part(0), Part(2), Part(4), hex.Length >= 8 ? Part(6) : 1);
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2).Replace("\\n", "\n") : s;

        /// <summary>Splits on a separator outside quotes, brackets and parentheses.</summary>
        static List<string> SplitTop(string s, char sep)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            int depth = 0; bool quoted = false;
            foreach (char ch in s)
            {
                if (ch == '"') quoted = !quoted;
                else if (!quoted && (ch == '[' || ch == '(')) depth++;
                else if (!quoted && (ch == ']' || ch == ')')) depth--;
                if (ch == sep && !quoted && depth == 0) { parts.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(ch);
            }
            parts.Add(sb.ToString());
            return parts;
        }

        static List<string> Tokens(string s) => SplitTop(s.Trim(), ' ').Where(t => t.Length > 0).ToList();
    }

    /// <summary>Instantiate: copies the hierarchy and the serialized fields of its components (public or
    /// [SerializeField]); references inside the original point into the copy.</summary>
    internal static class Prefabs
    {
        internal static GameObject Clone(GameObject source, Transform parent, bool stays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            Engine.suspended++;
            GameObject copy;
            bool was = Engine.BuildingTemplate;
            Engine.BuildingTemplate = false;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
                if (parent != null) copy.transform.SetParent(parent, stays);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
                copy.name = source.name + "(Clone)";
            }
            finally { Engine.suspended--; Engine.BuildingTemplate = was; }
            Engine.Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            Transform st = source.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform r) { r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; }
            map[st] = t;
            foreach (Component c in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = go;
                go.components.Add(clone);
                map[c] = clone;
                if (c is Behaviour b) ((Behaviour)clone).enabled = b.enabled;
            }
            foreach (Transform child in st.children.ToList())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            if (!source.activeSelf) go.SetActive(false);
            return go;
        }

        /// <summary>As Unity deserializes: a serialized field of a [Serializable] class is never null.</summary>
        internal static void FillSerialized(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    // Arrays, which have no parameterless constructor, and strings stay null here,
                    // while Unity deserializes a null serialized array as an empty one and a null
                    // string as an empty string.
                    if (Serialized(f) && f.GetValue(c) == null && ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                    }
                }
            }
        }

        static bool Serialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false);

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // UnityEvent fields are skipped, so the copy keeps what its constructor gave
                    // it, while Unity's Instantiate copies their persistent listeners; delegate
                    // fields are skipped too.
                    if (!Serialized(f) || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return value;
                case Array a:
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(CopyValue(item, map));
                    return l;
            }
            Type type = value.GetType();
            // An object of a class without [Serializable] is shared by reference between original
            // and copy; Unity doesn't serialize such a field, so its copy would keep the
            // constructor's value.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object clone = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsStatic) f.SetValue(clone, CopyValue(f.GetValue(value), map));
            }
            return clone;
        }
    }
}
