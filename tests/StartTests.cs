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
            using (var run = new GameRun())
            {
                Assert.True(run.Game.FirstRun);
                Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled"));
                run.Game.PlayerData.coins += 321;
                int coins = run.Game.PlayerData.coins;
                run.Game.SaveGame();
                run.Frames(3 * 60);
                Assert.True(File.Exists(Path.Combine(run.Folder, "gamedatau")));
                run.Game.PlayerData.coins += 1;

                run.Restart();

                Assert.False(run.Game.FirstRun);
                Assert.Equal(coins + 1, run.Game.PlayerData.coins);
                Assert.True(File.Exists(Path.Combine(run.Folder, "backup1")));
            }
        }
    }
}
