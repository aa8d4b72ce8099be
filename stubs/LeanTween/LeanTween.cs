// A small working replacement of the LeanTween tween library, written for the calls that the
// game's scripts make: linear tweens of alpha, scale and position, with a delay and ping-pong.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tweens from its Update, on a hidden object that scene loads keep, as the library does.
/// </summary>
public class LeanTween : MonoBehaviour
{
    static LeanTween runner;

    List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        tweens.RemoveAll(t => t.target.destroyed || !t.Step());
    }

    static LTDescr Add(GameObject target , Func<Vector3> get , Action<Vector3> set , Vector3 to , float time)
    {
        if (runner == null || runner.gameObject.destroyed)
        {
            GameObject hidden = new GameObject("~LeanTween");
            DontDestroyOnLoad(hidden);
            runner = hidden.AddComponent<LeanTween>();
        }

        LTDescr tween = new LTDescr { target = target , get = get , set = set , to = to , start = Time.time , time = time };
        runner.tweens.Add(tween);
        return tween;
    }

    // Changes the alpha of the object's SpriteRenderer, which it must have.
    public static LTDescr alpha(GameObject target , float to , float time)
    {
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        return Add(target , () => new Vector3(sprite.color.a , 0 , 0) , v =>
        {
            Color color = sprite.color;
            color.a = v.x;
            sprite.color = color;
        } , new Vector3(to , 0 , 0) , time);
    }

    public static LTDescr scale(GameObject target , Vector3 to , float time)
    {
        return Add(target , () => target.transform.localScale , v => target.transform.localScale = v , to , time);
    }

    public static LTDescr moveX(GameObject target , float to , float time)
    {
        return Add(target , () => new Vector3(target.transform.position.x , 0 , 0) , v => target.transform.position.x = v.x , new Vector3(to , 0 , 0) , time);
    }

    public static LTDescr move(GameObject target , Vector3 to , float time)
    {
        return Add(target , () => target.transform.position , v => target.transform.position = v , to , time);
    }
}

/// <summary>
/// One tween: it starts from the value that the object has when its delay ends, and lands exactly
/// on its target at its end; ping-pong goes to the target and back for ever.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal Func<Vector3> get;
    internal Action<Vector3> set;
    internal Vector3 from, to;
    internal float start, time;
    internal bool begun, pingPong;

    public LTDescr setDelay(float delay)
    {
        start += delay;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    // Returns false once the tween has landed on its target.
    internal bool Step()
    {
        if (Time.time < start)
        {
            return true;
        }

        if (!begun)
        {
            from = get();
            begun = true;
        }

        float progress = (Time.time - start) / time;

        if (pingPong)
        {
            progress %= 2;
            set(from + (to - from) * (progress > 1 ? 2 - progress : progress));
            return true;
        }

        set(progress >= 1 ? to : from + (to - from) * progress);
        return progress < 1;
    }
}
