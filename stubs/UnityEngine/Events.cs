// Stand-in for UnityEngine.Events, UnityEngine.Serialization, UnityEngine.Android and UnityEngine.SceneManagement (no Unity here).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener set in a view ("onClick":{"target":"Path","component":"Type","method":"Name","arg":...}); serialized, so copies keep it.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string method;
        public object arg;
        public bool hasArg;
        internal void Invoke(object[] args)
        {
            if (!target) return;
            var m = EngineLoop.FindMethod(target.GetType(), method, hasArg ? 1 : args.Length) ?? (hasArg ? null : EngineLoop.FindMethod(target.GetType(), method, 0));
            if (m == null) { Debug.LogError("UnityEvent: " + target.GetType().Name + " has no method " + method); return; }
            try { m.Invoke(target, hasArg ? new[] { arg } : m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    // Listeners added at run time are not serialized: copies made by Instantiate start without them, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
        [SerializeField] internal List<PersistentCall> persistent = new List<PersistentCall>();
        internal List<Delegate> Calls => listeners ??= new List<Delegate>();
        public void RemoveAllListeners() => Calls.Clear();
        protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
        protected Delegate[] Fire(params object[] args) { if (persistent != null) foreach (var p in persistent.ToArray()) p.Invoke(args); return Calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction a in Fire()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Fire(arg0)) a(arg0); }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

namespace UnityEngine.Android
{
    // Runtime permissions: granted once requested (a user on this machine says yes).
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";
        static readonly HashSet<string> granted = new HashSet<string>();
        public static bool HasUserAuthorizedPermission(string permission) => granted.Contains(permission);
        public static void RequestUserPermission(string permission) { granted.Add(permission); Debug.Log("Permission granted: " + permission); }
    }
}

namespace UnityEngine.SceneManagement
{
    // The code only imports this namespace (its own SceneManager is in the global namespace).
    internal static class SceneManagementNamespace { }
}
