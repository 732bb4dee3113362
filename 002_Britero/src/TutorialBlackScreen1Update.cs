/*
 * Animation-end handler that sets up and starts the scripted first battle from the first-battle
 * data, using entry 0 for side 0 and entry 1 for side 1.
 */
using UnityEngine;
using Britero;

public class TutorialBlackScreen1Update : MonoBehaviour
{
    private void OnAnimEnd()
    {
        var jsonData = BattleDataMgr.Instance.FirstBattleData;
        var fighterGroup0 = new BattleFighterGroup();
        fighterGroup0.Init(0);
        fighterGroup0.SetFromFirstBattleData(jsonData[0]);
        var fighterGroup1 = new BattleFighterGroup();
        fighterGroup1.Init(1);
        fighterGroup1.SetFromFirstBattleData(jsonData[1]);

        BattleManager.Instance.SetFighterGroup(0, fighterGroup0);
        BattleManager.Instance.SetFighterGroup(1, fighterGroup1);
        // Registered before EnterBattle so it is in place when battle playback ends. It returns
        // from the battle and moves on to the second black screen without its entry animation.
        BattleManager.Instance.PlayEndCallback = () =>
        {      
            SceneManager.Instance.GoBack();
            SceneManager.Instance.ChangeToScene("TutorialBlackScreen2Scene", "anim=none");
        };

        BattleManager.Instance.EnterBattle(0, BattleManager.BattleType.FirstBattle, false);
        // The star rating is set to a fixed 3 after the battle is entered.
        BattleManager.Instance.Star = 3;
    }
}
