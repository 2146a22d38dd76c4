using System;
using UnityEngine;

/// <summary>
/// Starts the game: registers the scene builders, loads the first scene and runs the frame loop.
/// --frames N stops after N frames; --scene NAME starts in another scene.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        int frames = -1;
        string scene = Scenes.Menu;
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
            if (args[i] == "--scene") scene = args[i + 1];
        }
        Scenes.Register();
        Engine.LoadSceneNow(scene);
        for (int f = 0; frames < 0 || f < frames; f++) {
            Engine.Step();
        }
        Engine.Quit();
        Console.WriteLine($"Ran {Engine.frame} frames in {Engine.activeScene}; {Engine.Exceptions.Count} exceptions");
        return Engine.Exceptions.Count == 0 ? 0 : 1;
    }
}
