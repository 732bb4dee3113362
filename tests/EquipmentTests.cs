/*
 * Drives the equipment screens of the running game through TestHost commands and checks both what
 * the screens show and the player record on the server, which ServerPlayer reads anew on every
 * call. The helpers build on each other: OpenList goes home and opens the list, TapCard picks a
 * card and maps it to an equipment id, and OpenEnhance chains the two into the enhance screen.
 * Tests that change the player's cash or level through SetPlayerInfo put the old value back in a
 * finally block, so the tests after them find the same player. Prompt consumes each toast fully,
 * so one prompt's text is not read twice.
 */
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
    /// <summary>The equipment list, enhance, reforge and melt, from the home screen.</summary>
    public class EquipmentTests
    {
        /// <summary>
        /// Looks the record up by the current user's UID on each call, so every value read reflects
        /// the server after the latest request.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        static int ServerCash() { return (int)ServerPlayer()["playerInfo"]["cash"]; }

        static JsonObject ServerEquipment(string id)
        {
            // Returns null when no equipment has the id, which the melt test relies on to prove
            // the equipment was deleted.
            return ServerPlayer()["playerEquipments"].AsArray().OfType<JsonObject>().FirstOrDefault(e => (string)e["id"] == id);
        }

        /// <summary>Sets the player's cash or level on the server; resuming the game refreshes it.</summary>
        static void SetPlayerInfo(string key, int value)
        {
            // Only the server record changes here, and the client keeps its old copy until the
            // pause and resume below make it refresh.
            ServerPlayer()["playerInfo"][key] = value;
            Do("pause");
            Do("resume");
            // Blocks until the client's own player data holds the new value, so a caller never
            // acts on stale cash or level; any key other than "cash" is compared against the
            // level.
            Assert.True(Instance.WaitUntil(() => key == "cash" ? GameData.Instance.MyPlayerData.mPlayerInfo.cash == value : GameData.Instance.MyPlayerData.mPlayerInfo.level == value), "the player was not refreshed");
        }

        /// <summary>The equipment list, from the home screen.</summary>
        static void OpenList()
        {
            // Starting from the home screen lets the list open the same way whatever screen the
            // previous test left.
            Home();
            Do("click home/btn_equipment");
            WaitFor("equipment_list/btn_melt");
        }

        /// <summary>Taps the first card of the equipment named textKey (in no lineup slot when
        /// free); returns that equipment's id.</summary>
        static string TapCard(string textKey, bool free = false)
        {
            // Walks every descendant of the list for a cell whose name label matches the localized
            // text; with free set, cells showing pan_equipped are skipped, and First throws when
            // none is left, failing the test.
            GameObject card = Host.Find("equipment_list").GetComponentsInChildren<Transform>().Select(t => t.gameObject)
                .First(g => g.name == "equipment_cell" && Scene.FindChildObject(g, "txt_equipment_name").GetComponent<Text>().text == Text(textKey)
                    && !(free && Scene.FindChildObject(g, "pan_equipped").activeSelf));
            // The index is the count of equipment_cell siblings placed before the card, so the
            // third cell gives 2; this relies on the cells being in the same order as the client's
            // Equipments list.
            int index = card.transform.parent.GetComponentsInChildren<Transform>().Count(t => t.name == "equipment_cell" && t.GetSiblingIndex() < card.transform.GetSiblingIndex());
            string id = GameData.Instance.MyPlayerData.mPlayerEquipments.Equipments[index].Id;
            Scene.FindChildObject(card, "btn_equipment").GetComponent<Button>().onClick.Invoke();
            // The short wait lets the tap's screen change start before the caller looks for the
            // next screen.
            Do("wait 0.1");
            return id;
        }

        /// <summary>The equipment named textKey from the list, its information, then the enhance screen.</summary>
        static string OpenEnhance(string textKey)
        {
            OpenList();
            string id = TapCard(textKey);
            WaitFor("equipment_information/btn_enhance");
            Do("click equipment_information/btn_enhance");
            WaitFor("equipment_enhance/btn_enhance");
            return id;
        }

        /// <summary>
        /// Waits for a toast, keeps its text, then waits until it is gone, so the next call cannot
        /// mistake the same toast for a new one.
        /// </summary>
        static string Prompt()
        {
            WaitFor("prompt/txt_prompt");
            string text = TextOf("prompt/txt_prompt");
            Assert.True(Instance.WaitUntil(() => !Has("prompt/txt_prompt")), "the prompt stayed");
            return text;
        }

        [Fact]
        public void EnhanceRaisesTheLevelForCash()
        {
            string id = OpenEnhance("name_30001");
            int level = (int)ServerEquipment(id)["level"];
            int cash = ServerCash();
            Do("click equipment_enhance/btn_enhance");
            // The label is polled first, because the server value is only checked once the screen
            // has caught up.
            Assert.True(Instance.WaitUntil(() => TextOf("equipment_enhance/equipment_information_pan/txt_level") == (level + 1).ToString()), "the level did not rise");
            Assert.Equal(level + 1, (int)ServerEquipment(id)["level"]);
            // One enhance from this starting level costs exactly 200 cash.
            Assert.Equal(cash - 200, ServerCash());
        }

        /// <summary>The level stops at twice the player's level (then the information shows the
        /// grey button); without the cash nothing is sent.</summary>
        [Fact]
        public void EnhanceStopsAtTheCapAndWithoutCash()
        {
            string id = OpenEnhance("name_53001");
            // The cap is twice the client's player level, so a level-5 player caps equipment at
            // 10.
            int cap = 2 * GameData.Instance.MyPlayerData.mPlayerInfo.level;
            while ((int)ServerEquipment(id)["level"] < cap)
            {
                int level = (int)ServerEquipment(id)["level"];
                Do("click equipment_enhance/btn_enhance");
                Assert.True(Instance.WaitUntil(() => (int)ServerEquipment(id)["level"] == level + 1), "the level did not rise");
                // Each successful enhance shows a toast; consuming it here keeps the final Prompt
                // below from reading a leftover.
                Prompt();
            }
            // One more click at the cap must be refused with enhance_to_max_level and must leave
            // the level unchanged.
            Do("click equipment_enhance/btn_enhance");
            Assert.Equal(Text("enhance_to_max_level"), Prompt());
            Assert.Equal(cap, (int)ServerEquipment(id)["level"]);
            OpenList();
            TapCard("name_53001");
            Do("click equipment_information/btn_enhance_gray");
            Assert.Equal(Text("enhance_to_max_level"), Prompt());

            // Saved so the finally block can put the player's cash back even when an assertion
            // fails.
            int cash = ServerCash();
            try
            {
                SetPlayerInfo("cash", 100);
                string other = OpenEnhance("name_44001");
                Do("click equipment_enhance/btn_enhance");
                Assert.Equal(Text("not_enough_cash"), Prompt());
                // The refused enhance sent nothing, because the other equipment is still at level
                // 1 on the server.
                Assert.Equal(1, (int)ServerEquipment(other)["level"]);
            }
            finally
            {
                SetPlayerInfo("cash", cash);
            }
        }

        /// <summary>Reforge opens at level 3 and for rating 4 and up; each spends the metal and
        /// raises its percent, until the metal runs short.</summary>
        [Fact]
        public void ReforgeSpendsMetalAndRaisesThePercent()
        {
            OpenList();
            // The current level is saved before the try, so the finally block can put it back.
            int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;
            try
            {
                // Level 2 is one short of the unlock level 3 that the prompt names.
                SetPlayerInfo("level", 2);
                TapCard("name_44001");
                Do("click equipment_information/btn_reforge");
                Assert.Equal(string.Format(Text("reforge_unlock_at_level"), 3), Prompt());

                SetPlayerInfo("level", 3);
                Do("click equipment_information/btn_back");
                TapCard("name_30001");
                Do("click equipment_information/btn_reforge");
                Assert.Equal(Text("can_not_reforge_equipment_rating_low_than_four"), Prompt());
                Do("click equipment_information/btn_back");

                string id = TapCard("name_44001");
                Do("click equipment_information/btn_reforge");
                WaitFor("equipment_reforge/btn_reforge1");
                int percent = (int)ServerEquipment(id)["alIncreasePercent"];
                Item aluminium = GameData.Instance.MyPlayerData.mPlayerItems.GetItemByTypeId(Item.kAlMetalId);
                // Each reforge spends 4 of the aluminium item, so the loop runs count / 4 times; a
                // count of 10 gives two reforges (10, then 6) and leaves 2, too few for the click
                // after the loop.
                for (int count = aluminium.Count; count >= 4; count -= 4)
                {
                    Do("click equipment_reforge/btn_reforge1");
                    Assert.Equal(Text("reforge_success"), Prompt());
                    // Each success raises the percent by exactly one, and the pre-increment keeps
                    // the running value for the label check and the final assertion.
                    Assert.Equal(++percent, (int)ServerEquipment(id)["alIncreasePercent"]);
                    Assert.Equal(percent + "%", TextOf("equipment_reforge/equipment_information_pan/txt_al_percent"));
                }
                Do("click equipment_reforge/btn_reforge1");
                Assert.Equal(Text("material_not_enough"), Prompt());
                // The refused reforge leaves the server percent where the last success put it.
                Assert.Equal(percent, (int)ServerEquipment(id)["alIncreasePercent"]);
            }
            finally
            {
                SetPlayerInfo("level", level);
            }
        }

        [Fact]
        public void MeltTurnsEquipmentIntoCash()
        {
            OpenList();
            // After btn_melt, tapping a card selects it for melting, and txt_melt_cash shows the
            // cash it yields instead of opening the information screen.
            Do("click equipment_list/btn_melt");
            // free skips cards shown as equipped, so only an unequipped copy is picked.
            string id = TapCard("name_30001", true);
            Assert.Equal("100", TextOf("equipment_list/txt_melt_cash"));
            int cash = ServerCash();
            int count = GameData.Instance.MyPlayerData.mPlayerEquipments.Equipments.Count;
            Do("click equipment_list/btn_melt_confirm");
            // The melt needs a second confirmation in a two-button message box.
            WaitFor("message_box_two_button/btn_confirm");
            Do("click message_box_two_button/btn_confirm");
            Assert.Equal(Text("melt_equipment_success"), Prompt());
            Assert.Null(ServerEquipment(id));
            // The cash gained equals the 100 the melt screen showed.
            Assert.Equal(cash + 100, ServerCash());
            Assert.Equal(count - 1, GameData.Instance.MyPlayerData.mPlayerEquipments.Equipments.Count);
            // The list is redrawn with one fewer cell, matching the client's equipment count.
            Assert.Equal(count - 1, Host.Find("equipment_list").GetComponentsInChildren<Transform>().Count(t => t.name == "equipment_cell"));
        }
    }
}
