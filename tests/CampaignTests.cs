/*
 * Drives the campaign screens against the server's player record and checks both the client's
 * player info and that record after each step. Campaign rewrites the record (levels and chapters
 * up to a key, energy, cooldown, VIP) and enters the game again so the client loads it; each test
 * then opens chapter 1 and picks a level. ChangeInfo changes the record later on and waits, after
 * a pause and resume, until the client shows the change. Tests that end with VIP above 0 or a
 * lowered player level put them back with ChangeInfo.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Britero.Core;
using Server;
using UnityEngine;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>The campaign: chapters, levels, fights, the sweep and their rewards.</summary>
    public class CampaignTests
    {
        /// <summary>
        /// Chapters 1 and 2, three levels each. The fourth character is the chapter key, so
        /// "010201".Substring(3, 1) is "2", and index n - 1 is level n of chapter 1 for n up to 3.
        /// </summary>
        static readonly string[] s_levelKeys = { "010101", "010102", "010103", "010201", "010202", "010203" };

        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        static JsonObject ServerLevel(string levelKey)
        {
            // First throws when the record has no level with that key, so reading a level the
            // player never reached fails here.
            return ServerPlayer()["playerLevelDatas"].AsArray().OfType<JsonObject>().First(l => (string)l["levelKey"] == levelKey);
        }

        static PlayerInfo Info { get { return GameData.Instance.MyPlayerData.mPlayerInfo; } }

        /// <summary>The server's player set up by change (after the campaign is opened up to
        /// lastLevelKey, the levels before it won with `stars` stars, full energy (60), no sweep
        /// cooldown, VIP 0) and loaded by entering the game again; then on the home screen.</summary>
        static void Campaign(string lastLevelKey, int stars, Action<JsonObject> change = null)
        {
            Home();
            JsonObject player = ServerPlayer();
            var levels = new JsonArray();
            var chapters = new JsonArray();
            // String order of these six-digit keys follows chapter, then level. With "010103",
            // levels 010101 to 010103 are written; the last gets 0 stars and the others get stars.
            foreach (string key in s_levelKeys.Where(k => k.CompareTo(lastLevelKey) <= 0))
            {
                levels.Add(new JsonObject { ["id"] = "t" + key, ["levelKey"] = key, ["dailyAttackCount"] = 0, ["dailyBuyCount"] = 0,
                    ["starCount"] = key == lastLevelKey ? 0 : stars, ["updatedAt"] = 0L });
                string chapterKey = key.Substring(3, 1);
                // Each chapter is written once, from its first level. won counts its levels
                // strictly before lastLevelKey: Campaign("010103", 3) gives chapter 1 two won
                // levels and 6 stars, while Campaign("010201", 3) gives it 9 and chapter 2 none.
                if (chapters.Any(c => (string)c["chapterKey"] == chapterKey)) continue;
                int won = s_levelKeys.Count(k => k.Substring(3, 1) == chapterKey && k.CompareTo(lastLevelKey) < 0);
                chapters.Add(new JsonObject { ["id"] = "t" + chapterKey, ["chapterKey"] = chapterKey, ["currentChapterStarCount"] = won * stars,
                    ["chapterStarCountMax"] = 9, ["energyRewardState"] = 0 });
            }
            player["playerLevelDatas"] = levels;
            player["playerChapterDatas"] = chapters;
            JsonObject info = player["playerInfo"].AsObject();
            info["lastLevelDataKey"] = lastLevelKey;
            info["pveEnergy"] = 60;
            info["pveEnergyFullTime"] = 0L;
            info["nextMultiAttackTime"] = 0L;
            info["vip"] = 0;
            // change runs after the defaults, so it can override them, and before EnterGame, so
            // the client loads its result.
            change?.Invoke(player);
            EnterGame();
            Home();
        }

        /// <summary>From the home screen to chapter 1's levels.</summary>
        static void OpenChapter1()
        {
            Do("click home/btn_campaign");
            WaitFor("chapter_1/btn_chapter");
            Do("click chapter_1/btn_chapter");
            WaitFor("campaign_base/btn_fight");
        }

        static void SelectLevel(int number)
        {
            Do("click level_" + number + "/btn_level");
            Assert.Equal(BattleDataMgr.Instance.GetLevelName(s_levelKeys[number - 1]), TextOf("campaign_choose_level/txt_level_name"));
        }

        static void WaitForPrompt(string key)
        {
            // Compares with the key's localised text, not the key itself.
            Assert.True(Instance.WaitUntil(() => TextOf("prompt/txt_prompt") == Text(key)), "no prompt " + key);
        }

        /// <summary>Changes the server's player info and refreshes the client's, as on resuming.</summary>
        static void ChangeInfo(Action<JsonObject> change, Func<bool> refreshed)
        {
            // Pause then resume makes the client fetch its info again; refreshed says when the
            // client's copy shows the change.
            change(ServerPlayer()["playerInfo"].AsObject());
            Do("pause");
            Do("resume");
            Assert.True(Instance.WaitUntil(refreshed), "the player info was not refreshed");
        }

        [Fact]
        public void FurthestLevelIsFoughtAndTheNextOpens()
        {
            // Only level 010101 exists, still unwon, so level 2 stays locked.
            Campaign("010101", 0);
            OpenChapter1();
            Assert.Equal(BattleDataMgr.Instance.GetLevelName("010101"), TextOf("campaign_choose_level/txt_level_name"));
            Assert.True(Has("level_2/img_lock"));
            // The furthest level goes through the lineup first.
            Do("click campaign_base/btn_fight");
            WaitFor("campaign_change_lineup_base/btn_fight");
            Assert.Equal("1-1", TextOf("campaign_change_lineup_base/txt_level_name"));
            Do("click campaign_change_lineup_base/btn_fight");
            WaitFor("campaign_fight_win/btn_continue", 60);

            // Stars come from the server's record of the level, and the screen must show the same
            // number of star images.
            int stars = (int)ServerLevel("010101")["starCount"];
            Assert.True(stars > 0, "the first level was lost");
            Assert.Equal(Text("fight_win_title"), TextOf("campaign_fight_win/txt_title"));
            Assert.Equal(stars, Enumerable.Range(1, 3).Count(i => Has("campaign_fight_win/img_star_" + i)));
            Assert.Equal("20", TextOf("campaign_fight_win/txt_player_exp"));
            Assert.Equal("010102", (string)ServerPlayer()["playerInfo"]["lastLevelDataKey"]);
            // One fight costs 5 energy: 60 to 55.
            Assert.Equal(55, Info.pveEnergy);
            // The top bar counts to the next point of thew, which comes back energy_restore_time (300 s) after it went.
            Assert.True(Instance.WaitUntil(() => TimeSpan.Parse(TextOf("topInfoBar/txt_time_1_thew")) is var t && t > TimeSpan.Zero && t <= TimeSpan.FromSeconds(300)), "no countdown");
            // Shifting the server clock by 300000 ms (300 s) gives back one point, 55 to 56. The
            // shift is reset in finally so later tests see the real clock.
            GameService.ClockShift = 300000;
            try { ChangeInfo(i => { }, () => (int)ServerPlayer()["playerInfo"]["pveEnergy"] == 56); }
            finally { GameService.ClockShift = 0; }
            Do("click campaign_fight_win/btn_continue");
            Assert.True(Instance.WaitUntil(() => !Has("level_2/img_lock") && TextOf("campaign_choose_level/txt_level_name") == BattleDataMgr.Instance.GetLevelName("010102")),
                "the next level was not opened and selected");

            // The chapter's stars, and the ranking by them.
            Do("click campaign_base/btn_back");
            // One level is won so far, so the chapter shows those stars out of 9, for example
            // "3/9".
            Assert.True(Instance.WaitUntil(() => TextOf("chapter_1/txt_star_count") == stars + "/9"), "the chapter's stars were not shown");
            Assert.True(Instance.WaitUntil(() => TextOf("campaign_choose_chapter/txt_my_score") == stars.ToString()), "the ranking was not shown");
            Assert.NotEqual(Text("pve_not_ranked"), TextOf("campaign_choose_chapter/txt_my_rank"));
        }

        [Fact]
        public void SweepFightsAWonLevelTenTimes()
        {
            // VIP 1, level 1 won with 3 stars, and level 2 reached.
            Campaign("010102", 3, p => p["playerInfo"]["vip"] = 1);
            OpenChapter1();
            SelectLevel(1);
            Do("click campaign_base/btn_fight_10_times");
            WaitFor("campaign_fight_multi_win/btn_continue");
            Assert.True(Has("fight_10/txt_player_exp") && !Has("fight_11/txt_player_exp"), "not ten fights");
            // Ten fights at 5 energy each leave 60 - 50 = 10. Level 1's daily count reaches 10,
            // and the next sweep time moves into the future.
            Assert.Equal(10, (int)ServerLevel("010101")["dailyAttackCount"]);
            Assert.Equal(10, Info.pveEnergy);
            Assert.True(Info.nextMultiAttackTime > Watch.Instance.Now);
            Do("click campaign_fight_multi_win/btn_continue");
            Assert.True(Instance.WaitUntil(() => TextOf("campaign_choose_level/txt_attack_count") == "0/10"), "the attacks left were not shown");
            // Sets VIP back to 0 on the server and waits for the client to show it.
            ChangeInfo(i => i["vip"] = 0, () => Info.vip == 0);
        }

        /// <summary>Refused before all stars, given once with them.</summary>
        [Fact]
        public void ChapterEnergyRewardNeedsAllStarsAndIsGivenOnce()
        {
            Campaign("010103", 3);
            OpenChapter1();
            Do("click chapter_reward/btn_level");
            // With last key 010103, levels 1 and 2 hold 3 stars each: 6 of the chapter's 9.
            Assert.Equal("6/9", TextOf("campaign_choose_level/txt_chapter_star"));
            Do("click campaign_base/btn_get");
            WaitForPrompt("condition_not_match");

            Campaign("010201", 3);
            OpenChapter1();
            Do("click chapter_reward/btn_level");
            // Reaching 010201 makes all three chapter 1 levels won, 9/9. The reward adds 30 to
            // full energy, 60 to 90, and sets the chapter's state to 1.
            Assert.Equal("+30", TextOf("campaign_choose_level/txt_energy_reward"));
            Do("click campaign_base/btn_get");
            WaitForPrompt("pve_energy_reward_get");
            Assert.Equal(90, Info.pveEnergy);
            Assert.Equal(1, (int)ServerPlayer()["playerChapterDatas"][0]["energyRewardState"]);
            // A second claim is refused, and the server's energy stays at 90.
            Do("click campaign_base/btn_get");
            WaitForPrompt("energy_already_get");
            Assert.Equal(90, (int)ServerPlayer()["playerInfo"]["pveEnergy"]);
        }

        [Fact]
        public void EnergyItemIsOfferedWhenOutOfEnergy()
        {
            Campaign("010102", 3, p =>
            {
                // No energy, full again only five hours from now, and exactly one 210015 among the
                // player's items.
                p["playerInfo"]["pveEnergy"] = 0;
                p["playerInfo"]["pveEnergyFullTime"] = DateTimeOffset.UtcNow.AddHours(5).ToUnixTimeMilliseconds();
                p["playerItems"].AsArray().OfType<JsonObject>().First(i => (string)i["itemKey"] == "210015")["count"] = 1;
            });
            OpenChapter1();
            SelectLevel(1);
            Do("click campaign_base/btn_fight");
            WaitFor("message_box_two_button/btn_confirm");
            // The prompt names item 210015 and the count 1.
            Assert.Equal(string.Format(Text("warning_use_pve_energy"), Text("name_210015"), 1), TextOf("message_box_two_button/txt_content"));
            Do("click message_box_two_button/btn_confirm");
            // Using the item refills energy from 0 to 60, removes it from the client's items and
            // sets the server's count to 0.
            Assert.True(Instance.WaitUntil(() => Info.pveEnergy == 60), "the energy was not added");
            Assert.Null(GameData.Instance.MyPlayerData.mPlayerItems.GetItemByTypeId("210015"));
            Assert.Equal(0, (int)ServerPlayer()["playerItems"].AsArray().OfType<JsonObject>().First(i => (string)i["itemKey"] == "210015")["count"]);
        }

        [Fact]
        public void UsedUpAttacksAreBoughtBackWithGold()
        {
            Campaign("010201", 3, p =>
            {
                p["playerInfo"]["vip"] = 1;
                p["playerInfo"]["coins"] = 100;
                // Index 2 is 010103 (level 3), whose three daily attacks are all used; VIP 1 and
                // 100 coins allow buying them back.
                p["playerLevelDatas"][2]["dailyAttackCount"] = 3;
            });
            OpenChapter1();
            SelectLevel(3);
            Assert.Equal("0/3", TextOf("campaign_choose_level/txt_attack_count"));
            Do("click campaign_base/btn_fight");
            WaitFor("message_box_two_button/btn_confirm");
            // The price shown is 10 coins: 100 to 90 after buying, with the level's buy count at 1
            // and its attacks back to 3/3.
            Assert.Equal(string.Format(Text("warning_reset_attack_count"), 10), TextOf("message_box_two_button/txt_content"));
            Do("click message_box_two_button/btn_confirm");
            Assert.True(Instance.WaitUntil(() => TextOf("campaign_choose_level/txt_attack_count") == "3/3"), "the attacks were not bought back");
            Assert.Equal(90, Info.coins);
            Assert.Equal(1, (int)ServerLevel("010103")["dailyBuyCount"]);
            ChangeInfo(i => i["vip"] = 0, () => Info.vip == 0);
        }

        /// <summary>A locked level; a normal level's attacks used up; no energy and no energy
        /// item; buying attacks back below the VIP level.</summary>
        [Fact]
        public void FightIsRefusedAsTheChecksSay()
        {
            Campaign("010102", 3, p =>
            {
                // Level 1's ten daily attacks are used, and no 210015 is left.
                p["playerLevelDatas"][0]["dailyAttackCount"] = 10;
                p["playerItems"].AsArray().OfType<JsonObject>().First(i => (string)i["itemKey"] == "210015")["count"] = 0;
            });
            OpenChapter1();
            // Level 3 lies beyond 010102, so the fight is refused as locked.
            SelectLevel(3);
            Do("click campaign_base/btn_fight");
            WaitForPrompt("level_unlocked");

            // Level 1 has no attacks left; confirming the box still ends in
            // no_enough_attack_count.
            SelectLevel(1);
            Do("click campaign_base/btn_fight");
            WaitFor("message_box_two_button/btn_confirm");
            Do("click message_box_two_button/btn_confirm");
            WaitForPrompt("no_enough_attack_count");
            Do("click message_box_two_button/btn_cancel");

            // Energy is 0 with no item, so the box only points to getting 210015; cancelling
            // leaves the server's energy at 0.
            ChangeInfo(i => { i["pveEnergy"] = 0; i["pveEnergyFullTime"] = DateTimeOffset.UtcNow.AddHours(5).ToUnixTimeMilliseconds(); }, () => Info.pveEnergy == 0);
            SelectLevel(2);
            Do("click campaign_base/btn_fight");
            WaitFor("message_box_two_button/btn_confirm");
            Assert.Equal(string.Format(Text("warning_get_pve_energy"), Text("name_210015")), TextOf("message_box_two_button/txt_content"));
            Do("click message_box_two_button/btn_cancel");
            Assert.Equal(0, (int)ServerPlayer()["playerInfo"]["pveEnergy"]);

            // Level 3's attacks are used up at VIP 0, so buying them back is refused and the count
            // stays at 3.
            Campaign("010201", 3, p => p["playerLevelDatas"][2]["dailyAttackCount"] = 3);
            OpenChapter1();
            SelectLevel(3);
            Do("click campaign_base/btn_fight");
            WaitFor("message_box_two_button/btn_confirm");
            Do("click message_box_two_button/btn_confirm");
            WaitForPrompt("need_vip_to_refresh_attack_count");
            Do("click message_box_two_button/btn_cancel");
            Assert.Equal(3, (int)ServerLevel("010103")["dailyAttackCount"]);
        }

        /// <summary>Not before a win; not below both the level and the VIP limit; in the cooldown,
        /// whose end is bought for gold.</summary>
        [Fact]
        public void SweepIsRefusedAsTheChecksSay()
        {
            Campaign("010102", 3, p =>
            {
                p["playerInfo"]["vip"] = 1;
                p["playerInfo"]["coins"] = 100;
            });
            OpenChapter1();
            // Level 2 is the furthest level and not yet won, so no sweep is allowed.
            SelectLevel(2);
            Do("click campaign_base/btn_fight_10_times");
            WaitForPrompt("can_not_use_multi_attack_before_win");

            SelectLevel(1);
            Do("click campaign_base/btn_fight_10_times");
            WaitFor("campaign_fight_multi_win/btn_continue");
            Do("click campaign_fight_multi_win/btn_continue");
            int coins = Info.coins;
            // Price: 10 coins per started 300000 ms (5 min) of cooldown left, taken before the
            // click. For example, 1000000 ms left gives 1000000 / 300000 + 1 = 4.33, truncated to
            // 4, so 40 coins.
            int price = (int)((Info.nextMultiAttackTime - Watch.Instance.Now).TotalMilliseconds / 300000 + 1) * 10;
            Do("click campaign_base/btn_fight_10_times");
            WaitFor("message_box_two_button/btn_confirm");
            Do("click message_box_two_button/btn_confirm");
            // Paying ends the cooldown and takes exactly that price.
            Assert.True(Instance.WaitUntil(() => Info.nextMultiAttackTime <= Watch.Instance.Now), "the cooldown did not end");
            Assert.Equal(coins - price, Info.coins);

            int level = Info.level;
            // VIP 0 and player level 1 fall below both limits; the old level is put back
            // afterwards.
            ChangeInfo(i => { i["vip"] = 0; i["level"] = 1; }, () => Info.vip == 0);
            Do("click campaign_base/btn_fight_10_times");
            WaitForPrompt("multi_fight_level_and_vip_locked");
            ChangeInfo(i => i["level"] = level, () => Info.level == level);
        }
    }
}
