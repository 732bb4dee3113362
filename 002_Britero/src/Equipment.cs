/*
 * Holds one equipment item's per-instance state, parsed from JSON or built as a stand-alone
 * level-1 dummy, and ties it to its static row in DataMgr.Instance.EquipmentType. BufValue is
 * computed from that row's base and growth stats for the item's type, scaled by the item's level
 * and its three percentage bonuses. Both Parse and MakeDummyEquipment set StaticData before
 * computing BufValue, because the calculation reads it, and DataMgr.LoadAll must already have run.
 * The static comparers order equipment lists by combinations of worn state, quality, level and id.
 */
using LitJson;

public class Equipment
{
    /// <summary>
    /// An empty LineupSlotId is what the sort comparers read as "not worn", and Level starts at 1.
    /// </summary>
    public Equipment()
    {
        Id                  = string.Empty;
        EquipmentKey        = string.Empty;
        LineupSlotId        = string.Empty;
        Level               = 1;
        AlIncreasePercent   = 0;
        MgIncreasePercent   = 0;
        TiIncreasePercent   = 0;
    }

    /// <summary>
    /// Keeps the constructor's level 1 and zero bonuses, so BufValue equals the type's base stat.
    /// The empty LineupSlotId means the dummy counts as not worn.
    /// </summary>
    public static Equipment MakeDummyEquipment( string equipmentTypeId )
    {
        Equipment dummyEquipment    = new Equipment();
        dummyEquipment.Id           = string.Empty;
        dummyEquipment.EquipmentKey = equipmentTypeId;
        dummyEquipment.StaticData   = DataMgr.Instance.EquipmentType[equipmentTypeId];
        dummyEquipment.BufValue     = GetEquipmentBufDataInLevel( dummyEquipment, dummyEquipment.Level );
        return dummyEquipment;
    }

    public void Parse( JsonData data )
    {
        Id                  = (string)data["id"];
        EquipmentKey        = (string)data["equipmentKey"];
        LineupSlotId        = (string)data["lineupSlotId"];
        Level               = (int)data["level"];
        AlIncreasePercent   = (int)data["alIncreasePercent"];
        MgIncreasePercent   = (int)data["mgIncreasePercent"];
        TiIncreasePercent   = (int)data["tiIncreasePercent"];

        // Must follow the assignments above: BufValue depends on StaticData as well as on Level
        // and the three percentages.
        StaticData  = DataMgr.Instance.EquipmentType[EquipmentKey];
        BufValue    = GetEquipmentBufDataInLevel( this, Level );
    }

    public string GetName()
    {
        // The text key is "name_" plus the static row's id.
        string nameKey = "name_" + ((string)StaticData["id"]);
        return TextData.Instance[nameKey];
    }

    public string GetDescription()
    {
        string descKey = "desc_" + ((string)StaticData["id"]);
        return TextData.Instance[descKey];
    }

    /*
     *  @type ref to EquipmentType
     */
    public void GetAttrByType( int type, out int growthValue, out int baseValue )
    {
        // The type number comes from the static row's "type" field. Each handled case reads the
        // matching growth_ and base_ pair.
        switch ( (EquipmentType)type )
        {
            case EquipmentType.CANNON:
            {
                growthValue = (int)StaticData["growth_attack"];
                baseValue = (int)StaticData["base_attack"];
                break;
            }

            case EquipmentType.COAT:
            {
                growthValue = (int)StaticData["growth_defence"];
                baseValue = (int)StaticData["base_defence"];
                break;
            }

            case EquipmentType.ARMOUR:
            {
                growthValue = (int)StaticData["growth_hp"];
                baseValue = (int)StaticData["base_hp"];
                break;
            }

            default:
            {
                // Unhandled types give zero base and growth, so their BufValue comes out as 0.
                growthValue = 0;
                baseValue = 0;
                break;
            }
        }
    }

    public static int GetEquipmentBufBaseValueInLevel( Equipment equipment, int level )
    {
        int growth = 0;
        int baseValue = 0;
        equipment.GetAttrByType( (int)equipment.StaticData["type"], out growth, out baseValue );
        // Growth is stored in tenths per level, with integer division. For example, base 100,
        // growth 25 and level 5 give 100 + 4 * 25 / 10 = 110.
        int bufBaseValue = baseValue + ((level - 1) * growth / 10);
        return bufBaseValue;
    }

    public static int GetEquipmentBufDataInLevel( Equipment equipment, int level )
    {
        int bufBaseValue = GetEquipmentBufBaseValueInLevel( equipment, level );
        // Each bonus is applied in turn and each step truncates. Continuing from 110 with Al 10,
        // Mg 0 and Ti 5: 110 * 110 / 100 = 121, then 121, then 121 * 105 / 100 = 127.
        int bufValue = bufBaseValue * (100 + equipment.AlIncreasePercent) / 100;
        bufValue = bufValue * (100 + equipment.MgIncreasePercent) / 100;
        bufValue = bufValue * (100 + equipment.TiIncreasePercent) / 100;
        return bufValue;
    }

    /// <summary>
    /// Swaps the arguments, which reverses the order produced by SortByDefaultUpFunc.
    /// </summary>
    public static int SortByDefaultDownFunc( Equipment a, Equipment b )
    {
        return Equipment.SortByDefaultUpFunc(b, a);
    }

    /// <summary>
    /// Builds a key from worn state (100000), quality times 1000, and level, and returns 1 when a's
    /// key is smaller, so larger keys sort first. A worn quality 3 level 5 item scores 103005 and
    /// sorts ahead of an unworn quality 5 level 20 item at 5020. Quality stays ahead of level only
    /// while Level is below 1000. Equal keys fall back to comparing ids, with the larger id first.
    /// </summary>
    public static int SortByDefaultUpFunc( Equipment a, Equipment b )
    {
        // 是否佩戴
        int alv = a.LineupSlotId == string.Empty ? 0 : 100000;
        int blv = b.LineupSlotId == string.Empty ? 0 : 100000;
        // 品质等级
        // 其余等级
        alv += ((int)a.StaticData["quality"] * 1000 + a.Level);
        blv += ((int)b.StaticData["quality"] * 1000 + b.Level);

        if (alv < blv) {
            return 1;
        } else if (alv > blv) {
            return -1;
        } else {
            return -1 * ((string)a.StaticData["id"]).CompareTo( (string)b.StaticData["id"] );
        }
    }

    /// <summary>
    /// 按照品阶——品级——ID的顺序来排序
    /// </summary>
    public static int SortByRatingFunc( Equipment a, Equipment b )
    {
        // Quality is weighted by 10000 and level by 10, leaving the units digit for the worn flag
        // added below. Quality leads while Level stays below 1000.
        int alv = ((int)a.StaticData["quality"] * 10000 + a.Level * 10);
        int blv = ((int)b.StaticData["quality"] * 10000 + b.Level * 10);

        // Being worn adds 1, so it only breaks ties between items of equal quality and level.
        alv += (a.LineupSlotId == string.Empty ? 0 : 1);
        blv += (b.LineupSlotId == string.Empty ? 0 : 1);

        if (alv < blv) {
            return 1; 
        } else if (alv > blv) {
            return -1; 
        } else {
            return -1 * ((string)a.StaticData["id"]).CompareTo( (string)b.StaticData["id"] );
        }
    }

    /// <summary>
    /// 按照等级——品阶——ID的顺序来排序
    /// </summary>
    public static int SortByLevelFunc( Equipment a, Equipment b )
    {
        // The weights are reversed from SortByRatingFunc: level by 10000 and quality by 10. Level
        // leads while quality stays below 1000, and the worn flag again only breaks ties.
        int alv = ((int)a.StaticData["quality"] * 10 + a.Level * 10000);
        int blv = ((int)b.StaticData["quality"] * 10 + b.Level * 10000);

        alv += (a.LineupSlotId == string.Empty ? 0 : 1);
        blv += (b.LineupSlotId == string.Empty ? 0 : 1);

        if (alv < blv) {
            return 1; 
        } else if (alv > blv) {
            return -1; 
        } else {
            return -1 * ((string)a.StaticData["id"]).CompareTo( (string)b.StaticData["id"] );
        }
    }

    /// <summary>
    /// 按照品阶——品级——ID的顺序来排序
    /// </summary>
    public static int SortByQualityLevelFunc( Equipment a, Equipment b )
    {
        // Same quality and level weights as SortByRatingFunc but without the worn term, so items
        // differing only in worn state are ordered by id alone.
        int alv = ((int)a.StaticData["quality"] * 10000 + a.Level * 10);
        int blv = ((int)b.StaticData["quality"] * 10000 + b.Level * 10);

        if (alv < blv) {
            return 1; 
        } else if (alv > blv) {
            return -1; 
        } else {
            return -1 * ((string)a.StaticData["id"]).CompareTo( (string)b.StaticData["id"] );
        }
    }

    public string Id { get; set; }
    public string EquipmentKey { get; set; }
    public string LineupSlotId { get; set; }
    public int Level { get; set; }
    public int AlIncreasePercent { get; set; }
    public int MgIncreasePercent { get; set; }
    public int TiIncreasePercent { get; set; }
    /// <summary>
    /// Only Parse and MakeDummyEquipment set this. Changing Level or a percentage afterwards does
    /// not recompute it.
    /// </summary>
    public int BufValue { get; private set; }
    public JsonData StaticData { get; set; }
}
