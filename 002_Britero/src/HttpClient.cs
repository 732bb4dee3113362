/*
 * Wraps each named server action in a static method that builds a LitJson payload and passes it to
 * the HttpManager singleton. Most methods follow the same steps: create a JsonData, copy their
 * arguments into named fields (or mark it an empty object), then call HttpManager.Instance.Request
 * with a fixed action string, the payload, the caller's success handler and an optional fail
 * handler that defaults to null. The class keeps no state, and no method returns anything, so
 * results reach callers only through those handlers. Most calls pass true as the last Request
 * argument; updateClientFlag, setMailReadStatus and battleDebug pass false.
 */
using UnityEngine;
using LitJson;
using System;

/// <summary>
/// The class has no fields, so its methods can be called in any order from any code. Any order that
/// requests must follow has to be kept by the callers, for example by making the next call inside
/// the previous call's onSuccess handler.
/// </summary>
public static class HttpClient {

	/// <summary>
	/// Looks up a player by one field, so getPlayerByUserCenterId("u1", ...) sends
	/// {"userCenterId":"u1"}. When onFail is left out, null is passed through to Request.
	/// </summary>
	public static void getPlayerByUserCenterId(string userCenterId,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
	{
		// Assigning through the string indexer turns the untyped JsonData into a JSON object, so
		// methods that set at least one field need no SetJsonType call.
		JsonData i = new JsonData ();
		i["userCenterId"] =  userCenterId;
		HttpManager.Instance.Request ("getPlayerByUserCenterId",i,onSuccess,onFail,true);
	}

	/// <summary>
	/// Puts three string fields into the payload unchanged. No check for null or empty values is
	/// made here.
	/// </summary>
	public static void createPlayer(string userCenterId,string nickName,string fighterKey,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
	{
		JsonData i = new JsonData ();
		i["userCenterId"] =  userCenterId;
		i["nickName"]     =  nickName;
		i["fighterKey"]   =  fighterKey;
		HttpManager.Instance.Request ("createPlayer",i,onSuccess,onFail,true);
	}

	/// <summary>
	/// Same shape as getPlayerByUserCenterId but keyed by playerId. The method name is PascalCase
	/// while the action string stays camelCase, so search by the action string when matching calls.
	/// </summary>
	public static void GetPlayerByPlayerId(string playerId,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
	{
		JsonData i = new JsonData ();
		i["playerId"] =  playerId;
		HttpManager.Instance.Request ("getPlayerByPlayerId",i,onSuccess,onFail,true);
	}

	/// <summary>
	/// Only the new nick name goes into the payload. It carries no player id, so this method does
	/// not pick which player is renamed.
	/// </summary>
	public static void updatePlayerInfoNickName(string nickName,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null)
	{
		JsonData i = new JsonData ();
		i["nickName"]     =  nickName;
		HttpManager.Instance.Request ("updatePlayerInfoNickName",i,onSuccess,onFail,true);
	}

	/// <summary>
	/// SetJsonType(JsonType.Object) makes the field-less payload an empty JSON object instead of
	/// leaving it untyped. Every parameterless request in this class uses this pattern except
	/// getFirstRechargePrize and activeNextWingPosition.
	/// </summary>
	public static void RefreshPlayerInfo (HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("refreshPlayerInfo", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// Takes no arguments, so the action name alone tells the requests apart.
	/// </summary>
	public static void CheckPlayerCoins(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("checkPlayerCoins", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// No field is set and SetJsonType is not called, so the JsonData handed to Request stays
	/// untyped rather than being an empty object as in the other parameterless methods.
	/// </summary>
	public static void getFirstRechargePrize(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		HttpManager.Instance.Request ("getFirstRechargePrize", i, onSuccess, onFail,true);
	}

	/// <summary>
	/// Example: fuseFighter("f1", "f2", 2, ...) sends
	/// {"updatedFighterId":"f1","destroyedFighterId":"f2","fuseType":2}. fuseType goes in through
	/// LitJson's implicit int conversion, so it is a JSON number, not a string.
	/// </summary>
	public static void fuseFighter(string updatedFighterId,string destroyedFighterId,int fuseType,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["updatedFighterId"]  = updatedFighterId;
		i["destroyedFighterId"] = destroyedFighterId;
		i["fuseType"] = fuseType;
		HttpManager.Instance.Request ("fuseFighter", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// Sends the fighter id with two int choices. RefitFighterConfirm below carries only
	/// refitFighterId, so refitType and refitCountType are not sent again at confirm time.
	/// </summary>
	public static void RefitFighterPreview(string refitFighterId,int refitType,int refitCountType,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null){
		JsonData i = new JsonData ();
		i["refitFighterId"]  = refitFighterId;
		i["refitType"] = refitType;
		i["refitCountType"] = refitCountType;
		HttpManager.Instance.Request ("refitFighterPreview", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// The payload has one field, refitFighterId, and no refit options.
	/// </summary>
	public static void RefitFighterConfirm(string refitFighterId,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null){
		JsonData i = new JsonData ();
		i["refitFighterId"]  = refitFighterId;
		HttpManager.Instance.Request ("refitFighterConfirm", i,onSuccess, onFail,true);
	}
		
	/// <summary>
	/// The single field is combineFighterMaterialId. No fighter id is sent.
	/// </summary>
	public static void combineFighter(string combineFighterMaterialId,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["combineFighterMaterialId"]  = combineFighterMaterialId;
		HttpManager.Instance.Request ("combineFighter", i,onSuccess, onFail,true);
	}

	public static void advanceFighter(string fighterId,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["fighterId"]  = fighterId;
		HttpManager.Instance.Request ("advanceFighter", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// destroyedMissileIdList is placed into the payload as the JsonData the caller built, so its
	/// JSON shape is decided by the caller. This method neither checks nor converts it.
	/// </summary>
	public static void UpgradeMissile(string updatedMissileId, JsonData destroyedMissileIdList, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["updatedMissileId"] = updatedMissileId;
		i["destroyedMissileIdList"] = destroyedMissileIdList;
		HttpManager.Instance.Request ("upgradeMissile", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// enhanceType is sent as a number next to the equipment id, with no range check here.
	/// </summary>
	public static void EnhanceEquipment(string updatedEquipmentId,int enhanceType,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null){
        JsonData i = new JsonData();
		i["updatedEquipmentId"] = updatedEquipmentId;
		i["enhanceType"] = enhanceType;
		HttpManager.Instance.Request ("enhanceEquipment", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// Like UpgradeMissile, the list is a caller-built JsonData placed under a single key, and it
	/// is the only field in the request.
	/// </summary>
	public static void MeltEquipment(JsonData destroyedEquipmentIdList,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null){
        JsonData i = new JsonData();
		i["destroyedEquipmentIdList"] = destroyedEquipmentIdList;
		HttpManager.Instance.Request ("meltEquipment", i,onSuccess, onFail,true);
	}

	/// <summary>
	/// Same shape as EnhanceEquipment but with reforgeType under a different action name.
	/// </summary>
	public static void ReforgeEquipment(string updatedEquipmentId,int reforgeType,HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null){
		JsonData i = new JsonData ();
		i["updatedEquipmentId"]  = updatedEquipmentId;
		i["reforgeType"] = reforgeType;
		HttpManager.Instance.Request ("reforgeEquipment", i,onSuccess, onFail,true);
	}


	/* LineupSlot  操作 */
    public static void UpdateLineupSlotFighter(string updatedLineupSlotId, string updatedFighterId, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		// This method and the next six all post to the same updateLineupSlot action, each with
		// updatedLineupSlotId plus one or more item ids. On the client side the only difference
		// between them is which keys the payload carries.
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
		i["updatedFighterId"]    = updatedFighterId;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

    public static void UpdateLineupSlotMissile2(string updatedLineupSlotId, string updatedMissile2Id, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		// Example: UpdateLineupSlotMissile2("s1", "m9", ...) sends
		// {"updatedLineupSlotId":"s1","updatedMissile2Id":"m9"}, with no fighter key and no other
		// item key.
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
		i["updatedMissile2Id"]    = updatedMissile2Id;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

    public static void UpdateLineupSlotMissile3(string updatedLineupSlotId, string updatedMissile3Id, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
		i["updatedMissile3Id"]    = updatedMissile3Id;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

    public static void UpdateLineupSlotCannon(string updatedLineupSlotId, string updatedCannonId, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		// Sends only the cannon key with the slot id. The missile, coat and armor keys are absent
		// from this payload.
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
		i["updatedCannonId"]    = updatedCannonId;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

    public static void UpdateLineupSlotCoat(string updatedLineupSlotId, string updatedCoatId, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
		i["updatedCoatId"]    = updatedCoatId;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

    public static void UpdateLineupSlotArmor(string updatedLineupSlotId, string updatedArmorId, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
		i["updatedArmorId"]    = updatedArmorId;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

    public static void UpdateLineupSlotAll(string updatedLineupSlotId, string updatedMissile2Id, string updatedMissile3Id, string updatedCannonId, string updatedCoatId, string updatedArmorId, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		// Writes the two missile keys, the cannon, coat and armor keys in one request, but never
		// updatedFighterId, so changing the fighter still goes through UpdateLineupSlotFighter.
		// Each of the five keys is assigned whatever argument was passed, so all of them are
		// present in every call.
		JsonData i = new JsonData ();
		i["updatedLineupSlotId"] = updatedLineupSlotId;
        i["updatedMissile2Id"]    = updatedMissile2Id;
        i["updatedMissile3Id"]    = updatedMissile3Id;
        i["updatedCannonId"]    = updatedCannonId;
        i["updatedCoatId"]    = updatedCoatId;
		i["updatedArmorId"]    = updatedArmorId;
		HttpManager.Instance.Request ("updateLineupSlot", i, onSuccess, onFail,true);
	}

	public static void SwapLineupSlot(string swapLineupSlotId1, string swapLineupSlotId2, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		// Both slot ids are sent under numbered keys. The method does not check that they differ.
		JsonData i = new JsonData ();
		i["swapLineupSlotId1"] = swapLineupSlotId1;
		i["swapLineupSlotId2"]  = swapLineupSlotId2;
		HttpManager.Instance.Request ("swapLineupSlot", i, onSuccess, onFail,true);
	}


	public static void ActiveNextWingPosition(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Passes null instead of a JsonData, so this is the only request in the class that hands
		// Request a null payload.
		HttpManager.Instance.Request ("activeNextWingPosition", null, onSuccess, onFail,true);
	}

	public static void UpdateWingPosition(string updatedFighterId, int updatedWingPositionIndex, HttpManager.SuccessHandler onSuccess,
		HttpManager.FailHandler onFail = null) {
		// updatedWingPositionIndex is sent as a JSON number, with no bounds check here.
		JsonData i = new JsonData ();
		i["updatedFighterId"] = updatedFighterId;
		i["updatedWingPositionIndex"] = updatedWingPositionIndex;
		HttpManager.Instance.Request ("updateWingPosition", i, onSuccess, onFail,true);
	}
		
	public static void UpgradeResearch(string updatedResearchId, JsonData destroyedFighterIdList, JsonData destroyedFighterMaterialIdList,
		HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Two caller-built JsonData lists travel with the research id, one for fighter ids and one
		// for fighter material ids. Both keys are always set, so a caller with nothing of one kind
		// still has to supply a value for it.
		JsonData i = new JsonData ();
		i["updatedResearchId"] = updatedResearchId;
		i["destroyedFighterIdList"] = destroyedFighterIdList;
		i["destroyedFighterMaterialIdList"] = destroyedFighterMaterialIdList;
		HttpManager.Instance.Request ("upgradeResearch", i, onSuccess, onFail,true);
	}

	public static void DraftFighter(int draftType, int draftTimes, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Example: DraftFighter(1, 10, ...) sends {"draftType":1,"draftTimes":10}. Both are plain
		// ints and are not validated here.
		JsonData i = new JsonData ();
		i["draftType"] = draftType;
		i["draftTimes"]  = draftTimes;
		HttpManager.Instance.Request ("draftFighter", i, onSuccess, onFail,true);
	}

	/* 商店，背包 */
    public static void BuyStoreItem (string itemKey, int count, int coins, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// count and coins are both sent. The coin amount comes from the caller; this method does
		// not derive it from count or itemKey.
		JsonData i = new JsonData ();
        i["itemKey"] = itemKey;
		i["count"] = count;
		i["coins"] = coins;
		HttpManager.Instance.Request ("buyStoreItem", i, onSuccess, onFail,true);
	}

	public static void useGiftPackage (string giftPackageId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// The payload has one field, giftPackageId.
		JsonData i = new JsonData ();
		i["giftPackageId"] = giftPackageId;
		HttpManager.Instance.Request ("useGiftPackage", i, onSuccess, onFail,true);
	}

    public static void UsePveEnergyItem(string itemTypeId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// UsePveEnergyItem and UsePvpEnergyItem share the payload shape {"itemTypeId":...} and
		// differ only in their action names.
		JsonData i = new JsonData ();
		i["itemTypeId"] = itemTypeId;
		HttpManager.Instance.Request ("usePveEnergyItem", i, onSuccess, onFail,true);
    }

    public static void UsePvpEnergyItem(string itemTypeId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["itemTypeId"] = itemTypeId;
		HttpManager.Instance.Request ("usePvpEnergyItem", i, onSuccess, onFail,true);
    }

    public static void UsePvpBadge(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Takes no arguments, so it sends an empty object like the other parameterless requests.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("usePvpBadge", i, onSuccess, onFail,true);
    }

    public static void UseChest(string chestId, int type, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends chestId and an int type. No allowed type values are defined in this class.
		JsonData i = new JsonData ();
		i["chestId"] = chestId;
		i["type"] = type;
		HttpManager.Instance.Request ("useChest", i, onSuccess, onFail,true);
    }

    public static void UseFighterExp(string expItemId, int count, string fighterId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Example: UseFighterExp("e1", 5, "f1", ...) sends
		// {"expItemId":"e1","count":5,"fighterId":"f1"}. count is not checked here.
		JsonData i = new JsonData ();
		i["expItemId"] = expItemId;
		i["count"] = count;
		i["fighterId"] = fighterId;
		HttpManager.Instance.Request ("useFighterExp", i, onSuccess, onFail,true);
    }

    public static void UseSelectPackage(string itemId, string selectId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends the chosen selectId along with the item, while UseRandomPackage below sends only
		// itemId.
		JsonData i = new JsonData ();
		i["itemId"] = itemId;
		i["selectId"] = selectId;
		HttpManager.Instance.Request ("useSelectPackage", i, onSuccess, onFail,true);
    }

    public static void UseRandomPackage(string itemId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["itemId"] = itemId;
		HttpManager.Instance.Request ("useRandomPackage", i, onSuccess, onFail,true);
	}

	/* PvE */
	public static void GetPveBattleResult(string levelKey, int multi, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends the level key with an int multi, which goes out as a JSON number exactly as
		// passed.
		JsonData i = new JsonData ();
		i["levelKey"] = levelKey;
		i["multi"] = multi;
		HttpManager.Instance.Request ("getPveBattleResult", i, onSuccess, onFail,true);
	}

	public static void ResetDailyAttackCount(string levelKey, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Keyed only by levelKey. The multi value from GetPveBattleResult is not part of this
		// payload.
		JsonData i = new JsonData ();
		i["levelKey"] = levelKey;
		HttpManager.Instance.Request ("resetDailyAttackCount", i, onSuccess, onFail,true);
	}

	public static void ResetMultiAttackColdDown(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("resetMultiAttackColdDown", i, onSuccess, onFail,true);
	}

	public static void GetPveEnergyReward(string chapterKey, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Keyed by a chapter key rather than a level key.
		JsonData i = new JsonData ();
		i["chapterKey"] = chapterKey;
		HttpManager.Instance.Request ("getPveEnergyReward", i, onSuccess, onFail,true);
	}

	/* PvP */
	public static void GetPvpInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getPvpInfo", i, onSuccess, onFail,true);
	}

	public static void GetPvpPlayerDataAndResult(int defenderRank, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// The opponent is chosen by the rank number alone; no player id is sent.
		JsonData i = new JsonData ();
		i["defenderRank"] = defenderRank;
		HttpManager.Instance.Request ("getPvpPlayerDataAndResult", i, onSuccess, onFail,true);
	}

	public static void BuyPvpItem(string itemId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Buys by itemId only. No count or coin field is sent, unlike BuyStoreItem.
		JsonData i = new JsonData ();
		i["itemId"] = itemId;
		HttpManager.Instance.Request ("buyPvpItem", i, onSuccess, onFail,true);
	}

	/* 血色战场 */
	public static void GetPlayerBloodWarState(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// In this group, the state, start, reward and ranking requests take no arguments. The
		// battle request and the two attribute-upgrade requests each carry a single int.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getPlayerBloodWarState", i, onSuccess, onFail,true);
	}

	public static void StartBloodWar(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("startBloodWar", i, onSuccess, onFail,true);
	}

	public static void GetBloodWarBattleResult(int enemyIndex, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// enemyIndex is sent as a number with no bounds check here.
		JsonData i = new JsonData ();
		i["enemyIndex"] = enemyIndex;
		HttpManager.Instance.Request ("getBloodWarBattleResult", i, onSuccess, onFail,true);
	}

	public static void GetBloodWarAttributeUpgrade(int index, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// GetBloodWarAttributeUpgrade and GetBloodWarFirstAttributeUpgrade send the same
		// {"index":n} payload and differ only by action name.
		JsonData i = new JsonData ();
		i["index"] = index;
		HttpManager.Instance.Request ("getBloodWarAttributeUpgrade", i, onSuccess, onFail,true);
	}

	public static void GetBloodWarReward(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getBloodWarReward", i, onSuccess, onFail,true);
	}

	public static void GetBloodWarFirstAttributeUpgrade(int index, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["index"] = index;
		HttpManager.Instance.Request ("getBloodWarFirstAttributeUpgrade", i, onSuccess, onFail,true);
	}

	public static void GetBloodWarRanking(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getBloodWarRanking", i, onSuccess, onFail,true);
	}

	/* 碎片活动 */
	public static void GetFragmentSelf(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// GetFragmentSelf takes no arguments. The other fragment requests all start with the
		// sourceId and typeId pair.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getFragmentSelf", i, onSuccess, onFail,true);
	}

	public static void GetFragmentOwner(string sourceId, string typeId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["sourceId"] = sourceId;
		i["typeId"] = typeId;
		HttpManager.Instance.Request ("getFragmentOwner", i, onSuccess, onFail,true);
	}

	public static void LootFragment(string sourceId, string typeId, string lootPlayerId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Targets another player through lootPlayerId, along with the source and type ids.
		JsonData i = new JsonData ();
		i["sourceId"] = sourceId;
		i["typeId"] = typeId;
		i["lootPlayerId"] = lootPlayerId;
		HttpManager.Instance.Request ("lootFragment", i, onSuccess, onFail,true);
	}

	public static void LootFragmentNpc(string sourceId, string typeId, string npcId, int npcLevel, int type, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends npcId, npcLevel and an int type instead of a player id, five fields in all.
		JsonData i = new JsonData ();
		i["sourceId"] = sourceId;
		i["typeId"] = typeId;
		i["npcId"] = npcId;
		i["npcLevel"] = npcLevel;
		i["type"] = type;
		HttpManager.Instance.Request ("lootFragmentNpc", i, onSuccess, onFail,true);
	}

	public static void CombineFragment(string combineTarType, int type, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends the string combineTarType with an int type. No source id is included.
		JsonData i = new JsonData ();
		i["combineTarType"] = combineTarType;
		i["type"] = type;
		HttpManager.Instance.Request ("combineFragment", i, onSuccess, onFail,true);
	}

	/* 石油战争 */
	public static void GetAllOilField(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Takes no arguments and sends an empty object.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getAllOilField", i, onSuccess, onFail,true);
	}

	public static void OccupyOilField(string oilFieldId, string ownerId, int costCoin, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends the field id, the current ownerId and a costCoin amount supplied by the caller.
		// ExtendOilField below sends the cost without an owner, and CancelOilField sends only the
		// id.
		JsonData i = new JsonData ();
		i["oilFieldId"] = oilFieldId;
		i["ownerId"] = ownerId;
		i["costCoin"] = costCoin;
		HttpManager.Instance.Request ("occupyOilField", i, onSuccess, onFail,true);
	}

	public static void ExtendOilField(string oilFieldId, int costCoin, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["oilFieldId"] = oilFieldId;
		i["costCoin"] = costCoin;
		HttpManager.Instance.Request ("extendOilField", i, onSuccess, onFail,true);
	}

	public static void CancelOilField(string oilFieldId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["oilFieldId"] = oilFieldId;
		HttpManager.Instance.Request ("cancelOilField", i, onSuccess, onFail,true);
	}

	public static void GetOilFieldReport(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getOilFieldReport", i, onSuccess, onFail,true);
	}

	public static void OilPriceHistory(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("oilPriceHistory", i, onSuccess, onFail,true);
	}

	public static void SellOil(int cliPrice, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// cliPrice is a price passed in by the caller and sent as an int. Fractional prices cannot
		// be expressed through this parameter.
		JsonData i = new JsonData ();
		i["cliPrice"] = cliPrice;
		HttpManager.Instance.Request ("sellOil", i, onSuccess, onFail,true);
	}

	/* 世界BOSS */
	public static void PreWorldBossInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("preWorldBossInfo", i, onSuccess, onFail,true);
	}

	public static void RefreshWorldBossInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("refreshWorldBossInfo", i, onSuccess, onFail,true);
	}
		
	/// <summary>
	/// atkType is the only field sent.
	/// </summary>
	public static void AtkWorldBoss(int atkType, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["atkType"] = atkType;
		HttpManager.Instance.Request ("atkWorldBoss", i, onSuccess, onFail,true);
	}

	public static void GetLastBattleInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getLastBattleInfo", i, onSuccess, onFail,true);
	}

	/* 现金BOSS */
    public static void GetPlayerCashBossInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// GetPlayerCashBossInfo and GetCashBossBattleResult are both parameterless. Only
		// BuyCashBossAtkTime carries a value.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getPlayerCashBossInfo", i, onSuccess, onFail,true);
	}

	public static void GetCashBossBattleResult(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getCashBossBattleResult", i, onSuccess, onFail,true);
	}

	public static void BuyCashBossAtkTime(int coins, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends only a coins int. The coin amount comes from the caller and is not computed here.
		JsonData i = new JsonData ();
		i["coins"] = coins;
		HttpManager.Instance.Request ("buyCashBossAtkTime", i, onSuccess, onFail,true);
	}

	/* 战机经验BOSS */
	public static void GetExpBossInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Exp boss info is one parameterless action. The fighter and missile battle results below
		// are separate parameterless actions.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getExpBossInfo", i, onSuccess, onFail,true);
	}

	public static void GetFighterExpBossBattleResult(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getFighterExpBossBattleResult", i, onSuccess, onFail,true);
	}

	public static void GetMissileExpBossBattleResult(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getMissileExpBossBattleResult", i, onSuccess, onFail,true);
	}

	public static void BuyMissileExpBossAtkTime(int coins, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Same payload shape as BuyCashBossAtkTime, {"coins":n}, under a different action name.
		JsonData i = new JsonData ();
		i["coins"] = coins;
		HttpManager.Instance.Request ("buyMissileExpBossAtkTime", i, onSuccess, onFail,true);
	}

	public static void UpdateClientFlag(int flag, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i["flag"] = flag;
		// Request receives false here, while the neighbouring calls pass true. Keep that argument
		// as it is when copying this method as a template.
		HttpManager.Instance.Request ("updateClientFlag", i, onSuccess, onFail,false);
	}

	public static void GetPveRanking(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		// Takes no arguments and sends an empty object.
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getPveRanking", i, onSuccess, onFail,true);
	}

	/* 领取奖励相关 */
	public static void GetTaskScore(int type, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends only an int type.
		JsonData i = new JsonData ();
		i["type"] = type;
		HttpManager.Instance.Request ("getTaskScore", i, onSuccess, onFail,true);
	}

	public static void GetTaskAward(int awardIndex, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends only awardIndex as a number.
		JsonData i = new JsonData ();
		i["awardIndex"] = awardIndex;
		HttpManager.Instance.Request ("getTaskAward", i, onSuccess, onFail,true);
	}

	public static void GetAwardWithCode(string code, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// code is put into the payload unchanged. No trimming or case change happens here.
		JsonData i = new JsonData ();
		i["code"] = code;
		HttpManager.Instance.Request ("getAwardWithCode", i, onSuccess, onFail,true);
	}

	public static void GetFirstRechargeAward(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// This action, getFirstRechargeAward, is separate from getFirstRechargePrize near the top
		// of the class, and unlike that one it sends an empty object.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getFirstRechargeAward", i, onSuccess, onFail,true);
	}

	public static void GetPveEnergy(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getPveEnergy", i, onSuccess, onFail,true);
	}

	public static void SignIn(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("signIn", i, onSuccess, onFail,true);
	}

	public static void GetLevelUpBonus(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getLevelUpBonus", i, onSuccess, onFail,true);
	}

	public static void GetUserRegisterBonus(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("getUserRegisterBonus", i, onSuccess, onFail,true);
	}

	public static void GetMailAward(string mailId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends only mailId.
		JsonData i = new JsonData ();
		i["mailId"] = mailId;
		HttpManager.Instance.Request ("getMailAward", i, onSuccess, onFail,true);
	}

	public static void SetMailReadStatus(string mailIdList, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		// mailIdList is a single string here, not a JsonData list as in UpgradeMissile or
		// MeltEquipment. Several ids must therefore be joined into that string by the caller, and
		// they go out as one JSON string value.
		i["mailIdList"] = mailIdList;
		HttpManager.Instance.Request ("setMailReadStatus", i, onSuccess, onFail,false);
	}

	public static void BattleDebug(string debugLog, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		// debugLog is placed in the payload as is. Nothing here splits or shortens it, so the
		// whole log goes out in one request.
		i["debugLog"] = debugLog;
		HttpManager.Instance.Request ("battleDebug", i, onSuccess, onFail,false);
	}

	/* 新周期献祭战机请求 */
	public static void RefreshLimitFighterInfo(HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Takes no arguments and sends an empty object.
		JsonData i = new JsonData ();
		i.SetJsonType (JsonType.Object);
		HttpManager.Instance.Request ("refreshLimitFighterInfo", i, onSuccess, onFail,true);
	}

	public static void DraftLimitFighter(int draftType, int coins, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		// Sends coins with draftType, while DraftFighter sends draftTimes instead of a coin
		// amount.
		JsonData i = new JsonData ();
		i["draftType"] = draftType;
		i["coins"] = coins;
		HttpManager.Instance.Request ("draftLimitFighter", i, onSuccess, onFail,true);
	}

	/* 限时活动任务 */
	public static void FinishActTask(string taskId, HttpManager.SuccessHandler onSuccess, HttpManager.FailHandler onFail = null) {
		JsonData i = new JsonData ();
		// taskId is the only field in the payload.
		i["taskId"] = taskId;
		HttpManager.Instance.Request ("finishActTask", i, onSuccess, onFail,true);
	}

}
