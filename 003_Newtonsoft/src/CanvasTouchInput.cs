using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CanvasTouchInput : MonoBehaviour,
    IPointerDownHandler, IPointerClickHandler, 
    IDragHandler, IEndDragHandler
{
    /// <summary>
    /// A touch whose peak pressure exceeds this without dragging clicks before release. Entries
    /// start at 1.0, so without pressure support only OnPointerClick reports.
    /// </summary>
    public const float TOUCH_PRESSURE_TO_TRIGGER_INTERACTION = 2.0f;

    #region -- DATA CLASS

    class InputPressureInfo
    {
        public InputPressureInfo(float pressure, Vector2 position)
        {
            this.pressure = pressure;
            this.position = position;
        }

        public bool dragging = false;
        public float pressure = 0.0f;
        public Vector2 position = new Vector2();
    };

    #endregion


    private void Update()
    {
        // this runs every update cycle to attempt to track the max pressure for each touch, since
        // there doesn't seem to be a way to capture the max pressure during the touch event itself

        List<int> pressedInputs = new List<int>();

        foreach (KeyValuePair<int, InputPressureInfo> pair in _inputs)
        {
            _updateTouchPressure(pair.Key);

            // touch pressure is checked here instead of in OnPointerUp() because current implementation
            // of Unity (as of April 2017) seems to make pressure equal 0.0f within OnPointerUp() and OnPointerDown()
            // (and maybe OnClick())

            // similarly, drag is checked here because it is not possible to tell if the current input contains
            // a dragged input from OnPointerUp

            InputPressureInfo info = pair.Value;
            if (info.pressure > TOUCH_PRESSURE_TO_TRIGGER_INTERACTION && !info.dragging)
            {
                pressedInputs.Add(pair.Key);
            }
        }

        // Entries are removed after the loop, because removing during the foreach would throw.
        // Removal also makes the later click of the same touch do nothing.
        foreach (int id in pressedInputs)
        {
            UIController.CanvasClicked(_inputs[id].position, _inputs[id].pressure);
            _inputs.Remove(id);
        }
    }

    /// <summary>
    /// Keeps the highest pressure seen for this finger. Nothing changes when pressure is
    /// unsupported or the finger is gone.
    /// </summary>
    private void _updateTouchPressure(int id)
    {
        if (!Input.touchPressureSupported)
            return;

        if (!_inputs.ContainsKey(id))
            return;

        Touch currentTouch = new Touch();
        bool foundTouch = false;

        for (int i = 0, count = Input.touchCount; i < count; ++i)
        {
            currentTouch = Input.GetTouch(i);

            if (currentTouch.fingerId == id)
            {
                foundTouch = true;
                break;
            }
        }

        if (!foundTouch)
            return;

        if (currentTouch.pressure > _inputs[id].pressure)
        {
            _inputs[id].pressure = currentTouch.pressure;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_inputs.ContainsKey(eventData.pointerId))
        {
            _inputs.Remove(eventData.pointerId);
        }

        // A repeated pointer id replaces its stale entry, which keeps Add from throwing.
        _inputs.Add(eventData.pointerId, new InputPressureInfo(1.0f, eventData.position));
        _updateTouchPressure(eventData.pointerId);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_inputs.ContainsKey(eventData.pointerId))
            return;

        // A touch marked as dragging never reports a click. Its entry is dropped in OnEndDrag.
        _inputs[eventData.pointerId].dragging = true;

        UIController.CanvasDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_inputs.ContainsKey(eventData.pointerId))
            return;

        _inputs.Remove(eventData.pointerId);

        UIController.CanvasStopDrag();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_inputs.ContainsKey(eventData.pointerId))
            return;


        if (!_inputs[eventData.pointerId].dragging)
        {
            _updateTouchPressure(eventData.pointerId);
            UIController.CanvasClicked(eventData.position, _inputs[eventData.pointerId].pressure);

            _inputs.Remove(eventData.pointerId);
        }
    }

    private Dictionary<int, InputPressureInfo> _inputs = new Dictionary<int, InputPressureInfo>();
}
