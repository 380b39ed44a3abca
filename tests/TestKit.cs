// What every test starts from: a new player's first launch, with saved data and GlobalData cleared.
// A test fails when a script threw while it ran.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    readonly List<string> exceptions = new List<string>();

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        typeof(GlobalData).TypeInitializer.Invoke(null, null);
        Time.timeScale = 1;
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string text, string stack, LogType type)
    {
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
}
