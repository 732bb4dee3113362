/*
 * Chooses one enemy with front-row priority. It tries the front slot of the attacker's column,
 * then the nearest living neighbour in that row, then repeats both steps on the back row, and
 * returns a one-element array or null.
 */
using UnityEngine;

/// <summary>
/// 以敵方單體為目標的攻擊（前排優先）
/// </summary>
public class AttackFrontSingle : AttackMode
{
    public AttackFrontSingle()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);

        int index = GetFrontRowIndexOfLine(attacker.LineupIndex);
        BattleFighter fighter = group.GetBattleFighter(index);

        // An attacker in slot 6 maps to enemy slot 2. If slot 2 is empty or dead, slots 1 and 3
        // are checked and the lower slot wins a tie.
        if ((fighter == null) || (fighter.Hp <= 0))
        {
            fighter = GetNearestAliveFighterOfSameRow(group, index);
        }
        if (fighter == null)
        {
            index = GetBackRowIndexOfLine(attacker.LineupIndex);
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
                // Records only the chosen slot. targetLocations is left untouched when no target
                // is found.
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
