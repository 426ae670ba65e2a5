// Stand-in for LeanTween, the tweening library: value, alphaCanvas and scale tweens with the eases the
// transitions use, advanced frame by frame by a hidden behaviour of its own, each calling its
// onComplete when it ends.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeOutBack,
    easeInBack
}

public class LTDescr
{
    private readonly Vector3 from;
    private readonly Vector3 to;
    private readonly float time;
    private readonly Action<Vector3> apply;
    private float passed;
    private LeanTweenType ease;
    private Action<Vector2> onUpdate;
    private Action onComplete;

    internal LTDescr(Vector3 from, Vector3 to, float time, Action<Vector3> apply)
    {
        this.from = from;
        this.to = to;
        this.time = time;
        this.apply = apply;
    }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Moves the tween on by dt seconds; true once it has ended.
    /// </summary>
    internal bool Advance(float dt)
    {
        passed = Math.Min(passed + dt, time);
        Vector3 value = Vector3.LerpUnclamped(from, to, Ease(time > 0f ? passed / time : 1f));
        if (apply != null)
        {
            apply(value);
        }
        if (onUpdate != null)
        {
            onUpdate(value);
        }
        if (passed < time)
        {
            return false;
        }
        if (onComplete != null)
        {
            onComplete();
        }
        return true;
    }

    private float Ease(float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            default:
                return t;
        }
    }
}

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTween runner;

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        return Add(new LTDescr(from, to, time, null));
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(new LTDescr(new Vector3(canvasGroup.alpha, 0f, 0f), new Vector3(to, 0f, 0f), time, v => canvasGroup.alpha = v.x));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject.transform.localScale, to, time, v => gameObject.transform.localScale = v));
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (!runner)
        {
            tweens.Clear();
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.Advance(Time.deltaTime))
            {
                tweens.Remove(tween);
            }
        }
    }
}
