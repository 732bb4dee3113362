/*
 * Animation-end handler that ends the tutorial by switching to the home scene.
 */
using UnityEngine;
using Britero;

public class TutorialBlackScreen2Update : MonoBehaviour
{
    private void OnAnimEnd()
    {
        // 进入主页场景
        SceneManager.Instance.ChangeToScene("HomeScene", null);
    }
}
