/*
 * Tests the fighter screens with one player of their own, registered on first use and remembered
 * in static fields. Each test starts with Arrange, which logs that player back in when another one
 * is active and returns to the home screen. Arrange then rewrites the server record to player
 * level 10, a single reset first fighter and no fighter materials, applies the test's own change,
 * and loads the same sections into the client through UpdateAll, so both sides start alike without
 * a server round trip. The tests drive the screens by TestHost commands and compare what is shown
 * with the server record (read anew by ServerPlayer) and the client's GameData. ClickCell,
 * OpenFromDetails and WaitForPrompt hold the navigation the tests share.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Example;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>The fighter list and details and the upgrades. They play with their own
    /// player (first fighter: 13001, in the lineup), whose server state each test sets first.</summary>
    public class FighterTests
    {
        /// <summary>
        /// Stays null until the first Arrange registers the account, after which every test of this
        /// class in the process reuses it.
        /// </summary>
        static string s_account;
        /// <summary>
        /// Compared with the logged-in player id to tell whether another test class left a
        /// different player active.
        /// </summary>
        static string s_playerId;

        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>
        /// Maps the server's first fighter to the client's Fighter by id; after Arrange this is the
        /// only fighter unless the test's change adds more.
        /// </summary>
        static Fighter First() { return GameData.Instance.MyPlayerData.mPlayerFighters.GetFighterByObjId((string)ServerPlayer()["playerFighters"][0]["id"]); }

        /// <summary>The home screen with this class's player, its server state changed as given
        /// (what other screens would have brought) and the game holding the same.</summary>
        static JsonObject Arrange(Action<JsonObject> change)
        {
            Instance.Frame();
            if (s_account == null)
            {
                // First use: restart, register a fresh account, and play the tutorial under a name
                // built from it, so account "a12345b" gives "F12345"; Substring(1, 5) needs an
                // account of at least six characters.
                Restart();
                s_account = Register();
                Do("click startPage/btn_enter");
                Tutorial("F" + s_account.Substring(1, 5), 1, false);
                s_playerId = GameData.Instance.MyPlayerData.mPlayerInfo.id;
            }
            else if (GameData.Instance.MyPlayerData.mPlayerInfo.id != s_playerId)
            {
                // Another player is active, so the game restarts and logs back in with the stored
                // account instead of registering again.
                Restart();
                Do("click startPage/btn_login");
                WaitFor("loginPage/btn_login");
                Do("type loginPage/input_name " + s_account);
                Do("type loginPage/input_password secret");
                Do("click loginPage/btn_login");
                CloseMessageBox();
                Do("click startPage/btn_enter");
                // Uses a longer wait limit of 30, since entering the home screen after login takes
                // longer than most steps.
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is HomeScene, 30), "the game did not enter the home screen");
            }
            // Going back to HomeScene and waiting briefly closes whatever screens an earlier test
            // left open.
            SceneManager.Instance.BackToScene("HomeScene");
            Instance.Wait(0.2f);

            JsonObject player = ServerPlayer();
            player["playerInfo"]["level"] = 10;
            // The fighter is cloned before it goes into a new array, because a System.Text.Json
            // node that already has a parent cannot be added to another one.
            JsonObject first = (JsonObject)player["playerFighters"][0].DeepClone();
            player["playerFighters"] = new JsonArray(first);
            // Level becomes 1 and the potential, advance and refit counters become 0.
            foreach (string field in new[] { "potentialCount", "advanceTime", "refitTime", "level" })
                first[field] = field == "level" ? 1 : 0;
            // The exp fields are stored as long, matching how the tests read them back with a
            // (long) cast.
            first["exp"] = 0L;
            first["expInCurrentLevel"] = 0L;
            // For each stat, the refit and preview values are zeroed and the stat is reset to
            // 13001's base value, so "Attack" sets refitAttack, previewAttack and attack from
            // base_attack.
            foreach (string stat in new[] { "Attack", "Defence", "Hp", "Energy" })
            {
                first["refit" + stat] = 0;
                first["preview" + stat] = 0;
                first[stat.ToLower()] = (int)DataMgr.Instance.FighterType["13001"]["base_" + stat.ToLower()];
            }
            player["playerFighterMaterials"] = new JsonArray();
            // The change runs after the reset, so a test can override any reset value, for example
            // the fighter's level or the player's level.
            change(player);
            var data = new JsonObject();
            // Only these five sections are copied to the client; they are deep-cloned because the
            // nodes stay in the server record, then passed as a JSON string because UpdateAll
            // takes LitJson data.
            foreach (string key in new[] { "playerInfo", "playerFighters", "playerFighterMaterials", "playerItems", "playerGallery" })
                data[key] = player[key].DeepClone();
            GameData.Instance.MyPlayerData.UpdateAll(JsonMapper.ToObject(data.ToJsonString()));
            // The live server record is returned, so a test's later edits to it reach the server
            // directly.
            return player;
        }

        static void SetItem(JsonObject player, string itemKey, int count)
        {
            // Overwrites the count of an existing item, or adds an item with id "i" plus the key
            // and zeroed purchase counters when the player has none.
            JsonObject item = player["playerItems"].AsArray().OfType<JsonObject>().FirstOrDefault(i => (string)i["itemKey"] == itemKey);
            if (item == null)
                player["playerItems"].AsArray().Add(new JsonObject { ["id"] = "i" + itemKey, ["itemKey"] = itemKey, ["count"] = count,
                    ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = 0 });
            else
                item["count"] = count;
        }

        static int ServerItem(string itemKey)
        {
            // First throws when the player has no such item, which fails the test instead of
            // reading a count.
            return (int)ServerPlayer()["playerItems"].AsArray().First(i => (string)i["itemKey"] == itemKey)["count"];
        }

        static JsonObject ServerFighter(string fighterKey)
        {
            // Null when no fighter has the key, which the fuse test uses to prove the fused
            // fighter is gone.
            return ServerPlayer()["playerFighters"].AsArray().OfType<JsonObject>().FirstOrDefault(f => (string)f["fighterKey"] == fighterKey);
        }

        /// <summary>Taps the fighter cell (FighterButton) under root that shows the fighter's name.</summary>
        static void ClickCell(string root, string fighterKey)
        {
            string name = Text("name_" + fighterKey);
            // Waits until a cell shows the name; when several cells share it, Last picks the final
            // one, and the label's parent must hold the Button.
            Assert.True(Instance.WaitUntil(() => Host.Find(root).GetComponentsInChildren<Text>().Any(t => t.name == "txt_fighter_name" && t.text == name)), "no cell of " + name);
            Text text = Host.Find(root).GetComponentsInChildren<Text>().Last(t => t.name == "txt_fighter_name" && t.text == name);
            text.transform.parent.GetComponent<Button>().onClick.Invoke();
            // One frame lets the game handle the click before the caller goes on.
            Instance.Frame();
        }

        /// <summary>From the home screen to the details of the fighter, and on with one of its buttons.</summary>
        static void OpenFromDetails(string button, string screen)
        {
            Do("click home/btn_fighters");
            // Always opens fighter 13001, the first fighter that Arrange leaves in place.
            ClickCell("fighter_list", "13001");
            WaitFor("fighter_info/" + button);
            Do("click fighter_info/" + button);
            WaitFor(screen);
        }

        static void WaitForPrompt(string root, string text)
        {
            // Each screen has its own prompt under its root, so the root is part of the path.
            Assert.True(Instance.WaitUntil(() => TextOf(root + "/prompt/txt_prompt") == text), "no prompt: " + text);
        }

        [Fact]
        public void ListOpensAFightersDetails()
        {
            Arrange(p => { });
            Do("click home/btn_fighters");
            ClickCell("fighter_list", "13001");
            WaitFor("fighter_info/btn_advance");
            Fighter fighter = First();
            Assert.Equal(Text("name_13001"), TextOf("fighter_info/txt_name"));
            Assert.Equal(fighter.Attack.ToString(), TextOf("fighter_info/txt_attack"));
            Assert.Equal(Text("trait_attack_range_1") + "\n" + string.Format(Text("trait_dizzy"), 30, 1), TextOf("fighter_info/txt_traits"));
            // Until advance 2, the ability is listed grey.
            Assert.Equal("<color=#808080>" + string.Format(Text("ability_at_advance"), 2, "HP +100, Gun attack +20") + "</color>", TextOf("fighter_info/txt_abilities"));
            // An owned fighter's details have no combine button, unlike a material's.
            Assert.False(Has("fighter_info/btn_combine"));
            Do("click fighter_info/btn_back");
            Assert.True(Instance.WaitUntil(() => !Has("fighter_info/btn_back")), "the details stayed");
        }

        [Fact]
        public void ExpItemLevelsAFighterUp()
        {
            // Gives three of item 210032; the level-up below spends one.
            Arrange(p => SetItem(p, "210032", 3));
            OpenFromDetails("btn_level_up", "fighter_level_up/btn_level_up");
            int oldHp = First().Hp;
            Do("click fighter_level_up/btn_level_up");

            // 500 exp: levels 1 and 2 need 100 each, level 3 needs 200; 100 stay.
            Assert.True(Instance.WaitUntil(() => TextOf("fighter_level_up/txt_level_new") == "4"), "the level did not go up");
            JsonObject fighter = ServerFighter("13001");
            Assert.Equal(4, (int)fighter["level"]);
            Assert.Equal(100L, (long)fighter["expInCurrentLevel"]);
            // One item was used, so 3 become 2.
            Assert.Equal(2, ServerItem("210032"));
            int attack, defence, hp, energy;
            // The expected hp comes from the game's own attribute helper at level 4 with 0 as its
            // third argument, and the screen's gain must equal the difference from the hp before.
            Fighter.ComputeFighterBaseAttributes(First(), 4, 0, out attack, out defence, out hp, out energy);
            Assert.Equal(hp, (int)fighter["hp"]);
            Assert.Equal("+" + (hp - oldHp), TextOf("fighter_level_up/txt_hp_add"));
        }

        /// <summary>Of two fighters of one type, the screen stays on the one levelled.</summary>
        [Fact]
        public void LevelUpOfTheSecondOfOneTypeShowsThatFighter()
        {
            // Adds a second 13001 with id second13001, outside the lineup, at level 2 with 100
            // exp, and a single item to level it.
            Arrange(p =>
            {
                SetItem(p, "210032", 1);
                JsonObject second = (JsonObject)p["playerFighters"][0].DeepClone();
                second["id"] = "second13001";
                second["lineupSlotId"] = "";
                second["level"] = 2;
                second["exp"] = 100L;
                p["playerFighters"].AsArray().Add(second);
            });
            Do("click home/btn_fighters");
            // Both fighters show the same name, so the second is found by its level label
            // (level_sign plus 2); the Func queries again on each call because the list redraws.
            Func<Text> cell = () => Host.Find("fighter_list").GetComponentsInChildren<Text>().FirstOrDefault(t => t.name == "txt_level" && t.text == Text("level_sign") + 2);
            Assert.True(Instance.WaitUntil(() => cell() != null), "no cell of the second fighter");
            cell().transform.parent.GetComponent<Button>().onClick.Invoke();
            WaitFor("fighter_info/btn_level_up");
            Do("click fighter_info/btn_level_up");
            WaitFor("fighter_level_up/btn_level_up");
            Do("click fighter_level_up/btn_level_up");
            // Index 1 is the second fighter because Arrange appended it after the first.
            Assert.True(Instance.WaitUntil(() => (int)ServerPlayer()["playerFighters"][1]["level"] > 2), "the second fighter did not level up");
            Assert.True(Instance.WaitUntil(() => TextOf("fighter_level_up/txt_level_new") == ServerPlayer()["playerFighters"][1]["level"].ToString()), "the screen shows another fighter");
            // The old level still reads 2, the second fighter's, so the screen did not switch to
            // the first fighter at level 1.
            Assert.Equal("2", TextOf("fighter_level_up/txt_level"));
        }

        /// <summary>Past the player's level a level-up is refused; exp beyond it is lost, after a
        /// warning.</summary>
        [Fact]
        public void LevelUpStopsAtThePlayersLevelAndWarnsOfLostExp()
        {
            Arrange(p =>
            {
                // With the player at level 3 and the fighter at 2, the fighter can rise only one
                // level.
                p["playerInfo"]["level"] = 3;
                p["playerFighters"][0]["level"] = 2;
                SetItem(p, "210032", 3);
            });
            OpenFromDetails("btn_level_up", "fighter_level_up/btn_level_up_10");
            // Asking for ten levels is refused outright with the exceed-limit prompt.
            Do("click fighter_level_up/btn_level_up_10");
            WaitForPrompt("fighter_level_up", Text("error_fighter_level_exceed_limit"));

            // One item (500) for level 2 (100); up to level 3 (200) only 299 fit.
            Do("click fighter_level_up/btn_level_up");
            WaitFor("message_box_two_button/btn_cancel");
            // 500 exp less the 299 that fit leaves 201 lost, the number the warning must name.
            Assert.Equal(string.Format(Text("fighter_exp_overflow_confirm"), 201), TextOf("message_box_two_button/txt_content"));
            Do("click message_box_two_button/btn_cancel");
            // Cancelling the warning uses no item.
            Assert.Equal(3, ServerItem("210032"));

            Do("click fighter_level_up/btn_level_up");
            WaitFor("message_box_two_button/btn_confirm");
            Do("click message_box_two_button/btn_confirm");
            Assert.True(Instance.WaitUntil(() => ServerItem("210032") == 2 && First().Level == 3), "the level-up did not go through");
            // The 299 that fit go 100 to reach level 3 and 199 into level 3, one short of its 200,
            // so 500 = 100 + 199 + 201 lost.
            Assert.Equal(199L, (long)ServerFighter("13001")["expInCurrentLevel"]);
        }

        [Fact]
        public void FuseTurnsAFighterIntoExpAndMaterials()
        {
            Arrange(p =>
            {
                // The fighter to fuse is a 12001 with id f_fuse, outside the lineup, with no
                // innate missile, 250 exp and two refits.
                JsonObject other = (JsonObject)p["playerFighters"][0].DeepClone();
                other["id"] = "f_fuse";
                other["fighterKey"] = "12001";
                other["lineupSlotId"] = "";
                other["innateMissileId"] = "";
                other["exp"] = 250L;
                other["refitTime"] = 2;
                p["playerFighters"].AsArray().Add(other);
                SetItem(p, "210013", 1);
                SetItem(p, "210014", 1);
                // Item 210012 starts at zero, so the 5 found after the fuse all come from it.
                SetItem(p, "210012", 0);
            });
            OpenFromDetails("btn_fuse", "pan_btn_choose_fuse/btn_choose_fused_fighter");
            Do("click pan_btn_choose_fuse/btn_choose_fused_fighter");
            WaitFor("fuse_list/btn_back");
            ClickCell("fuse_list", "12001");
            Assert.True(Instance.WaitUntil(() => Has("pan_fuse_info/pan_fuse_get")), "the fused fighter was not chosen");
            // Two refits at 5 metal, by the spar's %: the advanced one first, then the normal one.
            Assert.Equal("X 10", TextOf("pan_fuse_info/txt_refit_metal_count"));
            Do("click fighter_fuse/btn_fuse_spar");
            WaitFor("fuse_choose_spar/btn_normal_spar");
            Do("click fuse_choose_spar/btn_normal_spar");
            // After the normal spar is chosen, the shown metal count drops from 10 to 5.
            Assert.Equal("X 5", TextOf("pan_fuse_info/txt_refit_metal_count"));
            Do("click fighter_fuse/btn_fuse");

            WaitFor("fuse_complete/btn_confirm");
            // The fused fighter is gone from both the server and the client.
            Assert.Null(ServerFighter("12001"));
            Assert.Null(GameData.Instance.MyPlayerData.mPlayerFighters.GetFighterByObjId("f_fuse"));
            Assert.Equal(3, (int)ServerFighter("13001")["level"]);
            Assert.Equal(Text("level_sign") + 3, TextOf("fuse_complete/txt_level"));
            Assert.Equal(5, ServerItem("210012"));
            Assert.Equal(0, ServerItem("210014"));
            Assert.Equal(1, ServerItem("210013"));
            // The material list was empty after Arrange, so this first entry and its count of 2
            // come from the fuse.
            Assert.Equal(2, (int)ServerPlayer()["playerFighterMaterials"][0]["count"]);
            Do("click fuse_complete/btn_confirm");
        }

        [Fact]
        public void RefitPreviewIsKeptOnConfirm()
        {
            Arrange(p =>
            {
                // Ten potential points and five of item 210012, all of which one refit spends.
                p["playerFighters"][0]["potentialCount"] = 10;
                SetItem(p, "210012", 5);
            });
            OpenFromDetails("btn_refit", "fighter_refit/btn_refit");
            Do("click fighter_refit/btn_refit");
            WaitFor("fighter_refit/btn_confirm");
            JsonObject fighter = ServerFighter("13001");
            int[] preview = new[] { "previewAttack", "previewDefence", "previewHp", "previewEnergy" }.Select(k => (int)fighter[k]).ToArray();
            Assert.Equal(0, ServerItem("210012"));

            // Confirming makes the preview values the fighter's stats.
            Do("click fighter_refit/btn_confirm");
            WaitFor("fighter_refit/btn_refit");
            fighter = ServerFighter("13001");
            Assert.Equal(preview, new[] { "attack", "defence", "hp", "energy" }.Select(k => (int)fighter[k]).ToArray());
            Assert.Equal(preview[2].ToString(), TextOf("fighter_refit/txt_hp"));
            // Potential left plus the four refit fields still add up to the starting 10, so a
            // refit moves points and creates none.
            Assert.Equal(10, (int)fighter["potentialCount"] + (int)fighter["refitAttack"] + (int)fighter["refitDefence"] + (int)fighter["refitHp"] + (int)fighter["refitEnergy"]);
        }

        [Fact]
        public void AutoRefitRunsUntilARuleIsMet()
        {
            Arrange(p =>
            {
                p["playerFighters"][0]["potentialCount"] = 50;
                SetItem(p, "210012", 100);
            });
            OpenFromDetails("btn_refit", "fighter_refit/btn_auto_refit");
            Do("click fighter_refit/btn_auto_refit");
            WaitFor("fighter_auto_refit/btn_start");
            Do("click fighter_auto_refit/btn_start");
            // Starting with no rule chosen shows an error box, and CloseMessageBox returns its
            // text.
            Assert.Equal(Text("error_choose_refit_rule"), CloseMessageBox());

            // Turns on all twelve rules, each pairing one stat with another.
            foreach (string rule in new[] { "attack_defence", "attack_hp", "attack_energy", "defence_attack", "defence_hp", "defence_energy",
                "hp_attack", "hp_defence", "hp_energy", "energy_hp", "energy_defence", "energy_attack" })
                Do("click fighter_auto_refit/toggle_" + rule);
            Do("click fighter_auto_refit/btn_max");
            // The maximum is 20 because 100 items at 5 per refit allow 20 refits.
            Assert.Equal("20", TextOf("fighter_auto_refit/txt_refit_num"));
            Do("click fighter_auto_refit/btn_start");

            WaitFor("fighter_auto_refiting/btn_confirm", 30);
            Assert.Equal(Text("auto_refit_rule_met"), TextOf("fighter_auto_refiting/txt_result"));
            // The refits done are counted from the items spent, so 35 items left gives (100 - 35)
            // / 5 = 13.
            int done = (100 - ServerItem("210012")) / 5;
            Assert.Equal(string.Format(Text("auto_refit_progress"), done, 20), TextOf("fighter_auto_refiting/txt_progress"));
            Fighter fighter = First();
            int[] diffs = { fighter.PreviewAttack - fighter.BasicAttack, fighter.PreviewDefence - fighter.BasicDefence, fighter.PreviewHp - fighter.BasicHp, fighter.PreviewEnergy - fighter.BasicEnergy };
            // A kept refit meets a rule when some stat rose and at most one stat fell below its
            // basic value.
            Assert.True(diffs.Any(d => d > 0) && diffs.Count(d => d < 0) <= 1, "the kept refit meets no rule");

            Do("click fighter_auto_refiting/btn_confirm");
            WaitFor("fighter_refit/btn_refit");
            // After confirming, the server's refit fields hold exactly the preview-minus-basic
            // differences of the kept refit.
            Assert.Equal(diffs, new[] { "refitAttack", "refitDefence", "refitHp", "refitEnergy" }.Select(k => (int)ServerFighter("13001")[k]).ToArray());
        }

        [Fact]
        public void AdvanceTakesMaterialsAndCash()
        {
            Arrange(p =>
            {
                // Cash 5000, fighter level 2 and 20 of material 113001 cover one advance.
                p["playerInfo"]["cash"] = 5000;
                p["playerFighters"][0]["level"] = 2;
                p["playerFighterMaterials"] = new JsonArray(new JsonObject { ["id"] = "fm1", ["fighterMaterialKey"] = "113001", ["count"] = 20 });
            });
            OpenFromDetails("btn_advance", "fighter_advance/btn_advance");
            int hp = First().Hp;
            // The hp gain is read before advancing, because the screen changes afterwards.
            string hpAdd = TextOf("fighter_advance/txt_hp_add");
            Do("click fighter_advance/btn_advance");

            Assert.True(Instance.WaitUntil(() => TextOf("fighter_advance/txt_advance_time") == "1"), "the advance did not show");
            JsonObject player = ServerPlayer();
            Assert.Equal(1, (int)player["playerFighters"][0]["advanceTime"]);
            // One advance takes 15 materials (20 to 5) and 300 cash (5000 to 4700).
            Assert.Equal(5, (int)player["playerFighterMaterials"][0]["count"]);
            Assert.Equal(4700, (int)player["playerInfo"]["cash"]);
            // The gain shown before the advance matches the hp the server actually added.
            Assert.Equal("+" + ((int)player["playerFighters"][0]["hp"] - hp), hpAdd);
        }

        [Fact]
        public void MaterialsCombineIntoAFighter()
        {
            Arrange(p => p["playerFighterMaterials"] = new JsonArray(new JsonObject { ["id"] = "fm2", ["fighterMaterialKey"] = "114001", ["count"] = 5 }));
            Do("click home/btn_fighters");
            WaitFor("fighter_list/toggle_material");
            // Materials are listed under their own tab, so the material's cell only appears after
            // this toggle.
            Do("click fighter_list/toggle_material");
            ClickCell("fighter_list", "14001");
            WaitFor("fighter_info/btn_combine");
            Do("click fighter_info/btn_combine");

            Assert.True(Instance.WaitUntil(() => GameData.Instance.MyPlayerData.mPlayerFighters.GetFighterByTypeKey("14001") != null), "no fighter was made");
            JsonObject fighter = ServerFighter("14001");
            Assert.Equal(1, (int)fighter["level"]);
            Assert.Equal(800, (int)fighter["hp"]);
            // Combining used four of the five materials, and the new fighter is also added to the
            // gallery and given an innate missile in the client's data.
            Assert.Equal(1, (int)ServerPlayer()["playerFighterMaterials"][0]["count"]);
            Assert.Contains("14001", GameData.Instance.MyPlayerData.mPlayerGallery.FighterKeys);
            Assert.NotNull(GameData.Instance.MyPlayerData.mPlayerMissiles.GetMissileByObjectId((string)fighter["innateMissileId"]));
            // Back on the fighter tab, the new fighter opens as an owned fighter, with a level-up
            // button.
            Do("click fighter_list/toggle_fighter");
            ClickCell("fighter_list", "14001");
            WaitFor("fighter_info/btn_level_up");
        }

        [Fact]
        public void GalleryTellsWhereAFighterComesFrom()
        {
            Arrange(p => { });
            Do("click home/btn_gallery");
            WaitFor("fighter_gallery_list/btn_back");
            ClickCell("fighter_gallery_list", "12001");
            WaitFor("fighter_info/btn_how_to_get");
            Do("click fighter_info/btn_how_to_get");
            // 12001 drops in no level, so the how-to-get button only prompts.
            WaitForPrompt("fighter_info", Text("can_not_drop_this_in_level"));
            Do("click fighter_info/btn_back");

            // 13001's material drops in the third level of chapter 1.
            Do("click fighter_gallery_list/toggle_usa");
            ClickCell("fighter_gallery_list", "13001");
            WaitFor("fighter_info/btn_how_to_get");
            Do("click fighter_info/btn_how_to_get");
            WaitFor("how_to_get_cell/txt_level_name");
            Assert.Equal(string.Format(Text("how_to_get_level"), 1, 3), TextOf("how_to_get_cell/txt_level_name"));
            Do("click how_to_get_cell/btn_go");
            // Going to a level that is not yet open prompts level_unlocked instead of starting it.
            WaitForPrompt("gallery_how_to_get", Text("level_unlocked"));
        }

        /// <summary>Level growth, refit, advance growth and the abilities advances unlock.</summary>
        [Fact]
        public void FighterStatsFollowLevelRefitAdvanceAndAbilities()
        {
            Arrange(p => { });
            Fighter fighter = Fighter.MakeDummyFighter("13001");
            fighter.RefitAttack = 5;
            int attack, defence, hp, energy;
            // For the dummy 13001 with refit attack 5, the 84 attack term halves to 42 when the
            // third argument falls from 2 to 1, and the +20 attack and +100 hp of the advance-2
            // ability drop out.
            Fighter.ComputeFighterBaseAttributes(fighter, 3, 2, out attack, out defence, out hp, out energy);
            Assert.Equal(new[] { 140 + 7 + 5 + 84 + 20, 60 + 3 + 38, 700 + 32 + 384 + 100, 120 + 6 + 72 }, new[] { attack, defence, hp, energy });
            Fighter.ComputeFighterBaseAttributes(fighter, 3, 1, out attack, out defence, out hp, out energy);
            Assert.Equal(140 + 7 + 5 + 42, attack);
            // Level 3 needs 200 exp, the same figure the exp traces above rely on.
            Assert.Equal(200, fighter.GetLevelUpNeedExp(3));
        }

        /// <summary>The advance screen stops what the server would refuse; the server refuses it
        /// too when asked straight.</summary>
        [Fact]
        public void AdvanceIsRefusedWithoutLevelCashOrMaterials()
        {
            // Fifteen of material 113001, at fighter level 1.
            JsonObject player = Arrange(p => p["playerFighterMaterials"] = new JsonArray(new JsonObject { ["id"] = "fm3", ["fighterMaterialKey"] = "113001", ["count"] = 15 }));
            OpenFromDetails("btn_advance", "fighter_advance/btn_advance");
            Do("click fighter_advance/btn_advance");
            // The screen refuses the advance because the fighter is below level 2.
            WaitForPrompt("fighter_advance", string.Format(Text("advance_need_level_tip"), 2));

            int error = 0;
            // Calls the server straight, past the screen; success sets -1 and failure stores the
            // code, so the wait ends on either.
            HttpClient.advanceFighter(First().Id, data => error = -1, code => error = code);
            Assert.True(Instance.WaitUntil(() => error != 0));
            Assert.Equal(2026, error);
            // player is the live server record, so lowering cash here takes effect without another
            // Arrange, and the test then expects code 2010 instead of 2026.
            player["playerInfo"]["cash"] = 100;
            error = 0;
            HttpClient.advanceFighter(First().Id, data => error = -1, code => error = code);
            Assert.True(Instance.WaitUntil(() => error != 0));
            Assert.Equal(2010, error);
            // Neither refused request changed the advance count or the materials on the server.
            Assert.Equal(0, (int)ServerFighter("13001")["advanceTime"]);
            Assert.Equal(15, (int)player["playerFighterMaterials"][0]["count"]);
        }
    }
}
