using System.Collections.Generic;
using LitJson;

/// <summary>
/// One of the player's lineup slots: the fighter in it, its missiles and its equipment.
/// An empty id means the position is empty.
/// </summary>
public class LineupSlot
{
    public LineupSlot()
    {
        MissileIdList = new List<string>();
        EquipmentIdList = new List<string>();
    }

    public string Id { get; set; }
    public int SlotIndex { get; set; }              // 阵容位置，从0开始
    public string FighterId { get; set; }
    public string Missile1Id { get; set; }          // 机体的先天导弹
    public string Missile2Id { get; set; }
    public string Missile3Id { get; set; }
    public string CannonId { get; set; }            // 装备类型0
    public string CoatId { get; set; }              // 装备类型1
    public string ArmorId { get; set; }             // 装备类型2

    // Missile positions 0..2 in order.
    public List<string> MissileIdList { get; private set; }
    // Equipment positions 0..2 hold types 2, 1, 0 (armor, coat, cannon), as LineupInformationPan
    // shows them.
    public List<string> EquipmentIdList { get; private set; }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        SlotIndex = (int)data["slotIndex"];
        FighterId = (string)data["fighterId"];
        Missile1Id = (string)data["missile1Id"];
        Missile2Id = (string)data["missile2Id"];
        Missile3Id = (string)data["missile3Id"];
        CannonId = (string)data["cannonId"];
        CoatId = (string)data["coatId"];
        ArmorId = (string)data["armorId"];

        MissileIdList.Clear();
        MissileIdList.Add(Missile1Id);
        MissileIdList.Add(Missile2Id);
        MissileIdList.Add(Missile3Id);

        EquipmentIdList.Clear();
        EquipmentIdList.Add(ArmorId);
        EquipmentIdList.Add(CoatId);
        EquipmentIdList.Add(CannonId);
    }
}
