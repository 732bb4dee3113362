/*
 * Hits up to m_maxNum distinct living enemies chosen at random. It counts the living fighters and
 * shuffles every slot index, then walks the shuffled order, skipping empty or dead slots, until it
 * has enough targets.
 */
using UnityEngine;

/// <summary>
/// 以敵方隨機 n 個目標為目標的攻擊
/// </summary>
public class AttackRandom : AttackMode
{
    /// <summary>
    /// Upper bound on targets per attack, lowered to the number of living enemies.
    /// </summary>
    private int m_maxNum;

    public AttackRandom(int maxNum)
    {
        m_maxNum = maxNum;
    }

    private int[] GetRandomSequence(int length)
    {
        int[] pool = new int[length];
        int[] result = new int[length];

        for (int i = 0; i < length; i++)
        {
            pool[i] = i;
        }

        // Draws without replacement. Each pick takes pool[j], moves the last unused entry into j
        // and shrinks the range. For length 3 and j = 1: result[0] = 1, pool becomes {0, 2}, then
        // j is drawn from 0 to 1.
        int remain = length - 1;

        for (int i = 0; i < length; i++)
        {
            int j = GameUtils.RandomRange("attack_random", 0, remain + 1);

            result[i] = pool[j];
            pool[j] = pool[remain];
            remain--;
        }

        return result;
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        int count = group.GetFighterCount();
        int totalAlive = 0;

        for (int i = 0; i < count; i++)
        {
            BattleFighter fighter = group.GetBattleFighter(i);

            if ((fighter != null) && (fighter.Hp > 0))
            {
                totalAlive++;
            }
        }

        if (totalAlive == 0)
        {
            return null;
        }

        // Shuffles every slot, dead ones included. The walk below filters them out, so order among
        // living fighters stays random.
        int[] randomIndex = GetRandomSequence(count);

        // With m_maxNum 3 and 2 fighters alive, num becomes 2, so the result array is filled
        // exactly.
        int num = m_maxNum;
        if (num > totalAlive)
        {
            num = totalAlive;
        }

        BattleFighter[] result = new BattleFighter[num];
        int resultCount = 0;

        // 是否是 BOSS 鎖死的技能
        if (attacker.FighterData.IsBossLock)
        {
            // Sized to num and filled in step with result, so each location matches the fighter at
            // the same position.
            targetLocations = new int[num];
        }

        for (int i = 0; i < count; i++)
        {
            BattleFighter fighter = group.GetBattleFighter(randomIndex[i]);

            if ((fighter != null) && (fighter.Hp > 0))
            {
                result[resultCount] = fighter;

                // 是否是 BOSS 鎖死的技能
                if (attacker.FighterData.IsBossLock)
                {
                    targetLocations[resultCount] = fighter.LineupIndex;
                }

                resultCount++;

                // Because num is no more than the living count, the full walk always reaches num
                // and leaves no null entries.
                if (resultCount == num)
                {
                    break;
                }
            }
        }

        return result;
    }
}
