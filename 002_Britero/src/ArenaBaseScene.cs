/*
 * Create looks up the widgets once. Each Enter adds the shared background and top-bar scenes, then
 * RefreshData rebuilds the rank text, the two ranking lists and the store list from GameData.
 * Buying and challenging go through HttpClient. A purchase writes the server's answer into the
 * current player data and rebuilds the screen. A challenge sets up both lineups and starts the
 * server-computed fight, and that answer is applied only once the fight has played.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

/// <summary>
/// The arena (UIUtils.EnterArena, after GetPvpInfo): the player's rank, challenges left and PvP
/// points, the top ten, the opponents to challenge (the ranks just above and below) and the PvP
/// store, whose items are bought with PvP points once the best rank reaches theirs.
/// </summary>
public class ArenaBaseScene : Scene
{
    // PvP points: won in the arena and from the world boss, spent in the PvP store.
    public const string kPvpPointsItem = "210036";

    /// <summary>
    /// Filled in Create and rewritten on every RefreshData, so Create must run before Enter.
    /// </summary>
    private Text m_txtRank;
    private Text m_txtChallengeTimes;
    private Text m_txtPvpPoints;
    private Text m_txtPointAward;
    private ScrollRect m_scrollTopTen;
    private ScrollRect m_scrollOpponents;
    private ScrollRect m_scrollStore;

    public ArenaBaseScene()
    {
        CacheGroupName = "arena";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Arena/arena_home");

        m_txtRank = FindChildObject("txt_rank").GetComponent<Text>();
        m_txtChallengeTimes = FindChildObject("txt_challenge_times").GetComponent<Text>();
        m_txtPvpPoints = FindChildObject("txt_pvp_points").GetComponent<Text>();
        m_txtPointAward = FindChildObject("txt_point_award").GetComponent<Text>();
        m_scrollTopTen = FindChildObject("scroll_top_ten").GetComponent<ScrollRect>();
        m_scrollOpponents = FindChildObject("scroll_opponents").GetComponent<ScrollRect>();
        m_scrollStore = FindChildObject("scroll_store").GetComponent<ScrollRect>();

        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // These are added on every entry, beside this scene, to give it its background and top
        // bar.
        SceneManager.Instance.AddSharedScene("ArenaBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        RefreshData();
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    private void RefreshData()
    {
        PlayerData playerData = GameData.Instance.MyPlayerData;
        PlayerInfo playerInfo = playerData.mPlayerInfo;
        int rank = playerData.mPlayerPvpState.CurrentRank;
        // The result is null when the player holds no PvP points, and the text below then shows 0.
        Item points = playerData.mPlayerItems.GetItemByTypeId(kPvpPointsItem);

        m_txtRank.text = string.Format(TextData.Instance["arena_rank"], rank);
        m_txtChallengeTimes.text = string.Format("{0} / {1}", playerInfo.pvpEnergy, playerInfo.maxPvpEnergy);
        m_txtPvpPoints.text = (points == null ? 0 : points.Count).ToString();
        // The award shown is the one for the current rank, not the best rank.
        m_txtPointAward.text = string.Format(TextData.Instance["arena_point_award"], BattleDataMgr.Instance.GetPvpPointAward(rank));

        FillRankingList(m_scrollTopTen, playerData.mPvpRankingTopTen.TopTenList, false);
        // The ranks are copied into a new list so that AddRange does not grow the player's own
        // TopPvpRank; the ranks above come first, then the ranks below.
        List<PvpRanking> opponents = new List<PvpRanking>(playerData.mPlayerPvpState.TopPvpRank);
        opponents.AddRange(playerData.mPlayerPvpState.BottomPvpRank);
        FillRankingList(m_scrollOpponents, opponents, true);
        FillStoreList();
    }

    /// <summary>
    /// One cell a rank; only opponents have a challenge button.
    /// </summary>
    private void FillRankingList(ScrollRect scrollRect, List<PvpRanking> rankings, bool canChallenge)
    {
        // Cells stack downward from y 0. For example, three 100-high cells sit at 0, -100 and
        // -200, and the content becomes 300 high so that it scrolls over all of them.
        GameObject content = scrollRect.content.gameObject;
        RemoveAllChildren(content);
        float totalHeight = 0.0f;
        foreach (PvpRanking ranking in rankings)
        {
            GameObject cell = InstantiatePrefab(content, "UI/Arena/arena_rank_cell");
            cell.transform.localPosition = new Vector3(0.0f, totalHeight, 0.0f);
            totalHeight -= ((RectTransform)cell.transform).rect.height;

            FindChildObject(cell, "txt_rank").GetComponent<Text>().text = ranking.Id.ToString();
            FindChildObject(cell, "txt_name").GetComponent<Text>().text = ranking.PlayerData.Name;
            FindChildObject(cell, "txt_level").GetComponent<Text>().text = TextData.Instance["level_sign"] + ranking.PlayerData.Level;
            GameObject btnChallenge = FindChildObject(cell, "btn_challenge");
            btnChallenge.SetActive(canChallenge);
            // The rank is copied into a local so that each button's closure keeps the rank of its
            // own row. Non-opponent rows also get the action, but their button is hidden.
            int defenderRank = ranking.Id;
            AddButtonAction(btnChallenge.GetComponent<Button>(), () => { OnChallenge(defenderRank); });
        }
        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, -totalHeight);
    }

    /// <summary>
    /// The store's rows in their order: the item, its price, the best rank it needs and what is
    /// left of its daily limit.
    /// </summary>
    private void FillStoreList()
    {
        GameObject content = m_scrollStore.content.gameObject;
        RemoveAllChildren(content);
        PlayerPvpStoreState storeState = GameData.Instance.MyPlayerData.mPlayerPvpStoreState;
        JsonData storeData = BattleDataMgr.Instance.StorePvpData;
        float totalHeight = 0.0f;
        // Rows are shown by position 1 to Count, and StorePvpDataOrder maps each position to a row
        // index, so the display order comes from that table rather than from the data's own order.
        for (int order = 1; order <= storeData.Count; order++)
        {
            int index = BattleDataMgr.Instance.StorePvpDataOrder[order];
            JsonData row = storeData[index];
            string itemId = (string)row["id"];

            GameObject cell = InstantiatePrefab(content, "UI/Arena/arena_store_cell");
            cell.transform.localPosition = new Vector3(0.0f, totalHeight, 0.0f);
            totalHeight -= ((RectTransform)cell.transform).rect.height;

            FindChildObject(cell, "txt_name").GetComponent<Text>().text = GameUtils.GetNameByTypeId(itemId);
            FindChildObject(cell, "txt_price").GetComponent<Text>().text = ((int)row["price"]).ToString();
            FindChildObject(cell, "txt_rank_need").GetComponent<Text>().text = string.Format(TextData.Instance["arena_store_rank_need"], (int)row["max_rank"]);
            int dailyLimit = (int)row["daily_limit"];
            // A negative daily_limit shows no limit text. For example, a limit of 5 with 2 bought
            // today shows the today_buy_limit text followed by 3.
            FindChildObject(cell, "txt_daily_left").GetComponent<Text>().text = dailyLimit < 0 ? string.Empty
                : string.Format("{0} {1}", TextData.Instance["today_buy_limit"], dailyLimit - storeState.DailyBuyCountList[index]);
            // The id is captured per row, so each buy button buys its own item.
            AddButtonAction(FindChildObject(cell, "btn_buy").GetComponent<Button>(), () => { OnBuy(itemId); });
        }
        m_scrollStore.content.sizeDelta = new Vector2(m_scrollStore.content.sizeDelta.x, -totalHeight);
    }

    private void OnBuy(string itemId)
    {
        HttpClient.BuyPvpItem(itemId, (JsonData jsonData) =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            // The whole screen is rebuilt, so the points and each row's daily count show the
            // purchase.
            RefreshData();
            UIUtils.ShowPrompt(this, "buy_success");
        }, (int errorCode) =>
        {
            // Error codes other than these two show no prompt.
            if (errorCode == (int)HttpError.ErrorNoEnoughPvpScore)
            {
                UIUtils.ShowPrompt(this, "arena_no_enough_pvp_points");
            }
            else if (errorCode == (int)HttpError.ErrorNotMeetBuyCondition)
            {
                UIUtils.ShowPrompt(this, "arena_store_can_not_buy");
            }
        });
    }

    /// <summary>
    /// The server fights the challenge; the fight then plays between the player's lineup and the
    /// defender's, and the arena shows the ranks it left.
    /// </summary>
    private void OnChallenge(int defenderRank)
    {
        HttpClient.GetPvpPlayerDataAndResult(defenderRank, (JsonData jsonData) =>
        {
            // The attacker's lineup is read from MyPlayerData before the swap below, so it is the
            // player's own.
            BattleFighterGroup attackGroup = new BattleFighterGroup();
            attackGroup.Init(0);
            attackGroup.SetFromPlayerData(GameData.Instance.MyPlayerData);

            // The defender's lineup is read as the current player's, as its bonds count from it.
            GameData.Instance.UseEnemyPlayerData();
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData["defenderPlayerData"]);
            BattleFighterGroup defendGroup = new BattleFighterGroup();
            defendGroup.Init(1);
            defendGroup.SetFromPlayerData(GameData.Instance.EnemyPlayerData);
            // The current data must be switched back before anything else updates it; otherwise
            // the player's own answer would land in the enemy data.
            GameData.Instance.UseMyPlayerData();

            BattleManager.Instance.SetFighterGroup(0, attackGroup);
            BattleManager.Instance.SetFighterGroup(1, defendGroup);
            // The server's answer is applied only after the fight has played, so ranks and counts
            // change after the fight rather than before it. The scene then goes back to
            // ChallengeHomeScene and opens the arena again.
            BattleManager.Instance.PlayEndCallback = () =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                SceneManager.Instance.BackToAndChangeToScene("ChallengeHomeScene", "ArenaBaseScene");
            };

            JsonData result = jsonData["result"];
            // A result of 0 is passed on as 1, and any other result as 0, together with the
            // server's damage.
            BattleManager.Instance.SetServerComputeResult((int)result["result"] == 0 ? 1 : 0, (int)result["battleDamage"]);
            // The server's seed is used to play the fight that the server computed.
            BattleManager.Instance.EnterBattle((long)result["battleSeed"], BattleManager.BattleType.Arena);
            // Star is given the server's raw result, not the inverted value passed above.
            BattleManager.Instance.Star = (int)result["result"];
        }, (int errorCode) =>
        {
            if (errorCode == (int)HttpError.ErrorNoEnoughPvpEnergy)
            {
                UIUtils.ShowPrompt(this, "arena_no_challenges_left");
            }
        });
    }
}
