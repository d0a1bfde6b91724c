// Stand-in for UnityEngine's Resources (no Unity here): loads views (prefab JSON), ScriptableObject assets and text from src/Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Resources.Load in this stub reads files from a folder on disk instead of from assets built
    /// into the player, and it adds a settable Root that Unity's Resources does not have. A .json
    /// file becomes either a GameObject tree or a ScriptableObject whose fields are set by
    /// reflection, and any other file becomes a TextAsset. Results are cached under the path, or
    /// under the type and path for art and text, and setting Root empties that cache.
    /// </summary>
    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>Folder of the resources; default: the first src/Resources found upward from the program or the current folder.</summary>
        public static string Root
        {
            get => root ??= FindRoot();
            set { root = value; cache.Clear(); }
        }

        static string FindRoot()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src", "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            // For any concrete type other than GameObject, TextAsset, ScriptableObject kinds and
            // Object, no file is read at all. The stub always returns a blank instance for such a
            // type, where Unity would either load the real asset or return null.
            bool art = !type.IsAbstract && type != typeof(GameObject) && type != typeof(TextAsset) && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(Object);
            string key = art || type == typeof(TextAsset) ? type.Name + ":" + path : path;
            if (cache.TryGetValue(key, out var hit)) return type.IsInstanceOfType(hit) ? hit : null;
            if (art) // missing art is a blank placeholder named after the asset
            {
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = Path.GetFileName(path);
                return cache[key] = blank;
            }
            string file = FindFile(path, type == typeof(TextAsset));
            // Unity returns null without logging for a path with nothing at it, but this stub also
            // logs a warning.
            if (file == null) { Debug.LogWarning("Resources.Load: nothing at " + path); return null; }
            Object obj;
            if (file.EndsWith(".json") && type != typeof(TextAsset))
            {
                var j = JObject.Parse(File.ReadAllText(file));
                var soType = j["components"] == null && j["type"] != null ? ViewLoader.FindType((string)j["type"]) : null;
                if (soType != null && typeof(ScriptableObject).IsAssignableFrom(soType))
                {
                    var so = ScriptableObject.CreateInstance(soType);
                    so.name = Path.GetFileName(path);
                    cache[key] = so;
                    ViewLoader.Asset(so, j["fields"] as JObject, path);
                    obj = so;
                }
                else obj = ViewLoader.Build(j, path, g => cache[key] = g);
            }
            else obj = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            cache[key] = obj;
            return type.IsInstanceOfType(obj) ? obj : null;
        }

        static string FindFile(string path, bool anyText)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            if (!anyText && File.Exists(Path.Combine(dir, name + ".json"))) return Path.Combine(dir, name + ".json");
            return Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
        }
    }

    // Builds dormant prefabs from view JSON: {"name","active","components":[{"type","fields"}],"children":[...]}.
    internal static class ViewLoader
    {
        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Dictionary<string, Type> types;
        static int assemblyCount;
        static bool scanned;

        internal static Type FindType(string name)
        {
            if (name == null) return null;
            while (true)
            {
                if (types != null && types.TryGetValue(name, out var found)) return found;
                if (types != null && scanned && AppDomain.CurrentDomain.GetAssemblies().Length == assemblyCount) return null;
                if (types != null && !scanned) // a miss: load the program's other assemblies (the project's may not be loaded yet)
                {
                    scanned = true;
                    var loaded = AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic).Select(x => x.GetName().Name).ToHashSet();
                    foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                        if (!loaded.Contains(Path.GetFileNameWithoutExtension(dll))) try { Assembly.LoadFrom(dll); } catch { }
                }
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                assemblyCount = asms.Length;
                types = new Dictionary<string, Type>();
                string[] order = { "", "UnityEngine", "UnityEngine.UI", "TMPro" };
                foreach (var t in asms.Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .Where(t => typeof(Object).IsAssignableFrom(t))
                    .OrderBy(t => { int i = Array.IndexOf(order, t.Namespace ?? ""); return i < 0 ? 9 : i; }))
                {
                    if (!types.ContainsKey(t.Name)) types[t.Name] = t;
                    types[t.FullName] = t;
                }
            }
        }

        internal static GameObject Build(JObject j, string path, Action<GameObject> built)
        {
            EngineLoop.dormant++;
            try
            {
                var comps = new List<(Component, JObject)>();
                var root = Node(j, null, comps, Path.GetFileName(path), path);
                built(root);
                foreach (var (c, f) in comps) if (f != null) SetFields(c, f, root, path);
                foreach (var c in root.GetComponentsInChildren(typeof(Component), true))
                    if (!Cloner.IsStub(c.GetType())) Fill(c, c.gameObject, root, 0);
                return root;
            }
            finally { EngineLoop.dormant--; }
        }

        internal static void Asset(ScriptableObject so, JObject fields, string path)
        {
            if (fields != null) SetFields(so, fields, null, path);
            Fill(so, null, null, 0);
        }

        static GameObject Node(JObject j, Transform parent, List<(Component, JObject)> comps, string defaultName, string path)
        {
            var g = new GameObject((string)j["name"] ?? defaultName) { activeSelfValue = (bool?)j["active"] ?? true };
            g.transform.Attach(parent);
            foreach (JObject c in j["components"] ?? new JArray())
            {
                var t = FindType((string)c["type"]);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("View " + path + ": unknown component type " + c["type"]); continue; }
                var comp = g.components.FirstOrDefault(x => x.GetType() == t) ?? g.AddComponent(t);
                comps.Add((comp, c["fields"] as JObject));
            }
            foreach (JObject ch in j["children"] ?? new JArray()) Node(ch, g.transform, comps, "GameObject", path);
            return g;
        }

        static void SetFields(object target, JObject fields, GameObject root, string path)
        {
            foreach (var p in fields.Properties())
            {
                FieldInfo f = null; PropertyInfo prop = null;
                for (var t = target.GetType(); t != null && f == null && prop == null; t = t.BaseType)
                {
                    f = t.GetField(p.Name, Members);
                    if (f == null) prop = t.GetProperty(p.Name, Members);
                }
                if (f == null && prop == null) { Debug.LogWarning("View " + path + ": " + target.GetType().Name + " has no field " + p.Name); continue; }
                var type = f?.FieldType ?? prop.PropertyType;
                var old = f != null ? f.GetValue(target) : prop.CanRead ? prop.GetValue(target) : null;
                var v = Convert(p.Value, type, old, root, path);
                if (f != null) f.SetValue(target, v); else if (prop.CanWrite) prop.SetValue(target, v);
            }
        }

        static object Convert(JToken v, Type type, object old, GameObject root, string path)
        {
            if (v.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Ref((string)v, type, root, path);
            if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, (long)v);
            if (type.IsArray && v is JArray arr)
            {
                var a = Array.CreateInstance(type.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], type.GetElementType(), null, root, path), i);
                return a;
            }
            if (Cloner.IsList(type) && v is JArray list)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var x in list) l.Add(Convert(x, type.GetGenericArguments()[0], null, root, path));
                return l;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)(old ?? Cloner.New(type));
                foreach (JObject call in v is JArray calls ? calls : new JArray(v)) AddCall(ev, call, root, path);
                return ev;
            }
            if (v is JObject o && (Cloner.IsSerializableClass(type) || (type.IsClass && Cloner.IsStub(type))))
            {
                var inst = old ?? Cloner.New(type);
                SetFields(inst, o, root, path);
                return inst;
            }
            return v.ToObject(type);
        }

        static void AddCall(UnityEventBase ev, JObject call, GameObject root, string path)
        {
            var type = FindType((string)call["component"]) ?? typeof(GameObject);
            var go = (GameObject)Ref((string)call["target"] ?? "", typeof(GameObject), root, path);
            Object target = type == typeof(GameObject) ? go : go?.GetComponent(type);
            string name = (string)call["method"];
            bool hasArg = call["arg"] != null;
            var m = target == null ? null : EngineLoop.FindMethod(type, name, hasArg ? 1 : 0) ?? EngineLoop.FindMethod(type, name, 1);
            if (m == null) { Debug.LogWarning("View " + path + ": no method " + type.Name + "." + name + " on " + call["target"]); return; }
            var arg = hasArg ? Convert(call["arg"], m.GetParameters()[0].ParameterType, null, root, path) : null;
            ev.persistent.Add(new PersistentCall { target = target, method = name, arg = arg, hasArg = hasArg });
        }

        // "Panel/Desc" = object inside this prefab ("" or "." = the root); "@Res/Path" = another resource.
        static Object Ref(string s, Type type, GameObject root, string path)
        {
            if (s.StartsWith("@")) return Resources.Load(s.Substring(1), type);
            var t = root == null ? null : s == "" || s == "." ? root.transform : root.transform.Find(s);
            if (t == null) { Debug.LogWarning("View " + path + ": no object " + s); return null; }
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            var c = t.GetComponent(type);
            if (c == null && Cloner.IsStub(type) && !type.IsAbstract) c = t.gameObject.AddComponent(type);
            return c;
        }

        // Blank placeholders for serialized fields the view leaves unset.
        static void Fill(object target, GameObject owner, GameObject root, int depth)
        {
            foreach (var f in Cloner.SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // In a Unity prefab an unassigned object field stays null. Here it gets
                    // whatever Placeholder gives, which can be a component found in the hierarchy,
                    // a new child GameObject named after the field, or a blank instance.
                    if ((Object)v == null) f.SetValue(target, Placeholder(ft, f.Name, owner, root));
                }
                else if (ft.IsArray)
                {
                    if (v == null) f.SetValue(target, v = Array.CreateInstance(ft.GetElementType(), 0));
                    if (depth < 7) foreach (var e in (Array)v) if (e != null && Cloner.IsSerializableClass(e.GetType())) Fill(e, owner, root, depth + 1);
                }
                else if (Cloner.IsList(ft))
                {
                    if (v == null) f.SetValue(target, v = Activator.CreateInstance(ft));
                    if (depth < 7) foreach (var e in (IList)v) if (e != null && Cloner.IsSerializableClass(e.GetType())) Fill(e, owner, root, depth + 1);
                }
                else if (Cloner.IsSerializableClass(ft) && depth < 7)
                {
                    if (v == null) f.SetValue(target, v = Cloner.New(ft));
                    Fill(v, owner, root, depth + 1);
                }
            }
        }

        static Object Placeholder(Type ft, string name, GameObject owner, GameObject root)
        {
            if (typeof(Component).IsAssignableFrom(ft) && !Cloner.IsStub(ft))
                return owner?.GetComponentInParent(ft, true) ?? root?.GetComponentsInChildren(ft, true).FirstOrDefault();
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null || ft.IsAbstract && !typeof(Transform).IsAssignableFrom(ft)) return null;
                var g = owner.transform.Find(name)?.gameObject;
                if (g == null) { g = new GameObject(name); g.transform.Attach(owner.transform); }
                if (ft == typeof(GameObject)) return g;
                return g.GetComponent(ft) ?? g.AddComponent(ft);
            }
            if (ft.IsAbstract || ft == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(ft)
                || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var blank = (Object)Activator.CreateInstance(ft, true);
            blank.name = name;
            return blank;
        }
    }
}
