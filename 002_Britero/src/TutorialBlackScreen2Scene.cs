/*
 * Second black-screen transition of the tutorial, shown in the popup canvas. Its attached
 * TutorialBlackScreen2Update takes the player to the home scene when the animation ends. Enter
 * adds nothing to the base behaviour.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;

public class TutorialBlackScreen2Scene : Britero.Scene
{
    public TutorialBlackScreen2Scene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/balckscreen_2");
        RootObject.AddComponent<TutorialBlackScreen2Update>();

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
    }
}
