using System;
using System.IO;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The game started as the player starts it, with its saved data in a folder of its own; Dispose
    /// quits it as the engine does and removes the folder.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());

        public GameRun()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Folder);
            Player.Program.Start();
        }

        public GameManager Game { get { return SingletonBase<GameManager>.Instance; } }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) EngineLoop.Step();
        }

        /// <summary>Quits, then starts again on the same folder.</summary>
        public void Restart()
        {
            EngineLoop.RunFrames(0);
            Player.Program.Start();
        }

        /// <summary>What the game writes to the log while the action runs.</summary>
        public static string Log(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }

        /// <summary>The errors and exceptions the game logs while the action runs.</summary>
        public static string ErrorLog(Action action)
        {
            TextWriter error = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try { action(); }
            finally { Console.SetError(error); }
            return log.ToString();
        }

        public void Dispose()
        {
            EngineLoop.RunFrames(0);
            Environment.SetEnvironmentVariable(Application.DataPathVariable, null);
            Directory.Delete(Folder, true);
        }
    }
}
