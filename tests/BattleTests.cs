/*
 * Plays whole fights through BattleManager and compares what they computed. Fight registers a
 * PlayEndCallback, enters the battle and polls until the callback has run, then sums up the action
 * types and every fighter's hp; groups must be set for both sides before each call. One test
 * checks that the tutorial's first fight computes the same for the same seed. The other checks
 * that a campaign replay ends in under half the polls when skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Britero;
using LitJson;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>Fights from EnterBattle to PlayEndCallback.</summary>
    public class BattleTests
    {
        /// <summary>The two groups of the tutorial's first fight, built as TutorialBlackScreen1Update builds them.</summary>
        static void FirstBattleGroups()
        {
            // Row 0 of FirstBattleData becomes side 0's group and row 1 side 1's; fresh groups are
            // built on every call.
            JsonData data = BattleDataMgr.Instance.FirstBattleData;
            for (int side = 0; side < 2; side++)
            {
                var group = new BattleFighterGroup();
                group.Init(side);
                group.SetFromFirstBattleData(data[side]);
                BattleManager.Instance.SetFighterGroup(side, group);
            }
        }

        /// <summary>Enters the fight, waits for PlayEndCallback and returns what was computed:
        /// the actions in order and every fighter's hp at the end, and the frames it took.</summary>
        static string Fight(long seed, BattleManager.BattleType type, bool skip, out int frames)
        {
            bool ended = false;
            BattleManager.Instance.PlayEndCallback = () => ended = true;
            BattleManager.Instance.EnterBattle(seed, type);
            int count = 0;
            Assert.True(Instance.WaitUntil(() =>
            {
                // count is the number of polls and is returned as frames. With skip set, "click
                // btn_skip" goes to Do on each poll where a director exists and btn_skip is
                // present.
                count++;
                if (skip && BattleManager.Instance.Director != null && Has("btn_skip")) Do("click btn_skip");
                return ended;
            }, 120), "the fight did not end");
            frames = count;
            // Summary shape: the action type names joined by commas, then ";" and one hp per slot
            // for side 0 and then side 1, with "-" for an empty slot.
            var summary = string.Join(",", BattleManager.Instance.Director.Actions.Select(a => a.GetType().Name));
            for (int side = 0; side < 2; side++)
            {
                BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(side);
                for (int i = 0; i < group.GetFighterCount(); i++)
                    summary += ";" + (group.GetBattleFighter(i) == null ? "-" : group.GetBattleFighter(i).Hp.ToString());
            }
            return summary;
        }

        [Fact]
        public void FirstBattleComputesTheSameForTheSameSeedAndPlaysToItsEnd()
        {
            Restart();
            try
            {
                FirstBattleGroups();
                int frames;
                string first = Fight(5, BattleManager.BattleType.FirstBattle, false, out frames);
                // Everything before the first ";" is the action list, so the fight's last computed
                // action must be BattleResultAction.
                Assert.EndsWith("BattleResultAction", first.Split(';')[0]);
                Assert.Contains("NewRoundAction", first);
                Assert.IsType<BattleScene>(SceneManager.Instance.CurrentScene);
                Assert.Matches(@"^[^?]+$", TextOf("txt_round")); // the round counter's text, not "?battle_round"

                // New groups again, so the second fight starts from the same rows; equal summaries
                // mean the same actions and the same final hp.
                FirstBattleGroups();
                Assert.Equal(first, Fight(5, BattleManager.BattleType.FirstBattle, false, out frames));
            }
            finally
            {
                Restart();
            }
        }

        [Fact]
        public void SkippedCampaignFightEndsAtOnce()
        {
            Restart();
            try
            {
                // The player's lineup against the first level's enemies, as CampaignBaseScene builds them.
                var player = new PlayerData();
                player.UpdateAll(JsonMapper.ToObject(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "PlayerDocument.json"))));
                var group0 = new BattleFighterGroup();
                group0.Init(0);
                group0.SetFromPlayerData(player, 0, 0, 0, 0, 0);
                var group1 = new BattleFighterGroup();
                group1.Init(1);
                group1.SetFromLevelData(BattleDataMgr.Instance.LevelData[0], "1-1");
                BattleManager.Instance.SetFighterGroup(0, group0);
                BattleManager.Instance.SetFighterGroup(1, group1);

                int played, skipped;
                // Both runs use seed 9 and the same two group objects, which are registered again
                // before the second run.
                Fight(9, BattleManager.BattleType.Replay, false, out played);
                BattleManager.Instance.SetFighterGroup(0, group0);
                BattleManager.Instance.SetFighterGroup(1, group1);
                Fight(9, BattleManager.BattleType.Replay, true, out skipped);
                // Skipping must take under half the polls: for example, fewer than 20 when the
                // played fight took 40.
                Assert.True(skipped < played / 2, "skipped " + skipped + " frames, played " + played);
            }
            finally
            {
                Restart();
            }
        }
    }
}
