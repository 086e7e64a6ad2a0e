using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in and the game keep their state in statics: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Unity's side for a test: a fresh PlayerPrefs folder per host, a new launch of the engine and of
/// the game's singletons, the boot camera with the launcher, and the frame loop.
/// </summary>
public sealed class GameHost : IDisposable
{
    public string PrefsDir { get; private set; }

    public GameHost()
    {
        PrefsDir = Path.Combine(Path.GetTempPath(), "pizza-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(PrefsDir);
        Environment.SetEnvironmentVariable("PIZZA_PREFS_DIR", PrefsDir);
        NewProcess();
    }

    /// <summary>
    /// What a new start of the app clears: every object, scene, time, tween and the in-memory
    /// PlayerPrefs (the file stays), and the game's static singletons.
    /// </summary>
    public void NewProcess()
    {
        FrameLoop.Reset();
        SceneManager.sceneBuilder = null;
        ResetGameStatics();
    }

    /// <summary>
    /// Static singletons of the game's classes ("instance" fields and the flags that guard them)
    /// back to their start values, and the save store emptied, as in a new process.
    /// </summary>
    public static void ResetGameStatics()
    {
        Assembly game = typeof(GameController).Assembly;
        foreach (Type t in game.GetTypes())
        {
            if (t.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                string n = f.Name.ToLowerInvariant();
                if (n == "instance" || n == "isbuilt" || n == "initialized" || n == "listener")
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
        SaveManager.Clear();
    }

    /// <summary>
    /// A launch as Unity does it: the boot scene's camera (tag MainCamera, a Camera, the game's
    /// GameLaucherController with its colours), then frames until the launcher's scene is active.
    /// Returns the scene's name.
    /// </summary>
    public string Launch(SystemLanguage language = SystemLanguage.English, Action<string> sceneBuilder = null)
    {
        NewProcess();
        Application.systemLanguage = language;
        SceneManager.sceneBuilder = sceneBuilder;

        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameLaucherController launcher = camera.AddComponent<GameLaucherController>();
        launcher.possibleColors = new Color[] { new Color(0.9f, 0.4f, 0.2f, 1f), new Color(1f, 0.8f, 0.2f, 1f) };
        camera.SetActive(true);

        bool loaded = FrameLoop.RunUntil(() => IsLauncherScene(SceneManager.GetActiveScene().name), 10f);
        if (!loaded) throw new Exception("The launcher loaded no scene; active: " + SceneManager.GetActiveScene().name + Errors());
        return SceneManager.GetActiveScene().name;
    }

    static bool IsLauncherScene(string name) { return name == "StartMenu" || name == "MainMenu"; }

    /// <summary>What the game and its tweens logged as [Error] or [Warning] (thrown exceptions included), as text (empty when none).</summary>
    public static string Errors()
    {
        string s = "";
        foreach (string line in FrameLoop.Failures) s += Environment.NewLine + line;
        return s;
    }

    /// <summary>Frames until the game has loaded the scene and its fade is over; fails the test if not.</summary>
    public static void WaitForScene(string name, float seconds = 30f)
    {
        bool loaded = FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == name && !InterfaceControllerManager.Instance.isLoading, seconds);
        Xunit.Assert.True(loaded, name + " not loaded; active: " + SceneManager.GetActiveScene().name + Errors());
    }

    /// <summary>Fails the test with what the game's callbacks threw or logged as an error or warning, if anything.</summary>
    public static void AssertNoErrors()
    {
        Xunit.Assert.True(FrameLoop.Failures.Count == 0, Errors());
    }

    /// <summary>The saved store as PlayerPrefs holds it, one key changed (null removes it), as if written so.</summary>
    public static void EditSave(string key, string value)
    {
        SaveManager.InitializeFromPlayerPrefs(GlobalConfiguration.SavePrefix);
        Dictionary<string, string> data = new JSONObject(SaveManager.GetJSONFromDictionary()).ToDictionary();
        if (value == null) data.Remove(GlobalConfiguration.SavePrefix + key);
        else data[GlobalConfiguration.SavePrefix + key] = value;
        PlayerPrefs.SetString(GlobalConfiguration.SavePrefix + "data", Convert.ToBase64String(Encoding.UTF8.GetBytes(new JSONObject(data).ToString())));
    }

    /// <summary>The player quits: OnApplicationQuit and PlayerPrefs written to the file.</summary>
    public void Quit()
    {
        Application.Quit();
    }

    public void Dispose()
    {
        FrameLoop.Reset();
        SceneManager.sceneBuilder = null;
        ResetGameStatics();
        Environment.SetEnvironmentVariable("PIZZA_PREFS_DIR", null);
        try { Directory.Delete(PrefsDir, true); } catch (IOException) { }
    }
}
