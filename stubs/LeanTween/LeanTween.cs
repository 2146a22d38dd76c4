// Stand-in for the LeanTween asset (global namespace): tweens of position, scale and plain values,
// advanced once a frame by the engine stand-in's frame loop, with the eases the scripts use,
// completion callbacks and sequences.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five ease types exist in this stub; the real LeanTweenType has many more, such as
/// easeInQuad.
/// </summary>
public enum LeanTweenType { linear, easeOutCubic, easeOutExpo, easeOutBounce, easeInOutCubic }

public class LTDescr
{
    internal GameObject target;
    internal float time, delay, elapsed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Func<Action<float>> begin;
    internal Action<float> apply;
    internal Action onComplete;

    /// <summary>
    /// This LTDescr has only setEase and setOnComplete; the real one also has setDelay, setLoopType
    /// and more.
    /// </summary>
    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutCubic: return 1 - Mathf.Pow(1 - t, 3);
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
            case LeanTweenType.easeOutBounce:
                const float n = 7.5625f, d = 2.75f;
                if (t < 1 / d) return n * t * t;
                if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                t -= 2.625f / d; return n * t * t + 0.984375f;
            default: return t;
        }
    }

    /// <summary>Advances by dt; true when finished.</summary>
    internal bool Advance(float dt)
    {
        if (target == null) return true;
        if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
        if (apply == null) apply = begin();
        elapsed += dt;
        float t = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        apply(t >= 1 ? 1 : Ease(ease, t));
        if (t < 1) return false;
        onComplete?.Invoke();
        return true;
    }
}

public class LTSeq
{
    float end;
    public LTSeq append(LTDescr tween)
    {
        tween.delay += end;
        end = tween.delay + tween.time;
        return this;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween() => Engine.AfterUpdate += Update;

    static void Update()
    {
        foreach (var t in tweens.ToArray())
            if (t.Advance(Time.deltaTime)) tweens.Remove(t);
    }

    static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
    {
        var d = new LTDescr { target = go, time = time, begin = begin };
        tweens.Add(d);
        return d;
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);

    public static LTDescr move(GameObject go, Vector3 to, float time) => Add(go, time, () =>
    {
        var from = go.transform.position;
        return t => go.transform.position = t >= 1 ? to : Lerp(from, to, t);
    });
    public static LTDescr move(GameObject go, Vector2 to, float time) => move(go, new Vector3(to.x, to.y, go.transform.position.z), time);
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(go, time, () =>
    {
        var from = go.transform.localPosition;
        return t => go.transform.localPosition = t >= 1 ? to : Lerp(from, to, t);
    });
    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go, time, () =>
    {
        var from = go.transform.localScale;
        return t => go.transform.localScale = t >= 1 ? to : Lerp(from, to, t);
    });
    public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(go, time, () => t => callOnUpdate(t >= 1 ? to : from + (to - from) * t));
    public static bool isTweening(GameObject go) => tweens.Exists(t => t.target == go);
    public static LTSeq sequence(bool initSequence = true) => new LTSeq();
}
