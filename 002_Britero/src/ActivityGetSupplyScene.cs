/*
 * Builds the mission list screen, which has two tabs and fills a scrolling list from the player's
 * activity tasks. Each row is an ActivityMissionCellPan that formats the task's title, goal,
 * rewards and progress, and wires its button either to claim the reward or to jump to another
 * scene. Enter picks the tab, and ChangeTab runs both toggle handlers; the active one calls
 * FillTaskList, which filters and sorts tasks and adds them to a DynamicList that builds rows
 * through CreateTaskUICell. After a claim, the row's callback stores the task id in m_olderItem
 * and refills the tab, so the list reopens scrolled near that row. A small MonoBehaviour also
 * forwards Unity's per-frame Update to an ActivityGetSupplies object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using Britero.Core;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Forwards Unity's per-frame Update to ActivityGetSupply, and does nothing while that property is
/// null.
/// </summary>
public class GetSupplyUpdater : MonoBehaviour
{
    public ActivityGetSupplies ActivityGetSupply{ get; set; }

    void Update()
    {
        if (ActivityGetSupply != null)
        {
            ActivityGetSupply.Update();
        }
    }
}

/// <summary>
/// One row of the mission list. Create must run before RefreshData, because RefreshData writes to
/// the child components that Create looks up by name.
/// </summary>
public class ActivityMissionCellPan{
    private Text m_txtMissionTitle;
    private Text m_txtMissionProgress;
    private Text m_txtMissionTarget;
    private Text m_txtMissionAward;
    private Button m_btnGet;
    private Text m_strGet;
    private GameObject m_holderItem;
    private Scene m_scene;

    public GameObject ObjectInstance{ get; private set; }

    public GameObject Create( Scene scene, GameObject parent ){
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab( parent, "UI/Mission/mission_cell", true );
        m_txtMissionTitle = Scene.FindChildObject( ObjectInstance, "txt_mission_title" ).GetComponent<Text>();
        m_txtMissionProgress = Scene.FindChildObject( ObjectInstance, "txt_mission_progress" ).GetComponent<Text>();
        m_txtMissionTarget = Scene.FindChildObject( ObjectInstance, "txt_mission_target" ).GetComponent<Text>();
        m_txtMissionAward = Scene.FindChildObject( ObjectInstance, "txt_mission_award" ).GetComponent<Text>();
        m_btnGet = Scene.FindChildObject( ObjectInstance, "btn_get" ).GetComponent<Button>();
        m_strGet = Scene.FindChildObject( ObjectInstance, "str_get" ).GetComponent<Text>();
        m_holderItem = Scene.FindChildObject( ObjectInstance, "holder_item" );
        return ObjectInstance;
    }

    /// <summary>
    /// Fills the row from one task and wires its button. The reward string is a comma-separated
    /// list of "type:count" entries; for example "a:10,b:2" is shown as the name of a, then "*10",
    /// then "," and the name of b with "*2". The callback runs after a successful claim.
    /// </summary>
    public void RefreshData( ActTask actTask, UnityAction callback ){
        m_txtMissionTitle.text = actTask.Title;
        m_txtMissionTarget.text = TextData.Instance[ "task_goal" ] + actTask.Content;

        string displayText = string.Empty;
        // Every entry needs a ':' and a count after it, or the [1] index throws.
        string[] rewardSplit = actTask.Reward.Split( new char[]{ ',' } );
        for( int i = 0; i < rewardSplit.Length; i++ ){
            string[] rewardKindSplit = rewardSplit[ i ].Split( new char[]{ ':' } );
            displayText += GameUtils.GetNameByTypeId( rewardKindSplit[ 0 ] ) + "*" + rewardKindSplit[ 1 ];
            if( i < rewardSplit.Length - 1 ) displayText += ",";
        }
        m_txtMissionAward.text = TextData.Instance[ "task_reward" ] + displayText;

        // Shows progress as "Process/Goal", for example "3/5". Task types without a meaningful
        // count show nothing.
        const string FORMT = "{0}/{1}";
        switch( actTask.TaskType ){
            case ActTask.TaskTypes.ChargeSum:
                m_txtMissionProgress.text = string.Format( FORMT, actTask.Process, actTask.Goal );
                break;
            case ActTask.TaskTypes.ContinuousLogin:
                // A continuous-login task in the permanent list shows no progress; in other lists
                // it shows the count.
                if( actTask.TaskList == ActTask.TaskLists.Permanent ){
                    m_txtMissionProgress.text = string.Empty;
                }else{
                    m_txtMissionProgress.text = string.Format( FORMT, actTask.Process, actTask.Goal );
                }
                break;
            case ActTask.TaskTypes.Exchange:
                m_txtMissionProgress.text = string.Empty;
                break;
            case ActTask.TaskTypes.ChapterTotalStar:
                m_txtMissionProgress.text = string.Format( FORMT, actTask.Process, actTask.Goal );
                break;
            // Goal and Process here are lists of "key:count" pairs, and only the counts are
            // summed. For example, Goal "1:3,2:3" gives maxCnt 6, and Process "1:3,2:1" gives
            // "4/6". A Process of "0" has no ':' to split on, so it is handled separately as zero.
            case ActTask.TaskTypes.ChapterPass:
			{
                string[] goal = actTask.Goal.Split(new char[]{','});
                int maxCnt = 0;
                for(int i = 0; i < goal.Length; ++i)
                {
                    maxCnt += int.Parse(goal[i].Split(new char[]{':'})[1]);
                }

                if(actTask.Process.Equals("0"))
                {
                    m_txtMissionProgress.text = string.Format(FORMT, 0, maxCnt);
                }
                else
                {
                    string[] process = actTask.Process.Split(new char[]{','});
                    int curCnt = 0;
                    for(int i = 0; i < process.Length; ++i)
                    {
                        curCnt += int.Parse(process[i].Split(new char[]{':'})[1]);
                    }
                        
                    m_txtMissionProgress.text = string.Format(FORMT, curCnt, maxCnt);
                }
			}
                break;
            case ActTask.TaskTypes.PvpRank:
                m_txtMissionProgress.text = string.Empty;
                break;
            case ActTask.TaskTypes.FighterGallery:
                m_txtMissionProgress.text = string.Format( FORMT, actTask.Process, actTask.Goal );
                break;
            case ActTask.TaskTypes.MissileGallery:
                m_txtMissionProgress.text = string.Format( FORMT, actTask.Process, actTask.Goal );
                break;
            case ActTask.TaskTypes.EquipmentGallery:
                m_txtMissionProgress.text = string.Format( FORMT, actTask.Process, actTask.Goal );
                break;
            case ActTask.TaskTypes.PlayerLevel:
                m_txtMissionProgress.text = string.Empty;
                break;
            // Both dates are cut to midnight, so the difference is a whole number of days. For
            // example, a card ending on the 10th shows 7 days when today is the 3rd. From the end
            // day onward, the text is blank.
            case ActTask.TaskTypes.MonthlyCard: {
				DateTime now = new DateTime( Watch.Instance.Now.Year, Watch.Instance.Now.Month, Watch.Instance.Now.Day );
				DateTime cardEnd = new DateTime( actTask.CardEndTime.Year, actTask.CardEndTime.Month, actTask.CardEndTime.Day );
                if( now < cardEnd ){
                    TimeSpan ts = (cardEnd - now);
                    m_txtMissionProgress.text = string.Format( TextData.Instance[ "monthly_card_task_process" ], (int)ts.TotalDays );
                }else{
                    m_txtMissionProgress.text = string.Empty;
                }
            }
                break;
            default: 
                m_txtMissionProgress.text = string.Empty;
                break;
        }
        
		// Only the first reward entry gets an icon cell, placed at the holder's local position.
		string[] partsSplit = rewardSplit[ 0 ].Split( new char[]{ ':' } );
		GameObject item = UIUtils.CreateCellByType( m_scene, ObjectInstance, partsSplit[ 0 ], int.Parse( partsSplit[ 1 ] ), true );
        item.transform.localPosition = m_holderItem.transform.localPosition;

        // A task counts as complete only when Process and Goal are the same string; the values are
        // not compared as numbers. A complete task gets a tinted, clickable button labelled for
        // exchange or for claiming.
        if( actTask.Process.Equals( actTask.Goal ) ){
            if( actTask.TaskType == ActTask.TaskTypes.Exchange ){
                m_strGet.text = TextData.Instance[ "exchange" ];
            }else{
                m_strGet.text = TextData.Instance[ "get" ];
            }
            m_btnGet.image.color = new Color( 0.9490196f, 0.8431373f, 0.5019608f );
            m_btnGet.interactable = true;
        }else{
            // These three types have no destination, so an unfinished task gets a disabled "get"
            // button. Unfinished exchanges are disabled as well, and every other type gets an
            // enabled "go" button that navigates.
            if( actTask.TaskType == ActTask.TaskTypes.ContinuousLogin || 
                actTask.TaskType == ActTask.TaskTypes.MissileGallery ||
                actTask.TaskType == ActTask.TaskTypes.EquipmentGallery ) {
                m_strGet.text = TextData.Instance[ "get" ];
                m_btnGet.interactable = false;
            }else if( actTask.TaskType == ActTask.TaskTypes.Exchange ){
                m_strGet.text = TextData.Instance[ "exchange" ];
                m_btnGet.interactable = false;
            }else{
                m_strGet.text = TextData.Instance[ "go" ];
                m_btnGet.interactable = true;
            }
        }

		// The click handler checks completion again with the captured task. A claim sends
		// FinishActTask. When the reply arrives, the handler updates all player data, pushes the
		// award scene with the reward string, and then invokes callback so the list is rebuilt.
		Scene.AddButtonAction( m_btnGet,()=>{
            if( actTask.Process.Equals( actTask.Goal ) ){
                UnityAction finishActTask = ()=>{
                    HttpClient.FinishActTask( actTask.Id, (JsonData data)=>{
                        GameData.Instance.CurrentPlayerData.UpdateAll( data );
                        Dictionary<string, object> initData = new Dictionary<string, object>();
                        initData[ "award" ] = actTask.Reward;
                        SceneManager.Instance.PushScene( "GiftExchangeAwardScene", null, initData, true );
                        callback.Invoke();
                    } );
                };
                // An exchange first asks for confirmation and lists the cost, which uses the same
                // "type:count" format as rewards. On confirm, the handler pops the top scene
                // without animation and then sends the claim.
                if( actTask.TaskType == ActTask.TaskTypes.Exchange ){
                    string costText = string.Empty;
                    string[] costSplit = actTask.Cost.Split( new char[]{ ',' } );
                    for( int i = 0; i < costSplit.Length; i++ ){
                        string[] rewardKindSplit = costSplit[ i ].Split( new char[]{ ':' } );
                        costText += GameUtils.GetNameByTypeId( rewardKindSplit[ 0 ] ) + "*" + rewardKindSplit[ 1 ];
                        if( i < costSplit.Length - 1 ) costText += ",";
                    }
                    UIUtils.ShowMessageBoxTwoButton( string.Format( TextData.Instance[ "cost_confirm" ], costText ), ()=>{
                        SceneManager.Instance.PopScene( false );
                        finishActTask.Invoke();
                    });
                }else{
                    finishActTask.Invoke();
                }
            }else{
                // An unfinished task sends the player back to HomeScene and then into the scene
                // for that task type. The "reinit" value is 3 for the recharge path into
                // BlackmarketBaseScene and 0 everywhere else. Types with no case here do nothing,
                // and their buttons were already made non-interactable above.
                switch( actTask.TaskType ){
                    case ActTask.TaskTypes.ChargeSum:
                        // When recharge is turned off in Config, a prompt is shown instead of the
                        // market.
                        if (Config.ENABLE_RECHARGE)
                        {
                            Dictionary<string, object> initData = new Dictionary<string, object>();
                            initData["reinit"] = 3;
                            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, initData);
                        }
                        else
                        {
                            UIUtils.ShowPrompt(null, "recharge_close");
                        }
                        break;
                    case ActTask.TaskTypes.ChapterTotalStar:
                    {
                        Dictionary<string, object> initData = new Dictionary<string, object>();
                        initData["reinit"] = 0;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "CampaignChooseChapterScene", null, initData );
                    }
                        break;
                    case ActTask.TaskTypes.ChapterPass:
                    {
                        Dictionary<string, object> initData = new Dictionary<string, object>();
                        initData["reinit"] = 0;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "CampaignChooseChapterScene", null, initData);
                    }
                        break;
                    case ActTask.TaskTypes.PvpRank:
                        UIUtils.EnterArena( m_scene, 1 );
                        break;
                    case ActTask.TaskTypes.FighterGallery:
                    {
                        Dictionary<string, object> initData = new Dictionary<string, object>();
                        initData["reinit"] = 0;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, initData );
                    }
                        break;
                    case ActTask.TaskTypes.PlayerLevel:
                    {
                        Dictionary<string, object> initData = new Dictionary<string, object>();
                        initData["reinit"] = 0;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "CampaignChooseChapterScene", null, initData );
                    }
                        break;
                    case ActTask.TaskTypes.MonthlyCard:
                        if (Config.ENABLE_RECHARGE)
                        {
                            Dictionary<string, object> initData = new Dictionary<string, object>();
                            initData["reinit"] = 3;
                            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, initData);
                        }
                        else
                        {
                            UIUtils.ShowPrompt(null, "recharge_close");
                        }
                        break;
                }
            }
		});
	}
}

/// <summary>
/// The mission list scene has a permanent tab and an activity tab; m_currentTab keeps the selection
/// between entries.
/// </summary>
public class ActivityMissionListScene : Scene {
    public enum TabType{
        Permanent,
        Activity
    }

    private DynamicList m_contentList = new DynamicList();
    private Toggle m_toggleSystemMission;
    private Toggle m_toggleActivityMission;
    private Text m_strSystemMission;
    private Text m_strActivityMission;
    /// <summary>
    /// The label color used for the tab that is not selected; the selected tab's label is black.
    /// </summary>
    private static readonly Color defaultToggleTextColor = new Color( 1.0f, 0.9764706f, 0.7294118f );
    private GameObject m_panIconTop;
    private ScrollRect m_scrollRect;
    private GameObject m_panIconDown;
    private GameObject m_imgSystemMissionRedIcon;
    private GameObject m_imgActivityMissionRedIcon;
    private Button m_btnBack;
    private TabType m_currentTab;
    /// <summary>
    /// Holds the id of the task that was just claimed. It is set only during the refill after a
    /// claim, so FillTaskList can scroll to that row; it is null at all other times.
    /// </summary>
    private string m_olderItem;


    public ActivityMissionListScene(){
        CacheGroupName = "blackmarket";
    }

    public override GameObject Create(){
        CreateFromPrefab( Game.Instance.CanvasObject, "UI/Mission/mission_list" );
        m_toggleSystemMission = FindChildObject( "toggle_system_mission" ).GetComponent< Toggle >();
        m_toggleActivityMission = FindChildObject( "toggle_activity_mission" ).GetComponent< Toggle >();
        m_strSystemMission = FindChildObject( "str_system_mission" ).GetComponent< Text >();
        m_strActivityMission = FindChildObject( "str_activity_mission" ).GetComponent< Text >();
        m_panIconTop = FindChildObject( "pan_icon_top" );
        m_scrollRect = FindChildObject( "scroll_rect" ).GetComponent< ScrollRect >();
        m_panIconDown = FindChildObject( "pan_icon_down" );
        m_imgSystemMissionRedIcon = FindChildObject( m_toggleSystemMission.gameObject, "img_prompt_icon" );
        m_imgActivityMissionRedIcon = FindChildObject( m_toggleActivityMission.gameObject, "img_prompt_icon" );
        m_btnBack = FindChildObject( "btn_back" ).GetComponent< Button >();

        AddToggleAction( m_toggleSystemMission, OnTabPermanent );
        AddToggleAction( m_toggleActivityMission, OnTabActivity );
        m_contentList.SetScrollRect(m_scrollRect);
        AddButtonAction( "btn_back", ()=>{
            SceneManager.Instance.GoBack();
        });
        // Permanent is the default tab; Enter can override it.
        m_currentTab = TabType.Permanent;
        return RootObject;
    }

    /// <summary>
    /// When data is non-null, it must contain an int under "reinit": 0 selects Permanent and 1
    /// selects Activity, and any other value keeps the previous tab. The shared background and
    /// top-bar scenes are added on every entry.
    /// </summary>
    public override void Enter( string option, Dictionary< string, object > data ){
        base.Enter( option, data );
        SceneManager.Instance.AddSharedScene( "TopBlackBg", null, null );
        SceneManager.Instance.AddSharedScene( "LoginBg", null, null );
        SceneManager.Instance.AddSharedScene( "TopInfoBar", null, null );
		if( data != null ){
            if( (int)data[ "reinit" ] == 0 ){
                m_currentTab = TabType.Permanent;
            }else if( (int)data[ "reinit" ] == 1 ){
                m_currentTab = TabType.Activity;
            }
        }
        // Cleared so that a fresh entry scrolls to the top instead of to a previously claimed row.
        m_olderItem = null;
        m_imgSystemMissionRedIcon.SetActive( UIUtils.CheckActivityMission( ActTask.TaskLists.Permanent ) );
        m_imgActivityMissionRedIcon.SetActive( UIUtils.CheckActivityMission( ActTask.TaskLists.Activity ) );
        ChangeTab( m_currentTab );
    }

    public override void Exit(){
        // Exit only triggers the "out" animation. Unloading the list and hiding the scene wait
        // until DidOut.
        act.SetTrigger( "out" );
    }

    public override void DidOut(){
        UnloadList();
        Hide();
    }

    public void UnloadList(){
        m_contentList.UnloadList();
    }

    /// <summary>
    /// Calls both handlers so the inactive tab resets its label color, while only the active tab
    /// fills the list.
    /// </summary>
    public void ChangeTab( TabType tabType ){
        OnTabPermanent( tabType == TabType.Permanent );
        OnTabActivity( tabType == TabType.Activity );
    }

    /// <summary>
    /// The red-dot icon is re-checked on every call, whether the tab is on or off. The red-point
    /// state is saved before the list is filled.
    /// </summary>
    private void OnTabPermanent( bool isOn ){
        m_imgSystemMissionRedIcon.SetActive( UIUtils.CheckActivityMission( ActTask.TaskLists.Permanent ) );
        if( isOn ){
            m_currentTab = TabType.Permanent;
            m_toggleSystemMission.isOn = isOn;
            m_strSystemMission.color = Color.black;
            UIUtils.SaveActivityMissionRedPointState( ActTask.TaskLists.Permanent );
            FillTaskList( ActTask.TaskLists.Permanent );
        }else{
            m_strSystemMission.color = defaultToggleTextColor;
        }
    }

    private void OnTabActivity( bool isOn ){
        m_imgActivityMissionRedIcon.SetActive( UIUtils.CheckActivityMission( ActTask.TaskLists.Activity ) );
        if( isOn ){
            m_currentTab = TabType.Activity;
            m_toggleActivityMission.isOn = isOn;
            m_strActivityMission.color = Color.black;
            UIUtils.SaveActivityMissionRedPointState( ActTask.TaskLists.Activity );
            FillTaskList( ActTask.TaskLists.Activity );
        }else{
            m_strActivityMission.color = defaultToggleTextColor;
        }
    }

    /// <summary>
    /// Rebuilds the list for one tab. Row size and anchor midpoint come from the cell prefab, and
    /// the viewport height comes from the scroll rect.
    /// </summary>
    private void FillTaskList( ActTask.TaskLists taskList ){
        m_contentList.CreateCellUIFunc = CreateTaskUICell;
        m_contentList.ClearList();

        RectTransform rect = m_scrollRect.transform as RectTransform;
        Rect tempRect = rect.rect;
        float viewH = tempRect.height;

        GameObject prefab = PrefabManager.Instance.GetPrefab( "UI/Mission/mission_cell" ) as GameObject;
        RectTransform tmpRect = prefab.GetComponent< RectTransform >();
        float itemW = tmpRect.rect.width;
        float itemH = tmpRect.rect.height;
        float ax = ( tmpRect.anchorMin.x + tmpRect.anchorMax.x ) / 2.0f;
        float ay = ( tmpRect.anchorMin.y + tmpRect.anchorMax.y ) / 2.0f;

        PlayerActTasks actTasks = GameData.Instance.CurrentPlayerData.mPlayerActTasks;
        List< ActTask > list = actTasks.mPlayerActTasks;
        List< ActTask > logList = new List< ActTask >();

        int vipLV = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;

        for (int i=0; i< list.Count; i++){
            ActTask temp = list[i];

            // The Activity tab also shows Permanent-list tasks, but the Permanent tab shows only
            // its own tasks. A task is skipped when the current time falls outside its start and
            // end times; both bounds count as inside.
            if( temp.TaskList == taskList || ( taskList == ActTask.TaskLists.Activity && temp.TaskList == ActTask.TaskLists.Permanent ) ){
                DateTime startTime = temp.StartTime;
                DateTime endTime = temp.EndTime;
                DateTime now = Watch.Instance.Now;
                if( now < startTime || now > endTime ){
                    continue;
                }

                logList.Add(temp);
            }
        }

        logList.Sort( ActTask.SortByDefaultFunc );

        int displayCnt = logList.Count;
        // Content is never shorter than the viewport. For example, 3 rows of 120 in a 500-high
        // view give a fillH of 500.
        float fillH = displayCnt * itemH;
        fillH = fillH > viewH ? fillH : viewH;

        float offy = 0.0f;
        for (int i=0; i<displayCnt; i++){
            // Rows are stacked downward from y = 0 in steps of itemH at x = 0. If m_olderItem
            // matches a row, offy records that row's y.
            m_contentList.AddCell( logList[ i ], 0, -i * itemH, itemW, itemH, ax, ay );
            if( logList[ i ].Id.Equals( m_olderItem ) ){
                offy = -i * itemH;
            }
        }

        float viewHeight = ( m_scrollRect.transform as RectTransform ).rect.height;
        // Turns offy into a scroll value between 0 and 1. For example, with fillH 1000, a view of
        // 400 and the claimed row at i = 5 with itemH 100, t = 1 - (-500 + 200) / (-600) = 0.5.
        // With offy 0, t works out to 1.333 and is clamped to 1.
        float t = 1 - ( ( offy + viewHeight / 2 ) / ( -fillH + viewHeight ) );
        t = t < 0 ? 0 : ( t > 1.0f ? 1.0f : t );
        m_contentList.EndFillList( new Vector2( m_scrollRect.content.sizeDelta.x, fillH ), t );
        UIUtils.SetScrollRrectListener( m_scrollRect, m_panIconTop, m_panIconDown, true );
    }

    /// <summary>
    /// Called by the DynamicList for each row it builds. It creates a new panel and places it at
    /// the cell's stored x and y.
    /// </summary>
    private GameObject CreateTaskUICell( GameObject parent, DynamicListCell cell ){
        float x = cell.x;
        float y = cell.y;
        GameObject newItem = null;
        ActTask actTask = cell.cellData as ActTask;
        ActivityMissionCellPan panel = new ActivityMissionCellPan();
        newItem = panel.Create( this, parent );
        // After a claim, the list is refilled from the updated player data and scrolled to the
        // claimed row, and then the marker is cleared.
        panel.RefreshData( actTask, ()=>{
            m_olderItem = actTask.Id;
            ChangeTab( m_currentTab );
            m_olderItem = null;
        });
        newItem.transform.localPosition = new Vector2( x, y );
        return newItem;
    }
}
