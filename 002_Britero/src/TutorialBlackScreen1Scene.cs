/*
 * First black-screen transition of the tutorial. It loads its prefab in the popup canvas and
 * attaches TutorialBlackScreen1Update, which starts the first battle when the animation ends.
 * Enter adds nothing to the base behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;

public class TutorialBlackScreen1Scene : Britero.Scene
{
    public TutorialBlackScreen1Scene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/balckscreen_1");
        RootObject.AddComponent<TutorialBlackScreen1Update>();

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
    }
}
