/*
 * Holds three lists of type keys read from one JSON object. Parse refills each list from the
 * fighterKeys, missileKeys and equipmentKeys arrays and keeps the same list instances.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 图鉴: the type keys of every fighter, missile and equipment the player has owned.
/// </summary>
public class PlayerGallery
{
    public PlayerGallery()
    {
        FighterKeys = new List<string>();
        MissileKeys = new List<string>();
        EquipmentKeys = new List<string>();
    }

    public List<string> FighterKeys { get; private set; }
    public List<string> MissileKeys { get; private set; }
    public List<string> EquipmentKeys { get; private set; }

    public void Parse(JsonData data)
    {
        FillKeys(FighterKeys, data["fighterKeys"]);
        FillKeys(MissileKeys, data["missileKeys"]);
        FillKeys(EquipmentKeys, data["equipmentKeys"]);
    }

    private static void FillKeys(List<string> keys, JsonData data)
    {
        // Clearing first makes each Parse a full replacement rather than an append, and because
        // the list object is kept, references callers already hold see the new keys.
        keys.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            keys.Add((string)data[i]);
        }
    }
}
