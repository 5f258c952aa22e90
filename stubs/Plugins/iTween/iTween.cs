// Stand-in for the iTween tween library: Hash, ValueTo, MoveTo/MoveFrom (to a position or along a path), RotateTo, Stop (all or one kind), Count and the path helpers, run on the frame loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInExpo, easeOutExpo, linear, easeOutElastic }
    public enum LoopType { none, loop, pingPong }

    /// <summary>Builds the argument table from name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    /// <summary>
    /// Moves a number from "from" to "to" over "time" seconds (after "delay"), sending "onupdate" with
    /// the value each frame to "onupdatetarget" (the object by default) and "oncomplete" at the end.
    /// Two ints give ints, anything else floats.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        if (target == null || args == null) return;
        if (!args.ContainsKey("onupdate") || !args.ContainsKey("from") || !args.ContainsKey("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        var tw = Launch(target, args, Kind.Value);
        tw.fromValue = ToFloat(args["from"]);
        tw.toValue = ToFloat(args["to"]);
        tw.intValues = args["from"] is int && args["to"] is int;
        tw.onUpdate = args["onupdate"] as string;
        tw.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
        tw.SetDuration(args, Math.Abs(tw.toValue - tw.fromValue));
    }

    /// <summary>Moves the object to "position" (or along "path") over "time"; "islocal" moves it in its parent's space.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        if (target == null || args == null) return;
        Launch(target, args, Kind.Move);
    }

    /// <summary>Puts the object at "position" at once and moves it back to where it was.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        args = Clean(args);
        if (target == null || args == null || !args.ContainsKey("position")) return;
        bool local = IsLocal(args);
        Transform t = target.transform;
        Vector3 back = local ? t.localPosition : t.position;
        if (local) t.localPosition = (Vector3)args["position"]; else t.position = (Vector3)args["position"];
        args["position"] = back;
        Launch(target, args, Kind.Move);
    }

    /// <summary>Turns the object to the Euler angles "rotation" over "time", each axis the short way round.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        if (target == null || args == null) return;
        Launch(target, args, Kind.Rotate);
    }

    public static void Stop(GameObject target) { if (target != null) foreach (var t in target.GetComponents<iTween>()) t.Dispose(); }

    /// <summary>Stops the object's tweens of one kind ("move", "rotate", "value").</summary>
    public static void Stop(GameObject target, string type)
    {
        if (target != null) foreach (var t in target.GetComponents<iTween>()) if (string.Equals(t.kind.ToString(), type, StringComparison.OrdinalIgnoreCase)) t.Dispose();
    }

    /// <summary>Number of tweens on the object.</summary>
    public static int Count(GameObject target) { return target == null ? 0 : target.GetComponents<iTween>().Length; }

    /// <summary>Length of the curve that a move along this path follows.</summary>
    public static float PathLength(Vector3[] path)
    {
        float pathLength = 0f;
        Vector3[] pts = PathControlPointGenerator(path);
        Vector3 prev = Interp(pts, 0f);
        int smoothAmount = path.Length * 20;
        for (int i = 1; i <= smoothAmount; i++)
        {
            Vector3 cur = Interp(pts, (float)i / smoothAmount);
            pathLength += Vector3.Distance(prev, cur);
            prev = cur;
        }
        return pathLength;
    }

    /// <summary>The point at percent (0..1) of the path's curve.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent) { return Interp(PathControlPointGenerator(path), percent); }

    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = Interp(PathControlPointGenerator(path), percent);
    }

    /// <summary>The path with an extra control point at each end (the ends mirrored; a closed path wraps round).</summary>
    static Vector3[] PathControlPointGenerator(Vector3[] path)
    {
        var pts = new Vector3[path.Length + 2];
        Array.Copy(path, 0, pts, 1, path.Length);
        int last = pts.Length - 1;
        pts[0] = pts[1] + (pts[1] - pts[2]);
        pts[last] = pts[last - 1] + (pts[last - 1] - pts[last - 2]);
        if (pts[1] == pts[last - 1])
        {
            pts[0] = pts[last - 2];
            pts[last] = pts[2];
        }
        return pts;
    }

    /// <summary>Catmull-Rom through the control points at t (0..1).</summary>
    static Vector3 Interp(Vector3[] pts, float t)
    {
        int numSections = pts.Length - 3;
        int currPt = Math.Max(Math.Min((int)Math.Floor(t * numSections), numSections - 1), 0);
        float u = t * numSections - currPt;
        Vector3 a = pts[currPt], b = pts[currPt + 1], c = pts[currPt + 2], d = pts[currPt + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    /// <summary>Keys are read in lower case, as iTween does.</summary>
    static Hashtable Clean(Hashtable args)
    {
        if (args == null) return null;
        var table = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args) table[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return table;
    }

    static bool IsLocal(Hashtable args) { return args.ContainsKey("islocal") && (bool)args["islocal"]; }

    static float ToFloat(object o) { return o == null ? 0f : Convert.ToSingle(o); }

    enum Kind { Value, Move, Rotate }

    /// <summary>Adds the tween component; a move or turn ends the object's earlier one of the same kind.</summary>
    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (kind != Kind.Value)
            foreach (var old in target.GetComponents<iTween>())
                if (old.kind == kind) old.Dispose();
        var tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = args;
        tw.delay = args.ContainsKey("delay") ? ToFloat(args["delay"]) : 0f;
        tw.ease = args.ContainsKey("easetype") ? args["easetype"].ToString().ToLowerInvariant() : "easeoutexpo";
        tw.loop = args.ContainsKey("looptype") ? args["looptype"].ToString().ToLowerInvariant() : "none";
        tw.local = IsLocal(args);
        tw.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        tw.onComplete = args["oncomplete"] as string;
        tw.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        tw.onCompleteParams = args["oncompleteparams"];
        tw.duration = args.ContainsKey("time") ? ToFloat(args["time"]) : 1f;
        return tw;
    }

    [NonSerialized] Kind kind;
    [NonSerialized] Hashtable args;
    [NonSerialized] float fromValue, toValue, duration, delay, elapsed;
    [NonSerialized] bool intValues, local, ignoreTimeScale, begun, done, reverse;
    [NonSerialized] string ease, loop, onUpdate, onComplete;
    [NonSerialized] GameObject onUpdateTarget, onCompleteTarget;
    [NonSerialized] object onCompleteParams;
    [NonSerialized] Vector3 fromVec, toVec;
    [NonSerialized] Vector3[] path;

    void SetDuration(Hashtable a, float distance)
    {
        if (!a.ContainsKey("time") && a.ContainsKey("speed")) duration = distance / Math.Max(ToFloat(a["speed"]), 0.0001f);
    }

    void Dispose() { done = true; Destroy(this); }

    /// <summary>Takes the start values when the delay is over, as iTween does.</summary>
    void Begin()
    {
        begun = true;
        Transform t = transform;
        if (kind == Kind.Move)
        {
            fromVec = local ? t.localPosition : t.position;
            var supplied = args["path"] as Vector3[];
            if (supplied != null && supplied.Length > 0)
            {
                bool moveToPath = !args.ContainsKey("movetopath") || (bool)args["movetopath"];
                if (moveToPath && fromVec != supplied[0])
                {
                    path = new Vector3[supplied.Length + 1];
                    path[0] = fromVec;
                    Array.Copy(supplied, 0, path, 1, supplied.Length);
                }
                else path = (Vector3[])supplied.Clone();
                if (path.Length == 1) path = new[] { path[0], path[0] };
                path = PathControlPointGenerator(path);
                toVec = Interp(path, 1f);
                SetDuration(args, PathLength(supplied));
            }
            else
            {
                toVec = args.ContainsKey("position") ? (Vector3)args["position"] : fromVec;
                if (args.ContainsKey("x")) toVec.x = ToFloat(args["x"]);
                if (args.ContainsKey("y")) toVec.y = ToFloat(args["y"]);
                if (args.ContainsKey("z")) toVec.z = ToFloat(args["z"]);
                SetDuration(args, Vector3.Distance(fromVec, toVec));
            }
        }
        else if (kind == Kind.Rotate)
        {
            fromVec = local ? t.localEulerAngles : t.eulerAngles;
            Vector3 to = args.ContainsKey("rotation") ? (Vector3)args["rotation"] : fromVec;
            toVec = new Vector3(fromVec.x + Mathf.DeltaAngle(fromVec.x, to.x), fromVec.y + Mathf.DeltaAngle(fromVec.y, to.y), fromVec.z + Mathf.DeltaAngle(fromVec.z, to.z));
            SetDuration(args, Vector3.Distance(fromVec, toVec));
        }
    }

    void Update()
    {
        if (done) return;
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f) { delay -= dt; return; }
        if (!begun) Begin();
        elapsed += dt;
        float p = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        float q = reverse ? 1f - p : p;
        Apply(q >= 1f ? 1f : q <= 0f ? 0f : Ease(ease, q));
        if (p < 1f) return;
        if (loop == "loop" || loop == "pingpong")
        {
            elapsed = 0f;
            if (loop == "pingpong") reverse = !reverse;
            return;
        }
        done = true;
        if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
            onCompleteTarget.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
        Destroy(this);
    }

    void Apply(float e)
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Value:
                float v = e >= 1f ? toValue : e <= 0f ? fromValue : fromValue + (toValue - fromValue) * e;
                if (!string.IsNullOrEmpty(onUpdate) && onUpdateTarget != null)
                    onUpdateTarget.SendMessage(onUpdate, intValues ? (object)(int)Math.Round(v) : v, SendMessageOptions.DontRequireReceiver);
                break;
            case Kind.Move:
                Vector3 pos = path != null ? Interp(path, Mathf.Clamp01(e)) : Vector3.LerpUnclamped(fromVec, toVec, e);
                if (e >= 1f) pos = toVec;
                if (local) t.localPosition = pos; else t.position = pos;
                break;
            case Kind.Rotate:
                Vector3 rot = Vector3.LerpUnclamped(fromVec, toVec, e);
                if (local) t.localEulerAngles = rot; else t.eulerAngles = rot;
                break;
        }
    }

    /// <summary>iTween's easing curves on 0..1 (elastic overshoots).</summary>
    static float Ease(string type, float t)
    {
        switch (type)
        {
            case "linear": return t;
            case "easeinquad": return t * t;
            case "easeoutquad": return -t * (t - 2f);
            case "easeinoutquad": return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case "easeinexpo": return Mathf.Pow(2f, 10f * (t - 1f));
            case "easeoutelastic":
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                const float period = 0.3f;
                return Mathf.Pow(2f, -10f * t) * (float)Math.Sin((t - period / 4f) * (2f * Math.PI) / period) + 1f;
            default: return 1f - Mathf.Pow(2f, -10f * t); // easeOutExpo, iTween's default
        }
    }
}

/// <summary>A named path placed in the scene; iTweenPath.GetPath finds its nodes by name.</summary>
public class iTweenPath : MonoBehaviour
{
    static readonly System.Collections.Generic.Dictionary<string, iTweenPath> paths = new System.Collections.Generic.Dictionary<string, iTweenPath>();

    public string pathName = "";
    public System.Collections.Generic.List<Vector3> nodes = new System.Collections.Generic.List<Vector3>();

    void OnEnable() { if (!string.IsNullOrEmpty(pathName)) paths[pathName.ToLowerInvariant()] = this; }
    void OnDisable() { if (!string.IsNullOrEmpty(pathName)) paths.Remove(pathName.ToLowerInvariant()); }

    /// <summary>The nodes of the path of that name (any case), or null when no such path is in the scene.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath p;
        if (paths.TryGetValue(requestedName.ToLowerInvariant(), out p)) return p.nodes.ToArray();
        Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
        return null;
    }
}
