using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implicit values follow declaration order; green is 0 and the default.
/// </summary>
public enum LevelButtonColor {green, red, blue}

/// <summary>
/// locked is 0, so an unassigned state reads as locked.
/// </summary>
public enum LevelButtonState {locked, unlocked, selected}
