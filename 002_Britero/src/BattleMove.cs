using UnityEngine;

/// <summary>
/// 戰鬥當中的一次動作資料（攻防兩方已決定）
/// </summary>
public class BattleMove
{
    /// <summary>
    /// 攻擊角色
    /// </summary>
    public BattleFighter Attacker;

    /// <summary>
    /// 被攻擊角色
    /// </summary>
    public BattleFighter[] Defenders;

    /// <summary>
    /// 彈射物資料
    /// </summary>
    public BattleMissileData Missile;

    /// <summary>
    /// 是否 miss
    /// </summary>
    public bool[] IsEvades;

    /// <summary>
    /// 是否暴擊
    /// </summary>
    public bool[] IsCris;

    /// <summary>
    /// 是否被防住
    /// </summary>
    public bool[] IsBlocks;

    /// <summary>
    /// 傷害
    /// </summary>
    public int[] Damages;

    /// <summary>
    /// 是否為反擊
    /// </summary>
    public bool IsCountAttack;

    /// <summary>
    /// 分配陣列用
    /// </summary>
    public void AllocateArrays()
    {
        // Defenders must be set before this call; each array holds one entry per defender at the
        // same index.
        var length = Defenders.Length;
        IsEvades = new bool[length];
        IsCris = new bool[length];
        IsBlocks = new bool[length];
        Damages = new int[length];
    }
}
