/*
 * Animation-end handler for the opening animation: it swaps in the tutorial base scene and stacks
 * the first-fighter choice scene on top.
 */
using UnityEngine;
using Britero;

public class TutorialAnimationUpdate : MonoBehaviour
{

    private void OnAnimEnd()
    {
        // 进入基础场景
        SceneManager.Instance.ChangeToScene("TutorialBaseScene", null);
        // 进入选择初始英雄场景
        SceneManager.Instance.PushScene("TutorialChooseFirstFighterScene", null, null);
    }
}
