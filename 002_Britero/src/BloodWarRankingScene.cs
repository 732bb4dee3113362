/*
 * Shows blood war leaderboards for four team sizes, 5 to 8 fighters, with one toggle per size, the
 * player's yesterday and today ranks, and a button to inspect a selected player. Enter stores the
 * ranking JSON passed by the caller, formats the two rank texts and calls ChangeFilter.
 * ChangeFilter runs every toggle handler so that only the chosen size's label is highlighted and
 * FillRankingList runs once. FillRankingList rebuilds the scroll content from the array for the
 * current filter and tracks the tapped row in m_selectedPlayerId and m_bloodWarRankingCellPan. It
 * also rebinds the check button, which loads the selected player and opens the lineup scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

// 血战排行
public class BloodWarRankingScene : Scene
{
    private Toggle m_toggle5fighterTeam;
    private Toggle m_toggle6fighterTeam;
    private Toggle m_toggle7fighterTeam;
    private Toggle m_toggle8fighterTeam;

    private Text m_str5fighterTeam;
    private Text m_str6fighterTeam;
    private Text m_str7fighterTeam;
    private Text m_str8fighterTeam;

    private Text m_txtYesterdayRank;
    private Text m_txtTodayRank;

    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconTop;
    private GameObject m_panDownIconDown;

    private Button m_btnBack;
    private Button m_btnCheck;

    /// <summary>
    /// Label color for unselected sizes; the selected size's label turns black.
    /// </summary>
    private static readonly Color defaultToggleTextColor = new Color(255 / 255f, 249 / 255f, 186 / 255f);

    /// <summary>
    /// Ranking payload supplied through Enter's data. It keeps its last value when a later Enter
    /// passes no rankingData, and it must be set before Enter reads myLastRanking from it.
    /// </summary>
    private JsonData m_rankingData;

    /// <summary>
    /// Values are offsets from 5: adding 5 gives the team size used in the JSON keys and compared
    /// with the player's Type fields. For example, Type7FighterTeam (2) maps to 7 and to the key
    /// bloodWarRanking7.
    /// </summary>
    private enum FilterType : int
    {
        Type5FighterTeam = 0,
        Type6FighterTeam = 1,
        Type7FighterTeam = 2,
        Type8FighterTeam = 3,
    };

    /// <summary>
    /// Set to 5 fighters in Create and changed only by the toggle handlers, so Enter shows
    /// whichever size was last chosen.
    /// </summary>
    private FilterType m_currentFilter;

    private float m_contentHeight;

    /// <summary>
    /// Id of the tapped row's player. Null means nothing is selected, and the check button then
    /// only shows a prompt.
    /// </summary>
    private string m_selectedPlayerId;

    /// <summary>
    /// Row currently highlighted. It is compared by reference, so tapping the same row again
    /// changes nothing beyond the id.
    /// </summary>
    private BloodWarRankingCellPan m_bloodWarRankingCellPan;

    public BloodWarRankingScene()
    {
        CacheGroupName = "bloodwar";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_ranking");

        m_txtYesterdayRank = this.FindChildObject("txt_yesterday_rank").GetComponent<Text>();
        m_txtTodayRank = this.FindChildObject("txt_today_rank").GetComponent<Text>();

        m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconTop = this.FindChildObject("pan_down_icon_top");
        m_panDownIconDown = this.FindChildObject("pan_down_icon_down");

        m_btnBack = this.FindChildObject("btn_back").GetComponent<Button>();
        m_btnCheck = this.FindChildObject("btn_check").GetComponent<Button>();

        m_toggle5fighterTeam = this.FindChildObject("toggle_5fighter_team").GetComponent<Toggle>();
        // Toggle callbacks receive the new isOn state, and each handler only rebuilds the list
        // when its toggle turns on.
        Scene.AddToggleAction(m_toggle5fighterTeam, OnToggle5FighterTeam);
        m_str5fighterTeam = this.FindChildObject("str_5fighter_team").GetComponent<Text>();

        m_toggle6fighterTeam = this.FindChildObject("toggle_6fighter_team").GetComponent<Toggle>();
        Scene.AddToggleAction(m_toggle6fighterTeam, OnToggle6FighterTeam);
        m_str6fighterTeam = this.FindChildObject("str_6fighter_team").GetComponent<Text>();

        m_toggle7fighterTeam = this.FindChildObject("toggle_7fighter_team").GetComponent<Toggle>();
        Scene.AddToggleAction(m_toggle7fighterTeam, OnToggle7FighterTeam);
        m_str7fighterTeam = this.FindChildObject("str_7fighter_team").GetComponent<Text>();

        m_toggle8fighterTeam = this.FindChildObject("toggle_8fighter_team").GetComponent<Toggle>();
        Scene.AddToggleAction(m_toggle8fighterTeam, OnToggle8FighterTeam);
        m_str8fighterTeam = this.FindChildObject("str_8fighter_team").GetComponent<Text>();

        Scene.AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
        });

        m_currentFilter = FilterType.Type5FighterTeam;

        // Design height of the content area, used as the lower bound for the scroll content height
        // in FillRankingList.
        m_contentHeight = m_scrollRect.content.rect.height;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, System.Object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("BloodwarBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        
        if (data != null)
        {
            if (data.ContainsKey("rankingData"))
            {
                m_rankingData = (JsonData)data["rankingData"];
            }
        }

        PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;

        // A ranking of 0 means the player is not on the board, so the out-of-ranking text is
        // substituted into the format string instead of a number.
        int myLastRanking = (int)m_rankingData["myLastRanking"];
        if (myLastRanking == 0)
        {
            m_txtYesterdayRank.text = string.Format(TextData.Instance["yesterday_rank"],
            TextData.Instance["out_of_ranking"]);
        }
        else
        {
            m_txtYesterdayRank.text = string.Format(TextData.Instance["yesterday_rank"],
                myLastRanking);
        }

        // Today's rank comes from the player's live blood war state, while yesterday's comes from
        // the passed ranking data.
        int todayRanking = playerBloodWarState.RankingCurrent;
        if (todayRanking == 0)
        {
            m_txtTodayRank.text = string.Format(TextData.Instance["today_rank"],
            TextData.Instance["out_of_ranking"]);
        }
        else
        {
            m_txtTodayRank.text = string.Format(TextData.Instance["today_rank"],
                todayRanking);
        }

        // Rebuilds the list for the current filter and resyncs all four label colors.
        ChangeFilter(m_currentFilter);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    private void FillRankingList()
    {
        RemoveAllChildren(m_scrollRect.content.gameObject);

        PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
        // The yesterday rank line is only shown while the viewed team size matches TypeLast, and
        // the today line likewise follows Type.
        if (playerBloodWarState.TypeLast == ((int)m_currentFilter + 5))
        {
            m_txtYesterdayRank.gameObject.SetActive(true);
        }
        else
        {
            m_txtYesterdayRank.gameObject.SetActive(false);
        }
        if (playerBloodWarState.Type == ((int)m_currentFilter + 5))
        {
            m_txtTodayRank.gameObject.SetActive(true);
        }
        else
        {
            m_txtTodayRank.gameObject.SetActive(false);
        }

        // Each filter reads its own array, bloodWarRanking5 through bloodWarRanking8.
        JsonData rankingData = m_rankingData["bloodWarRanking" + (5 + (int)m_currentFilter).ToString()];
        // Rows are spaced 10 apart, with a 10 gap above the first. Three rows 100 high sit at -10,
        // -120 and -230 and end at -340, so the content becomes 340 high unless the design height
        // is larger.
        float cellSeparate = 10.0f;
        float totalHeight = -cellSeparate;
        for (int i = 0; i < rankingData.Count; i++)
        {
            BloodWarRankingCellPan bloodWarRankingCellPan = new BloodWarRankingCellPan();
            GameObject cellObject = bloodWarRankingCellPan.Create(this, m_scrollRect.content.gameObject);
            cellObject.transform.localPosition = new Vector3(cellObject.transform.localPosition.x,
                totalHeight,
                cellObject.transform.localPosition.z);
            totalHeight -= ((RectTransform)cellObject.transform).rect.height + cellSeparate;

            // Copies the loop variable so each click callback reads its own row rather than the
            // final value of i.
            int index = i;
            // The callback runs on tap: it always records the player id, then moves the highlight
            // from the previous row to this one.
            bloodWarRankingCellPan.RefreshData(i, rankingData[i], () => {
                m_selectedPlayerId = (string)rankingData[index]["playerId"];
                if (m_bloodWarRankingCellPan == bloodWarRankingCellPan)
                    return;
                if (m_bloodWarRankingCellPan != null)
                {
                    m_bloodWarRankingCellPan.SetSelected(false);
                }
                m_bloodWarRankingCellPan = bloodWarRankingCellPan;
                m_bloodWarRankingCellPan.SetSelected(true);
            });  
        }

        totalHeight = -totalHeight > m_contentHeight ? -totalHeight : m_contentHeight;
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown, true);

        // Selection is cleared after every rebuild, because the old rows and their highlight were
        // destroyed.
        m_selectedPlayerId = null;
        m_bloodWarRankingCellPan = null;

        // The check action reads the selection fields when pressed, not when bound, so it uses the
        // latest tapped row.
        Scene.AddButtonAction(m_btnCheck, () =>
        {
            if (m_selectedPlayerId == null)
            {
                GameObject promptObject = InstantiatePrefab(RootObject, "UI/Common/prompt");
                promptObject.AddComponent<PromptUpdate>();
                promptObject.SendMessage("init", TextData.Instance["please_select_ranking_player"]);
                return;
            }

            // On a successful lookup the enemy player slot becomes current and is filled from the
            // response. The lineup scene then opens with reinit and resetUsePlayerData set to 0.
            HttpClient.GetPlayerByPlayerId(m_selectedPlayerId, (jsonData) =>
            {
                GameData.Instance.UseEnemyPlayerData();
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                var data = new Dictionary<string, object>();
                data["reinit"] = 0;
                data["resetUsePlayerData"] = 0;
                SceneManager.Instance.ChangeToScene("LineupBaseScene", null, data);


            }, null);
        }, true);
    }

    /// <summary>
    /// Calls every handler directly rather than setting Toggle.isOn. Three labels revert to the
    /// default color, and only the chosen handler sets the filter and rebuilds the list.
    /// </summary>
    private void ChangeFilter(FilterType filterType)
    {
        if (filterType == FilterType.Type5FighterTeam)
            OnToggle5FighterTeam(true);
        else
            OnToggle5FighterTeam(false);

        if (filterType == FilterType.Type6FighterTeam)
            OnToggle6FighterTeam(true);
        else
            OnToggle6FighterTeam(false);

        if (filterType == FilterType.Type7FighterTeam)
            OnToggle7FighterTeam(true);
        else
            OnToggle7FighterTeam(false);

        if (filterType == FilterType.Type8FighterTeam)
            OnToggle8FighterTeam(true);
        else
            OnToggle8FighterTeam(false);
    }

    /// <summary>
    /// The four handlers differ only in filter value and label. Turning one off only recolors its
    /// label and leaves m_currentFilter unchanged.
    /// </summary>
    private void OnToggle5FighterTeam(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Type5FighterTeam;
            m_str5fighterTeam.color = Color.black;
            FillRankingList();
        }
        else
        {
            m_str5fighterTeam.color = defaultToggleTextColor;
        }
    }

    private void OnToggle6FighterTeam(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Type6FighterTeam;
            m_str6fighterTeam.color = Color.black;
            FillRankingList();
        }
        else
        {
            m_str6fighterTeam.color = defaultToggleTextColor;
        }
    }

    private void OnToggle7FighterTeam(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Type7FighterTeam;
            m_str7fighterTeam.color = Color.black;
            FillRankingList();
        }
        else
        {
            m_str7fighterTeam.color = defaultToggleTextColor;
        }
    }

    private void OnToggle8FighterTeam(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Type8FighterTeam;
            m_str8fighterTeam.color = Color.black;
            FillRankingList();
        }
        else
        {
            m_str8fighterTeam.color = defaultToggleTextColor;
        }
    }
}
