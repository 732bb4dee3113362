/*
 * Drives the presentation of one BattleFighterGroup by applying group-wide steps to each fighter's
 * FighterPlayer and skipping empty slots. Init sums the starting display HP. SetupFighterMeshes
 * assigns each fighter's slot node and prefab name, which LoadFighterMesh needs before it runs.
 * The HP bar methods position bars at the loaded mesh's "node_d", so meshes must be loaded before
 * SetupFighterUIs or UpdateFighterUIs.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FighterGroupPlayer
{
	// Vars ---------------------------------------------------------------------
    private BattleFighterGroup m_group;

    // Constructor
    public FighterGroupPlayer(BattleFighterGroup group)
    {
        m_group = group;
    }

    // Properties ---------------------------------------------------------------
    public int TotalDisplayHp { get; set; }
    /// <summary>
    /// Fixed at Init time, while TotalDisplayHp is lowered by FighterPlayer.UpdateDisplayHp as
    /// damage lands.
    /// </summary>
    public int TotalDisplayHpMax { get; private set; }

    // Public Methods -------------------------------------------------------
    public void Init()
    {
        // Two fighters with 300 and 500 HP give a total and maximum of 800.
        TotalDisplayHp = 0;
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter fighter = m_group.GetBattleFighter(i);
            if (fighter == null)
                continue;
            
            fighter.FighterPlayer.Init();
            TotalDisplayHp += fighter.FighterPlayer.HpDisplay;
        }
        TotalDisplayHpMax = TotalDisplayHp;
    }

    public void SetupFighterMeshes(GameObject fighterGroupNode)
    {
        JsonData fighterTypeData = DataMgr.Instance.FighterType;
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter fighter = m_group.GetBattleFighter(i);
            if (fighter == null)
                continue;

            // Slot nodes are named by the 1-based lineup position, so LineupIndex 0 uses
            // "fighter_node1".
            fighter.FighterPlayer.FighterSlot = Britero.Scene.FindChildObject(fighterGroupNode, "fighter_node" + (fighter.LineupIndex + 1));

            string fighterTypeId = fighter.FighterData.FighterTypeId;
            string resID = (string)fighterTypeData[fighterTypeId]["res_id"];
            // A res_id of "-1" means the type id is used directly as the resource id.
            if (resID == "-1")
            {
                resID = fighterTypeId;
            }

            string fighterPrefabName = "3d/fighter/fighter_" + resID;
            fighter.FighterPlayer.FighterPrefabName = fighterPrefabName;
        }
    }

    public void SetupFighterUIs()
    {
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter fighter = m_group.GetBattleFighter(i);
            if (fighter == null)
                continue;
            // The bar is created once per fighter and then placed over the fighter's "node_d".
            fighter.FighterPlayer.CreateHpBar();
            fighter.FighterPlayer.UpdateHpBarPos();
        }
    }

    public void UpdateFighterUIs()
    {
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter fighter = m_group.GetBattleFighter(i);
            if (fighter == null)
                continue;

            fighter.FighterPlayer.UpdateHpBarPos();
        }
    }

    public void SwitchFighterHpBars(bool isShow)
    {
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter fighter = m_group.GetBattleFighter(i);
            if (fighter == null)
                continue;

            // Requires SetupFighterUIs to have run first, since HpBar is null until CreateHpBar.
            fighter.FighterPlayer.HpBar.SetActive(isShow);
        }
    }
}
