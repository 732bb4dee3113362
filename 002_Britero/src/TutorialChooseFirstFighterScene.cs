/*
 * Shows the tutorial screen where the player picks a first fighter from four cards and confirms
 * the choice. Create collects the four holder objects. Enter reads the comma-separated fighter
 * keys from the server config, builds one card per holder and wires each card's click to a
 * single-selection rule. The confirm button then pops this scene and pushes the force-creation
 * scene with the chosen key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Britero;
using UnityEngine.UI;
using LitJson;

public class TutorialChooseFirstFighterScene : Britero.Scene
{
    public TutorialChooseFirstFighterScene()
    {
        CacheGroupName = "toturial";
    }

    private Button m_btnConfirm;
    private List<GameObject> m_holderFighterCellList;

    private TutorialChooseFirstFighterCellPan m_selectFighterCell;
    private string m_selectedFighter;

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_choose_first_fighter");
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        // There are exactly four holders, so the config list must supply at least four keys or
        // Enter indexes past its end.
        m_holderFighterCellList = new List<GameObject>();
        m_holderFighterCellList.Add(FindChildObject("holder_fighter_cell1"));
        m_holderFighterCellList.Add(FindChildObject("holder_fighter_cell2"));
        m_holderFighterCellList.Add(FindChildObject("holder_fighter_cell3"));
        m_holderFighterCellList.Add(FindChildObject("holder_fighter_cell4"));


        m_selectFighterCell = null;
        m_selectedFighter = null;
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // Cards are built inside Enter, so every entry creates new card instances in the holders.
        string[] initFighterTypeArray = ((string)DataMgr.Instance.GameServerConfig["init_select_fighters"]).Split(',');
        for (int i = 0; i < m_holderFighterCellList.Count; ++i)
        {
            GameObject holder = m_holderFighterCellList[i];
            var fighterCell = new TutorialChooseFirstFighterCellPan();
            fighterCell.Create(this, holder);
            // Copies i into a local so each click closure records its own card's index, not the
            // final loop value.
            int index = i;
 
            fighterCell.RefreshData(i, initFighterTypeArray[i], ()=> 
            {
                // Clicking the already selected card does nothing. Otherwise the previous card is
                // unhighlighted before the new one is highlighted, so at most one card looks
                // selected.
                if (m_selectFighterCell == fighterCell)
                {
                    return;
                }
                if (m_selectFighterCell != null)
                {
                    m_selectFighterCell.SetSelected(false);
                }
                m_selectFighterCell = fighterCell;
                m_selectFighterCell.SetSelected(true);
                m_selectedFighter = initFighterTypeArray[index];
            });
        }


        Britero.Scene.AddButtonAction(m_btnConfirm, () =>
        {
            // Nothing is selected until a card is clicked, so confirming first only shows a
            // prompt.
            if (m_selectedFighter == null)
            {
                // 请选择一名英雄
                UIUtils.ShowPrompt(this, "please_select_first_fighter");
                return;
            }

            // This scene is popped before the next one is pushed. The chosen key travels in
            // initData under "selected_fighter_key", which TutorialCreateForceScene reads in
            // Enter.
            SceneManager.Instance.PopScene();
            var initData = new Dictionary<string, object>();
            initData["selected_fighter_key"] = m_selectedFighter;
            // z进入创建战队场景
            SceneManager.Instance.PushScene("TutorialCreateForceScene", null, initData);
        });        
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
