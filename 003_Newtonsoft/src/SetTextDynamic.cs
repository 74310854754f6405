using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Simple class to set text from UI events that do not support string parameters, like Slider. Attach to the GameObject containing your text
/// </summary>
[RequireComponent(typeof(Text))]
public class SetTextDynamic : UIBehaviour
{
    /// <summary>
    /// Text to be replaced, example: "Speed: {0}"
    /// </summary>
    public string baseText;

    public void SetText(string text)
    {
        this.GetComponent<Text>().text = text;
    }

    public void SetText(float val)
    {
        // baseText is a format string, so "Speed: {0}" with 2.5 shows "Speed: 2.5".
        this.GetComponent<Text>().text = string.Format(this.baseText, val);
    }
}
