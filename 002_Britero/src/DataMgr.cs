/*
 * Loads the game's JSON data sheets into one shared DataMgr and reshapes them for lookup.
 * LoadDataTable reads one sheet and can turn its row array into an object keyed by a field.
 * LoadAll calls it for every sheet, adds underscore-prefixed derived fields, cross-links
 * partnerships and abilities into fighter, missile and equipment rows, and builds grouped tables
 * such as levels per chapter and levels per dropped item. The table properties stay null until
 * LoadAll has run on Instance. Its steps depend on order: partnership and ability sheets are
 * processed before the fighter rows that reference them. The getter methods then index the
 * finished tables by level, position or id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Britero.Core;

/*
 * Json data sheet loading and pre-process manager.
 */
public class DataMgr
{
    /// <summary>
    /// Members take the implicit values 0 through 29 in declaration order, so EffectTypeCount is
    /// 30, one past the last real effect, and can serve as a count. The aliases below reuse
    /// existing numbers instead of adding new ones, so inserting a member before EffectTypeCount
    /// shifts every later value and the aliases with it.
    /// </summary>
    public enum AbilityEffectType
    {
        HpValueAdd,
        GunAttackValueAdd,
        DefenceValueAdd,
        MissileAttackValueAdd,
        HitRateAdd,
        EvadeRateAdd,
        CriRateAdd,
        AntiCriRateAdd,
        BlockRateAdd,
        AntiBlockRateAdd,
        DamageValueSub,
        DamageValueAdd,
        GunDamageSub,
        MissileDamageSub,
        AttackChinaDamageAdd,
        AttackUSADamageAdd,
        AttackRussiaDamageAdd,
        AttackUNDamageAdd,
        ChinaDamageSub,
        USADamageSub,
        RussiaDamageSub,
        UNDamageSub,
        AllDamageSub,
        EvadeAfterTakenMissileAttack,
        FirstMissileAttackDamageAdd,
        FirstSecondDamageSub,
        CriAttackDamageMultipleAdd,
        OurSideSameSeriesFightersDamageAdd,
        AttackBurningFighterDamageAdd,
        CounterAttackDamageAdd,
        EffectTypeCount,

        // Other names of the effects above (BattleFighterData, EnumEffectType); Energy is the
        // missile attack
        HP = HpValueAdd,
        Attack = GunAttackValueAdd,
        Defence = DefenceValueAdd,
        Energy = MissileAttackValueAdd,
        NUM = EffectTypeCount,
    }

    /// <summary>
    /// Every member has an explicit value from 0 to 16, so reordering or inserting members does not
    /// renumber the existing ones.
    /// </summary>
    public enum LevelUnlockType
    {
        Refit			= 0,
        BloodWar		= 1,
        LootFragment	= 2,
        WorldBoss		= 3,
        Arena			= 4,
        Research		= 5,
        Reforge			= 6,
        WingPosition	= 7,
        LootOil         = 8,
        SkipCampaign    = 9,
        SkipBloodWar    = 10,
        SpeedXFour      = 11,
        Tip1            = 12,
        DailyTask       = 13,
        CashBoss        = 14,
        FighterExpInstance  = 15,
        MissileExpInstance  = 16,
    }

    /// <summary>
    /// Values are explicit, from 0 to 6, so a member's number does not depend on its position in
    /// the list.
    /// </summary>
    public enum VipUnlockType
    {
        AutoEnhance     = 0,
        SkipArena       = 1,
        SkipLootOil     = 2,
        SkipLootFragment= 3,
        SkipCampaign    = 4,
        SkipBloodWar    = 5,
        SpeedXFour      = 6,
    }

    public LitJson.JsonData TypeData            { get; set; }
    public LitJson.JsonData PlayerNames         { get; set; }
    public LitJson.JsonData PlayerLevelExps     { get; set; }
    public LitJson.JsonData PlayerLevelFighters { get; set; }

    public LitJson.JsonData FighterRatingData       { get; set; }
    public LitJson.JsonData FighterLevelExpMulData  { get; set; }
    public LitJson.JsonData FighterType             { get; set; }

    public const int kAttack    = 0;
    public const int kDefence   = 1;
    public const int kHp        = 2;
    public const int kEnergy    = 3;

    /*
     * Material Type
     */
    public LitJson.JsonData FighterMaterialType     { get; set; }

    public LitJson.JsonData ItemType                { get; set; }

    public LitJson.JsonData MissileType             { get; set; }
    public LitJson.JsonData MissileLevelExpData     { get; set; }

    public LitJson.JsonData EquipmentType           { get; set; }
    public LitJson.JsonData EquipmentRatingData     { get; set; }
    public LitJson.JsonData EquipmentEnhanceMoneyMulData { get; set; }

    /*
     * Wing position
     */
    public LitJson.JsonData WingPositionData        { get; set; }

    //research center
    public LitJson.JsonData ResearchType            { get; set; }
    public LitJson.JsonData ResearchLevelExpData    { get; set; }

    public LitJson.JsonData PartnershipData         { get; set; }

    /*
     * Ability type json data.
     */
    public LitJson.JsonData FighterAbilityType      { get; set; }

    public LitJson.JsonData GameServerConfig        { get; set; }

    /*
     *  Battle related config data.
     */
    public LitJson.JsonData GameBattleConfig        { get; set; }

    /*
     * Shop for fighter.
     */
    public LitJson.JsonData StoreFighterData        { get; set; }

    public LitJson.JsonData VipData                 { get; set; }

    public LitJson.JsonData RechargeData            { get; set; }

    public LitJson.JsonData FirstRechargePrizeData  { get; set; }

    /*
     * Campaign related
     */
    public LitJson.JsonData ChapterData             { get; set; }
    /// <summary>
    /// The level sheet keyed by each row's id, for direct lookup of a single level.
    /// </summary>
    public LitJson.JsonData LevelDataById           { get; set; }
    /// <summary>
    /// Built in LoadAll as an object from chapter id to an array of that chapter's level rows, in
    /// the order they appear in the sheet.
    /// </summary>
    public LitJson.JsonData LevelData               { get; set; }
    /// <summary>
    /// Maps a drop id to a list of "chapterId,levelId" strings, one entry for each level that lists
    /// the drop. LoadAll fills it.
    /// </summary>
    public Dictionary<string, List<string>> LevelDropMap;
    public LitJson.JsonData NpcData                 { get; set; }

    public LitJson.JsonData FragmentType            { get; set; }
    
    /// <summary>
    /// Built in LoadAll as an object from the achievement type number, written as a string such as
    /// "4", to an array of rows of that type.
    /// </summary>
    public LitJson.JsonData AchievementType         { get; set; }

    public LitJson.JsonData TutorialData            { get; set; }

    /// <summary>
    /// Keyed by the unlock type number as a string. When two rows share a type, the later row
    /// replaces the earlier one.
    /// </summary>
    public LitJson.JsonData LevelUnlockData         { get; set; }
    /// <summary>
    /// Holds only rows whose hint is non-zero, keyed by their level as a string. The last such row
    /// wins for each level.
    /// </summary>
    public LitJson.JsonData LevelUnlockHintData     { get; set; }

    public LitJson.JsonData VipUnlockData           { get; set; }

    public LitJson.JsonData ClientMapData           { get; set; }
    /// <summary>
    /// Keyed by each row's "type" field rather than "id". That field must hold a JSON string,
    /// because LoadDataTable casts the key to string.
    /// </summary>
    public LitJson.JsonData FighterProgressData     { get; private set; }

    public LitJson.JsonData DailyTaskType           { get; private set; }
    public LitJson.JsonData DailyTaskAward          { get; private set; }

    public LitJson.JsonData CashBossLevel           { get; private set; }
    public LitJson.JsonData CashBossBonus           { get; private set; }

    /// <summary>
    /// Created on first access and shared afterwards. Construction loads nothing, so LoadAll must
    /// be called before any table property or getter is used.
    /// </summary>
    public static DataMgr Instance
    {
        get
        {
            if ( s_instance == null )
            {
                s_instance = new DataMgr();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Reads the file through Utils.LoadJsonFile and descends into root, then into the member named
    /// exactly like the file. With useIdKey set and an array table, it rebuilds the rows as an
    /// object keyed by each row's keyName field; a later row with a repeated key replaces the
    /// earlier one. The keyed object keeps row order, which is why LoadAll can still walk keyed
    /// tables by integer index. A non-array table is returned unchanged even when useIdKey is true.
    /// </summary>
    public static LitJson.JsonData LoadDataTable( string jsonFileName, bool useIdKey = false, string keyName = "id" )
    {
        LitJson.JsonData table = Utils.LoadJsonFile( jsonFileName );
        table = table["root"][jsonFileName];
        if (useIdKey)
        {
            if ( table.IsArray )
            {
                LitJson.JsonData nt = new LitJson.JsonData();
                for ( int i = table.Count, j = 0; j < i; j++ )
                {
                    JsonData row = table[j];
                    // The key field must be a JSON string for this cast to succeed.
                    string id = (string)row[keyName];
                    nt[id] = row;
                }

                return nt;
            }
        }

        return table;
    }

    /*
     *  Generally indexedTable is something like:
     *      & indexedTable = 
     *      & {
     *      &     { id: "A", ... },
     *      &     { id: "B", ... }, 
     *      &     { id: "C", ... },
     *      &          ......
     *      & }
     * The generated lookup table would be like:
     *      & lookupTable =
     *      & {
     *      &     A: 1,
     *      &     B: 2,
     *      &     C: 3,
     *      &     ...
     *      & }
     * which is used when expected to get item by using item's id as key which is reflected to
     * the one-based index in indexedTable.
     * 
     * Use this function to build index lookup table.
     * @indexedIdDataTable  original data table which has 'id' attributes to build up index-lookup table.
     * @key                 elements' key name in data table.
     * 
     * @return  index lookup data table
     */
    public static LitJson.JsonData MakeLookupTable( LitJson.JsonData indexedIdDataTable, string key = "id" )
    {
        // Each row maps to its one-based position. When a key repeats, the position of its last
        // occurrence is kept, because the later assignment overwrites the earlier one.
        LitJson.JsonData lookupTable = new LitJson.JsonData();
        for (int idx = 0; idx < indexedIdDataTable.Count; idx++)
        {
            LitJson.JsonData row = indexedIdDataTable[idx];
            lookupTable[(string)row[key]] = (idx + 1);
        }

        return lookupTable;
    }

    /// <summary>
    /// Builds a minimal fighter type holding only a rating of 2 and the given key as id. No other
    /// fields of a loaded fighter_type row are present.
    /// </summary>
    public static LitJson.JsonData CreateStubFighterTypeForNPC( string fighterKey )
    {
        LitJson.JsonData newFighter = new LitJson.JsonData();
        newFighter["rating"] = 2;
        newFighter["id"] = fighterKey;
        return newFighter;
    }

    public void LoadAll()
    {
        // type_data is used as a single object: only its first row is kept.
        TypeData            = LoadDataTable("type_data", false, "id")[0];
        PlayerNames         = LoadDataTable( "player_names", false, "id" );
        PlayerLevelExps     = LoadDataTable( "player_level_exp", false, "id" );
        PlayerLevelFighters = LoadDataTable( "player_level_fighters", false, "id" );

        FighterRatingData = LoadDataTable( "fighter_rating_data", true, "id" );
        // Converts each advance-need field with GameUtils.GetArrayJsonData into an
        // underscore-prefixed copy, then sets the raw field to null. After loading, only the
        // underscore names carry these values.
        for ( int i = 0; i < FighterRatingData.Count; i++ )
        {
            JsonData data = FighterRatingData[i];
            data["_meterials_advance_need"] = GameUtils.GetArrayJsonData<int>( data["meterials_advance_need"] );
            data["meterials_advance_need"] = null;
            data["_money_advance_need"] = GameUtils.GetArrayJsonData<int>( data["money_advance_need"] );
            data["money_advance_need"] = null;
            data["_level_advance_need"] = GameUtils.GetArrayJsonData<int>( data["level_advance_need"] );
            data["level_advance_need"] = null;
        }

        FighterLevelExpMulData = LoadDataTable( "fighter_level_exp_mul", false, "id" );

        FighterType            = LoadDataTable( "fighter_type", true, "id" );
        FighterMaterialType     = LoadDataTable( "fighter_material_type", true, "id" );
        ItemType                = LoadDataTable( "item_type", true, "id" );
        // Walks backward so that removing an entry only disturbs positions that have already been
        // visited, and the remaining indices stay valid.
        for( int i = ItemType.Count - 1; i >= 0; i-- )
        {
            JsonData data = ItemType[i];
            int server = (int)data["server"];
            // Rows flagged server == 1 are dropped, so they can be found neither by id nor by the
            // derived-field pass below.
            if ( server == 1 )
            {
                string id = (string)data["id"];
                ((IDictionary)ItemType).Remove( id );
            }
        }

        // Runs after the removal, so only the items that remain receive the fields added by
        // ModifyItemType.
        for ( int i = 0; i < ItemType.Count; i++ )
        {
            JsonData itemData = ItemType[i];
            ModifyItemType( itemData );
        }

        MissileType             = LoadDataTable( "missile_type", true, "id" );
        MissileLevelExpData     = LoadDataTable( "missile_level_exp", false, "id" );

        EquipmentType               = LoadDataTable( "equipment_type", true, "id" );
        EquipmentRatingData         = LoadDataTable( "equipment_rating_data", false, "id" );
        // Unlike the fighter rating pass, the raw fields are kept here. Each converted array is
        // stored under a new name with "type" inserted, for example enhance_base_money becomes
        // enhance_type_base_money.
        for ( int i = 0; i < EquipmentRatingData.Count; i++ )
        {
            JsonData data = EquipmentRatingData[i];
            data["enhance_type_base_money"]    = GameUtils.GetArrayJsonData<int>( data["enhance_base_money"] );
            data["melt_type_base_money"]       = GameUtils.GetArrayJsonData<int>( data["melt_base_money"] );
            data["reforge_type_al_needed"]     = GameUtils.GetArrayJsonData<int>( data["reforge_al_needed"] );
            data["reforge_type_mg_needed"]     = GameUtils.GetArrayJsonData<int>( data["reforge_mg_needed"] );
            data["reforge_type_ti_needed"]     = GameUtils.GetArrayJsonData<int>( data["reforge_ti_needed"] );
        }

        EquipmentEnhanceMoneyMulData = LoadDataTable( "equipment_enhance_money_mul", false, "id" );

        /*
         * Wing jsons
         */
        WingPositionData            = LoadDataTable( "wing_position_data", false, "id" );
        ResearchType                = LoadDataTable( "research_center_type", true, "id" );
        ResearchLevelExpData        = LoadDataTable( "research_center_level_exp", false, "id" );

        PartnershipData             = LoadDataTable( "partnership_data", true, "id" );
        // Precomputes each partnership's partner id list. The fighter linking below and the
        // missile and equipment back-links read _partnerIds[0], so this pass must come first.
        for ( int i = 0; i < PartnershipData.Count; i++ )
        {
            JsonData p = PartnershipData[i];
            p["_partnerIds"] = GameUtils.GetArrayJsonData<string>( p["list"] );
        }
        
        /*
         * FighterTypes
         */
        for ( int i = 0; i < FighterType.Count; i++ )
        {
            JsonData fighter = FighterType[i];

            // Starts untyped. Add turns it into an array only when the fighter has a valid
            // partnership list, which is why the back-link loop checks IsArray before reading
            // Count.
            fighter["_partnerships"] = new JsonData();
            if ( GameUtils.IsValidJsonString( fighter["id_partnership_list"] ) == true )
            {
                JsonData ids = GameUtils.GetArrayJsonData<string>( fighter["id_partnership_list"] );
                for( int k = 0; k < ids.Count; k++ )
                {
                    string partnershipID = (string)ids[k];
                    fighter["_partnerships"].Add( PartnershipData[partnershipID] );
                }
            }
        }

        /*
         * MissileTypes
         */
        for ( int j = 0; j < MissileType.Count; j++ )
        {
            JsonData missile = MissileType[j];
            // SetJsonType makes this an empty object even if no fighter links to the missile, so
            // it has a definite type with a count of 0 and can be filled by fighter key below.
            missile["_partnerships"] = new JsonData();
            missile["_partnerships"].SetJsonType( JsonType.Object );
        }

        /*
         * EquipmentTypes
         */
        for ( int k = 0; k < EquipmentType.Count; k++ )
        {
            JsonData equipment = EquipmentType[k];
            equipment["_partnerships"] = new JsonData();
            equipment["_partnerships"].SetJsonType( JsonType.Object );
        }

        // Builds the reverse links. A fighter's type 1 partnership is stored on the missile named
        // by its first partner id, and a type 2 partnership on the equipment named by it; other
        // types are ignored. For example, fighter "F1" with a type 1 partnership whose _partnerIds
        // start with "M3" sets MissileType["M3"]["_partnerships"]["F1"] to that partnership. A
        // second partnership of the same fighter pointing at the same target overwrites the first.
        for ( int k = 0; k < FighterType.Count; k++ )
        {
            JsonData fighter = FighterType[k];
            string fighterKey = (string)fighter["id"];
            JsonData partnershipList = fighter["_partnerships"];
            for ( int count = partnershipList.IsArray? partnershipList.Count : 0, idx = 0; idx < count; idx++ )
            {
                JsonData p = partnershipList[idx];
                int type = (int)p["type"];
                if ( type == 1 )
                {
                    string missileKey = (string)p["_partnerIds"][0];
                    JsonData missileTypeData = MissileType[missileKey];
                    missileTypeData["_partnerships"][fighterKey] = p;
                }
                else if ( type == 2 )
                {
                    string eKey = (string)p["_partnerIds"][0];
                    JsonData equipmentTypeData = EquipmentType[eKey];
                    equipmentTypeData["_partnerships"][fighterKey] = p;
                }
            }
        }

        /*
         * Abilityies
         */
        FighterAbilityType                       = LoadDataTable( "fighter_ability_type", true, "id" );
        // Parses effect_list as comma-separated "type:value" pairs into _effects, an array of
        // two-element [type, value] arrays. For example, "3:150,5:20" becomes [[3,150],[5,20]]. An
        // empty string or a non-numeric part makes int.Parse throw, and a part without a colon
        // makes effect[1] throw an index exception.
        for ( int i = 0; i < FighterAbilityType.Count; i++ )
        {
            JsonData abilityData = FighterAbilityType[i];
            abilityData["_effects"] = new JsonData();
            string[] allEffects = ((string)abilityData["effect_list"]).Split( new char[] { ',' } );
            for ( int k = 0; k < allEffects.Length; k++ )
            {
                string[] effect     = allEffects[k].Split( new char[] { ':' } );
                int type            = int.Parse( effect[0] );
                int value           = int.Parse( effect[1] );

                JsonData aEffect    = new JsonData();
                aEffect.Add( type );
                aEffect.Add( value );
                abilityData["_effects"].Add( aEffect );
            }

            // The raw string is cleared once parsed, so only _effects holds the effects afterward.
            abilityData["effect_list"] = null;
        }

        /*
         * FighterType
         */
        for ( int i = 0; i < FighterType.Count; i++ )
        {
            JsonData fighterData = FighterType[i];
            fighterData["_ability_list"] = new JsonData();
            if ( GameUtils.IsValidJsonString( fighterData["ability"] ) == true )
            {
                JsonData abilityIds = GameUtils.GetArrayJsonData<string>( fighterData["ability"] );
                for ( int k = 0; k < abilityIds.Count; k++ )
                {
                    string abilityId    = (string)abilityIds[k];
                    fighterData["_ability_list"].Add( FighterAbilityType[abilityId] );
                }
            }
        }

        /*
         * Basic params in server side.
         */
        GameServerConfig                = LoadDataTable( "game_server_config", false, "id" )[0];

        /*
         *  Battle related params
         */
        GameBattleConfig                = LoadDataTable( "game_battle_config", false, "id" )[0];

        StoreFighterData                = LoadDataTable( "store_fighter_data", false, "id" );

        VipData                         = LoadDataTable( "vip_data", false, "id" );

        RechargeData                    = LoadDataTable( "recharge_data", false, "id" );

        FirstRechargePrizeData          = LoadDataTable( "first_recharge_prize_data", false, "id" );;

        ChapterData                     = LoadDataTable( "chapter_data", false, "id" );
        // level_data is loaded twice: keyed by id for single lookups, and as a plain array so that
        // rows can be grouped by chapter in sheet order.
        LevelDataById                   = LoadDataTable( "level_data", true, "id" );
        JsonData levelsArray            = LoadDataTable( "level_data", false, "id" );
        LevelData                       = new LitJson.JsonData();

        LevelDropMap                    = new Dictionary<string, List<string>>();
        for ( int i = 0; i < levelsArray.Count; i++ )
        {
            LitJson.JsonData levelData = levelsArray[i];

            string chapterId = (string)levelData["id_chapter"];
            // Creates a chapter's array the first time one of its levels is seen. Later levels of
            // that chapter are appended to the same array.
            if ( ((IDictionary)LevelData).Contains( chapterId ) == false )
            {
                LevelData[chapterId] = new JsonData();
            }

            // Insert level data to chapter array
            LevelData[chapterId].Add( levelData );

            // Merge drop attributes
            string dropInfo = (string)levelData["item_drop"];
            // A level whose item_drop is "-1" adds nothing to LevelDropMap.
            if( dropInfo != "-1" )
            {
                string[] dropInfos = dropInfo.Split( new char[] { ',' } );
                for ( int k = 0; k < dropInfos.Length; k++ )
                {
                    // Only the text before the colon is used as the drop id. For example, level
                    // "L5" in chapter "C1" with item_drop "I1:2,I7:1" appends "C1,L5" to the lists
                    // for "I1" and for "I7". A drop id that is repeated within one level is
                    // appended twice.
                    string dropId = dropInfos[k].Split( new char[] { ':' } )[0];
                    List<string> levelIds = null;
                    if ( LevelDropMap.ContainsKey( dropId ) == true )
                    {
                        levelIds = LevelDropMap[dropId];
                    }
                    else
                    {
                        levelIds = new List<string>();
                        LevelDropMap.Add( dropId, levelIds );
                    }

                    levelIds.Add( chapterId + "," + (string)levelData["id"] );
                }
            }
        }

        NpcData                         = LoadDataTable( "npc_data", true, "id" );
        FragmentType                    = LoadDataTable( "fragment_type", true, "id" );

        // Achievement
        JsonData achievementData    = LoadDataTable( "achievement_type", false, "id" );
        AchievementType             = new JsonData();
        for ( int i = 0; i < achievementData.Count; i++ )
        {
            JsonData ad = achievementData[i];
            // Groups rows by their numeric type written as a string. Rows of the same type keep
            // their sheet order within the group.
            string key = ((int)ad["type"]).ToString();
            if ( ((IDictionary)AchievementType).Contains( key ) == false )
            {
                AchievementType[key] = new JsonData();
            }

            AchievementType[key].Add( ad );
        }

        TutorialData                    = LoadDataTable( "tutorial_data", false, "id" );

        JsonData levelUnlockData        = LoadDataTable( "level_unlock_data", false, "id" );
        LevelUnlockData                 = new JsonData();
        LevelUnlockHintData             = new JsonData();
        for ( int i = 0; i < levelUnlockData.Count; i++ )
        {
            JsonData lud            = levelUnlockData[i];
            string key              = ((int)lud["type"]).ToString();
            LevelUnlockData[key]    = lud;

            if ( (int)lud["hint"] != 0 )
            {
                string hintKey              = ((int)lud["level"]).ToString();
                LevelUnlockHintData[hintKey]= lud;
            }
        }

        JsonData vipUnlockData          = LoadDataTable( "vip_unlock_data", false, "id" );
        VipUnlockData                   = new JsonData();
        for (int i = 0; i < vipUnlockData.Count; i++ )
        {
            JsonData vud        = vipUnlockData[i];
            string key          = ((int)vud["type"]).ToString();
            // Keyed by the VIP unlock type as a string. When types repeat, the last row wins.
            VipUnlockData[key]  = vud;
        }

        ClientMapData                   = LoadDataTable( "client_map_data", true, "id" );

        FighterProgressData = LoadDataTable( "fighter_progress_bar", true, "type" );

        DailyTaskType   = LoadDataTable( "daily_task_type", false, "id" );
        DailyTaskAward  = LoadDataTable( "daily_task_award", false, "id" );

        CashBossLevel   = LoadDataTable( "cash_boss_level", false, "id" );
        CashBossBonus   = LoadDataTable( "cash_boss_bonus", false, "id" );
    }

    /// <summary>
    /// Adds parsed copies of the two VIP limit strings and leaves the raw fields in place. For
    /// example, total limits [0,0,5,10] give _vip_min_can_buy = 2. Note that [3,0] gives 0, the
    /// same value as when no limit is positive.
    /// </summary>
    public static void ModifyItemType( JsonData v )
    {
        v["_vip_buy_num_daily_limits"] = GameUtils.GetArrayJsonData<int>( v["vip_buy_num_daily_limit"] );
        v["_vip_buy_num_total_limits"] = GameUtils.GetArrayJsonData<int>( v["vip_buy_num_total_limit"] );

        v["_vip_min_can_buy"] = 0;
        // Scans from the lowest VIP level up, so _vip_min_can_buy ends as the lowest index with a
        // positive total limit, or 0 when none is positive.
        for ( int k = 0; k < v["_vip_buy_num_total_limits"].Count; k++ )
        {
            if ( (int)v["_vip_buy_num_total_limits"][k] > 0 )
            {
                v["_vip_min_can_buy"] = k;
                break;
            }
        }
    }

    /// <summary>
    /// Levels are one-based here: level 1 reads row 0. A level of 0 or one above the row count
    /// indexes out of range.
    /// </summary>
    public long GetPlayerLevelExp( int level )
    {
        return (long)PlayerLevelExps[level-1]["exp"];
    }

    /// <summary>
    /// Scans from the last row backward and returns the highest index whose "level" is at most the
    /// given level. With row levels [1,10,20], level 15 returns 1. If no row qualifies, for example
    /// with level 0, it falls through to Count - 1, here 2. With an empty sheet it returns -1.
    /// </summary>
    public int GetPlayerLevelFighterIndex( int level )
    {
        for ( int k = PlayerLevelFighters.Count - 1; k >= 0; k-- )
        {
            JsonData data = PlayerLevelFighters[k];
            if (level >= (int)data["level"])
            {
                return k;
            }
        }

        return PlayerLevelFighters.Count - 1;
    }

    public JsonData GetWingPositionData( int position )
    {
        // Position is used directly as a zero-based row index.
        return WingPositionData[position];
    }

    public int GetResearchMinUnlockLevel()
    {
        // Starts from 9999 and keeps the smallest "level" among research types, so 9999 is
        // returned only when ResearchType is empty or every level is at least 9999.
        int level = 9999;
        for ( int k = 0; k < ResearchType.Count; k++ )
        {
            JsonData data = ResearchType[k];
            int opLevel = (int)data["level"];
            // Get minimal level which used unlock research center.
            if ( opLevel <  level )
            {
                level = opLevel;
            }
        }

        return level;
    }

    public int GetResearchLevelExpInProgress( int level, int totalExp )
    {
        // Treats each row's exp as the total needed to reach that level and returns how far
        // totalExp has gone past it. With row 3 at 500 and totalExp 620, the result is 120.
        int baseExp = (int)ResearchLevelExpData[level]["exp"];
        return totalExp - baseExp;
    }

    public int GetResearchLevelUpNeedExp( int curLevel )
    {
        // Advanced next level requirement
        return (int)ResearchLevelExpData[curLevel + 1]["exp"] - (int)ResearchLevelExpData[curLevel]["exp"];
    }

    /*
     * @return the level that curLevel is expExp exp arrive;
     */
    public JsonData GetResearchLevelCanArrive( int curLevel, int expAdd )
    {
        // Spends expAdd one level step at a time, starting at curLevel, and stops at the first
        // step it cannot afford. With row exps [0,100,250,450], curLevel 1 and expAdd 200, the
        // step to level 2 costs 150 and leaves 50; the step to 3 costs 200, so the loop stops. The
        // result is idxCanArrive 2 with expAdd 50. The leftover counts only the added exp, not any
        // exp already held at curLevel.
        int l = curLevel;
        int r = ResearchLevelExpData.Count - 1;
        int retLevel = l;
        // The bound r lets the loop reach the last row, so the returned level is at most
        // Count - 1.
        for ( int i = l; i < r; i++ )
        {
            int needExp = (int)ResearchLevelExpData[i + 1]["exp"] - (int)ResearchLevelExpData[i]["exp"];
            if( expAdd >= needExp )
            {
                expAdd -= needExp;
                retLevel = i + 1;
            }
            else
            {
                break;
            }
        }

        // Both results are returned in one JsonData because the method yields a level and a
        // leftover amount together.
        JsonData jdata = new JsonData();
        jdata["idxCanArrive"] = retLevel;
        jdata["expAdd"] = expAdd;
        return jdata;
    }

    public int GetMaxVipLevel()
    {
        // One less than the number of VIP rows; with 16 rows this returns 15.
        return VipData.Count - 1;
    }

    public JsonData GetRecharegeDataByProductId( string productId )
    {
        // Linear search on product_id that returns the first matching row, or null when none
        // matches.
        for ( int i = 0; i < RechargeData.Count; i++ )
        {
            JsonData rchg = RechargeData[i];
            if ( (string)rchg["product_id"] == productId )
            {
                return rchg;
            }
        }

        return null;
    }

    /// <summary>
    /// Backing field for Instance; null until the first access.
    /// </summary>
    static DataMgr s_instance;

    public enum ActivityType
    {
        TimeLimitFighter = 1,
        NewServer = 2,
        LevelUp = 3,
    }
}
