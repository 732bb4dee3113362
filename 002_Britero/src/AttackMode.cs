/*
 * Base class for choosing targets on a 4*2 lineup. Indices 0 to 3 form the front row, 4 to 7 the
 * back row, and index + 4 is the slot behind in the same column. Subclasses override GetTargets,
 * which returns the fighters hit and may fill targetLocations for boss-locked attackers. They rely
 * on the protected helpers here to flip sides, test rows, map between the front and back slot of a
 * column, and find the nearest living neighbour in a row.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 攻擊模式（要打誰）的基底類別
/// </summary>
public class AttackMode
{
    /// <summary>
    /// Set through SetRoundNumber. None of the subclasses shown here read it.
    /// </summary>
    protected int m_roundNumber;

    public AttackMode()
    {
    }

    public void SetRoundNumber(int roundNumber)
    {
        m_roundNumber = roundNumber;
    }

    /// <summary>
    /// 取得指定攻擊者的攻擊目標
    /// </summary>
    /// <param name="attacker">攻擊者</param>
    /// <param name="targetLocations">回傳的攻擊範圍</param>
    /// <returns>指定攻擊者的攻擊目標</returns>
    public virtual BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        // The base mode picks nothing. Subclasses return null the same way when no living enemy
        // qualifies.
        return null;
    }

    /// <summary>
    /// 取得另一方 (0->1, 1->0)
    /// </summary>
    /// <param name="side">陣營</param>
    /// <returns>另一方 (0->1, 1->0)</returns>
    protected int GetAnotherSide(int side)
    {
        int anotherSide;

        // Any side other than 0 maps to 0, so only sides 0 and 1 round-trip.
        if (side == 0)
        {
            anotherSide = 1;
        }
        else
        {
            anotherSide = 0;
        }

        return anotherSide;
    }

    /// <summary>
    /// 是否為前排
    /// </summary>
    /// <param name="lineupIndex">指定參戰角色（置放於 4*2 陣列）的編號</param>
    /// <returns>是否為前排</returns>
    protected bool IsInFrontRow(int lineupIndex)
    {
        // Assumes four slots per row. Negative indices also count as front.
        return lineupIndex < 4;
    }

    /// <summary>
    /// 是否為後排
    /// </summary>
    /// <param name="lineupIndex">指定參戰角色（置放於 4*2 陣列）的編號</param>
    /// <returns>是否為後排</returns>
    protected bool IsInBackRow(int lineupIndex)
     {
        return lineupIndex >= 4;
    }

    /// <summary>
    /// 是否為同一排
    /// </summary>
    /// <param name="index1">參戰角色 1（置放於 4*2 陣列）編號</param>
    /// <param name="index2">參戰角色 2（置放於 4*2 陣列）編號</param>
    /// <returns>是否為同一排</returns>
    protected bool IsInSameRow(int index1, int index2)
    {
        return (((index1 < 4) && (index2 < 4)) || ((index1 >= 4) && (index2 >= 4)));
    }

    /// <summary>
    /// 取得指定參戰角色（置放於 4*2 陣列）所在縱列的前排編號
    /// </summary>
    /// <param name="lineupIndex">指定參戰角色（置放於 4*2 陣列）的編號</param>
    /// <returns>同一縱列的前排編號</returns>
    protected int GetFrontRowIndexOfLine(int lineupIndex)
    {
        if (IsInFrontRow(lineupIndex) == true)
        {
            return lineupIndex;
        }

        // Maps a back slot to the slot in front of it, for example 6 to 2. There is no bounds
        // check on the input.
        return lineupIndex - 4;
    }

    /// <summary>
    /// 取得指定參戰角色（置放於 4*2 陣列）所在縱列的後排編號
    /// </summary>
    /// <param name="lineupIndex">指定參戰角色（置放於 4*2 陣列）的編號</param>
    /// <returns>同一縱列的後排編號</returns>
    protected int GetBackRowIndexOfLine(int lineupIndex)
    {
        if (IsInBackRow(lineupIndex) == true)
        {
            return lineupIndex;
        }

        // Maps a front slot to the slot behind it, for example 1 to 5, even if the group has fewer
        // fighters than that.
        return lineupIndex + 4;
    }

    /// <summary>
    /// 取得自己這排最近的活著的參戰角色
    /// </summary>
    /// <param name="group">參戰角色（置放於 4*2 陣列）</param>
    /// <param name="lineupIndex">指定參戰角色（置放於 4*2 陣列）的編號</param>
    /// <returns>與自己最近的活著的參戰角色</returns>
    protected BattleFighter GetNearestAliveFighterOfSameRow(BattleFighterGroup group, int lineupIndex)
    {
        BattleFighter fighter = null;
        // A starting value larger than any possible distance within a four-slot row, which is at
        // most 3.
        int nearest = 1000;
        int count = group.GetFighterCount();
        int rowIndexBegin = 0;
        int rowIndexEnd = 4;

        // Moves the scan window from 0 to 3 over to 4 to 7 when the given slot is in the back row.
        if (IsInBackRow(lineupIndex) == true)
        {
            rowIndexBegin += 4;
            rowIndexEnd += 4;
        }

        for (int i = rowIndexBegin; i < rowIndexEnd; i++)
        {
            // Skips slots past the group's size and the given slot itself, so only a neighbour is
            // ever returned.
            if ((i >= count) || (i == lineupIndex))
            {
                continue;
            }

            BattleFighter tmpFighter = group.GetBattleFighter(i);

            if ((tmpFighter != null) && (tmpFighter.Hp > 0))
            {
                int distance = i - lineupIndex;

                if (distance < 0)
                {
                    distance = -distance;
                }

                if (distance < nearest)
                {
                    nearest = distance;
                    fighter = tmpFighter;
                }
                else if (distance == nearest)
                {
                    // For equal distances the lower slot is kept. From slot 2, slots 1 and 3 are
                    // both one away, and slot 1 is chosen.
                    if (i < fighter.LineupIndex)
                    {
                        fighter = tmpFighter;
                    }
                }
            }
        }

        // Returns null when no other fighter in that row is alive.
        return fighter;
    }
}
