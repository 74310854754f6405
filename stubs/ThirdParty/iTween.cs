// Stand-in for iTween (third-party Unity tweening asset): each tween is an iTween component on the
// target GameObject, advanced in Update by Time.deltaTime, so the engine's frame loop drives it.
// Moves, scales, rotates, fades and counts values with delay and plain easing; calls onupdate and
// oncomplete by method name on the target (or onupdatetarget/oncompletetarget) or as a delegate.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutCirc, easeOutBack, spring }

    enum Kind { Move, MoveBy, Scale, Rotate, RotateAdd, Punch, Fade, Value }

    Kind _kind;
    Hashtable _args;
    EaseType _ease;
    float _time, _delay, _elapsed;
    bool _local, _started, _stopped;
    Vector3 _from, _to;

    #region Static API

    /// <summary>
    /// Pairs of key and value; keys are matched ignoring case.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        // An odd trailing argument is silently dropped here, whereas iTween logs an error and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { Launch(target, Kind.MoveBy, Hash("amount", amount, "time", time)); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
    public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, Kind.RotateAdd, args); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Kind.Punch, Hash("amount", amount, "time", time)); }
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, args); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

    /// <summary>
    /// Sets the scale to args' "scale" at once and tweens back to the current scale.
    /// </summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        var scale = target.transform.localScale;
        target.transform.localScale = (Vector3)args["scale"];
        args["scale"] = scale;
        Launch(target, Kind.Scale, args);
    }

    /// <summary>
    /// One frame's step from current towards target: the fraction speed * deltaTime of the gap.
    /// </summary>
    public static float FloatUpdate(float current, float target, float speed)
    {
        // The step is capped at the whole gap here; iTween adds speed times deltaTime of the gap
        // uncapped, so it can overshoot.
        return current + (target - current) * Math.Min(1f, speed * Time.deltaTime);
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween._stopped = true;
            Destroy(tween);
        }
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._time = Number(args, "time", 1f);
        tween._delay = Number(args, "delay", 0f);
        // With no easetype, this stub eases linearly, unlike iTween, which defaults to
        // easeOutExpo; only an EaseType value is read here, not iTween's string form.
        tween._ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tween._local = args.Contains("islocal") && (bool)args["islocal"];
    }

    #endregion

    #region Tweening

    void Update()
    {
        if (_stopped)
            return;
        _elapsed += Time.deltaTime;
        if (_elapsed < _delay)
            return;
        if (!_started)
        {
            _started = true;
            Begin();
        }

        float t = _time > 0 ? Math.Min(1f, (_elapsed - _delay) / _time) : 1f;
        float eased = Ease(t);
        Vector3 value = _from + (_to - _from) * eased;
        switch (_kind)
        {
            case Kind.Move:
            case Kind.MoveBy:
                if (_local) transform.localPosition = value; else transform.position = value;
                break;
            case Kind.Scale:
                transform.localScale = value;
                break;
            case Kind.Rotate:
            case Kind.RotateAdd:
                if (_local) transform.localEulerAngles = value; else transform.eulerAngles = value;
                break;
            case Kind.Punch:
                transform.localScale = _from + _to * ((float)Math.Sin(t * Math.PI * 2) * (1 - t));
                break;
            case Kind.Fade:
                // This stub fades only the alpha of a UI Graphic on the object, unlike iTween's
                // FadeTo, which fades renderer materials.
                var graphic = GetComponent<UnityEngine.UI.Graphic>();
                var color = graphic.color;
                color.a = value.x;
                graphic.color = color;
                break;
        }

        Call("onupdate", "onupdatetarget", value.x);
        if (t < 1f)
            return;
        _stopped = true;
        Call("oncomplete", "oncompletetarget", _args["oncompleteparams"]);
        Destroy(this);
    }

    /// <summary>
    /// Start and end values are taken when the delay is over.
    /// </summary>
    void Begin()
    {
        switch (_kind)
        {
            case Kind.Move:
                _from = _local ? transform.localPosition : transform.position;
                _to = Target(_from, "position");
                break;
            case Kind.MoveBy:
                _from = transform.position;
                _to = _from + (Vector3)_args["amount"];
                break;
            case Kind.Scale:
                _from = transform.localScale;
                _to = Target(_from, "scale");
                break;
            case Kind.Rotate:
                _from = _local ? transform.localEulerAngles : transform.eulerAngles;
                _to = Target(_from, "rotation");
                // The shortest way round on each axis.
                _to = new Vector3(_from.x + DeltaAngle(_from.x, _to.x), _from.y + DeltaAngle(_from.y, _to.y), _from.z + DeltaAngle(_from.z, _to.z));
                break;
            case Kind.RotateAdd:
                _from = _local ? transform.localEulerAngles : transform.eulerAngles;
                _to = _from + Target(Vector3.zero, "amount");
                break;
            case Kind.Punch:
                _from = transform.localScale;
                _to = (Vector3)_args["amount"];
                break;
            case Kind.Fade:
                _from = new Vector3(GetComponent<UnityEngine.UI.Graphic>().color.a, 0, 0);
                _to = new Vector3(Number(_args, "alpha", 0f), 0, 0);
                break;
            case Kind.Value:
                _from = new Vector3(Number(_args, "from", 0f), 0, 0);
                _to = new Vector3(Number(_args, "to", 0f), 0, 0);
                break;
        }
    }

    /// <summary>
    /// The vector under key, or start, with any of "x", "y", "z" given replacing its parts.
    /// </summary>
    Vector3 Target(Vector3 start, string key)
    {
        var v = _args.Contains(key) ? (Vector3)_args[key] : start;
        return new Vector3(Number(_args, "x", v.x), Number(_args, "y", v.y), Number(_args, "z", v.z));
    }

    /// <summary>
    /// A delegate gets arg if it takes a parameter; a method name is called on every MonoBehaviour of
    /// the target object that has it, public or not, with arg if it takes a parameter.
    /// </summary>
    void Call(string key, string targetKey, object arg)
    {
        var callback = _args[key];
        if (callback == null)
            return;
        var handler = callback as Delegate;
        if (handler != null)
        {
            CallMethod(handler.Method, handler.Target, arg);
            return;
        }

        var target = _args.Contains(targetKey) ? (GameObject)_args[targetKey] : gameObject;
        if (target == null)
            return;
        foreach (var behaviour in target.GetComponents<MonoBehaviour>())
        {
            for (var type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod((string)callback, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (method == null)
                    continue;
                CallMethod(method, behaviour, arg);
                break;
            }
        }
    }

    #endregion

    #region Helpers

    static void CallMethod(MethodInfo method, object target, object arg)
    {
        method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    static float DeltaAngle(float from, float to)
    {
        float delta = (to - from) % 360f;
        return delta > 180f ? delta - 360f : delta < -180f ? delta + 360f : delta;
    }

    float Ease(float t)
    {
        float u = 1 - t;
        switch (_ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1 - u * u * u;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * u * u * u;
            case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - u * u);
            case EaseType.easeOutBack: return 1 - 2.7f * u * u * u + 1.7f * u * u;
            case EaseType.spring: return 1 - u * u * (float)Math.Cos(t * Math.PI * 2.5);
            default: return t;
        }
    }

    #endregion
}
