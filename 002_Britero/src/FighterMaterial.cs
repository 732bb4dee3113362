/*
 * Describes a stack of fighter material of one type and ties it to a fighter. Parse and
 * MakeDummyFighterMaterial load the material's type row, then build DummyFighter from its
 * id_fighter, so a fighter exists for sorting and naming even when the player owns none. In every
 * sort, OwnedFighter takes precedence over DummyFighter when it is set, and the comparers delegate
 * to Fighter's comparers.
 */
using UnityEngine;
using LitJson;

public class FighterMaterial
{
	public bool IsNeedRemove;
	
	public FighterMaterial()
	{
		CanCombine = true;
		IsNeedRemove = false;
	}
	
	public string Id { get; set; }							// 玩家战机材料的ID
	public string FighterMaterialKey { get; set; }			// 战机的种类ID，在数据库中的外键ID
	public int Count { get; set; }							// 材料的数量
	public JsonData StaticData { get; set; }				// 材料对应的静态数据
	public Fighter DummyFighter { get; set; }				// 材料对应的虚拟机体（未拥有的材料适用）

	public Fighter OwnedFighter { get; set; }				// 材料对应的玩家机体
	public bool CanCombine { get; set; }					// 是否能合成机体
	public int CombineNeedCount { get; set; }				// 合成机体的数量
	
    public void Parse(JsonData data) {
        Id = (string)data["id"];
        FighterMaterialKey = (string)data["fighterMaterialKey"];
        Count = (int)data["count"];
        
        StaticData = DataMgr.Instance.FighterMaterialType[FighterMaterialKey];
		
		if (StaticData == null)
		{
			GameUtils.LogError("Error! Can not get fighter material type data for id:" + FighterMaterialKey);
		}
		
		CreateDummyFighter();
    }
	
	/// <summary>
	/// Id is set empty and Count stays 0, so this describes a material the player may not hold.
	/// </summary>
	public static FighterMaterial MakeDummyFighterMaterial(string fighterMaterialTypeId) {
		FighterMaterial fighterMaterial = new FighterMaterial();
		fighterMaterial.Id = string.Empty;
		fighterMaterial.FighterMaterialKey = fighterMaterialTypeId;
		fighterMaterial.StaticData = DataMgr.Instance.FighterMaterialType[fighterMaterialTypeId];
		fighterMaterial.CreateDummyFighter();
		return fighterMaterial;
	}
	
	public void CreateDummyFighter()
	{
		if (StaticData == null)
		{
			GameUtils.LogError("Error! Fighter material static data is null");
			return;
		}
		
		string id = (string)StaticData["id_fighter"];
		DummyFighter = new Fighter();
		DummyFighter.InitForTypeID(id);
	}
	
    /// <summary>
    /// The score is Count / CombineNeedCount when CanCombine, plus 200 if the owned fighter is in
    /// the lineup, or else 100 if it is on a wing; e.g. 30 of 60 with a lineup fighter scores
    /// 200.5. Higher scores first, and ties go to Fighter.SortFunc on the owned or dummy fighter.
    /// </summary>
    public static int SortByProcessFunc(FighterMaterial a, FighterMaterial b)
    {
        float aBonus = 0.0f;
        float bBonus = 0.0f;
		
		if (a.CanCombine)
		{
			aBonus = (float)a.Count / (float)a.CombineNeedCount;
		}
		
		if (b.CanCombine)
		{
			bBonus = (float)b.Count / (float)b.CombineNeedCount;
		}
		
		if (a.OwnedFighter != null) 
		{
			if (a.OwnedFighter.IsLineuped()) 
			{
				aBonus += 200.0f;
			} else if (a.OwnedFighter.IsWing()) 
			{
				aBonus += 100.0f;
			}
		}
		
		if (b.OwnedFighter != null) 
		{
			if (b.OwnedFighter.IsLineuped()) 
			{
				bBonus += 200.0f;
			} else if (b.OwnedFighter.IsWing()) 
			{
				bBonus += 100.0f;
			}
		}

        if (aBonus < bBonus)
        {
            return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }               
		
		Fighter fighterA = (a.OwnedFighter == null) ? a.DummyFighter : a.OwnedFighter;
		Fighter fighterB = (b.OwnedFighter == null) ? b.DummyFighter : b.OwnedFighter;
		
		return Fighter.SortFunc(fighterA, fighterB);
    }
	
	public static int SortByRatingDescFunc(FighterMaterial a, FighterMaterial b)
    {
        return SortByRatingFunc(b, a);
    }

    public static int SortByRatingFunc(FighterMaterial a, FighterMaterial b)
    {
		Fighter fighterA = (a.OwnedFighter == null) ? a.DummyFighter : a.OwnedFighter;
		Fighter fighterB = (b.OwnedFighter == null) ? b.DummyFighter : b.OwnedFighter;
		
		return Fighter.SortByRatingFunc(fighterA, fighterB);
    }
	
	public static int SortByLevelFunc(FighterMaterial a, FighterMaterial b)
    {
		Fighter fighterA = (a.OwnedFighter == null) ? a.DummyFighter : a.OwnedFighter;
		Fighter fighterB = (b.OwnedFighter == null) ? b.DummyFighter : b.OwnedFighter;
		
		return Fighter.SortByLevelFunc(fighterA, fighterB);
    }
	
	/// <summary>
	/// Looks up the player's fighter of DummyFighter's type, so CreateDummyFighter must have run
	/// first.
	/// </summary>
	public Fighter GetOwnedFighter(PlayerData playerData)
	{
		return playerData.mPlayerFighters.FindFighterByTypeId((string)DummyFighter.StaticData["id"]);
	}
}
