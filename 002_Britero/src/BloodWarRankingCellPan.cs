/*
 * Builds one row of the blood war ranking from its prefab and fills it from a JSON entry. Create
 * must run before anything else: it instantiates the row under the parent and caches the texts,
 * the selection highlight and the button that RefreshData and SetSelected use. RefreshData parses
 * the entry into a BloodWarRanking, writes the place and fields, clears the highlight and hooks
 * the tap callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

/// <summary>
/// Row view of one run in the blood war ranking (a BloodWarRanking entry): place, player, level
/// reached and score. A tap selects it.
/// </summary>
public class BloodWarRankingCellPan
{
    private Text m_txtRanking;
    private Text m_txtName;
    private Text m_txtPlayerLevel;
    private Text m_txtLevel;
    private Text m_txtScore;
    private GameObject m_imgSelected;
    private Button m_btnCell;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Britero.Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Bloodwar/bloodwar_ranking_cell", true);

        m_txtRanking = Britero.Scene.FindChildObject(ObjectInstance, "txt_ranking").GetComponent<Text>();
        m_txtName = Britero.Scene.FindChildObject(ObjectInstance, "txt_name").GetComponent<Text>();
        m_txtPlayerLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_player_level").GetComponent<Text>();
        m_txtLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtScore = Britero.Scene.FindChildObject(ObjectInstance, "txt_score").GetComponent<Text>();
        m_imgSelected = Britero.Scene.FindChildObject(ObjectInstance, "img_selected");
        m_btnCell = Britero.Scene.FindChildObject(ObjectInstance, "btn_cell").GetComponent<Button>();

        return ObjectInstance;
    }

    /// <summary>
    /// index is the place in the list, 0 for the first.
    /// </summary>
    public void RefreshData(int index, JsonData data, UnityAction onClick)
    {
        BloodWarRanking ranking = new BloodWarRanking();
        ranking.Parse(data);

        // The place shown is one-based, so an index of 2 displays 3.
        m_txtRanking.text = (index + 1).ToString();
        m_txtName.text = ranking.NickName;
        // The level_sign text is joined directly in front of the player's level, with nothing
        // between them.
        m_txtPlayerLevel.text = TextData.Instance["level_sign"] + ranking.PlayerLevel;
        // bloodwar_level is used as a format string, with the level reached as its argument.
        m_txtLevel.text = string.Format(TextData.Instance["bloodwar_level"], ranking.Level);
        m_txtScore.text = ranking.Score.ToString();
        // Every refresh leaves the row unselected, so a chosen row must be marked again with
        // SetSelected after refreshing.
        SetSelected(false);

        Britero.Scene.AddButtonAction(m_btnCell, onClick);
    }

    public void SetSelected(bool isSelected)
    {
        m_imgSelected.SetActive(isSelected);
    }
}
