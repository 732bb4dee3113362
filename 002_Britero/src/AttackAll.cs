/*
 * Takes every living fighter on the opposing side as a target, in slot order. The slots of
 * fighters that are present and have Hp above zero are collected first. Those fighters are then
 * copied into an array of exactly that size.
 */
using UnityEngine;

/// <summary>
/// 以敵方全體為目標的攻擊
/// </summary>
public class AttackAll : AttackMode
{
    public AttackAll()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        int count = group.GetFighterCount();

        int resultCount = 0;
        // This is sized for the case where every slot holds a living fighter; only the first
        // resultCount entries are used.
        int[] resultIndex = new int[count];

        for (int i = 0; i < count; i++)
        {
            BattleFighter fighter = group.GetBattleFighter(i);

            if ((fighter != null) && (fighter.Hp > 0))
            {
                resultIndex[resultCount] = i;
                resultCount++;
            }
        }

        // 是否是 BOSS 鎖死的技能
        if (attacker.FighterData.IsBossLock)
        {
            // The range is the whole 4*2 grid, empty slots included.
            targetLocations = new int[8];

            for (int i = 0; i < 8; i++)
            {
                targetLocations[i] = i;
            }
        }

        // targetLocations is filled before this check, so a boss-lock attacker still gets its
        // range when null is returned.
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
