/*
 * Describes a world-map level button: its level number, its state and color, its on-screen rect
 * and character anchor, and the waypoints that lead to it.
 */
using Radiant.Boxes;
using System.Collections.Generic;
using UnityEngine;

public interface ILevelButton
{
    int LevelNumber { get; }
    LevelButtonState State { get; set; }
    bool VisibleOnScreen { get; }
    RectTransform RectTransform { get; }
    RectTransform CharacterAnchor { get; }
    IEnumerable<Waypoint> Waypoints { get; }
    LevelButtonColor Color { get; set; }
}
