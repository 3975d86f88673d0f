// Stand-in for the Unity player executable: like Unity it creates the game's first object, the
// GameManager, then plays frames (25 ms each) until the game calls Application.Quit or the frame
// limit given as the first argument is reached (0: no limit).
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 0;
        var manager = typeof(garderel.Global).Assembly.GetType("GameManager", true);
        new GameObject("GameManager").AddComponent(manager);
        Player.Run(frames, 25);
        return 0;
    }
}
