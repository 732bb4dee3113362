/*
 * Plays the arena, blood war and world boss modes through their screens and checks the client, the
 * texts on screen and the server's JSON player record against each other. Most facts enter a mode
 * through InMode. It raises the player to level 3 on both sides, clears the day's blood war run,
 * snapshots fighters and level, and restores them in a finally block after the test body. SetStats
 * writes fighter stats on the server to decide fights. The world boss facts move WorldBossStart
 * around the current time and set it back to 20 hours afterwards.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>The challenge modes: arena, blood war and world boss.</summary>
    public class ChallengeTests
    {
        /// <summary>
        /// The server's JSON record for the signed-in player, found by the client's UID string.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>The player's level, on the server and as the client holds it.</summary>
        static void SetLevel(int level)
        {
            ServerPlayer()["playerInfo"]["level"] = level;
            // The client field is written too, so no reload is needed for the client to see the
            // level.
            GameData.Instance.MyPlayerData.mPlayerInfo.level = level;
        }

        /// <summary>Every stat of the player's fighters on the server, which decides the fights.</summary>
        static void SetStats(int value)
        {
            // Entries that are not objects are skipped; each fighter gets the same value for all
            // four stats.
            foreach (JsonObject fighter in ServerPlayer()["playerFighters"].AsArray().OfType<JsonObject>())
                foreach (string stat in new[] { "attack", "defence", "hp", "energy" }) fighter[stat] = value;
        }

        static int ServerItemCount(string itemKey)
        {
            JsonObject item = ServerPlayer()["playerItems"].AsArray().OfType<JsonObject>().FirstOrDefault(i => (string)i["itemKey"] == itemKey);
            // A missing item counts as 0. Counts come from the server, not the client.
            return item == null ? 0 : (int)item["count"];
        }

        /// <summary>From the home screen, with the player at level 3 (every mode unlocked), to a mode;
        /// the fighters and level are put back after.</summary>
        static void InMode(string button, string shows, Action test)
        {
            Home();
            int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;
            // DeepClone keeps a copy that SetStats cannot touch, to put back in the finally block.
            JsonNode fighters = ServerPlayer()["playerFighters"].DeepClone();
            // Today's blood war run, if any, begins again.
            ServerPlayer()["playerBloodWarState"]["day"] = "";
            try
            {
                // Level 3 meets the highest unlock level of the three modes (2, 2 and 3).
                SetLevel(3);
                Do("click home/btn_challenge");
                WaitFor("challenge_home/" + button);
                Do("click challenge_home/" + button);
                WaitFor(shows);
                // Its own request answered first: a player cannot tap under the waiting screen.
                Assert.True(Instance.WaitUntil(() => !Has("waiting")), "the screen's request was not answered");
                test();
            }
            finally
            {
                // Level goes back on both sides and the saved fighters replace the changed ones,
                // even when the test body fails.
                SetLevel(level);
                ServerPlayer()["playerFighters"] = fighters;
            }
        }

        /// <summary>The cell under a list whose text `name` is `text`.</summary>
        static GameObject Cell(string list, string name, string text)
        {
            Text found = null;
            // Takes the first match, not the newest, and returns its parent as the cell.
            Assert.True(Instance.WaitUntil(() => (found = Host.Find(list)?.GetComponentsInChildren<Text>().FirstOrDefault(t => t.name == name && t.text == text)) != null),
                "no cell with " + name + " " + text + " in " + list);
            return found.transform.parent.gameObject;
        }

        static void Click(GameObject cell, string button)
        {
            // FindChildObject finds the button by name under the cell; its handler runs directly.
            Scene.FindChildObject(cell, button).GetComponent<Button>().onClick.Invoke();
        }

        static void WaitForPrompt(string text)
        {
            // Not while a request is out: a prompt of the same text from the click before is not its answer.
            Assert.True(Instance.WaitUntil(() => !Has("waiting") && Host.Find("prompt/txt_prompt") != null && TextOf("prompt/txt_prompt") == text), "no prompt " + text);
        }

        [Fact]
        public void EachModeIsRefusedBelowItsUnlockLevel()
        {
            Home();
            int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;
            try
            {
                // Level 1 is below every mode's unlock level.
                SetLevel(1);
                Do("click home/btn_challenge");
                WaitFor("challenge_home/btn_arena");
                // Each entry holds the button, the prompt's text key and the unlock level filled
                // into the prompt's format.
                foreach (string[] mode in new[] { new[] { "btn_arena", "arena_unlock_at_level", "2" },
                    new[] { "btn_bloodwar", "bloodwar_unlock_at_level", "2" }, new[] { "btn_world_boss", "world_boss_unlock_at_level", "3" } })
                {
                    Do("click challenge_home/" + mode[0]);
                    WaitForPrompt(string.Format(Text(mode[1]), mode[2]));
                    // Half a second gives a wrongly opened scene time to appear before checking
                    // that the challenge home is still on top.
                    Instance.Wait(0.5f);
                    Assert.IsType<ChallengeHomeScene>(SceneManager.Instance.GetTopScene());
                }
            }
            finally
            {
                SetLevel(level);
            }
        }

        /// <summary>A win over the rank above takes it and earns that rank's PvP points.</summary>
        [Fact]
        public void ArenaShowsRankAndOpponentsAndAWonChallengeTakesTheRankAbove()
        {
            InMode("btn_arena", "arena_home/btn_back", () =>
            {
                PlayerPvpState state = GameData.Instance.MyPlayerData.mPlayerPvpState;
                int rank = state.CurrentRank;
                Assert.Equal(string.Format(Text("arena_rank"), rank), TextOf("arena_home/txt_rank"));
                // The rank above must be among the top opponents listed.
                Assert.Contains(state.TopPvpRank, r => r.Id == rank - 1);
                Cell("arena_home/scroll_top_ten", "txt_rank", "1");
                int points = ServerItemCount(ArenaBaseScene.kPvpPointsItem);

                // Server stats of 100000 decide the fight in the player's favour.
                SetStats(100000);
                Click(Cell("arena_home/scroll_opponents", "txt_rank", (rank - 1).ToString()), "btn_challenge");
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is BattleScene), "the fight did not start");
                // The return to the arena may take up to 120, the limit passed to WaitUntil.
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is ArenaBaseScene, 120), "the fight did not end in the arena");
                // A short wait lets the arena refresh its rank text.
                Instance.Wait(0.2f);
                Assert.Equal(rank - 1, GameData.Instance.MyPlayerData.mPlayerPvpState.CurrentRank);
                Assert.Equal(string.Format(Text("arena_rank"), rank - 1), TextOf("arena_home/txt_rank"));
                // The award is the PvP points BattleDataMgr gives for the rank taken.
                int award = BattleDataMgr.Instance.GetPvpPointAward(rank - 1);
                Assert.Equal(points + award, ServerItemCount(ArenaBaseScene.kPvpPointsItem));
                Assert.Equal((points + award).ToString(), TextOf("arena_home/txt_pvp_points"));
            });
        }

        /// <summary>The store sells for PvP points; without points, above its best rank or past
        /// its limit it refuses, and a challenge needs a challenge left.</summary>
        [Fact]
        public void ArenaStoreSellsForPvpPointsAndTheArenaRefusesWhatTheRulesDoNotAllow()
        {
            InMode("btn_arena", "arena_home/btn_back", () =>
            {
                // Creates the points item on the server if missing, so that its count can be set.
                JsonObject points = ServerPlayer()["playerItems"].AsArray().OfType<JsonObject>().FirstOrDefault(i => (string)i["itemKey"] == ArenaBaseScene.kPvpPointsItem);
                if (points == null)
                {
                    points = new JsonObject { ["id"] = "ipvp", ["itemKey"] = ArenaBaseScene.kPvpPointsItem, ["count"] = 0, ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = 0 };
                    ServerPlayer()["playerItems"].AsArray().Add(points);
                }
                // 15 points: one 210018 takes 10, leaving 5.
                points["count"] = 15;
                // Today's three buy counts start at zero.
                ServerPlayer()["playerPvpStoreState"]["dailyBuyCount"] = "0,0,0";
                int packs = ServerItemCount("210018");
                GameObject smallPack = Cell("arena_home/scroll_store", "txt_name", Text("name_210018"));
                Click(smallPack, "btn_buy");
                WaitForPrompt(Text("buy_success"));
                Assert.Equal(packs + 1, ServerItemCount("210018"));
                Assert.Equal(5, ServerItemCount(ArenaBaseScene.kPvpPointsItem));
                Assert.Equal("5", TextOf("arena_home/txt_pvp_points"));

                // 5 points are too few for another 210018.
                Click(Cell("arena_home/scroll_store", "txt_name", Text("name_210018")), "btn_buy");
                WaitForPrompt(Text("arena_no_enough_pvp_points"));
                points["count"] = 1000;
                // Even with 1000 points, 210028 is refused.
                Click(Cell("arena_home/scroll_store", "txt_name", Text("name_210028")), "btn_buy");
                WaitForPrompt(Text("arena_store_can_not_buy"));
                // With the first daily count at 2, 210018 is refused; no refusal took any points.
                ServerPlayer()["playerPvpStoreState"]["dailyBuyCount"] = "2,0,0";
                Click(Cell("arena_home/scroll_store", "txt_name", Text("name_210018")), "btn_buy");
                WaitForPrompt(Text("arena_store_can_not_buy"));
                Assert.Equal(1000, ServerItemCount(ArenaBaseScene.kPvpPointsItem));

                JsonObject info = ServerPlayer()["playerInfo"].AsObject();
                int energy = (int)info["pvpEnergy"];
                long fullTime = (long)info["pvpEnergyFullTime"];
                info["pvpEnergy"] = 0;
                // No energy and a full time ten hours away leave no challenges.
                info["pvpEnergyFullTime"] = DateTimeOffset.UtcNow.AddHours(10).ToUnixTimeMilliseconds();
                int rank = GameData.Instance.MyPlayerData.mPlayerPvpState.CurrentRank;
                // Any listed opponent will do; the top list comes first.
                PvpRanking opponent = GameData.Instance.MyPlayerData.mPlayerPvpState.TopPvpRank.Concat(GameData.Instance.MyPlayerData.mPlayerPvpState.BottomPvpRank).First();
                Click(Cell("arena_home/scroll_opponents", "txt_rank", opponent.Id.ToString()), "btn_challenge");
                WaitForPrompt(Text("arena_no_challenges_left"));
                // Energy and its full time go back on the server right after the refusal.
                info["pvpEnergy"] = energy;
                info["pvpEnergyFullTime"] = fullTime;
                Assert.IsType<ArenaBaseScene>(SceneManager.Instance.CurrentScene);
                Assert.Equal(rank, GameData.Instance.MyPlayerData.mPlayerPvpState.CurrentRank);
            });
        }

        /// <summary>Plays the fight a button starts to the blood war's win screen and returns whether it was won.</summary>
        static bool BloodWarFight(string button)
        {
            Do("click bloodwar_battle_end/" + button);
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is BattleScene), "the fight did not start");
            Assert.True(Instance.WaitUntil(() => Has("bloodwar_win/btn_continue"), 120), "the fight did not end on the win screen");
            // pan_win is looked for on the win screen to tell a win from a loss.
            bool won = Host.Find("bloodwar_win/pan_win") != null;
            Do("click bloodwar_win/btn_continue");
            return won;
        }

        /// <summary>A run from its start: the first upgrade, a win, the upgrade after a fifth level,
        /// a loss that ends it, and the reward of the levels cleared.</summary>
        [Fact]
        public void BloodWarRunStartsFightsTakesUpgradesEndsAndPaysItsReward()
        {
            InMode("btn_bloodwar", "bloodwar_battle_end/pan_start/btn_start", () =>
            {
                Do("click bloodwar_battle_end/pan_start/btn_start");
                WaitFor("bloodwar_battle_end/pan_attribute/btn_attribute1");
                // A new run fields 5 fighters.
                Assert.Equal(string.Format(Text("bloodwar_team_size"), 5), TextOf("bloodwar_battle_end/txt_team_size"));
                Do("click bloodwar_battle_end/pan_attribute/btn_attribute1");
                Assert.True(Instance.WaitUntil(() => !Has("bloodwar_battle_end/pan_attribute/btn_attribute1")), "the upgrade stayed offered");
                // The first upgrade adds 10 to the first buff.
                Assert.Equal(string.Format(Text("bloodwar_buffs"), 10, 0, 0, 0), TextOf("bloodwar_battle_end/txt_buffs"));

                // On to the fifth level, then a win clears it.
                ServerPlayer()["playerBloodWarState"]["battleLevelCurrent"] = 5;
                SetStats(100000);
                // With 100000 stats, the fight against enemy 2 must be won.
                Assert.True(BloodWarFight("pan_enemies/btn_enemy2"), "the strong lineup lost");
                WaitFor("bloodwar_battle_end/pan_attribute/btn_attribute2");
                // Clearing level 5 sets the level and the score to 6 and offers the second
                // upgrade.
                Assert.Equal(string.Format(Text("bloodwar_level"), 6), TextOf("bloodwar_battle_end/txt_level"));
                Assert.Equal(string.Format(Text("bloodwar_score"), 6), TextOf("bloodwar_battle_end/txt_score"));
                Do("click bloodwar_battle_end/pan_attribute/btn_attribute2");
                // The second upgrade adds 10 to the second buff.
                Assert.True(Instance.WaitUntil(() => TextOf("bloodwar_battle_end/txt_buffs") == string.Format(Text("bloodwar_buffs"), 10, 10, 0, 0)), "the upgrade did not count");

                // Stats of 1 make the next fight a loss, which ends the run.
                SetStats(1);
                Assert.False(BloodWarFight("pan_enemies/btn_enemy1"), "the weak lineup won");
                WaitFor("bloodwar_battle_end/pan_end/btn_reward");
                Assert.False(Has("bloodwar_battle_end/pan_enemies/btn_enemy1"));
                long cash = (long)ServerPlayer()["playerInfo"]["cash"];
                Do("click bloodwar_battle_end/pan_end/btn_reward");
                // This run's reward is 100 cash.
                WaitForPrompt(string.Format(Text("bloodwar_reward_cash"), 100));
                Assert.Equal(cash + 100, (long)ServerPlayer()["playerInfo"]["cash"]);
                Assert.False(Has("bloodwar_battle_end/pan_end/btn_reward"));
            });
        }

        [Fact]
        public void BloodWarRankingListsTodaysRunsAndTheAwardRulesListTheRankRewards()
        {
            InMode("btn_bloodwar", "bloodwar_battle_end/pan_start/btn_start", () =>
            {
                Do("click bloodwar_battle_end/pan_start/btn_start");
                WaitFor("bloodwar_battle_end/pan_attribute/btn_attribute1");
                Do("click bloodwar_battle_end/btn_ranking");
                WaitFor("bloodwar_ranking/btn_back");
                // The player's own run today is listed by nickname and ranked first.
                Cell("bloodwar_ranking/scroll_rect", "txt_name", GameData.Instance.MyPlayerData.mPlayerInfo.nickName);
                Assert.Equal(string.Format(Text("today_rank"), 1), TextOf("bloodwar_ranking/txt_today_rank"));

                Do("click bloodwar_ranking/btn_back");
                WaitFor("bloodwar_battle_end/btn_award_rule");
                Do("click bloodwar_battle_end/btn_award_rule");
                WaitFor("bloodwar_award_rule/btn_back");
                GameObject first = Cell("bloodwar_award_rule/scroll_rect", "txt_ranking", "1");
                // The first rank pays 300 in txt_coins5.
                Assert.Equal("300", Scene.FindChildObject(first, "txt_coins5").GetComponent<Text>().text);
                // There is one row for each entry in BloodWarRankBonus.
                Assert.Equal(BattleDataMgr.Instance.BloodWarRankBonus.Count,
                    Host.Find("bloodwar_award_rule/scroll_rect").GetComponentsInChildren<Text>().Count(t => t.name == "txt_ranking"));
            });
        }

        /// <summary>The boss's hours: before them it waits and refuses an attack.</summary>
        [Fact]
        public void WorldBossBeforeItsHoursShowsWhenItComesAndRefusesAnAttack()
        {
            // The start is set one hour after the current UTC time of day.
            StandIn.Game.WorldBossStart = DateTime.UtcNow.TimeOfDay + TimeSpan.FromHours(1);
            try
            {
                InMode("btn_world_boss", "world_boss_home/btn_attack", () =>
                {
                    // Only the text before {0} is compared, since the time left varies.
                    Assert.StartsWith(Text("world_boss_comes_in").Replace("{0}", ""), TextOf("world_boss_home/txt_state"));
                    Do("click world_boss_home/btn_attack");
                    WaitForPrompt(Text("world_boss_not_open"));
                    Assert.IsType<WorldBossHomeScene>(SceneManager.Instance.CurrentScene);
                });
            }
            finally
            {
                // Back to 20 hours, even when an assert fails.
                StandIn.Game.WorldBossStart = TimeSpan.FromHours(20);
            }
        }

        [Fact]
        public void WorldBossAttackedDuringItsHoursShowsTheDamageAndAward()
        {
            // Started ten minutes ago, so the boss is open.
            StandIn.Game.WorldBossStart = DateTime.UtcNow.TimeOfDay - TimeSpan.FromMinutes(10);
            try
            {
                InMode("btn_world_boss", "world_boss_home/btn_attack", () =>
                {
                    Assert.Equal(Text("world_boss_is_here"), TextOf("world_boss_home/txt_state"));
                    int points = ServerItemCount(ArenaBaseScene.kPvpPointsItem);
                    Do("click world_boss_home/btn_attack");
                    Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is BattleScene), "the fight did not start");
                    Assert.True(Instance.WaitUntil(() => Has("world_boss_award/btn_confirm"), 120), "no award after the fight");
                    // The damage is read from the server.
                    long damage = (long)ServerPlayer()["playerWorldBoss"]["damage"];
                    Assert.True(damage > 0);
                    Assert.Equal(damage.ToString(), TextOf("world_boss_award/txt_all_output_damage"));
                    // The award is damage / 100 in integer division: 2550 damage gives 25 points.
                    Assert.Equal((damage / 100).ToString(), TextOf("world_boss_award/txt_get_pvp_score"));
                    Assert.Equal(points + damage / 100, ServerItemCount(ArenaBaseScene.kPvpPointsItem));
                    Do("click world_boss_award/btn_confirm");

                    Assert.IsType<WorldBossCampaignScene>(SceneManager.Instance.CurrentScene);
                    Assert.True(Instance.WaitUntil(() => TextOf("world_boss_campaign/txt_my_damage") == damage.ToString()), "the damage is not shown");
                    Assert.Equal("1", TextOf("world_boss_campaign/txt_times"));
                    // The boss hp text starts with 100000 minus the damage; 2550 damage gives
                    // "97450 / ".
                    Assert.StartsWith((100000 - damage) + " / ", TextOf("world_boss_campaign/txt_boss_hp"));

                    // Once attacked, the boss opens on its fight.
                    Do("click world_boss_campaign/btn_back");
                    WaitFor("challenge_home/btn_world_boss");
                    Do("click challenge_home/btn_world_boss");
                    // The campaign screen's attack button shows that the boss opened on its fight.
                    WaitFor("world_boss_campaign/btn_attack");
                });
            }
            finally
            {
                StandIn.Game.WorldBossStart = TimeSpan.FromHours(20);
            }
        }
    }
}
