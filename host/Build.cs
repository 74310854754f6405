// Small builders for the objects and inspector values that the missing scene and prefab files would hold.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        /// <summary>A GameObject under parent (a root when null) with the given components.</summary>
        public static GameObject Object(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A root canvas covering the screen.</summary>
        public static Canvas Canvas(string name, int sortingOrder = 0)
        {
            var canvas = new GameObject(name, typeof(RectTransform)).AddComponent<Canvas>();
            canvas.sortingOrder = sortingOrder;
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        /// <summary>A UI object at (x, y) pixels from its parent's centre, of the given size.</summary>
        public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 40, params Type[] components)
        {
            var go = Object(name, parent, typeof(RectTransform));
            var rect = (RectTransform)go.transform;
            rect.localPosition = new Vector3(x, y, 0);
            rect.sizeDelta = new Vector2(width, height);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
        {
            var label = Ui(name, parent, x, y, 200, 30).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>A button with a blank image whose click calls onClick, as the inspector would wire it.</summary>
        public static Button Button(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0, string text = null)
        {
            var go = Ui(name, parent, x, y, 120, 40, typeof(Image));
            var button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            if (text != null) Text("Text", go.transform, text);
            return button;
        }

        public static Toggle Toggle(string name, Transform parent, float x = 0, float y = 0, ToggleGroup group = null)
        {
            var toggle = Ui(name, parent, x, y, 60, 40, typeof(Image)).AddComponent<Toggle>();
            toggle.group = group;
            return toggle;
        }

        /// <summary>Sets a field or property by name, private [SerializeField] ones included, as the inspector does.</summary>
        public static T Set<T>(T target, string member, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = type.GetField(member, flags);
                if (field != null) { field.SetValue(target, value); return target; }
                var property = type.GetProperty(member, flags);
                if (property != null && property.CanWrite) { property.SetValue(target, value); return target; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>A UI panel whose Animator shows it while the bool parameter is set (see AnimatorPanel).</summary>
        public static Animator Panel(string name, Transform parent, string parameter = "OnScreen", float width = 1024, float height = 768)
        {
            var go = Ui(name, parent, 0, 0, width, height, typeof(CanvasGroup), typeof(Animator));
            go.AddComponent<AnimatorPanel>().Parameter = parameter;
            return go.GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Stands in for an animator's show and hide clips: while its bool parameter (of the nearest animator, its own or a
    /// parent's) is off, the panel is faded out (alpha 0, no raycasts) but stays active, as a panel slid off screen does.
    /// CoveredWhileOn turns it round, for art that covers the panel while the bool is on.
    /// </summary>
    public class AnimatorPanel : MonoBehaviour
    {
        public string Parameter = "OnScreen";
        public bool CoveredWhileOn;

        private void Awake() { LateUpdate(); }

        private void LateUpdate()
        {
            var shown = GetComponentInParent<Animator>().GetBool(Parameter) != CoveredWhileOn;
            var group = GetComponent<CanvasGroup>();
            group.alpha = shown ? 1 : 0;
            group.blocksRaycasts = shown;
        }
    }
}
