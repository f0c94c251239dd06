// Test helper: a fresh engine and host per test, with the save and PlayerPrefs in a temporary folder.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time, as the assembly attribute above sets, because the engine, the
/// environment variable and the game's static fields used here are shared by the whole process.
/// </summary>
public class Game : IDisposable
{
    public readonly Host Host;
    /// <summary>
    /// A new GUID makes a separate folder for each Game, so no save or preferences carry over
    /// between tests.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "zs-tests-" + Guid.NewGuid().ToString("N"));

    public Game(int scene = 0)
    {
        Directory.CreateDirectory(folder);
        // On Unix, .NET takes the ApplicationData folder from XDG_CONFIG_HOME, so the PlayerPrefs
        // file lands inside this temporary folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        EngineHost.Reset();
        // GameController's private static asyncFuncs list is emptied through reflection, so queued
        // work from an earlier test cannot run in this one.
        var tasks = (System.Collections.IList)typeof(GameController).GetField("asyncFuncs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        tasks.Clear();
        GameController.gameIsLoadingFromSave = false;
        Options.mouseSensitivity = 1;
        // A fixed seed makes chance-based outcomes, such as item removal, repeat from run to run.
        UnityEngine.Random.InitState(1);
        Host = new Host();
        Host.Start(scene);
        // A scene load takes effect only at the end of a frame, so stepping two frames lets the
        // starting scene load and start before the test acts.
        Frames(2);
    }

    public string Run(string command) => Host.Execute(command);
    public void Frames(int n) => EngineHost.Step(n);
    /// <summary>
    /// Only active objects match, so a closed menu or a destroyed item gives null, which the tests
    /// check with Assert.Null.
    /// </summary>
    public static GameObject Find(string name) => Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    public static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);
    public static PlayerController Player => Get<PlayerController>();
    public static Weapon Weapon(string name) => Player.GetWeapons().First(w => w.name == name);
    public static int Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    public void Dispose()
    {
        // Errors are copied before Reset, and the assertion comes last, so the engine is reset and
        // the folder deleted even when logged errors fail the test.
        var errors = EngineHost.Errors.Select(e => e.Message).ToList();
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Assert.Empty(errors);
    }
}
