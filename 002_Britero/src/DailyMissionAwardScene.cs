/*
 * Shows one chest of the daily mission score bar in a popup and lets the player claim it. Create
 * builds the popup on the popup canvas, places a GiftExchangeAwardPan at the holder's position and
 * wires the close and get buttons. Enter picks the chest from the passed table, fills in the award
 * and the needed score, and keeps the index and the list panel that the get button uses later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// A chest of the daily mission score bar (opened from DailyMissionPan): what it holds, the score
/// it needs, and the button that receives it once the day's score reaches that.
/// </summary>
public class DailyMissionAwardScene : Scene {
    private GiftExchangeAwardPan m_awardPan;
    private Text m_txtScoreNeed;
    private Button m_btnGet;
    private int m_index;
    private DailyMissionPan m_dailyMissionPan;

    public DailyMissionAwardScene(){
        CacheGroupName = "activity";
    }

    public override GameObject Create(){
        CreateFromPrefab( Game.Instance.PopupCanvasObject, "UI/activity/daily_mission_award" );
        m_txtScoreNeed = FindChildObject( "txt_score_need" ).GetComponent<Text>();
        m_btnGet = FindChildObject( "btn_get" ).GetComponent<Button>();
        m_awardPan = new GiftExchangeAwardPan();
        GameObject panObj = m_awardPan.Create( this );
        panObj.transform.localPosition = FindChildObject( "holder_award_pan" ).transform.localPosition;

        AddButtonAction( "btn_close", ()=>{
            SceneManager.Instance.PopScene();
        });
        AddButtonAction( m_btnGet, ()=>{
            // The chest index is what the server is asked for. On success the player data is
            // updated before the popup closes and the list panel redraws, so the panel reads the
            // new score and chest state. On failure only a message shows, and the popup stays
            // open.
            HttpClient.GetTaskAward( m_index, (JsonData data)=>{
                GameData.Instance.CurrentPlayerData.UpdateAll( data );
                SceneManager.Instance.PopScene();
                m_dailyMissionPan.RefreshData();
                UIUtils.ShowPrompt( null, "receive_successful" );
            }, (int errorCode)=>{
                UIUtils.ShowMessageBox( TextData.Instance[ "receive_fail" ] );
            });
        });
        return RootObject;
    }

    /// <summary>
    /// data: "awardData" (the chest table), "index" (the chest) and "dailyMissionPan".
    /// </summary>
    public override void Enter( string option, Dictionary<string, object> data ){
        base.Enter( option, data );
        JsonData award = ((JsonData)data[ "awardData" ])[ (int)data[ "index" ] ];
        m_index = (int)data[ "index" ];
        m_dailyMissionPan = (DailyMissionPan)data[ "dailyMissionPan" ];

        int scoreNeed = (int)award[ "score_need" ];
        m_awardPan.RefreshData( (string)award[ "content" ] );
        m_txtScoreNeed.text = string.Format( TextData.Instance[ "daily_mission_reward_score" ], scoreNeed );
        // The button shows only once the day's score reaches the need: with 60 needed, a score of
        // 45 hides it and 60 shows it.
        m_btnGet.gameObject.SetActive( GameData.Instance.CurrentPlayerData.mPlayerDailyTask.Score >= scoreNeed );
    }

    public override void Exit(){
        act.SetTrigger( "out" );
    }
}
