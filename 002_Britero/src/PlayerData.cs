/*
 * Gathers every per-player data section and applies server JSON payloads to them. UpdateAll checks
 * each known key in a fixed order and hands its value to the matching section's refresh, update,
 * delete or parse method. Along the way it sets dirty flags for fighter, material, player-info and
 * attribute changes. RefreshData then runs once at the end to relink materials, recompute fighter
 * stats and refresh the top info bar. The static Compute helpers rebuild each placed fighter's
 * attack, defence, hp and energy from base values plus research, equipment, wing and partnership
 * bonuses. They read lineups, wings, researches and equipment, so they must run after all of those
 * sections are up to date.
 */
using LitJson;
using Britero.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerData
{
    /// <summary>
    /// Creates every section up front, so UpdateAll can call into any section whatever subset of
    /// keys a payload carries.
    /// </summary>
    public PlayerData()
    {
        mSystemConfigs = new SystemConfigList();
        mPlayerInfo = new PlayerInfo();
        mPlayerFighters = new PlayerFighters();
        mPlayerFighterMaterials = new PlayerFighterMaterials();
        mPlayerMissiles = new PlayerMissiles();
        mPlayerItems = new PlayerItems();
        mPlayerEquipments = new PlayerEquipments();
        mPlayerLineupSlots = new PlayerLineupSlots();
        mPlayerWingPositions = new PlayerWingPosition();
        mPlayerResearches = new PlayerResearches();
        mPlayerStoreFighter = new PlayerStoreFighter();
        mPlayerStoreItemBuys = new PlayerStoreItemBuys();
        mPlayerStoreGiftPackageBuys = new PlayerStoreGiftPackageBuys();
        mPlayerLevelDatas = new PlayerLevelDatas();
        mPlayerChapterDatas = new PlayerChapterData();
        mPvpRankingTopTen = new PvpRankingTopTen();
        mPlayerPvpState = new PlayerPvpState();
        mPlayerPvpStoreState = new PlayerPvpStoreState();
        mPlayerBloodWarState = new PlayerBloodWarState();
        mPlayerFragments = new PlayerFragments();
        mPlayerFragmentOwners = new PlayerFragmentOwners();
        mOilFieldInfos = new OilFieldInfos();
        mPlayerWorldBoss = new PlayerWorldBoss();
        mPlayerAchievements = new PlayerAchievements();
        mPlayerPveRanking = new PlayerPveRanking();
        mPveRankingList = new PveRankingList();
        mPlayerActivity = new PlayerActivity();
        mPlayerMails = new PlayerMails();
        mPlayerGallery = new PlayerGallery();
        mPlayerDailyTask = new PlayerDailyTask();
        mPlayerCoinsProduct = new PlayerCoinsProduct();
        mActLimitTimeFighter = new ActLimitTimeFighter();
        mActOverviewDataList = new ActOverviewDataList();
        mPlayerLimitFighter = new PlayerLimitFighter();
        mLimitFighterRankInfo = new LimitFighterRankInfo();
        mPlayerActTasks = new PlayerActTasks();
    }

    public SystemConfigList mSystemConfigs { get; private set; }
    public PlayerInfo mPlayerInfo { get; private set; }
    public PlayerFighters mPlayerFighters { get; private set; }
    public PlayerFighterMaterials mPlayerFighterMaterials { get; private set; }
    public PlayerMissiles mPlayerMissiles { get; private set; }
    public PlayerItems mPlayerItems { get; private set; }
    public PlayerEquipments mPlayerEquipments { get; private set; }
    public PlayerLineupSlots mPlayerLineupSlots { get; private set; }
    public PlayerWingPosition mPlayerWingPositions { get; private set; }
    public PlayerResearches mPlayerResearches { get; private set; }
    public PlayerStoreFighter mPlayerStoreFighter { get; private set; }
    public PlayerStoreItemBuys mPlayerStoreItemBuys { get; private set; }
    public PlayerStoreGiftPackageBuys mPlayerStoreGiftPackageBuys { get; private set; }
    public PlayerLevelDatas mPlayerLevelDatas { get; private set; }
    public PlayerChapterData mPlayerChapterDatas { get; private set; }
    public PvpRankingTopTen mPvpRankingTopTen { get; private set; }
    public PlayerPvpState mPlayerPvpState { get; private set; }
    public PlayerPvpStoreState mPlayerPvpStoreState { get; private set; }
    public PlayerBloodWarState mPlayerBloodWarState { get; private set; }
    public PlayerFragments mPlayerFragments { get; private set; }
    public PlayerFragmentOwners mPlayerFragmentOwners { get; private set; }
    public OilFieldInfos mOilFieldInfos { get; private set; }
    public PlayerAchievements mPlayerAchievements { get; private set; }
    public PlayerPveRanking mPlayerPveRanking { get; private set; }
    public PveRankingList mPveRankingList { get; private set; }
    public PlayerActivity mPlayerActivity { get; private set; }
    public PlayerWorldBoss mPlayerWorldBoss { get; private set; }
    public PlayerMails mPlayerMails { get; private set; }
    public PlayerGallery mPlayerGallery { get; private set; }
    public PlayerDailyTask mPlayerDailyTask { get; private set; }
    public PlayerCoinsProduct mPlayerCoinsProduct { get; private set; }
    public ActLimitTimeFighter mActLimitTimeFighter { get; private set; }
    public ActOverviewDataList mActOverviewDataList { get; private set; }
    public PlayerLimitFighter mPlayerLimitFighter { get; private set; }
    public LimitFighterRankInfo mLimitFighterRankInfo { get; private set; }
    public PlayerActTasks mPlayerActTasks { get; private set; }

    /// <summary>
    /// Applies one server payload, and sections whose keys are absent from data are left untouched.
    /// Within a section, the full-list key is handled before its updated and deleted keys, so a
    /// payload carrying both applies the changes on top of the fresh list. The dirty flags set here
    /// are read by RefreshData at the end, so derived data is rebuilt once per payload rather than
    /// once per key.
    /// </summary>
    public void UpdateAll(JsonData data)
    {
        // Item types
        if (((IDictionary)data).Contains("itemTypes"))
        {                                                                     
            // Item types are merged into the shared DataMgr table before any other section of this
            // payload is parsed.
            AddServerItemTypes(data["itemTypes"]);
        }
  
        // System Configs
        if (((IDictionary)data).Contains("systemConfigs"))
        {
            mSystemConfigs.RefreshSystemConfigs(data["systemConfigs"]);
        }

        // Player Info
        if (((IDictionary)data).Contains("playerInfo"))
        {
            mPlayerInfo.Parse(data["playerInfo"]);
			// Marks the info bar for refresh; RefreshData decides whether to refresh it directly
			// or leave it to the attribute recompute.
			m_isPlayerInfoChanged = true;
            // The analytics account and level are set only when this instance is the local
            // player's data, not for another player's data parsed through the same class.
            if (this.Equals(GameData.Instance.MyPlayerData))
            {
                TalkingGameManager.SetAccount();
                TalkingGameManager.SetLevel();
            }
        }

        // Player Fighters
        if (((IDictionary)data).Contains("playerFighters"))
        {
            mPlayerFighters.RefreshFighters(data["playerFighters"]);
            // A full refresh or an update of fighters marks materials for relinking and attributes
            // for recompute, while a deletion only marks relinking.
            m_isFightersChanged = true;
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedFighters"))
        {
            mPlayerFighters.UpdateFighters(data["updatedFighters"]);
            m_isFightersChanged = true;
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("deletedFighters"))
        {
            mPlayerFighters.DeleteFighters(data["deletedFighters"]);
            m_isFightersChanged = true;
        }

        // Player Fighter Materials
        if (((IDictionary)data).Contains("playerFighterMaterials"))
        {
            mPlayerFighterMaterials.RefreshMaterials(data["playerFighterMaterials"]);
            m_isMaterialsChanged = true;
		}
        if (((IDictionary)data).Contains("updatedFighterMaterials"))
        {
            mPlayerFighterMaterials.UpdateMaterials(data["updatedFighterMaterials"]);
            m_isMaterialsChanged = true;
        }

        // Missile
        if (((IDictionary)data).Contains("playerMissiles"))
        {
            mPlayerMissiles.RefreshMissiles(data["playerMissiles"]);
            // Missiles, equipment, lineup slots, wing positions and researches all feed fighter
            // stats, so each of their keys sets the recompute flag.
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedMissiles"))
        {
            mPlayerMissiles.UpdateMissiles(data["updatedMissiles"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("deletedMissiles"))
        {
            mPlayerMissiles.DeleteMissiles(data["deletedMissiles"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        // Player Equipments
        if (((IDictionary)data).Contains("playerEquipments"))
        {
            mPlayerEquipments.RefreshEquipments(data["playerEquipments"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedEquipments"))
        {
            mPlayerEquipments.UpdateEquipments(data["updatedEquipments"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("deletedEquipments"))
        {
            mPlayerEquipments.DeleteEquipments(data["deletedEquipments"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        // Player Lineups
        if (((IDictionary)data).Contains("playerLineupSlots"))
        {
            mPlayerLineupSlots.RefreshLineupSlots(data["playerLineupSlots"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedLineupSlots"))
        {
            mPlayerLineupSlots.UpdatedLineupSlots(data["updatedLineupSlots"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        // Player Items
        if (((IDictionary)data).Contains("playerItems"))
        {
            // Item keys set no dirty flag, unlike the stat-related sections around them.
            mPlayerItems.RefreshItems(data["playerItems"]);
        }
        if (((IDictionary)data).Contains("updatedItems"))
        {
            mPlayerItems.UpdateItems(data["updatedItems"]);
        }

        // Player Wing Position
        if (((IDictionary)data).Contains("playerWingPosition"))
        {
            mPlayerWingPositions.Parse(data["playerWingPosition"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        // Player Researchs
        if (((IDictionary)data).Contains("playerResearchs"))
        {
            mPlayerResearches.RefreshResearches(data["playerResearchs"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedResearchs"))
        {
            mPlayerResearches.UpdateResearches(data["updatedResearchs"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        // Store Fighter
        if (((IDictionary)data).Contains("playerStoreFighter"))
        {
            mPlayerStoreFighter.Parse(data["playerStoreFighter"]);
        }

        // Item Buys
        if (((IDictionary)data).Contains("storeItemBuys"))
        {
            mPlayerStoreItemBuys.RefreshStoreItemBuys(data["storeItemBuys"]);
        }

        // Gift Package Buys
        if (((IDictionary)data).Contains("storeGiftPackageBuys"))
        {
            mPlayerStoreGiftPackageBuys.RefreshStoreGiftPackageBuys(data["storeGiftPackageBuys"]);
        }

        // PlayerLevelDatas
        if (((IDictionary)data).Contains("playerLevelDatas"))
        {
            mPlayerLevelDatas.RefreshLevelDatas(data["playerLevelDatas"]);
        }
        if (((IDictionary)data).Contains("updatedLevelDatas"))
        {
            mPlayerLevelDatas.UpdateLevelDatas(data["updatedLevelDatas"]);
        }

        // PlayerChapterDatas
        if (((IDictionary)data).Contains("playerChapterDatas"))
        {
            mPlayerChapterDatas.RefreshChapterDatas(data["playerChapterDatas"]);
        }
        if (((IDictionary)data).Contains("updatedChapterDatas"))
        {
            mPlayerChapterDatas.UpdateChapterDatas(data["updatedChapterDatas"]);
        }

        // Pvp Ranking TopTen
        if (((IDictionary)data).Contains("pvpRankingTopTen"))
        {
            mPvpRankingTopTen.Parse(data["pvpRankingTopTen"]);
        }

        // Player Pvp State
        if (((IDictionary)data).Contains("playerPvpState"))
        {
            mPlayerPvpState.Parse(data["playerPvpState"]);
        }

        // Player Pvp Store State
        if (((IDictionary)data).Contains("playerPvpStoreState"))
        {
            mPlayerPvpStoreState.Parse(data["playerPvpStoreState"]);
        }

        // Player Blood State
        if (((IDictionary)data).Contains("playerBloodWarState"))
        { 
            mPlayerBloodWarState.Parse(data["playerBloodWarState"]);
        }

        // FragmentSelfList
        if (((IDictionary)data).Contains("fragmentSelfList"))
        { 
            mPlayerFragments.RefreshFragment(data["fragmentSelfList"]);
        }
        if (((IDictionary)data).Contains("updateFragmentSelfList"))
        { 
            mPlayerFragments.UpdateFragment(data["updateFragmentSelfList"]);
        }
        if (((IDictionary)data).Contains("delFragmentSelfList"))
        { 
            mPlayerFragments.DeleteFragment(data["delFragmentSelfList"]);
        }

        // FragmentOwners
        if (((IDictionary)data).Contains("fragmentOwners"))
        {
            mPlayerFragmentOwners.RefreshFragmentOwners(data["fragmentOwners"]);
        }

        // OilFieldsAll
        if (((IDictionary)data).Contains("oilFieldsAll"))
        {
            mOilFieldInfos.RefreshOilFieldInfos(data["oilFieldsAll"]);
        }

        // OilField
        if (((IDictionary)data).Contains("updateOilField"))
        {
            mOilFieldInfos.UpdateOilFieldInfos(data["updateOilField"]);
        }

        //Oil
        if (((IDictionary)data).Contains("oil"))
        { 
            // Writes the top-level oil value onto the player info of
            // GameData.Instance.CurrentPlayerData.
            PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
            playerInfo.oil = (long)data["oil"];
        }

        // World Boss
        if (((IDictionary)data).Contains("playerWorldBoss"))
        {
            mPlayerWorldBoss.Parse(data["playerWorldBoss"]);
        }

        //Achievement
        if (((IDictionary)data).Contains("playerAchievements"))
        {
            // Achievements arrive as a string value and are cast before parsing, whereas the other
            // sections receive JsonData.
            mPlayerAchievements.Parse((string)data["playerAchievements"]);
        }

        // Pve Ranking
        if (((IDictionary)data).Contains("playerPveRanking"))
        {
            mPlayerPveRanking.Parse(data["playerPveRanking"]);
        }
        if (((IDictionary)data).Contains("pveRankingList"))
        {
            mPveRankingList.Parse(data["pveRankingList"]);
        }

        // Activity
        if (((IDictionary)data).Contains("activity"))
        {
            mPlayerActivity.Parse(data["activity"]);
        }

        // Mails
        if (((IDictionary)data).Contains("playerMails"))
        {
            mPlayerMails.RefreshMails(data["playerMails"]);
        }
        if (((IDictionary)data).Contains("updatedMails"))
        {
            mPlayerMails.UpdateMails(data["updatedMails"]);
        }

        // Gallerys
        if (((IDictionary)data).Contains("playerGallery"))
        {
            mPlayerGallery.Parse(data["playerGallery"]);
        }

        // DailyTask
        if (((IDictionary)data).Contains("playerDailyTask"))
        {
            mPlayerDailyTask.Parse(data["playerDailyTask"]);
        }

        // Coins Product
        if (((IDictionary)data).Contains("playerCoinsProduct"))
        {
            mPlayerCoinsProduct.Parse(data["playerCoinsProduct"]);
        } 

        // act limit time fighter
        if (((IDictionary)data).Contains("actLimitTimeFighter"))
        {
            mActLimitTimeFighter.Parse(data["actLimitTimeFighter"]);
        }

        // act overview
        if (((IDictionary)data).Contains("actOverviewData"))
        {
            mActOverviewDataList.Parse(data["actOverviewData"]);
        }

        // act limit fighter
        if (((IDictionary)data).Contains("playerLimitFighter"))
        {
            mPlayerLimitFighter.Parse(data["playerLimitFighter"]);
        }

        // limit fighter rank
        if (((IDictionary)data).Contains("limitFighterRankInfo"))
        {
            mLimitFighterRankInfo.Parse(data["limitFighterRankInfo"]);
        }

        // act task
        if (((IDictionary)data).Contains("playerActTasks"))
        {
            mPlayerActTasks.RefreshActTasks(data["playerActTasks"]);
        }
        if (((IDictionary)data).Contains("updatedPlayerActTasks"))
        {
            mPlayerActTasks.UpdateActTasks(data["updatedPlayerActTasks"]);
        }
        if (((IDictionary)data).Contains("deletedPlayerActTasks"))
        {
            mPlayerActTasks.DeleteActTasks(data["deletedPlayerActTasks"]);
        }

        // Runs once, after every key has been handled, using the flags set above.
        RefreshData();
    }

    /// <summary>
    /// Turns the dirty flags set by UpdateAll into derived work and clears each flag it handles.
    /// </summary>
    void RefreshData()
    {
        if (m_isFightersChanged || m_isMaterialsChanged)
        {
            // Relinks materials and fighters when either side changed, passing this instance so
            // the links come from its own data.
            mPlayerFighterMaterials.RefreshMaterialAndFighterLinkData(this);

            m_isFightersChanged = false;
            m_isMaterialsChanged = false;
        }

        // The player-info flag is cleared only while a TopInfoBar exists; with no bar the flag
        // stays set and is handled by a later RefreshData call.
        if (m_isPlayerInfoChanged && TopInfoBar.Instance != null)
        {
            m_isPlayerInfoChanged = false;

            // Skips the refresh when a recompute is pending, because the block below refreshes the
            // bar after fighter stats are updated; this avoids a double refresh and showing stats
            // before they are recomputed.
            if (!m_isNeedRecomputeFighterAttributes 
                && this == GameData.Instance.MyPlayerData 
                && TopInfoBar.Instance != null)
            {
                TopInfoBar.Instance.RefreshData();
            }
        }

        if (m_isNeedRecomputeFighterAttributes)
        {
            // The recompute runs after the material relink above and covers this instance's
            // fighters; the bar is refreshed only for the local player's data.
            m_isNeedRecomputeFighterAttributes = false;
            ComputeFightersAttributes(this);

            if (this == GameData.Instance.MyPlayerData && TopInfoBar.Instance != null)
            {
                TopInfoBar.Instance.RefreshData();
            }
        }
    }

    /// <summary>
    /// Returns true if any fighter placed in a lineup slot or wing position has the given
    /// FighterKey. Entries whose fighter id is not found are skipped. Lineup slots are checked
    /// before wings, and the first match returns at once.
    /// </summary>
    public bool IsFighterTypeInLineupOrWing(string fighterTypeId)
    {
        List<LineupSlot> lineupSlots = mPlayerLineupSlots.LineupSlots;
        for (int i = 0; i < lineupSlots.Count; ++i)
        {
            LineupSlot lineupSlot = lineupSlots[i];
            Fighter fighter = mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);

            if (fighter != null && fighter.FighterKey == fighterTypeId)
            {
                return true;
            }
        }



        List<string> wingFighterObjIds = mPlayerWingPositions.FighterIdList;
        for (int i = 0; i < wingFighterObjIds.Count; ++i)
        {
            string wingFighterObjId = wingFighterObjIds[i];
            Fighter wingFighter = mPlayerFighters.GetFighterByObjId(wingFighterObjId);
            if (wingFighter != null && wingFighter.FighterKey == fighterTypeId)
            {
                return true;
            }
        }

        return false;
    }

    //---------------------------------------------------------
    // Compute fighter's attributes, must been called after PlayerData has prepared and updated all.
    //---------------------------------------------------------

    static void ResetFighterAttributes(Fighter fighter)
    {
        // Restores the four stats to their base values so every recompute starts fresh and bonuses
        // from an earlier recompute are not added twice.
        fighter.Attack = fighter.BasicAttack;
        fighter.Defence = fighter.BasicDefence;
        fighter.Hp = fighter.BasicHp;
        fighter.Energy = fighter.BasicEnergy;
    }

    /// <summary>
    /// Adds every research's bonus to one fighter. The research's static type picks the stat: 0
    /// attack, 1 defence, 2 hp, 3 energy. The bonus is the per-level value times the research
    /// level, so buff_attack 5 at level 3 adds 15 attack. Other type values add nothing.
    /// </summary>
    static void ComputeResearchAddition(PlayerData playerData, Fighter fighter)
    {
        List<Research> researchs = playerData.mPlayerResearches.Researches;
        for (int i = 0, c = researchs.Count; i < c; ++i)
        {
            Research research = researchs[i];
            int type = (int)research.StaticData["type"];
            int buffValue = 0;

            if (type == 0)
            {
                buffValue = (int)research.StaticData["buff_attack"] * research.Level;
                fighter.Attack += buffValue;
            }
            else if (type == 1)
            {
                buffValue = (int)research.StaticData["buff_defence"] * research.Level;
                fighter.Defence += buffValue;
            }
            else if (type == 2)
            {
                buffValue = (int)research.StaticData["buff_hp"] * research.Level;
                fighter.Hp += buffValue;
            }
            else if (type == 3)
            {
                buffValue = (int)research.StaticData["buff_energy"] * research.Level;
                fighter.Energy += buffValue;
            }
        }
    }

    /// <summary>
    /// Adds the equipment's BufValue to the stat chosen by its static type: 0 attack, 1 defence, 2
    /// hp; any other type changes nothing, so equipment never raises energy here.
    /// </summary>
    static void AddFighterEquipAddition(Fighter fighter, Equipment equip)
    {
        int type = (int)equip.StaticData["type"];
        int buffValue = equip.BufValue;

        if (type == 0)
        {
            fighter.Attack += buffValue;
        }
        else if (type == 1)
        {
            fighter.Defence += buffValue;
        }
        else if (type == 2)
        {
            fighter.Hp += buffValue;
        }
    }

    /// <summary>
    /// Only fighters with a lineup slot get equipment bonuses. Each of the slot's cannon, coat and
    /// armor ids that is non-empty is looked up and its bonus added, so a slot with two filled
    /// pieces adds two bonuses.
    /// </summary>
    static void ComputeLineupEquipmentAddition(PlayerData playerData, Fighter fighter)
    {
        if (fighter.LineupSlotId != string.Empty)
        {
            PlayerLineupSlots playerLineupSlots = playerData.mPlayerLineupSlots;
            PlayerEquipments playerEquipments = playerData.mPlayerEquipments;

            LineupSlot lineupSlot = playerLineupSlots.GetLineupSlotByObjectId(fighter.LineupSlotId);
            if (lineupSlot.CannonId != string.Empty)
            {
                Equipment equip = playerEquipments.GetEquipmentByObjectId(lineupSlot.CannonId);
                AddFighterEquipAddition(fighter, equip);
            }

            if (lineupSlot.CoatId != string.Empty)
            {
                Equipment equip = playerEquipments.GetEquipmentByObjectId(lineupSlot.CoatId);
                AddFighterEquipAddition(fighter, equip);
            }

            if (lineupSlot.ArmorId != string.Empty)
            {
                Equipment equip = playerEquipments.GetEquipmentByObjectId(lineupSlot.ArmorId);
                AddFighterEquipAddition(fighter, equip);
            }
        }
    }

    /// <summary>
    /// Adds one wing fighter's share to the running totals. The share is the stat picked by the
    /// wing position's buff_type (0 attack, 1 defence, 2 hp, 3 energy) times the server-wide
    /// wing_position_buff_effect percent, using integer division. With the percent at 30 and a wing
    /// fighter of 199 attack at an attack position, 199 * 30 / 100 gives 59. It reads the wing
    /// fighter's current stats, which the wing pass in ComputeFightersAttributes has already
    /// finished.
    /// </summary>
    static void AddWingAdditionValues(int wingPositionIdx, Fighter wingFighter,
        ref int additionAttack, ref int additionDefence, ref int additionHp, ref int additionEnergy)
    {
        // compute addition values
        int percent = (int)DataMgr.Instance.GameServerConfig["wing_position_buff_effect"];

        // wing_position_buff_effect 30 -> percent 30%

        int addtionValue = percent;

        int addtionIdx = (int)DataMgr.Instance.GetWingPositionData(wingPositionIdx)["buff_type"];
        int tmpAdditionValue = 0;
        if (addtionIdx == 0)
        {
            tmpAdditionValue = wingFighter.Attack * addtionValue / 100;
            additionAttack += tmpAdditionValue;
        }
        else if (addtionIdx == 1)
        {
            tmpAdditionValue = wingFighter.Defence * addtionValue / 100; 
            additionDefence += tmpAdditionValue;
        }
        else if (addtionIdx == 2)
        {
            tmpAdditionValue = wingFighter.Hp * addtionValue / 100; 
            additionHp += tmpAdditionValue;
        }
        else if (addtionIdx == 3)
        {
            tmpAdditionValue = wingFighter.Energy * addtionValue / 100; 
            additionEnergy += tmpAdditionValue;
        }
    }

    /// <summary>
    /// Sums the contributions of all wing positions and adds them to the fighter in one step. The
    /// list index serves as the wing position index, and empty ids or unknown fighters are skipped.
    /// The totals depend only on the wing fighters, so every lineup fighter receives the same
    /// amounts.
    /// </summary>
    static void ComputeWingAddition(PlayerData playerData, Fighter fighter)
    {
        List<string> wingFighterObjIds = playerData.mPlayerWingPositions.FighterIdList;
        PlayerFighters playerFighters = playerData.mPlayerFighters;
        int additionAttack = 0, additionDefence = 0, additionHp = 0, additionEnergy = 0;

        for (int positionIdx = 0; positionIdx < wingFighterObjIds.Count; ++positionIdx )
        {
            string wingFighterObjId = wingFighterObjIds[positionIdx];

            if (wingFighterObjId != string.Empty)
            {
                Fighter wingFighter = playerFighters.GetFighterByObjId(wingFighterObjId);
                if ( wingFighter != null)
                    AddWingAdditionValues(positionIdx, wingFighter, ref additionAttack, ref additionDefence, ref additionHp, ref additionEnergy);
            }
        }

        fighter.Attack += additionAttack;
        fighter.Defence += additionDefence;
        fighter.Hp += additionHp;
        fighter.Energy += additionEnergy;
    }

    /// <summary>
    /// Scales all four stats by 100 plus the summed percent of each active partnership, where
    /// partnership i is active when the fighter's PartnershipList entry i is 1. With hp 1000 and
    /// two active partnerships of 10 and 20 percent, hp becomes 1000 * 130 / 100 = 1300. Because it
    /// multiplies the current values, it runs last, so the percent also covers research, equipment
    /// and wing bonuses. A non-array _partnerships counts as zero entries and leaves the stats
    /// unchanged.
    /// </summary>
    static void ComputePartnershipAddtion(Fighter fighter)
    {
        JsonData static_partnerships = fighter.StaticData["_partnerships"];
        int staticPartnershipsCount = static_partnerships.IsArray ? static_partnerships.Count : 0;

        int addtionPercentHp = 100;
        int addtionPercentAttack = 100;
        int addtionPercenteDefence = 100;
        int addtionPercentEnergy = 100;

        for (int i = 0; i < staticPartnershipsCount; ++i)
        {
            JsonData static_partnership = static_partnerships[i];
            int sp_hpPercent = (int)static_partnership["buff_hp_percent"];
            int sp_attackPercent = (int)static_partnership["buff_attack_percent"];
            int sp_defencePercent = (int)static_partnership["buff_defence_percent"];
            int sp_energyPercent = (int)static_partnership["buff_energy_percent"];

            if (fighter.PartnershipList != null && (int)fighter.PartnershipList[i] == 1)
            {
                addtionPercentHp += sp_hpPercent;
                addtionPercentAttack += sp_attackPercent;
                addtionPercenteDefence += sp_defencePercent;
                addtionPercentEnergy += sp_energyPercent;
            }
        }

        fighter.Hp = fighter.Hp * addtionPercentHp / 100;
        fighter.Attack = fighter.Attack * addtionPercentAttack / 100;
        fighter.Defence = fighter.Defence * addtionPercenteDefence / 100;
        fighter.Energy = fighter.Energy * addtionPercentEnergy / 100;
    }

    /// <summary>
    /// Rebuilds fighter stats in three passes. First every fighter is reset to base values. Next,
    /// fighters in a wing position get research and partnership bonuses. Then fighters in a lineup
    /// slot get research, equipment, wing and partnership bonuses. The wing pass must come before
    /// the lineup pass because ComputeWingAddition reads the wing fighters' finished stats.
    /// Fighters in neither place keep their base values.
    /// </summary>
    public static void ComputeFightersAttributes(PlayerData playerData)
    {
        PlayerFighters playerFighters = playerData.mPlayerFighters;

        int fighterCount = playerFighters.Fighters.Count;

        for (int i = 0; i < fighterCount; ++i)
        {
            Fighter fighter = playerFighters.Fighters[i];
            ResetFighterAttributes(fighter);
        }

        //---------------------------------------------------------
        // wing compute addition
        //---------------------------------------------------------
        for (int i = 0; i < fighterCount; ++i)
        {
            Fighter fighter = playerFighters.Fighters[i];

            // A wing fighter gets no equipment or wing bonus of its own here, only research and
            // partnership.
            if (fighter.WingPositionIndex >= 0)
            {
                ComputeResearchAddition(playerData, fighter);
                ComputePartnershipAddtion(fighter);
            }
        }


        //---------------------------------------------------------
        // fighter compute addition
        //---------------------------------------------------------
        for (int i = 0; i < fighterCount; ++i)
        {
            Fighter fighter = playerFighters.Fighters[i];

            if (fighter.LineupSlotId != string.Empty)
            {
                ComputeResearchAddition(playerData, fighter);
                ComputeLineupEquipmentAddition(playerData, fighter);
				ComputeWingAddition(playerData, fighter);
                ComputePartnershipAddtion(fighter);
            }//if
        }//for
    }

    /// <summary>
    /// Replaces the server-provided entries of the shared DataMgr item type table. Entries whose
    /// server field is 1 are removed. Each type in data is then passed through
    /// DataMgr.ModifyItemType and stored under its id, overwriting any entry with the same id.
    /// </summary>
    private void AddServerItemTypes(JsonData data)
    {
        JsonData itemTypes = DataMgr.Instance.ItemType;

        // remove old server item_types
        for (int i = itemTypes.Count - 1; i >= 0; --i)
        {
            // The loop walks backwards so that removing an entry does not shift the indices still
            // to be visited.
            JsonData itemType = itemTypes[i];
            int server = (int)itemType["server"];
            if (server == 1)
            {
                string id = (string)itemType["id"];
                ((IDictionary)itemTypes).Remove(id);
            }
        }

        // add new one
        for (int i = 0; i < data.Count; ++i)
        {
            JsonData itemType = data[i];
            DataMgr.ModifyItemType(itemType);

            string id = (string)itemType["id"];
            itemTypes[id] = itemType;
        }
    }

	/// <summary>
	/// Dirty flags set by UpdateAll and cleared by RefreshData; one survives between calls only
	/// when RefreshData leaves it set, as the player-info flag does while no TopInfoBar exists.
	/// </summary>
	private bool m_isPlayerInfoChanged = false;
	private bool m_isFightersChanged = false;
    private bool m_isMaterialsChanged = false;
    private bool m_isNeedRecomputeFighterAttributes = false;
}
