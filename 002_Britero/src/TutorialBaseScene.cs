/*
 * Tutorial backdrop scene drawn in the main canvas. Entering it also adds the shared tutorial
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;

public class TutorialBaseScene : Britero.Scene
{
    public TutorialBaseScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Tutorial/tutorial_base");
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("TutorialSharedScene", null);
    }
    public override void Exit()
    {
        // Leaving fires the "out" trigger on the scene's animator instead of calling base.Exit.
        act.SetTrigger("out");
    }
}
