using UnityEngine;

/// <summary>
/// 戰鬥結果
/// </summary>
public class BattleResult
{
    /// <summary>
    /// 哪一方贏
    /// </summary>
    public int WinSide;

    /// <summary>
    /// 攻擊方造成的總傷害
    /// </summary>
    public int AttackSideTotalDamage;

    /// <summary>
    /// 最後停止時的回合數
    /// </summary>
    public int FinalRoundNum;

    /// <summary>
    /// 是否為剧情副本的勝利
    /// </summary>
    public bool IsCampaignVictory;

    /// <summary>
    /// 我方損失人數
    /// </summary>
    public int MyLostFighterNum;
}
