// The host: loads a scene by name (no arguments: Menu), runs frames of 0.02 s for the seconds given
// (no second argument: 3) and prints every Text in the scene with its text.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        EngineLoop.Load(args.Length > 0 ? args[0] : "Menu");
        EngineLoop.Run(args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 3f);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine(text.name + ": " + text.text);
        }
    }
}
