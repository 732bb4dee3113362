/*
 * Targets the opposing back row, slots 4 to 7. It falls back to the front row, slots 0 to 3, only
 * when no back-row fighter is alive. The chosen slots are collected first and then copied into an
 * array of exactly that size. Null means no living fighter in either row.
 */
using UnityEngine;

/// <summary>
/// 以敵方後排為目標的群體攻擊（後排全滅時改打前排）
/// </summary>
public class AttackBackAll : AttackMode
{
    public AttackBackAll()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        int count = group.GetFighterCount();

        bool isTargetingBack = true; // 是否優先攻擊後排
        int resultCount = 0;
        // For example, if every back-row slot is dead and slots 1 and 3 are alive, the fallback
        // records 1 and 3, and the attack hits those two.
        int[] resultIndex = new int[count];

        // 先嘗試攻擊後排 (slots 4 to 7)
        for (int i = 4; i < count; i++)
        {
            BattleFighter fighter = group.GetBattleFighter(i);

            if ((fighter != null) && (fighter.Hp > 0))
            {
                resultIndex[resultCount] = i;
                resultCount++;
            }
        }

        // 如果敵方後排全滅，則改為攻擊前排
        if (resultCount == 0)
        {
            isTargetingBack = false;

            // The front pass stops at slot 3 so the back row is not scanned again; with four or
            // fewer slots, the count itself is the end.
            int frontEnd = count;
            if (frontEnd > 4)
            {
                frontEnd = 4;
            }

            for (int i = 0; i < frontEnd; i++)
            {
                BattleFighter fighter = group.GetBattleFighter(i);

                if ((fighter != null) && (fighter.Hp > 0))
                {
                    resultIndex[resultCount] = i;
                    resultCount++;
                }
            }
        }

        // 是否是 BOSS 鎖死的技能
        if (attacker.FighterData.IsBossLock)
        {
            // The whole row of four slots is marked, as in AttackFrontAll.
            targetLocations = new int[4];

            for (int i = 0; i < 4; i++)
            {
                // The flag decides which row is marked: slots 4 to 7 while the back row is
                // targeted, and 0 to 3 after the fallback.
                targetLocations[i] = isTargetingBack ? i + 4 : i;
            }
        }

        // The range is set before this check, so a boss-lock attacker keeps it even when null is
        // returned.
        if (resultCount == 0)
        {
            return null;
        }

        BattleFighter[] fighters = new BattleFighter[resultCount];

        for (int i = 0; i < resultCount; i++)
        {
            fighters[i] = group.GetBattleFighter(resultIndex[i]);
        }

        return fighters;
    }
}
