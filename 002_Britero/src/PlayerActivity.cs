using System.Collections.Generic;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家活动数据: daily supplies, sign-in, level-up and new-server awards, and the daily counts of
/// the instances. The daily counts read as 0 once NextResetTime has passed, until the next Parse.
/// </summary>
public class PlayerActivity
{
    public PlayerActivity()
    {
        NextResetTime = 0;
        signInBonusDataList = new List<ActSignInBonusData>();
        levelUpBonusDataList = new List<ActLevelUpBonusData>();
        userRegisterBonusDataList = new List<ActUserRegisterBonusData>();
        m_userRegisterBonus = new JsonData();
        m_userRegisterBonus.SetJsonType(JsonType.Array);
    }

    // Milliseconds since 1970 when the daily counts start over
    public long NextResetTime { get; private set; }

    // Sign-in
    public int signCount { get; private set; }
    public List<ActSignInBonusData> signInBonusDataList { get; private set; }

    // Supplies: next time supplies can be received, in milliseconds since 1970
    public long nextPveEnergyGetTime { get; private set; }

    // Level-up awards: the need level of the last award received, 0 for none
    public int levelUpAwardStatus { get; private set; }
    public List<ActLevelUpBonusData> levelUpBonusDataList { get; private set; }

    // New-server awards: the sign-up time in milliseconds since 1970, and the number of days
    // received
    public long registerTime { get; private set; }
    public int userRegisterAwardStatus { get; private set; }
    public List<ActUserRegisterBonusData> userRegisterBonusDataList { get; private set; }

    private JsonData m_userRegisterBonus;
    private bool m_hasSignIn;
    private int m_getSupplyValue;
    private int m_fighterExpInstanceChallengedTimes;
    private int m_missileExpInstanceChallengedTimes;
    private int m_missileExpInstanceBuyTimes;
    private int m_cashBossChallengedTimes;
    private int m_cashBossBuyTimes;

    public void Parse(JsonData data)
    {
        NextResetTime = (long)data["nextResetTime"];
        m_hasSignIn = (bool)data["hasSignIn"];
        m_getSupplyValue = (int)data["getSupplyValue"];
        m_fighterExpInstanceChallengedTimes = (int)data["fighterExpInstanceChallengedTimes"];
        m_missileExpInstanceChallengedTimes = (int)data["missileExpInstanceChallengedTimes"];
        m_missileExpInstanceBuyTimes = (int)data["missileExpInstanceBuyTimes"];
        m_cashBossChallengedTimes = (int)data["cashBossChallengedTimes"];
        m_cashBossBuyTimes = (int)data["cashBossBuyTimes"];
        nextPveEnergyGetTime = (long)data["nextPveEnergyGetTime"];

        // The first signCount days of the month are received.
        signCount = (int)data["signCount"];
        signInBonusDataList.Clear();
        JsonData signInBonus = data["signInBonus"];
        for (int i = 0; i < signInBonus.Count; i++)
        {
            ActSignInBonusData bonus = new ActSignInBonusData();
            bonus.Parse(signInBonus[i]);
            bonus.hasGet = i < signCount;
            signInBonusDataList.Add(bonus);
        }

        // Sent sorted by need level; the first one above the status is the one to receive next.
        levelUpAwardStatus = (int)data["levelUpAwardStatus"];
        levelUpBonusDataList.Clear();
        JsonData levelUpBonus = data["levelUpBonus"];
        bool firstFound = false;
        for (int i = 0; i < levelUpBonus.Count; i++)
        {
            ActLevelUpBonusData bonus = new ActLevelUpBonusData();
            bonus.Parse(levelUpBonus[i]);
            bonus.IsFirstCanGet = !firstFound && bonus.needLevel > levelUpAwardStatus;
            firstFound = firstFound || bonus.IsFirstCanGet;
            levelUpBonusDataList.Add(bonus);
        }

        // One entry a day in day order; the days before the status are received.
        registerTime = (long)data["registerTime"];
        userRegisterAwardStatus = (int)data["userRegisterAwardStatus"];
        m_userRegisterBonus = data["userRegisterBonus"];
        userRegisterBonusDataList.Clear();
        for (int i = 0; i < m_userRegisterBonus.Count; i++)
        {
            JsonData dayBonus = m_userRegisterBonus[i];
            ActUserRegisterBonusData bonus = new ActUserRegisterBonusData(this, (int)dayBonus["day"]);
            bonus.SetBasicData(dayBonus);
            bonus.IsFirstCanGet = i == userRegisterAwardStatus;
            userRegisterBonusDataList.Add(bonus);
        }
    }

    private bool IsExpired()
    {
        return Watch.Instance.TimeStamp >= NextResetTime;
    }

    public bool HasSignIn()
    {
        return !IsExpired() && m_hasSignIn;
    }

    // Supplies received today (0 to 2, one for each time window)
    public int GetSupplyValue()
    {
        return IsExpired() ? 0 : m_getSupplyValue;
    }

    public int GetFighterExpInstanceChallengedTimes()
    {
        return IsExpired() ? 0 : m_fighterExpInstanceChallengedTimes;
    }

    public int GetMissileExpInstanceChallengedTimes()
    {
        return IsExpired() ? 0 : m_missileExpInstanceChallengedTimes;
    }

    public int GetMissileExpInstanceBuyTimes()
    {
        return IsExpired() ? 0 : m_missileExpInstanceBuyTimes;
    }

    public int GetCashBossChallengedTimes()
    {
        return IsExpired() ? 0 : m_cashBossChallengedTimes;
    }

    public int GetCashBossBuyTimes()
    {
        return IsExpired() ? 0 : m_cashBossBuyTimes;
    }

    /// <summary>
    /// True when an award not yet received needs a level no higher than the given one.
    /// </summary>
    public bool CanGetLevelUpAward(int level)
    {
        for (int i = 0; i < levelUpBonusDataList.Count; i++)
        {
            int needLevel = levelUpBonusDataList[i].needLevel;
            if (needLevel > levelUpAwardStatus && needLevel <= level)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the next day's award is due; the day counts from sign-up, as the award cells
    /// compare it.
    /// </summary>
    public bool CanGetNewServerAward()
    {
        return userRegisterAwardStatus < userRegisterBonusDataList.Count
            && userRegisterBonusDataList[userRegisterAwardStatus].day <= GetUserRegisterDay();
    }

    // The day since sign-up, the sign-up day being day 1
    public int GetUserRegisterDay()
    {
        return (Watch.Instance.Now.Date - Watch.LongToDateTime(registerTime).Date).Days + 1;
    }

    // The awards entry of the given day, as the server sent it; null when there is none.
    public JsonData GetBasicBonusByDay(int day)
    {
        for (int i = 0; i < m_userRegisterBonus.Count; i++)
        {
            if ((int)m_userRegisterBonus[i]["day"] == day)
            {
                return m_userRegisterBonus[i];
            }
        }
        return null;
    }
}
