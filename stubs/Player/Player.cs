// Stand-in of the engine's player: not the engine. The host's part of the start: it runs the
// engine stand-in's frame loop for the given seconds of game time (default 10), or until the game
// calls Application.Quit, then quits as the engine does.
using System;
using System.Globalization;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
            Debug.Log("Player: running for " + seconds + " s of game time");
            EngineLoop.Run(seconds);
            Debug.Log("Player: quit after " + Time.frameCount + " frames");
            return 0;
        }
    }
}
