using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheSecondStartGoesOnWithTheFirstStartsSavedProgress()
        {
            string folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable(Application.DataPathVariable, folder);
            try
            {
                Player.Program.Start();
                GameManager game = SingletonBase<GameManager>.Instance;
                Assert.True(game.FirstRun);
                Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled"));
                game.PlayerData.coins += 321;
                int coins = game.PlayerData.coins;
                game.SaveGame();
                for (int i = 0; i < 3 * 60; i++) EngineLoop.Step();
                Assert.True(File.Exists(Path.Combine(folder, "gamedatau")));
                game.PlayerData.coins += 1;
                EngineLoop.RunFrames(1);

                Player.Program.Start();
                game = SingletonBase<GameManager>.Instance;
                Assert.False(game.FirstRun);
                Assert.Equal(coins + 1, game.PlayerData.coins);
                Assert.True(File.Exists(Path.Combine(folder, "backup1")));
                EngineLoop.RunFrames(1);
            }
            finally
            {
                Environment.SetEnvironmentVariable(Application.DataPathVariable, null);
                Directory.Delete(folder, true);
            }
        }
    }
}
