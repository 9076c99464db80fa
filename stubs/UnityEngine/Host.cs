// Stand-in for UnityEngine (Unity 4.6): Host, stand-in only (no Unity counterpart): the host's handle on the engine stand-in.
// Step(frames) runs whole frames: Start for new components, FixedUpdate (one per 0.02 s of game time) and WaitForFixedUpdate,
// Start, Update, null/WaitForSeconds/Coroutine/AsyncOperation waits, LateUpdate, WaitForEndOfFrame, due destroys, one pending
// level load; then the clock moves 0.02 s real time and 0.02 * timeScale game time. RunUntil steps until the condition holds.
// Reset gives a fresh world: no objects or coroutines, clock 0, timeScale 1, scene "Loader" (index 0), no SceneBuilder, inputs cleared.
// NewPrefab makes an asset GameObject: no messages, not found by Find*; parent children to it before adding their components.
// SceneBuilder builds a loaded scene's content by level name. QuitRequested tells Application.Quit was called.
// Run(action) runs host code as the main thread does: task continuations it starts (Parse's) run on the main thread, as do a frame's.
// ScriptExceptions holds what script messages and coroutines threw (printed too; the game goes on, as in Unity).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class Host
    {
        public static Action<string> SceneBuilder;

        public static bool QuitRequested { get { return World.QuitRequested; } }

        public static IList<Exception> ScriptExceptions { get { return World.Exceptions.AsReadOnly(); } }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        public static void Run(Action action)
        {
            Task call = Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, MainThread);
            MainThread.RunQueued();
            if (call.IsFaulted)
            {
                throw call.Exception.InnerException;
            }
        }

        private static void RunFrame()
        {
            Run(World.RunFrame);
        }

        private static readonly MainThreadScheduler MainThread = new MainThreadScheduler();

        private sealed class MainThreadScheduler : TaskScheduler
        {
            private readonly Queue<Task> _queue = new Queue<Task>();

            protected override void QueueTask(Task task)
            {
                lock (_queue)
                {
                    _queue.Enqueue(task);
                }
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return false;
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (_queue)
                {
                    return _queue.ToArray();
                }
            }

            public void RunQueued()
            {
                while (true)
                {
                    Task task;
                    lock (_queue)
                    {
                        if (_queue.Count == 0)
                        {
                            return;
                        }
                        task = _queue.Dequeue();
                    }
                    TryExecuteTask(task);
                }
            }
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
            }
            return condition();
        }

        public static void Reset()
        {
            SceneBuilder = null;
            World.Reset();
            ResetInputs();
        }

        public static GameObject NewPrefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab._prefabRoot = true;
            return prefab;
        }

        static partial void ResetInputs();
    }
}
