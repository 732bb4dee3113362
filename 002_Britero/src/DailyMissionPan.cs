/*
 * Drives the daily mission page: a score slider, four reward boxes and a list of daily task rows.
 * DailyMissionPan.RefreshData draws everything from the player's daily task data and the DataMgr
 * tables. It also sends SetParam to the root object with the current time and the page itself.
 * DailyMissionUpdate, on that root, then calls RefreshData again once the player's NextUpdateTime
 * passes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

/// <summary>
/// Fires only when NextUpdateTime falls after the last refresh and is already past. Because each
/// refresh resends SetParam with the current time, the refresh does not repeat every frame.
/// </summary>
public class DailyMissionUpdate : MonoBehaviour{
    private DateTime m_enterTime;
    private DailyMissionPan m_dailyMissionPan;

    private void Update(){
        if( m_dailyMissionPan != null ){
            PlayerDailyTask dailyTaskData = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
            if( m_enterTime < dailyTaskData.NextUpdateTime && dailyTaskData.NextUpdateTime < Watch.Instance.Now ){
                m_dailyMissionPan.RefreshData();
            }
        }
    }

    /// <summary>
    /// Expects a DateTime at index 0 and a DailyMissionPan at index 1; any other types make the
    /// casts throw.
    /// </summary>
    public void SetParam( object[] paramList ){
        m_enterTime = (DateTime)paramList[0];
        m_dailyMissionPan = (DailyMissionPan)paramList[1];
    }
}

/// <summary>
/// Create must run before RefreshData. The four button, text and animator lists are parallel, and
/// their indexes match AwardStatusList and the entries of DailyTaskAward.
/// </summary>
public class DailyMissionPan : IGameActivityPage {
    private Scene m_scene;
    private Slider m_sliderScore;
    private Text m_txtDailyMissionNowScore;
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconTop;
    private GameObject m_panDownIconDown;
    private List<Button> m_btnCreditsBoxList;
    private List<Text> m_txtRewardScoreList;
    private List<Animator> m_btnCreditsBoxAnimatorList;
    private List<DailyMissionCellPan> m_dailyMissionCellPanList;
    /// <summary>
    /// This private delegate hides System.Action inside the class; Action here takes the index of a
    /// reward box.
    /// </summary>
    private delegate void Action( int index );

    public GameObject RootObj{ get; private set; }

    public void Create( GameObject rootObj, Scene scene ){
        RootObj = rootObj;
        m_scene = scene;
        m_sliderScore = Scene.FindChildObject( rootObj, "slider_score" ).GetComponent<Slider>();
        m_txtDailyMissionNowScore = Scene.FindChildObject( rootObj, "txt_daily_mission_now_score" ).GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject( rootObj, "scroll_rect" ).GetComponent<ScrollRect>();
        m_panDownIconTop = Scene.FindChildObject( rootObj, "pan_down_icon_top" );
        m_panDownIconDown = Scene.FindChildObject( rootObj, "pan_down_icon_down" );
        m_btnCreditsBoxList = new List<Button>();
        m_btnCreditsBoxList.Add( Scene.FindChildObject( rootObj, "btn_credits_box1" ).GetComponent<Button>() );
        m_btnCreditsBoxList.Add( Scene.FindChildObject( rootObj, "btn_credits_box2" ).GetComponent<Button>() );
        m_btnCreditsBoxList.Add( Scene.FindChildObject( rootObj, "btn_credits_box3" ).GetComponent<Button>() );
        m_btnCreditsBoxList.Add( Scene.FindChildObject( rootObj, "btn_credits_box4" ).GetComponent<Button>() );

        m_txtRewardScoreList = new List<Text>();
        m_txtRewardScoreList.Add( Scene.FindChildObject( rootObj, "txt_reward_score1" ).GetComponent<Text>() );
        m_txtRewardScoreList.Add( Scene.FindChildObject( rootObj, "txt_reward_score2" ).GetComponent<Text>() );
        m_txtRewardScoreList.Add( Scene.FindChildObject( rootObj, "txt_reward_score3" ).GetComponent<Text>() );
        m_txtRewardScoreList.Add( Scene.FindChildObject( rootObj, "txt_reward_score4" ).GetComponent<Text>() );

        m_btnCreditsBoxAnimatorList = new List<Animator>();
        m_btnCreditsBoxAnimatorList.Add( Scene.FindChildObject( rootObj, "btn_credits_box1" ).GetComponent<Animator>() );
        m_btnCreditsBoxAnimatorList.Add( Scene.FindChildObject( rootObj, "btn_credits_box2" ).GetComponent<Animator>() );
        m_btnCreditsBoxAnimatorList.Add( Scene.FindChildObject( rootObj, "btn_credits_box3" ).GetComponent<Animator>() );
        m_btnCreditsBoxAnimatorList.Add( Scene.FindChildObject( rootObj, "btn_credits_box4" ).GetComponent<Animator>() );

        m_dailyMissionCellPanList = new List<DailyMissionCellPan>();
    }

    public void RefreshData(){
        (m_scene as ActivityBaseScene).RefreshDailyMission( false );
        RootObj.SendMessage( "SetParam", new object[]{ Watch.Instance.Now, this }, SendMessageOptions.DontRequireReceiver );
        JsonData dailyTaskAward = DataMgr.Instance.DailyTaskAward;
        Action Enter = (int index)=>{
            Dictionary<string, object> initData = new Dictionary<string, object>();
            initData[ "awardData" ] = dailyTaskAward;
            initData[ "index" ] = index;
            initData[ "dailyMissionPan" ] = this;
            SceneManager.Instance.PushScene( "DailyMissionAwardScene", null, initData, true );
        };

        PlayerDailyTask dailyTaskData = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
        // An AwardStatusList value of 1 marks a box as claimed: it plays "Used" and is disabled.
        // Otherwise the box is highlighted once Score reaches its score_need, and it stays
        // clickable to open DailyMissionAwardScene with that box's index. tempInx gives each
        // lambda its own copy of the index.
        for( int i = 0; i < m_btnCreditsBoxList.Count; i++ ){
            if( dailyTaskData.AwardStatusList[ i ] == 1 ){
                m_btnCreditsBoxAnimatorList[ i ].ResetTrigger( "Highlighted" );
                m_btnCreditsBoxAnimatorList[ i ].SetTrigger( "Used" );
                m_btnCreditsBoxList[ i ].interactable = false;
            }else{
                if( dailyTaskData.Score >= (int)dailyTaskAward[ i ][ "score_need" ] ){
                    m_btnCreditsBoxAnimatorList[ i ].ResetTrigger( "Normal" );
                    m_btnCreditsBoxAnimatorList[ i ].SetTrigger( "Highlighted" );
                }else{
                    m_btnCreditsBoxAnimatorList[ i ].ResetTrigger( "Used" );
                    m_btnCreditsBoxAnimatorList[ i ].SetTrigger( "Normal" );
                }
                m_btnCreditsBoxList[ i ].interactable = true;
                int tempInx = i;
                Scene.AddButtonAction( m_btnCreditsBoxList[ i ], ()=>{
                    Enter.Invoke( tempInx );
                });
            }
        }

        // The slider is full at 100 points. For example, a score of 45 gives 0.45, and 130 is
        // clamped to 1.
        float value = (float)dailyTaskData.Score / 100;
        value = value < 0 ? 0 : ( value > 1.0f ? 1.0f : value );
        m_sliderScore.value = value;
        for( int i = 0; i < m_txtRewardScoreList.Count; i++ ){
            m_txtRewardScoreList[ i ].text = string.Format( TextData.Instance[ "daily_mission_reward_score" ], (int)dailyTaskAward[ i ][ "score_need" ] );
        }
        m_txtDailyMissionNowScore.text = dailyTaskData.Score.ToString();

		JsonData dailyTaskTypeReward = DataMgr.Instance.DailyTaskType;
		List<JsonData> rankList = new List< JsonData >();

		int insertPos = 0;
		int unfinishInsPos = 0;
		// Orders the rows as complete but unclaimed first, then unfinished, then claimed, keeping
		// table order within each group. For example, A claimed, B unfinished and C complete give
		// [A], then [B, A], then [C, B, A].
		for( int i = 0; i < dailyTaskTypeReward.Count; i++ ){
			JsonData cellData = dailyTaskTypeReward[ i ];
			if( dailyTaskData.StatusList[ (int)cellData[ "type" ] ] == 1 ){
				rankList.Add( cellData );
			}else if( dailyTaskData.ProcessList[ (int)cellData[ "type" ] ] == (int)cellData[ "target" ] ){
				rankList.Insert( insertPos++, cellData );
			}else{
				rankList.Insert( insertPos + unfinishInsPos++, cellData );
			}
		}

        // Row panels are reused across refreshes. A new panel is made only when there are more
        // rows than before, and it is placed at the running height.
        DailyMissionCellPan cell = null;
        float posy = 0;
        for (int i = 0; i < rankList.Count; i++) {
            if (i < m_dailyMissionCellPanList.Count) {
				cell = m_dailyMissionCellPanList [i];
            } else {
                cell = new DailyMissionCellPan ();
                cell.Create (m_scene, m_scrollRect.content.gameObject);
                cell.ObjectInstance.transform.localPosition = new Vector2 (0, posy);
                m_dailyMissionCellPanList.Add (cell);
            }
			cell.RefreshData (rankList [i], this);
			posy -= cell.ObjectInstance.GetComponent<RectTransform> ().rect.height;
        }
        // The content height is the sum of all row heights.
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, -posy);
        UIUtils.SetScrollRrectListener( m_scrollRect, m_panDownIconTop, m_panDownIconDown, true );
    }

    /// <summary>
    /// Enter and Exit do nothing; Show and Hide only toggle the root object.
    /// </summary>
    public void Enter(){}
    public void Exit(){}
    public void Show(){ RootObj.SetActive( true ); }
    public void Hide(){ RootObj.SetActive( false ); }
}
