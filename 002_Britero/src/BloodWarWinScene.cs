/*
 * Shows the result popup after a blood war battle. Enter reads the star count from
 * data["result"]["result"], where a positive value is a win, and uses it with battleIndex and the
 * player's BattleLevelCurrent to fill the win texts and star images. The continue button pops the
 * popup and, after a loss, also pushes BloodWarBattleEnd with the same data. The replay button
 * re-runs the battle from its seed. When playback ends, it rebuilds the blood war scene stack and
 * pushes this popup again with the original result data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

// 血战胜利场景
public class BloodWarWinScene : Scene
{
    private Text m_txtFightWinTitle;
    private Text m_txtGetStarNumber;
    private Text m_txtAttributeUpdateInfo;
    private Text m_txtRewardInfo;
    private Image m_imgFighter;

    private Button m_btnContinue;
    private Button m_btnReplay;

    private GameObject m_panWin;
    private GameObject m_panLose;
    private GameObject m_panEffFighterWin;
    private GameObject m_panEffFighterLose;

    /// <summary>
    /// Three star images in order; the first star count of them are enabled.
    /// </summary>
    private List<Image> m_imgStarList;

    public BloodWarWinScene()
    {
        CacheGroupName = "bloodwar";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Bloodwar/bloodwar_win");

        m_txtFightWinTitle = this.FindChildObject("txt_fight_win_title").GetComponent<Text>();
        m_txtGetStarNumber = this.FindChildObject("txt_get_star_number").GetComponent<Text>();
        m_txtAttributeUpdateInfo = this.FindChildObject("txt_attribute_update_info").GetComponent<Text>();
        m_txtRewardInfo = this.FindChildObject("txt_reward_info").GetComponent<Text>();
        m_imgFighter = this.FindChildObject("img_fighter").GetComponent<Image>();

        m_btnContinue = this.FindChildObject("btn_continue").GetComponent<Button>();
        m_btnReplay = this.FindChildObject("btn_replay").GetComponent<Button>();

        m_panWin = this.FindChildObject("pan_win");
        m_panLose = this.FindChildObject("pan_lose");

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(this.FindChildObject("img_star1").GetComponent<Image>());
        m_imgStarList.Add(this.FindChildObject("img_star2").GetComponent<Image>());
        m_imgStarList.Add(this.FindChildObject("img_star3").GetComponent<Image>());

        m_panEffFighterWin = this.FindChildObject("eff_fight_win");
        m_panEffFighterLose = this.FindChildObject("eff_fight_lose");

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, System.Object> data)
    {
        base.Enter(option, data);

        PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;

        // data must hold result and battleIndex. The replay path also reads battleCurrentLevel and
        // scoreCurrent, and a missing key makes the dictionary indexer throw KeyNotFoundException.
        JsonData resultJsonData = (JsonData)data["result"];
        int battleIndex = (int)data["battleIndex"];

        int star = (int)resultJsonData["result"];

        // The win and lose effects split on star > 0, while the win and lose panels use star > 0
        // and star == 0.
        m_panEffFighterWin.SetActive(star > 0);
        m_panEffFighterLose.SetActive(star <= 0);

        m_panWin.SetActive(star > 0);
        m_panLose.SetActive(star == 0);

        if (star > 0)
        {
            m_txtFightWinTitle.text = TextData.Instance["fight_win_title"];
            // Shows the star count times the 1-based battle number, so 2 stars with battleIndex 2
            // gives "2x3".
            m_txtGetStarNumber.text = star.ToString() + "x" + (battleIndex + 1).ToString();
            // Counts down through cycles of 5 levels: BattleLevelCurrent 1 gives 5, 5 gives 1 and
            // 6 gives 5 again. The reward line does the same with cycles of 3, so level 4 gives 3.
            m_txtAttributeUpdateInfo.text = string.Format(TextData.Instance["attribute_update_info"],
                5 - ((playerBloodWarState.BattleLevelCurrent - 1) % 5));
            m_txtRewardInfo.text = string.Format(TextData.Instance["reward_info"],
                3 - ((playerBloodWarState.BattleLevelCurrent - 1) % 3));

            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                // With star 2, images 0 and 1 are enabled and image 2 is hidden.
                m_imgStarList[i].enabled = (i < star);
            }

            Scene.AddButtonAction(m_btnContinue, () =>
            {
                SceneManager.Instance.PopScene(false);
            });
        }
        else
        {
            // A loss forwards the whole data dictionary to the battle end scene.
            Scene.AddButtonAction(m_btnContinue, () =>
            {
                SceneManager.Instance.PopScene(false);
                SceneManager.Instance.PushScene("BloodWarBattleEnd", null, data);
            });
        }

        Scene.AddButtonAction(m_btnReplay, () =>
        {
            SceneManager.Instance.PopScene(false);
            
            // The callback is set before EnterBattle so it is in place when replay playback
            // finishes. It reads the player's state at that point, not the state captured in
            // Enter.
            BattleManager.Instance.PlayEndCallback = delegate ()
            {
                PlayerBloodWarState playerBloodWarStateStatus = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;

                string bloodWarSceneName = BloodWarHelper.GetBloodWarSceneName(playerBloodWarStateStatus);

                var sceneData = new Dictionary<string, object>();
                sceneData["playerBloodWarState"] = playerBloodWarStateStatus;
                // Returns to ChallengeHomeScene and opens the blood war scene chosen for the
                // current state, then pushes a fresh copy of this popup on top.
                SceneManager.Instance.BackToAndChangeToScene("ChallengeHomeScene", bloodWarSceneName, null, sceneData);

                var sceneWinData = new Dictionary<string, object>();
                sceneWinData["result"] = data["result"];
                sceneWinData["battleIndex"] = data["battleIndex"];
                sceneWinData["battleCurrentLevel"] = data["battleCurrentLevel"];
                sceneWinData["scoreCurrent"] = data["scoreCurrent"];
                SceneManager.Instance.PushScene("BloodWarWinScene", null, sceneWinData);
            };

            BattleManager.Instance.EnterBattle(
            (long)resultJsonData["battleSeed"],
            BattleManager.BattleType.Replay);
            // The replay's star is assigned right after EnterBattle, taken from the same result
            // field that drives this popup.
            BattleManager.Instance.Star = (int)resultJsonData["result"];
        }, true);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
