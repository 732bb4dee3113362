/*
 * Builds one row of the daily mission list from the daily_mission_cell prefab. Create caches the
 * row's widgets and the scene. RefreshData fills them from a row of the task table and the
 * player's daily task progress, and wires the get button to claim the score and redraw the whole
 * DailyMissionPan.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

/// <summary>
/// One daily mission in the daily mission list: its name, progress and the score it gives, and the
/// button that receives the score once the progress reaches the target.
/// </summary>
public class DailyMissionCellPan {
    private Scene m_scene;
    private Text m_txtMissionName;
    private Text m_txtMissionProgress;
    private Text m_txtMissionScore;
    private Button m_btnGet;
    private Text m_strGet;

    public GameObject ObjectInstance{ get; private set; }

    public GameObject Create( Scene scene, GameObject parent ){
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab( parent, "UI/activity/daily_mission_cell", true );
        m_txtMissionName = Scene.FindChildObject( ObjectInstance, "txt_mission_name" ).GetComponent<Text>();
        m_txtMissionProgress = Scene.FindChildObject( ObjectInstance, "txt_mission_progress" ).GetComponent<Text>();
        m_txtMissionScore = Scene.FindChildObject( ObjectInstance, "txt_mission_score" ).GetComponent<Text>();
        m_btnGet = Scene.FindChildObject( ObjectInstance, "btn_get" ).GetComponent<Button>();
        m_strGet = Scene.FindChildObject( ObjectInstance, "str_get" ).GetComponent<Text>();
        return ObjectInstance;
    }

    /// <summary>
    /// cellData is a row of the daily task table.
    /// </summary>
    public void RefreshData( JsonData cellData, DailyMissionPan dailyMissionPan ){
        int type = (int)cellData[ "type" ];
        int target = (int)cellData[ "target" ];
        PlayerDailyTask dailyTaskData = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
        // The row's type indexes the player's progress and status lists, picks the mission name
        // key, and is the value the claim request sends.
        int process = dailyTaskData.ProcessList[ type ];

        m_txtMissionName.text = TextData.Instance[ "daily_task_name_" + type ];
        m_txtMissionProgress.text = string.Format( "{0}/{1}", process, target );
        m_txtMissionScore.text = string.Format( TextData.Instance[ "daily_mission_reward_score" ], (int)cellData[ "score" ] );

        // Status 1 means the score was already received, so the button stays disabled whatever the
        // progress.
        if( dailyTaskData.StatusList[ type ] == 1 ){
            m_strGet.text = TextData.Instance[ "already_receive_award" ];
            m_btnGet.interactable = false;
        }else{
            m_strGet.text = TextData.Instance[ "get" ];
            // The score can be claimed only when progress equals the target: with target 5,
            // progress 3 shows "3/5" and a disabled button, and progress 5 shows "5/5" and enables
            // it.
            m_btnGet.interactable = process == target;
        }

        Scene.AddButtonAction( m_btnGet, ()=>{
            HttpClient.GetTaskScore( type, (JsonData data)=>{
                // Player data is updated first so that the list redraw reads the new status and
                // shows this row as received.
                GameData.Instance.CurrentPlayerData.UpdateAll( data );
                dailyMissionPan.RefreshData();
                UIUtils.ShowPrompt( m_scene, "receive_successful" );
            }, (int errorCode)=>{
                UIUtils.ShowMessageBox( TextData.Instance[ "receive_fail" ] );
            });
        });
    }
}
