using System;
using System.IO;
using System.Reflection;
using Parse;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "bungee-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("BUNGEE_PERSISTENT_DATA_PATH", DataPath);
        Host.Reset();
        ParseClient.ResetStore();
        PlayGameServices.ResetStandIn();
        AdColony.ResetStandIn();
        Unibiller.ResetStandIn();
        FB.ResetStandIn();
        ResetSingletons();
    }

    protected static void ResetSingletons()
    {
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            FieldInfo instance = type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
            if (instance != null && instance.FieldType == type)
            {
                instance.SetValue(null, null);
            }
        }
    }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(DataPath, true);
    }

    protected static GameObject NewObject(string name, bool active, params Type[] components)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        foreach (Type component in components)
        {
            gameObject.AddComponent(component);
        }
        gameObject.SetActive(active);
        return gameObject;
    }

    protected static void SetField(object target, string name, object value)
    {
        FieldInfo field = null;
        for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        field.SetValue(target, value);
    }

    protected static T GetField<T>(object target, string name)
    {
        FieldInfo field = null;
        for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        return (T)field.GetValue(target);
    }

    protected static GameManager BootGame()
    {
        Host.SceneBuilder = Program.BuildScene;
        Application.LoadLevel("Loader");
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 500));
        return GameManager.Instance;
    }
}
