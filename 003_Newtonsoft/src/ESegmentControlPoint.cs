/*
 * Declares two enums: an end-points mode (auto, auto-closed or explicit) and an orientation mode
 * (node or tangent).
 */
using UnityEngine;
using UnityEngine.Events;

public enum eEndPointsMode
{
    AUTO,
    AUTOCLOSED,
    EXPLICIT
}

public enum eOrientationMode
{
    NODE,
    TANGENT
}
