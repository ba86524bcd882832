using UnityEngine;
using Xunit;

namespace Tests
{
    public class LeagueManagerTests
    {
        [Fact]
        public void SeasonStarsTurnIntoRanksAtEachRanksMinimum()
        {
            var go = new GameObject("league");
            LeagueManager league = go.AddComponent<LeagueManager>();
            try
            {
                int[] min = league.RankMinStars;
                Assert.Equal(LeagueManager.Ranks.Bronze, (LeagueManager.Ranks)league.GetRank(0));
                for (int rank = 1; rank < min.Length; rank++)
                {
                    Assert.Equal(rank - 1, league.GetRank(min[rank] - 1));
                    Assert.Equal(rank, league.GetRank(min[rank]));
                }
                Assert.Equal(LeagueManager.Ranks.Superstar, (LeagueManager.Ranks)league.GetRank(min[min.Length - 1] + 500));

                int stars = min[(int)LeagueManager.Ranks.Gold] + 3;
                Assert.Equal(3, league.GetCurrentRankStars(stars));
                Assert.Equal(min[(int)LeagueManager.Ranks.Platinum] - min[(int)LeagueManager.Ranks.Gold],
                    league.GetRequiredStars(LeagueManager.Ranks.Gold));
                Assert.Equal("gold", league.GetRankNameKey(stars, false));
                Assert.Equal("platinum", league.GetRankNameKey(stars, true));
                Assert.Equal(0, league.GetRequiredStars(LeagueManager.Ranks.Superstar));
                Assert.Equal("superstar", league.GetRankNameKey(min[min.Length - 1], true));
            }
            finally
            {
                Object.DestroyImmediate(go);
            }
        }
    }
}
