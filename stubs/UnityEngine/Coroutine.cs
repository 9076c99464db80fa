// Stand-in for UnityEngine (Unity 4.6): Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Coroutine is an opaque handle with no members for scripts; here the handle itself
    /// carries its wait state and a stack of enumerators, and a yielded IEnumerator is pushed and
    /// run inline as a nested routine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Routine,
            Async
        }

        internal readonly MonoBehaviour Owner;
        internal bool Done;
        internal WaitKind Kind;
        internal int ReadyFrame;
        internal double Until;
        internal Coroutine WaitOn;
        internal AsyncOperation Operation;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private bool _running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
        }

        internal bool IsReady()
        {
            if (Done || _running || World.Frame < ReadyFrame)
            {
                return false;
            }
            switch (Kind)
            {
                case WaitKind.NextFrame:
                    return true;
                case WaitKind.Seconds:
                    return World.GameTime + 1E-06 >= Until;
                case WaitKind.Routine:
                    return WaitOn.Done;
                case WaitKind.Async:
                    return Operation.isDone;
                default:
                    return false;
            }
        }

        internal void Resume()
        {
            if (Done || _running)
            {
                return;
            }
            _running = true;
            try
            {
                while (!Done)
                {
                    IEnumerator top = _stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        World.ReportException(e);
                        Finish();
                        return;
                    }
                    if (Done)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        _stack.Pop();
                        if (_stack.Count == 0)
                        {
                            Finish();
                            return;
                        }
                        continue;
                    }
                    object yielded = top.Current;
                    if (yielded is IEnumerator)
                    {
                        _stack.Push((IEnumerator)yielded);
                        continue;
                    }
                    Wait(yielded);
                    return;
                }
            }
            finally
            {
                _running = false;
            }
        }

        private void Wait(object yielded)
        {
            WaitOn = null;
            Operation = null;
            ReadyFrame = World.Frame + 1;
            if (yielded is WaitForSeconds)
            {
                Kind = WaitKind.Seconds;
                Until = World.GameTime + ((WaitForSeconds)yielded).Seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                Kind = WaitKind.EndOfFrame;
                ReadyFrame = World.InEndOfFrame ? World.Frame + 1 : World.Frame;
            }
            else if (yielded is WaitForFixedUpdate)
            {
                Kind = WaitKind.FixedUpdate;
                ReadyFrame = World.Frame;
            }
            else if (yielded is Coroutine)
            {
                Kind = WaitKind.Routine;
                WaitOn = (Coroutine)yielded;
                if (!WaitOn.Done)
                {
                    ReadyFrame = World.Frame;
                }
            }
            else if (yielded is AsyncOperation)
            {
                Kind = WaitKind.Async;
                Operation = (AsyncOperation)yielded;
            }
            else
            {
                Kind = WaitKind.NextFrame;
            }
        }

        private void Finish()
        {
            Done = true;
            foreach (Coroutine waiter in World.Coroutines.ToArray())
            {
                if (!waiter.Done && waiter.Kind == WaitKind.Routine && waiter.WaitOn == this)
                {
                    waiter.Resume();
                }
            }
        }
    }
}
