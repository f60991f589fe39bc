// Stand-in for the iTween plug-in: the static tween API and the tween component it adds to the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each call adds one iTween component to the target; it runs in Update (after an optional
/// "delay"), sets the exact end value, sends "oncomplete" and removes itself. A tween of the same
/// type (move, scale, rotate, punch, shake) starting on the object replaces the one running there.
/// </summary>
public partial class iTween : MonoBehaviour
{
    const float Epsilon = 1e-4f;
    static readonly System.Random shakeRandom = new System.Random(7);

    string type;
    string method;
    Dictionary<string, object> args;
    float duration;
    float delayLeft;
    float elapsed;
    bool local;
    bool unscaled;
    bool running;
    bool stopped;
    EaseType ease;
    Vector3 from;
    Vector3 to;

    #region Public API

    /// <summary>Pairs of key and value into a Hashtable; an unpaired last item is reported and left out.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        if (args == null)
        {
            return table;
        }
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash: odd number of arguments; the last one has no value.");
        }
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to");
    }

    public static void MoveFrom(GameObject target, Vector3 position, float time)
    {
        MoveFrom(target, Hash("position", position, "time", time));
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "from");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", "to");
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "to");
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "from");
    }

    /// <summary>Adds a decaying, oscillating "amount" (or "x"/"y"/"z") to the local scale; the original comes back at the end.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, args, "punch", "scale");
    }

    /// <summary>Random offsets up to "amount" (or "x"/"y"/"z"), shrinking to nothing; the original position comes back at the end.</summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, "shake", "position");
    }

    /// <summary>Cancels every tween on the object, leaving values where they are and sending no callback.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Cancel();
        }
    }

    /// <summary>Cancels the object's tweens whose type and method ("moveto", "scale", "punchscale"...) start with the given text.</summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if ((tween.type + tween.method).StartsWith(type ?? "", StringComparison.OrdinalIgnoreCase))
            {
                tween.Cancel();
            }
        }
    }

    #endregion

    #region The tween

    static void Launch(GameObject target, Hashtable table, string type, string method)
    {
        Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (table != null)
        {
            foreach (DictionaryEntry e in table)
            {
                args[Convert.ToString(e.Key)] = e.Value;
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.method = method;
        tween.args = args;
        tween.duration = Number(args, "time", 1f);
        tween.delayLeft = Number(args, "delay", 0f);
        tween.local = Flag(args, "islocal");
        tween.unscaled = Flag(args, "ignoretimescale");
        tween.ease = Ease(args.ContainsKey("easetype") ? args["easetype"] : null);
        if (tween.delayLeft <= Epsilon)
        {
            tween.Begin();
        }
    }

    /// <summary>Takes the start values (after the delay, as they are then), replaces a running tween of the same type, and makes a From tween jump.</summary>
    void Begin()
    {
        running = true;
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.running && !other.stopped && other.type == type)
            {
                other.Cancel();
            }
        }
        Transform t = transform;
        switch (type)
        {
            case "move":
                Vector3 current = local ? t.localPosition : t.position;
                Vector3 given = VectorArg("position", current, true);
                SetStart(current, given);
                break;
            case "scale":
                SetStart(t.localScale, VectorArg("scale", t.localScale, false));
                break;
            case "rotate":
                Vector3 euler = local ? t.localEulerAngles : t.eulerAngles;
                SetStart(euler, VectorArg("rotation", euler, false));
                // Each axis turns the short way round.
                to = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
                break;
            case "punch":
                from = t.localScale;
                to = VectorArg("amount", Vector3.zero, false);
                break;
            case "shake":
                from = local ? t.localPosition : t.position;
                to = VectorArg("amount", Vector3.zero, false);
                break;
        }
        if (method == "from")
        {
            Apply(0f);
        }
    }

    void SetStart(Vector3 current, Vector3 given)
    {
        from = method == "from" ? given : current;
        to = method == "from" ? current : given;
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }
        if (args == null)
        {
            Cancel();
            return;
        }
        float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!running)
        {
            delayLeft -= dt;
            if (delayLeft > Epsilon)
            {
                return;
            }
            dt = Mathf.Max(0f, -delayLeft);
            Begin();
        }
        elapsed += dt;
        if (elapsed + Epsilon >= duration)
        {
            Finish();
            return;
        }
        Apply(elapsed / duration);
        SendCallback("onupdate");
    }

    void Finish()
    {
        stopped = true;
        Apply(1f);
        Destroy(this);
        SendCallback("onupdate");
        SendCallback("oncomplete");
    }

    void Cancel()
    {
        stopped = true;
        Destroy(this);
    }

    /// <summary>Sets the transform for progress p in 0..1; p = 1 is the exact end value.</summary>
    void Apply(float p)
    {
        Transform t = transform;
        bool end = p >= 1f;
        switch (type)
        {
            case "move":
                Vector3 position = end ? to : Vector3.LerpUnclamped(from, to, Evaluate(ease, p));
                if (local)
                {
                    t.localPosition = position;
                }
                else
                {
                    t.position = position;
                }
                break;
            case "scale":
                t.localScale = end ? to : Vector3.LerpUnclamped(from, to, Evaluate(ease, p));
                break;
            case "rotate":
                Quaternion rotation = Quaternion.Euler(end ? to : Vector3.LerpUnclamped(from, to, Evaluate(ease, p)));
                if (local)
                {
                    t.localRotation = rotation;
                }
                else
                {
                    t.rotation = rotation;
                }
                break;
            case "punch":
                t.localScale = end ? from : from + to * Punch(p);
                break;
            case "shake":
                Vector3 offset = Vector3.zero;
                if (!end)
                {
                    float left = 1f - p;
                    offset = new Vector3(to.x * Spread() * left, to.y * Spread() * left, to.z * Spread() * left);
                }
                if (local)
                {
                    t.localPosition = from + offset;
                }
                else
                {
                    t.position = from + offset;
                }
                break;
        }
    }

    static float Spread()
    {
        return (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
    }

    /// <summary>Sends "onupdate" or "oncomplete" to its "...target" (default: the tweened object) with its "...params".</summary>
    void SendCallback(string key)
    {
        object name;
        if (!args.TryGetValue(key, out name) || name == null)
        {
            return;
        }
        object targetArg;
        GameObject receiver = gameObject;
        if (args.TryGetValue(key + "target", out targetArg) && targetArg != null)
        {
            GameObject go = targetArg as GameObject;
            Component c = targetArg as Component;
            receiver = go != null ? go : c != null ? c.gameObject : null;
        }
        object parameter;
        args.TryGetValue(key + "params", out parameter);
        if (receiver != null)
        {
            receiver.SendMessage(Convert.ToString(name), parameter, SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion

    #region Arguments

    /// <summary>The vector under key (a Vector3, or a Transform's position/euler angles), with "x"/"y"/"z" replacing single axes of it or of the current value.</summary>
    Vector3 VectorArg(string key, Vector3 current, bool isPosition)
    {
        Vector3 v = current;
        object value;
        if (args.TryGetValue(key, out value) && value != null)
        {
            if (value is Vector3)
            {
                v = (Vector3)value;
            }
            else if (value is Vector2)
            {
                Vector2 v2 = (Vector2)value;
                v = new Vector3(v2.x, v2.y, current.z);
            }
            else if (value is Transform)
            {
                Transform t = (Transform)value;
                v = isPosition ? (local ? t.localPosition : t.position) : (local ? t.localEulerAngles : t.eulerAngles);
            }
        }
        v.x = Number(args, "x", v.x);
        v.y = Number(args, "y", v.y);
        v.z = Number(args, "z", v.z);
        return v;
    }

    static float Number(Dictionary<string, object> args, string key, float fallback)
    {
        object value;
        if (!args.TryGetValue(key, out value) || value == null)
        {
            return fallback;
        }
        return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static bool Flag(Dictionary<string, object> args, string key)
    {
        object value;
        if (!args.TryGetValue(key, out value) || value == null)
        {
            return false;
        }
        return value is bool ? (bool)value : Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static EaseType Ease(object value)
    {
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        EaseType parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
        {
            return parsed;
        }
        return EaseType.easeOutExpo;
    }

    #endregion
}
