using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 以敵方指定範圍（格位）為目標的攻擊
/// </summary>
public class AttackArea : AttackMode
{
    // 0-based lineup slots of the area
    private int[] m_areaIndices;

    public AttackArea()
    {
    }

    /// <summary>
    /// An area is one entry of the missile's area column: 1-based lineup slots joined by commas,
    /// for example "1,2,5,6" for the first two columns; "1" is slot 0 alone.
    /// </summary>
    public void SetArea(string area)
    {
        string[] slots = area.Split(new char[] { ',' });
        m_areaIndices = new int[slots.Length];

        for (int i = 0; i < slots.Length; i++)
        {
            m_areaIndices[i] = int.Parse(slots[i]) - 1;
        }
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);

        var fighters = new List<BattleFighter>();

        for (int i = 0; i < m_areaIndices.Length; i++)
        {
            BattleFighter fighter = group.GetBattleFighter(m_areaIndices[i]);

            if ((fighter != null) && (fighter.Hp > 0))
            {
                fighters.Add(fighter);
            }
        }

        // 是否是 BOSS 鎖死的技能
        if (attacker.FighterData.IsBossLock)
        {
            // The range is the whole area, empty or dead slots included.
            targetLocations = (int[])m_areaIndices.Clone();
        }

        // Nothing alive in the area: no target, as the other modes give.
        if (fighters.Count == 0)
        {
            return null;
        }

        return fighters.ToArray();
    }
}
