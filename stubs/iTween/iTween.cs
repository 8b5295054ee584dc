// Stand-in for iTween (the global iTween class).
// This is a stand-in written for the plain .NET build. Each call reads its settings from the
// hash, waits out its delay and then moves, scales, shakes or fades over its time; the
// running tweens are advanced each frame from UnityEngine.HostLoop.AfterLateUpdate.
// When a tween ends, its oncomplete method is sent as a message to oncompletetarget (or to
// the tweened object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class iTween
{
    public enum EaseType
    {
        linear,
        easeOutExpo
    }

    enum Kind { Move, Punch, Shake, Audio }

    static readonly List<iTween> tweens = new List<iTween>();
    static readonly System.Random random = new System.Random();

    readonly GameObject target;
    readonly Kind kind;
    readonly Hashtable args;
    readonly float time;
    readonly float delay;
    readonly EaseType easeType;
    readonly bool isLocal;
    readonly bool ignoreTimeScale;
    float delayElapsed;
    float runningTime;
    bool started;
    bool paused;
    bool stopped;

    // Start and end values, read when the delay is over.
    Vector3 startVector;
    Vector3 endVector;
    AudioSource audioSource;
    float startVolume;
    float endVolume;
    float startPitch;
    float endPitch;

    static iTween()
    {
        HostLoop.AfterLateUpdate += Update;
    }

    iTween(GameObject target, Kind kind, Hashtable args)
    {
        this.target = target;
        this.kind = kind;
        this.args = args;
        time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        isLocal = args.Contains("islocal") && (bool)args["islocal"];
        ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
    }

    /// <summary>Builds the settings hash from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) {
            h[args[i]] = args[i + 1];
        }
        return h;
    }

    /// <summary>Moves to "position" (a Vector3 or a Transform) or to the given "x", "y", "z".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args);
    }

    /// <summary>Jumps to "position" (or "x", "y", "z") at once and moves back to where it was.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        bool local = args.Contains("islocal") && (bool)args["islocal"];
        Vector3 here = local ? target.transform.localPosition : target.transform.position;
        Vector3 from = TargetVector(args, here);
        if (local) target.transform.localPosition = from;
        else target.transform.position = from;
        Hashtable back = (Hashtable)args.Clone();
        back.Remove("x");
        back.Remove("y");
        back.Remove("z");
        back["position"] = here;
        Launch(target, Kind.Move, back);
    }

    /// <summary>Kicks the scale by "amount" (or "x", "y", "z") and lets it swing back to rest.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Punch, args);
    }

    /// <summary>Shakes the position by up to "amount" (or "x", "y", "z"), less and less, then puts it back.</summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Shake, args);
    }

    /// <summary>Fades the "volume" (and "pitch") of "audiosource" or of the object's AudioSource.</summary>
    public static void AudioTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Audio, args);
    }

    /// <summary>Holds every running tween where it is.</summary>
    public static void Pause()
    {
        foreach (iTween t in tweens) t.paused = true;
    }

    /// <summary>Lets every held tween go on.</summary>
    public static void Resume()
    {
        foreach (iTween t in tweens) t.paused = false;
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        // A tween of a kind already on the object is replaced by a new one of that kind; when the
        // new one asks for just the same, the running one is kept instead.
        foreach (iTween t in tweens) {
            if (t.kind != kind || t.target != target || t.stopped) continue;
            if (SameArgs(t.args, args)) return;
            t.stopped = true;
        }
        tweens.RemoveAll(t => t.stopped);
        tweens.Add(new iTween(target, kind, args));
    }

    static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry e in a) {
            if (!b.Contains(e.Key) || !Equals(e.Value, b[e.Key])) return false;
        }
        return true;
    }

    static Vector3 TargetVector(Hashtable args, Vector3 start)
    {
        Vector3 v = start;
        if (args.Contains("position")) {
            object p = args["position"];
            Transform tr = p as Transform;
            v = tr != null ? tr.position : (Vector3)p;
        }
        if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    static Vector3 Amount(Hashtable args)
    {
        Vector3 v = args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero;
        if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    /// <summary>
    /// Advances every running tween. An error in one (a callback that throws) does not stop the
    /// others; the first one is passed on to the frame loop afterwards.
    /// </summary>
    static void Update()
    {
        Exception error = null;
        foreach (iTween t in tweens.ToArray()) {
            if (t.stopped) continue;
            if (t.target == null) {
                t.stopped = true;
                continue;
            }
            // Like a component, a tween on an inactive object waits.
            if (t.paused || !t.target.activeInHierarchy) continue;
            try {
                t.Tick(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            } catch (Exception e) {
                t.stopped = true;
                if (error == null) error = e;
            }
        }
        tweens.RemoveAll(t => t.stopped);
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    void Tick(float dt)
    {
        if (delayElapsed < delay) {
            delayElapsed += dt;
            if (delayElapsed < delay) return;
            dt = delayElapsed - delay;
        }
        if (!started) {
            started = true;
            Begin();
        }
        runningTime += dt;
        bool done = runningTime >= time;
        Apply(done ? 1f : runningTime / time);
        if (done) {
            stopped = true;
            Complete();
        }
    }

    void Begin()
    {
        Transform tr = target.transform;
        switch (kind) {
            case Kind.Move:
                startVector = isLocal ? tr.localPosition : tr.position;
                endVector = TargetVector(args, startVector);
                break;
            case Kind.Punch:
                startVector = tr.localScale;
                endVector = Amount(args);
                break;
            case Kind.Shake:
                startVector = isLocal ? tr.localPosition : tr.position;
                endVector = Amount(args);
                break;
            case Kind.Audio:
                audioSource = args.Contains("audiosource") ? (AudioSource)args["audiosource"] : target.GetComponent<AudioSource>();
                if (audioSource != null) {
                    startVolume = audioSource.volume;
                    startPitch = audioSource.pitch;
                    endVolume = args.Contains("volume") ? Convert.ToSingle(args["volume"]) : startVolume;
                    endPitch = args.Contains("pitch") ? Convert.ToSingle(args["pitch"]) : startPitch;
                }
                break;
        }
    }

    void Apply(float percentage)
    {
        Transform tr = target.transform;
        float e = Ease(easeType, percentage);
        switch (kind) {
            case Kind.Move:
                SetPosition(tr, startVector + (endVector - startVector) * e);
                break;
            case Kind.Punch:
                tr.localScale = startVector + endVector * Swing(percentage);
                break;
            case Kind.Shake:
                if (percentage >= 1f) {
                    SetPosition(tr, startVector);
                } else {
                    float left = 1f - percentage;
                    SetPosition(tr, startVector + new Vector3(
                        endVector.x * left * RandomSigned(),
                        endVector.y * left * RandomSigned(),
                        endVector.z * left * RandomSigned()));
                }
                break;
            case Kind.Audio:
                if (audioSource != null) {
                    audioSource.volume = startVolume + (endVolume - startVolume) * e;
                    audioSource.pitch = startPitch + (endPitch - startPitch) * e;
                }
                break;
        }
    }

    void SetPosition(Transform tr, Vector3 v)
    {
        if (isLocal) tr.localPosition = v;
        else tr.position = v;
    }

    void Complete()
    {
        if (!args.Contains("oncomplete")) return;
        GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
        if (receiver != null) receiver.SendMessage((string)args["oncomplete"]);
    }

    static float RandomSigned()
    {
        return (float)(random.NextDouble() * 2.0 - 1.0);
    }

    /// <summary>A punch: out to the full amount, then smaller and smaller swings back to rest.</summary>
    static float Swing(float t)
    {
        if (t <= 0f || t >= 1f) return 0f;
        return (float)(Math.Exp(-5.0 * t) * Math.Sin(7.0 * Math.PI * t));
    }

    static float Ease(EaseType type, float t)
    {
        if (t >= 1f) return 1f;
        switch (type) {
            case EaseType.easeOutExpo:
                return 1f - (float)Math.Pow(2, -10 * t);
            default:
                return t;
        }
    }
}
