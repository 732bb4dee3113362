/*
 * Drives the game's UI through tests that each make a new player, open one activity page, press
 * its buttons and then check both the client's data and the server's JSON record of that player.
 * NewPlayer and NewPlayerOnPage set the player up, while Cells, TextIn and Tap find and press
 * buttons inside repeated list cells, which a plain path click cannot tell apart. At moves the
 * server clock for one test body and always puts it back afterwards, so hour-bound awards can be
 * tried at chosen times. Some tests edit the server record directly and then restart, so the
 * client loads the change.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Britero.Core;
using Example;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>The activity pages and the activity missions. Each test plays a new
    /// player of its own, whose day's awards are still to be had.</summary>
    public class ActivityTests
    {
        /// <summary>
        /// Looks up the server's JSON for the player the client is logged in as, by its uid string.
        /// Tests read its activity counters and, in one case, write to it.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>
        /// Read anew on each use rather than kept, so it follows the client's data after each
        /// server reply.
        /// </summary>
        static PlayerInfo Info { get { return GameData.Instance.MyPlayerData.mPlayerInfo; } }

        static int ItemCount(string itemKey)
        {
            Item item = GameData.Instance.MyPlayerData.mPlayerItems.GetItemByTypeId(itemKey);
            // An item the player lacks counts as zero, so before-and-after counts still compare
            // when the player had none at first.
            return item == null ? 0 : item.Count;
        }

        static string NewPlayer()
        {
            // Restart comes first so each test starts from a fresh client, and Register then makes
            // a new account.
            Restart();
            Register();
            Do("click startPage/btn_enter");
            // A random five-character suffix gives each player its own name, which the ranking
            // test then looks for in the rank list.
            string name = "a" + Guid.NewGuid().ToString("N").Substring(0, 5);
            Tutorial(name, 1, false);
            return name;
        }

        /// <summary>A new player on the activity screen's page (its toggle's name).</summary>
        static string NewPlayerOnPage(string page)
        {
            string name = NewPlayer();
            Do("click home/btn_activity");
            // The toggle is waited for before it is clicked, as the activity screen may not have
            // built its page toggles yet.
            WaitFor("toggle_" + page);
            Do("click toggle_" + page);
            return name;
        }

        /// <summary>The server's clock (and so the game's) at that local time of today, for the body.</summary>
        static void At(int day, int hour, int minute, Action body)
        {
            // The present time, as Watch turns Unix milliseconds into a DateTime. The target keeps
            // its year and month.
            DateTime now = Watch.LongToDateTime(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            // Day 0 means today. For example, At(0, 12, 30, ...) run at 09:10 targets 12:30 today,
            // a shift of 3h20m, about 12,000,000 ms, less the seconds already past the minute.
            DateTime at = new DateTime(now.Year, now.Month, day == 0 ? now.Day : day, hour, minute, 0);
            // The shift is negative when the target is earlier than now, such as an earlier day of
            // this month.
            GameService.ClockShift = (long)(at - now).TotalMilliseconds;
            // The finally resets the shift even when an assertion fails, so later tests do not run
            // at a shifted time.
            try { body(); }
            finally { GameService.ClockShift = 0; }
        }

        static GameObject[] Cells(string list, string cell)
        {
            // A frame passes first, so cells built by the last action exist before the search.
            Instance.Frame();
            // GetComponentsInChildren skips inactive objects by default and returns matches in
            // hierarchy order, which the tests treat as on-screen order.
            return Host.Find(list).GetComponentsInChildren<Transform>().Where(t => t.name == cell).Select(t => t.gameObject).ToArray();
        }

        static string TextIn(GameObject parent, string name) { return Scene.FindChildObject(parent, name).GetComponent<Text>().text; }

        /// <summary>Taps the named button inside parent (one of many like it), as `click` does.</summary>
        static void Tap(GameObject parent, string button)
        {
            // The click goes straight to this one Button's handler with a new event, so it reaches
            // a single cell's button where a path would match many.
            Scene.FindChildObject(parent, button).GetComponent<Button>().OnPointerClick(new PointerEventData());
            // A short wait lets the response to the tap begin before the next step.
            Do("wait 0.1");
        }

        static void SignInToday()
        {
            // signCount is the number of days signed, so it is also the index of today's cell. A
            // new player with 0 opens the first cell.
            Tap(Cells("activity_everday_check_scroll", "activity_element_cell")[(int)ServerPlayer()["activity"]["signCount"]], "btn_item");
            WaitFor("activity_everday_check_detail/btn_sign_in");
            Do("click activity_everday_check_detail/btn_sign_in");
            // HasSignIn turning true shows the client has the server's reply.
            Assert.True(Instance.WaitUntil(() => GameData.Instance.MyPlayerData.mPlayerActivity.HasSignIn()), "the sign-in was not received");
        }

        [Fact]
        public void SignInGivesTodaysAwardOnce()
        {
            NewPlayerOnPage("everday_sign");
            int coins = Info.coins;
            SignInToday();
            // The day counter reads one signed day.
            Assert.True(Instance.WaitUntil(() => TextOf("activity_everday_check_scroll/txt_check_day") == string.Format(Text("month_sign_in_days"), 1)));
            // The first day's award is 10 gold.
            Assert.Equal(coins + 10, Info.coins);
            Assert.Equal(1, (int)ServerPlayer()["activity"]["signCount"]);
            GameObject[] days = Cells("activity_everday_check_scroll", "activity_element_cell");
            // Only the first day's cell is marked as received.
            Assert.True(Scene.FindChildObject(days[0], "activity_everday_check_cell/img_received").activeSelf);
            Assert.False(Scene.FindChildObject(days[1], "activity_everday_check_cell/img_received").activeSelf);

            // The next day's award offers no second sign-in today.
            Tap(days[1], "btn_item");
            WaitFor("activity_everday_check_detail/btn_close");
            // The detail opens without a sign-in button, as today is already signed.
            Assert.False(Has("activity_everday_check_detail/btn_sign_in"));
            Do("click activity_everday_check_detail/btn_close");
            // Closing the detail leaves the server's count at one.
            Assert.Equal(1, (int)ServerPlayer()["activity"]["signCount"]);
        }

        [Fact]
        public void LevelUpAwardIsGivenOnceReachedAndNotAbove()
        {
            NewPlayerOnPage("levelup_award");
            Assert.Equal(1, Info.level);
            int coins = Info.coins, drinks = ItemCount("210015");
            GameObject[] rows = Cells("activity_levelup_award_list", "activity_levelup_award_list_cell");
            // A level 1 player sees three level rows.
            Assert.Equal(3, rows.Length);
            Tap(rows[0], "btn_get");
            // The received row leaves the list, so two remain.
            Assert.True(Instance.WaitUntil(() => Cells("activity_levelup_award_list", "activity_levelup_award_list_cell").Length == 2), "the received award stayed");
            Assert.Equal(coins + 20, Info.coins);
            Assert.Equal(drinks + 1, ItemCount("210015"));
            Assert.Equal(1, (int)ServerPlayer()["activity"]["levelUpAwardStatus"]);

            // Level 2's award waits for level 2.
            rows = Cells("activity_levelup_award_list", "activity_levelup_award_list_cell");
            // The first remaining row now asks for level 2.
            Assert.Equal(string.Format(Text("lvup_award_condition"), 2), TextIn(rows[0], "txt_levels_get"));
            Tap(rows[0], "btn_get");
            // A fixed half-second wait, since a refused tap brings nothing to wait for. Neither
            // the server's status nor the gold may change.
            Instance.Wait(0.5f);
            Assert.Equal(1, (int)ServerPlayer()["activity"]["levelUpAwardStatus"]);
            Assert.Equal(coins + 20, Info.coins);
        }

        [Fact]
        public void NewServerAwardsAreGivenInDayOrder()
        {
            At(10, 12, 0, () =>
            {
                // Signed up two days before: the days count from sign-up, so day 3 is today and day 4 is shut.
                NewPlayer();
                // registerTime is in milliseconds, so 2 * 86400000 moves sign-up back two days and
                // the shifted day 10 becomes the third day.
                ServerPlayer()["activity"]["registerTime"] = (long)ServerPlayer()["activity"]["registerTime"] - 2 * 86400000L;
                // Restart makes the client load the edited record. Only the start button is
                // pressed this time, with no new registration.
                Restart();
                Do("click startPage/btn_enter");
                WaitFor("home/btn_activity");
                Do("click home/btn_activity");
                WaitFor("toggle_new_server_award");
                Do("click toggle_new_server_award");
                int coins = Info.coins;
                GameObject[] days = Cells("activity_new_servers_award_list", "activity_new_server_award_list_cell");
                // Seven day rows show, and index 2 is day 3.
                Assert.Equal(7, days.Length);
                Assert.Equal("(" + Text("today") + ")", TextIn(days[2], "txt_day_get"));
                // Day 4's button cannot be pressed yet.
                Assert.False(Scene.FindChildObject(days[3], "btn_get").GetComponent<Button>().interactable);
                Tap(days[2], "btn_get");
                // Claiming day 3 before days 1 and 2 brings a message, which CloseMessageBox
                // returns as it closes it.
                Assert.Equal(Text("pls_receive_award_inorder"), CloseMessageBox());

                Tap(days[0], "btn_get");
                // Day 1's row leaves once received, six remain, and the new first row is day 2
                // with its own condition text.
                Assert.True(Instance.WaitUntil(() => Cells("activity_new_servers_award_list", "activity_new_server_award_list_cell").Length == 6), "the received award stayed");
                Assert.Equal(coins + 20, Info.coins);
                Assert.Equal(1, (int)ServerPlayer()["activity"]["userRegisterAwardStatus"]);
                Assert.Equal("(" + string.Format(Text("newserver_award_condition"), 2) + ")",
                    TextIn(Cells("activity_new_servers_award_list", "activity_new_server_award_list_cell")[0], "txt_day_get"));
            });
        }

        [Fact]
        public void SuppliesAreGivenInTheirHours()
        {
            // 12:30 today lies inside the supplies' hours.
            At(0, 12, 30, () =>
            {
                NewPlayerOnPage("get_supplies");
                int energy = Info.pveEnergy;
                Do("click activity_list_base/btn_get");
                // The supplies give 60 energy.
                Assert.True(Instance.WaitUntil(() => Info.pveEnergy == energy + 60), "no energy came");
                Assert.Equal(Text("already_receive_award"), TextOf("activity_get_supplies/txt_has_get"));
                Assert.False(Has("activity_list_base/btn_get"));
                // The server's getSupplyValue turns to 1 for the supply taken.
                Assert.Equal(1, (int)ServerPlayer()["activity"]["getSupplyValue"]);
            });
        }

        /// <summary>Before the supplies' hours a new player's page counts down to them.</summary>
        [Fact]
        public void SuppliesPageCountsDownToTheirHours()
        {
            At(0, 10, 0, () =>
            {
                NewPlayerOnPage("get_supplies");
                // Matching on 01:5 allows for the minutes spent making the player after 10:00. The
                // ?. and == true keep a missing text from throwing while waiting.
                Assert.True(Instance.WaitUntil(() => TextOf("activity_get_supplies/txt_has_get")?.StartsWith("01:5") == true), "no countdown to 12:00");
            });
        }

        [Fact]
        public void SuppliesAreRefusedOnceTheirHoursEnd()
        {
            // The page opens at 13:59, still inside the hours, so the get button is drawn.
            At(0, 13, 59, () =>
            {
                NewPlayerOnPage("get_supplies");
                int energy = Info.pveEnergy;
                // 90000 ms moves the clock 90 seconds on, past 14:00, after the page was drawn, so
                // the button is still there but the server refuses it.
                GameService.ClockShift += 90000;
                Do("click activity_list_base/btn_get");
                Assert.Equal(Text("get_supply_fail"), CloseMessageBox());
                // The server's energy is unchanged.
                Assert.Equal(energy, (int)ServerPlayer()["playerInfo"]["pveEnergy"]);

                // Going back and reopening the screen at the later time draws the page without a
                // get button.
                Do("click activity_list_base/btn_back");
                WaitFor("home/btn_activity");
                Do("click home/btn_activity");
                WaitFor("activity_get_supplies/txt_has_get");
                Assert.False(Has("activity_list_base/btn_get"));
            });
        }

        [Fact]
        public void DailyMissionScoreOpensItsChest()
        {
            NewPlayerOnPage("everday_sign");
            SignInToday();
            Do("click toggle_daily_mission");
            // Single requires exactly one cell bearing the sign-in mission's name.
            GameObject signIn = Cells("daily_mission_list", "daily_mission_cell").Single(c => TextIn(c, "txt_mission_name") == Text("daily_task_name_2"));
            // Signing in has already completed it.
            Assert.Equal("1/1", TextIn(signIn, "txt_mission_progress"));
            Tap(signIn, "btn_get");
            // The mission gives 25 points.
            Assert.True(Instance.WaitUntil(() => TextOf("daily_mission_list/txt_daily_mission_now_score") == "25"), "the mission's score did not come");

            // 50 points' chest is not open yet; 25 points' is.
            Do("click daily_mission_list/btn_credits_box2");
            WaitFor("daily_mission_award/btn_close");
            // The 50-point chest opens without a get button.
            Assert.False(Has("daily_mission_award/btn_get"));
            Do("click daily_mission_award/btn_close");
            // Waiting for the popup to close keeps the next click from landing on it.
            Assert.True(Instance.WaitUntil(() => !Has("daily_mission_award/btn_close")));
            int coins = Info.coins;
            Do("click daily_mission_list/btn_credits_box1");
            WaitFor("daily_mission_award/btn_get");
            Do("click daily_mission_award/btn_get");
            Assert.True(Instance.WaitUntil(() => Info.coins == coins + 20), "the chest's gold did not come");
            // The received chest's button no longer works.
            Assert.False(Host.Find("daily_mission_list/btn_credits_box1").GetComponent<Button>().interactable);
            // The first entry of awardStatusList on the server turns to 1.
            Assert.Equal(1, (int)ServerPlayer()["playerDailyTask"]["awardStatusList"][0]);
        }

        [Fact]
        public void LimitedFighterDraftAddsTheFighterAndRanksThePlayer()
        {
            string name = NewPlayerOnPage("time_limit_fighter");
            // The prices of one draw and of ten, as OnSearch charges them.
            Assert.Equal("300", TextOf("time_limit_fighter/txt_gold1"));
            Assert.Equal("3000", TextOf("time_limit_fighter/txt_gold2"));
            int fighters = GameData.Instance.MyPlayerData.mPlayerFighters.Fighters.Count;
            // The free draw adds one fighter and its result names it.
            Do("click activity_list_base/btn_free_search_once");
            WaitFor("blackmarket_fighter_result/btn_confirm");
            Assert.Equal(Text("name_12001"), TextOf("blackmarket_fighter_result/txt_fighter_name"));
            Assert.Equal(fighters + 1, GameData.Instance.MyPlayerData.mPlayerFighters.Fighters.Count);
            Do("click blackmarket_fighter_result/btn_confirm");
            // One draw gives 10 points.
            Assert.Equal("10", TextOf("time_limit_fighter/txt_now_score"));

            // Switching to another page and back redraws this one, so its ranking includes the new
            // score.
            Do("click toggle_get_supplies");
            Do("click toggle_time_limit_fighter");
            Assert.True(Instance.WaitUntil(() => Cells("scroll_rect_rank", "time_limit_fighter_rank_cell").Any(r => TextIn(r, "txt_name") == name)), "the player is not in the ranking");
            GameObject row = Cells("scroll_rect_rank", "time_limit_fighter_rank_cell").First(r => TextIn(r, "txt_name") == name);
            Assert.Equal("10", TextIn(row, "txt_score"));
            // The rank in the player's row matches the rank the page shows as the player's own.
            Assert.Equal(TextIn(row, "txt_rank"), TextOf("time_limit_fighter/txt_now_rank"));

            // The free draw is once a day.
            Do("click activity_list_base/btn_free_search_once");
            // A second free draw today shows the cooldown prompt and adds no fighter.
            Assert.Equal(Text("time_limit_free_time_cooldown"), TextOf("prompt/txt_prompt"));
            Assert.Equal(fighters + 1, GameData.Instance.MyPlayerData.mPlayerFighters.Fighters.Count);
        }

        [Fact]
        public void FeastTicketOpensTheMissionsWhereItIsExchanged()
        {
            NewPlayer();
            int coins = Info.coins;
            Do("click home/btn_bag");
            // A new player's bag holds a feast ticket.
            Assert.True(Instance.WaitUntil(() => Cells("bag_list", "txt_item_name").Any(t => t.GetComponent<Text>().text == Text("name_210035"))), "no feast ticket in the bag");
            // The use button sits in the cell that is the name text's parent.
            Tap(Cells("bag_list", "txt_item_name").First(t => t.GetComponent<Text>().text == Text("name_210035")).transform.parent.gameObject, "btn_use");
            // Using the ticket opens the mission list scene.
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene() is ActivityMissionListScene), "the missions did not open");
            // The Feast mission is matched by its literal title, and its button reads as an
            // exchange.
            GameObject feast = Cells("mission_list", "mission_cell").Single(c => TextIn(c, "txt_mission_title") == "Feast");
            Assert.Equal(Text("exchange"), TextIn(feast, "str_get"));

            Tap(feast, "btn_get");
            WaitFor("message_box_two_button/btn_confirm");
            Do("click message_box_two_button/btn_confirm");
            WaitFor("blackmarket_gift_info/btn_confirm");
            // The exchange gives 20 gold and takes the only ticket.
            Assert.Equal(coins + 20, Info.coins);
            Assert.Equal(0, ItemCount("210035"));
            Do("click blackmarket_gift_info/btn_confirm");

            // Without another ticket the exchange waits.
            feast = Cells("mission_list", "mission_cell").Single(c => TextIn(c, "txt_mission_title") == "Feast");
            Assert.False(Scene.FindChildObject(feast, "btn_get").GetComponent<Button>().interactable);
            // The server records the exchange in the first task entry's finishTime.
            Assert.Equal(1, (int)ServerPlayer()["playerActTasks"][0]["finishTime"]);
        }
    }
}
