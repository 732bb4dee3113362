using UnityEngine;

/// <summary>
/// 範圍攻擊，每回合依序換用下一個範圍
/// </summary>
public class AttackAreaRound : AttackArea
{
    private string[] m_areas;

    public AttackAreaRound()
    {
    }

    public void SetAreas(string[] areas)
    {
        m_areas = areas;
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        // Round 1 uses the first area, round 2 the second, and so on, starting over after the
        // last; for example areas "a:b" give a, b, a, b.
        SetArea(m_areas[(m_roundNumber - 1) % m_areas.Length]);

        return base.GetTargets(attacker, ref targetLocations);
    }
}
