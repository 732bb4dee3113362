using UnityEngine;

/// <summary>
/// 以敵方單體為目標的攻擊（後排優先）
/// </summary>
public class AttackBackSingle : AttackMode
{
    public AttackBackSingle()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);

        // The mirror of AttackFrontSingle: the back slot of the attacker's column first, the front
        // row only when the whole back row has no live fighter.
        int index = GetBackRowIndexOfLine(attacker.LineupIndex);
        BattleFighter fighter = group.GetBattleFighter(index);

        if ((fighter == null) || (fighter.Hp <= 0))
        {
            fighter = GetNearestAliveFighterOfSameRow(group, index);
        }
        if (fighter == null)
        {
            index = GetFrontRowIndexOfLine(attacker.LineupIndex);
            fighter = group.GetBattleFighter(index);

            if ((fighter == null) || (fighter.Hp <= 0))
            {
                fighter = GetNearestAliveFighterOfSameRow(group, index);
            }
        }

        if (fighter != null)
        {
            // 是否是 BOSS 鎖死的技能
            if (attacker.FighterData.IsBossLock)
            {
                targetLocations = new int[1];
                targetLocations[0] = fighter.LineupIndex;
            }

            var result = new BattleFighter[1];
            result[0] = fighter;

            return result;
        }

        return null;
    }
}
