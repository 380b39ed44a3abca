// What every test starts from: a new player's first launch, with saved data and GlobalData cleared.
// A test fails when a script threw while it ran.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    readonly List<string> exceptions = new List<string>();

    /// <summary>Every line the game logged during the test.</summary>
    protected readonly List<string> log = new List<string>();

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        ResetGlobalData();
        Time.timeScale = 1;
        Application.logMessageReceived += OnLog;
    }

    /// <summary>GlobalData's initializers, run again (TypeInitializer.Invoke does not run them on .NET 10).</summary>
    static readonly Action RunInitializers = MakeInitializers();

    static Action MakeInitializers()
    {
        var cctor = new DynamicMethod("GlobalDataInitializers", null, null, typeof(GlobalData).Module, true);
        var il = cctor.GetILGenerator();
        il.Emit(OpCodes.Call, typeof(GlobalData).TypeInitializer);
        il.Emit(OpCodes.Ret);
        return (Action)cctor.CreateDelegate(typeof(Action));
    }

    /// <summary>GlobalData as at launch: every field cleared (not all have initializers), then initialized.</summary>
    protected static void ResetGlobalData()
    {
        foreach (var field in typeof(GlobalData).GetFields(BindingFlags.Public | BindingFlags.Static))
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        RunInitializers();
    }

    void OnLog(string text, string stack, LogType type)
    {
        log.Add(text);
        if (type == LogType.Exception) exceptions.Add(text + "\n" + stack);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Assert.Empty(exceptions);
    }

    /// <summary>Starts the game as the player does: scenes registered, "Main" loaded.</summary>
    protected static void Launch() => Program.Start();

    /// <summary>A typed line of the host, as a player would give it.</summary>
    protected static void Run(string line) => Assert.Equal("", Program.Run(line));

    protected static void Wait(float seconds) => SceneManager.RunFrames(Mathf.RoundToInt(seconds / 0.02f));

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static GameObject Obj(string name) => Program.FindObject(name);

    /// <summary>A product of the store, for a paid answer that only a test can make.</summary>
    protected static UnityEngine.Purchasing.Product StoreProduct(string id) =>
        new UnityEngine.Purchasing.Product { definition = new UnityEngine.Purchasing.ProductDefinition { id = id } };
}
