/*
 * Picks every living enemy in the front row (slots 0 to 3) as targets. Only when none of them is
 * alive does it take every living enemy in the back row (slots 4 and up) instead. It first
 * collects slot indices and then builds a result array of exactly that size. For a boss-locked
 * attacker it also sets targetLocations to the four slots of the chosen row.
 */
using UnityEngine;

/// <summary>
/// 以敵方前排為目標的群體攻擊（所有攻擊範圍）
/// </summary>
public class AttackFrontAll : AttackMode
{
    public AttackFrontAll()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        int count = group.GetFighterCount();

        bool isTargetingFront = true; // 是否優先攻擊前排
        int resultCount = 0;

        // Sized to count because no more than count slots can be collected across both passes.
        int[] resultIndex = new int[count];

        // 先嘗試攻擊前排
        int frontStart = 0;
        int frontEnd = count;
        // Clamps the front scan to slots that exist, so a group of 3 scans only slots 0 to 2.
        if (frontEnd > 4)
        {
            frontEnd = 4;
        }

        for (int i = frontStart; i < frontEnd; i++)
        {
            BattleFighter fighter = group.GetBattleFighter(i);

            if ((fighter != null) && (fighter.Hp > 0))
            {
                resultIndex[resultCount] = i;
                resultCount++;
            }
        }

        // 如果敵方前排全滅，則改為攻擊後排
        if (resultCount == 0)
        {
            isTargetingFront = false;

            // When count is 4 or less this loop never runs, so an empty front row gives an empty
            // result.
            for (int i = 4; i < count; i++)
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
            // Filled with 0 to 3 or 4 to 7 whatever those slots hold, and written before the empty
            // check. An all-dead group therefore still sets locations 4 to 7 while returning null.
            targetLocations = new int[4];

            for (int i = 0; i < 4; i++)
            {
                if (isTargetingFront == true)
                {
                    targetLocations[i] = i;
                }
                else
                {
                    targetLocations[i] = i + 4;
                }
            }
        }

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
