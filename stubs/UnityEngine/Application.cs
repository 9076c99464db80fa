// Stand-in for UnityEngine (Unity 4.6): Application.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The path comes from an environment variable or the temp folder and is created on
                // each read, whereas Unity returns a fixed per-application folder.
                string path = Environment.GetEnvironmentVariable("BUNGEE_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "BungeeMummy-persistent");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName { get { return World.LevelName; } }

        public static void LoadLevel(string name)
        {
            AsyncOperation op = new AsyncOperation();
            op.LevelName = name;
            op.StartFrame = -1;
            World.PendingLoads.Add(op);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            op.LevelName = levelName;
            op.StartFrame = World.Frame;
            World.PendingLoads.Add(op);
            return op;
        }

        public static void Quit()
        {
            World.QuitRequested = true;
        }
    }
}
