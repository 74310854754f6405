using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Engine-side helpers: delayed calls, rect tests, and small vector and enum conversions.
/// </summary>
public static class Utils
{
    #region Coroutines
    /// <summary>
    /// Runs then after the given seconds; start it with StartCoroutine.
    /// </summary>
    public static IEnumerator Wait(float seconds, Action then)
    {
        yield return new WaitForSeconds(seconds);
        then();
    }

    /// <summary>
    /// Starts Wait on the behaviour, so the call is dropped if the behaviour is destroyed first.
    /// </summary>
    public static void Wait(this MonoBehaviour behaviour, float seconds, Action then)
    {
        behaviour.StartCoroutine(Wait(seconds, then));
    }

    public static IEnumerator WaitSingleFrame(Action then)
    {
        yield return null;
        then();
    }
    #endregion

    #region RectTransforms
    /// <summary>
    /// The normalised scroll position (0 bottom or left, 1 top or right) that puts the item's
    /// pivot in the middle of the scroll rect's view.
    /// </summary>
    public static Vector2 GetCenterVectorForItem(this ScrollRect scrollRect, RectTransform item)
    {
        Rect content = scrollRect.content.rect;
        Rect view = ((RectTransform)scrollRect.transform).rect;
        Vector3 itemPosition = scrollRect.content.InverseTransformPoint(item.position);
        return new Vector2((itemPosition.x - content.xMin - view.width / 2) / (content.width - view.width),
                           (itemPosition.y - content.yMin - view.height / 2) / (content.height - view.height));
    }

    /// <summary>
    /// Whether the two rects overlap, compared in the local space of canvas.
    /// </summary>
    public static bool Intersects(RectTransform first, RectTransform second, RectTransform canvas)
    {
        return RectIn(first, canvas).Overlaps(RectIn(second, canvas));
    }

    public static bool Contains(RectTransform rectTransform, Vector2 screenPoint)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint);
    }

    private static Rect RectIn(RectTransform rectTransform, RectTransform space)
    {
        var corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        // Corner 0 is the bottom left and corner 2 the top right.
        Vector3 min = space.InverseTransformPoint(corners[0]);
        Vector3 max = space.InverseTransformPoint(corners[2]);
        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }
    #endregion

    #region Conversions
    /// <summary>
    /// Throws if value names no member of T.
    /// </summary>
    public static T ParseEnum<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value);
    }

    public static Vector2 ToVector2(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    public static Vector2 SetY(this Vector2 vector, float y)
    {
        vector.y = y;
        return vector;
    }
    #endregion
}
