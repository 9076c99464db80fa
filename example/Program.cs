/*
 * Runs the game from the Loader level until the MainMenu level is loaded, returning exit code 1 if
 * that takes more than MAX_FRAMES frames and 0 otherwise. BuildScene is registered as the hook
 * that fills the Loader scene with the manager object.
 */
using System;
using UnityEngine;

public static class Program
{
    private const int MAX_FRAMES = 3000;

    public static int Main()
    {
        Host.SceneBuilder = BuildScene;
        Application.LoadLevel("Loader");

        bool reached = Host.RunUntil(() => Application.loadedLevelName == "MainMenu", MAX_FRAMES);
        if (!reached)
        {
            Console.WriteLine("The main menu was not reached within {0} frames.", MAX_FRAMES);
            return 1;
        }

        Console.WriteLine("Main menu reached after {0:0.00} s.", Time.realtimeSinceStartup);
        return 0;
    }

    public static void BuildScene(string levelName)
    {
        Console.WriteLine("Scene loaded: {0}", levelName);
        if (levelName != "Loader")
        {
            return;
        }

        GameObject manager = new GameObject("GameManager");
        // Components added while the object is inactive do not run Awake until SetActive(true), so
        // _keepManager is already set when GameManager wakes.
        manager.SetActive(false);
        manager.AddComponent<GameManager>()._keepManager = true;
        manager.AddComponent<SkinsHandler>();
        manager.AddComponent<GraphicsQuality>();
        manager.SetActive(true);
    }
}
