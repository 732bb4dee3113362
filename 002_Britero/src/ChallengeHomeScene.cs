/*
 * Builds the challenge hub screen from its prefab and sends each challenge button to a UIUtils
 * entry call. Each call gets this scene, and five of them also get a 0 argument; the back button
 * goes to SceneManager.GoBack instead. Enter uses the scroll rect found in Create, so Create must
 * run first. Each entry adds three shared scenes, rewinds the horizontal list to its start and
 * passes the two pan-down icons to UIUtils.SetScrollRrectListener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Britero;
using LitJson;

public class ChallengeHomeScene : Scene
{
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconLeft;
    private GameObject m_panDownIconRight;

    public ChallengeHomeScene()
    {
        this.CacheGroupName = "challenge";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Challenge/challenge_home");

        // The ScrollRect and both icons are kept in fields because Enter uses them again on every
        // entry, not only the first.
        m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();

        m_panDownIconLeft = this.FindChildObject("pan_down_icon_left");
        m_panDownIconRight = this.FindChildObject("pan_down_icon_right");

        this.AddButtonAction("btn_arena", delegate() {
            UIUtils.EnterArena(this, 0);
        });
        this.AddButtonAction("btn_bloodwar", delegate() {
            UIUtils.EnterBloodWar(this, 0);
        });
        this.AddButtonAction("btn_world_boss", delegate() {
            UIUtils.EnterWorldBoss(this, 0);
        });
        this.AddButtonAction("btn_loot_fragment", delegate() {
            UIUtils.EnterLootFragment(this, 0);
        });
        this.AddButtonAction("btn_loot_oil_field", delegate() {
            UIUtils.EnterLootOilField(this, 0);
        });
        this.AddButtonAction("btn_loot_cash", delegate() {
            UIUtils.EnterLootCash(this);
        });
        this.AddButtonAction("btn_missile_instance", delegate() {
            UIUtils.EnterMissileExpInstance(this);
        });
        
        this.AddButtonAction("btn_fighter_instance", delegate() {
            UIUtils.EnterFighterExpInstance(this);
        });

        this.AddButtonAction("btn_back", delegate() {
            Britero.SceneManager.Instance.GoBack();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        Britero.SceneManager.Instance.AddSharedScene("TopBlackBg");
        Britero.SceneManager.Instance.AddSharedScene("LoginBg");
        Britero.SceneManager.Instance.AddSharedScene("TopInfoBar");

        // 0 is the left end of a horizontal ScrollRect, so each entry starts from the first
        // challenge button whatever position the last visit left.
        m_scrollRect.horizontalNormalizedPosition = 0;

        // The icons are passed right then left, the reverse of the field order above.
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft, false);
    }

    public override void Exit()
    {
        this.act.SetTrigger("out");
    }
}
