/*
 * Shared test helpers for resetting and loading scenes, running the loop for a set time, and
 * finding objects by type or name.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The engine stand-in is one static world: tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    // A fresh start: level, menu state, clock, axes and an empty profile of its own.
    public static void Reset(int level)
    {
        Time.timeScale = 1;
        MApplication.CurrentLevel = level;
        MApplication.MenuState = Constants.MenuState.None;
        Input.Axes.Clear();
        // Each reset gets a new random folder under the temp path, so no saved data from another
        // test is read.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        Scenes.Register();
    }

    public static void Load(string scene)
    {
        // Always starts at level 1; tests that need another level call Reset and EngineLoop.Load
        // themselves.
        Reset(1);
        EngineLoop.Load(scene);
    }

    public static void Seconds(float seconds)
    {
        EngineLoop.Run(seconds);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static T Named<T>(string name) where T : Component
    {
        foreach (T found in UnityEngine.Object.FindObjectsOfType<T>())
        {
            if (found.name == name)
            {
                return found;
            }
        }
        // Null when nothing of that type has the name.
        return null;
    }

    public static void Click(string buttonName)
    {
        Named<Button>(buttonName).onClick.Invoke();
        // The short run lets a click's effects, such as a scene change, happen before the caller
        // asserts.
        Seconds(0.02f);
    }

    public static AudioSource[] OneShots()
    {
        // Unity names the temporary sources made by AudioSource.PlayClipAtPoint "One shot audio".
        return System.Array.FindAll(UnityEngine.Object.FindObjectsOfType<AudioSource>(), delegate (AudioSource source) { return source.name == "One shot audio"; });
    }
}
