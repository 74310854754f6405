// Stand-in for UnityEngine's animation types (Unity engine): Animator stores its parameters (GetBool reads back what
// was set) and hands out one instance per StateMachineBehaviour type; no animation is played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public struct AnimatorStateInfo { }

    public sealed class AnimationClip : Object { public float length { get; set; } = 1f; }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] readonly Dictionary<Type, StateMachineBehaviour> _behaviours = new Dictionary<Type, StateMachineBehaviour>();

        public float speed { get; set; } = 1f;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetTrigger(string name) => _parameters[name] = true;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => _parameters[""] = stateName;

        /// <summary>One instance per behaviour type, made when first asked for.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            if (!_behaviours.TryGetValue(typeof(T), out var b)) _behaviours[typeof(T)] = b = (T)Activator.CreateInstance(typeof(T), true);
            return (T)b;
        }
    }
}
