// Stand-in for the layout and scrolling parts of UnityEngine.UI (Unity engine): values are stored,
// nothing is laid out but a ScrollRect's content, placed by its scroll position. GraphicRaycaster:
// while disabled, StandInPointer hits nothing beneath it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; }
    }

    public class LayoutGroup : UIBehaviour { }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class ContentSizeFitter : UIBehaviour { }

    /// <summary>Scroll positions run 0..1 (0 is the bottom or left end); setting one moves the content to show that part.</summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        private float _horizontal, _vertical;
        public float horizontalNormalizedPosition { get => _horizontal; set { _horizontal = value; Place(); } }
        public float verticalNormalizedPosition { get => _vertical; set { _vertical = value; Place(); } }

        private void Place()
        {
            if (content == null) return;
            Vector2 view = ((RectTransform)transform).sizeDelta, size = content.sizeDelta;
            content.localPosition = new Vector3(Mathf.Max(0, size.x - view.x) * (0.5f - _horizontal), Mathf.Max(0, size.y - view.y) * (0.5f - _vertical), content.localPosition.z);
        }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
