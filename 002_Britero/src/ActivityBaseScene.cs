/*
 * Builds the activity screen: a horizontal strip of tabs, one per activity page, above a shared
 * content panel where the selected page is shown. Create makes six hidden pages, wraps each in a
 * GameActivity bound to one ToggleGroup, lays the tabs out left to right and wires the bottom
 * buttons to the supplies and time-limit-fighter pages. Turning a tab on calls ChangeActivity,
 * which swaps pages and sets the camera clear flag and login background for the page type. The
 * Refresh and Hide methods reach tabs by list position (0 supplies, 1 sign-in, 2 level-up, 3 new
 * server, 4 daily mission, 5 time-limit fighter), so that order must match the Add calls in
 * Create.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// One tab in the activity strip, tied to its page, its activity type and the callback run when it
/// is selected.
/// </summary>
public class GameActivity
{
	public Toggle m_toggle;
	public Text m_title;
	public GameObject m_redPoint;
	public GameActivityType m_type;
	public IGameActivityPage m_page;
	public OnSelectActivity m_action;
	/// <summary>
	/// Every constructor overwrites this with its new tab's local position, and the layout uses it
	/// as the x and y of the first visible tab.
	/// </summary>
	public static Vector3 s_toggleDefaultPos;
	/// <summary>
	/// Only Hide sets this and nothing in this class clears it, so a hidden tab stays out of the
	/// layout from then on.
	/// </summary>
	private bool m_isHidden = false;
	
	/// <summary>
	/// Clones the tab prefab under the scroll content and localizes its title from titleKey.
	/// Joining the shared group keeps at most one tab on at a time.
	/// </summary>
	public GameActivity(Britero.Scene scene, ScrollRect scrollRect, ToggleGroup toggleGroup, GameActivityType type, IGameActivityPage page, OnSelectActivity action, string titleKey)
	{
		GameObject obj = scene.InstantiatePrefab(scrollRect.content.gameObject, "UI/activity/activity_toggle");
        s_toggleDefaultPos = obj.transform.localPosition;
		obj.name = "toggle_" + titleKey;
		m_toggle = obj.GetComponent<Toggle>();
		m_toggle.group = toggleGroup;
		m_title = Britero.Scene.FindChildObject(obj, "txt_title").GetComponent<Text>();
		m_title.text = TextData.Instance[titleKey];
		m_redPoint = Britero.Scene.FindChildObject(obj, "img_prompt_icon");
		m_type = type;
		m_page = page;
		m_action = action;
		Britero.Scene.AddToggleAction(m_toggle, OnToggle);
	}
	
	public void Hide()
	{
		m_toggle.gameObject.SetActive(false);
		m_isHidden = true;
	}
	
	public bool IsHidden()
	{
		return m_isHidden;
	}
	
	/// <summary>
	/// Unity's Toggle raises no change when isOn is set to the value it already has, so this
	/// selects the page only when the tab was off.
	/// </summary>
	public void TrigToggle()
	{
		m_toggle.isOn = true;
	}
	
	/// <summary>
	/// Only the switch to on runs the selection callback. The title colour marks the selected tab
	/// black and every other tab white.
	/// </summary>
	public void OnToggle(bool isOn)
	{
		if (isOn) {
			m_title.color = Color.black;
			m_action(this);
		} else {
			m_title.color = Color.white;
		}
	}
}

public class ActivityBaseScene : Britero.Scene
{
	ScrollRect m_scrollToggle;
	ToggleGroup m_toggleGroup;
	GameObject m_panContent;
	Button m_btnBack;
	
	GameObject m_panGetSupplies;
	Button m_btnGet;
    Button m_btnFreeSearchOnce;
    Button m_btnGoldSearch;
    Button m_btnGoldSearchTen;
	
	List<GameActivity> m_activitys = new List<GameActivity>();

	ActivityGetSupplies m_activityGetSupplies = null;
	ActivityDailySignIn m_activityDailySignIn = null;
    ActivityNewServerAward m_activityNewServerAward = null;
    ActivityLevelUpAward m_activityLevelUpAward = null;
    DailyMissionPan m_dailyMissionPan = null;
    TimeLimitFighterPan m_timeLimitFighterPan = null;

	GameActivity m_currentActivity = null;

    Britero.Scene m_loginBgScene;

	/// <summary>
	/// Places visible tabs side by side from the default position, each shifted by the widths of
	/// the visible tabs before it. Hidden tabs take no space. With two visible 200-wide tabs they
	/// sit at offsets 0 and 200, and the content becomes 400 wide, so the strip scrolls over
	/// exactly those tabs.
	/// </summary>
	void ResetActivityTogglePositions()
	{
		float x = 0;
		for (int i = 0; i < m_activitys.Count; i++) {
			GameActivity a = m_activitys[i];
			if (a.IsHidden()) {
				continue;
			}
            
			GameObject obj = a.m_toggle.gameObject;
            Rect r = obj.GetComponent<RectTransform>().rect;
			obj.transform.localPosition = new Vector3(GameActivity.s_toggleDefaultPos.x + x, GameActivity.s_toggleDefaultPos.y, 0);
			x += r.width;
		}
		m_scrollToggle.content.sizeDelta = new Vector2(x, m_scrollToggle.content.sizeDelta.y);
	}
	
	public ActivityBaseScene()
	{
		CacheGroupName = "activity";
	}
	
	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/activity/activity_list_base");

		m_scrollToggle = FindChildObject("scroll_toggle").GetComponent<ScrollRect>();
		m_toggleGroup = FindChildObject("scroll_toggle").GetComponent<ToggleGroup>();
		m_panContent = FindChildObject("pan_content");
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_panGetSupplies = FindChildObject("pan_get_supplies");
		m_btnGet = FindChildObject("btn_get").GetComponent<Button>();

        m_btnFreeSearchOnce = FindChildObject("btn_free_search_once").GetComponent<Button>();
        m_btnGoldSearch = FindChildObject("btn_gold_search").GetComponent<Button>();
        m_btnGoldSearchTen = FindChildObject("btn_gold_search_ten").GetComponent<Button>();

		// Pages must exist before the GameActivity objects below, because each constructor stores
		// the page field as it is at that moment.
		CreatePageActivityGetSupplies();
		CreatePageDailySignIn();
        CreateNewServerAward();
        CreateLevelUpAward();
        CreateDailyMissile();
        CreateTimeLimitFighter();

        // The order of these Add calls fixes the indices used by Enter and by every Refresh and
        // Hide method.
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.GetSupplies, m_activityGetSupplies, ChangeActivity, "get_supplies"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.EverdaySign, m_activityDailySignIn, ChangeActivity, "everday_sign"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.LevelUpAward, m_activityLevelUpAward, ChangeActivity, "levelup_award"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.NewServerAward, m_activityNewServerAward, ChangeActivity, "new_server_award"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.DailyMission, m_dailyMissionPan, ChangeActivity, "daily_mission"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.TimeLimitFighter, m_timeLimitFighterPan, ChangeActivity, "time_limit_fighter"));

        ResetActivityTogglePositions();
        // Starting with no current tab means the first ChangeActivity has no old page to exit or
        // hide.
        m_currentActivity = null;
		
		Britero.Scene.AddButtonAction(m_btnBack, () => {
			Britero.SceneManager.Instance.GoBack();
		}, true);
		Britero.Scene.AddButtonAction(m_btnGet, () => {
			m_activityGetSupplies.OnGetSupply();
		}, true);

		// The three search buttons pass the mode index 0, 1 or 2 to the time-limit-fighter page.
		Britero.Scene.AddButtonAction(m_btnFreeSearchOnce, () => {
		    m_timeLimitFighterPan.OnSearch(0);
		}, true);
		Britero.Scene.AddButtonAction(m_btnGoldSearch, () => {
		    m_timeLimitFighterPan.OnSearch(1);
		}, true);
		Britero.Scene.AddButtonAction(m_btnGoldSearchTen, () => {
		    m_timeLimitFighterPan.OnSearch(2);
		}, true);

		return RootObject;
	}
	
	/// <summary>
	/// Adds the shared background scenes and keeps LoginBg, because the time-limit-fighter page
	/// turns it off and on. A boxed int under "reinit" picks the tab: NewServer selects index 3,
	/// LevelUp selects index 2, and anything else or no data selects index 0.
	/// </summary>
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

        Britero.SceneManager.Instance.AddSharedScene("TopBlackBg");
        m_loginBgScene = Britero.SceneManager.Instance.AddSharedScene("LoginBg");
        Britero.SceneManager.Instance.AddSharedScene("TopInfoBar");

        GameActivity page = m_activitys[0];
        if (data != null && data.ContainsKey("reinit")) {
            if ((int)data["reinit"] == (int)DataMgr.ActivityType.NewServer) {
                page = m_activitys[3];
            } else if ((int)data["reinit"] == (int)DataMgr.ActivityType.LevelUp) {
                page = m_activitys[2];
            }
        }
        // Locked tabs are hidden before the selection and before the layout call below, so they
        // take no place in the strip.
        HideDailyMissionPage();
        HideTimeLimitFighterPage();
        // An already-on tab raises no toggle change, so its page is entered directly instead.
        if (page.m_toggle.isOn) {
            page.m_page.Enter();
        } else {
            page.TrigToggle();
        }
        m_scrollToggle.horizontalNormalizedPosition = 0;
        // False hides a fully claimed level-up tab without changing the selected tab. The layout
        // call that follows closes the gap.
        HideLevelUpAwardPage(false);
        ResetActivityTogglePositions();

		// Updates every tab's red point. False skips the list reloads, since the selected page
		// already filled its list on Enter.
		RefreshGetSupplies();
		RefreshDialySignIn(false);
        RefreshNewServerAward(false);
        RefreshLevelUpAward(false);
        RefreshDailyMission(false);
        RefreshTimeLimitFighter(false);
	}
	
	public override void Exit()
	{
        // Stops any cinematic the time-limit-fighter page may be playing before the exit animation
        // starts.
        CinematicPlayer.Instance.Stop();
		act.SetTrigger("out");
	}

	public override void DidIn()
	{
	}

	/// <summary>
	/// Runs after the exit animation. Every page is exited, not just the selected one, so each page
	/// releases its list before the root is hidden.
	/// </summary>
	public override void DidOut()
	{
		for (int i = 0; i < m_activitys.Count; ++i) {
			if (m_activitys[i].m_page != null) {
				m_activitys[i].m_page.Exit();
			}
		}

		Hide();
	}

    /// <summary>
    /// When another scene covers this one during the time-limit fighter, the solid clear and login
    /// background that ChangeActivity turned off are turned back on. OnBecomeTop turns them off
    /// again. Both methods read m_currentActivity, which Enter always sets by selecting a tab.
    /// </summary>
    public override void OnLostTop(bool isHide)
    {
        if (m_currentActivity.m_type == GameActivityType.TimeLimitFighter) {
            UIUtils.SetMainCameraClearFlag(CameraClearFlags.SolidColor);
            m_loginBgScene.RootObject.SetActive(true);
        }
    }

	public override void OnBecomeTop(bool needRefresh)
    {
        // When the scene returns to the top with needRefresh while sign-in is selected, the list
        // reloads and a success prompt is shown.
        if (needRefresh && m_currentActivity.m_type == GameActivityType.EverdaySign) {
            RefreshDialySignIn(true);
            UIUtils.ShowPrompt(this, "receive_successful");
        }

        if (m_currentActivity.m_type == GameActivityType.TimeLimitFighter) {
            UIUtils.SetMainCameraClearFlag(CameraClearFlags.Depth);
            m_loginBgScene.RootObject.SetActive(false);
        }
	}

	/// <summary>
	/// Does nothing if the same tab is chosen again. Otherwise the old page's Exit runs before the
	/// new page's Enter, and the old page is hidden before the new one is shown. Search buttons,
	/// clear flag, login background and cinematic are then reset to defaults, and the switch on
	/// type changes only what its page needs.
	/// </summary>
	public void ChangeActivity(GameActivity activity)
	{
		if (m_currentActivity != activity) {
			if (m_currentActivity != null) {
				m_currentActivity.m_page.Exit();
			}
			if (activity != null) {
				activity.m_page.Enter();
			}
			
			if (m_currentActivity != null) {
				if (m_currentActivity.m_page != null) {
					m_currentActivity.m_page.Hide();
				}
				// The supplies panel sits outside the page object, so it is hidden and shown
				// separately.
				if (m_currentActivity.m_type == GameActivityType.GetSupplies) {
					m_panGetSupplies.SetActive(false);
                }
			}
			
			m_currentActivity = activity;

			if (m_currentActivity.m_page != null) {
				m_currentActivity.m_page.Show();
			}

            m_btnFreeSearchOnce.gameObject.SetActive(false);
            m_btnGoldSearch.gameObject.SetActive(false);
            m_btnGoldSearchTen.gameObject.SetActive(false);

            UIUtils.SetMainCameraClearFlag(CameraClearFlags.SolidColor);
            m_loginBgScene.RootObject.SetActive(true);
            CinematicPlayer.Instance.Stop();

			if (m_currentActivity.m_type == GameActivityType.GetSupplies) {
				m_panGetSupplies.SetActive(true);
				RefreshGetSupplies();
            } else if (m_currentActivity.m_type == GameActivityType.EverdaySign) {
				RefreshDialySignIn(false);
            } else if (m_currentActivity.m_type == GameActivityType.LevelUpAward) {
                RefreshLevelUpAward(false);
            } else if (m_currentActivity.m_type == GameActivityType.NewServerAward) {
                RefreshNewServerAward(false);
            } else if (m_currentActivity.m_type == GameActivityType.DailyMission) {
				RefreshDailyMission(true);
            } else if (m_currentActivity.m_type == GameActivityType.TimeLimitFighter) {
                // The clear flag changes at once, but the login background is turned off one frame
                // later through CallNextFrame.
                UIUtils.SetMainCameraClearFlag(CameraClearFlags.Depth);
                CallNextFrame(() => {
                    m_loginBgScene.RootObject.SetActive(false);
                });
                RefreshTimeLimitFighter(true);
			}
		}
	}

	void CreatePageActivityGetSupplies()
	{
		GameObject obj = InstantiatePrefab(m_panContent, "UI/activity/activity_get_supplies");	
		m_activityGetSupplies = new ActivityGetSupplies();
		m_activityGetSupplies.Create(obj, this);
		m_activityGetSupplies.Hide();
	}

	/// <summary>
	/// Only state 1 shows the Get button and the tab's red point. Any other state only goes to the
	/// page.
	/// </summary>
	public void RefreshGetSupplies()
	{
		int state = ActivityGetSupplies.CheckActivityGetSupplyState();
		m_activityGetSupplies.SetState(state);
		
		bool usable = state == 1;
		m_btnGet.gameObject.SetActive(usable);
		m_activitys[0].m_redPoint.SetActive(usable);
	}

	void CreatePageDailySignIn()
	{
		GameObject obj = InstantiatePrefab(m_panContent, "UI/activity/activity_everday_check_scroll");	
		m_activityDailySignIn = new ActivityDailySignIn();
		m_activityDailySignIn.Create(obj, this);
		m_activityDailySignIn.Hide();
	}

	public void RefreshDialySignIn(bool refreshList)
	{
		PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;
		// The red point stays lit while the player has not signed in.
		m_activitys[1].m_redPoint.SetActive(!pa.HasSignIn());
		if (refreshList) {
			m_activityDailySignIn.RefreshData();	
		}
	}

    void CreateNewServerAward()
    {
        GameObject obj = InstantiatePrefab(m_panContent, "UI/activity/activity_new_servers_award_list");
        m_activityNewServerAward = new ActivityNewServerAward();
        m_activityNewServerAward.Create(obj, this);
        m_activityNewServerAward.Hide();
    }

    public void RefreshNewServerAward(bool refreshList)
    {
        PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;
        m_activitys[3].m_redPoint.SetActive(pa.CanGetNewServerAward());
        if (refreshList) {
            m_activityNewServerAward.RefreshData();
        }
    }

    void CreateLevelUpAward()
    {
        GameObject obj = InstantiatePrefab(m_panContent, "UI/activity/activity_levelup_award_list");
        m_activityLevelUpAward = new ActivityLevelUpAward();
        m_activityLevelUpAward.Create(obj, this);
        m_activityLevelUpAward.Hide();
    }

    public void RefreshLevelUpAward(bool refreshList)
    {
        PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;
        int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;
        m_activitys[2].m_redPoint.SetActive(pa.CanGetLevelUpAward(level));
        if (refreshList) {
            m_activityLevelUpAward.RefreshData();
            // After a reload, a level-up tab with every award claimed is hidden and the selection
            // moves to tab 0.
            HideLevelUpAwardPage(true);
        }
    }

    /// <summary>
    /// Counts award entries whose needLevel is at most levelUpAwardStatus. If every entry counts,
    /// the tab is hidden. With needLevels 10, 20 and 30, status 30 gives 3 of 3 and hides the tab,
    /// while status 20 gives 2 of 3 and keeps it. An empty list gives 0 of 0 and also hides it.
    /// Only a true flag selects tab 0 and redoes the layout.
    /// </summary>
    public void HideLevelUpAwardPage(bool isOnLevelUpAwardPage) 
    {
        PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;
        int stage = pa.levelUpAwardStatus;
        List<ActLevelUpBonusData> levels = pa.levelUpBonusDataList;
        int hasGetCount = 0;
        for (int i = 0; i < levels.Count; ++i) {
            ActLevelUpBonusData data = levels[i];
            if (data.needLevel <= stage) {
                hasGetCount++;
            }
        }
        if (hasGetCount == levels.Count) {
            if (!m_activitys[2].IsHidden()) {
                m_activitys[2].Hide();
            }
            if (isOnLevelUpAwardPage) {
                GameActivity page = m_activitys[0];
                page.TrigToggle();
                ResetActivityTogglePositions();
            }
        }
    }

    public void CreateDailyMissile()
    {
        GameObject obj = InstantiatePrefab(m_panContent, "UI/activity/daily_mission_list");
        obj.AddComponent<DailyMissionUpdate>();
        m_dailyMissionPan = new DailyMissionPan();
        m_dailyMissionPan.Create(obj, this);
        m_dailyMissionPan.Hide();
    }

    public void RefreshDailyMission(bool refresh = true)
    {
        if (refresh) {
            m_dailyMissionPan.RefreshData();
        }
        // The red point updates whether or not the list reloads.
        m_activitys[4].m_redPoint.SetActive(UIUtils.CheckUsableDailyTask());
    }

    public void HideDailyMissionPage()
    {
        // Hides the daily-mission tab while the player has not reached the daily-task unlock
        // level.
        if (!UIUtils.CheckLevelUnlocked(this, DataMgr.LevelUnlockType.DailyTask)) {
            if (!m_activitys[4].IsHidden()) {
                m_activitys[4].Hide();
            }
        }
    }

    public void CreateTimeLimitFighter()
    {
        GameObject obj = InstantiatePrefab(m_panContent, "UI/TimeLimitFighter/time_limit_fighter");
        obj.AddComponent<TimeLimitFighterUpdate>();
        m_timeLimitFighterPan = new TimeLimitFighterPan();
        m_timeLimitFighterPan.Create(obj, this);
        m_timeLimitFighterPan.Hide();
    }

    public void RefreshTimeLimitFighter(bool refresh = true)
    {
        if (refresh) {
            m_timeLimitFighterPan.RefreshData();
            // Each search button appears only when the time-limit-fighter activity is open.
            // ChangeActivity hides them on every switch, so they show only on this page.
            m_btnFreeSearchOnce.gameObject.SetActive(UIUtils.CheckOpenActivity(DataMgr.ActivityType.TimeLimitFighter));
            m_btnGoldSearch.gameObject.SetActive(UIUtils.CheckOpenActivity(DataMgr.ActivityType.TimeLimitFighter));
            m_btnGoldSearchTen.gameObject.SetActive(UIUtils.CheckOpenActivity(DataMgr.ActivityType.TimeLimitFighter));
        }
        m_activitys[5].m_redPoint.SetActive(UIUtils.CheckFreeTimeLimitFighter());
    }

    public void HideTimeLimitFighterPage()
    {
        // Hides the time-limit-fighter tab when the activity is not to be shown.
        if (!UIUtils.CheckShowActivity(DataMgr.ActivityType.TimeLimitFighter)) {
            if (!m_activitys[5].IsHidden()) {
                m_activitys[5].Hide();
            }
        }
    }
}
