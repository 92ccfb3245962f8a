// Stand-in for the LeanTween tweening library: move, moveY and scale, linear from the value at the
// start, advanced by the engine every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal Vector3 from, to;
    internal Action<Vector3> apply;
    internal float duration, elapsed;
    internal bool pingPong;
    internal Action onComplete;

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject target, Vector3 to, float time) =>
        Add(target, target.transform.position, to, time, value => target.transform.position = value);

    public static LTDescr moveY(GameObject target, float y, float time)
    {
        var from = target.transform.position;
        return Add(target, from, new Vector3(from.x, y, from.z), time, value => target.transform.position = value);
    }

    public static LTDescr scale(GameObject target, Vector3 to, float time) =>
        Add(target, target.transform.localScale, to, time, value => target.transform.localScale = value);

    static LTDescr Add(GameObject target, Vector3 from, Vector3 to, float time, Action<Vector3> apply)
    {
        var tween = new LTDescr { target = target, from = from, to = to, duration = time, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// A tween that ends sets its target and calls onComplete; ping-pong goes back and forth
    /// without end.
    /// </summary>
    internal static void Update()
    {
        foreach (var tween in tweens.ToArray())
        {
            if (tween.target.destroyed)
            {
                tweens.Remove(tween);
                continue;
            }
            tween.elapsed += Time.deltaTime;
            var part = tween.elapsed / tween.duration;
            var done = !tween.pingPong && part >= 0.9999f;
            part = tween.pingPong ? 1 - Math.Abs(1 - part % 2) : Math.Min(part, 1);
            tween.apply(done ? tween.to : tween.from + (tween.to - tween.from) * part);
            if (done)
            {
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }
}
