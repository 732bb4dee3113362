/*
 * Lets the player pick up to five missiles to consume into one target missile and send the upgrade
 * to the server. Enter takes the target missile, and optionally a flag that clears the picks, then
 * reads the level and experience bounds for the target's rating. RefreshData then redraws every
 * part of the screen from the pick list. Empty slots open MissileSelectScene and hand it the same
 * list object, filled slots remove their missile, and auto-choose fills the list from the player's
 * missiles. Confirm checks experience overflow, cash and high-rating picks before the request, and
 * reloads the target missile from the updated player data.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class MissileUpgradeScene : Britero.Scene
{
	/// <summary>
	/// This is the slot count for consumed missiles.
	/// </summary>
	private const int MAX_EXPEND_MISSILE_NUMBER = 5;
	
	private GameObject m_panExpend;
	private Text m_txtExpendCash;
	private Text m_txtExpendMissileNum;
	private ScrollRect m_scrollMissileScroll;
	private GameObject m_panDownIconRight;
	private Button m_btnConfirm;
	private Button m_btnAutoChoose;

	private MissileInformationPan m_missileInformationPan;
	
	private Missile m_missile;
	/// <summary>
	/// Missiles picked for consumption. The list object is handed to MissileSelectScene, so it is
	/// not recreated between entries.
	/// </summary>
	private List<Missile> m_expendMissileList;
	
	/// <summary>
	/// Filled-slot cells, indexed by slot. They are created only when needed, never removed, and
	/// switched on and off instead.
	/// </summary>
	private List<MissileCellPan> m_missileCellPanList;
	/// <summary>
	/// Empty-slot cells, indexed by slot in the same way as the filled cells, so slot i uses entry
	/// i of whichever list applies.
	/// </summary>
	private List<MissileCellEmptyPan> m_missileCellEmptyPanList;
	
	/// <summary>
	/// Bounds from UIUtils.GetMissileMaxLevelAndExp for the target's rating. m_maxExp is the
	/// overflow threshold on confirm, and m_minExp stops new picks once current plus pending
	/// experience reaches it.
	/// </summary>
	private int m_maxLevel;
	private long m_maxExp;
	private long m_minExp;

	public MissileUpgradeScene()
	{
		CacheGroupName = "missile";
	}

	override public GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Missile/missile_upgrade");
		AddButtonAction("btn_back", () => {
			Britero.SceneManager.Instance.GoBack();
		});
		
		m_panExpend = FindChildObject("pan_expend");
		m_txtExpendCash = FindChildObject("txt_expend_cash").GetComponent<Text>();
		m_txtExpendMissileNum = FindChildObject("txt_expend_missile_num").GetComponent<Text>();
		m_scrollMissileScroll = FindChildObject("scroll_missile_scroll").GetComponent<ScrollRect>();
		m_panDownIconRight = FindChildObject("pan_down_icon_right");
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnAutoChoose = FindChildObject("btn_auto_choose").GetComponent<Button>();
		
		m_scrollMissileScroll.onValueChanged.RemoveAllListeners();
		// The arrow shows while the vertical normalized position is above 0, meaning the list is
		// not scrolled to the bottom.
		m_scrollMissileScroll.onValueChanged.AddListener((Vector2 data) => {
            m_panDownIconRight.SetActive(data.y > 0);
        });

		AddButtonAction("btn_confirm", OnDoubleConfirm);
		AddButtonAction("btn_auto_choose", OnAutoChoose);
		
		// The information panel is built separately, then takes the placeholder's position,
		// rotation, scale and anchors so it appears where the placeholder is.
		m_missileInformationPan = new MissileInformationPan();
		GameObject missileInfomationPan = m_missileInformationPan.Create(this);
		GameObject holder = FindChildObject("holder_missile_information");
		RectTransform infoPanRect = missileInfomationPan.transform as RectTransform;
		RectTransform holderRect = holder.transform as RectTransform;
		infoPanRect.localPosition = holderRect.localPosition;
		infoPanRect.localRotation = holderRect.localRotation;
		infoPanRect.localScale = holderRect.localScale;
		infoPanRect.anchorMin = holderRect.anchorMin;
		infoPanRect.anchorMax = holderRect.anchorMax;
		
		m_expendMissileList = new List<Missile>();
		m_missileCellPanList = new List<MissileCellPan>();
		m_missileCellEmptyPanList = new List<MissileCellEmptyPan>();

		return RootObject;
	}

	override public void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		Britero.SceneManager.Instance.AddSharedScene("TopBlackBg");
		Britero.SceneManager.Instance.AddSharedScene("LoginBg");
		Britero.SceneManager.Instance.AddSharedScene("TopInfoBar");

		if (data != null)
		{
			if (data.ContainsKey("missile"))
				m_missile = (Missile) data["missile"];

			// Without isReinit the earlier picks stay, so coming back from the selection scene
			// keeps them.
			if (data.ContainsKey("isReinit") && (bool) data["isReinit"])
				m_expendMissileList.Clear();
		}
		
		// m_missile must already be set by this call or an earlier Enter, because it is read here
		// without a null check.
		UIUtils.GetMissileMaxLevelAndExp((int) m_missile.StaticData["rating"], out m_maxLevel, out m_maxExp, out m_minExp);
		RefreshData();
	}
	
	override public void Exit()
	{
		act.SetTrigger("out");
	}

	private void UpdateWarning()
	{
		int size = m_expendMissileList.Count;
		if (size > 0)
		{
			m_panExpend.SetActive(true);
			
			int money = 0;
			for (int i = 0; i < size; i++)
			{
				int rating = (int) m_expendMissileList[i].StaticData["rating"];
				// The cost comes from the row for the missile's level, under a key built from its
				// rating: a rating-3 missile at level 2 reads row 2, "rating_3_money".
				money += (int) DataMgr.Instance.MissileLevelExpData[m_expendMissileList[i].Level]["rating_" + rating + "_money"];
			}
			m_txtExpendCash.text = money.ToString();
			m_txtExpendMissileNum.text = size.ToString();
		}
		else
		{
			m_panExpend.SetActive(false);
		}
	}
	
	private void UpdateMissileScrollRect()
	{
		int dataSize = m_expendMissileList.Count;
		int linkSize = m_missileCellPanList.Count;
		int emptySize = m_missileCellEmptyPanList.Count;
		// All five slots are laid out on every call, filled first and empty after.
		for (int i = 0; i < MAX_EXPEND_MISSILE_NUMBER; i++)
		{
			GameObject obj = null;
			MissileCellPan pan = null;
			MissileCellEmptyPan emptyPan = null;
			if (i < dataSize)
			{
                if (i < linkSize)
                {
					pan = m_missileCellPanList[i];
					pan.SetActive(true);
                }
                else
                {
					pan = new MissileCellPan();
					pan.Create(this, m_scrollMissileScroll.content.gameObject);
					m_missileCellPanList.Add(pan);
                }
				
				obj = pan.ObjectInstance;

				if (i < emptySize)
					m_missileCellEmptyPanList[i].SetActive(false);
			}
			else
			{
				if (i < emptySize)
                {
					emptyPan = m_missileCellEmptyPanList[i];
					emptyPan.SetActive(true);
                }
                else
                {
					emptyPan = new MissileCellEmptyPan();
					emptyPan.Create(this, m_scrollMissileScroll.content.gameObject);
					m_missileCellEmptyPanList.Add(emptyPan);
                }
				
				obj = emptyPan.ObjectInstance;

				if (i < linkSize)
					m_missileCellPanList[i].SetActive(false);
			}
			
			// Slots 0 to 2 form the first line, using rows 0 to 2. Slots 3 and 4 form the second
			// line, and slot 4 is moved to row 2, so the second line has only an outer left and an
			// outer right cell.
			int column = i / 3;
			int row = i % 3;
            if (column == 1 && row == 1)
                row = 2;
            float width, height, xx, yy;
            width = obj.GetComponent<RectTransform>().rect.width;
            height = obj.GetComponent<RectTransform>().rect.height;
            // Row 0 gives x = -0.75w, row 1 gives x = 0 and row 2 gives x = +0.75w, so
            // neighbouring cells overlap by a quarter of a width.
            xx = (row - 1) * width * 0.75f;
			// For column 0, row 0 gives y = -(C/2 + h/2) + h, and row 1 sits a further h/2 lower.
			// For column 1, y = -(C/2 + h/2), which is one cell height below the row 0 cell.
			yy = -(m_scrollMissileScroll.content.rect.height / 2 + height / 2) - ((column - 1) * height + row % 2 * (height / 2));

			if (i < dataSize)
			{
				Missile missile = m_expendMissileList[i];
				// The callback captures this slot's missile object, so removing it still works
				// after the list has changed.
				pan.RefreshData(missile, () => {
					m_expendMissileList.Remove(missile);
					RefreshData();
				});
				obj.transform.localPosition = new Vector3(xx, yy);
			}
			else
			{
				emptyPan.RefreshData(true, null, () => {
					// Picks from an empty slot are refused at the maximum level, or when the
					// current picks already reach m_minExp.
					if (m_maxLevel <= m_missile.Level)
					{
						UIUtils.ShowPrompt(this, "reach_missile_max_level");
						return;
					}
					
					long totalExp = 0;
					for (int j = 0; j < m_expendMissileList.Count; j++)
					{
						totalExp += GetMissileExpGain(m_expendMissileList[j]);
					}
					
					if (m_minExp <= m_missile.Exp + totalExp)
					{
						UIUtils.ShowPrompt(this, "can_not_add_more_missile");
						return;
					}
					
					Dictionary<string, object> data = new Dictionary<string, object>();
					data["missile"] = m_missile;
					data["expendMissileList"] = m_expendMissileList;
					Britero.SceneManager.Instance.ChangeToScene("MissileSelectScene", null, data);
				});
				obj.transform.localPosition = new Vector3(xx, yy);
			}
		}
	}

	/// <summary>
	/// Sums the pending experience and redraws the information panel, cost panel, slots and buttons
	/// in that order. Every change to the pick list ends here.
	/// </summary>
	private void RefreshData()
	{
		int expUpgradeAdd = 0;
		
		for (int i = 0; i < m_expendMissileList.Count; i++)
		{
			expUpgradeAdd += GetMissileExpGain(m_expendMissileList[i]);
		}
		
		m_missileInformationPan.RefreshData(m_missile, expUpgradeAdd);
		UpdateWarning();
		UpdateMissileScrollRect();
		UpdateButtonState();
	}

	/// <summary>
	/// When exp_missile is 0, the gain comes from the level table row under "rating_N_exp_gain".
	/// Any other value makes the missile give its fixed static "exp" instead.
	/// </summary>
	public static int GetMissileExpGain(Missile missile)
	{
		if ((int) missile.StaticData["exp_missile"] == 0)
		{
			int rating = (int) missile.StaticData["rating"];
			return (int) DataMgr.Instance.MissileLevelExpData[missile.Level]["rating_" + rating + "_exp_gain"];
		}
		else
		{
			return (int) missile.StaticData["exp"];
		}
	}
	
	private void OnDoubleConfirm()
	{
		long totalExp = 0;
		for (int i = 0; i < m_expendMissileList.Count; i++)
		{
			totalExp += GetMissileExpGain(m_expendMissileList[i]);
		}
		// Example: current exp 900, pending 300, m_maxExp 1000 gives delta 200, which goes into
		// the overflow dialog. A delta of 0 or less skips the dialog.
		long delta = m_missile.Exp + totalExp - m_maxExp;
		if (delta > 0)
		{
			UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["missile_exp_overflow"], delta), () => {
				// The top scene is popped before OnConfirm runs.
				Britero.SceneManager.Instance.PopScene();
				OnConfirm();
			});
		}
		else
		{
			OnConfirm();
		}
	}
	
	private void OnConfirm()
	{	
		int size = m_expendMissileList.Count;
		
		//预计消耗金钱
		int money = 0;
		for (int i = 0; i < size; i++)
		{
			int rating = (int) m_expendMissileList[i].StaticData["rating"];
			money += (int) DataMgr.Instance.MissileLevelExpData[m_expendMissileList[i].Level]["rating_" + rating + "_money"];
		}
		// When cash is short, a prompt is shown and no request is sent.
		if (money > GameData.Instance.CurrentPlayerData.mPlayerInfo.cash)
		{
			GameObject iconObj = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
			iconObj.AddComponent<PromptUpdate>();
			iconObj.SendMessage("init", TextData.Instance["not_enough_cash"]);
			return;
		}
		
		JsonData destroyedMissileIdList = new JsonData();
		for (int i = 0; i < m_expendMissileList.Count; i++)
		{
			destroyedMissileIdList.Add(m_expendMissileList[i].Id);
		}
		
		// Wrapped in a delegate so it can run either at once or from the warning dialog's confirm
		// button.
		System.Action UpgradeProcess = delegate () {
			HttpClient.UpgradeMissile(m_missile.Id, destroyedMissileIdList, delegate (JsonData data) {
				UIUtils.AddUIEffect(this, m_missileInformationPan.ObjectInstance, "eff_missile_upgrade", 0, 0 ,2);
				
				AudioManager.Instance.PlaySoundEffect("ui/missile_upgrade");
				
				GameData.Instance.CurrentPlayerData.UpdateAll(data);
				PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
				// The target missile is read again by Id from the updated player data, so the
				// screen shows its new level and experience.
				m_missile = playerMissiles.GetMissileByObjectId(m_missile.Id);
				m_expendMissileList.Clear();
				RefreshData();
			});
		};
		
		// The first pick with rating 5 or above and exp_missile 0 opens one warning. The return
		// stops the loop, so the upgrade runs only if the player accepts.
		for (int i = 0; i < m_expendMissileList.Count; i++)
		{
			if ((int) m_expendMissileList[i].StaticData["rating"] >= 5 && (int) m_expendMissileList[i].StaticData["exp_missile"] == 0)
			{
				UIUtils.ShowMessageBoxTwoButton(TextData.Instance["warning_delete_high_rating_missile"], () => {
					Britero.SceneManager.Instance.PopScene();
					UpgradeProcess();
				});
				return;
			}
		}
		
		UpgradeProcess();
	}

	private void OnAutoChoose()
	{
		if (m_maxLevel <= m_missile.Level)
		{
			UIUtils.ShowPrompt(this, "reach_missile_max_level");
			return;
		}

		int size = m_expendMissileList.Count;
		
		long totalExp = 0;
		for (int i = 0; i < size; i++)
		{
			totalExp += GetMissileExpGain(m_expendMissileList[i]);
		}
		if (m_minExp <= m_missile.Exp + totalExp)
		{
			UIUtils.ShowPrompt(this, "can_not_add_more_missile");
			return;
		}
		
		PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
		// Sorts the player's own missile list in place. The loop below then takes candidates from
		// the end of that order.
		playerMissiles.Sort(new System.Comparison<Missile>(Missile.SortByAutoChooseFunc));
		List<Missile> mMissileList = playerMissiles.Missiles;
		int originMissileSize = mMissileList.Count;
		int num_of_choose_missile = 0;
		for (int i = originMissileSize - 1; i >= 0; i--)
		{
			Missile missile = mMissileList[i];
			// Skips missiles in a lineup slot, innate missiles, missiles already picked, and the
			// target itself.
			if (missile.LineupSlotId == string.Empty 
				&& missile.IsInnateMissile == 0
				&& !m_expendMissileList.Contains(missile)
				&& !missile.Id.Equals(m_missile.Id))
			{
				// The cap is tested before each add, so the last missile added may push the total
				// past m_minExp.
				if (m_minExp <= m_missile.Exp + totalExp)
					break;
				
				m_expendMissileList.Add(missile);
				totalExp += GetMissileExpGain(missile);

				// Adds at most the free slots: with 2 already picked, it stops after 3 more.
				if (++num_of_choose_missile == (MAX_EXPEND_MISSILE_NUMBER - size))
					break;
			}
		}
		// Redraws only when something was added.
		if (size != m_expendMissileList.Count)
			RefreshData();
	}
	
	/*
	** 根据选框刷新按钮状态
	*/
	private void UpdateButtonState()
	{
		// Sets the components' enabled flag. Confirm needs at least one pick, and auto-choose
		// turns off once all five slots are filled.
		int size = m_expendMissileList.Count;
		m_btnConfirm.enabled = size > 0;
		m_btnAutoChoose.enabled = size < MAX_EXPEND_MISSILE_NUMBER;
	}
}
