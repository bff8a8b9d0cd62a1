/*
 * Base for battle display nodes that play timed actions. Each subclass fills actDic in Start with
 * CAct entries keyed by act type. DoAct looks up the entry and schedules the caller's callback
 * after that act's duration, on the StartUp coroutine host. A key with no entry calls the callback
 * at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A delay plus the callbacks that have been scheduled with it.
/// </summary>
public class CAct
{
    public float time;
    public List<Action> acts;

    public CAct(float time)
    {
        this.time = time;
        acts = new List<Action>();
    }
    /// <summary>
    /// Only empties the recorded list. Coroutines already started keep their own reference to the
    /// callback and still call it.
    /// </summary>
    public void Clear()
    {
        for(int i = acts.Count-1;i>=0;i--)
        {
            acts[i] = null;
        }
        acts.Clear();     
    }

    public void DoAct(Action onComplete)
    {
        if (onComplete == null)
            return;
        acts.Add(onComplete);
        // The coroutine runs on StartUp.Instance rather than on the node. StopAllCoroutines or
        // deactivation on the node does not stop it.
        StartUp.Instance.StartCoroutine(OnComplete(onComplete));
    }
    IEnumerator OnComplete(Action onComplete)
    {
        yield return new WaitForSeconds(time);
        if(onComplete != null)
        {
            onComplete();
        }
    }
}
public abstract class CNode : MonoBehaviour
{
    protected Dictionary<int, CAct> actDic = new Dictionary<int, CAct>();

    public virtual void Clear()
    {
        foreach (var act in actDic.Values)
        {
            act.Clear();
        }
    }

    /// <summary>
    /// Abstract, so every node must register its acts when Unity calls Start.
    /// </summary>
    protected abstract void Start();
    public abstract void Init(params object[] args);
    public abstract void SetData(params object[] args);
    protected virtual void DoAct(int actType, Action onComplete,params object[] args)
    {
        
        CAct act = null;
        if (!actDic.TryGetValue(actType, out act))
        {
            if(onComplete != null)
            {
                onComplete();
            }
            return;
        }
        act.DoAct(onComplete);
    }
}
