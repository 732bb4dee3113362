using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的战机材料们. The server sends no deleted list: a material whose count reaches 0 is removed.
/// </summary>
public class PlayerFighterMaterials
{
    public PlayerFighterMaterials()
    {
        Materials = new List<FighterMaterial>();
    }

    public List<FighterMaterial> Materials { get; private set; }

    public void RefreshMaterials(JsonData playerFighterMaterials)
    {
        Materials.Clear();
        for (int i = 0; i < playerFighterMaterials.Count; i++)
        {
            FighterMaterial material = new FighterMaterial();
            material.Parse(playerFighterMaterials[i]);
            Materials.Add(material);
        }
        RemoveEmptyAndRebuildLookupMap();
    }

    /// <summary>
    /// Known ids are parsed again in place, new ids are appended.
    /// </summary>
    public void UpdateMaterials(JsonData updatedFighterMaterials)
    {
        for (int i = 0; i < updatedFighterMaterials.Count; i++)
        {
            JsonData materialData = updatedFighterMaterials[i];
            FighterMaterial material = GetMaterialByObjId((string)materialData["id"]);
            if (material != null)
            {
                material.Parse(materialData);
            }
            else
            {
                material = new FighterMaterial();
                material.Parse(materialData);
                Materials.Add(material);
                RebuildLookupMap();
            }
        }
        RemoveEmptyAndRebuildLookupMap();
    }

    public void Sort(Comparison<FighterMaterial> comparison)
    {
        Materials.Sort(comparison);
        RebuildLookupMap();
    }

    public FighterMaterial GetMaterialByObjId(string id)
    {
        int index;
        if (m_lookupMap.TryGetValue(id, out index)) return Materials[index];
        return null;
    }

    /// <summary>
    /// Links each material to the owned fighter of its type and sets what it needs to combine;
    /// each fighter gets the count of its own type's material (0 when there is none).
    /// </summary>
    public void RefreshMaterialAndFighterLinkData(PlayerData playerData)
    {
        Dictionary<string, int> countByFighterType = new Dictionary<string, int>();
        for (int i = 0; i < Materials.Count; i++)
        {
            FighterMaterial material = Materials[i];
            material.OwnedFighter = material.GetOwnedFighter(playerData);
            material.CombineNeedCount = PlayerFighters.GetMaterialCollectNeedByRating((int)material.DummyFighter.StaticData["rating"]);
            countByFighterType[material.DummyFighter.FighterKey] = material.Count;
        }

        List<Fighter> fighters = playerData.mPlayerFighters.Fighters;
        for (int i = 0; i < fighters.Count; i++)
        {
            int count;
            countByFighterType.TryGetValue(fighters[i].FighterKey, out count);
            fighters[i].MaterialCount = count;
        }
    }

    private void RemoveEmptyAndRebuildLookupMap()
    {
        Materials.RemoveAll(m => m.Count <= 0);
        RebuildLookupMap();
    }

    private void RebuildLookupMap()
    {
        m_lookupMap.Clear();
        for (int i = 0; i < Materials.Count; i++)
        {
            m_lookupMap[Materials[i].Id] = i;
        }
    }

    private Dictionary<string, int> m_lookupMap = new Dictionary<string, int>();
}
