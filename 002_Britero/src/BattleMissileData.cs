/*
 * Battle-time copy of one missile's stats. It is built either from the static MissileType table at
 * a given level or from its own ToJsonData output. Areas is the colon-separated area string split
 * into parts, and stays null when that string is "-1" or empty.
 */
using UnityEngine;
using LitJson;

public class BattleMissileData
{
	public BattleMissileData (string missileTypeId, int level)
	{
		MissileTypeId = missileTypeId;
		
		JsonData staticData = DataMgr.Instance.MissileType [MissileTypeId];
		
		Type = (int)staticData ["type"];
		
		// Power rises by growth_power tenths for each level above 1: base 50, growth 25 and level
		// 3 give 50 + 2 × 25 / 10 = 55.
		Power = (int)staticData ["base_power"] + (level - 1) * (int)staticData ["growth_power"] / 10;
		
		FireRound = (int)staticData ["fire_round"];
		
		Rating = (int)staticData ["rating"];
		
		string tmpAreaData = (string)staticData ["area"];
		
		if (tmpAreaData != "-1" && tmpAreaData.Length > 0) {
			Areas = tmpAreaData.Split (new char[]{':'});
		}
	}

	public BattleMissileData (JsonData jsonData)
	{
		MissileTypeId = (string)jsonData ["MissileTypeId"];
		
		Type = (int)jsonData ["Type"];
		
		Power = (int)jsonData ["Power"];
		
		FireRound = (int)jsonData ["FireRound"];
		
		Rating = (int)jsonData ["Rating"];
		
		string tmpAreaData = (string)jsonData ["Areas"];

		// ToJsonData writes "-1" when Areas is null, so a null Areas stays null after a save and
		// load.
		if (tmpAreaData != "-1" && tmpAreaData.Length > 0) {
			Areas = tmpAreaData.Split (new char[]{':'});
		}
	}

	public string MissileTypeId {
		get;
		set;
	}

	public int Type {
		get;
		private set;
	}

	public int Power {
		get;
		private set;
	}

	public int FireRound {
		get;
		private set;
	}

	public int Rating {
		get;
		private set;
	}

	public string[] Areas {
		get;
		private set;
	}	

	public JsonData ToJsonData ()
	{
		JsonData jsonData = new JsonData ();
		
		jsonData ["MissileTypeId"] = MissileTypeId;
		
		jsonData ["Type"] = Type;
		
		jsonData ["Power"] = Power;
		
		jsonData ["FireRound"] = FireRound;
		
		jsonData ["Rating"] = Rating;

		if (Areas != null) {
			jsonData ["Areas"] = string.Join (":", Areas);
		} else {
			jsonData ["Areas"] = "-1";
		}

		return jsonData;
	}
}
