// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent, a list of
// listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        private List<TAction> _calls = new List<TAction>();

        public void AddListener(TAction call) { _calls.Add(call); }
        public void RemoveAllListeners() { _calls.Clear(); }

        /// <summary>The listeners present when Invoke starts; those added or removed meanwhile wait for the next Invoke.</summary>
        protected TAction[] Calls { get { return _calls.ToArray(); } }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction call in Calls) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls) call(arg0); }
    }
}
