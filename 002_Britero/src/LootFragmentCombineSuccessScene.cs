/*
 * Shows a popup for a fragment set that has just been combined. Enter reads which filter the
 * fragment page had and takes the matching missile or engine from the passed data. It shows that
 * item's name and picture, and colours the name by the item's static rating. Confirm pops the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// Shown when a set of fragments has been combined: the missile or engine made of them.
/// </summary>
public class LootFragmentCombineSuccessScene : Scene
{
    private Text m_txtName;
    private Image m_imgIcon;

    public LootFragmentCombineSuccessScene()
    {
        CacheGroupName = "lootFragment";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootFragment/loot_fragment_combine_success");
        m_txtName = FindChildObject("txt_name").GetComponent<Text>();
        m_imgIcon = FindChildObject("img_icon").GetComponent<Image>();
        AddButtonAction("btn_confirm", () => { SceneManager.Instance.PopScene(); });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        int rating;
        // data must hold "currentFilterType". A Missile filter also needs "selectedMissile", any
        // other value needs "selectedEngine", and null data fails here.
        if ((LootFragmentBaseScene.FilterType)data["currentFilterType"] == LootFragmentBaseScene.FilterType.Missile)
        {
            Missile missile = (Missile)data["selectedMissile"];
            m_txtName.text = missile.GetName();
            m_imgIcon.sprite = UIUtils.GetMissileSprite(missile);
            rating = (int)missile.StaticData["rating"];
        }
        else
        {
            Equipment engine = (Equipment)data["selectedEngine"];
            m_txtName.text = engine.GetName();
            m_imgIcon.sprite = UIUtils.GetEquipmentIconSprite(engine);
            rating = (int)engine.StaticData["rating"];
        }
        // Both branches set rating, so the colour always follows the item that was shown.
        m_txtName.color = UIUtils.GetRatingColor(rating);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
