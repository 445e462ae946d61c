// Stand-in for the iTween tweening plug-in (class iTween), with the game's local DestoryDirectly/ForceFinsh patches:
// each tween is an iTween component on the tweened object, run by its Update on scaled time.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad, easeInOutQuad, easeInCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeOutQuint, easeOutExpo, easeInCirc, easeOutCirc, easeInBack, easeOutBack, easeInOutBack }

    private Hashtable args;
    private string kind;        // move, moveby, rotate, scale, shake, value
    private float time, delay, elapsed;
    private EaseType ease;
    private bool local, begun, stopped;
    private Vector3 from, to;   // moveby/shake: from = offset applied so far, to = amount
    private float fromValue, toValue;

    // Keys are read case-insensitively ("easeType" and "easetype" both occur in the game).
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
            h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

    // Warms an object up for later tweens; nothing to prepare here.
    public static void Init(GameObject target) { }

    // Stops the object's tweens where they are; the components go at the end of the frame.
    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.Kill(false);
    }

    // Stops the object's tweens of one type ("value", "move", ...) where they are.
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween t in target.GetComponents<iTween>())
            if (t.kind.StartsWith(type, StringComparison.OrdinalIgnoreCase)) t.Kill(false);
    }

    // Local patch: removes the object's tweens at once, so a tween started right after does not meet them.
    public static void DestoryDirectly(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.Kill(true);
    }

    // Local patch: runs the object's tweens to their end values (and completion callbacks) at once.
    public static void ForceFinsh(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            if (t.stopped) continue;
            if (!t.begun) t.Begin();
            t.elapsed = t.time;
            t.Step();
        }
    }

    private static void Launch(GameObject target, Hashtable args, string kind)
    {
        iTween t = target.AddComponent<iTween>();
        t.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        t.kind = kind;
        t.time = t.Float("time", 1f);
        t.delay = t.Float("delay", 0f);
        t.ease = t.args["easetype"] is EaseType ? (EaseType)t.args["easetype"] : EaseType.easeOutExpo;
        t.local = t.args["islocal"] is bool && (bool)t.args["islocal"];
    }

    private float Float(string key, float fallback)
    {
        object v = args[key];
        return v == null ? fallback : Convert.ToSingle(v);
    }

    private void Kill(bool now)
    {
        stopped = true;
        if (now) DestroyImmediate(this); else Destroy(this);
    }

    private Vector3 Pos
    {
        get { return local ? transform.localPosition : transform.position; }
        set { if (local) transform.localPosition = value; else transform.position = value; }
    }

    void Update()
    {
        if (stopped || args == null) return;
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            if (delay > 0f) return;
        }
        if (!begun) Begin();
        elapsed += Time.deltaTime;
        Step();
    }

    private void Begin()
    {
        begun = true;
        // A new To-tween or shake replaces a running one of the same kind on the object; By- and value tweens add up.
        if (kind != "moveby" && kind != "value")
            foreach (iTween t in GetComponents<iTween>())
                if (t != this && t.begun && !t.stopped && t.kind == kind) t.Kill(false);
        switch (kind)
        {
            case "move": from = Pos; to = (Vector3)args["position"]; break;
            case "scale": from = transform.localScale; to = (Vector3)args["scale"]; break;
            case "rotate":
                from = local ? transform.localEulerAngles : transform.eulerAngles;
                Vector3 r = (Vector3)args["rotation"];
                to = new Vector3(from.x + Turn(r.x - from.x), from.y + Turn(r.y - from.y), from.z + Turn(r.z - from.z));
                break;
            case "value": fromValue = Float("from", 0f); toValue = Float("to", 0f); break;
            default: from = Vector3.zero; to = new Vector3(Float("x", 0f), Float("y", 0f), Float("z", 0f)); break;
        }
        Call("start", null);
    }

    // Shortest turn for an angle difference, as RotateTo takes the short way round.
    private static float Turn(float d)
    {
        d %= 360f;
        return d > 180f ? d - 360f : (d < -180f ? d + 360f : d);
    }

    private void Step()
    {
        float t = (time <= 0f || elapsed >= time) ? 1f : elapsed / time;
        float e = Ease(ease, t);
        object value = null;
        switch (kind)
        {
            case "move": Pos = from + (to - from) * e; break;
            case "scale": transform.localScale = from + (to - from) * e; break;
            case "rotate":
                if (local) transform.localEulerAngles = from + (to - from) * e;
                else transform.eulerAngles = from + (to - from) * e;
                break;
            case "moveby":
                // Moves along the object's own axes, by the eased share of the amount not yet applied.
                transform.position += transform.rotation * (to * e - from);
                from = to * e;
                break;
            case "shake":
                Vector3 offset = t >= 1f ? Vector3.zero : new Vector3(to.x * Rand(), to.y * Rand(), to.z * Rand()) * (1f - t);
                Pos = Pos - from + offset;
                from = offset;
                break;
            default: value = fromValue + (toValue - fromValue) * e; break;
        }
        Call("update", value);
        if (stopped || t < 1f) return;
        Kill(false);
        Call("complete", null);
    }

    private static float Rand() { return UnityEngine.Random.Range(-1f, 1f); }

    // Sends on<which> to on<which>target (else the tweened object) with on<which>params, else the tweened value.
    // The value goes as the receiver's parameter type, so int receivers get whole numbers.
    private void Call(string which, object value)
    {
        string method = args["on" + which] as string;
        if (method == null) return;
        GameObject target = args["on" + which + "target"] as GameObject;
        if (target == null) target = gameObject;
        object p = args["on" + which + "params"] ?? value;
        target.SendMessage(method, p == null ? null : Fit(target, method, p), SendMessageOptions.DontRequireReceiver);
    }

    private static object Fit(GameObject target, string method, object p)
    {
        foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
            for (Type type = b.GetType(); type != null; type = type.BaseType)
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == method && ps.Length == 1 && p is IConvertible && typeof(IConvertible).IsAssignableFrom(ps[0].ParameterType))
                        return Convert.ChangeType(p, ps[0].ParameterType);
                }
        return p;
    }

    // Penner-style curves: each name is an in-curve applied forwards (In), mirrored (Out) or both halves (InOut).
    private static float Ease(EaseType type, float t)
    {
        string n = type.ToString();
        if (n.StartsWith("easeInOut")) return t < 0.5f ? In(n.Substring(9), 2f * t) / 2f : 1f - In(n.Substring(9), 2f - 2f * t) / 2f;
        if (n.StartsWith("easeIn")) return In(n.Substring(6), t);
        if (n.StartsWith("easeOut")) return 1f - In(n.Substring(7), 1f - t);
        return t;
    }

    private static float In(string curve, float t)
    {
        switch (curve)
        {
            case "Quad": return t * t;
            case "Cubic": return t * t * t;
            case "Quart": return t * t * t * t;
            case "Quint": return t * t * t * t * t;
            case "Expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
            case "Back": return t * t * (2.70158f * t - 1.70158f);
        }
        return t;
    }
}
