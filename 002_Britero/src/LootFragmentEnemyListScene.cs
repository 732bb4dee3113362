/*
 * Lists whom a missing fragment can be looted from, and runs the loot fight. Enter stores the
 * fragment and item keys from the passed data. RefreshData then rebuilds the scroll list, stacking
 * cells from the top: first one cell per player in the cached owner list for that fragment, then
 * one per npc_data row. A cell's loot button sends a loot request, and the reply carries the
 * server's battle result. Fight replays that result; when the replay ends, it applies the reply to
 * the player data and pushes LootFragmentWinScene with the item keys stored here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;
using LitJson;

/// <summary>
/// Whom a missing fragment can be looted from: the players known to own it (the last owner
/// query) and the NPCs of npc_data. Looting fights the owner; the result shows in
/// LootFragmentWinScene.
/// </summary>
public class LootFragmentEnemyListScene : Scene
{
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    /// <summary>
    /// The content's height as built from the prefab. It is the least height the list ever gets, so
    /// a short list still fills the view.
    /// </summary>
    private float m_contentHeight;

    private string m_fragmentKey;
    private string m_ownFragmentKey;
    private string m_missileKey;
    /// <summary>
    /// Whichever of missileKey and engineKey is absent from the data stays null here, and goes to
    /// the win scene as null.
    /// </summary>
    private string m_engineKey;

    public LootFragmentEnemyListScene()
    {
        CacheGroupName = "lootFragment";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootFragment/loot_fragment_enemy_list");
        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = FindChildObject("pan_down_icon_down");
        m_contentHeight = m_scrollRect.content.rect.height;
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });
        return RootObject;
    }

    /// <summary>
    /// data: fragmentKey, ownFragmentKey and missileKey or engineKey. Back from the fight (no
    /// data) the same fragment's list shows again.
    /// </summary>
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("LootFragmentBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        // When data is given, fragmentKey and ownFragmentKey must both be in it; the indexer
        // throws on either one missing.
        if (data != null)
        {
            m_fragmentKey = (string)data["fragmentKey"];
            m_ownFragmentKey = (string)data["ownFragmentKey"];
            m_missileKey = data.ContainsKey("missileKey") ? (string)data["missileKey"] : null;
            m_engineKey = data.ContainsKey("engineKey") ? (string)data["engineKey"] : null;
        }
        RefreshData();
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        // The list is rebuilt only when the scene manager asks for it, since a rebuild destroys
        // and recreates every cell.
        if (needRefresh)
        {
            RefreshData();
        }
    }

    private void RefreshData()
    {
        // Old cells are removed first, so a refresh never leaves earlier rows under the new ones.
        RemoveAllChildren(m_scrollRect.content.gameObject);
        // offset starts at 0 and only goes down. Each cell sits at the current offset, and
        // AddEnemyCell returns that offset lowered by the cell's height. For example, three cells
        // of height 120 sit at 0, -120 and -240, leaving offset at -360.
        float offset = 0;

        List<FragmentOwner> owners;
        // A fragment with no entry in the cached owner query shows only the NPC rows.
        if (GameData.Instance.CurrentPlayerData.mPlayerFragmentOwners.FragmentOwners.TryGetValue(m_fragmentKey, out owners))
        {
            foreach (FragmentOwner owner in owners)
            {
                // Taken per owner, so each cell's button sends its own owner's id.
                string playerId = owner.PlayerId;
                offset = AddEnemyCell(offset, owner.NickName, owner.Level, owner.FighterKeys, () =>
                {
                    // The request names the player's own fragment key, the wanted fragment and the
                    // owner's id. Building the enemy side and the fight happen only in the reply
                    // handler.
                    HttpClient.LootFragment(m_ownFragmentKey, m_fragmentKey, playerId, (JsonData jsonData) =>
                    {
                        // The owner's lineup, sent with the result, is the enemy side.
                        PlayerData enemyData = new PlayerData();
                        enemyData.UpdateAll(jsonData["defender"]);
                        BattleFighterGroup enemyGroup = new BattleFighterGroup();
                        // The enemy group is initialised with 1, the slot Fight puts it in; the
                        // player's group uses 0.
                        enemyGroup.Init(1);
                        enemyGroup.SetFromPlayerData(enemyData);
                        Fight(jsonData, enemyGroup);
                    });
                });
            }
        }

        // NPC rows always follow any player rows, one per npc_data entry, in that data's order.
        JsonData npcData = DataMgr.Instance.NpcData;
        for (int i = 0; i < npcData.Count; i++)
        {
            string npcId = (string)npcData[i]["id"];
            // Each npc id needs an "npc_name_" text entry for its display name.
            string npcName = TextData.Instance["npc_name_" + npcId];
            int npcLevel = (int)npcData[i]["level"];
            int enemyIndex = (int)npcData[i]["enemy_index"];
            // The NPC's fighters are the enemy_list string of the loot fragment enemy row at
            // enemy_index, split on commas. For example, "a,b,c" gives three fighter icons.
            List<string> fighterKeys = new List<string>(((string)BattleDataMgr.Instance.LootFragmentEnemyData[enemyIndex]["enemy_list"]).Split(','));
            offset = AddEnemyCell(offset, npcName, npcLevel, fighterKeys, () =>
            {
                // Unlike the player path, the NPC enemy side is built here from the enemy row,
                // name and level, not from the reply.
                HttpClient.LootFragmentNpc(m_ownFragmentKey, m_fragmentKey, npcId, npcLevel, 0, (JsonData jsonData) =>
                {
                    BattleFighterGroup enemyGroup = new BattleFighterGroup();
                    enemyGroup.Init(1);
                    enemyGroup.SetFromLoofFragmentEnemyData(npcName, enemyIndex, 0, npcLevel);
                    Fight(jsonData, enemyGroup);
                });
            });
        }

        // offset is negative after the loop. Its size becomes the content height unless that is
        // smaller than the prefab height. For example, 360 of cells in a 600-high content stays
        // 600, while 900 of cells gives 900.
        offset = -offset > m_contentHeight ? -offset : m_contentHeight;
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, offset);
        // 1 is the top, so the first row shows after each rebuild.
        m_scrollRect.verticalNormalizedPosition = 1f;
        UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown, true);
    }

    private float AddEnemyCell(float offset, string name, int level, List<string> fighterKeys, UnityAction onLoot)
    {
        GameObject cell = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/LootFragment/loot_fragment_enemy_cell");
        cell.transform.localPosition = new Vector3(0f, offset, 0f);
        FindChildObject(cell, "txt_name").GetComponent<Text>().text = name;
        FindChildObject(cell, "txt_level").GetComponent<Text>().text = TextData.Instance["level_sign"] + level;
        // At most five fighter icons are set, matching img_fighter1 to img_fighter5. Extra keys
        // are ignored, and with fewer keys the remaining images stay as the prefab has them.
        for (int i = 0; i < fighterKeys.Count && i < 5; i++)
        {
            FindChildObject(cell, "img_fighter" + (i + 1)).GetComponent<Image>().sprite = UIUtils.GetFighterIconSprite(fighterKeys[i]);
        }
        AddButtonAction(cell, "btn_loot", onLoot);
        // Uses the cell's own rect height, so cells stack without gaps whatever their height.
        return offset - ((RectTransform)cell.transform).rect.height;
    }

    /// <summary>
    /// Plays the fight the server decided (its seed and result), then shows the result over this
    /// list with what was looted.
    /// </summary>
    private void Fight(JsonData jsonData, BattleFighterGroup enemyGroup)
    {
        // result carries result (its sign decides the winner), battleDamage and battleSeed.
        JsonData result = jsonData["result"];
        // The level before the fight, compared in the end callback to set levelUp.
        int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;

        BattleFighterGroup myGroup = new BattleFighterGroup();
        myGroup.Init(0);
        myGroup.SetFromPlayerData(GameData.Instance.MyPlayerData);
        BattleManager.Instance.SetFighterGroup(0, myGroup);
        BattleManager.Instance.SetFighterGroup(1, enemyGroup);

        // Runs when the replayed fight ends. Only then is the reply applied to the player data.
        // GoBack then leaves the battle, and the win scene is pushed over this list.
        BattleManager.Instance.PlayEndCallback = () =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            SceneManager.Instance.GoBack();

            Dictionary<string, object> data = new Dictionary<string, object>();
            data["result"] = result;
            data["missileKey"] = m_missileKey;
            data["engineKey"] = m_engineKey;
            data["lootSuccess"] = (bool)jsonData["lootSuccess"];
            data["levelUp"] = GameData.Instance.MyPlayerData.mPlayerInfo.level > level;
            SceneManager.Instance.PushScene("LootFragmentWinScene", null, data);
        };
        // A positive result makes side 0, the player, the winner; zero or less gives the win to
        // side 1.
        BattleManager.Instance.SetServerComputeResult((int)result["result"] > 0 ? 0 : 1, (int)result["battleDamage"]);
        BattleManager.Instance.EnterBattle((long)result["battleSeed"], BattleManager.BattleType.LootFragment);
        // Star takes the same result number whose sign chose the winner.
        BattleManager.Instance.Star = (int)result["result"];
    }
}
