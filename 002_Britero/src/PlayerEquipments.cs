/*
 * Keeps the player's equipment list together with a map from equipment id to list index. Refresh
 * replaces the list, Update merges entries by id, Delete removes entries, and Sort reorders the
 * list. Every call that adds, removes or reorders rebuilds the map afterwards, because a stored
 * index is only valid for the order in which it was built. GetEquipmentByObjectId relies on that
 * map.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的装备们
/// </summary>
public class PlayerEquipments
{
    public PlayerEquipments()
    {
        Equipments = new List<Equipment>();
    }

    public List<Equipment> Equipments { get; private set; }

    public void RefreshEquipments(JsonData playerEquipments)
    {
        Equipments.Clear();
        for (int i = 0; i < playerEquipments.Count; i++)
        {
            Equipment equipment = new Equipment();
            equipment.Parse(playerEquipments[i]);
            Equipments.Add(equipment);
        }
        RebuildLookupMap();
    }

    /// <summary>
    /// Known ids are parsed again in place, new ids are appended.
    /// </summary>
    public void UpdateEquipments(JsonData updatedEquipments)
    {
        for (int i = 0; i < updatedEquipments.Count; i++)
        {
            JsonData equipmentData = updatedEquipments[i];
            Equipment equipment = GetEquipmentByObjectId((string)equipmentData["id"]);
            if (equipment != null)
            {
                equipment.Parse(equipmentData);
            }
            else
            {
                equipment = new Equipment();
                equipment.Parse(equipmentData);
                Equipments.Add(equipment);
                // Rebuilding right after the append lets a later entry with the same id in this
                // batch find this object.
                RebuildLookupMap();
            }
        }
    }

    // Each entry is an object holding the "id" to remove; unknown ids are skipped.
    public void DeleteEquipments(JsonData deletedEquipments)
    {
        for (int i = 0; i < deletedEquipments.Count; i++)
        {
            int index;
            if (m_lookupMap.TryGetValue((string)deletedEquipments[i]["id"], out index))
            {
                // RemoveAt shifts every later item down by one. Example: ids A, B, C at 0, 1, 2;
                // after removing A, C sits at 1, so the map is rebuilt before the next id is
                // looked up.
                Equipments.RemoveAt(index);
                RebuildLookupMap();
            }
        }
    }

    public void Sort(Comparison<Equipment> comparison)
    {
        Equipments.Sort(comparison);
        // Sorting moves items, so every stored index is stale until the rebuild.
        RebuildLookupMap();
    }

    public Equipment GetEquipmentByObjectId(string id)
    {
        int index;
        // The index is valid only if the map was rebuilt after the last change to the list.
        if (m_lookupMap.TryGetValue(id, out index)) return Equipments[index];
        return null;
    }

    // A new list, empty when nothing matches.
    public List<Equipment> GetEquipmentListByTypeKey(string typeKey)
    {
        List<Equipment> list = new List<Equipment>();
        for (int i = 0; i < Equipments.Count; i++)
        {
            if (Equipments[i].EquipmentKey == typeKey) list.Add(Equipments[i]);
        }
        return list;
    }

    private void RebuildLookupMap()
    {
        m_lookupMap.Clear();
        for (int i = 0; i < Equipments.Count; i++)
        {
            // If two items share an id, the later index overwrites the earlier one.
            m_lookupMap[Equipments[i].Id] = i;
        }
    }

    /// <summary>
    /// The field initializer runs before the constructor body, so the map exists before any method
    /// is called.
    /// </summary>
    private Dictionary<string, int> m_lookupMap = new Dictionary<string, int>();
}
