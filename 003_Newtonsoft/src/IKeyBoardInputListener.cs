/*
 * Describes a listener that watches keys a caller chooses and raises KeyPressed with a KeyCode.
 */
using System;
using UnityEngine;

public interface IKeyBoardInputListener
{
    event Action<KeyCode> KeyPressed;
    void MonitorKeys(params KeyCode[] keys);
    void StopMonitoringKeys(params KeyCode[] keys);
}
