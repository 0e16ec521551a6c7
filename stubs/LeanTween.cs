// Plain stand-in for the LeanTween tweening library (not the library itself): the tweens that the
// scripts start, moved and turned frame by frame by a runner object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only three of LeanTween's LTDescr setters exist in this stub, so calls the library offers, such
/// as setDelay, setOnComplete or setEase with a tween type, are not available here.
/// </summary>
public class LTDescr
{
    internal GameObject obj;
    internal float time, passed;
    internal Action<float> apply;
    internal bool pingPong, clamp, ease;

    public LTDescr setEaseInOutCubic() { ease = true; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; return this; }
    public LTDescr setLoopClamp() { clamp = true; return this; }

    // Advances the tween; false once it is over
    internal bool Step(float delta)
    {
        passed += delta;
        float cycles = passed / time, ratio = pingPong ? 1 - Math.Abs(cycles % 2 - 1) : clamp ? cycles % 1 : Math.Min(cycles, 1);
        if (ease) ratio = ratio < .5f ? 4 * ratio * ratio * ratio : 1 - MathF.Pow(-2 * ratio + 2, 3) / 2;
        apply(ratio);
        return pingPong || clamp || cycles < 1;
    }
}

public class LeanTween : MonoBehaviour
{
    static List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;

    public static LTDescr moveLocalY(GameObject obj, float to, float time)
    {
        float from = obj.transform.localPosition.y;
        return Add(obj, time, r => obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, from + (to - from) * r, obj.transform.localPosition.z));
    }

    public static LTDescr rotateAround(GameObject obj, Vector3 axis, float add, float time)
    {
        Quaternion from = obj.transform.localRotation;
        return Add(obj, time, r => obj.transform.localRotation = Quaternion.AngleAxis(add * r, axis) * from);
    }

    public static LTDescr rotateAroundLocal(GameObject obj, Vector3 axis, float add, float time)
    {
        Quaternion from = obj.transform.localRotation;
        return Add(obj, time, r => obj.transform.localRotation = from * Quaternion.AngleAxis(add * r, axis));
    }

    static LTDescr Add(GameObject obj, float time, Action<float> apply)
    {
        if (runner == null)
        {
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
            DontDestroyOnLoad(runner.gameObject);
        }
        LTDescr tween = new LTDescr { obj = obj, time = time, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        tweens.RemoveAll(t => t.obj == null || !t.Step(Time.deltaTime));
    }
}
