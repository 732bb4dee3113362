/*
 * Lineup tests that seed the server-side player JSON (Give adds fighters and missiles,
 * SetPlayerInfo changes playerInfo values), open the lineup from the home screen and tap UI
 * objects found at runtime, then check both the client's PlayerData and the server's JSON. Cells
 * are built with repeated names, so the helpers find them under a screen by name and by the text
 * they show, and taps invoke the button's click event directly. Changes to slot count, level or
 * cash are put back in finally blocks through the same resume refresh that set them.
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
    /// <summary>The lineup, its missiles and equipment, the wing positions and the missile
    /// upgrade, from the home screen.</summary>
    public class LineupTests
    {
        /// <summary>
        /// The server's JSON for the logged-in user; edits here are read by the next refresh or
        /// log-in.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        /// <summary>
        /// The first object in the server list whose "id" matches, or null when none does.
        /// </summary>
        static JsonObject ServerById(string list, string id)
        {
            return ServerPlayer()[list].AsArray().OfType<JsonObject>().FirstOrDefault(o => (string)o["id"] == id);
        }

        /// <summary>
        /// The server slot with this slotIndex; First throws if no slot has it.
        /// </summary>
        static JsonObject ServerSlot(int index) { return ServerPlayer()["playerLineupSlots"].AsArray().OfType<JsonObject>().First(s => (int)s["slotIndex"] == index); }

        /// <summary>
        /// Always the client's current player data, read anew on each use.
        /// </summary>
        static PlayerData Player { get { return GameData.Instance.MyPlayerData; } }

        /// <summary>A new fighter of fighterKey (with its innate missile) and a training missile
        /// on the server; the game is entered again to load them. Returns the fighter's id.</summary>
        static string Give(string fighterKey)
        {
            // Home first so the player is loaded and the server record for the uid exists.
            Home();
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first fighter is cloned as a template so every field exists, then the fields
            // that identify and place it are overwritten.
            JsonObject fighter = (JsonObject)ServerPlayer()["playerFighters"][0].DeepClone();
            fighter["id"] = "f" + id;
            fighter["fighterKey"] = fighterKey;
            // An empty slot id and wing index -1 mark the fighter as placed nowhere, which is what
            // the fighter choice lists.
            fighter["lineupSlotId"] = "";
            fighter["wingPositionIndex"] = -1;
            fighter["innateMissileId"] = "m" + id;
            ServerPlayer()["playerFighters"].AsArray().Add(fighter);
            // The innate missile's key comes from the fighter_type table row of this fighter key.
            string innateKey = (string)StandIn.Game.TableRow("fighter_type", fighterKey)["id_innate_missile"];
            // Two missiles share the suffix: for suffix "ab12cd34" the innate one is "mab12cd34"
            // and the training 22001 one is "tab12cd34", only the first flagged innate.
            foreach (string key in new[] { innateKey, "22001" })
                ServerPlayer()["playerMissiles"].AsArray().Add(new JsonObject { ["id"] = key == "22001" ? "t" + id : "m" + id, ["missileKey"] = key,
                    ["lineupSlotId"] = "", ["isInnateMissile"] = key == "22001" ? 0 : 1, ["level"] = 1, ["exp"] = 0, ["expInCurrentLevel"] = 0 });
            // Entering the game again loads the added fighter and missiles into the client.
            EnterGame();
            return "f" + id;
        }

        /// <summary>Sets a playerInfo value on the server; resuming the game refreshes it.</summary>
        static void SetPlayerInfo(string key, int value)
        {
            // The server value is changed, then a pause and resume makes the client fetch the
            // player again.
            ServerPlayer()["playerInfo"][key] = value;
            Do("pause");
            Do("resume");
            // The client property of the same name is read by reflection and widened to long, so
            // it compares with the int whatever integer type it has.
            Assert.True(Instance.WaitUntil(() => Convert.ToInt64(Player.mPlayerInfo.GetType().GetProperty(key).GetValue(Player.mPlayerInfo)) == value), "the player was not refreshed");
        }

        static void OpenLineup()
        {
            Home();
            Do("click home/btn_lineup");
            // The auto-mount button showing is taken as the lineup screen being ready.
            WaitFor("pan_information_buttons/btn_auto_mount");
        }

        /// <summary>The active objects named name under the newest active under.</summary>
        static GameObject[] All(string under, string name)
        {
            // GetComponentsInChildren without includeInactive returns only active objects, so
            // hidden cells are skipped.
            return Host.Find(under).GetComponentsInChildren<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray();
        }

        /// <summary>The active object named name under under that shows text in one of its texts.</summary>
        static GameObject Showing(string under, string name, string text)
        {
            // Throws if no matching object shows the text, which fails the test at the lookup.
            return All(under, name).First(g => g.GetComponentsInChildren<Text>().Any(t => t.text == text));
        }

        /// <summary>
        /// Invokes the click directly, on go itself or on its named child, then gives the screen
        /// 0.2 of waiting to react.
        /// </summary>
        static void Tap(GameObject go, string button = null)
        {
            (button == null ? go : Scene.FindChildObject(go, button)).GetComponent<Button>().onClick.Invoke();
            Do("wait 0.2");
        }

        static string Prompt()
        {
            // Waits for the prompt, reads it, then waits until it goes away so a later prompt is
            // not mistaken for this one.
            WaitFor("prompt/txt_prompt");
            string text = TextOf("prompt/txt_prompt");
            Assert.True(Instance.WaitUntil(() => !Has("prompt/txt_prompt")), "the prompt stayed");
            return text;
        }

        /// <summary>A fighter of the fighter choice, tapped; back on the lineup.</summary>
        static void ChooseFighter(string fighterId)
        {
            WaitFor("lineup_fighter_select/btn_back");
            // The fighter's cell is found by the name it shows.
            GameObject button = Showing("lineup_fighter_select", "pan_btn_fighter", Player.mPlayerFighters.GetFighterByObjId(fighterId).GetName());
            // Some cells carry the Button themselves; otherwise the first child Button is tapped.
            Tap(button.GetComponent<Button>() != null ? button : button.GetComponentInChildren<Button>().gameObject);
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene() is LineupBaseScene), "the lineup did not come back");
        }

        /// <summary>The swap tab's cell of the slot at index, filled or empty.</summary>
        static GameObject SwapCell(int index)
        {
            // The cell's index text is one-based, so slot 0 is the cell showing "1"; only cells
            // whose parent name starts with lineup_fighter_swap count.
            return All("lineup_base", "txt_index").First(t => t.transform.parent.name.StartsWith("lineup_fighter_swap") && t.GetComponent<Text>().text == (index + 1).ToString()).transform.parent.gameObject;
        }

        /// <summary>Drags the fighter of one swap cell onto another cell, as the pointer does.</summary>
        static void Drag(GameObject from, GameObject to)
        {
            // Host.Drag returns false when nothing could be dragged, which fails the test here.
            Assert.True(Host.Drag(Scene.FindChildObject(from, "img_fighter"), to), "nothing to drag");
            Do("wait 0.2");
        }

        [Fact]
        public void PutAFighterInASlotAndSwapTwoSlots()
        {
            // A new 14001 fighter that is in no slot.
            string id = Give("14001");
            int used = Player.mPlayerLineupSlots.LineupSlots.Count(s => s.FighterId != "");
            int count = Player.mPlayerInfo.lineupSlotCount;
            try
            {
                // One more slot than are filled, so exactly one empty slot can take a fighter.
                SetPlayerInfo("lineupSlotCount", used + 1);
                OpenLineup();
                // The first empty slot is where the unlock button below puts the fighter.
                int index = Player.mPlayerLineupSlots.LineupSlots.FindIndex(s => s.FighterId == "");
                Tap(All("lineup_base", "lineup_information_unlock_button")[0]);
                ChooseFighter(id);
                // The slot and the fighter point at each other, on the server and on the client.
                Assert.Equal(id, (string)ServerSlot(index)["fighterId"]);
                Assert.Equal((string)ServerSlot(index)["id"], (string)ServerById("playerFighters", id)["lineupSlotId"]);
                Assert.Equal(Player.mPlayerLineupSlots.LineupSlots[index].Id, Player.mPlayerFighters.GetFighterByObjId(id).LineupSlotId);

                // Slot 0's fighter before the swap, expected in the other slot after it.
                string first = (string)ServerSlot(0)["fighterId"];
                Do("click lineup_base/toggle_swap");
                // Dragging slot 0's fighter onto the new fighter's cell swaps the two slots.
                Drag(SwapCell(0), SwapCell(index));
                Assert.True(Instance.WaitUntil(() => Player.mPlayerLineupSlots.LineupSlots[0].FighterId == id), "the slots were not swapped");
                Assert.Equal(id, (string)ServerSlot(0)["fighterId"]);
                Assert.Equal(first, (string)ServerSlot(index)["fighterId"]);
                Do("click lineup_base/btn_back");
                // Reopened so the swap tab is rebuilt from stored data.
                OpenLineup();
                Do("click lineup_base/toggle_swap");
                // The tab may be remembered from before, so the first click can turn it off; a
                // second click brings the cells back.
                if (!Has("lineup_fighter_swap_cell/txt_index")) Do("click lineup_base/toggle_swap");
                Assert.Equal(Player.mPlayerFighters.GetFighterByObjId(id).GetName(), Scene.FindChildObject(SwapCell(0), "txt_fighter_name").GetComponent<Text>().text);
            }
            finally
            {
                // The slot count is restored even if an assertion failed.
                SetPlayerInfo("lineupSlotCount", count);
            }
        }

        [Fact]
        public void FighterChoiceBuildsTheCellsPastItsFirstViewWhenScrolled()
        {
            Home();
            while (Player.mPlayerFighters.Fighters.Count(f => f.LineupSlotId == "" && f.WingPositionIndex == -1) < 4) Give("12001");
            OpenLineup();
            Do("click pan_information_buttons/btn_replace");
            WaitFor("lineup_fighter_select/btn_back");
            GameObject[] firstView = All("lineup_fighter_select", "pan_btn_fighter");
            // The scroll command moves the view far enough that none of the first cells stay in
            // sight.
            Do("scroll lineup_fighter_select/scroll_rect 1 0");
            GameObject[] lastView = All("lineup_fighter_select", "pan_btn_fighter");
            Assert.NotEmpty(lastView);
            // Intersect compares object references, so an empty result means the cells now shown
            // are different objects from the first ones.
            Assert.Empty(lastView.Intersect(firstView));
            Do("click lineup_fighter_select/btn_back");
        }

        [Fact]
        public void ArmASlotWithAMissileCannonCoatAndArmor()
        {
            OpenLineup();
            // The tutorial account owns a 13001 fighter; its slot is found after its button is
            // tapped.
            string tutorialFighter = Player.mPlayerFighters.Fighters.First(f => f.FighterKey == "13001").Id;
            Tap(Showing("lineup_base", "lineup_information_fighter_button", Text("name_13001")));
            LineupSlot slot = Player.mPlayerLineupSlots.LineupSlots.First(s => s.FighterId == tutorialFighter);

            // The empty missile cell is the one showing the add-missile text.
            Tap(Showing("lineup_base", "missile_cell_empty", Text("add_missile")), "btn_missile");
            WaitFor("lineup_missile_select/btn_back");
            Tap(Showing("lineup_missile_select", "missile_cell", Text("name_24001")), "btn_missile");
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene() is LineupBaseScene), "the lineup did not come back");
            // The chosen missile's id is expected in the slot's missile2Id, and the missile points
            // back at the slot on the server.
            Assert.Equal("m2", slot.Missile2Id);
            Assert.Equal("m2", (string)ServerById("playerLineupSlots", slot.Id)["missile2Id"]);
            Assert.Equal(slot.Id, (string)ServerById("playerMissiles", "m2")["lineupSlotId"]);

            // Positions 0, 1, 2 hold armor, coat and cannon.
            string[] names = { "name_53001", "name_44001", "name_30001" };
            // The three arrays line up by position: add_equipment0 goes with name_53001 and
            // armorId, and so on.
            string[] fields = { "armorId", "coatId", "cannonId" };
            for (int i = 0; i < 3; i++)
            {
                // Attack before each piece, compared only after the cannon.
                int attack = Player.mPlayerFighters.GetFighterByObjId(tutorialFighter).Attack;
                Tap(Showing("lineup_base", "missile_cell_empty", Text("add_equipment" + i)), "btn_missile");
                WaitFor("lineup_equipment_select/btn_back");
                Tap(Showing("lineup_equipment_select", "equipment_cell", Text(names[i])), "btn_equipment");
                Assert.True(Instance.WaitUntil(() => SceneManager.Instance.GetTopScene() is LineupBaseScene), "the lineup did not come back");
                // The slot's equipment list is in position order, so index i holds the piece just
                // chosen.
                string equipmentId = slot.EquipmentIdList[i];
                Assert.Equal(equipmentId, (string)ServerById("playerLineupSlots", slot.Id)[fields[i]]);
                Assert.Equal(slot.Id, (string)ServerById("playerEquipments", equipmentId)["lineupSlotId"]);
                if (i == 2) Assert.True(Player.mPlayerFighters.GetFighterByObjId(tutorialFighter).Attack > attack, "the cannon did not add attack");
            }
        }

        [Fact]
        public void OpenTheNextWingPositionAndPlaceAFighter()
        {
            string id = Give("15032");
            OpenLineup();
            Do("click lineup_base/toggle_wing");
            // Positions are numbered from 1 on screen, so with two open the next button is
            // btn_wing_position3.
            int open = Player.mPlayerWingPositions.FighterIdList.Count;
            Do("click pan_wing/btn_wing_position" + (open + 1));
            // Opening is done when the new position's label shows the empty text.
            Assert.True(Instance.WaitUntil(() => TextOf("pan_wing/txt_wing_position" + (open + 1)) == Text("wing_position_empty")), "the position did not open");
            // The server list grows by one entry for the opened position.
            Assert.Equal(open + 1, ServerPlayer()["playerWingPosition"]["fighterIdList"].AsArray().Count);

            // Clicking the now empty position opens the fighter choice.
            Do("click pan_wing/btn_wing_position" + (open + 1));
            ChooseFighter(id);
            // The fighter lands at list index open, the zero-based index of the position just
            // opened, and its own wing index matches on both sides.
            Assert.Equal(id, (string)ServerPlayer()["playerWingPosition"]["fighterIdList"][open]);
            Assert.Equal(open, (int)ServerById("playerFighters", id)["wingPositionIndex"]);
            Assert.Equal(open, Player.mPlayerFighters.GetFighterByObjId(id).WingPositionIndex);
            Assert.Equal(Player.mPlayerFighters.GetFighterByObjId(id).GetName(), TextOf("pan_wing/txt_wing_position" + (open + 1)));
        }

        /// <summary>The tutorial fighter's innate missile, from the lineup to the upgrade screen.</summary>
        static Missile OpenUpgrade()
        {
            // Opens the lineup, taps the tutorial fighter, then its innate missile's cell and the
            // upgrade button; returns that missile from the client.
            OpenLineup();
            Fighter fighter = Player.mPlayerFighters.Fighters.First(f => f.FighterKey == "13001");
            Tap(Showing("lineup_base", "lineup_information_fighter_button", fighter.GetName()));
            Tap(Showing("lineup_base", "missile_cell", Text("name_23001")), "btn_missile");
            Do("click missile_information/btn_upgrade");
            WaitFor("missile_upgrade/btn_confirm");
            return Player.mPlayerMissiles.GetMissileByObjectId(fighter.InnateMissileId);
        }

        [Fact]
        public void UpgradeAMissileWithOthers()
        {
            // Give also adds a training missile 22001 to feed the upgrade.
            Give("12001");
            int level = Player.mPlayerInfo.level;
            try
            {
                // Level 2 so the missile has a next level to reach.
                SetPlayerInfo("level", 2);
                Missile missile = OpenUpgrade();
                long exp = missile.Exp;
                // The first empty material cell opens the missile choice.
                Tap(All("missile_upgrade", "missile_cell_empty")[0], "btn_missile");
                WaitFor("missile_select/btn_confirm");
                // Two training missiles are picked as material.
                GameObject[] training = All("missile_select", "missile_cell").Where(g => g.GetComponentsInChildren<Text>().Any(t => t.text == Text("name_22001"))).Take(2).ToArray();
                Assert.Equal(2, training.Length);
                foreach (GameObject card in training) Tap(card, "btn_missile");
                Do("click missile_select/btn_confirm");
                WaitFor("missile_upgrade/btn_confirm");
                // Two training missiles cost 400 cash.
                Assert.Equal("400", TextOf("missile_upgrade/txt_expend_cash"));
                // The new player's missile starts level 1 (300 exp of rating 3); the 200 more go on to level 2's 600.
                Assert.Equal("1", TextOf("missile_information_pan/txt_level"));
                Assert.Equal("1", TextOf("missile_information_pan/txt_level_change"));
                // The 200 exp the two add are shown against the 600 needed.
                Assert.Equal("200/600", TextOf("missile_information_pan/txt_exp_change"));

                int cash = (int)ServerPlayer()["playerInfo"]["cash"];
                int count = Player.mPlayerMissiles.Missiles.Count;
                Do("click missile_upgrade/btn_confirm");
                // Both material missiles are used up on the client.
                Assert.True(Instance.WaitUntil(() => Player.mPlayerMissiles.Missiles.Count == count - 2), "the missiles were not used up");
                // The innate missile gained 200 exp on server and client, and the server took 400
                // cash.
                Assert.Equal(exp + 200, (long)ServerById("playerMissiles", missile.Id)["exp"]);
                Assert.Equal(exp + 200, missile.Exp);
                Assert.Equal(cash - 400, (int)ServerPlayer()["playerInfo"]["cash"]);
            }
            finally
            {
                SetPlayerInfo("level", level);
            }
        }

        /// <summary>At the missile's highest level for the player's level nothing can be added;
        /// without the cash the upgrade is not sent.</summary>
        [Fact]
        public void MissileUpgradeNeedsALevelToReachAndTheCash()
        {
            Give("12001");
            int level = Player.mPlayerInfo.level;
            int cash = (int)Player.mPlayerInfo.cash;
            try
            {
                // At level 1 the missile is already at its highest level, so auto choose refuses
                // with a prompt.
                SetPlayerInfo("level", 1);
                OpenUpgrade();
                Do("click missile_upgrade/btn_auto_choose");
                Assert.Equal(Text("reach_missile_max_level"), Prompt());

                SetPlayerInfo("level", 2);
                // Level 2 allows adding, but 10 cash is below the upgrade cost.
                SetPlayerInfo("cash", 10);
                OpenUpgrade();
                Do("click missile_upgrade/btn_auto_choose");
                int count = Player.mPlayerMissiles.Missiles.Count;
                Do("click missile_upgrade/btn_confirm");
                Assert.Equal(Text("not_enough_cash"), Prompt());
                // The server still holds the same number of missiles, so no upgrade request
                // consumed any.
                Assert.Equal(count, ServerPlayer()["playerMissiles"].AsArray().Count);
            }
            finally
            {
                SetPlayerInfo("level", level);
                SetPlayerInfo("cash", cash);
            }
        }

        /// <summary>An empty slot opens only while fewer than lineupSlotCount slots hold a fighter,
        /// and only the next one in order.</summary>
        [Fact]
        public void SlotsOpenInOrderAndUpToTheLineupSlotCount()
        {
            Give("12001");
            int used = Player.mPlayerLineupSlots.LineupSlots.Count(s => s.FighterId != "");
            int count = Player.mPlayerInfo.lineupSlotCount;
            try
            {
                // The slot count equals the filled slots, so no empty slot can be opened.
                SetPlayerInfo("lineupSlotCount", used);
                OpenLineup();
                GameObject next = All("lineup_base", "lineup_information_unlock_button")[0];
                // A closed slot does not show the choose-fighter text.
                Assert.NotEqual(Text("choose_fighter_to_lineup_slot_front"), Scene.FindChildObject(next, "txt_unlock_level").GetComponent<Text>().text);
                Tap(next);
                // The tap leaves the lineup on top instead of opening the choice.
                Assert.IsType<LineupBaseScene>(SceneManager.Instance.GetTopScene());

                // Two free slots now, to check that they open only in order.
                SetPlayerInfo("lineupSlotCount", used + 2);
                OpenLineup();
                Assert.True(used <= 2, "the order rule is for the first three slots");
                // The second empty slot is skipped over the first, so tapping it does nothing.
                Tap(All("lineup_base", "lineup_information_unlock_button")[1]);
                Assert.IsType<LineupBaseScene>(SceneManager.Instance.GetTopScene());
                // The first empty slot opens the fighter choice.
                Tap(All("lineup_base", "lineup_information_unlock_button")[0]);
                WaitFor("lineup_fighter_select/btn_back");
            }
            finally
            {
                SetPlayerInfo("lineupSlotCount", count);
            }
        }
    }
}
