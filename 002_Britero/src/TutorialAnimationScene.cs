/*
 * Plays the opening tutorial animation in the popup canvas and attaches the helper that reacts
 * when it ends. The skip button jumps the animation forward to fixed points. m_nextSkipIndex moves
 * through SKIP_TIMES across presses, so each skip point is used at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class TutorialAnimationScene : Britero.Scene
{
    public TutorialAnimationScene()
    {
        CacheGroupName = "toturial";
    }

    private Animator m_rootAnimator;
    private Button m_btnSkip;
    private int m_nextSkipIndex;

    // 跳过识别
    private static readonly int[] SKIP_TIMES = new int[] { 11, 26, 35,44 };

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_animation");
        RootObject.AddComponent<TutorialAnimationUpdate>();
        m_rootAnimator = RootObject.GetComponent<Animator>();
        m_btnSkip = FindChildObject("btn_skip").GetComponent<Button>();
        m_nextSkipIndex = 0;

        Britero.Scene.AddButtonAction(m_btnSkip, () =>
        {
            for (int i = m_nextSkipIndex; i < SKIP_TIMES.Length; ++i)
            {
                AnimatorStateInfo stateInfo = m_rootAnimator.GetCurrentAnimatorStateInfo(0);
                float totalTime = stateInfo.length;
                // Converts a point in seconds to a fraction of the clip; with a 50 s clip, 26
                // becomes 0.52. The index advances even when that point is already behind the
                // playhead, so passed points are dropped for later presses too.
                float normalizedTime = (float)SKIP_TIMES[m_nextSkipIndex++] / totalTime;

                // Only jumps forward. If every remaining point is behind the current position, the
                // press does nothing.
                if (normalizedTime > stateInfo.normalizedTime)
                {                
                    m_rootAnimator.Play(stateInfo.nameHash, -1, normalizedTime);
                    break;
                }
            }
        });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        AudioManager.Instance.PlayBGM("tutorial");
    }
}
