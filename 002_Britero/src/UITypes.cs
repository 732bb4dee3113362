/*
 * Shared parameterless delegates and enums for game operations, campaign victory rules, equipment,
 * items, language, server error codes and activity types.
 */
using UnityEngine;

public delegate void ActionDelegate();
public delegate void BattlePlayEndDelegate();

/// <summary>
/// The values are implicit from 0, so `Op_Gallery` is 5.
/// </summary>
public enum GameOpType
{
	Op_Fighter_Refit = 0,
	Op_Fighter_Fuse,
	Op_Fighter_Refit_Advance_Fuse,
	Op_Material_Combine,
	Op_ShowDetail_Only,
	Op_Gallery
}

/// <summary>
/// Numbering starts at 1, so 0 is not a named condition, and `KillNEnemy` is 9.
/// </summary>
public enum CampaignVictoryCondition
{
    KillAllEnemy = 1,               // 全灭
    KillAllEnemyWithRoundLimit,     // 指定回合内全灭
    killAllEnemyWithHpLimit,        // 战队血量不低于N% HP
    MyLostFighterNumLimit,          // 战斗损失弟兄小于N人（包括撤退）
    KillCentainEnemy,               // 消灭评定为BOSS级的目标
    KillCentainEnemyWithRoundLimit, // 指定回合内消灭评定为BOSS级的目标
    HoldNRound,                     // 在指定N个回合内撑住
    EnemyHpBelowLimit,              // 将目标战队血量减至N%以下
    KillNEnemy,                     // 击破至少N个目标
}

public enum EquipmentType
{
    CANNON = 0,
    COAT,
    ARMOUR,
};

public enum ItemType
{
    TypeDefault = 0,
    TypeFighterExpItem = 1,// 船员经验升级道具
    TypeChooseBag = 2,	// 可挑选的宝箱
    TypeRandomBag = 3,		// 随机宝箱
    TypeFeastItem = 4,// 宴会道具
    TypeGiftBag = 5,    // 礼包
}

public enum Language
{
    zhHans = 0,
}

/// <summary>
/// Every member has an explicit code, so reordering members changes no values; casting an int such
/// as 2006 gives `ErrorNoEnoughCoins`, and an unlisted code gives an unnamed value.
/// </summary>
public enum HttpError
{
    ErrorDuplicateNickname = 2001,  // 昵称重复
    ErrorInvalidNickname = 5002,    // 昵称不合法
    ErrorNoEnoughCoins = 2006,      //没有足够的金币
    ErrorNoEnoughCash = 2010,       //没有足够的舰币
    ErrorEnhanceToMaxLevel = 2018,		// 强化器材到最高等级
    ErrorNotMeetLevelCondition = 2026,	// 进阶条件未达成
    ErrorNotMeetBuyCondition = 2027,// 解锁弟兄条件不满足
    ErrorNoEnoughPveEnergy = 2032,	// 没有足够的体力
    ErrorNoEnoughPvpEnergy = 2039,  // 没有足够的日常竞技次数
    ErrorNoFighters = 2042,         // 没有战舰，但是想领取战斗奖励
    ErrorDefenderLocked = 2043,    // 守擂者已离线
    ErrorNoEnoughPvpScore = 2047,   // 积分购买时，用于购买的积分不足
    ErrorPvpDailyCountNotZero = 2050,// 当日日常竞技次数不为零，不可刷新天梯
    ErrorInstanceNotOpen = 2095,    //副本未开放
}

/// <summary>
/// The values are explicit from 0 to 5, so each type keeps its number if the members are moved.
/// </summary>
public enum GameActivityType
{
    GetSupplies = 0,        // 每日补给
    EverdaySign = 1,        // 每日签到
    LevelUpAward = 2,       // 等级礼包
    NewServerAward = 3,     // 开服豪礼
    DailyMission = 4,       // 每日任务
    TimeLimitFighter = 5,   // 限时战舰
}
