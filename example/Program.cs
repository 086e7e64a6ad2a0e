using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start. Unity's part at launch and no more: the boot scene's camera with the game's
/// launcher, the frame loop until the launcher's scene load is done, then quit so PlayerPrefs are
/// written. Everything else is the game's own code.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // The device's language, as the system reports it (an argument such as Portuguese).
        SystemLanguage language;
        if (args.Length > 0 && Enum.TryParse(args[0], true, out language))
            Application.systemLanguage = language;

        // What the earlier runs left: the play time the game writes to PlayerPrefs when it quits.
        bool earlierRun = PlayerPrefs.HasKey("LAST_TIME_FROM_PLAYER");
        float earlierPlayTime = PlayerPrefs.GetFloat("LAST_TIME_FROM_PLAYER");

        // The boot scene's camera, with its inspector values set before Awake as Unity does.
        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameLaucherController launcher = camera.AddComponent<GameLaucherController>();
        launcher.possibleColors = new Color[]
        {
            new Color(0.93f, 0.36f, 0.24f, 1f),
            new Color(0.98f, 0.75f, 0.22f, 1f),
            new Color(0.36f, 0.67f, 0.33f, 1f),
        };
        camera.SetActive(true);

        bool loaded = FrameLoop.RunUntil(() =>
        {
            string scene = SceneManager.GetActiveScene().name;
            return scene == "StartMenu" || scene == "MainMenu";
        });

        foreach (Exception e in FrameLoop.Exceptions)
            Console.WriteLine("Exception: " + e);

        if (!loaded)
        {
            Console.WriteLine("The launcher did not load a scene.");
            return 1;
        }

        // Each scene's controller reaches the game through GameController (SetUp in its Awake);
        // the scene is empty here, so the example does that reach once to read what was loaded.
        GameController game = GameController.Instance;
        PlayerDataManager player = PlayerDataManager.Instance;
        Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("Language: " + GlobalConfiguration.Instance.Language);
        Console.WriteLine("PlayerPrefs of an earlier run: " + (earlierRun ? "found, play time so far " + earlierPlayTime.ToString("0.00") + " s" : "none, the first run"));
        Console.WriteLine("Player: " + (PlayerPrefs.HasKey(GlobalConfiguration.LocalSaveDateKey) ? "loaded from the save" : "new (the game saves the player from the main menu on)"));
        Console.WriteLine("Money: " + player.Money);
        Console.WriteLine("Level: " + player.Nivel);
        Console.WriteLine("Mission " + (player.missionID + 1) + ": " + LanguageManager.Get("MISSION_" + player.Mission.ID));
        Console.WriteLine("Play time with this run: " + game.GetGameplayTime().ToString("0.00") + " s");

        Application.Quit();
        return 0;
    }
}
