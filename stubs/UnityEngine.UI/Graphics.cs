// Stand-in for the drawn parts of UnityEngine.UI (Unity engine): Graphic, Image, Text, Shadow and
// Outline only store what they would show. A Graphic makes its object a target for StandInPointer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The fade is only shown, so nothing changes here.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; }
    }

    public class Outline : Shadow { }
}
