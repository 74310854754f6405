// Stand-in for the event system and its touch input module (Unity engine): StandInPointer is the
// driving API that the start and the tests use to press, move and release a pointer on the UI.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// A press goes to the object hit at a screen point, or to a given object (at its centre). Events go to
    /// the first object, from the one pressed up through its parents, with an active handler:
    /// - down: IPointerDownHandler; that object (or else the click handler) becomes pointerPress unless a
    ///   down handler sets pointerPress itself. A press selects the Selectable pressed, if any.
    /// - move: IPointerExitHandler on the objects the pointer left; on the first move IPointerUpHandler to
    ///   pointerPress if it is not pointerDrag (which then gets no click), IBeginDragHandler to pointerDrag
    ///   (the drag or begin-drag handler found at the press); then IDragHandler to pointerDrag. A handler
    ///   that changes or clears pointerDrag redirects or stops the rest of the gesture.
    /// - up: IPointerUpHandler to pointerPress, IPointerClickHandler if the pointer is still over it,
    ///   IEndDragHandler to pointerDrag after a drag, and IPointerExitHandler as the touch ends.
    /// </summary>
    public static class StandInPointer
    {
        private class Gesture
        {
            public PointerEventData data;
            public GameObject over;
            public bool dragging;
        }

        private const float DragThreshold = 10f;
        private const int Rest = 5;
        private static readonly Dictionary<int, Gesture> s_gestures = new Dictionary<int, Gesture>();

        #region Driving
        public static void Down(Vector2 point, int pointerId = 0) { Press(Hit(point), point, pointerId); }
        public static void Down(GameObject target, int pointerId = 0) { Press(target, Centre(target), pointerId); }

        public static void Move(Vector2 point, int pointerId = 0)
        {
            Gesture gesture;
            if (!s_gestures.TryGetValue(pointerId, out gesture))
                return;
            PointerEventData data = gesture.data;
            data.delta = point - data.position;
            data.position = point;
            GameObject over = Hit(point);
            Exit(gesture.over, over, data);
            gesture.over = over;
            if (data.pointerDrag == null)
                return;
            if (!gesture.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.pointerPress = null;
                }
                Send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                gesture.dragging = true;
            }
            Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        public static void Up(int pointerId = 0)
        {
            Gesture gesture;
            if (!s_gestures.TryGetValue(pointerId, out gesture))
                return;
            s_gestures.Remove(pointerId);
            PointerEventData data = gesture.data;
            data.delta = Vector2.zero;
            Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && data.pointerPress == Handler<IPointerClickHandler>(gesture.over))
                Send<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            if (gesture.dragging)
                Send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            Exit(gesture.over, null, data);
        }

        public static void Click(Vector2 point, int pointerId = 0) { Down(point, pointerId); Up(pointerId); }
        public static void Click(GameObject target, int pointerId = 0) { Down(target, pointerId); Up(pointerId); }

        /// <summary>
        /// Presses target at its centre, crosses the drag threshold, moves to to in equal steps and rests there (Rest moves), a
        /// frame a move, and releases, as a finger does.
        /// </summary>
        public static void Drag(GameObject target, Vector2 to, int steps = 4, int pointerId = 0)
        {
            Down(target, pointerId);
            MoveAndRelease(Centre(target), to, steps, pointerId);
        }

        /// <summary>Replaces the text of the InputField on or under target as typing would, then ends the edit.</summary>
        public static void Type(GameObject target, string text)
        {
            InputField field = target.GetComponentInChildren<InputField>();
            if (field == null || !field.IsActive() || !field.interactable)
                return;
            field.text = text;
            Logged(() => field.onEndEdit.Invoke(field.text));
        }
        #endregion

        #region Hit testing
        /// <summary>
        /// The topmost active UI object (with a Graphic or a pointer handler) whose RectTransform contains
        /// the screen point. Later objects in the hierarchy lie over earlier ones; a root Canvas, or one
        /// that overrides sorting, lifts its part by sortingOrder. A CanvasGroup that does not block
        /// raycasts, or a disabled GraphicRaycaster, hides its part.
        /// </summary>
        public static GameObject Hit(Vector2 point)
        {
            GameObject hit = null;
            int top = int.MinValue;
            foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                Walk(root, 0, true, point, ref hit, ref top);
            return hit;
        }

        private static void Walk(Transform t, int order, bool raycast, Vector2 point, ref GameObject hit, ref int top)
        {
            GameObject go = t.gameObject;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (!go.activeSelf || (group != null && !group.blocksRaycasts))
                return;
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && (canvas.overrideSorting || t.parent == null))
                order = canvas.sortingOrder;
            GraphicRaycaster raycaster = go.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
                raycast = raycaster.enabled;
            RectTransform rect = t as RectTransform;
            if (raycast && rect != null && order >= top && IsTarget(go) && rect.ContainsWorld(point))
            {
                hit = go;
                top = order;
            }
            foreach (Transform child in t)
                Walk(child, order, raycast, point, ref hit, ref top);
        }

        private static bool IsTarget(GameObject go)
        {
            return go.GetComponents<Component>().Any(c => (c is Graphic || c is IEventSystemHandler) && IsLive(c));
        }

        private static Vector2 Centre(GameObject go)
        {
            RectTransform rect = go.transform as RectTransform;
            return rect == null ? (Vector2)go.transform.position : (Vector2)rect.TransformPoint(rect.rect.center);
        }
        #endregion

        #region Delivery
        private static void Press(GameObject target, Vector2 point, int pointerId)
        {
            var data = new PointerEventData { pointerId = pointerId, position = point };
            s_gestures[pointerId] = new Gesture { data = data, over = target };
            if (target == null || target.GetComponentInParent<Selectable>() != Selectable.s_selected)
                Selectable.s_selected = null;
            if (target == null)
                return;
            data.pointerDrag = Handler(target, c => c is IDragHandler || c is IBeginDragHandler);
            GameObject pressed = Handler<IPointerDownHandler>(target);
            Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            if (data.pointerPress == null)
                data.pointerPress = pressed ?? Handler<IPointerClickHandler>(target);
        }

        private static void MoveAndRelease(Vector2 from, Vector2 to, int steps, int pointerId)
        {
            var start = Vector2.Lerp(from, to, Mathf.Min(1f, DragThreshold / ((Vector3)(to - from)).magnitude));
            foreach (var point in new[] { start }.Concat(Enumerable.Range(1, steps + Rest).Select(i => Vector2.Lerp(start, to, (float)i / steps))))
            {
                Move(point, pointerId);
                StandIn.Frame(1f / 30f);
            }
            Up(pointerId);
        }

        /// <summary>Sends exit to the objects from and its parents that the pointer left for to.</summary>
        private static void Exit(GameObject from, GameObject to, PointerEventData data)
        {
            if (from == null || from == to)
                return;
            for (Transform t = from.transform; t != null; t = t.parent)
            {
                if (to == null || !to.transform.IsChildOf(t))
                    Send<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            }
        }

        private static bool IsLive(Component c)
        {
            Behaviour behaviour = c as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }

        private static GameObject Handler<T>(GameObject go) { return Handler(go, c => c is T); }

        private static GameObject Handler(GameObject go, Func<Component, bool> match)
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponents<Component>().Any(c => match(c) && IsLive(c)))
                    return t.gameObject;
            }
            return null;
        }

        private static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null)
                return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T && IsLive(c))
                    Logged(() => call((T)(object)c));
            }
        }

        /// <summary>An exception in a handler is logged and the event goes on, as the event system does.</summary>
        private static void Logged(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        #endregion
    }
}
