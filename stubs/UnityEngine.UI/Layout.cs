// Stand-in for the layout and scrolling parts of UnityEngine.UI (Unity engine): values are stored,
// nothing is laid out. GraphicRaycaster: while disabled, StandInPointer hits nothing beneath it.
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

    /// <summary>Scroll positions run 0..1 (0 is the bottom or left end) and are kept as set.</summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
