/*
 * Shows the result popup after a fragment loot, in one of two modes: a single battle result (the
 * data holds "result") or a total over several battles (the data holds "resultList"). Create
 * builds the prefab, caches its widgets and records the scroll content's starting height, and it
 * must run before Enter. Enter picks the refresh path and places the Continue button. Both refresh
 * paths fill in the texts, stack one panel per occupied lineup slot down the scroll content, size
 * that content to at least its starting height, and bind the buttons. In single mode, Replay plays
 * the battle again and then pushes this scene again with equal data.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using Britero.Core;
using System.Collections.Generic;
using LitJson;

public class LootFragmentWinScene : Scene
{

    private Text m_txtCongratulation;

    private Text m_txtFragmentName;

    private Text m_txtPlayerExp;

    private Text m_txtBonus;

    private Image m_imgExp;

    private ScrollRect m_scrollRect;

    private GameObject m_panDownIconDown;

    private Button m_btnReplay;

    private Button m_btnContinue;

    private Button m_btnLootAgain;

    private GameObject m_panEffFighterWin;

    private GameObject m_panEffFighterLose;

    /// <summary>
    /// Read once in Create, before any panels are added. It is the minimum content height, so a
    /// short fighter list still fills the view.
    /// </summary>
    private float m_scrollRectContentHeight;

    public LootFragmentWinScene() : base()
    {
        CacheGroupName = "lootFragment";
    }

    public override GameObject Create()
    {
        // The refresh methods use every field cached below without null checks, so the prefab must
        // contain each named child.
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootFragment/loot_fragment_win");
        m_txtCongratulation = FindChildObject("txt_congratulation").GetComponent<Text>();
        m_txtFragmentName = FindChildObject("txt_fragment_name").GetComponent<Text>();
        m_txtPlayerExp = FindChildObject("txt_player_exp").GetComponent<Text>();
        m_txtBonus = FindChildObject("txt_bonus").GetComponent<Text>();
        m_imgExp = FindChildObject("img_exp").GetComponent<Image>();
        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = FindChildObject("pan_down_icon_down");
        m_btnReplay = FindChildObject("btn_replay").GetComponent<Button>();
        m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
        m_btnLootAgain = FindChildObject("btn_loot_again").GetComponent<Button>();
        m_panEffFighterWin = FindChildObject("eff_fight_win");
        m_panEffFighterLose = FindChildObject("eff_fight_lose");
        m_scrollRectContentHeight = m_scrollRect.content.rect.height;
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // A "result" entry marks single mode. Otherwise the data must carry "resultList". In
        // single mode Continue mirrors Replay's x, so Replay at x=-150 puts Continue at 150. In
        // multi mode Replay and Loot Again are hidden, so Continue is centred at x=0.
        if (data.ContainsKey("result"))
        {
            RefreshSingleResult(data);
            m_btnContinue.transform.localPosition = new Vector3(-m_btnReplay.transform.localPosition.x, m_btnContinue.transform.localPosition.y, m_btnContinue.transform.localPosition.z);
        }
        else
        {
            RefreshMultiResult(data);
            m_btnContinue.transform.localPosition = new Vector3(0, m_btnContinue.transform.localPosition.y, m_btnContinue.transform.localPosition.z);
        }
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    /// <summary>
    /// Reads its inputs with the dictionary indexer, so a missing "lootSuccess" or "levelUp" key
    /// throws. So does any cast that meets a value of the wrong type.
    /// </summary>
    private void RefreshSingleResult(Dictionary<string, object> data)
    {
        JsonData resultJsonData = data["result"] as JsonData;
        string missileKey = data["missileKey"] as string;
        string engineKey = data["engineKey"] as string;
        bool lootSuccess = (bool)data["lootSuccess"];
        bool levelUp = (bool)data["levelUp"];

        // The scene treats result > 0 as a won battle. That one test sets the win or lose effect,
        // the heading, the exp image and whether the fighter list is built.
        int result = (int)resultJsonData["result"];
        m_panEffFighterWin.SetActive(result > 0);
        m_panEffFighterLose.SetActive(result <= 0);
        m_txtCongratulation.text = TextData.Instance[result > 0 ? "battle_successed" : "battle_failed"];
        m_txtPlayerExp.text = ((int)resultJsonData["playerExp"]).ToString();
        m_txtBonus.text = ((int)resultJsonData["cash"]).ToString();
        // A missile name is used whenever missileKey is non-null. The engine path runs only when
        // missileKey is null. The format's {0} is the item name and {1} is the rating colour hex.
        if (!lootSuccess)
        {
            m_txtFragmentName.text = TextData.Instance["loot_failed"];
        }
        else if (missileKey != null)
        {
            Missile missile = Missile.MakeDummyMissile(missileKey);
            m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_desc"], missile.GetName(), UIUtils.GetRatingColorHex((int)missile.StaticData["rating"]));
        }
        else
        {
            Equipment equip = Equipment.MakeDummyEquipment(engineKey);
            m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_desc"], equip.GetName(), UIUtils.GetRatingColorHex((int)equip.StaticData["rating"]));
        }
        m_imgExp.gameObject.SetActive(result > 0);
        // Replay appears only after a successful loot and Loot Again only after a failed one, so
        // exactly one of the two is shown.
        m_btnReplay.gameObject.SetActive(lootSuccess);
        m_btnLootAgain.gameObject.SetActive(!lootSuccess);
        // Removes panels left by an earlier Enter before new ones are added.
        RemoveAllChildren(m_scrollRect.content.gameObject);
        // After a loss no panels are added, and the content keeps whatever sizeDelta it had
        // before.
        if (result > 0)
        {
            List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
            float contentHeight = 0;
            // Panels stack downward: each goes at the running offset, then the offset drops by its
            // height. Two panels of height 120 land at y=0 and y=-120, leaving contentHeight at
            // -240. Slots with a null or empty FighterId are skipped and leave no gap.
            for (int i = 0; i < lineupSlots.Count; i++)
            {
                LineupSlot lineupSlot = lineupSlots[i];
                string fighterId = lineupSlot.FighterId;
                if (fighterId != null && fighterId != string.Empty)
                {
                    CampaignResultFighterPan uiPan = new CampaignResultFighterPan();
                    GameObject instance = uiPan.Create(this, m_scrollRect.content.gameObject);
                    // Every fighter panel gets the same fighterExp value from the single result.
                    uiPan.RefreshData(lineupSlot, (int)resultJsonData["fighterExp"]);
                    float height = ((RectTransform)instance.transform).rect.height;
                    instance.transform.localPosition = new Vector3(0f, contentHeight, 0f);
                    contentHeight -= height;
                }
            }
            // Negating gives the stacked height, and the larger of that and the starting height is
            // kept. A stack of 240 with a starting height of 400 gives 400; a stack of 600 gives
            // 600.
            contentHeight = -contentHeight > m_scrollRectContentHeight ? -contentHeight : m_scrollRectContentHeight;
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight);
            // Only this winning single-result path attaches the scroll listener, and it passes no
            // top icon.
            UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown, true);
        }
        // The callback is set before EnterBattle so it is in place when playback ends. It captures
        // the locals read above. When called, it goes back and pushes this scene with a fresh
        // dictionary holding the same "result", so Enter again takes the single path. Star is set
        // from the same result value.
        AddButtonAction(m_btnReplay, () =>
        {
            SceneManager.Instance.PopScene(false);
            BattleManager.Instance.PlayEndCallback = delegate ()
            {
                SceneManager.Instance.GoBack();

                Dictionary<string, object> additionalData = new Dictionary<string, object>();
                additionalData["result"] = resultJsonData;
                additionalData["missileKey"] = missileKey;
                additionalData["engineKey"] = engineKey;
                additionalData["lootSuccess"] = lootSuccess;
                additionalData["levelUp"] = levelUp;
                SceneManager.Instance.PushScene("LootFragmentWinScene", null, additionalData, true, false);
            };
            BattleManager.Instance.EnterBattle((long)resultJsonData["battleSeed"], BattleManager.BattleType.Replay, false);
            BattleManager.Instance.Star = (int)resultJsonData["result"];
        }, true);
        AddButtonAction(m_btnLootAgain, () =>
        {
            SceneManager.Instance.PopScene(true);
        }, true);
        // Continue closes this popup. When the player levelled up, it then pushes the
        // "MessageUnlock" scene.
        AddButtonAction(m_btnContinue, () =>
        {
            SceneManager.Instance.PopScene(false);
            if (levelUp)
            {
                SceneManager.Instance.PushScene("MessageUnlock", null, null, true, false);
            }
        }, true);
    }

    /// <summary>
    /// Expects "resultList" as a JSON array. The heading always reads as a success. The win and
    /// lose effects are not touched here.
    /// </summary>
    private void RefreshMultiResult(Dictionary<string, object> data)
    {
        JsonData resultJsonDataList = data["resultList"] as JsonData;
        string missileKey = data["missileKey"] as string;
        string engineKey = data["engineKey"] as string;
        bool lootSuccess = (bool)data["lootSuccess"];
        bool levelUp = (bool)data["levelUp"];

        // Sums playerExp, cash and fighterExp over every entry, so cash values of 100 and 150 show
        // 250. An empty list shows zeros and gives a count of 0.
        int playerExp = 0, cash = 0, fighterExp = 0;
        int count = resultJsonDataList.Count;
        for (int index = 0; index < count; ++index)
        {
            playerExp += (int)resultJsonDataList[index]["playerExp"];
            cash += (int)resultJsonDataList[index]["cash"];
            fighterExp += (int)resultJsonDataList[index]["fighterExp"];
        }
        m_txtCongratulation.text = TextData.Instance["battle_successed"];
        m_txtPlayerExp.text = playerExp.ToString();
        m_txtBonus.text = cash.ToString();
        if (!lootSuccess)
        {
            m_txtFragmentName.text = TextData.Instance["loot_failed"];
        }
        else if (missileKey != null)
        {
            Missile missile = Missile.MakeDummyMissile(missileKey);
            // The multi format takes {0} as the battle count, {1} as the item name and {2} as the
            // rating colour hex.
            m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_multi_desc"], count, missile.GetName(), UIUtils.GetRatingColorHex((int)missile.StaticData["rating"]));
        }
        else
        {
            Equipment equip = Equipment.MakeDummyEquipment(engineKey);
            m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_multi_desc"], count, equip.GetName(), UIUtils.GetRatingColorHex((int)equip.StaticData["rating"]));
        }
        // Only Continue stays visible in multi mode.
        m_imgExp.gameObject.SetActive(false);
        m_btnReplay.gameObject.SetActive(false);
        m_btnLootAgain.gameObject.SetActive(false);
        RemoveAllChildren(m_scrollRect.content.gameObject);
        // The fighter list is built whatever the results are. Each panel gets the summed
        // fighterExp.
        List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
        float contentHeight = 0;
        for (int i = 0; i < lineupSlots.Count; i++)
        {
            LineupSlot lineupSlot = lineupSlots[i];
            string fighterId = lineupSlot.FighterId;
            if (fighterId != null && fighterId != string.Empty)
            {
                CampaignResultFighterPan uiPan = new CampaignResultFighterPan();
                GameObject instance = uiPan.Create(this, m_scrollRect.content.gameObject);
                uiPan.RefreshData(lineupSlot, fighterExp);
                float height = ((RectTransform)instance.transform).rect.height;
                instance.transform.localPosition = new Vector3(0f, contentHeight, 0f);
                contentHeight -= height;
            }
        }
        // Uses the same minimum-height rule as the single path, but no scroll listener is attached
        // here.
        contentHeight = -contentHeight > m_scrollRectContentHeight ? -contentHeight : m_scrollRectContentHeight;
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight);
        AddButtonAction(m_btnContinue, () =>
        {
            SceneManager.Instance.PopScene(false);
            if (levelUp)
            {
                SceneManager.Instance.PushScene("MessageUnlock", null, null, true, false);
            }
        }, true);
    }
}
