// Stand-in for the Unity engine (UnityEngine.dll): coroutines and the yield instructions.
// A coroutine runs to its first yield at once, then resumes in the frame loop when its
// instruction is satisfied; it stops with its behaviour's object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; } = true;
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        protected void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour host;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator root;
        internal bool done;
        object waitFor;
        int yieldFrame;
        float resumeAt;

        internal Coroutine(MonoBehaviour host, IEnumerator routine)
        {
            this.host = host;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            object w = waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            // WaitForFixedUpdate resumes on the next frame here, like null, whereas Unity resumes
            // it after the next physics step, which can come more or less often than frames.
            if (w == null || w is int || w is WaitForFixedUpdate || w is float) return Time.frameCount > yieldFrame;
            if (w is WaitForSeconds) return Time.time >= resumeAt;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return Time.frameCount > yieldFrame;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogException(e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = cur;
                yieldFrame = Time.frameCount;
                if (cur is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
                return;
            }
        }
    }
}
