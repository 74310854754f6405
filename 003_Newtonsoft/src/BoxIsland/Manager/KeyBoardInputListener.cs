/*
 * Raises KeyPressed once per frame for each monitored key that went down that frame. Keys are
 * added and removed by value, so a key added twice fires twice per press and stays monitored until
 * it is removed twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BoxIsland.Manager
{
	public class KeyBoardInputListener : UnitySingleton<KeyBoardInputListener>, IKeyBoardInputListener
	{
		protected KeyBoardInputListener () {}
		List<KeyCode> _keysToMonitor = new List<KeyCode> ();

		public event Action<KeyCode> KeyPressed;

		public void MonitorKeys (params KeyCode[] keys)
		{
			_keysToMonitor.AddRange (keys);
		}

		public void StopMonitoringKeys(params KeyCode[] keys)
		{
			foreach(var key in keys)
				_keysToMonitor.Remove(key);
		}

		public void Update()
		{
			if (KeyPressed == null)
				return;
			// A copy is iterated so handlers can change the monitored keys during the event.
			foreach (var key in _keysToMonitor.ToArray()) 
			{
				if(Input.GetKeyDown(key))
					KeyPressed(key);
			}
		}

	}
}
