using UnityEngine;
using LitJson;
using Britero;

/// <summary>
/// Runs every fight. The caller sets the two groups and PlayEndCallback, then EnterBattle opens
/// BattleScene; the scene computes the fight from the seed (BattleComputer fills Director) one
/// frame later, plays it, and calls OnPlayEnd, which calls PlayEndCallback.
/// </summary>
public class BattleManager
{
	public enum BattleType
	{
		FirstBattle,
		Campaign,
		Arena,
		BloodWar,
		LootFragment,
		LootOil,
		WorldBoss,
		CashBoss,
		InstanceBoss,
		Replay, // the last fight again, with the groups it had
	}

	private static BattleManager s_instance;

	public static BattleManager Instance
	{
		get
		{
			if ( s_instance == null )
			{
				s_instance = new BattleManager();
			}
			return s_instance;
		}
	}

	private BattleFighterGroup[] m_groups = new BattleFighterGroup[ 2 ];
	private BattleComputer m_computer;
	private long m_randomSeed;
	private JsonData m_campaignLevelJsonData;
	// The server's result of this fight; -1 when it gave none (replays, the first battle).
	private int m_serverWinSide = -1;
	private int m_serverDamage;

	public BattleScene mBattleScene;
	// 3D root of the battle (map, fighter slots, side cameras); BattleScene makes it.
	public GameObject m_battleSceneRoot;

	public BattleDirector Director { get; private set; }
	public BattlePlayEndDelegate PlayEndCallback { get; set; }
	public BattleType CurrentBattleType { get; private set; }
	public bool IsBossBattle { get; private set; }
	// Stars the server gave this fight (0 for a loss); shown with the result.
	public int Star { get; set; }
	// Map of the fight: the campaign level's scene column.
	public int MapIndex { get; set; }
	// Round limit of this fight instead of BattleComputer's 30; 0 for none.
	public int SpecialLimitRound { get; set; }

	private BattleManager()
	{
		MapIndex = 1;
	}

	public void SetFighterGroup( int side, BattleFighterGroup group )
	{
		if ( m_groups[ side ] != null && m_groups[ side ] != group )
		{
			m_groups[ side ].Destroy();
		}
		m_groups[ side ] = group;
	}

	public BattleFighterGroup GetBattleFighterGroup( int side )
	{
		return m_groups[ side ];
	}

	/// <summary>
	/// winSide 0 is my side; damage is my side's total damage.
	/// </summary>
	public void SetServerComputeResult( int winSide, int damage )
	{
		m_serverWinSide = winSide;
		m_serverDamage = damage;
	}

	public void SetCampaignLevelJsonData( JsonData levelJsonData )
	{
		m_campaignLevelJsonData = levelJsonData;
	}

	/// <summary>
	/// Opens BattleScene. Star, the campaign level and the scene's skip may still be set after
	/// this call: the fight is computed on the next frame.
	/// </summary>
	public void EnterBattle( long randomSeed, BattleType battleType, bool isBossBattle = false )
	{
		m_randomSeed = randomSeed;
		CurrentBattleType = battleType;
		IsBossBattle = isBossBattle;
		m_campaignLevelJsonData = null;

		SceneManager.Instance.ChangeToScene( "BattleScene" );
		mBattleScene = SceneManager.Instance.CurrentScene as BattleScene;
	}

	/// <summary>
	/// Computes the whole fight into a new Director.
	/// </summary>
	public void ComputeBattle()
	{
		Director = new BattleDirector();
		m_computer = new BattleComputer();
		m_computer.Init( m_groups[ 0 ], m_groups[ 1 ], m_randomSeed );
		if ( m_campaignLevelJsonData != null )
		{
			m_computer.SetCampaignVictoryCondition( ( int )m_campaignLevelJsonData[ "victory_condition" ],
				( int )m_campaignLevelJsonData[ "victory_param1" ], ( int )m_campaignLevelJsonData[ "victory_param2" ] );
		}
		m_computer.Run();
	}

	/// <summary>
	/// BattleComputer's outcome against the server's. The server's stands: on a difference the
	/// result the fight shows is set to it.
	/// </summary>
	public void CheckComputeResult( int winSide, int damage )
	{
		if ( m_serverWinSide < 0 )
		{
			return;
		}

		BattleResult result = m_computer.BattleResult;
		// A campaign fight is won by its victory condition, not by who is left.
		if ( m_campaignLevelJsonData != null )
		{
			winSide = result.IsCampaignVictory ? 0 : 1;
		}
		if ( winSide != m_serverWinSide || damage != m_serverDamage )
		{
			GameUtils.Log( string.Format( "battle result differs from server: win side {0}/{1}, damage {2}/{3}",
				winSide, m_serverWinSide, damage, m_serverDamage ) );
			result.WinSide = m_serverWinSide;
			result.IsCampaignVictory = m_serverWinSide == 0;
			result.AttackSideTotalDamage = m_serverDamage;
		}
	}

	public GameObject CreateSideUI( int side, string prefabName )
	{
		return mBattleScene.InstantiatePrefab( mBattleScene.SideUIRoots[ side ], prefabName, false );
	}

	/// <summary>
	/// Puts a side's UI object over a world position as that side's camera sees it.
	/// </summary>
	public void PlaceSideUIOnWorld( GameObject ui, int side, Vector3 worldPos )
	{
		Camera camera = mBattleScene.SideCameras[ side ];
		Vector3 screenPos = camera.ViewportToScreenPoint( camera.WorldToViewportPoint( worldPos ) );
		ui.transform.position = new Vector3( screenPos.x, screenPos.y, 0 );
	}

	/// <summary>
	/// Playback is over: clears the fight and calls PlayEndCallback.
	/// </summary>
	public void OnPlayEnd()
	{
		BattlePlayEndDelegate callback = PlayEndCallback;
		ClearBattle();
		if ( callback != null )
		{
			callback();
		}
	}

	/// <summary>
	/// Stops the fight without PlayEndCallback (the game is restarting or logging in again).
	/// </summary>
	public void ExitBattle()
	{
		if ( mBattleScene != null && mBattleScene.ScriptObject != null )
		{
			mBattleScene.ScriptObject.StopAllCoroutines();
		}
		ClearBattle();
	}

	/// <summary>
	/// The groups are kept (without their models) so that a Replay can play them again.
	/// </summary>
	private void ClearBattle()
	{
		for ( int side = 0; side < 2; ++side )
		{
			if ( m_groups[ side ] != null )
			{
				m_groups[ side ].DestroyFighterPlayers();
			}
		}
		if ( mBattleScene != null )
		{
			mBattleScene.ClearSideUIs();
		}
		PlayEndCallback = null;
		SpecialLimitRound = 0;
		m_serverWinSide = -1;
	}
}
