/*
 * Keeps the height and width sliders and their text labels in step with the board size held by the
 * level editor controller. Awake finds each slider and label by child path under this object,
 * fills each label from the slider's starting value, then hooks each slider so a drag both
 * relabels it and sends the new value to the controller. DisplaySize sets both sliders from
 * outside: it drops their listeners, writes value and label, then adds the same two listeners
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorBoardSziePicker : MonoBehaviour {
    public Text heightText { get; private set; }
    public Text widthText { get; private set; }
    public Slider heightSlider { get; private set; }
    public Slider widthSlider { get; private set; }

    private LevelEditorController _controller;

    private void Awake () {
        this._controller = FindObjectOfType<LevelEditorController> ();

        this.heightSlider = this.transform.Find ("height/slider").GetComponent<Slider> ();
        this.heightText = this.transform.Find ("height/label").GetComponent<Text> ();
        // Labels are filled before any listener is attached, so Awake itself sends no size to the
        // controller.
        this.sliderHeightChanged (this.heightSlider.value);

        this.widthSlider = this.transform.Find ("width/slider").GetComponent<Slider> ();
        this.widthText = this.transform.Find ("width/label").GetComponent<Text> ();
        this.sliderWidthChanged (this.widthSlider.value);


        this.heightSlider.onValueChanged.AddListener ((float f) => { this.sliderHeightChanged (f); });
        this.heightSlider.onValueChanged.AddListener ((float f) => { this._controller.SetBoardHeight (f); });

        this.widthSlider.onValueChanged.AddListener ((float f) => { this.sliderWidthChanged (f); });
        this.widthSlider.onValueChanged.AddListener ((float f) => { this._controller.SetBoardWidgth (f); });
        
    }
    
    public void sliderHeightChanged(float value) {
        // The cast truncates, so a value of 7.9 shows as "Height 7".
        this.heightText.text = "Height " + (int)value;
    }

    public void sliderWidthChanged(float value) {
        this.widthText.text = "Width " + (int)value;
    }

    internal void DisplaySize(int width, int height)
    {
        // With listeners removed, setting the value below does not call SetBoardHeight, so showing
        // a loaded size does not push it straight back into the controller; the listeners must be
        // re-added afterwards or dragging would stop working.
        this.heightSlider.onValueChanged.RemoveAllListeners();
        this.heightSlider.value = height;
        this.sliderHeightChanged(height);
        this.heightSlider.onValueChanged.AddListener ((float f) => { this.sliderHeightChanged (f); });
        this.heightSlider.onValueChanged.AddListener ((float f) => { this._controller.SetBoardHeight (f); });

        this.widthSlider.onValueChanged.RemoveAllListeners();
        this.widthSlider.value = width;
        this.sliderWidthChanged(width);
        this.widthSlider.onValueChanged.AddListener ((float f) => { this.sliderWidthChanged (f); });
        this.widthSlider.onValueChanged.AddListener ((float f) => { this._controller.SetBoardWidgth (f); });
    }
}
