// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): coroutines with nested enumerators
// and the yield instructions the scripts use, Invoke by name after a delay.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Engine.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
        }

        /// <summary>
        /// Nothing checks that the object is active, whereas Unity refuses to start a coroutine on
        /// an inactive GameObject and logs an error.
        /// </summary>
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = this, methodName = methodName, startFrame = Time.frameCount };
            coroutine.stack.Push(routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            Engine.coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, this) && c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, this));
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, methodName = methodName, at = Time.timeExact + time });
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal int startFrame;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeAt;
        internal bool done;

        /// <summary>
        /// Runs until the next yield. A nested enumerator runs at once, and its parent goes on as
        /// soon as it ends.
        /// </summary>
        internal void Advance()
        {
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        resumeAt = Time.timeExact + wait.seconds;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return !predicate(); } }
    }
}
