// Stand-in for UnityEngine.EventSystems (no Unity here): pointer events, handler interfaces, and PointerInput to click/drag objects from the start and tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button;
        public Vector2 position;
        public GameObject pointerDrag;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>What the event system does for a touch on an object: handlers are looked up from the object up its parents, as in Unity.</summary>
    public static class PointerInput
    {
        /// <summary>Press and release on <paramref name="go"/>: pointer-down/up to the nearest handler, then the click to the nearest IPointerClickHandler if it is the pressed object. Returns whether any handler got the press.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            UnityEngine.UI.InputField.EndEdits(go.GetComponentInParent<UnityEngine.UI.InputField>()); // a press elsewhere than the focused field ends its edit
            var e = NewEvent(go.transform.position);
            GameObject press = Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            GameObject clickGo = Handler<IPointerClickHandler>(go);
            if (press == null) press = clickGo;
            if (press == null) return false;
            Run<IPointerUpHandler>(press, h => h.OnPointerUp(e));
            if (press == clickGo) Run<IPointerClickHandler>(press, h => h.OnPointerClick(e));
            return true;
        }

        /// <summary>Drags <paramref name="go"/> from where it is to <paramref name="to"/>: down, begin-drag, drag, end-drag, up (a begin-drag that clears pointerDrag: down, begin-drag, up); Input.mousePosition follows the pointer. Returns whether a drag handler was found.</summary>
        public static bool Drag(GameObject go, Vector3 to)
        {
            if (go == null || !go.activeInHierarchy) return false;
            UnityEngine.UI.InputField.EndEdits(go.GetComponentInParent<UnityEngine.UI.InputField>()); // a press elsewhere than the focused field ends its edit
            Vector3 from = go.transform.position;
            var e = NewEvent(from);
            Input.mousePosition = from;
            GameObject press = Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            GameObject drag = Handler<IDragHandler>(go);
            e.pointerDrag = drag;
            if (drag != null) Run<IBeginDragHandler>(drag, h => h.OnBeginDrag(e));
            if (drag != null && e.pointerDrag == null && press != null) { Run<IPointerUpHandler>(press, h => h.OnPointerUp(e)); press = null; } // as Unity: a begin that clears pointerDrag cancels the drag, and the press is let go at once
            Input.mousePosition = to;
            e.position = to;
            if (drag != null && e.pointerDrag != null)
            {
                Run<IDragHandler>(drag, h => h.OnDrag(e));
                Run<IEndDragHandler>(drag, h => h.OnEndDrag(e));
            }
            if (press != null) Run<IPointerUpHandler>(press, h => h.OnPointerUp(e));
            return drag != null;
        }

        static PointerEventData NewEvent(Vector3 pos)
        {
            return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = pos };
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            foreach (var c in go.GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (c is T h && (b == null || b.isActiveAndEnabled)) list.Add(h);
            }
            return list;
        }

        // Nearest object, from go up through its parents, that has an active handler of T.
        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static void Run<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (var h in Handlers<T>(go)) try { call(h); } catch (Exception e) { Debug.LogException(e); } // as Unity's event system: logged, the app goes on
        }

        static GameObject Send<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject target = Handler<T>(go);
            if (target != null) Run(target, call);
            return target;
        }
    }
}
