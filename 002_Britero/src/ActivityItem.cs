/*
 * Builds and fills one reward icon cell for the activity pages. Create instantiates the cell
 * prefab and caches its widgets; Refresh then shows a reward given as a type id and amount.
 * Refresh derives the reward category from the type id, picks the background, icon and name
 * colour, and prepares a ShowDetailAction that pushes the matching detail scene. The button stays
 * disabled unless the caller asks for the detail action and the category produced one. Select and
 * Deselect toggle the highlight using colours captured in Create and Refresh, so Refresh must run
 * before Deselect can restore the name colour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

public class ActivityItem
{
	private CanvasGroup m_canvsGroup;
	private Image m_imgEffect;
	private Image m_imgBg;
	private Image m_imgIcon;
	private Text m_txtItemName;
	private Text m_txtItemPart;
	private Image m_imgBlackBig;
	private Image m_imgBlackSmall;
	private Image m_imgMaterialIcon;
	private Button m_btnItem;
	private Text m_txtValue;
	private Image m_imgNumberBg;
	private Text m_txtAmount;
	/// <summary>
	/// Static, so every ActivityItem shares it. Each Create overwrites it with the big black
	/// image's colour from the newly built cell, and Deselect restores that value.
	/// </summary>
	private static  Color s_defaultBgColor;
	/// <summary>
	/// Name colour chosen by the last Refresh, kept so Deselect can undo the black text that Select
	/// sets.
	/// </summary>
	private Color m_nameColor;

	/// <summary>
	/// 按钮响应函数
	/// </summary>
	/// <value>The show detail action.</value>
	public UnityEngine.Events.UnityAction ShowDetailAction
	{
		get;
		private set;
	}

	#region Static Methods
	/// <summary>
	/// 获取ActivityItem的尺寸
	/// </summary>
	public static Rect GetItemCellRect()
	{
		// Reads the size from the prefab asset without instantiating it, so list layouts can be
		// computed before any cell exists.
		GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/activity/activity_element_cell") as GameObject;
		return cellPrefab.GetComponent<RectTransform>().rect;
	}
	#endregion


	#region Public methods

	/// <summary>
	/// 创建activity_element_cell
	/// </summary>
	/// <returns>The create.</returns>
	/// <param name="scene">Scene.</param>
	/// <param name="parent">Parent.</param>
	public GameObject Create (Scene scene, GameObject parent)
	{
		GameObject rootObj = scene.InstantiatePrefab (parent, "UI/activity/activity_element_cell", true);
		m_canvsGroup = rootObj.GetComponent<CanvasGroup> ();
		m_imgEffect = Scene.FindChildObject (rootObj, "img_effect").GetComponent<Image> ();
		m_imgBg = Scene.FindChildObject (rootObj, "img_bg").GetComponent<Image> ();
		m_imgIcon = Scene.FindChildObject (rootObj, "img_icon").GetComponent<Image> ();
		m_txtItemName = Scene.FindChildObject (rootObj, "txt_item_name").GetComponent<Text> ();
		m_txtItemPart = Scene.FindChildObject (rootObj, "txt_item_part").GetComponent<Text> ();
		m_imgBlackBig = Scene.FindChildObject (rootObj, "_img_black_big").GetComponent<Image> ();
		m_imgBlackSmall = Scene.FindChildObject (rootObj, "img_black_small").GetComponent<Image> ();
		m_imgMaterialIcon = Scene.FindChildObject (rootObj, "img_material_icon").GetComponent<Image> ();
		m_btnItem = Scene.FindChildObject (rootObj, "btn_item").GetComponent<Button> ();
		m_txtValue = Scene.FindChildObject (rootObj, "txt_value").GetComponent<Text> ();
		m_imgNumberBg = Scene.FindChildObject (rootObj, "img_number_bg").GetComponent<Image> ();
		m_txtAmount = Scene.FindChildObject (rootObj, "txt_amount").GetComponent<Text> ();
		// Captured before any Select call changes this colour.
		s_defaultBgColor = m_imgBlackBig.color;

		return rootObj;
	}

	/// <summary>
	/// ActivityItem选中操作
	/// </summary>
	public void Select ()
	{
		m_imgEffect.gameObject.SetActive (true);
		m_imgBlackBig.color = Color.white;
		m_txtItemName.color = Color.black;
	}
	
	/// <summary>
	/// ActivityItem不被选中
	/// </summary>
	public void Deselect ()
	{
		m_imgEffect.gameObject.SetActive (false);
		m_imgBlackBig.color = s_defaultBgColor;
		m_txtItemName.color = m_nameColor;
	}

	/// <summary>
	/// 初始化ActivityItem一般物品
	/// </summary>
	/// <param name="typeId">Type identifier.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="addShowDetailAction">If set to <c>true</c> add show detail action.</param>
	public void Refresh (string typeId, int amount, bool addShowDetailAction = false)
	{
		m_txtItemName.text = GameUtils.GetNameByTypeId (typeId);

		// Amounts below 1000 go in the badge text with its number background; larger ones go in
		// the plain value text. So 999 shows the badge and 1000 shows the value text.
		if (amount < 1000) // 3位
		{
			m_txtAmount.text = string.Empty + amount;
			m_imgNumberBg.gameObject.SetActive (true);
			m_txtValue.gameObject.SetActive (false);
		}
		else 
		{
			m_txtValue.text = string.Empty + amount;
			m_txtValue.gameObject.SetActive (true);
			m_imgNumberBg.gameObject.SetActive (false);
		}

		// Clears state left by an earlier reward before the category branch fills it: part label
		// hidden, button disabled, detail action cleared.
		m_txtItemPart.gameObject.SetActive (false);
		DisableButton ();
		ShowDetailAction = null;

		// The category is the type id minus its last four characters, parsed as an integer; for
		// example "1230045" yields 123, which is compared with the codes in DataMgr.TypeData. Ids
		// shorter than four characters make Substring throw, and a non-numeric prefix makes
		// int.Parse throw.
		int type = int.Parse (typeId.Substring (0, typeId.Length - 4));

		//导弹
		if (type == (int)DataMgr.Instance.TypeData ["missile"])
		{
			// The dummy object is built from the type id alone and is captured by the detail
			// closure, so the detail scene receives this same object.
			Missile dummyMissile = Missile.MakeDummyMissile (typeId);
			m_imgBg.sprite = UIUtils.GetMissileBgSprite (dummyMissile);
			m_imgIcon.sprite = UIUtils.GetMissileIconSprite (dummyMissile);
			m_txtItemName.color = UIUtils.GetRatingColor ((int)dummyMissile.StaticData ["rating"]);
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["missile"] = dummyMissile;
				para ["no_button"] = 1;
				
				SceneManager.Instance.PushScene ("MissileInformationScene", 
				                                 null, 
				                                 para);
			};
		}
		//装备
        else if (type == (int)DataMgr.Instance.TypeData["equipment_cannon"] || type == (int)DataMgr.Instance.TypeData["equipment_coat"] || type == (int)DataMgr.Instance.TypeData["equipment_armor"])
		{
			Equipment dummyEquipment = Equipment.MakeDummyEquipment (typeId);
			m_imgBg.sprite = UIUtils.GetEquipmentBgSprite (dummyEquipment);
			m_imgIcon.sprite = UIUtils.GetEquipmentIconSprite (dummyEquipment);
			m_txtItemName.color = UIUtils.GetRatingColor ((int)dummyEquipment.StaticData ["rating"]);
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["equipment"] = dummyEquipment;
				para ["no_button"] = 1;
				
				SceneManager.Instance.PushScene ("EquipmentInformationScene", 
				                                 null, 
				                                 para);
			};
		}
		//战机
		else if(type == (int)DataMgr.Instance.TypeData["fighter"])
		{
			Fighter dummyFighter = Fighter.MakeDummyFighter (typeId);
			int rating = (int)dummyFighter.StaticData ["rating"];
			// Fighters get a background picked by rating rather than by the fighter object.
			m_imgBg.sprite = UIUtils.GetIconBgSpriteByRating (rating);
			m_imgIcon.sprite = UIUtils.GetFighterIconSprite (dummyFighter);
			m_txtItemName.color = UIUtils.GetRatingColor (rating);
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["fighter"] = dummyFighter;
				para ["op"] = GameOpType.Op_ShowDetail_Only;
				
				SceneManager.Instance.PushScene ("FighterInfo", 
				                                 null, 
				                                 para);
			};
		}
		//战机转换材料
		else if(type == (int)DataMgr.Instance.TypeData["fighter_material"])
		{
			FighterMaterial dummyMaterial = FighterMaterial.MakeDummyFighterMaterial (typeId);
			// A fighter material is drawn with its DummyFighter's rating and icon, plus the small
			// black overlay and material icon. Its detail opens that fighter's info.
			Fighter dummyFighter = dummyMaterial.DummyFighter;
			int rating = (int)dummyFighter.StaticData ["rating"];
			m_imgBg.sprite = UIUtils.GetIconBgSpriteByRating (rating);
			m_imgIcon.sprite = UIUtils.GetFighterIconSprite (dummyFighter);
			m_txtItemName.color = UIUtils.GetRatingColor (rating);
			m_imgBlackSmall.gameObject.SetActive (true);
			m_imgMaterialIcon.gameObject.SetActive (true);
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["fighter"] = dummyFighter;
				para ["op"] = GameOpType.Op_ShowDetail_Only;
				
				SceneManager.Instance.PushScene ("FighterInfo", 
				                                 null, 
				                                 para);
			};
		}
		//道具
		else if(type == (int)DataMgr.Instance.TypeData["item"])
		{
			Item item = Item.MakeDummyItem (typeId);
			m_imgBg.sprite = UIUtils.GetItemBgSprite (item);
			m_imgIcon.sprite = UIUtils.GetItemIconSprite (item);
			
			//道具宝箱，显示宝箱预览
			if (item.Type == 2)
			{
				ShowDetailAction = () => 
				{
					Dictionary<string, object> para = new Dictionary<string, object> ();
					para ["content"] = (string)item.StaticData ["content"];
					SceneManager.Instance.PushScene ("ChooseBagPreviewScene", 
					                                 null, 
					                                 para);
				};
			}
		}
		//礼包宝箱
		else if(type == (int)DataMgr.Instance.TypeData["gift_package"])
		{
			Item item = Item.MakeDummyItem (typeId);
			m_imgBg.sprite = UIUtils.GetItemBgSprite (item);
			m_imgIcon.sprite = UIUtils.GetItemIconSprite (item);
			
			
			// Gift packages always get a detail action that lists their content under the
			// gift_information title.
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["content"] = (string)item.StaticData ["content"];
				para ["title"] = TextData.Instance ["gift_information"];
				SceneManager.Instance.PushScene ("ItemPackScene", 
				                                 null, 
				                                 para);
			};
		}
		//金钱
		else if(type == (int)DataMgr.Instance.TypeData ["gold"]
		        || type == (int)DataMgr.Instance.TypeData ["gold_vip"]
		        || type == (int)DataMgr.Instance.TypeData ["money"]
		        || type == (int)DataMgr.Instance.TypeData ["pvp_point"])
		{
			// Currency-like rewards take their sprites straight from the type id and get no detail
			// action; this branch does not set the name colour.
			m_imgBg.sprite = UIUtils.GetItemBgSprite (typeId);
			m_imgIcon.sprite = UIUtils.GetItemIconSprite (typeId);
		}
		//导弹碎片
		else if(type == (int)DataMgr.Instance.TypeData ["missile_fragment"])
		{
			JsonData dummyJson = DataMgr.Instance.FragmentType;
			// Fragments are looked up in DataMgr.FragmentType by their own type id. The entry
			// gives the whole missile's id and the part number, and the cell shows that missile's
			// art and name plus the part label.
			JsonData jo = dummyJson[typeId];
			string missileTypeId = (string)jo["id_missile"];

			Missile dummyMissile = Missile.MakeDummyMissile (missileTypeId);
			m_imgBg.sprite = UIUtils.GetMissileBgSprite (dummyMissile);
			m_imgIcon.sprite = UIUtils.GetMissileIconSprite (dummyMissile);
			m_txtItemName.color = UIUtils.GetRatingColor ((int)dummyMissile.StaticData ["rating"]);
			m_txtItemPart.text = TextData.Instance ["fragment"] + (int)jo["part"];
			m_txtItemPart.gameObject.SetActive (true);
			m_txtItemName.text = GameUtils.GetNameByTypeId (missileTypeId);
			
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["missile"] = dummyMissile;
				para ["no_button"] = 1;
				
				SceneManager.Instance.PushScene ("MissileInformationScene", 
				                                 null, 
				                                 para);
			};

		}
		//装甲碎片
		else if(type == (int)DataMgr.Instance.TypeData ["equipment_armor_fragment"])
		{

			JsonData dummyJson = DataMgr.Instance.FragmentType;
			JsonData jo = dummyJson[typeId];
			// Armour fragments read their equipment type id from the same id_missile field that
			// missile fragments use.
			string itemKey = (string)jo["id_missile"];
			
			Equipment dummyEquipment = Equipment.MakeDummyEquipment (itemKey);
			m_imgBg.sprite = UIUtils.GetEquipmentBgSprite (dummyEquipment);
			m_imgIcon.sprite = UIUtils.GetEquipmentIconSprite (dummyEquipment);
			m_txtItemName.color = UIUtils.GetRatingColor ((int)dummyEquipment.StaticData ["rating"]);
			m_txtItemPart.text = TextData.Instance ["fragment"] + (int)jo["part"];
			m_txtItemPart.gameObject.SetActive (true);
			m_txtItemName.text = GameUtils.GetNameByTypeId (itemKey);
			
			ShowDetailAction = () => 
			{
				Dictionary<string, object> para = new Dictionary<string, object> ();
				para ["equipment"] = dummyEquipment;
				para ["no_button"] = 1;
				
				SceneManager.Instance.PushScene ("EquipmentInformationScene", 
				                                 null, 
				                                 para);
			};
		}

		// Sizes both images to their new sprites; a type that matches no branch keeps the previous
		// sprites.
		m_imgBg.SetNativeSize ();
		m_imgIcon.SetNativeSize ();

		// Saved after the branches so Deselect restores the rating colour chosen above.
		m_nameColor = m_txtItemName.color;
		
		// The button is enabled only when the caller asks for it and the category produced a
		// handler.
		if (addShowDetailAction && null != ShowDetailAction)
		{
			SetButtonAction (ShowDetailAction);
		}
	}

	public void Refresh (ActSignInBonusData signInBonus, bool addShowDetailAction = false)
	{
		Refresh (signInBonus.bonusId, signInBonus.bonusNum, addShowDetailAction);

		// A claimed sign-in bonus is drawn at half opacity with its button disabled, even if a
		// detail action was requested.
		if (signInBonus.hasGet)
		{
			DisableButton ();
			m_canvsGroup.alpha = 0.5f;
		}
	}

	/// <summary>
	/// 启用按钮，并设置按钮action
	/// </summary>
	/// <param name="action">Action.</param>
	public void SetButtonAction (UnityEngine.Events.UnityAction action)
	{
		m_btnItem.enabled = true;
		// Re-enables the button that Refresh disables, then registers the action through
		// Scene.AddButtonAction.
		Scene.AddButtonAction (m_btnItem, action, true);
	}

	/// <summary>
	/// 停用按钮
	/// </summary>
	public void DisableButton ()
	{
		m_btnItem.enabled = false;
	}
	#endregion
}
