// Stand-in for UnityEngine (Unity 4.6): Host, stand-in only (no Unity counterpart): the host's handle on the engine stand-in.
// Step(frames) runs whole frames: Start for new components, FixedUpdate (one per 0.02 s of game time) and WaitForFixedUpdate,
// Start, Update, null/WaitForSeconds/Coroutine/AsyncOperation waits, LateUpdate, WaitForEndOfFrame, due destroys, one pending
// level load; then the clock moves 0.02 s real time and 0.02 * timeScale game time. RunUntil steps until the condition holds.
// Reset gives a fresh world: no objects or coroutines, clock 0, timeScale 1, scene "Loader" (index 0), no SceneBuilder, inputs cleared.
// NewPrefab makes an asset GameObject: no messages, not found by Find*; parent children to it before adding their components.
// SceneBuilder builds a loaded scene's content by level name. QuitRequested tells Application.Quit was called.
// ScriptExceptions holds what script messages and coroutines threw (printed too; the game goes on, as in Unity).
using System;
using System.Collections.Generic;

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
                World.RunFrame();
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
                World.RunFrame();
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
