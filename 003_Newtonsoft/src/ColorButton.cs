/*
 * Button component that holds a condition type and plays the palette click sound.
 */
using UnityEngine;

using Radiant.Boxes.Condition;

public class ColorButton : MonoBehaviour {
	public ConditionType conditionType;

	public void PlayColorPaletteClick(){
		SoundController.PlayColorPaletteClick();
	}
}
