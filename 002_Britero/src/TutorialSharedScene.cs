/*
 * Shared tutorial layer loaded into the main canvas. On Enter its root becomes the first sibling,
 * so it draws beneath the other canvas children.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;

public class TutorialSharedScene : Britero.Scene
{
    public TutorialSharedScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Tutorial/tutorial_shared");
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        RootObject.transform.SetAsFirstSibling();
    }
}
