// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): parts of a GameObject;
// MonoBehaviour lifecycle messages are found by name (see Engine) and coroutines run in the frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _go;
        [NonSerialized] internal bool _awoken, _on, _startQueued, _started;

        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public override string name { get => _go.name; set => _go.name = value; }
        public string tag { get => _go.tag; set => _go.tag = value; }
        internal virtual bool IsOn => true;
        /// <summary>Called once when attached, before any message.</summary>
        internal virtual void OnAttached() { }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (_go != null) Engine.Refresh(_go, this); }
        }
        public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
        internal override bool IsOn => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }
}
