using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的战机们, plus the fighter-rating costs that fusing a fighter gives back.
/// </summary>
public class PlayerFighters
{
    public PlayerFighters()
    {
        Fighters = new List<Fighter>();
    }

    public List<Fighter> Fighters { get; private set; }

    public void RefreshFighters(JsonData playerFighters)
    {
        Fighters.Clear();
        for (int i = 0; i < playerFighters.Count; i++)
        {
            Fighter fighter = new Fighter();
            fighter.Parse(playerFighters[i]);
            Fighters.Add(fighter);
        }
        RebuildLookupMap();
    }

    /// <summary>
    /// Known ids are parsed again in place, new ids are appended.
    /// </summary>
    public void UpdateFighters(JsonData updatedFighters)
    {
        for (int i = 0; i < updatedFighters.Count; i++)
        {
            JsonData fighterData = updatedFighters[i];
            Fighter fighter = GetFighterByObjId((string)fighterData["id"]);
            if (fighter != null)
            {
                fighter.Parse(fighterData);
            }
            else
            {
                fighter = new Fighter();
                fighter.Parse(fighterData);
                Fighters.Add(fighter);
                RebuildLookupMap();
            }
        }
    }

    // Each entry is an object holding the "id" to remove; unknown ids are skipped.
    public void DeleteFighters(JsonData deletedFighters)
    {
        for (int i = 0; i < deletedFighters.Count; i++)
        {
            int index;
            if (m_lookupMap.TryGetValue((string)deletedFighters[i]["id"], out index))
            {
                Fighters.RemoveAt(index);
                RebuildLookupMap();
            }
        }
    }

    public void Sort(Comparison<Fighter> comparison)
    {
        Fighters.Sort(comparison);
        RebuildLookupMap();
    }

    public Fighter GetFighterByObjId(string id)
    {
        int index;
        if (id != null && m_lookupMap.TryGetValue(id, out index)) return Fighters[index];
        return null;
    }

    // The first fighter of the type in list order, or null.
    public Fighter GetFighterByTypeKey(string typeKey)
    {
        for (int i = 0; i < Fighters.Count; i++)
        {
            if (Fighters[i].FighterKey == typeKey) return Fighters[i];
        }
        return null;
    }

    public Fighter FindFighterByTypeId(string typeId)
    {
        return GetFighterByTypeKey(typeId);
    }

    // Materials that make one fighter of this rating (fighter_rating_data.material_mul).
    public static int GetMaterialCollectNeedByRating(int rating)
    {
        return (int)DataMgr.Instance.FighterRatingData[rating.ToString()]["material_mul"];
    }

    // Materials spent on the first advanceTime advances.
    public static int GetAdvanceUsedMaterialCountByRating(int rating, int advanceTime)
    {
        return SumAdvanceNeeds(rating, "_meterials_advance_need", advanceTime);
    }

    // Cash spent on the first advanceTime advances.
    public static int GetAdvanceUsedCashByRating(int rating, int advanceTime)
    {
        return SumAdvanceNeeds(rating, "_money_advance_need", advanceTime);
    }

    private static int SumAdvanceNeeds(int rating, string column, int advanceTime)
    {
        JsonData needs = DataMgr.Instance.FighterRatingData[rating.ToString()][column];
        int sum = 0;
        for (int i = 0; i < advanceTime && i < needs.Count; i++)
        {
            sum += (int)needs[i];
        }
        return sum;
    }

    private void RebuildLookupMap()
    {
        m_lookupMap.Clear();
        for (int i = 0; i < Fighters.Count; i++)
        {
            m_lookupMap[Fighters[i].Id] = i;
        }
    }

    private Dictionary<string, int> m_lookupMap = new Dictionary<string, int>();
}
