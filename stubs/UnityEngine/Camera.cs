// Stand-in for UnityEngine.Camera, Canvas and CanvasGroup (Unity engine). The camera looks straight down (-y) with an
// orthographic view; a root Canvas spans the screen so UI world positions are screen pixels.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Screen to world: the camera at P looks straight down; k = 2 * orthographicSize / Screen.height world units per
    /// pixel. Screen point (sx, sy) (pixels, origin bottom-left) lies over world (P.x + (sx - width/2) * k, P.z + (sy -
    /// height/2) * k): screen right is world +x, screen up is world +z, the screen centre is straight below the camera.
    /// ScreenPointToRay starts there at the camera's height and points along -y.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Viewport rectangle (0..1); stored only.</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            var c = transform.position; float k = 2f * orthographicSize / Screen.height;
            return new Ray(new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y, c.z + (p.y - Screen.height / 2f) * k), Vector3.down);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; } = 1f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        internal override void OnAttached() => FitScreen();

        /// <summary>A root canvas covers the screen: centred on it, one unit a pixel.</summary>
        internal void FitScreen()
        {
            if (transform.parent != null || !(transform is RectTransform rt)) return;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            rt.localScale = Vector3.one;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
