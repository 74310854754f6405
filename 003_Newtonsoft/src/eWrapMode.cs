/*
 * Chooses whether something runs once or loops.
 */
using UnityEngine;
using UnityEngine.Events;

public enum eWrapMode
{
    ONCE,
    LOOP
}
