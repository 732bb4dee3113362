using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// The fragment raid's screen: the page of missiles or engines whose fragments the player
/// collects (LootFragmentHomepagePan), a filter between the two, and combining a full set.
/// </summary>
public class LootFragmentBaseScene : Scene
{
    public enum FilterType
    {
        Missile,
        Engine,
    }

    private LootFragmentHomepagePan m_homepagePan;
    private Toggle m_toggleMissile;
    private Toggle m_toggleEngine;
    private FilterType m_filterType;

    public LootFragmentBaseScene()
    {
        CacheGroupName = "lootFragment";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootFragment/loot_fragment_base");
        m_homepagePan = new LootFragmentHomepagePan();
        m_homepagePan.Create(this);

        m_toggleMissile = FindChildObject("toggle_missile").GetComponent<Toggle>();
        m_toggleEngine = FindChildObject("toggle_engine").GetComponent<Toggle>();
        AddToggleAction(m_toggleMissile, (isOn) => { if (isOn) ChangeFilter(FilterType.Missile); });
        AddToggleAction(m_toggleEngine, (isOn) => { if (isOn) ChangeFilter(FilterType.Engine); });

        // The type sent with the request: 0 combines one set.
        AddButtonAction("btn_combine", () => { m_homepagePan.OnCombine(0); });
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("LootFragmentBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Entered from the challenge list ("reinit") the page starts on missiles; back from a raid
        // (no data) it keeps its filter and shows the fragments as they are now.
        if (data != null && data.ContainsKey("reinit"))
        {
            m_filterType = FilterType.Missile;
            m_toggleMissile.isOn = true;
            m_toggleEngine.isOn = false;
        }
        m_homepagePan.RefreshData(m_filterType);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    private void ChangeFilter(FilterType filterType)
    {
        (filterType == FilterType.Missile ? m_toggleEngine : m_toggleMissile).isOn = false;
        if (m_filterType != filterType)
        {
            m_filterType = filterType;
            m_homepagePan.RefreshData(filterType);
        }
    }
}
