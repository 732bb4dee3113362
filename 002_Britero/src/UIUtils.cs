/*
 * Static helpers that the game's UI screens call for common tasks. They show prompts and dialogs
 * by instantiating prefabs or pushing scenes through SceneManager. They check level and VIP gates
 * against DataMgr tables and the current player's data. They load sprites from asset paths built
 * from keys or ratings, some with a fixed fallback. They also count camera-blur requests, and they
 * fetch server data before switching to a feature scene. Shared static state is the blur reference
 * count, the waiting-screen flag and one shared StringBuilder. SetMainCameraBlur(true) and (false)
 * calls must pair, as must ShowWaiting and HideWaiting, and each Enter method runs its unlock
 * check before any request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using System.Text;

public static class UIUtils
{
	/// <summary>
	/// Indexed by rating - 2 for ratings above 2, so rating 3 maps to index 1 and rating 6 to index
	/// 4; ratings of 2 or less use index 0.
	/// </summary>
	public static UnityEngine.Color[] s_ratingColors = {
		new UnityEngine.Color(1f, 1f, 1f),
		new UnityEngine.Color(0.29803923f, 0.99215686f, 0.5294118f),
		new UnityEngine.Color(0.3529412f, 0.70980394f, 0.9843137f),
		new UnityEngine.Color(0.98039216f, 0.44313726f, 1f),
		new UnityEngine.Color(1f, 0.81960785f, 0.3137255f)
	};
	
	/// <summary>
	/// Pairs with s_ratingColors by index, so both arrays must keep the same order and length for
	/// GetRatingColor and GetRatingColorHex to agree.
	/// </summary>
	public static string[] s_ratingColorsHex = {
		"ffffff",
		"4cfd87",
		"5ab5fb",
		"fa71ff",
		"ffd150"
	};
	
    static UIUtils()
    {
        // The static constructor runs once, before the class is first used, so StringBuilder is
        // never null unless a caller assigns null to it.
        StringBuilder = new StringBuilder();
    }
    
    /// <summary>
    /// One instance shared by every caller; text a caller appends stays in it until someone clears
    /// it.
    /// </summary>
    public static StringBuilder StringBuilder { get; set; }
    
    /// <summary>
    /// show prompt message, e.g. "buy supply successfully"
    /// message will disappear automatically after a short time
    /// </summary>
    /// <param name="scene">current scene</param>
    /// <param name="key">message key, found in TextData</param>
    public static void ShowPrompt(Britero.Scene scene, string key)
    {
        // The key is resolved through TextData's indexer, and the resulting text goes to
        // ShowPromptMessage, which also handles a null scene.
        ShowPromptMessage(scene, TextData.Instance[key]);
    }

    /// <summary>
    /// show prompt message, e.g. "buy supply successfully"
    /// message will disappear automatically after a short time
    /// </summary>
    /// <param name="scene">current scene</param>
    /// <param name="message">message content</param>
    public static void ShowPromptMessage(Britero.Scene scene, string message)
    {
    	if(scene == null)
    	{
    		// A null scene falls back to the scene on top of the stack. This is why
    		// CheckLevelUnlocked(null, ...) can still show its prompt.
    		scene = Britero.SceneManager.Instance.GetTopScene();
    	}
    	
    	GameObject go = scene.InstantiatePrefab(scene.RootObject, "UI/Common/prompt");
        // The component must be added before SendMessage, because SendMessage only reaches "init"
        // methods on components already attached to the object.
        go.AddComponent<PromptUpdate>();
        go.SendMessage("init", message);
    }
    
    /// <summary>
    /// Number of outstanding blur requests. SetMainCameraBlur raises it on true and lowers it on
    /// false, and it switches the Blur component only at the 0↔1 boundary.
    /// </summary>
    public static Int32 s_cameraBlurReferenceCount = 0;
    
    /// <summary>
    /// Makes ShowWaiting idempotent. Repeated ShowWaiting calls add one waiting scene, and a single
    /// HideWaiting removes it no matter how many ShowWaiting calls came first.
    /// </summary>
    private static bool s_isShowWaiting = false;
    
    public static void ShowMessageBox(string message, string buttonText = "OK", UnityEngine.Events.UnityAction confirmDelegate = null)
    {
        // The `as` cast yields null when the pushed scene is not a MessageBox; in that case
        // nothing is initialised.
        MessageBox messageBox = Britero.SceneManager.Instance.PushScene("MessageBox") as MessageBox;
        if (messageBox != null)
        {
            // Only the exact default "OK" is swapped for the localized confirm text, so a caller
            // who passes "OK" explicitly also gets the localized text.
            if (buttonText == "OK") buttonText = TextData.Instance["confirm"];
            messageBox.Init(message, buttonText, confirmDelegate);
        }
    }
    
    public static void ShowMessageBoxTwoButton(string content, UnityEngine.Events.UnityAction action, bool isBlurCurrentScene = true)
    {
    	// Scene arguments go by string key; this variant sets only a confirm callback and leaves
    	// "cancelCallback" absent.
    	Dictionary<string, object> args = new Dictionary<string, object>();
        args["content"] = content;
        args["confirmCallback"] = action;
        Britero.SceneManager.Instance.PushScene("MessageBoxTwoButton", null, args, isBlurCurrentScene);
    }
    
    public static void ShowConfirmBox(string content, UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction cancelAction, bool isBlurCurrentScene = true)
    {
    	// Same scene as ShowMessageBoxTwoButton, but with a cancel callback stored as well, even
    	// when it is null.
    	Dictionary<string, object> args = new Dictionary<string, object>();
        args["content"] = content;
        args["confirmCallback"] = action;
        args["cancelCallback"] = cancelAction;
        Britero.SceneManager.Instance.PushScene("MessageBoxTwoButton", null, args, isBlurCurrentScene);
    }
    
    public static void ShowConfirmBoxWithTitleTip(string title, string content, string tip, UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction cancelAction = null, bool isBlurCurrentScene = true)
    {
    	// A null title, tip or cancel action is left out of args entirely rather than stored as a
    	// null value; content and confirmCallback are always stored.
    	Dictionary<string, object> args = new Dictionary<string, object>();
    	if(null != title) args["title"] = title;
        args["content"] = content;
        if(null != tip) args["tip"] = tip;
        args["confirmCallback"] = action;
        if(null != cancelAction) args["cancelCallback"] = cancelAction;
        Britero.SceneManager.Instance.PushScene("ConfirmBoxWithTitle", null, args, isBlurCurrentScene);
    }
    
    public static void ShowHelp(string content)
    {
    	Dictionary<string, object> args = new Dictionary<string, object>();
        args["content"] = content;
        // The help box always requests a blur of the current scene.
        Britero.SceneManager.Instance.PushScene("MessageBoxHelp", null, args, true);
    }
    
    public static void ShowWaiting()
    {
    	// Second and later calls return here without touching SceneManager until HideWaiting
    	// clears the flag.
    	if(s_isShowWaiting)
    	{
    		return;
    	}
    	
    	Britero.SceneManager.Instance.AddWaitingScene("WaitingScreen");
    	
    	s_isShowWaiting = true;
    }
    
    public static void HideWaiting()
    {
    	// Without the flag check, a HideWaiting with no matching ShowWaiting would ask
    	// SceneManager to remove a waiting scene that was never added.
    	if(s_isShowWaiting)
    	{
    		Britero.SceneManager.Instance.RemoveWaitingScene();
    		
    		s_isShowWaiting = false;
    	}
    }
    
    public static bool CheckLevelUnlocked(Britero.Scene scene, DataMgr.LevelUnlockType type)
    {
    	String levelUnlockKey = null;
    	
    	// Picks the prompt text key for the type. Types without a case, such as DailyTask used by
    	// CheckUsableDailyTask, leave the key null: the level check still runs, but no prompt is
    	// shown.
    	switch(type) {
    		case DataMgr.LevelUnlockType.BloodWar : levelUnlockKey = "bloodwar_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.LootFragment : levelUnlockKey = "loot_fragment_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.WorldBoss : levelUnlockKey = "world_boss_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.Arena : levelUnlockKey = "arena_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.Reforge : levelUnlockKey = "reforge_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.LootOil : levelUnlockKey = "loot_oil_field_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.CashBoss : levelUnlockKey = "cash_boss_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.FighterExpInstance : levelUnlockKey = "fighter_exp_instance_unlock_at_level"; break;
            case DataMgr.LevelUnlockType.MissileExpInstance : levelUnlockKey = "missile_exp_instance_unlock_at_level"; break;
    	}
    	
        int playerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
        // The unlock table is keyed by the enum's integer value as a string; an enum member with
        // value 3 looks up "3".
        JsonData levelUnlockData = DataMgr.Instance.LevelUnlockData[((int)type) + ""];
        
        int needLevel = (int)levelUnlockData["level"];
        // Reaching the required level exactly counts as unlocked; only a strictly lower level
        // fails.
        if (playerLevel < needLevel)
        {
        	// The required level fills {0} in the localized text. ShowPromptMessage replaces a
        	// null scene with the top scene, so the prompt appears even without a scene.
        	if(null != levelUnlockKey) ShowPromptMessage(scene, string.Format(TextData.Instance[levelUnlockKey], needLevel));
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// VIP version of CheckLevelUnlocked. It compares mPlayerInfo.vip with the "level" field of the
    /// VIP unlock row keyed by the enum value, and it prompts only when a scene is given.
    /// </summary>
    public static bool CheckVipUnlocked(Britero.Scene scene, DataMgr.VipUnlockType type)
    {
    	String vipUnlockKey = null;
    	
    	switch(type) {
    		case DataMgr.VipUnlockType.AutoEnhance : vipUnlockKey = "auto_enhane_unlock_at_vip"; break;
            case DataMgr.VipUnlockType.SkipArena : vipUnlockKey = "skip_arena_unlock_at_vip"; break;
            case DataMgr.VipUnlockType.SkipLootOil : vipUnlockKey = "skip_loot_oil_unlock_at_vip"; break;
            case DataMgr.VipUnlockType.SkipLootFragment : vipUnlockKey = "skip_loot_fragment_unlock_at_vip"; break;
    	}
    	
    	int playerVip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
        JsonData vipUnlockData = DataMgr.Instance.VipUnlockData[((int)type) + ""];
        
        int needVip = (int)vipUnlockData["level"];

        if (playerVip < needVip)
        {
        	// Unlike CheckLevelUnlocked, a null scene suppresses the prompt here instead of
        	// falling back to the top scene.
        	if(null != scene)  UIUtils.ShowPromptMessage(scene, string.Format(TextData.Instance[vipUnlockKey], needVip));
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Picks the prompt text from the level unlock type; the VIP type only selects which VIP row to
    /// read.
    /// </summary>
    public static bool CheckLevelAndVipUnlocked(Britero.Scene scene, DataMgr.LevelUnlockType levelUnlockType, DataMgr.VipUnlockType vipUnlockType)
    {
    	String vipUnlockKey = null;
    	
    	switch(levelUnlockType) {
            case DataMgr.LevelUnlockType.SkipCampaign : vipUnlockKey = "skip_campaign_unlock_at_level_and_vip"; break;
            case DataMgr.LevelUnlockType.SkipBloodWar : vipUnlockKey = "skip_bloodwar_unlock_at_level_and_vip"; break;
            case DataMgr.LevelUnlockType.SpeedXFour : vipUnlockKey = "speed_x_four_unlock_at_level_and_vip"; break;
        }
    	
        int playerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
        JsonData levelUnlockData = DataMgr.Instance.LevelUnlockData[((int)levelUnlockType) + ""];
        int needLevel = (int)levelUnlockData["level"];
        
        int playerVip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
        JsonData vipUnlockData = DataMgr.Instance.VipUnlockData[((int)vipUnlockType) + ""];
        int needVip = (int)vipUnlockData["level"];
        
        // Locked only when both requirements fail, so either one alone unlocks. With a required
        // level of 30 and VIP 3, a level-35 player at VIP 0 passes, and so does a level-10 player
        // at VIP 3.
        if (playerLevel < needLevel && playerVip < needVip)
        {
        	// The format text receives the VIP requirement as {0} and the level requirement as
        	// {1}.
        	if(null != scene) UIUtils.ShowPromptMessage(scene, string.Format(TextData.Instance[vipUnlockKey], needVip, needLevel));
            return false;
        }

        return true;
    }

    /// <summary>
    /// 添加UI序列帧特效
    /// </summary>
    /// <param name="scene"> 当前场景 </param>
    /// <param name="parent"> 挂载父类 </param>
    /// <param name="name"> 序列帧文件夹名称 </param>
    /// <param name="xOffset"> 挂载偏移x </param>
    /// <param name="yOffset"> 挂载偏移y </param>
    public static GameObject AddUIEffect(Britero.Scene scene, GameObject parent, string name, int xOffset = 0, int yOffset = 0, int delayTime = 2)
    {
        // The prefab is looked up by folder name under "UIEffects/" and parented to the given
        // object.
        GameObject effectObj = scene.InstantiatePrefab(parent, "UIEffects/" + name);
        // The offsets are added to the prefab's own local position. Assigning a Vector2 to
        // localPosition converts it to a Vector3 with z set to 0.
        effectObj.transform.localPosition = new Vector2(effectObj.transform.localPosition.x + xOffset, effectObj.transform.localPosition.y + yOffset);
        // delayTime is in seconds. Zero or a negative value keeps the effect alive, so the caller
        // must destroy the returned object itself.
        if (delayTime > 0)
        {
            UnityEngine.Object.Destroy(effectObj, delayTime);
        }
        return effectObj;
    }

    public static Sprite GetFighterIconSprite(Fighter fighter)
    {
        return UIUtils.GetFighterIconSprite(fighter.FighterKey);
    }
    
    public static Sprite GetFighterIconSprite(string fighterKey)
    {
        // The path is built from the fighter key, for example key "100" gives
        // "img/fighter/fighter_icon_100".
        string spriteFile = "img/fighter/fighter_icon_" + fighterKey;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        if(null == sprite)
        {
        	// A missing icon falls back to one fixed fighter icon, so callers get a placeholder
        	// instead of null, as long as that asset loads.
        	sprite = Utils.AssetBundleLoad<Sprite>("img/fighter/fighter_icon_15032");
        }
        return sprite;
    }
    
    public static UnityEngine.Color GetRatingColor(int rating)
    {
    	// Guards the lower end of the index, so any rating of 2 or less (including 0 and
    	// negatives) returns white. Rating 5 returns s_ratingColors[3].
    	if((rating - 2) > 0)
        {
        	return s_ratingColors[rating - 2];
        }
        
        return s_ratingColors[0];
    }
    
    public static string GetRatingColorHex(int rating)
    {
        // Ratings of 2 or less map to white, as in GetRatingColor.
        if((rating - 2) > 0)
        {
        	return s_ratingColorsHex[rating - 2];
        }
        
        return s_ratingColorsHex[0];
    }

    /// <summary>
    /// Rating 0 or below uses the plain borders board. Otherwise the suffix is rating - 1 after an
    /// underscore, so rating 1 loads "board_color_medium_0".
    /// </summary>
    public static Sprite GetRatingListCellEdgeSprite(int rating)
    {
        string spriteFile;
        if (rating <= 0)
	        spriteFile = "img/ui/board_color_medium_borders";
	    else
	    	spriteFile = "img/ui/board_color_medium_" + (rating - 1);
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static Sprite GetFighterRatingTopEdgeSprite(int rating)
    {
        // No underscore before the number in this path: rating 3 loads
        // "img/ui/board_color_large2".
        string spriteFile = "img/ui/board_color_large" + (rating - 1);
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static Sprite GetRatingSmallEdgeSprite(int rating)
    {
        // Same rating - 1 suffix with no separator, so rating 1 loads "board_color_small0".
        string spriteFile = "img/ui/board_color_small" + (rating - 1);
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }
    
    public static Sprite GetRatingFormationEdgeSprite(int rating)
    {
        // Rating 4 loads "img/ui/board_color_formation3".
        string spriteFile = "img/ui/board_color_formation" + (rating - 1);
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static Sprite GetFlagSprite(int country)
    {
        // The country number is appended as is, for example 2 gives "icon_country_2".
        string spriteFile = "img/flag/icon_country_" + country;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }
    
    public static Sprite GetMissileBgSprite(Missile missile)
    {
        // Reads the rating from the missile's static data and passes it unchanged to
        // GetIconBgSpriteByRating, so there is no rating - 1 shift, unlike the board_color
        // sprites.
        int rating = (int)missile.StaticData["rating"];
        return UIUtils.GetIconBgSpriteByRating(rating);
    }

    public static Sprite GetTitleSpriteByRating(int rating)
    {
        // Builds the same path as GetFighterRatingTopEdgeSprite, so both return the same sprite
        // for a given rating.
        string spriteFile = "img/ui/board_color_large" + (rating - 1);
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static Sprite GetMissileIconSprite(Missile missile)
    {
        // The image is chosen by the static data's res_id, not by the missile's own key, so
        // missile types that share a res_id share an icon.
        string res_id = (string)missile.StaticData["res_id"];
        string spriteFile = "img/missile/missile_icon_" + res_id;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        if(null == sprite)
        {
        	sprite = Utils.AssetBundleLoad<Sprite>("img/missile/missile_icon_20001");
        }
        return sprite;
    }
    
    public static Sprite GetMissileIconSprite(string missileTypeId)
    {
        // Builds a stand-alone missile from the type id only to reach its static data and res_id,
        // then reuses the object-based lookup.
        Missile missile = Missile.MakeDummyMissile(missileTypeId);
        Sprite s = GetMissileIconSprite(missile);
        return s;
    }
    
    public static Sprite GetMissileSprite(Missile missile)
    {
        string res_id = (string)missile.StaticData["res_id"];
        string spriteFile = "img/missile/missile_" + res_id;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        if(null == sprite)
        {
        	// The fallback is an icon-sized image even though this method otherwise loads the full
        	// missile image.
        	sprite = Utils.AssetBundleLoad<Sprite>("img/missile/missile_icon_20001");
        }
        return sprite;
    }
    
    public static Sprite GetMissileSprite(string missileTypeId)
    {
        Missile missile = Missile.MakeDummyMissile(missileTypeId);
        Sprite s = GetMissileSprite(missile);
        return s;
    }

    public static Sprite GetItemIconSprite(Item item)
    {
        return UIUtils.GetItemIconSprite(item.ItemKey);
    }
    
    public static Sprite GetItemIconSprite(string itemKey)
    {
    	// This key is remapped before the type lookup too, so item 850001 is treated with 880001's
    	// type as well as its icon.
    	if(itemKey == "850001") // 替换为炽天军校补给箱的icon
        {
            itemKey = "880001";
        }
        
        string spriteFile;
        // JsonData is cast to IDictionary to test for the key before indexing. Keys missing from
        // the item type table skip the type rules and use their own icon path.
        if(((IDictionary)DataMgr.Instance.ItemType).Contains(itemKey))
        {
            JsonData itemTypeData = DataMgr.Instance.ItemType[itemKey];
            int itemType = (int)itemTypeData["type"];
            ItemType type = (ItemType)itemType;
            // Choose bags and random bags share one icon per type number instead of a per-item
            // icon.
            if(type == ItemType.TypeChooseBag || type == ItemType.TypeRandomBag)
            {
                spriteFile = "img/item/item_type_icon_" + itemType;
            }
            else if(type == ItemType.TypeFeastItem)
            {
                // Feast items try their own icon first and return it at once if it loads.
                // Otherwise they fall through to the shared type icon loaded below.
                spriteFile = "img/item/item_icon_" + itemKey;
                Sprite s = Utils.AssetBundleLoad<Sprite>(spriteFile);
                if(s != null)
                    return s;
                else
                {
                    spriteFile = "img/item/item_type_icon_" + itemType;
                    Debug.Log(spriteFile);
                }
            }
            else
            {
                spriteFile = "img/item/item_icon_" + itemKey;
            }
        }
        else
        {
            spriteFile = "img/item/item_icon_" + itemKey;
        }
        
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        
        // A missing sprite is only logged; null is still returned, so callers must handle a null
        // sprite.
        if(null == sprite)
        {
        	GameUtils.LogError("can not find icon for:" + itemKey);
        }
        
        return sprite;
    }

    public static Sprite GetGiftPackageIconSprite(string name)
    {
        // The name is used as the full file name under img/item/, with no prefix or fallback; a
        // missing sprite is logged and null is returned.
        string spriteFile = "img/item/" + name;

        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);

        if (null == sprite)
        {
            GameUtils.LogError("can not find icon for:" + name);
        }

        return sprite;
    }

    public static Sprite GetAchievementSprite(int index)
    {
        // The index is appended directly, and a missing board falls back to index 0.
        string spriteFile = "img/ui/board_achievement_" +  index;
        
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        
        if(null == sprite)
        {
        	sprite = Utils.AssetBundleLoad<Sprite>("img/ui/board_achievement_0");
        }
        
        return sprite;
    }
    
    public static void ShowRating(GameObject[] ratingImgs, int rating)
    {
    	// Always walks exactly six images, so the array needs at least six entries. The first
    	// `rating` images are turned on: rating 3 shows images 0–2 and hides 3–5, and ratings
    	// above 6 show all six.
    	for(Int32 i = 0; i < 6; i++)
    	{
    		if(rating >= (i+1))
	        	ratingImgs[i].SetActive(true);
	        else
	        	ratingImgs[i].SetActive(false);
    	}
    }
    
    public static Sprite GetItemBgSprite(Item item)
    {
        return UIUtils.GetItemBgSprite(item.ItemKey);
    }

    public static Sprite GetItemBgSprite(string itemTypeId)
    {
    	String spreiteFile = null;
    	
    	// The listed item type ids get the second board and every other id gets the first. The
    	// comparison is an exact string match.
    	switch(itemTypeId) 
    	{
        case "880001":
        case "850001":
        case "210012":
        case "210013":
        case "210015":
        case "210017":
        case "210019":
        case "210023":
        case "210029":
            spreiteFile = "img/ui/board_item_2";
            break;
        default:
            spreiteFile = "img/ui/board_item_1";
            break;
    	}
        
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spreiteFile);
        
        return sprite;
    }

    public static Sprite GetIconBgSpriteByRating(int rating)
    {
        // The rating is appended as is, for example rating 4 loads "img/ui/board_rating_4".
        string spriteFile = "img/ui/board_rating_" + rating;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }
    
    public static Sprite GetEquipmentBgSprite(Equipment equipment)
    {
        // Reads the rating from the equipment's static data and reuses the rating-based background
        // lookup.
        int rating = (int)equipment.StaticData["rating"];
        return UIUtils.GetIconBgSpriteByRating(rating);
    }

    public static Sprite GetEquipmentIconSprite(Equipment equipment)
    {
        // The icon is looked up by equipment key, with a fixed fallback icon when it does not
        // load.
        string spriteFile = "img/equipment/equipment_icon_" + equipment.EquipmentKey;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        if(null == sprite)
        {
        	sprite = Utils.AssetBundleLoad<Sprite>("img/equipment/equipment_icon_30001");
        }
        return sprite;
    }
    
    public static GameObject CreateCellByType(Britero.Scene scene, GameObject parent, string typeKey, int count, bool isButton = true)
    {    	
    	// Create must run before Refresh, since Refresh fills the cell that Create built under
    	// parent. Only the GameObject is returned; the ActivityItem wrapper is not kept here.
    	ActivityItem item = new ActivityItem();
    	GameObject cell = item.Create(scene, parent);
    	item.Refresh(typeKey, count, isButton);
    	return cell;
    }

    /// <summary>
    /// set Main camera blur. when it is true, it plus 1, false, minus 1, re_count>0, camera blur is true,
    /// if count<=0, camera blur is false
    /// </summary>
    /// <param name="isBlur">is blur</param>
    /// <param name="isOnlyAddCount">is only add or reduce reference Count, ignore blur effects </param>
    public static void SetMainCameraBlur(bool isBlur, bool isOnlyAddCount = false)
    {
        if (isBlur)
        {
            // The post-increment compares the old count, so blur turns on only for the request
            // that moves the count from 0 to 1, and only if that request is not count-only.
            // Example: a count-only call makes the count 1 without enabling blur, and a later
            // normal call sees 1 and does not enable it either.
            if (s_cameraBlurReferenceCount++ == 0 && !isOnlyAddCount)
            {
                Blur blur = Game.Instance.MainCamera.GetComponent<Blur>();
                blur.enabled = true;
            }
        }
        else
        {
            // Blur turns off whenever the count falls back to 0, whatever isOnlyAddCount was. Two
            // true calls followed by two false calls disable it on the second false.
            if (--s_cameraBlurReferenceCount == 0)
            {
                Blur blur = Game.Instance.MainCamera.GetComponent<Blur>();
                blur.enabled = false;
            }
        }
    }

    /// <summary>
    /// set Main camera clearFlag.
    /// </summary>
    /// <param name="flag">CamerClearFlags flag</param>
    public static void SetMainCameraClearFlag(CameraClearFlags flag)
    {
        // Applies immediately to the main camera component; nothing here restores the previous
        // flags.
        Game.Instance.MainCamera.camera.clearFlags = flag;
    }

    /// <summary>
    /// set UI to worldPos
    /// </summary>
    /// <param name="UI_Element">the element in canvas to set pos</param>
    /// <param name="cam">the render camera</param>
    /// <param name="canvas">the canvas </param>
    /// <param name="worldPos">the world position to be at</param>
    public static void SetUIPosFromWorldPos(RectTransform UI_Element, Camera cam, GameObject canvas, Vector3 worldPos)
    {  
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
        // The viewport point runs from 0 to 1 across the camera view. Scaling it by the canvas
        // size and subtracting half that size gives an offset from the canvas centre. For a
        // 1280×720 canvas, viewport (0.75, 0.5) becomes (320, 0). This matches the element's
        // anchoredPosition when its anchors sit at the canvas centre.
        Vector2 ViewportPosition = cam.WorldToViewportPoint(worldPos);
        Vector2 WorldObject_ScreenPosition = new Vector2(
        ((ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)),
        ((ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));
        UI_Element.anchoredPosition = WorldObject_ScreenPosition;
    }

    /// <summary>
    /// 随机生成玩家名称,由配置的名字片段组合
    /// </summary>
    public static string GetRandomForceName()
    {
        // The name table is a list of rows, and each row supplies first, middle and last name
        // pieces.
        JsonData crazyKitPlayerName = DataMgr.Instance.PlayerNames;
        int count = crazyKitPlayerName.Count;
        // The integer Random.Range excludes its upper bound, so each index falls in 0..count-1.
        // The three parts are drawn independently and can come from different rows.
        int first = UnityEngine.Random.Range(0, (count));
        int mid = UnityEngine.Random.Range(0, (count));
        int last = UnityEngine.Random.Range(0, (count));
        string playerName = string.Format("{0}{1}{2}", crazyKitPlayerName[first]["name_first"], crazyKitPlayerName[mid]["name_mid"], crazyKitPlayerName[last]["name_last"]);
        return playerName;
    }

    public static Sprite GetOilFieldIconSprite(int type)
    {
        // The type is appended with no separator, for example 2 gives "img/ui/oil_field2".
        string spriteFile = "img/ui/oil_field" + type;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static Sprite GetUISprite(string name)
    {
        string spriteFile = "img/ui/" + name;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static Sprite GetAvaterSprite(string name)
    {
        // Loads from the tutorial image folder by plain file name.
        string spriteFile = "img/tutorial/" + name;
        Sprite sprite = Utils.AssetBundleLoad<Sprite>(spriteFile);
        return sprite;
    }

    public static void SetScrollRrectListener(ScrollRect scrollRect, GameObject panTop, GameObject panDown, bool isVertical = true)
    {
        // Each scroll updates the two indicators. In vertical mode a normalized position of 1 is
        // the top, so panTop shows while not at the top and panDown shows while not at the bottom.
        // The 0.99 and 0.01 limits give a 1% tolerance at each end, and both indicators show in
        // the middle.
        scrollRect.onValueChanged.AddListener(delegate(Vector2 data)
        {
            if (panTop != null)
            {
                panTop.SetActive(isVertical ? scrollRect.verticalNormalizedPosition < 0.99f : scrollRect.horizontalNormalizedPosition < 0.99f);
            }
            if (panDown != null)
            {
                panDown.SetActive(isVertical ? scrollRect.verticalNormalizedPosition > 0.01f : scrollRect.horizontalNormalizedPosition > 0.01f);
            }
        });
        // Sets the indicators once right away so they are correct before the first scroll event.
        // In horizontal mode panTop tracks the right end and panDown the left end.
        if (panTop != null)
        {
            panTop.SetActive(isVertical ? scrollRect.verticalNormalizedPosition < 0.99f : scrollRect.horizontalNormalizedPosition < 0.99f);
        }
        if (panDown != null)
        {
            panDown.SetActive(isVertical ? scrollRect.verticalNormalizedPosition > 0.01f : scrollRect.horizontalNormalizedPosition > 0.01f);
        }
    }
    
    public static bool CheckUsableFighter(bool isShow)
    {
        PlayerFighters fighterData = GameData.Instance.CurrentPlayerData.mPlayerFighters;
        List<Fighter> fighters =  fighterData.Fighters;
        // If isShow is already true the loop never runs and true is returned. Otherwise the loop
        // stops at the first fighter with an empty LineupSlotId, meaning one not placed in a
        // lineup.
        for(int i = 0; i < fighters.Count && isShow == false; i++)
        {           
            isShow = (fighters[i].LineupSlotId == string.Empty);
        }       
        return isShow;
    }
    
    public static bool CheckEmptyLineupSlot()
    {
    	PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
        Int32 usedLineupSlotCount = 0;
        for(Int32 i = 0; i < lineupSlots.Count; i++)
        {
        	// A slot counts as used only when its FighterId is neither null nor empty.
        	if(lineupSlots[i].FighterId != null && lineupSlots[i].FighterId != string.Empty)
        	{
        		usedLineupSlotCount++;
        	}
        }
        // True while fewer slots are filled than the player's allowed lineupSlotCount; three
        // filled out of four allowed gives true.
        return usedLineupSlotCount < playerInfo.lineupSlotCount;
    }
    
    public static bool CheckUsableMissile(bool isShow, string missileId)
    {
        PlayerMissiles missileData = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
        Missile curMissile = missileData.GetMissileByObjectId(missileId);
        if(null == curMissile)
        {
            // When the given missile is not found, the caller's isShow is returned unchanged.
            return isShow;
        }
        List<Missile> missiles = missileData.Missiles;
        for (int i = 0; i < missiles.Count && isShow == false; i++)
        {
            // A candidate must be outside any lineup, not innate (IsInnateMissile 0), and have a
            // fire_round different from the current missile's. The current missile itself
            // therefore never matches.
            isShow = (missiles[i].LineupSlotId == string.Empty && missiles[i].IsInnateMissile == 0 && (int)missiles[i].StaticData["fire_round"] != (int)curMissile.StaticData["fire_round"]);
        }
        return isShow;
    }
    
    public static bool CheckUsableEquipment(bool isShow, Int32 type)
    {
        PlayerEquipments equipmentData = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
        List<Equipment> equipments =  equipmentData.Equipments;
        for(int i = 0; i < equipments.Count && isShow == false; i++)
        {          
            // Matches only equipment outside any lineup whose static type equals the requested
            // type; an existing true isShow skips the loop.
            isShow = (equipments[i].LineupSlotId == string.Empty && (int)equipments[i].StaticData["type"] == type);
        }      
        return isShow;
    }
    
    public static bool CheckUsableDailyTask()
    {
        //check if level unlocked
        if (!UIUtils.CheckLevelUnlocked(null, DataMgr.LevelUnlockType.DailyTask))
        {
            return false;
        }
        
        // check if has usable daily task
        PlayerDailyTask playerDailyTaskData = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
        
        JsonData typeData = DataMgr.Instance.DailyTaskType;
        
        // For each configured task type, status 0 with progress exactly equal to the target means
        // a task is ready. StatusList and ProcessList are indexed by the type value, not by i.
        for (int i = 0; i < typeData.Count; ++i)
        {
            int type = (int)typeData[i]["type"];
            
            if (playerDailyTaskData.StatusList[type] == 0)
            {
                int target = (int)typeData[i]["target"];

                if (target == playerDailyTaskData.ProcessList[type])
                {
                    return true;
                }
            }
        }
        
        return false;
    }
    
    public static bool CheckReasearchUnlock(Britero.Scene scene)
    {
        JsonData researchTypeData = DataMgr.Instance.ResearchType; 
        // Starts high so that the first row's level replaces it whenever it is lower.
        int minLevel = 99;  
        for (int i = 0; i <  researchTypeData.Count; i++)
        {
            JsonData researchData = researchTypeData[i];

            int level = (int)researchData["level"];
            // Keeps the lowest configured research level; rows at levels 12, 8 and 20 give 8, so
            // research unlocks at level 8.
            minLevel = (level < minLevel) ? level : minLevel;
        }

        if (GameData.Instance.CurrentPlayerData.mPlayerInfo.level < minLevel)
        {
            // Unlike CheckLevelUnlocked, this passes the scene straight to ShowPromptMessage,
            // which substitutes the top scene when it is null.
            UIUtils.ShowPromptMessage(scene, string.Format(TextData.Instance["research_unlock_at"], minLevel));
            return false;
        }
        
        return true;
    }
    
    public static bool CheckShowActivity(DataMgr.ActivityType activityType)
    {
        // 进入活动列表的活动数据
        ActOverviewData actData = GameData.Instance.CurrentPlayerData.mActOverviewDataList.GetActOverviewDataByType(activityType);
        // The show window includes its start and excludes its end; a missing activity returns
        // false.
        if (actData != null && actData.StartShowTime <= Watch.Instance.Now && actData.EndShowTime > Watch.Instance.Now)
        {
            return true;
        }
        
        return false;
    }
    
    public static bool CheckOpenActivity(DataMgr.ActivityType activityType)
    {
        // 进入活动列表的活动数据
        ActOverviewData actData = GameData.Instance.CurrentPlayerData.mActOverviewDataList.GetActOverviewDataByType(activityType);
        // Same rule as CheckShowActivity, but with the open window (StartTime/EndTime) instead of
        // the display window.
        if (actData != null && actData.StartTime <= Watch.Instance.Now && actData.EndTime > Watch.Instance.Now)
        {
            return true;
        }
        
        return false;
    }
    
    public static bool CheckFreeTimeLimitFighter()
    {
        PlayerLimitFighter playerLimitFightersData = GameData.Instance.CurrentPlayerData.mPlayerLimitFighter;
        // Strictly after NextFreeTime; at exactly that instant the free draw is not yet reported.
        return playerLimitFightersData.NextFreeTime < Watch.Instance.Now;
    }
    
    public static bool CheckActivityMission(ActTask.TaskLists taskList)
    {
        PlayerActTasks playerActTask = GameData.Instance.CurrentPlayerData.mPlayerActTasks;
        var actTaskList = playerActTask.mPlayerActTasks;
        
        for (int j = 0; j < actTaskList.Count; j++)
        {
            ActTask actTask = actTaskList[j];
            // Asking for the Activity list also includes tasks whose list is the enum's default
            // value.
            if (actTask.TaskList == taskList || (taskList == ActTask.TaskLists.Activity && actTask.TaskList == default(ActTask.TaskLists)))
            {
                DateTime startTime = actTask.StartTime;
                DateTime endTime = actTask.EndTime;
                // Both ends of the task window are inclusive; tasks outside it are ignored.
                if (Watch.Instance.Now < startTime || Watch.Instance.Now > endTime)
                {
                    continue;
                }
                // Reports a red point for the first in-window task that is complete (Process
                // equals Goal) or that has never been marked seen in PlayerPrefs under its Id.
                if (actTask.Process.Equals(actTask.Goal))
                {
                    return true; // red point
                }
                else if (!PlayerPrefs.HasKey(actTask.Id))
                {
                    return true; // red point
                }
            }
        }
        return false;
    }
    
    public static void SaveActivityMissionRedPointState(ActTask.TaskLists taskList)
    {
        PlayerActTasks playerActTask = GameData.Instance.CurrentPlayerData.mPlayerActTasks;
        var actTaskList = playerActTask.mPlayerActTasks;
        
        for (int j = 0; j < actTaskList.Count; j++)
        {
            ActTask actTask = actTaskList[j];
            // Uses the same list and time-window matching as CheckActivityMission, so exactly the
            // tasks it checks are marked.
            if (actTask.TaskList == taskList || (taskList == ActTask.TaskLists.Activity && actTask.TaskList == default(ActTask.TaskLists)))
            {
                DateTime startTime = actTask.StartTime;
                DateTime endTime = actTask.EndTime;
                if (Watch.Instance.Now < startTime || Watch.Instance.Now > endTime)
                {
                    continue;
                }
                if (!PlayerPrefs.HasKey(actTask.Id))
                {
                    // Storing any value under the task Id marks it seen. CheckActivityMission then
                    // stops flagging it unless the task is complete.
                    PlayerPrefs.SetInt(actTask.Id, 1);
                }
            }
        }
    }
    
    public static void EnterArena(Britero.Scene scene, Int32 type)
    {
        // The level check runs before any request, so a locked arena sends nothing and only shows
        // the prompt.
        if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.Arena))
        {
            return;
        }

        HttpClient.GetPvpInfo((JsonData jsonData)=>{
            // Player data is updated from the response before the scene changes, so the arena
            // scene reads fresh data. Nothing happens until the callback runs.
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

            // Type 0 switches scenes directly. Any other value returns to HomeScene with
            // ChallengeHomeScene listed before the arena scene.
            if (type == 0)
            {
                SceneManager.Instance.ChangeToScene("ArenaBaseScene"); 
            }
            else
            {
                List<String> backList = new List<string>();
                backList.Add("ChallengeHomeScene");
                backList.Add("ArenaBaseScene");
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", backList);
            }  
       });
    }
    
    public static void EnterBloodWar(Britero.Scene scene, Int32 type)
    {
        if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.BloodWar))
        {
            return;
        }

        HttpClient.GetPlayerBloodWarState((JsonData jsonData)=>{
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

            PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
            // The helper picks which blood war scene to open from the freshly updated state; the
            // same state object is also handed to that scene through its args.
            string bloodWarSceneName = BloodWarHelper.GetBloodWarSceneName(playerBloodWarState);
            
            Dictionary<String, object> sceneArgs = new Dictionary<string, object>();
            sceneArgs["playerBloodWarState"] = playerBloodWarState;
            if (type == 0)
            {
                SceneManager.Instance.ChangeToScene(bloodWarSceneName, null, sceneArgs);
            }    
            else
            {
                List<String> backList = new List<string>();
                backList.Add("ChallengeHomeScene");
                backList.Add(bloodWarSceneName);
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", backList, null, sceneArgs);
            }
       });
    }
    
    public static void EnterWorldBoss(Britero.Scene scene, Int32 type)
    {
        if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.WorldBoss))
        {
            return;
        }

        HttpClient.PreWorldBossInfo((JsonData jsonData)=>{
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            // The window comes from this response's beginTime and endTime values, read as longs
            // and converted by Watch.
            DateTime startTime = Watch.LongToDateTime((long)jsonData["beginTime"]); 
            DateTime endTime = Watch.LongToDateTime((long)jsonData["endTime"]);
            
            DateTime now = Watch.Instance.Now;
            PlayerWorldBoss playerWorldBossData = GameData.Instance.CurrentPlayerData.mPlayerWorldBoss;
            long damage = playerWorldBossData.Damage;
            String sceneName;
            // The campaign scene opens only inside [begin, end) and only if the player already has
            // damage recorded. Otherwise the home scene opens, for example before the start or
            // with zero damage.
            if (now >= startTime && now < endTime && damage > 0)
            {
                sceneName = "WorldBossCampaignScene";
            }
            else
            {
                sceneName = "WorldBossHomeScene";
            }
                    
            Dictionary<String, object> sceneArgs = new Dictionary<string, object>();
            // The raw response is passed to whichever scene opens.
            sceneArgs["preWorldBossData"] = jsonData;
            if (type == 0)
            {
                SceneManager.Instance.ChangeToScene(sceneName, null, sceneArgs);
            }
            else
            {
                List<String> backList = new List<string>();
                backList.Add("ChallengeHomeScene");
                backList.Add(sceneName);
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", backList, null, sceneArgs);
            }
        });
    }
    
    public static void EnterLootFragment(Britero.Scene scene, Int32 type)
    {
        if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.LootFragment))
        {
            return;
        }

        HttpClient.GetFragmentSelf((JsonData jsonData)=>{
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            Dictionary<String, object> sceneArgs = new Dictionary<string, object>();
    	    // Both navigation paths receive a "reinit" flag of 0 in their scene args.
    	    sceneArgs["reinit"] = 0;
            if (type == 0)
            {       
                 
            	SceneManager.Instance.ChangeToScene("LootFragmentBaseScene", null, sceneArgs);
            }
            else
            {
                List<String> backList = new List<string>();
                backList.Add("ChallengeHomeScene");
                backList.Add("LootFragmentBaseScene");
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", backList, null, sceneArgs);
            }
        });
    }
    
    public static void EnterLootOilField(Britero.Scene Scene, Int32 type)
    {    
        if (!CheckLevelUnlocked(Scene, DataMgr.LevelUnlockType.LootOil))
        {
            return;
        }

        HttpClient.GetAllOilField((JsonData jsonData) =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            Dictionary<String, object> sceneArgs = new Dictionary<string, object>();
	        // Same "reinit" value of 0 as the fragment scene, passed on both navigation paths.
	        sceneArgs["reinit"] = 0;
            if (type == 0)
            {
                SceneManager.Instance.ChangeToScene("LootOilFieldHomePageScene", null, sceneArgs);
            }
            else
            {
                List<String> backList = new List<string>();
                backList.Add("ChallengeHomeScene");
                backList.Add("LootOilFieldHomePageScene");
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", backList, null, sceneArgs);
            }
        });
    }
    
    public static void EnterLootCash(Britero.Scene Scene)
    {
         if (!CheckLevelUnlocked(Scene, DataMgr.LevelUnlockType.CashBoss))
        {
            return;
        }
        
    	// No server fetch and no navigation type here; the scene opens right after the level
    	// check.
    	SceneManager.Instance.ChangeToScene("LootCashScene");
    }
    
    public static void EnterMissileExpInstance(Britero.Scene Scene)
    {
        if (!CheckLevelUnlocked(Scene, DataMgr.LevelUnlockType.MissileExpInstance))
        {
            return;
        }
        
    	// Opens the missile experience scene once its level gate passes.
    	SceneManager.Instance.ChangeToScene("MissileExpInstance");
    }
    
    public static void EnterFighterExpInstance(Britero.Scene Scene)
    {
    	if (!CheckLevelUnlocked(Scene, DataMgr.LevelUnlockType.FighterExpInstance))
        {
            return;
        }
        
    	// Opens the fighter experience scene once its level gate passes.
    	SceneManager.Instance.ChangeToScene("FighterExpInstance");
    }

    public static void EnterResearch(Britero.Scene scene, Int32 type)
    {
        // Uses the lowest research level as the gate instead of a LevelUnlockType entry.
        if (!CheckReasearchUnlock(scene))
        {
            return;
        }

        if (type == 0)
        {
            SceneManager.Instance.ChangeToScene("ResearchListScene");
        }
        else
        {
            // This overload takes a single scene name instead of a back list.
            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "ResearchListScene");
        }   
    }
    
    public static List<string> GetDropList(string key)
    {
    	Dictionary<String, List<String>> levelDropMap = DataMgr.Instance.LevelDropMap;
        // An unknown key returns null, not an empty list. A found list is DataMgr's own instance,
        // so changing it changes the shared map.
        if (levelDropMap.ContainsKey(key))
        {
            return levelDropMap[key];
        }
        return null;
    }
    
    /// <summary>
    /// Walks the level table in order. Rows the player has reached add their experience for this
    /// rating to both minExp and maxExp. The first unreached row sets level to its index, adds its
    /// experience minus 1 to maxExp only, and stops. If every row is reached, level is the last
    /// index and maxExp equals minExp.
    /// </summary>
    public static void GetMissileMaxLevelAndExp(int rating, out int level, out long maxExp, out long minExp)
    {
    	int playerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
        JsonData missileLevelExps = DataMgr.Instance.MissileLevelExpData;
        
        level = 0;
        maxExp = 0;
        minExp = 0;
        for(Int32 i = 0; i < missileLevelExps.Count; i++)
    	{
    		// Example with need_level 1, 10, 20 and experience 100, 200, 300 at level 12: the
    		// first two rows give min 300 and max 300, and the third gives level 2 and max 599.
    		if(playerLevel < (int)missileLevelExps[i]["need_level"])
        	{
        		level = i;
        		// 注意这里为什上限是exp-1, 这是由需求确定的，防止同时玩家升级进阶导致上限减少且等于当前经验值，然后Slider分母为0.
        		maxExp += (int)missileLevelExps[i]["rating_" + rating + "_exp"] - 1;
        		break;
        	}
        	else
        	{
	           	level = i;
        		maxExp += (int)missileLevelExps[i]["rating_" + rating + "_exp"];
        		minExp += (int)missileLevelExps[i]["rating_" + rating + "_exp"];
        	}
        }
    }
    
    public static void FillPlayerExpBar(PlayerInfo playerInfo, Slider slider_exp, Text txt_exp)
    {
    	// fill exp bar
        JsonData levels = DataMgr.Instance.PlayerLevelExps;
        // The bar spans from the experience total for the current level to the total for the next
        // level.
        long minExp = DataMgr.Instance.GetPlayerLevelExp(playerInfo.level);
        long maxExp = 0;
        // At or past the end of the level table, the player's current experience becomes the top
        // of the bar, so the bar shows full whenever experience exceeds the level's base.
        if (playerInfo.level >= levels.Count)
        {
            maxExp = playerInfo.exp;
        }
        else
        {
            maxExp = DataMgr.Instance.GetPlayerLevelExp(playerInfo.level + 1);
        }

        if (slider_exp != null)
        {
            // With a level base of 1000, next level at 1500 and experience 1200, the value is 200
            // / 500 = 0.4 and the text reads "200 / 500".
            float val = (float)(playerInfo.exp - minExp) / (float)(maxExp - minExp);
            slider_exp.value = val;
        }

        if (txt_exp != null)
        {
            txt_exp.text = String.Format("{0} / {1}", playerInfo.exp - minExp, maxExp - minExp);
        }
    }
    
    public static string GetSeriesName(int series)
    {
        // Series numbers 0 to 3 map to localized names; any other value gives an empty string.
        switch (series)
        {
            case 0:
                return TextData.Instance["china"];
            case 1:
                return TextData.Instance["usa"];
            case 2:
                return TextData.Instance["russia"];
            case 3:
                return TextData.Instance["united"];
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Fills a list with one cell of cellPrefab's size for each item, in two rows filled column by
    /// column (the list scrolls sideways), and ends it.
    /// </summary>
    public static void FillTwoRowList(DynamicList list, ScrollRect scrollRect, IList items, string cellPrefab)
    {
        list.ClearList();
        // Cell size comes from the prefab's RectTransform, so every cell is placed with the
        // prefab's width and height.
        Rect cellRect = ((GameObject)PrefabManager.Instance.GetPrefab(cellPrefab)).GetComponent<RectTransform>().rect;
        float margin = 10f;
        for (int i = 0; i < items.Count; i++) {
            // Item i goes to column i / 2 and row i % 2, and x and y are cell centres. For a
            // 100×80 cell with a margin of 10, item 3 gets column 1 and row 1, so x = 10 + 110 +
            // 50 = 170 and y = -(10 + 90 + 40) = -140.
            float x = margin + (i / 2) * (cellRect.width + margin) + cellRect.width / 2;
            float y = -(margin + (i % 2) * (cellRect.height + margin) + cellRect.height / 2);
            list.AddCell(items[i], x, y, cellRect.width, cellRect.height, 0.5f, 0.5f);
        }
        // Rounds up, so an odd count still gets its last column; 5 items give 3 columns.
        int columns = (items.Count + 1) / 2;
        // Content width covers every column plus a trailing margin, for example 3 × 110 + 10 =
        // 340; the content's height is left as it was.
        list.EndFillList(new Vector2(columns * (cellRect.width + margin) + margin, scrollRect.content.sizeDelta.y), -1);
    }
}
