/*
 * Builds one leaderboard row from a prefab and shows a player's 1-based rank, nickname and score,
 * tinting the row background by rank. Create caches the child references and must come before
 * RefreshData.
 */
using UnityEngine;
using Britero;
using UnityEngine.UI;

public class TimeLimitFighterRankCellPan
{
    public GameObject ObjectInstance { get; set; }

    private Image m_imgRankBg;
    private Text m_txtRank;
    private Text m_txtName;
    private Text m_txtScore;

    public GameObject Create(Britero.Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/TimeLimitFighter/time_limit_fighter_rank_cell");
        m_imgRankBg = Britero.Scene.FindChildObject(ObjectInstance, "img_rank_bg").GetComponent<Image>();
        m_txtRank = Britero.Scene.FindChildObject(ObjectInstance, "txt_rank").GetComponent<Text>();
        m_txtName = Britero.Scene.FindChildObject(ObjectInstance, "txt_name").GetComponent<Text>();
        m_txtScore = Britero.Scene.FindChildObject(ObjectInstance, "txt_score").GetComponent<Text>();
        return ObjectInstance;
    }

    /// <summary>
    /// Four background tints indexed by zero-based rank. The last tint is shared by every rank from
    /// the fourth down.
    /// </summary>
    private static readonly Color[] m_colorList = new Color[]
    {
        new Color(90f / 255f, 223f / 255f, 202f / 255f),
        new Color(34f / 255f, 179f / 255f, 176 / 255f),
        new Color(40 / 255f, 140 / 255f, 166 / 255f),
        new Color(22 / 255f, 94 / 255f, 108 / 255f),
    };


    public void RefreshData(int index, string nickName, int score)
    {
        m_txtRank.text = (index + 1).ToString();
        m_txtName.text = nickName;
        m_txtScore.text = score.ToString();

        // Clamps the index to the last tint so later ranks reuse it. For example, index 7 (shown
        // as rank 8) picks m_colorList[3].
        index = index > 3 ? 3 : index;
        m_imgRankBg.color = m_colorList[index];
    }
}
