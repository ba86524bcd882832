/*
 * Checks that a first start in a fresh folder gives default progress, that progress saved and then
 * changed is restored after a restart, and that a save file that can't be read makes the next
 * start use the defaults again. One GameRun drives the test: it edits PlayerData, calls SaveGame,
 * runs frames, restarts, then asserts the loaded values.
 */
using System.IO;
using Serializer;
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
                Assert.Equal(200, run.Game.PlayerData.coins);
                Assert.Equal(new[] { 5 }, run.Game.PlayerData.openCarIds);
                Assert.Equal(CurrentBundleVersion.version, run.Game.PlayerData.saveVersion);
                run.Game.PlayerData.coins += 321;
                int coins = run.Game.PlayerData.coins;
                run.Game.SaveGame();
                // The save file is only checked after 180 frames (3 * 60) have run following
                // SaveGame.
                run.Frames(3 * 60);
                Assert.True(File.Exists(Path.Combine(run.Folder, "gamedatau")));
                // These changes come after the explicit save. The assertions after Restart still
                // expect them, for example coins + 1 for coins, so the restart must keep them.
                run.Game.PlayerData.coins += 1;
                run.Game.PlayerData.massLevels[5] = 3;
                run.Game.PlayerData.seenGuideItems.Add("arena");
                run.Game.PlayerData.giftsGotten["friend"] = 2;
                run.Game.PlayerData.dailyChallenge = DailyChallenge.ChallengeWithAction(c =>
                {
                    c.requirement = 3;
                    c.instantiationAction = d => d.rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 50) };
                }).instantiatedChallenge();

                run.Restart();

                Assert.False(run.Game.FirstRun);
                Assert.Equal(coins + 1, run.Game.PlayerData.coins);
                Assert.Equal(3, run.Game.PlayerData.massLevels[5]);
                Assert.Contains("arena", run.Game.PlayerData.seenGuideItems);
                Assert.Equal(2, run.Game.PlayerData.giftsGotten["friend"]);
                Assert.Equal(50, run.Game.CurrentDailyChallenge.CoinRewardAmount());
                // After the restart the test expects a backup1 file in the same folder as the
                // save.
                Assert.True(File.Exists(Path.Combine(run.Folder, "backup1")));

                // A save that can't be read: the game starts afresh.
                EngineLoop.RunFrames(0);
                File.WriteAllBytes(Path.Combine(run.Folder, "gamedatau"), new byte[] { 1, 2, 3 });
                Player.Program.Start();

                Assert.True(run.Game.FirstRun);
                Assert.Equal(200, run.Game.PlayerData.coins);
            }
        }
    }
}
