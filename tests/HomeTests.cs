/*
 * End-to-end tests of the tutorial, home screen, settings and account features, driven through the
 * TestHost helpers that click, type and wait on UI objects named by path. Results are checked on
 * two sides: the client's GameData and the server-side player JSON that StandIn.Game holds and
 * that later requests read. Server answers arrive over later frames, so checks poll with
 * Instance.WaitUntil or WaitFor rather than asserting at once. Tests that change persisted
 * settings, server values or static flags restore them in finally blocks.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Britero.Core;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>The tutorial, the home screen and the account-level screens.</summary>
    public class HomeTests
    {
        /// <summary>
        /// The server's JSON for the logged-in user, found by uid; edits made to it here are what
        /// the next refresh or log-in reads.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>
        /// An item the player does not hold counts as 0, so before/after differences also work for
        /// an item gained for the first time.
        /// </summary>
        static int ItemCount(string itemKey)
        {
            Item item = GameData.Instance.MyPlayerData.mPlayerItems.GetItemByTypeId(itemKey);
            return item == null ? 0 : item.Count;
        }

        [Fact]
        public void TutorialTakesANewAccountToTheHomeScreen()
        {
            // A fresh host and a newly registered account, so the tutorial starts from its first
            // step.
            Restart();
            Register();
            Do("click startPage/btn_enter");
            // "T" plus five hex digits of a new GUID gives a six-character name unlikely to clash
            // with earlier runs.
            string name = "T" + Guid.NewGuid().ToString("N").Substring(0, 5);
            Tutorial(name, 1, true);

            // The tutorial's result is checked on the server first, then on the client.
            JsonObject player = ServerPlayer();
            Assert.Equal(name, (string)player["playerInfo"]["nickName"]);
            Assert.Equal("13001", (string)player["playerFighters"][0]["fighterKey"]);
            Assert.Equal(3, (int)player["playerInfo"]["clientFlag"]);
            Assert.Equal(name, TextOf("home/txt_player_name"));
            Assert.Equal("13001", GameData.Instance.MyPlayerData.mPlayerFighters.Fighters[0].FighterKey);
        }

        /// <summary>A screen in the build opens; one a later issue writes is not found and the
        /// home screen stays.</summary>
        [Fact]
        public void HomeButtonsOpenTheirScreens()
        {
            // Each entry is a home button and the scene it opens, separated by one space.
            var places = new[]
            {
                "btn_campaign CampaignChooseChapterScene", "btn_fighters FighterListScene", "btn_lineup LineupBaseScene",
                "btn_equipment EquipmentListScene", "btn_research ResearchListScene", "btn_gallery FighterGalleryScene",
                "btn_blackmarket BlackmarketBaseScene", "btn_first_recharge BlackmarketFirstRechargeScene", "btn_bag BagScene",
                "btn_activity ActivityBaseScene", "btn_challenge ChallengeHomeScene", "btn_setting SettingScene",
            };
            foreach (string[] place in places.Select(p => p.Split(' ')))
            {
                // Back to the home screen before each button, so every click starts from the same
                // place.
                Home();
                Do("click home/" + place[0]);
                // The scene class is looked up by its bare name in the assembly holding HomeScene;
                // if it is found the test waits for it to be on top, otherwise the home screen
                // must stay on top.
                if (typeof(HomeScene).Assembly.GetType(place[1]) != null)
                    Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene().GetType().Name == place[1]), place[0] + " did not open " + place[1]);
                else
                    Assert.IsType<HomeScene>(SceneManager.Instance.GetTopScene());
            }
        }

        [Fact]
        public void RenameCardRenamesThePlayer()
        {
            Home();
            Do("click home/btn_bag");
            // The bag list fills in after the screen opens, so the test waits until a cell's item
            // name shows the rename card's text.
            Assert.True(Instance.WaitUntil(() => Host.Find("bag_list").GetComponentsInChildren<Text>().Any(t => t.name == "txt_item_name" && t.text == Text("name_210027"))), "no rename card in the bag");
            Text card = Host.Find("bag_list").GetComponentsInChildren<Text>().First(t => t.name == "txt_item_name" && t.text == Text("name_210027"));
            // The use button is a sibling in the card's cell, found through the name text's parent
            // and pressed by invoking its click event.
            Scene.FindChildObject(card.transform.parent.gameObject, "btn_use").GetComponent<Button>().onClick.Invoke();
            WaitFor("rename/btn_confirm");
            // Typing with no text leaves the name empty; confirming then shows the nickname rule,
            // which CloseMessageBox returns as it closes the box.
            Do("type rename/input_name");
            Do("click rename/btn_confirm");
            Assert.Equal(Text("nickname_rule"), CloseMessageBox());

            // A six-character name, so it passes the rule that the empty name broke.
            string name = "R" + Guid.NewGuid().ToString("N").Substring(0, 5);
            Do("type rename/input_name " + name);
            Do("click rename/btn_confirm");
            // The dialog closing marks the server's answer; by then the name is stored on the
            // server and the card is used up.
            Assert.True(Instance.WaitUntil(() => !Has("rename/btn_confirm")), "the rename dialog stayed");
            Assert.Equal(name, (string)ServerPlayer()["playerInfo"]["nickName"]);
            Assert.Equal(0, ItemCount("210027"));
            Home();
            Assert.Equal(name, TextOf("home/txt_player_name"));

            // The card is used up: another rename is refused.
            SceneManager.Instance.PushScene("RenameScene", null, null, true, false);
            WaitFor("rename/btn_confirm");
            Do("type rename/input_name Other");
            Do("click rename/btn_confirm");
            // With the card gone the server refuses and the client shows its generic server error.
            Assert.Equal(Text("server_exception_error"), CloseMessageBox());
            Do("click rename/btn_cancel");
            // Cancelling leaves the name from the successful rename in place on the server.
            Assert.Equal(name, (string)ServerPlayer()["playerInfo"]["nickName"]);
        }

        [Fact]
        public void MusicAndSoundSwitchesAreKeptOverARestart()
        {
            Home();
            Do("click home/btn_setting");
            WaitFor("system_set/btn_switch_music");
            // Music is expected to be on at the start of the test.
            Assert.Equal(Text("has_opened"), TextOf("system_set/txt_switch_music"));
            try
            {
                Do("click system_set/btn_switch_music");
                Do("click system_set/btn_switch_sfx");
                // One click on each switch turns both off.
                Assert.False(AudioManager.Instance.IsEnableBgm || AudioManager.Instance.IsEnableSfx);
                Do("click system_set/btn_back");

                // What a restarted program reads back from the phone.
                Application.persistentDataPath = Application.persistentDataPath;
                // The default of 1 can only be overridden by a stored 0, so these checks prove the
                // switches were written to the preferences.
                Assert.Equal(0, PlayerPrefs.GetInt("enable_bgm", 1));
                Assert.Equal(0, PlayerPrefs.GetInt("enable_sfx", 1));
                // Entering again makes the settings screen read the stored switches back.
                EnterGame();
                Home();
                Do("click home/btn_setting");
                WaitFor("system_set/btn_switch_music");
                Assert.Equal(Text("not_opened"), TextOf("system_set/txt_switch_music"));
                Assert.Equal(Text("not_opened"), TextOf("system_set/txt_switch_sfx"));
            }
            finally
            {
                // Both switches are turned back on so later tests run with sound enabled.
                AudioManager.Instance.IsEnableBgm = true;
                AudioManager.Instance.IsEnableSfx = true;
            }
        }

        /// <summary>The notice pops up on entering the game, and opens from the settings; either
        /// way the web view loads the app center's notice address.</summary>
        [Fact]
        public void NoticeLoadsTheAppCentersNoticeAddress()
        {
            Home();
            // The expected address comes from the server record the app center currently holds.
            string url = (string)DraroMex.AppCenter.Instance.CurrentServer["noticeUrl"];
            // Entering the game pops the notice up by itself.
            EnterGame();
            NoticeLoads(url);
            Home();
            Do("click home/btn_setting");
            WaitFor("system_set/btn_open_notice");
            Do("click system_set/btn_open_notice");
            NoticeLoads(url);
        }

        /// <summary>
        /// Waits for the notice, waits for its web view to finish loading the given address, then
        /// closes it and waits until it is gone.
        /// </summary>
        static void NoticeLoads(string url)
        {
            WaitFor("notice/btn_confirm");
            bool loaded = false;
            // A load counts only if it succeeded and the view ended on exactly this address.
            UniWebView.LoadCompleteDelegate onLoaded = (view, success, error) => loaded = success && view.currentUrl == url;
            UniWebView webView = Host.Find("notice/content").GetComponent<UniWebView>();
            // The handler is attached before waiting and removed afterwards, so it does not linger
            // into the second notice check.
            webView.OnLoadComplete += onLoaded;
            Assert.True(Instance.WaitUntil(() => loaded), "the notice did not load " + url);
            webView.OnLoadComplete -= onLoaded;
            Do("click notice/btn_confirm");
            Assert.True(Instance.WaitUntil(() => !Has("notice/btn_confirm")), "the notice stayed");
        }

        /// <summary>A good code gives its award once (items and gold; the next log-in reads them);
        /// a wrong or used one shows its error.</summary>
        [Fact]
        public void GiftCodeAddsItsAwardOnce()
        {
            Home();
            // Counts taken before redeeming, so the checks below compare differences.
            int energy = ItemCount("210015"), smallEnergy = ItemCount("210016"), coins = GameData.Instance.MyPlayerData.mPlayerInfo.coins;
            Do("click home/btn_setting");
            WaitFor("system_set/btn_exchange");
            Do("click system_set/btn_exchange");
            WaitFor("system_exchange_gift/btn_exchange");
            Do("type system_exchange_gift/input_exchange_password NOPE");
            Do("click system_exchange_gift/btn_exchange");
            // A wrong code answers with error code 0's text in the prompt.
            Assert.True(Instance.WaitUntil(() => TextOf("system_exchange_gift/prompt/txt_prompt") == Text("exchange_error_code0")), "no error for a wrong code");

            Do("type system_exchange_gift/input_exchange_password WELCOME");
            Do("click system_exchange_gift/btn_exchange");
            WaitFor("blackmarket_gift_info/btn_confirm");
            // WELCOME gives one 210015, two 210016 and 50 gold, the gold read from the top bar.
            Assert.Equal(energy + 1, ItemCount("210015"));
            Assert.Equal(smallEnergy + 2, ItemCount("210016"));
            Assert.Equal((coins + 50).ToString(), TextOf("topInfoBar/txt_gold"));
            Do("click blackmarket_gift_info/btn_confirm");

            // After the award box closes the settings screen is still open, so the exchange is
            // reopened from it.
            Do("click system_set/btn_exchange");
            WaitFor("system_exchange_gift/btn_exchange");
            Do("type system_exchange_gift/input_exchange_password WELCOME");
            Do("click system_exchange_gift/btn_exchange");
            // The same code again answers with error code 1's text and gives nothing more.
            Assert.True(Instance.WaitUntil(() => TextOf("system_exchange_gift/prompt/txt_prompt") == Text("exchange_error_code1")), "no error for a used code");
            Assert.Equal(energy + 1, ItemCount("210015"));
            // Entering again reads the player from the server, so the coins show the award was
            // stored there.
            EnterGame();
            Assert.Equal(coins + 50, GameData.Instance.MyPlayerData.mPlayerInfo.coins);
        }

        [Fact]
        public void LogOutGoesBackToTheStartPage()
        {
            Home();
            Do("click home/btn_setting");
            WaitFor("system_set/btn_logout");
            Do("click system_set/btn_logout");
            // Logging out may take longer, so the wait allows 30 rather than the default.
            WaitFor("startPage/btn_enter", 30);
            // The player's id is cleared and the home screen is gone.
            Assert.True(string.IsNullOrEmpty(GameData.Instance.MyPlayerData.mPlayerInfo.id));
            Assert.False(Has("home/btn_setting"));
        }

        /// <summary>Resuming refreshes the player; after two hours away the game starts over.</summary>
        [Fact]
        public void ResumeRefreshesThePlayerAndALongPauseRestarts()
        {
            Home();
            // The server's coins are raised by 7 behind the client's back.
            int coins = (int)ServerPlayer()["playerInfo"]["coins"] + 7;
            ServerPlayer()["playerInfo"]["coins"] = coins;
            // Pausing and resuming makes the client fetch the player again, so the top bar shows
            // the new coins and the home screen stays.
            Do("pause");
            Do("resume");
            Assert.True(Instance.WaitUntil(() => TextOf("topInfoBar/txt_gold") == coins.ToString()), "the player was not refreshed");
            Assert.IsType<HomeScene>(SceneManager.Instance.GetTopScene());

            // The watch now reads 2 h 1 min behind the clock, so the next pause looks longer than
            // two hours and the resume restarts at the start page.
            Watch.Instance.Reinit(DateTimeOffset.UtcNow.AddHours(-2).AddMinutes(-1).ToUnixTimeMilliseconds());
            Do("pause");
            Do("resume");
            WaitFor("startPage/btn_enter", 30);
        }

        [Fact]
        public void BackKeyAsksBeforeQuitting()
        {
            Home();
            try
            {
                // The back key asks with a two-button box instead of quitting.
                Do("back");
                WaitFor("message_box_two_button/btn_cancel");
                Assert.Equal(Text("warning_quit_game"), TextOf("message_box_two_button/txt_content"));
                Do("click message_box_two_button/btn_cancel");
                Assert.True(Instance.WaitUntil(() => !Has("message_box_two_button/btn_cancel")), "the quit dialog stayed");
                // Cancelling must leave no quit request.
                Assert.False(FrameLoop.QuitRequested);

                Do("back");
                WaitFor("message_box_two_button/btn_confirm");
                Do("click message_box_two_button/btn_confirm");
                Assert.True(FrameLoop.QuitRequested);
            }
            finally
            {
                // The quit flag is static, so it is cleared for later tests whether or not the
                // asserts passed.
                FrameLoop.QuitRequested = false;
            }
        }

        /// <summary>getMailAward (no screen calls it): the new player's award mail gives its award
        /// once; a claimed mail or a system mail is refused.</summary>
        [Fact]
        public void AnAwardMailGivesItsAwardOnce()
        {
            Home();
            PlayerData me = GameData.Instance.MyPlayerData;
            int coins = me.mPlayerInfo.coins, smallEnergy = ItemCount("210016");
            // Called directly; the success callback merges the answer into the client's player
            // data.
            HttpClient.GetMailAward("ml1", data => me.UpdateAll(data));
            // The claimed mail's State reaching 2 is taken as the award having been given.
            Assert.True(Instance.WaitUntil(() => me.mPlayerMails.GetMailByObjId("ml1").State == 2), "the award was not given");
            Assert.Equal(coins + 50, me.mPlayerInfo.coins);
            Assert.Equal(smallEnergy + 1, ItemCount("210016"));
            // ml1, already claimed, and ml2 must both be refused, each through the error callback
            // with a nonzero code.
            foreach (string mail in new[] { "ml1", "ml2" })
            {
                int refused = 0;
                HttpClient.GetMailAward(mail, data => { }, code => refused = code);
                Assert.True(Instance.WaitUntil(() => refused != 0), mail + " was not refused");
                // A refusal leaves a message box open, closed before the next request.
                CloseMessageBox();
            }
            // The server's coins show that only the first claim paid out.
            Assert.Equal(coins + 50, (int)ServerPlayer()["playerInfo"]["coins"]);
        }
    }
}
