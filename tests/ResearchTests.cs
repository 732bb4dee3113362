using System.Linq;
using System.Text.Json.Nodes;
using Example;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>Research: opened from the home screen, fed fighters and materials, upgraded.</summary>
    public class ResearchTests
    {
        /// <summary>
        /// Edits to this object reach the game only when the game reads the player again, which
        /// happens on entering the game or on resuming.
        /// </summary>
        static JsonObject ServerPlayer() { return StandIn.Game.PlayerByUid(Game.Instance.ucUser.UIDString); }

        static string Swift { get { return Text("name_12001"); } }

        /// <summary>The home player at `level`, its researches at level 0, with two spare fighters
        /// (Swift, rating 2; Falcon, rating 3) and a stack of five Swift materials; entered again
        /// so the game holds them. Gives back the level it had.</summary>
        static int Prepare(int level)
        {
            Home();
            JsonObject player = ServerPlayer();
            // The old level is kept so that the caller can pass it to RestoreLevel.
            int oldLevel = (int)player["playerInfo"]["level"];
            player["playerInfo"]["level"] = level;
            foreach (JsonObject research in player["playerResearchs"].AsArray().OfType<JsonObject>())
            {
                research["level"] = 0;
                // Exp is written as a long, the type the later assertions read it back as.
                research["exp"] = 0L;
            }
            JsonArray fighters = player["playerFighters"].AsArray();
            // A spare fighter has no lineup slot and a wing position of -1. ToArray takes a
            // snapshot first, because removing from the JsonArray while enumerating it would
            // change the collection being walked.
            foreach (JsonObject spare in fighters.OfType<JsonObject>().Where(f => (string)f["lineupSlotId"] == "" && (int)f["wingPositionIndex"] == -1).ToArray()) fighters.Remove(spare);
            foreach (string key in new[] { "12001", "13001" })
            {
                // A JsonNode can belong to only one parent, so the kept fighter is deep-cloned
                // rather than added again. The clone keeps the fighter's other fields.
                JsonObject fighter = (JsonObject)fighters[0].DeepClone();
                fighter["id"] = "research" + key;
                fighter["fighterKey"] = key;
                fighter["lineupSlotId"] = "";
                fighter["exp"] = 0;
                fighters.Add(fighter);
            }
            // The material list is replaced, not added to, so the detail screen shows only this
            // one stack.
            player["playerFighterMaterials"] = new JsonArray(new JsonObject { ["id"] = "research112001", ["fighterMaterialKey"] = "112001", ["count"] = 5 });
            // Logging in again makes the game load the edited document; Home then returns to the
            // home screen.
            EnterGame();
            Home();
            return oldLevel;
        }

        /// <summary>The player's level back as it was (read again on resuming).</summary>
        static void RestoreLevel(int level)
        {
            ServerPlayer()["playerInfo"]["level"] = level;
            Do("pause");
            Do("resume");
            // WaitUntil fails the test if the client never picks up the restored level.
            Assert.True(Instance.WaitUntil(() => GameData.Instance.MyPlayerData.mPlayerInfo.level == level), "the level was not read again");
        }

        /// <summary>The newest cell named `cell` whose Text `label` reads `text`, or null.</summary>
        static GameObject Cell(string cell, string label, string text)
        {
            // A Text matches only when its own name, its text and its parent's name all fit. The
            // parent is returned, so child lookups start from the cell. When several cells match,
            // the one with the highest instance id is taken.
            return Host.Find("Canvas").GetComponentsInChildren<Text>().Where(t => t.name == label && t.text == text && t.transform.parent.name == cell)
                .Select(t => t.transform.parent.gameObject).OrderByDescending(g => g.GetInstanceID()).FirstOrDefault();
        }

        /// <summary>What the host's click does (pointer down, up, click), on a cell or its child.</summary>
        static void Tap(GameObject cell, string child = null)
        {
            GameObject go = child == null ? cell : Scene.FindChildObject(cell, child);
            var data = new PointerEventData { pointerPress = go };
            // Down, up and click are sent in that order. On a HoldButton, a down followed at once
            // by an up counts as a single tap, which adds one material.
            foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            // Running the wait through Do advances a frame so the screen updates, and fails the
            // test on any exception the tap caused.
            Do("wait 0");
        }

        /// <summary>A finger held on a cell's hold button for `seconds`, then lifted.</summary>
        static void Hold(GameObject cell, string button, float seconds)
        {
            HoldButton hold = Scene.FindChildObject(cell, button).GetComponent<HoldButton>();
            var data = new PointerEventData { pointerPress = hold.gameObject };
            hold.OnPointerDown(data);
            // The gap between press and release is game time, which runs unpaced.
            Instance.Wait(seconds);
            hold.OnPointerUp(data);
            Do("wait 0");
        }

        static string Shown(string name) { return TextOf("research_detail/research_mode_button/" + name); }

        /// <summary>Research opens at the lowest research's level; a research above the player's
        /// level shows locked and does not open.</summary>
        [Fact]
        public void ResearchOpensFromHomeAtItsLevel()
        {
            int level = Prepare(2);
            JsonData types = DataMgr.Instance.ResearchType;
            // The table is process-wide, so each row's unlock level is saved here and restored in
            // the finally block for later tests.
            int[] unlock = Enumerable.Range(0, types.Count).Select(i => (int)types[i]["level"]).ToArray();
            try
            {
                // The shipped table opens research at level 1, which every player has: the loaded
                // table's levels are raised to see the refusal.
                for (int i = 0; i < types.Count; i++) types[i]["level"] = 3;
                Do("click home/btn_research");
                // The player is at level 2, below the raised level 3, so the home screen refuses
                // to open the list and stays on top.
                Assert.True(Instance.WaitUntil(() => TextOf("home/prompt/txt_prompt") == string.Format(Text("research_unlock_at"), 3)), "no refusal below the level");
                Assert.IsType<HomeScene>(SceneManager.Instance.GetTopScene());
            }
            finally
            {
                for (int i = 0; i < types.Count; i++) types[i]["level"] = unlock[i];
            }

            try
            {
                Do("click home/btn_research");
                WaitFor("research_list/btn_back");
                GameObject energy = Cell("research_mode_button", "txt_attribute", Text("name_80004"));
                Assert.True(Scene.FindChildObject(energy, "pan_lock").activeSelf);
                // After the restore, the research named by name_80004 still unlocks at level 3,
                // above the player's level 2, so it shows locked.
                Assert.Equal(string.Format(Text("reach_level_to_unlock"), 3), Scene.FindChildObject(energy, "txt_level_unlock").GetComponent<Text>().text);
                Tap(Cell("research_mode_button", "txt_attribute", Text("name_80004")));
                // Waiting half a second confirms that the locked tap opens nothing.
                Instance.Wait(0.5f);
                Assert.IsType<ResearchListScene>(SceneManager.Instance.GetTopScene());

                Tap(Cell("research_mode_button", "txt_attribute", Text("name_80001")));
                WaitFor("research_detail/btn_confirm");
                Assert.Equal(Text("name_80001"), Shown("txt_attribute"));
            }
            finally
            {
                RestoreLevel(level);
            }
        }

        /// <summary>A tap adds one material and holding adds more over time; holding minus takes
        /// them back. The upgrade uses up what was chosen and shows the research's new level.</summary>
        [Fact]
        public void UpgradeUsesUpTheChosenFightersAndMaterials()
        {
            int level = Prepare(3);
            try
            {
                Do("click home/btn_research");
                WaitFor("research_list/btn_back");
                Tap(Cell("research_mode_button", "txt_attribute", Text("name_80001")));
                WaitFor("research_detail/btn_confirm");

                Tap(Cell("research_fighter_button", "txt_fighter_name", Swift), "btn_fighter");
                // A Swift fighter alone gives 40 exp, below level 1's 100.
                Assert.Equal("40/100", Shown("txt_exp"));
                GameObject material = Cell("research_material_button", "txt_fighter_name", Swift);
                Tap(material, "btn_fighter");
                // The amount shows what is left in the stack, so one pick takes it from 5 to 4.
                Assert.Equal("4", Scene.FindChildObject(material, "txt_amount").GetComponent<Text>().text);

                HoldButton add = Scene.FindChildObject(material, "btn_fighter").GetComponent<HoldButton>();
                add.OnPointerDown(new PointerEventData());
                Instance.Wait(0.4f);
                // After 0.4 s of holding, nothing has been added yet.
                Assert.Equal("4", Scene.FindChildObject(material, "txt_amount").GetComponent<Text>().text);
                Instance.Wait(1.5f);
                add.OnPointerUp(new PointerEventData());
                // After about 1.9 s of holding, the remaining four are all chosen and the amount
                // stops at zero.
                Assert.Equal("0", Scene.FindChildObject(material, "txt_amount").GetComponent<Text>().text);
                Assert.Equal("1", Shown("txt_level"));
                // Worked example: 40 from the fighter plus 5 materials at 20 each gives 140. That
                // passes level 1's 100 and leaves 40 of the next bar's 200.
                Assert.Equal("40/200", Shown("txt_exp"));

                Hold(material, "btn_minus", 2);
                Assert.Equal("5", Scene.FindChildObject(material, "txt_amount").GetComponent<Text>().text);
                // Once nothing is chosen, the minus button hides.
                Assert.False(Scene.FindChildObject(material, "btn_minus").activeSelf);
                Assert.Equal("40/100", Shown("txt_exp"));
                Hold(material, "btn_fighter", 2);
                Assert.Equal("0", Scene.FindChildObject(material, "txt_amount").GetComponent<Text>().text);

                Do("click research_detail/btn_confirm");
                // Level 1 was already shown as a preview before the confirm, so the upgrade is
                // detected by the used-up material cell disappearing.
                Assert.True(Instance.WaitUntil(() => Shown("txt_level") == "1" && Cell("research_material_button", "txt_fighter_name", Swift) == null), "the research was not upgraded");
                Assert.Equal("40/200", Shown("txt_exp"));
                Assert.Null(Cell("research_fighter_button", "txt_fighter_name", Swift));
                // Only the chosen fighter is used up; the unchosen fighter stays listed.
                Assert.NotNull(Cell("research_fighter_button", "txt_fighter_name", Text("name_13001")));
                JsonObject player = ServerPlayer();
                Assert.Equal(1, (int)player["playerResearchs"][0]["level"]);
                // 140 is the total from the worked example: 40 from the fighter plus 5 times 20
                // from the materials.
                Assert.Equal(140, (long)player["playerResearchs"][0]["exp"]);
                Assert.DoesNotContain(player["playerFighters"].AsArray(), f => (string)f["id"] == "research12001");
                Assert.Empty(player["playerFighterMaterials"].AsArray());

                Do("click research_detail/btn_back");
                WaitFor("research_list/btn_back");
                Assert.Equal("1", Scene.FindChildObject(Cell("research_mode_button", "txt_attribute", Text("name_80001")), "txt_level").GetComponent<Text>().text);
            }
            finally
            {
                RestoreLevel(level);
            }
        }

        /// <summary>A level-10 player raises a research from 5 to its highest level, 10.</summary>
        [Fact]
        public void ResearchRisesToItsHighestLevel()
        {
            int level = Prepare(10);
            try
            {
                JsonObject player = ServerPlayer();
                player["playerResearchs"][0]["level"] = 5;
                player["playerResearchs"][0]["exp"] = 1500L;
                player["playerFighterMaterials"] = new JsonArray(new JsonObject { ["id"] = "research116001", ["fighterMaterialKey"] = "116001", ["count"] = 67 });
                // Prepare had already entered the game, so these later server edits need another
                // log-in before the game sees them.
                EnterGame();
                Home();
                Do("click home/btn_research");
                WaitFor("research_list/btn_back");
                Tap(Cell("research_mode_button", "txt_attribute", Text("name_80001")));
                WaitFor("research_detail/btn_confirm");
                GameObject material = Cell("research_material_button", "txt_fighter_name", Text("name_16001"));
                // Each tap adds one material, so the whole stack of 67 is chosen.
                for (int i = 0; i < 67; i++) Tap(material, "btn_fighter");
                Assert.Equal("10", Shown("txt_level"));
                Do("click research_detail/btn_confirm");
                // The wait reads the client's research data, which confirms that the server's
                // answer was applied.
                Assert.True(Instance.WaitUntil(() => GameData.Instance.MyPlayerData.mPlayerResearches.Researches[0].Level == 10), "the research was not upgraded");
                Assert.Equal(10, (int)ServerPlayer()["playerResearchs"][0]["level"]);
                Do("click research_detail/btn_back");
                WaitFor("research_list/btn_back");
                Assert.Equal("10", Scene.FindChildObject(Cell("research_mode_button", "txt_attribute", Text("name_80001")), "txt_level").GetComponent<Text>().text);
            }
            finally
            {
                RestoreLevel(level);
            }
        }

        /// <summary>A fighter counts its rating's research exp times its material multiplier, a
        /// material its rating's exp; the level is the highest the total reaches, and the bar shows
        /// the exp within it. Nothing is added once the research reaches the player's level.</summary>
        [Fact]
        public void DetailShowsTheLevelThePicksReachUpToThePlayersLevel()
        {
            int level = Prepare(1);
            try
            {
                Do("click home/btn_research");
                WaitFor("research_list/btn_back");
                Tap(Cell("research_mode_button", "txt_attribute", Text("name_80001")));
                WaitFor("research_detail/btn_confirm");
                Do("click research_detail/btn_confirm");
                // Confirming with nothing chosen only shows a prompt.
                Assert.True(Instance.WaitUntil(() => TextOf("research_detail/prompt/txt_prompt") == Text("please_choose_fighter_or_material")), "no prompt for an empty upgrade");

                Tap(Cell("research_fighter_button", "txt_fighter_name", Text("name_13001")), "btn_fighter");
                Assert.Equal("0", Shown("txt_level"));
                // The rating-3 fighter alone gives 90 exp.
                Assert.Equal("90/100", Shown("txt_exp"));
                Tap(Cell("research_fighter_button", "txt_fighter_name", Swift), "btn_fighter");
                Assert.Equal("1", Shown("txt_level"));
                // Worked example: 90 plus 40 gives 130, which reaches level 1 and leaves 30 of
                // 200.
                Assert.Equal("30/200", Shown("txt_exp"));
                // At this preview of level 1, the team bonus reads 5.
                Assert.Equal("5", Shown("txt_team_attribute_addition_value"));

                GameObject material = Cell("research_material_button", "txt_fighter_name", Swift);
                Tap(material, "btn_fighter");
                // The preview already equals the player's level 1, so the material is refused and
                // its count stays unchanged.
                Assert.True(Instance.WaitUntil(() => TextOf("research_detail/prompt/txt_prompt") == Text("research_large_than_player_level")), "no refusal past the player's level");
                Assert.Equal("x5", Scene.FindChildObject(material, "txt_amount").GetComponent<Text>().text);

                Tap(Cell("research_fighter_button", "txt_fighter_name", Swift), "btn_fighter");
                // Tapping a chosen fighter again unchooses it, and the preview drops back to
                // 90/100.
                Assert.Equal("0", Shown("txt_level"));
                Assert.Equal("90/100", Shown("txt_exp"));
            }
            finally
            {
                RestoreLevel(level);
            }
        }
    }
}
