/*
 * Attacks an enemy column. It finds a first target with the same front-then-back search as the
 * single front-priority mode. When that target stands in the front row, the living fighter
 * directly behind it is added as well. A back-row first target is hit alone.
 */
using UnityEngine;

/// <summary>
/// 以敵方縱列為目標的攻擊
/// </summary>
public class AttackLine : AttackMode
{
    public AttackLine()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);

        int index = GetFrontRowIndexOfLine(attacker.LineupIndex);
        BattleFighter fighter = group.GetBattleFighter(index);

        // The fallback order matches AttackFrontSingle, so both modes pick the same first target.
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
            BattleFighter fighter2 = null;

            if (IsInFrontRow(fighter.LineupIndex) == true)
            {
                // Adding 4 gives the back slot of the same column, for example 1 to 5.
                int index2 = fighter.LineupIndex + 4;
                fighter2 = group.GetBattleFighter(index2);

                // Sets an empty or dead slot to null, so only a living fighter behind is added.
                if ((fighter2 != null) && (fighter2.Hp <= 0))
                {
                    fighter2 = null;
                }
            }

            int fighterNum = 1;
            if (fighter2 != null)
            {
                fighterNum = 2;
            }

            var result = new BattleFighter[fighterNum];
            result[0] = fighter;

            if (fighter2 != null)
            {
                result[1] = fighter2;
            }

            // 是否是 BOSS 鎖死的技能
            if (attacker.FighterData.IsBossLock)
            {
                // A boss lock always reports both slots of the column, even when only one target
                // was hit. A lone front target in slot 2 gives {2, 6}, and a lone back target in
                // slot 7 gives {7, 3}.
                targetLocations = new int[2];

                if (fighterNum == 2)
                {
                    targetLocations[0] = result[0].LineupIndex;
                    targetLocations[1] = result[1].LineupIndex;
                }
                else
                {
                    targetLocations[0] = result[0].LineupIndex;

                    if (IsInFrontRow(targetLocations[0]) == true)
                    {
                        targetLocations[1] = targetLocations[0] + 4;
                    }
                    else
                    {
                        targetLocations[1] = targetLocations[0] - 4;
                    }
                }

            }

            return result;
        }

        return null;
    }
}
