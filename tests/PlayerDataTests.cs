/*
 * Checks the shipped data tables and the player model that is built from server documents. The
 * first test loads the tables through the managers and reads columns that loading derives. The
 * second test gives PlayerData the full document from PlayerDocument.json. It then applies deltas
 * that add, change, spend and delete records, and reads the results through the getters that
 * screens use.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using Xunit;

namespace Britero.Tests
{
    /// <summary>The data tables and the player data every screen reads.</summary>
    public class PlayerDataTests
    {
        /// <summary>
        /// Each call reads and parses the file again, so a test can change the result without
        /// affecting other reads.
        /// </summary>
        static JsonData Document()
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerDocument.json")));
        }

        [Fact]
        public void ShippedTablesLoadWithTheirDerivedColumns()
        {
            TestHost.Instance.Frame();
            DataMgr.Instance.LoadAll();
            BattleDataMgr.Instance.Preload();
            // LoadAll splits a fighter type's partnership list and its ability's effect list.
            JsonData fighterType = DataMgr.Instance.FighterType["12001"];
            // Loading turns the row's partnership list into a JSON array, and this row's array has
            // two entries.
            Assert.True(fighterType["_partnerships"].IsArray);
            Assert.Equal(2, fighterType["_partnerships"].Count);
            Assert.Equal(2, BattleDataMgr.Instance.FirstBattleData.Count);
            Assert.Equal("010101", (string)BattleDataMgr.Instance.LevelData[0]["id"]);
        }

        [Fact]
        public void FullDocumentThenDeltaUpdateThePlayerAsScreensReadIt()
        {
            TestHost.Instance.Frame();
            var player = new PlayerData();
            player.UpdateAll(Document());

            Assert.Equal(1, player.mPlayerInfo.level);
            Assert.Equal(8, player.mPlayerLineupSlots.LineupSlots.Count);
            Fighter fighter = player.mPlayerFighters.GetFighterByObjId("f1");
            Assert.Equal("f1", player.mPlayerLineupSlots.LineupSlots[0].FighterId);
            int attack = fighter.Attack;
            // Nothing is mounted on the fighter's slot yet, so its attack is the basic value
            // alone.
            Assert.Equal(fighter.BasicAttack, attack);

            // A cannon mounted on the fighter's slot adds its value to the fighter's attack; a
            // second fighter comes, an item is spent.
            var delta = JsonMapper.ToObject(@"{
                ""updatedEquipments"": [{""id"":""e1"",""equipmentKey"":""30001"",""lineupSlotId"":""ls1"",""level"":1,
                    ""alIncreasePercent"":0,""mgIncreasePercent"":0,""tiIncreasePercent"":0}],
                ""updatedLineupSlots"": [{""id"":""ls1"",""slotIndex"":0,""fighterId"":""f1"",""missile1Id"":""m1"",""missile2Id"":"""",
                    ""missile3Id"":"""",""cannonId"":""e1"",""coatId"":"""",""armorId"":""""}],
                ""updatedItems"": []
            }");
            // The ToJson/ToObject round trip makes a separate copy of the first fighter. The copy
            // gets a new id and an empty slot, so it joins as a spare fighter.
            JsonData secondFighter = JsonMapper.ToObject(Document()["playerFighters"][0].ToJson());
            secondFighter["id"] = "f2";
            secondFighter["lineupSlotId"] = "";
            // Add on an empty JsonData turns it into an array that holds the new fighter.
            delta["updatedFighters"] = new JsonData();
            delta["updatedFighters"].Add(secondFighter);
            JsonData item = JsonMapper.ToObject(Document()["playerItems"][0].ToJson());
            // A count of zero removes the item, so a later lookup of its type gives null.
            item["count"] = 0;
            delta["updatedItems"].Add(item);
            player.UpdateAll(delta);

            Equipment cannon = player.mPlayerEquipments.GetEquipmentByObjectId("e1");
            Assert.True(cannon.BufValue > 0);
            // Slot ls1 names cannon e1 and e1 names slot ls1, so the attack that f1 had before the
            // delta now gains the cannon's BufValue.
            Assert.Equal(attack + cannon.BufValue, player.mPlayerFighters.GetFighterByObjId("f1").Attack);
            Assert.Equal(2, player.mPlayerFighters.Fighters.Count);
            Assert.Null(player.mPlayerItems.GetItemByTypeId((string)item["itemKey"]));

            // A delete entry needs only the id, and the other fighters stay.
            player.UpdateAll(JsonMapper.ToObject(@"{""deletedFighters"":[{""id"":""f2""}]}"));
            Assert.Null(player.mPlayerFighters.GetFighterByObjId("f2"));
            Assert.Single(player.mPlayerFighters.Fighters);
        }
    }
}
