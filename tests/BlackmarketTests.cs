/*
 * Drives the black market, recharge and bag screens end to end by clicking UI paths through the
 * TestHost helpers, then checks the client's PlayerData against the server's JSON player record.
 * Most facts start with HomeWithCoins, which writes coins on the server and forces a pause/resume
 * so the client reads them back before anything is bought. Row, Tap and WaitForPrompt wait until
 * an object or prompt appears, so asserts run only after a request has answered. Baselines are
 * taken before each action and compared after, so a fact does not depend on what earlier facts
 * left in the bag.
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
    /// <summary>The black market, the recharge and the bag.</summary>
    public class BlackmarketTests
    {
        /// <summary>
        /// Returns the JSON object the server holds for the signed-in player, found by the client's
        /// UID string. Writing into it changes what the server answers next, but the client sees
        /// the change only after it reloads the player.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>
        /// The client's own copy of the player, which lags the server record until a request answer
        /// or a pause/resume refreshes it.
        /// </summary>
        static PlayerData Player { get { return GameData.Instance.MyPlayerData; } }

        static int ItemCount(string itemKey)
        {
            Item item = Player.mPlayerItems.GetItemByTypeId(itemKey);
            // A missing item counts as zero, so a count can be compared before and after the first
            // one is bought.
            return item == null ? 0 : item.Count;
        }

        static int MaterialCount(string key)
        {
            // Sums every stack with the key, because one material can sit in several entries; an
            // absent key gives 0.
            return Player.mPlayerFighterMaterials.Materials.Where(m => m.FighterMaterialKey == key).Sum(m => m.Count);
        }

        /// <summary>Junior searches made: each gives a fighter, 5 of material 112001 or 2 of 113001.</summary>
        static int JuniorDraws()
        {
            // Turns results back into draws with integer division. Example: 3 fighters, 10 of
            // 112001 and 4 of 113001 give 3 + 2 + 2 = 7. Facts compare differences of this value,
            // and a search adds whole multiples (5 or 2), so remainders already held cancel out.
            return Player.mPlayerFighters.Fighters.Count + MaterialCount("112001") / 5 + MaterialCount("113001") / 2;
        }

        /// <summary>The home screen, with the player's coins set on the server and read back as
        /// a resumed game does.</summary>
        static void HomeWithCoins(int coins)
        {
            Home();
            // Only the server changes here; the client's coins stay stale until the resume below
            // reloads the player.
            ServerPlayer()["playerInfo"]["coins"] = coins;
            Do("pause");
            Do("resume");
            // Waiting for the client value means later coin asserts measure only what the
            // purchases took.
            Assert.True(Instance.WaitUntil(() => Player.mPlayerInfo.coins == coins), "the coins were not refreshed");
        }

        /// <summary>Opens the black market on a tab. The blank prefab's tab toggles share no
        /// toggle group, so one left on by an earlier visit goes off at a tap and on at the next.</summary>
        static void OpenBlackmarket(string toggle)
        {
            Do("click home/btn_blackmarket");
            // The back button appearing shows the market scene has loaded before its tab toggle is
            // tapped.
            WaitFor("blackmarket_base/btn_back");
            Do("click blackmarket_base/" + toggle);
            // The toggle is read after the first tap, so the tab ends up on whichever state it
            // started in.
            if (!Host.Find("blackmarket_base/" + toggle).GetComponent<Toggle>().isOn) Do("click blackmarket_base/" + toggle);
        }

        static void WaitForPrompt(string text)
        {
            // Polls until the prompt text matches exactly; any other prompt, or none, fails once
            // the wait gives up.
            Assert.True(Instance.WaitUntil(() => TextOf("prompt/txt_prompt") == text), "no prompt " + text);
        }

        /// <summary>The newest row (an object named row under root) whose child nameChild reads text.</summary>
        static GameObject Row(string root, string row, string nameChild, string text)
        {
            Text name = null;
            // Matches on the text's own name, its text and its parent's name. When several match,
            // the highest instance ID is taken. The null-conditional keeps the wait polling while
            // the root does not exist yet.
            Assert.True(Instance.WaitUntil(() => (name = Host.Find(root)?.GetComponentsInChildren<Text>()
                .Where(t => t.name == nameChild && t.text == text && t.transform.parent.name == row)
                .OrderByDescending(t => t.GetInstanceID()).FirstOrDefault()) != null), "no row " + text);
            // The row is the matched text's parent, which is why the filter checks the parent's
            // name.
            return name.transform.parent.gameObject;
        }

        static void Tap(GameObject row, string button)
        {
            // Runs the handler of a button inside one particular row, which a path click cannot
            // single out. First throws if the row has no button of that name.
            row.GetComponentsInChildren<Button>().First(b => b.name == button).onClick.Invoke();
            // One frame lets the handler's effects reach the scene before the caller looks.
            Instance.Frame();
        }

        [Fact]
        public void FighterSearchesOnceFreeThenPaidAndTenTimes()
        {
            // 200 coins covers one 10-coin search and the 100-coin ten-search, leaving 90 at the
            // end.
            HomeWithCoins(200);
            OpenBlackmarket("toggle_fighter");
            // A player who has not used the free junior search sees the free-search text instead
            // of a price.
            Assert.Equal(Text("the_free_search_time"), TextOf("blackmarket_fighter/txt_coin_used_junior"));
            int draws = JuniorDraws();

            Do("click blackmarket_base/btn_search_once");
            WaitFor("blackmarket_fighter_result/btn_confirm");
            // The free search adds exactly one draw and leaves the coins at 200.
            Assert.Equal(draws + 1, JuniorDraws());
            Assert.Equal(200, Player.mPlayerInfo.coins);
            Assert.Equal(4, Player.mPlayerStoreFighter.DailyCount0);
            Do("click blackmarket_fighter_result/btn_confirm");
            // The result must close first, so the next price is read from the market and not from
            // the result screen.
            Assert.True(Instance.WaitUntil(() => !Has("blackmarket_fighter_result/btn_confirm")), "the result stayed");

            // The next free junior search is ten minutes away: this one costs its price.
            Assert.Equal("10", TextOf("blackmarket_fighter/txt_coin_used_junior"));
            Do("click blackmarket_base/btn_search_once");
            WaitFor("blackmarket_fighter_result/btn_confirm");
            Assert.Equal(draws + 2, JuniorDraws());
            // The paid search is checked on the server: 200 - 10 = 190.
            Assert.Equal(190, (int)ServerPlayer()["playerInfo"]["coins"]);
            Do("click blackmarket_fighter_result/btn_confirm");

            Assert.Equal("100", TextOf("blackmarket_base/btn_search_ten/txt_coin_used_ten"));
            Do("click blackmarket_base/btn_search_ten");
            // One free, one paid and ten more give draws + 12; the ten-search takes 100, so the
            // client falls from 190 to 90.
            Assert.True(Instance.WaitUntil(() => JuniorDraws() == draws + 12), "ten searches did not come");
            Assert.Equal(90, Player.mPlayerInfo.coins);
            // The results play one by one, then hand over to the list of all ten.
            WaitFor("blackmarket_fighter_result/txt_fighter_name");
            // A larger limit is passed to WaitUntil because all ten results play one after
            // another.
            Assert.True(Instance.WaitUntil(() => !Has("blackmarket_fighter_result/txt_fighter_name"), 30), "the results did not play through");
            // The multi-result scene is waited for only if the game's assembly has a type of that
            // name.
            if (typeof(HomeScene).Assembly.GetType("BlackmarketFighterMultiResultScene") != null)
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene().GetType().Name == "BlackmarketFighterMultiResultScene"));

            // A later list that shows a fighter where a material was drops the material's look and count.
            string materialId = Player.mPlayerFighterMaterials.Materials[0].Id, fighterId = Player.mPlayerFighters.Fighters[0].Id;
            foreach (string result in new[] { "{\"key\":\"" + materialId + "\",\"value\":5}", "{\"key\":\"" + fighterId + "\",\"value\":-1}" })
            {
                // The current multi-result scene is popped, and the wait lets it leave the top
                // before the next one is pushed.
                SceneManager.Instance.PopScene();
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene().GetType().Name != "BlackmarketFighterMultiResultScene"));
                // The list is parsed into LitJson data and passed under draftResultList.
                SceneManager.Instance.PushScene("BlackmarketFighterMultiResultScene", null,
                    new System.Collections.Generic.Dictionary<string, object> { ["draftResultList"] = LitJson.JsonMapper.ToObject("[" + result + "]") });
                // One frame lets the pushed scene build its list before it is checked.
                Instance.Frame();
            }
            // After the fighter list, the material count text must be gone and the material icon
            // inactive.
            Assert.False(Has("blackmarket_fighter_multi_result/pan_btn_fighter/pan_material/txt_material_count"));
            Assert.False(Scene.FindChildObject(Host.Find("blackmarket_fighter_multi_result/pan_btn_fighter"), "img_material_icon").activeSelf);
        }

        /// <summary>A search the player cannot pay opens the need-more-coins box, whose recharge
        /// button leads to the recharge tab.</summary>
        [Fact]
        public void TooFewCoinsOpenTheNeedMoreCoinsBox()
        {
            // 50 coins is less than the 3000 the senior ten-search costs.
            HomeWithCoins(50);
            OpenBlackmarket("toggle_fighter");
            // Switching to senior is what makes the ten-search cost 3000.
            Do("click blackmarket_fighter/btn_senior");
            Do("click blackmarket_base/btn_search_ten");
            WaitFor("blackmarket_need_more_coins/btn_recharge");
            Assert.Equal("3000", TextOf("blackmarket_need_more_coins/txt_coins"));
            // The refused search took nothing from the server.
            Assert.Equal(50, (int)ServerPlayer()["playerInfo"]["coins"]);

            Do("click blackmarket_need_more_coins/btn_recharge");
            // Both must hold: the recharge list is shown and the need-more-coins box is gone.
            Assert.True(Instance.WaitUntil(() => Has("blackmarket_base/blackmarket_recharge/scroll_rect") && !Has("blackmarket_need_more_coins/btn_recharge")), "the recharge tab did not open");
        }

        /// <summary>An item bought with a count (its price rising with each bought today), up to
        /// the day's limit.</summary>
        [Fact]
        public void ItemIsBoughtWithACountUpToTheDaysLimit()
        {
            HomeWithCoins(200);
            // Counted before buying, so the assert checks only the two bought here.
            int energyItems = ItemCount("210015");
            OpenBlackmarket("toggle_item");
            GameObject row = Row("blackmarket_base/blackmarket_scroll_rect", "blackmarket_gift_cell", "txt_name", Text("name_210015"));
            // The row shows the day's limit of 2.
            Assert.Equal("/2", Scene.FindChildObject(row, "txt_times_all").GetComponent<Text>().text);
            // Invoking the row's own button selects it as the target of btn_buy.
            row.GetComponent<Button>().onClick.Invoke();
            Do("click blackmarket_base/btn_buy");
            WaitFor("blackmarket_buy_count/btn_confirm");
            // One costs 20.
            Assert.Equal("20", TextOf("blackmarket_buy_count/txt_coins"));
            Do("click blackmarket_buy_count/btn_plus");
            Do("click blackmarket_buy_count/btn_plus");
            Assert.Equal("2", TextOf("blackmarket_buy_count/txt_buy_count"));
            // Two cost 50, so the second one bought today costs 30 (50 - 20).
            Assert.Equal("50", TextOf("blackmarket_buy_count/txt_coins"));
            Do("click blackmarket_buy_count/btn_confirm");
            WaitForPrompt(Text("buy_success"));
            Assert.Equal(energyItems + 2, ItemCount("210015"));
            // 200 - 50 = 150 on the client.
            Assert.Equal(150, Player.mPlayerInfo.coins);

            // Looked up again, so the tap goes to the row as it stands after the buy.
            row = Row("blackmarket_base/blackmarket_scroll_rect", "blackmarket_gift_cell", "txt_name", Text("name_210015"));
            row.GetComponent<Button>().onClick.Invoke();
            Do("click blackmarket_base/btn_buy");
            // With both of today's two bought, the client refuses with a prompt and sends nothing,
            // so the server keeps 150.
            WaitForPrompt(Text("can_not_buy_anymore_today"));
            Assert.Equal(150, (int)ServerPlayer()["playerInfo"]["coins"]);

            // The server holds to the day's limit and to its own price, whatever the request says.
            int refused = 0;
            // Sends the buy straight through HttpClient, skipping the client's own limit check,
            // with 0 as its third argument; the error callback records the code.
            HttpClient.BuyStoreItem("210015", 1, 0, data => { }, code => refused = code);
            Assert.True(Instance.WaitUntil(() => refused == (int)HttpError.ErrorNotMeetBuyCondition), "the buy past the limit was not refused");
            // Another item, 210017, sent with the same 0, still takes 20 on the server (150 to
            // 130). UpdateAll copies the answer into the client, so the wait below can see it.
            HttpClient.BuyStoreItem("210017", 1, 0, data => Player.UpdateAll(data));
            Assert.True(Instance.WaitUntil(() => Player.mPlayerInfo.coins == 130), "the row's price was not charged");
        }

        static void SetVip(int vip)
        {
            // Same server write and pause/resume read-back as HomeWithCoins, for the VIP level.
            ServerPlayer()["playerInfo"]["vip"] = vip;
            Do("pause");
            Do("resume");
            Assert.True(Instance.WaitUntil(() => Player.mPlayerInfo.vip == vip), "the VIP level was not read back");
        }

        /// <summary>The gift pack needs VIP 1, from the list and from its information page (which
        /// checks nothing itself: the server refuses); at VIP 1 the information page buys it.</summary>
        [Fact]
        public void GiftPackNeedsVip1FromEitherPage()
        {
            HomeWithCoins(200);
            int packs = ItemCount("220001");
            OpenBlackmarket("toggle_gift_package");
            // At VIP 0 the list refuses the 220001 pack on the client, with a prompt.
            Row("blackmarket_base/blackmarket_scroll_rect", "blackmarket_gift_cell", "txt_name", Text("name_220001")).GetComponent<Button>().onClick.Invoke();
            Do("click blackmarket_base/btn_buy");
            WaitForPrompt(Text("no_enough_vip_level"));

            Do("click blackmarket_base/btn_information");
            WaitFor("blackmarket_gift_info/btn_buy");
            Assert.Equal(Text("gift_information"), TextOf("blackmarket_gift_info_pan/txt_gift_information"));
            Do("click blackmarket_gift_info/btn_buy");
            // The waiting overlay going away means the server has answered; nothing was given and
            // nothing was charged.
            Assert.True(Instance.WaitUntil(() => !Has("waiting")), "no answer");
            Assert.Equal(packs, ItemCount("220001"));
            Assert.Equal(200, (int)ServerPlayer()["playerInfo"]["coins"]);

            // The information page stays open across the reload, so its buy button can be tapped
            // again at VIP 1.
            SetVip(1);
            try
            {
                Do("click blackmarket_gift_info/btn_buy");
                WaitForPrompt(Text("buy_success"));
                Assert.True(Instance.WaitUntil(() => !Has("blackmarket_gift_info/btn_buy")), "the gift information stayed");
                Assert.Equal(packs + 1, ItemCount("220001"));
                // The pack costs 60: 200 - 60 = 140.
                Assert.Equal(140, Player.mPlayerInfo.coins);
            }
            finally
            {
                // VIP goes back to 0 even when an assert fails.
                SetVip(0);
            }
        }

        /// <summary>The first-recharge popup of the home screen leads to the recharge tab. Its pay
        /// items come from the pay center; paying goes to the channel SDK, which answers unpaid:
        /// the screen says so and no coins come.</summary>
        [Fact]
        public void RechargeStaysUnpaid()
        {
            HomeWithCoins(200);
            Do("click home/btn_first_recharge");
            WaitFor("blackmarket_first_recharge/btn_first_recharge");
            Do("click blackmarket_first_recharge/btn_first_recharge");
            // The 30 row appearing shows the pay items have loaded before the 6 row is looked up.
            Row("blackmarket_recharge/scroll_rect", "blackmarket_recharge_cell", "txt_money", "30");
            GameObject row = Row("blackmarket_recharge/scroll_rect", "blackmarket_recharge_cell", "txt_money", "6");
            // The 6 row offers 60 coins.
            Assert.Equal("60", Scene.FindChildObject(row, "txt_buy_coins").GetComponent<Text>().text);
            // The pay answer comes back unpaid, so the failure prompt appears.
            Tap(row, "btn_recharge");
            WaitForPrompt(Text("pay_fail_buy"));
            // Coins stay at 200 on both sides.
            Assert.Equal(200, (int)ServerPlayer()["playerInfo"]["coins"]);
            Assert.Equal(200, Player.mPlayerInfo.coins);
        }

        /// <summary>The first-recharge gift cannot be claimed before a recharge (the button is off
        /// and the server refuses); once the player has recharged (set here on the server) it
        /// can, once.</summary>
        [Fact]
        public void FirstRechargeGiftIsRefusedUntilThePlayerHasRecharged()
        {
            HomeWithCoins(200);
            OpenBlackmarket("toggle_recharge");
            WaitFor("blackmarket_first_recharge_gift/btn_get");
            // The claim button is shown but not interactable before any recharge.
            Assert.False(Host.Find("blackmarket_first_recharge_gift/btn_get").GetComponent<Button>().IsInteractable());
            int refused = 0;
            // Sends the claim directly, past the disabled button; any nonzero error code counts as
            // refused.
            HttpClient.GetFirstRechargeAward(data => { }, code => refused = code);
            Assert.True(Instance.WaitUntil(() => refused != 0), "the claim was not refused");
            // The box is closed so that later taps reach the screen.
            CloseMessageBox();
            Assert.Equal(0, (int)ServerPlayer()["playerInfo"]["firstPayState"]);
            Assert.Equal(200, (int)ServerPlayer()["playerInfo"]["coins"]);

            // State 1 stands for recharged and not yet claimed; the claim below moves it to 2.
            ServerPlayer()["playerInfo"]["firstPayState"] = 1;
            int energyItems = ItemCount("210015"), material = MaterialCount("113001");
            Do("pause");
            Do("resume");
            Assert.True(Instance.WaitUntil(() => Player.mPlayerInfo.firstPayState == 1), "the player was not refreshed");
            // Back home and in again, so the recharge tab is built from the refreshed player.
            Home();
            OpenBlackmarket("toggle_recharge");
            WaitFor("blackmarket_first_recharge_gift/btn_get");
            Do("click blackmarket_first_recharge_gift/btn_get");
            Assert.True(Instance.WaitUntil(() => Player.mPlayerInfo.firstPayState == 2), "the gift was not given");
            // The gift adds 100 coins (200 to 300), two of 210015 and ten of 113001.
            Assert.Equal(300, Player.mPlayerInfo.coins);
            Assert.Equal(energyItems + 2, ItemCount("210015"));
            Assert.Equal(material + 10, MaterialCount("113001"));
            // Claimed once, the button goes away.
            Assert.True(Instance.WaitUntil(() => !Has("blackmarket_first_recharge_gift/btn_get")), "the claimed gift stayed");
        }

        static GameObject BagRow(string itemKey)
        {
            // Bag rows are found by the item's display name.
            return Row("bag_list", "bag_item_infor_cell", "txt_item_name", GameUtils.GetNameByTypeId(itemKey));
        }

        static void OpenBag()
        {
            Do("click home/btn_bag");
            WaitFor("bag_list/btn_back");
        }

        /// <summary>Shows what a pack gave and closes it.</summary>
        static void PackShows(string title, params string[] itemKeys)
        {
            WaitFor("item_pack/btn_confirm");
            Assert.Equal(title, TextOf("item_pack/txt_title"));
            // Each key's row must appear in the pack; Row fails if any is missing.
            foreach (string key in itemKeys) Row("item_pack", "activity_element_cell", "txt_item_name", GameUtils.GetNameByTypeId(key));
            Do("click item_pack/btn_confirm");
            // Waiting for the pack to close keeps the next tap off it.
            Assert.True(Instance.WaitUntil(() => !Has("item_pack/btn_confirm")), "the pack stayed");
        }

        [Fact]
        public void BagOpensGiftPacksChestsRandomAndChooseOnePacks()
        {
            Home();
            // Baselines: coins from the server, the other counts from the client.
            int coins = (int)ServerPlayer()["playerInfo"]["coins"];
            int smallEnergy = ItemCount("210016"), material = MaterialCount("113001"), packs = ItemCount("220001");
            OpenBag();

            // 220001 opens to 880001, 210015 and 20001; the 20001 shows up as a missile that is
            // not innate, with exp 200.
            Tap(BagRow("220001"), "btn_use");
            PackShows(Text("congratulate_get"), "880001", "210015", "20001");
            Assert.Equal(packs - 1, ItemCount("220001"));
            Assert.Contains(Player.mPlayerMissiles.Missiles, m => m.MissileKey == "20001" && m.IsInnateMissile == 0 && m.Exp == 200);

            // 210022 gives 880001 and 210016. Afterwards neither 210022 nor 210026 is left, and
            // the coins have risen by 120.
            Tap(BagRow("210022"), "btn_use");
            PackShows(Text("congratulate_get"), "880001", "210016");
            Assert.Equal(smallEnergy + 1, ItemCount("210016"));
            Assert.Equal(0, ItemCount("210022") + ItemCount("210026"));
            Assert.Equal(coins + 120, Player.mPlayerInfo.coins);

            // 210034 is checked only for opening and being used up, so no contents are named.
            Tap(BagRow("210034"), "btn_use");
            WaitFor("item_pack/btn_confirm");
            Do("click item_pack/btn_confirm");
            Assert.Equal(0, ItemCount("210034"));

            // The choose-one pack's icon previews what it holds; using it picks one.
            Tap(BagRow("210033"), "btn_item");
            WaitFor("item_choose_bag_preview/btn_close");
            Row("item_choose_bag_preview", "activity_element_cell", "txt_item_name", GameUtils.GetNameByTypeId("113001"));
            Do("click item_choose_bag_preview/btn_close");
            Tap(BagRow("210033"), "btn_use");
            WaitFor("item_choose_bag_choose/btn_confirm");
            // Confirming with nothing chosen is refused with a prompt.
            Do("click item_choose_bag_choose/btn_confirm");
            WaitForPrompt(Text("pls_select_one_award"));
            // Tapping the 113001 cell's item button picks that award.
            Tap(Row("item_choose_bag_choose", "activity_element_cell", "txt_item_name", GameUtils.GetNameByTypeId("113001")), "btn_item");
            Do("click item_choose_bag_choose/btn_confirm");
            PackShows(Text("congratulate_get"), "113001");
            // The pick gives ten of 113001 and uses the pack up.
            Assert.Equal(material + 10, MaterialCount("113001"));
            Assert.Equal(0, ItemCount("210033"));
        }

        /// <summary>Energy items add their energy; the pvp badge only refills an empty day, to its max.</summary>
        [Fact]
        public void BagEnergyItemsAddEnergy()
        {
            Home();
            // Baselines for both energies.
            int pve = Player.mPlayerInfo.pveEnergy, pvp = Player.mPlayerInfo.pvpEnergy;
            OpenBag();
            // Numbered works from the cell's name text for 210015, so the path click reaches that
            // cell's use button.
            Do("click bag_item_infor_cell/btn_use#" + Numbered("txt_item_name", GameUtils.GetNameByTypeId("210015")));
            // The prompt is the success text followed by the energy added, 60.
            WaitForPrompt(Text("pve_item_use_success") + 60);
            Assert.Equal(pve + 60, Player.mPlayerInfo.pveEnergy);

            Tap(BagRow("210017"), "btn_use");
            // 210017 adds 5 pvp energy.
            WaitForPrompt(Text("pvp_item_use_success") + 5);
            Assert.Equal(pvp + 5, Player.mPlayerInfo.pvpEnergy);

            Tap(BagRow("210028"), "btn_use");
            // While pvp energy is not empty, the badge is refused with a message box and stays in
            // the bag.
            Assert.Equal(Text("pvp_badge_has_enough"), CloseMessageBox());
            Assert.Equal(1, ItemCount("210028"));
            // Empties pvp energy on the server and sets its full time 100 minutes ahead. The next
            // use is what sends the change to the server.
            ServerPlayer()["playerInfo"]["pvpEnergy"] = 0;
            ServerPlayer()["playerInfo"]["pvpEnergyFullTime"] = DateTimeOffset.UtcNow.AddMinutes(100).ToUnixTimeMilliseconds();
            Tap(BagRow("210028"), "btn_use");
            Assert.True(Instance.WaitUntil(() => ItemCount("210028") == 0), "the badge was not used");
            // The badge refills pvp energy to 10.
            Assert.Equal(10, Player.mPlayerInfo.pvpEnergy);
        }

        /// <summary>The fighter exp item leads to the fighter list, the equipment metals to the
        /// equipment list (screens of later issues: until they exist the bag stays).</summary>
        [Fact]
        public void BagItemsLeadToTheirScreens()
        {
            // Each pair holds an item key and the scene its use should open.
            foreach (string[] use in new[] { new[] { "210032", "FighterListScene" }, new[] { "210029", "EquipmentListScene" } })
            {
                Home();
                OpenBag();
                Tap(BagRow(use[0]), "btn_use");
                // If the game has no such scene type, the bag must stay the current scene instead.
                if (typeof(HomeScene).Assembly.GetType(use[1]) != null)
                    Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene.GetType().Name == use[1]), use[0] + " did not open " + use[1]);
                else
                    Assert.IsType<BagScene>(SceneManager.Instance.CurrentScene);
            }
        }
    }
}
