/*
 * Holds the player's progress on one level as parsed from JSON: its level key, daily attack and
 * purchase counters, earned stars and last update time. The constructor sets empty ids and zero
 * counters, and Parse overwrites every field.
 */
using UnityEngine;

public class LevelData
{
	public LevelData()
	{
		Id = string.Empty;
        LevelKey = string.Empty;
        
        DailyAttackCount = 0;
        DailyBuyCount = 0;
        StarCount = 0;
        
		UpdatedAt = 0;
	}
	
    public string Id { get; set; }							// 玩家机体的ID，玩家机体的主键
	public string LevelKey { get; set; }					// 级别的种类ID，在数据库中的外键ID
	
	public int DailyAttackCount { get; set; }				// 每日攻击次数
	public int DailyBuyCount { get; set; }					// 每日购买次数
	public int StarCount { get; set; }						// 通关后得到的星级个数
	
	public long UpdatedAt { get; set; }						// 级别数据最后更新时间
	
	public void Parse(LitJson.JsonData data)
	{
		Id = (string)data["id"];
		LevelKey = (string)data["levelKey"];
		
        DailyAttackCount = (int)data["dailyAttackCount"];
        DailyBuyCount = (int)data["dailyBuyCount"];
        StarCount = (int)data["starCount"];
        
		UpdatedAt = (long)data["updatedAt"];
	}
}
