// Stand-in for Unity's Instantiate (no Unity here): copies a hierarchy with its serialized fields, remapping references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // Unity's own serialization rules use [Serializable] and [NonSerialized]

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                var src = original is Component oc ? oc.gameObject : (GameObject)original;
                var pairs = new List<(Component, Component)>();
                GameObject root;
                EngineLoop.dormant++;
                try { root = Build(src, map, pairs); }
                finally { EngineLoop.dormant--; }
                foreach (var (s, d) in pairs)
                {
                    CopyFields(s, d, map, 0);
                    if (s is Behaviour sb) ((Behaviour)d).enabledValue = sb.enabledValue;
                }
                root.name = src.name + "(Clone)";
                root.transform.Attach(parent);
                if (placed) { root.transform.position = position; root.transform.rotation = rotation; }
                void Live(GameObject g) { g.live = true; EngineLoop.objects.Add(g); foreach (var ch in g.transform.children) Live(ch.go); }
                Live(root);
                EngineLoop.Refresh(root);
                return (Object)map[original];
            }
            var copy = original.ShallowCopy();
            if (original is ScriptableObject) { copy = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, copy, map, 0); }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject Build(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { activeSelfValue = src.activeSelfValue };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyFrom(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var d = g.AddRaw(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ch in src.transform.children) Build(ch.go, map, pairs).transform.Attach(g.transform);
            return g;
        }

        internal static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject) || t == typeof(object);

        internal static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

        // Unity's rule for the project's classes (public or [SerializeField]); stand-in classes keep all their state.
        // A stand-in's UnityEvent always keeps its view-set listeners.
        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (IsStub(f.DeclaringType) && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)
                || !f.IsInitOnly && !f.IsNotSerialized && (IsStub(f.DeclaringType) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)));

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) if (Serialized(f)) yield return f;
        }

        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || (t.Attributes & TypeAttributes.Serializable) == 0 || typeof(Object).IsAssignableFrom(t)) return false;
            var n = t.Assembly.GetName().Name;
            return !(n.StartsWith("System") || n == "mscorlib" || n == "netstandard" || n.StartsWith("Newtonsoft") || n == "LitJson");
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var e = CopyValue(x, map, depth); r.Add(e == Skip ? null : e); }
                return r;
            }
            if (depth < 10 && IsSerializableClass(t))
            {
                var r = New(t);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return Skip;
        }
    }
}
