/*
 * UI-driven tests for the challenge list's loot modes and exp instances: fragment looting and
 * combining, oil field occupation, reports and oil selling, the cash boss, and the fighter and
 * missile exp instances. Each test sets up state by editing the server's JSON player record
 * directly, makes the client re-read it, drives screens by clicking named objects, then checks
 * both the client's PlayerData and the server record. AtLevel wraps most bodies, so the level is
 * set before the body and restored afterwards. DayCounts fixes the day's fight counters before a
 * test, and a second account, created once and kept in static fields, serves as the opponent in
 * the player-versus-player tests.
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
    /// <summary>The challenge list's loot modes and exp instances: fragment raids, oil
    /// fields, the cash boss and the two exp instances.</summary>
    public class LootTests
    {
        /// <summary>
        /// Reads the logged-in account's UIDString at each call, so after OtherPlayerHome the same
        /// helper edits the second player's server record instead of the first's.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>
        /// The client's copy of the logged-in player; the server-side edits below only show up here
        /// after the client reloads.
        /// </summary>
        static PlayerData Me { get { return GameData.Instance.MyPlayerData; } }

        /// <summary>
        /// Account name of the second player, kept so later logins can type it; it stays null until
        /// OtherPlayer first runs.
        /// </summary>
        static string s_otherAccount;
        /// <summary>
        /// Set together with s_otherAccount; its null value is the signal that the second player
        /// still has to be created.
        /// </summary>
        static string s_otherPlayerId;

        /// <summary>A second player (its own account, through the tutorial), made once.</summary>
        static JsonObject OtherPlayer()
        {
            // The account is made at most once per test run; every later call, from any test in
            // the class, reuses it and only looks up its server record.
            if (s_otherPlayerId == null)
            {
                Home();
                Restart();
                s_otherAccount = Register();
                Do("click startPage/btn_enter");
                // Prefixing a five-character random hex string keeps the nickname unique across
                // runs.
                Tutorial("O" + Guid.NewGuid().ToString("N").Substring(0, 5), 0, false);
                // The id is read from the client while still logged in as the new player, so it is
                // that player's own id.
                s_otherPlayerId = Me.mPlayerInfo.id;
            }
            // The server lookup is keyed by the id without its first character, unlike
            // ServerPlayer, which uses the account's UIDString.
            return StandIn.Game.PlayerByUid(s_otherPlayerId.Substring(1));
        }

        /// <summary>The second player's home screen, logged in as it.</summary>
        static void OtherPlayerHome()
        {
            // Makes sure the account exists before the login screen is driven with its name and
            // the password "secret".
            OtherPlayer();
            Restart();
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_login");
            Do("type loginPage/input_name " + s_otherAccount);
            Do("type loginPage/input_password secret");
            Do("click loginPage/btn_login");
            CloseMessageBox();
            Click("startPage/btn_enter");
            // The login takes the client through the start page, so the test waits up to 30 for
            // HomeScene before moving on.
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is HomeScene, 30), "the second player did not enter");
            // Returns to HomeScene explicitly and pauses briefly before the first click on the
            // home screen.
            SceneManager.Instance.BackToScene("HomeScene");
            Instance.Wait(0.2f);
        }

        /// <summary>The challenge list at the given level (set on the server and read back by a
        /// resume, as after a level-up); the level is put back after.</summary>
        static void AtLevel(int level, Action body, bool otherPlayer = false)
        {
            // Which account is logged in decides whose record SetLevel writes, because
            // ServerPlayer follows the current login.
            if (otherPlayer) OtherPlayerHome();
            else Home();
            // Captured before the change so the finally block can write the original level back.
            int before = Me.mPlayerInfo.level;
            SetLevel(level);
            // The finally restores the level even when an assertion in body throws, so a failing
            // test does not leave the account at, say, level 10 for the tests after it.
            try
            {
                Do("click home/btn_challenge");
                // Waiting for the fragment button confirms the challenge list has opened before
                // body starts clicking.
                WaitFor("challenge_home/btn_loot_fragment");
                body();
            }
            finally
            {
                SetLevel(before);
            }
        }

        /// <summary>
        /// Writes the level into the server record, then a pause and resume make the client fetch
        /// it again; the assertion fails if the client never reports the new value.
        /// </summary>
        static void SetLevel(int level)
        {
            ServerPlayer()["playerInfo"]["level"] = level;
            Do("pause");
            Do("resume");
            Assert.True(Instance.WaitUntil(() => Me.mPlayerInfo.level == level), "the level was not read back");
        }

        /// <summary>
        /// Waits for the object to exist before clicking it, for screens that open asynchronously.
        /// </summary>
        static void Click(string name)
        {
            WaitFor(name);
            Do("click " + name);
        }

        /// <summary>
        /// Compares the whole prompt text under the given scene, so the expected text must already
        /// be formatted exactly as shown.
        /// </summary>
        static void WaitForPrompt(string scene, string text)
        {
            Assert.True(Instance.WaitUntil(() => TextOf(scene + "/prompt/txt_prompt") == text), "no prompt: " + text);
        }

        /// <summary>Clicks the button `button` beside the text `text` shows under `under`.</summary>
        static void ClickBeside(string under, string text, string button, string textName = null)
        {
            // The lambda assigns label on every poll; once WaitUntil succeeds it holds the match
            // that was found.
            Text label = null;
            // When several texts match, LastOrDefault picks the last in hierarchy order; textName
            // narrows the match to labels with that object name.
            Assert.True(Instance.WaitUntil(() => (label = Host.Find(under)?.GetComponentsInChildren<Text>()
                .LastOrDefault(t => t.text == text && (textName == null || t.name == textName))) != null), "no " + text + " under " + under);
            // The label's parent is taken as the row; if the row itself is named button it is
            // clicked, otherwise its child of that name, and its onClick is invoked directly
            // instead of sending a pointer event.
            GameObject cell = label.transform.parent.gameObject;
            (cell.name == button ? cell : Scene.FindChildObject(cell, button)).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>Waits for a fight to start and for the screen after it.</summary>
        static void FightPlaysThen(string name)
        {
            // Only checks that a BattleScene starts; the screen shown after the fight is then
            // given a longer wait of 120.
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is BattleScene), "no fight");
            WaitFor(name, 120);
        }

        /// <summary>
        /// Replaces the first entry of typeId in the server's fragmentSelfList; num 0 only removes
        /// it, e.g. SetFragment(p, "125210", 1) leaves one entry {id "t125210" plus four hex chars,
        /// typeId "125210", num 1}.
        /// </summary>
        static void SetFragment(JsonObject player, string typeId, int num)
        {
            JsonArray list = player["fragmentSelfList"].AsArray();
            JsonNode fragment = list.FirstOrDefault(f => (string)f["typeId"] == typeId);
            // Removing first keeps the list to a single entry for the type, whether it already had
            // one or not.
            if (fragment != null) list.Remove(fragment);
            if (num > 0) list.Add(new JsonObject { ["id"] = "t" + typeId + Guid.NewGuid().ToString("N").Substring(0, 4), ["typeId"] = typeId, ["num"] = num });
        }

        /// <summary>
        /// Searches the client's missile fragments, then its engine fragments, and returns the
        /// first match's Num, or 0 when the player holds none of that type.
        /// </summary>
        static int FragmentNum(string typeId)
        {
            foreach (var list in Me.mPlayerFragments.MissileFragments.Values.Concat(Me.mPlayerFragments.EngineFragments.Values))
                foreach (Fragment f in list)
                    if (f.TypeId == typeId) return f.Num;
            return 0;
        }

        [Fact]
        public void EachModeIsRefusedBelowItsUnlockLevel()
        {
            // Level 1 is below every mode's unlock level, so each button should answer with a
            // prompt and stay on the list.
            AtLevel(1, () =>
            {
                foreach (string mode in new[] { "btn_loot_fragment loot_fragment 2", "btn_loot_oil_field loot_oil_field 3", "btn_loot_cash cash_boss 2",
                    "btn_fighter_instance fighter_exp_instance 2", "btn_missile_instance missile_exp_instance 2" })
                {
                    // Each entry is "button textKeyPrefix level"; for "btn_loot_oil_field
                    // loot_oil_field 3" the expected prompt is
                    // Text("loot_oil_field_unlock_at_level") formatted with "3".
                    string[] m = mode.Split(' ');
                    Do("click challenge_home/" + m[0]);
                    WaitForPrompt("challenge_home", string.Format(Text(m[1] + "_unlock_at_level"), m[2]));
                    // The scene type check shows the click opened no mode page.
                    Assert.IsType<ChallengeHomeScene>(SceneManager.Instance.CurrentScene);
                }
            });
        }

        [Fact]
        public void LootingAnotherPlayerTakesItsFragment()
        {
            // The opponent's fragment is set on its server record, which OtherPlayer reaches by
            // uid whichever account is logged in.
            JsonObject other = OtherPlayer();
            SetFragment(other, "125210", 1);
            AtLevel(2, () =>
            {
                // Clears this player's copy so the count after the win is exactly the looted one.
                SetFragment(ServerPlayer(), "125210", 0);
                Do("click challenge_home/btn_loot_fragment");
                ClickBeside("loot_fragment_homepage", string.Format(Text("fragment_part"), 2), "btn_loot", "txt_part");
                ClickBeside("loot_fragment_enemy_list", (string)other["playerInfo"]["nickName"], "btn_loot");
                FightPlaysThen("loot_fragment_win/btn_continue");
                // Only the part of the description before its first '<' is compared, since the
                // shown name begins with that plain text.
                Assert.StartsWith(Text("loot_fragment_desc").Split('<')[0], TextOf("loot_fragment_win/txt_fragment_name"));
                Assert.Equal(1, FragmentNum("125210"));
                // The opponent's server list must no longer have the fragment, so the loot moved
                // it rather than creating a copy.
                Assert.DoesNotContain(other["fragmentSelfList"].AsArray(), f => (string)f["typeId"] == "125210");
                Do("click loot_fragment_win/btn_continue");
            });
        }

        /// <summary>The win gives the fragment, and exp to each lineup fighter for the enemy's
        /// level (10 for each of the NPC's 10); getLastBattleInfo (no screen calls it) answers
        /// that fight.</summary>
        [Fact]
        public void LootingAnNpcGivesTheFragmentAndFighterExp()
        {
            AtLevel(10, () =>
            {
                SetFragment(ServerPlayer(), "125110", 0);
                // Fighters with an empty LineupSlotId are left out; only lineup fighters are
                // expected to gain exp.
                Fighter[] lineup = Me.mPlayerFighters.Fighters.Where(f => f.LineupSlotId != "").ToArray();
                long exp = lineup.Sum(f => f.Exp);
                Do("click challenge_home/btn_loot_fragment");
                ClickBeside("loot_fragment_homepage", string.Format(Text("fragment_part"), 1), "btn_loot", "txt_part");
                ClickBeside("loot_fragment_enemy_list", Text("npc_name_1"), "btn_loot");
                FightPlaysThen("loot_fragment_win/btn_continue");
                Assert.Equal(1, FragmentNum("125110"));
                Assert.Contains(Host.Find("loot_fragment_win").GetComponentsInChildren<Text>(), t => t.name == "txt_exp" && t.text == "+100");
                // Each fighter is looked up again by id so the sum reads the client's current
                // data; with 4 lineup fighters the total must rise by 400.
                Assert.Equal(exp + 100 * lineup.Length, lineup.Sum(f => Me.mPlayerFighters.GetFighterByObjId(f.Id).Exp));
                LitJson.JsonData last = null;
                // The callback stores the reply, and the wait below polls until it has arrived.
                HttpClient.GetLastBattleInfo(data => last = data);
                Assert.True(Instance.WaitUntil(() => last != null), "no last fight");
                Assert.Equal(100, (int)last["result"]["fighterExp"]);
                Do("click loot_fragment_win/btn_continue");
                Do("click loot_fragment_enemy_list/btn_back");
                // Compares the scene's type name as a string.
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene.GetType().Name == "LootFragmentBaseScene"), "not back on the fragment page");
            });
        }

        [Fact]
        public void AFullSetCombinesIntoItsMissile()
        {
            AtLevel(2, () =>
            {
                // Gives one each of the three parts; the combine result is expected to be missile
                // key 25010.
                foreach (string part in new[] { "125110", "125210", "125310" }) SetFragment(ServerPlayer(), part, 1);
                int missiles = Me.mPlayerMissiles.Missiles.Count(m => m.MissileKey == "25010");
                Do("click challenge_home/btn_loot_fragment");
                Click("loot_fragment_base/btn_combine");
                WaitFor("loot_fragment_combine_success/btn_confirm");
                Assert.Equal(Text("name_25010"), TextOf("loot_fragment_combine_success/txt_name"));
                Assert.Equal(missiles + 1, Me.mPlayerMissiles.Missiles.Count(m => m.MissileKey == "25010"));
                Assert.Equal(0, FragmentNum("125210"));
                // On the server no fragment with a "125" prefix remains, so the combine used up
                // all three parts.
                Assert.DoesNotContain(ServerPlayer()["fragmentSelfList"].AsArray(), f => ((string)f["typeId"]).StartsWith("125"));
                Do("click loot_fragment_combine_success/btn_confirm");

                // Without the full set there is nothing to combine.
                Click("loot_fragment_base/btn_combine");
                // The parts are gone after the first combine, so pressing combine again only
                // raises the prompt.
                WaitForPrompt("loot_fragment_base", Text("no_enough_fragment"));
            });
        }

        /// <summary>A free field's information offers to occupy it; the holder extends the hold
        /// (for the first extension's price) and gives it up.</summary>
        [Fact]
        public void OccupyAnOilFieldThenExtendAndGiveItUp()
        {
            AtLevel(3, () =>
            {
                Do("click challenge_home/btn_loot_oil_field");
                // Picks the field by its numbered name label; the occupation is then checked on
                // type key "2".
                ClickBeside("loot_oil_field_home_page", string.Format(Text("oil_filed_name1"), 2), "loot_oil_field_button", "txt_oil_field_name");
                Click("loot_oil_field_information/btn_occupy");
                Assert.True(Instance.WaitUntil(() => Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("2").PlayerId == Me.mPlayerInfo.id), "not occupied");
                // A new hold is shown with just under two hours left, which the "1:59:" prefix
                // checks.
                Assert.True(Instance.WaitUntil(() => TextOf("loot_oil_field_home_page/txt_my_oil_field_time").StartsWith("1:59:")), "no time left shown");

                // The same OilFieldInfo object is read after the extension, and the checks below
                // expect its fields to have changed in place.
                OilFieldInfo field = Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("2");
                DateTime end = field.EndTime;
                int coins = Me.mPlayerInfo.coins;
                // The own field is found by the player's nickname in its name column.
                ClickBeside("loot_oil_field_home_page", Me.mPlayerInfo.nickName, "loot_oil_field_button", "txt_player_name");
                Click("loot_oil_field_information/btn_extend");
                Click("message_box_two_button/btn_confirm");
                Assert.True(Instance.WaitUntil(() => field.BuyTimes == 1), "not extended");
                // The first extension adds two hours to the end time and costs 10 coins.
                Assert.Equal(end.AddHours(2), field.EndTime);
                Assert.Equal(coins - 10, Me.mPlayerInfo.coins);

                Click("loot_oil_field_information/btn_cancel");
                // A PlayerId of "-1" is what the test waits for as the freed state.
                Assert.True(Instance.WaitUntil(() => field.PlayerId == "-1"), "the hold was not given up");
                Assert.True(Instance.WaitUntil(() => TextOf("loot_oil_field_home_page/txt_my_oil_field_time") == Text("no_oil_field_held")), "still shown as held");
            });
        }

        [Fact]
        public void QuickOccupyTakesAFreeFieldOfTheChosenSize()
        {
            AtLevel(3, () =>
            {
                Do("click challenge_home/btn_loot_oil_field");
                Click("loot_oil_field_home_page/btn_quick_occupy");
                Click("loot_oil_field_quick_occupy/btn_confirm");
                // Confirming before any size is chosen gives the please-select prompt and occupies
                // nothing.
                WaitForPrompt("loot_oil_field_quick_occupy", Text("please_select_oil_field_type"));
                ClickBeside("loot_oil_field_quick_occupy", Text("oil_filed_name_no_num2"), "loot_oil_field_button", "txt_oil_field_name");
                Do("click loot_oil_field_quick_occupy/btn_confirm");
                // The size chosen by the label oil_filed_name_no_num2 is checked as field type key
                // "3".
                Assert.True(Instance.WaitUntil(() => Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("3").PlayerId == Me.mPlayerInfo.id), "the large field was not occupied");

                // Given up again, for the other tests.
                ClickBeside("loot_oil_field_home_page", Me.mPlayerInfo.nickName, "loot_oil_field_button", "txt_player_name");
                // Freeing the field keeps later oil tests from finding it already held by this
                // player.
                Click("loot_oil_field_information/btn_cancel");
                Assert.True(Instance.WaitUntil(() => Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("3").PlayerId == "-1"), "not given up");
            });
        }

        /// <summary>The texts of the oil field's reports, from its page.</summary>
        static string[] Reports()
        {
            // Opens the report page, collects every text on it and closes it again, so the caller
            // is back on the home page.
            Click("loot_oil_field_home_page/btn_report");
            WaitFor("loot_oil_field_battle_progress/btn_confirm");
            string[] texts = Host.Find("loot_oil_field_battle_progress").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Do("click loot_oil_field_battle_progress/btn_confirm");
            return texts;
        }

        static string Report(string key, string name)
        {
            // Fills a report template with the field's size name, a player name, 0, 1 and the
            // field label, giving one report line as it appears on the page.
            return string.Format(Text(key), Text("oil_filed_name_no_num0"), name, 0, 1, Text("oil_field1"));
        }

        /// <summary>Another player's field is taken by beating its holder; the taker's report
        /// tells of its occupation, the holder's of the attack by the taker.</summary>
        [Fact]
        public void TakingAHeldFieldFightsItsHolder()
        {
            // me is assigned in the second phase and read in the third, after switching back to
            // the second player.
            string name = (string)OtherPlayer()["playerInfo"]["nickName"], me = null;
            AtLevel(3, () =>
            {
                Do("click challenge_home/btn_loot_oil_field");
                ClickBeside("loot_oil_field_home_page", string.Format(Text("oil_filed_name0"), 1), "loot_oil_field_button", "txt_oil_field_name");
                Click("loot_oil_field_information/btn_occupy");
                Assert.True(Instance.WaitUntil(() => Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("1").PlayerId == Me.mPlayerInfo.id), "not occupied");
            }, true);
            AtLevel(3, () =>
            {
                Do("click challenge_home/btn_loot_oil_field");
                ClickBeside("loot_oil_field_home_page", name, "loot_oil_field_button", "txt_player_name");
                Click("loot_oil_field_information/btn_occupy");
                // Pressing occupy on a held field starts a fight instead of taking it at once.
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is BattleScene), "no fight");
                WaitForPrompt("loot_oil_field_home_page", Text("occupy_oil_field_success"));
                Assert.Equal(Me.mPlayerInfo.id, Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("1").PlayerId);
                me = Me.mPlayerInfo.nickName;
                string[] reports = Reports();
                Assert.Contains(Report("oil_report_desc3", me), reports);
                // The taker's own reports must not contain the attack notice that belongs to the
                // holder.
                Assert.DoesNotContain(Report("oil_report_desc21", name), reports);

                ClickBeside("loot_oil_field_home_page", Me.mPlayerInfo.nickName, "loot_oil_field_button", "txt_player_name");
                Click("loot_oil_field_information/btn_cancel");
                // The field is freed again so later tests find field "1" unheld.
                Assert.True(Instance.WaitUntil(() => Me.mOilFieldInfos.GetOilFieldInfoByTypeKey("1").PlayerId == "-1"), "not given up");
            });
            AtLevel(3, () =>
            {
                Do("click challenge_home/btn_loot_oil_field");
                // Back as the former holder, its reports must tell of the attack by the taker.
                Assert.Contains(Report("oil_report_desc21", me), Reports());
            }, true);
        }

        /// <summary>The market shows the price now, buys all the oil at it and moves on at the next
        /// price time.</summary>
        [Fact]
        public void OilSellsAtThePriceNow()
        {
            AtLevel(3, () =>
            {
                // The oil amount is set on the server before the page opens, so the page shows it
                // on load.
                ServerPlayer()["oil"] = 300;
                Do("click challenge_home/btn_loot_oil_field");
                WaitFor("loot_oil_field_home_page/btn_report");
                Assert.True(Instance.WaitUntil(() => TextOf("loot_oil_field_home_page/txt_oil") == "300"), "the oil was not shown");
                Click("loot_oil_field_home_page/btn_oil_information");
                Assert.True(Instance.WaitUntil(() => !string.IsNullOrEmpty(TextOf("loot_oil_field_oil_information/txt_price"))), "no price");
                int price = int.Parse(TextOf("loot_oil_field_oil_information/txt_price"));
                long cash = Me.mPlayerInfo.cash;
                Do("click loot_oil_field_oil_information/btn_sell");
                Assert.True(Instance.WaitUntil(() => Me.mPlayerInfo.oil == 0), "the oil was not sold");
                // All 300 units sell at the shown price; at a price of 4, cash rises by 1200.
                Assert.Equal(cash + 300 * price, Me.mPlayerInfo.cash);
                Do("click loot_oil_field_oil_information/btn_sell");
                WaitForPrompt("loot_oil_field_oil_information", Text("no_oil_to_sell"));

                // At the next hour's price time (and its few seconds) the market moves on to it.
                const string history = "loot_oil_field_oil_information/txt_price_history";
                // The history is counted as space-separated prices, so one more price time adds
                // one entry.
                int shown = TextOf(history).Split(' ').Length;
                // TimeStamp is in milliseconds; dividing by 3600000 floors to the hour, so
                // 7,250,000 becomes 2, then (2 + 1) × 3600000 + 4000 = 10,804,000, four seconds
                // past the next hour.
                Britero.Core.Watch.Instance.Reinit((Britero.Core.Watch.Instance.TimeStamp / 3600000 + 1) * 3600000 + 4000);
                Assert.True(Instance.WaitUntil(() => TextOf(history).Split(' ').Length == shown + 1), "the price did not move on");
                // The newest history entry must equal the price now shown.
                Assert.Equal(TextOf(history).Split(' ').Last(), TextOf("loot_oil_field_oil_information/txt_price"));
            });
        }

        /// <summary>The day's counts of fights (PlayerActivity's) as the server keeps them, read
        /// by entering the game again.</summary>
        static void DayCounts(int cashUsed, int cashBought, int fighterUsed, int missileUsed, int missileBought)
        {
            // The counters are written while the client is at home and read back when the game is
            // entered again.
            Home();
            JsonNode activity = ServerPlayer()["activity"];
            activity["cashBossChallengedTimes"] = cashUsed;
            activity["cashBossBuyTimes"] = cashBought;
            activity["fighterExpInstanceChallengedTimes"] = fighterUsed;
            activity["missileExpInstanceChallengedTimes"] = missileUsed;
            activity["missileExpInstanceBuyTimes"] = missileBought;
            // The next reset is set an hour after now, so the written counts are the ones in force
            // when the game is entered.
            activity["nextResetTime"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeMilliseconds();
            EnterGame();
        }

        static void WaitForText(string name, string text)
        {
            Assert.True(Instance.WaitUntil(() => TextOf(name) == text), name + " is not " + text);
        }

        [Fact]
        public void CashBossFightPaysForItsDamage()
        {
            // With all counts at zero, each mode shows one fight left.
            DayCounts(0, 0, 0, 0, 0);
            AtLevel(2, () =>
            {
                long cash = Me.mPlayerInfo.cash;
                Do("click challenge_home/btn_loot_cash");
                WaitForText("loot_cash_home_page/txt_left_challenge_times", "1");
                Do("click loot_cash_home_page/btn_challenge");
                FightPlaysThen("loot_cash_win/btn_confirm");
                // The lineup's attack for the boss's 5 rounds; 500 damage or more pays 100.
                int damage = Me.mPlayerFighters.Fighters.Sum(f => f.LineupSlotId != "" ? (int)ServerFighterAttack(f.Id) : 0) * 5;
                Assert.Equal(damage.ToString(), TextOf("loot_cash_win/txt_damage"));
                Assert.Equal("100", TextOf("loot_cash_win/txt_cash"));
                Assert.Equal(cash + 100, Me.mPlayerInfo.cash);
                Do("click loot_cash_win/btn_confirm");
                WaitForText("loot_cash_home_page/txt_left_challenge_times", "0");
            });
        }

        static long ServerFighterAttack(string id)
        {
            // Reads the server fighter with the matching id; First throws if none matches, and the
            // int value is widened to long.
            return (int)ServerPlayer()["playerFighters"].AsArray().First(f => (string)f["id"] == id)["attack"];
        }

        /// <summary>With no fight left, one more is offered at the VIP's price.</summary>
        [Fact]
        public void AFightIsBoughtWhenNoneIsLeft()
        {
            // One cash boss fight and one missile instance fight already used, with none bought,
            // leave zero of each.
            DayCounts(1, 0, 0, 1, 0);
            AtLevel(2, () =>
            {
                int coins = Me.mPlayerInfo.coins;
                Do("click challenge_home/btn_loot_cash");
                WaitForText("loot_cash_home_page/txt_left_challenge_times", "0");
                Do("click loot_cash_home_page/btn_challenge");
                // The offer states the price, 20 coins, in the purchase confirmation text.
                WaitForText("confirm_box_with_title/txt_content", string.Format(Text("instance_buy_times"), Text("cash_level"), 20));
                Do("click confirm_box_with_title/btn_confirm");
                WaitForText("loot_cash_home_page/txt_left_challenge_times", "1");
                Assert.Equal(coins - 20, Me.mPlayerInfo.coins);
                Do("click loot_cash_home_page/btn_back");

                Click("challenge_home/btn_missile_instance");
                WaitForText("missile_exp_instance_home_page/txt_left_challenge_times", "0");
                Do("click missile_exp_instance_home_page/btn_challenge");
                WaitForText("confirm_box_with_title/txt_content", string.Format(Text("instance_buy_times"), Text("missile_exp_instance"), 20));
                Do("click confirm_box_with_title/btn_confirm");
                WaitForText("missile_exp_instance_home_page/txt_left_challenge_times", "1");
                // The second purchase also costs 20, so coins drop by 40 in all from the value
                // read at the start.
                Assert.Equal(coins - 40, Me.mPlayerInfo.coins);
            });
        }

        [Fact]
        public void CashBossAwardRulesListTheBonusTable()
        {
            AtLevel(2, () =>
            {
                Do("click challenge_home/btn_loot_cash");
                Click("loot_cash_home_page/btn_award_rule");
                WaitFor("lootcash_award_rule/btn_confirm");
                var texts = Host.Find("lootcash_award_rule").GetComponentsInChildren<Text>();
                // The tiers are read in hierarchy order: 500, 5000 and 20000 damage pay 100, 300
                // and 800.
                Assert.Equal(new[] { "500", "5000", "20000" }, texts.Where(t => t.name == "txt_damage").Select(t => t.text));
                Assert.Equal(new[] { "100", "300", "800" }, texts.Where(t => t.name == "txt_cash").Select(t => t.text));
                Do("click lootcash_award_rule/btn_confirm");
            });
        }

        [Fact]
        public void FighterExpInstanceWinGivesAFlightManual()
        {
            DayCounts(0, 0, 0, 0, 0);
            AtLevel(2, () =>
            {
                Item manual = Me.mPlayerItems.GetItemByTypeId("210032");
                // A player without the item counts as holding zero.
                int count = manual == null ? 0 : manual.Count;
                Do("click challenge_home/btn_fighter_instance");
                WaitForText("fighter_exp_instance_home_page/txt_left_challenge_times", "1");
                Do("click fighter_exp_instance_home_page/btn_challenge");
                FightPlaysThen("instance_win/btn_confirm");
                Assert.Contains(Host.Find("instance_win").GetComponentsInChildren<Text>(), t => t.name == "txt_item_name" && t.text == Text("name_210032"));
                // The item is looked up again, since it may not have existed before the win.
                Assert.Equal(count + 1, Me.mPlayerItems.GetItemByTypeId("210032").Count);
                Do("click instance_win/btn_confirm");
                WaitForText("fighter_exp_instance_home_page/txt_left_challenge_times", "0");
            });
        }

        [Fact]
        public void MissileExpInstanceWinGivesAnExpMissile()
        {
            DayCounts(0, 0, 0, 0, 0);
            AtLevel(2, () =>
            {
                int missiles = Me.mPlayerMissiles.Missiles.Count(m => m.MissileKey == "22001");
                Do("click challenge_home/btn_missile_instance");
                WaitForText("missile_exp_instance_home_page/txt_left_challenge_times", "1");
                Do("click missile_exp_instance_home_page/btn_challenge");
                FightPlaysThen("instance_win/btn_confirm");
                Assert.Equal(missiles + 1, Me.mPlayerMissiles.Missiles.Count(m => m.MissileKey == "22001"));
                Do("click instance_win/btn_confirm");
            });
        }

        [Fact]
        public void NoFightIsLeftOnceTheDaysAndTheBoughtOnesAreUsed()
        {
            // Fights left per mode are expected to be 1 free + bought − used: cash 1 + 1 − 2,
            // fighter 1 + 0 − 1, missile 1 + 1 − 2, all 0.
            DayCounts(2, 1, 1, 2, 1);
            AtLevel(2, () =>
            {
                foreach (string mode in new[] { "btn_loot_cash loot_cash_home_page", "btn_fighter_instance fighter_exp_instance_home_page", "btn_missile_instance missile_exp_instance_home_page" })
                {
                    // Each entry is "button pageName"; the page name prefixes both the counter
                    // text and the challenge and back buttons.
                    string[] m = mode.Split(' ');
                    Click("challenge_home/" + m[0]);
                    WaitForText(m[1] + "/txt_left_challenge_times", "0");
                    Do("click " + m[1] + "/btn_challenge");
                    // With nothing left, the challenge button only shows the used-up prompt.
                    WaitForPrompt(m[1], Text("challenge_times_used_up"));
                    // Going back to the list lets the next mode's button be clicked.
                    Do("click " + m[1] + "/btn_back");
                }
            });
        }
    }
}
