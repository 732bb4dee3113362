/*
 * Popup shown after a winning challenge. It shows the player's current level and experience bar
 * and one or two dropped rewards. These come from the battle JSON that the challenge scenes pass
 * under the key "data". Enter unpacks that entry, and RefreshData rebuilds the reward slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InstanceResultScene : Britero.Scene {
    private Text m_txtPlayerLevel;
    private Slider m_sliderExp;
    private Text m_txtPlayerExp;
    private GameObject m_panGet1;
    private GameObject m_panGet2;
    private Button m_btnConfirm;
    public InstanceResultScene() : base() {
        CacheGroupName = "challenge";
    }
    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/MissileFighterInstance/instance_win");
        m_txtPlayerLevel = FindChildObject("txt_player_level").GetComponent<Text>();
        m_sliderExp = FindChildObject("slider_exp").GetComponent<Slider>();
        m_txtPlayerExp = FindChildObject("txt_player_exp").GetComponent<Text>();
        m_panGet1 = FindChildObject("pan_get_1");
        m_panGet2 = FindChildObject("pan_get_2");
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        AddButtonAction(m_btnConfirm, ()=>{
            Britero.SceneManager.Instance.PopScene(false);
        });
        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data){
        base.Enter(option, data);
        // The Dictionary indexer throws if the caller left out the "data" key, and the cast
        // expects a LitJson.JsonData value.
        LitJson.JsonData jsonData = (LitJson.JsonData)data["data"];
        RefreshData(jsonData);
    }
    public override void Exit() {
        act.SetTrigger("out");
    }
    public void RefreshData(LitJson.JsonData jsonData){
        // Reads CurrentPlayerData, which the challenge scenes update from the same JSON just
        // before pushing this scene.
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;      
        m_txtPlayerLevel.text = string.Empty + playerInfo.level;
        UIUtils.FillPlayerExpBar(playerInfo, m_sliderExp, m_txtPlayerExp);
        RemoveAllChildren(m_panGet1);
        var actItem1 = new ActivityItem();
        actItem1.Create(this, m_panGet1);
        // lstDropResult must hold at least one entry; each entry supplies a resource key string
        // and an int amount.
        var lstItems = jsonData["lstDropResult"][0];
        var resourceType = (string)lstItems["key"];
        var resourceValue = (int)lstItems["value"];
        actItem1.Refresh(resourceType, resourceValue, true);
        RemoveAllChildren(m_panGet2);
        // The second slot is filled only when a second drop exists; drops past index 1 are not
        // shown.
        if (jsonData["lstDropResult"].Count > 1) {
            var actItem2 = new ActivityItem();
            actItem2.Create(this, m_panGet2);
            lstItems = jsonData["lstDropResult"][1];
            resourceType = (string)lstItems["key"];
            resourceValue = (int)lstItems["value"];
            actItem2.Refresh(resourceType, resourceValue, true);
        }
    }
}
