using System;
using System.Collections.Generic;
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
        // Format N writes the GUID as 32 hex digits without hyphens, giving every test instance a
        // folder of its own.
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

    /// <summary>
    /// Treats a type as a singleton when it has a static non-public field named _instance of its
    /// own type, and sets that field to null; public fields and fields of other types are left
    /// alone.
    /// </summary>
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

    /// <summary>
    /// Resets the host, then deletes the data folder together with everything the test wrote into
    /// it.
    /// </summary>
    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(DataPath, true);
    }

    /// <summary>
    /// Components are added while the object is inactive and the requested state is applied last,
    /// so code that runs on activation finds every component already present.
    /// </summary>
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

    /// <summary>
    /// Unlike NewObject, the child is not deactivated while its components are added; a null parent
    /// leaves it at the scene root.
    /// </summary>
    protected static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent == null ? null : parent.transform;
        foreach (Type component in components)
        {
            child.AddComponent(component);
        }
        return child;
    }

    protected static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    protected static SoundEffectManager ClickSound(GameObject on)
    {
        // 4410 samples at 44100 Hz in one channel make a 0.1 s clip; the AudioSource goes on
        // before the SoundEffectManager that is returned.
        on.AddComponent<AudioSource>().clip = AudioClip.Create("Click", 4410, 1, 44100, false);
        return on.AddComponent<SoundEffectManager>();
    }

    protected static GameObject BandagePrefab()
    {
        GameObject bandage = Host.NewPrefab("Bandage");
        Child(bandage, "EndPoint", typeof(SphereCollider), typeof(Rigidbody), typeof(BandageEndPoint), typeof(HitObject));
        Child(bandage, "TouchEffect", typeof(ParticleSystem));
        bandage.AddComponent<LineRenderer>();
        bandage.AddComponent<Bandage>();
        return bandage;
    }

    // A mine cart whose body sits at the given offset, its wheel kinematic until a bandage pulls it.
    protected static Cart NewCart(Vector3 bodyAt)
    {
        GameObject root = NewObject("MineCart", false, typeof(AnimateObject), typeof(Cart));
        Cart cart = root.GetComponent<Cart>();
        cart._layer = -1;
        cart._cart = Child(root, "Body", typeof(BoxCollider), typeof(Rigidbody), typeof(OnCollider));
        cart._cart.transform.localPosition = bodyAt;
        cart._wheel = Child(root, "Wheel", typeof(Rigidbody));
        cart._wheel.rigidbody.isKinematic = true;
        root.SetActive(true);
        return cart;
    }

    protected static GameObject DialogPrefab()
    {
        GameObject dialog = Host.NewPrefab("DialogBox");
        Child(dialog, "TitleText", typeof(UILabel));
        Child(dialog, "BodyText", typeof(UILabel));
        GameObject grid = Child(dialog, "Buttons", typeof(UIGrid));
        foreach (string button in new[] { "OK", "OKOnly", "Cancel" })
        {
            Child(Child(grid, button, typeof(UIButton)), "Label", typeof(UILabel));
        }
        ClickSound(dialog);
        dialog.AddComponent<UIDialogBoxHandler>();
        return dialog;
    }

    protected static GameObject MessagePrefab()
    {
        GameObject message = Host.NewPrefab("Message");
        message.AddComponent<UILabel>();
        message.AddComponent<TweenAlpha>().to = 0f;
        message.AddComponent<UIMessageHandler>();
        return message;
    }

    protected static GameObject LoadingScreenPrefab(params UILoadingScreenHandler.Hints[] hints)
    {
        GameObject screen = Host.NewPrefab("LoadingScreen");
        UILoadingScreenHandler handler = screen.AddComponent<UILoadingScreenHandler>();
        handler._startLevelButton = Child(screen, "Start");
        handler._hourGlass = Child(screen, "HourGlass");
        handler._loadingText = Child(screen, "Loading");
        handler._hintText = Add<UILabel>(screen, "Hint");
        handler._hints = new List<UILoadingScreenHandler.Hints>(hints);
        return screen;
    }

    // A UI camera and an inactive UI root with the dialog, message, settings and activity prefabs: set more, then activate it.
    protected static UIController NewUIRoot()
    {
        new GameObject("UICamera", typeof(Camera)).tag = "MainUICamera";
        UIController ui = NewObject("UI Root", false, typeof(UIController)).GetComponent<UIController>();
        ui._dialogBoxPrefab = DialogPrefab();
        ui._messagePrefab = MessagePrefab();
        ui._settingsPrefab = Host.NewPrefab("Settings");
        ui._activityIndicatorPrefab = Host.NewPrefab("ActivityIndicator");
        return ui;
    }

    /// <summary>
    /// Walks from the runtime type up through its base types, because GetField does not return
    /// private fields declared on a base class; a name found on no type leaves field null, and the
    /// call then throws.
    /// </summary>
    protected static void SetField(object target, string name, object value)
    {
        FieldInfo field = null;
        for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        field.SetValue(target, value);
    }

    /// <summary>
    /// Same lookup as SetField; the value is cast to T, so asking for the wrong type throws.
    /// </summary>
    protected static T GetField<T>(object target, string name)
    {
        FieldInfo field = null;
        for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        return (T)field.GetValue(target);
    }

    /// <summary>
    /// Console.Out is restored in finally; if the action throws, the exception propagates and no
    /// log is returned.
    /// </summary>
    protected static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>
    /// Every level load now builds its scene with Program.BuildScene; the test fails unless
    /// MainMenu is loaded within 500 host steps after Loader.
    /// </summary>
    protected static GameManager BootGame()
    {
        Host.SceneBuilder = Program.BuildScene;
        Application.LoadLevel("Loader");
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 500));
        return GameManager.Instance;
    }
}
