using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Britero;

/// <summary>
/// The fight on screen: BattleManager.EnterBattle opens it; it computes the fight, places both
/// groups and plays the Director's actions, with a skip and a speed button.
/// </summary>
public class BattleScene : Britero.Scene
{
	// UI parents of each side's HP bars and float texts, and the camera each side is drawn with.
	public GameObject[] SideUIRoots = new GameObject[ 2 ];
	public Camera[] SideCameras = new Camera[ 2 ];

	private Text[] m_txtNames = new Text[ 2 ];
	private Slider[] m_sliderGroupHps = new Slider[ 2 ];
	private Text m_txtRound;
	private Button m_btnSkip;
	private Text m_txtSpeed;
	private GameObject m_panDialog;
	private GameObject m_panResult;
	// 3D part (map, fighter slots, side cameras); BattleManager.m_battleSceneRoot while it lives.
	private GameObject m_root3D;

	private int m_speed = 1;
	// A skip needs no unlock (a campaign level already passed).
	private bool m_forceSkip;
	private bool m_isSkipped;

	public BattleScene()
	{
		CacheGroupName = "battle";
	}

	public override GameObject Create()
	{
		CreateFromPrefab( Game.Instance.CanvasObject, "UI/Battle/battle_ui" );

		m_root3D = InstantiatePrefab( Game.Instance.gameObject, "3d/battle/battle_scene", false );
		m_root3D.SetActive( false );
		BattleManager.Instance.m_battleSceneRoot = m_root3D;

		for ( int side = 0; side < 2; ++side )
		{
			SideUIRoots[ side ] = FindChildObject( "pan_side_" + side );
			SideCameras[ side ] = FindChildObject( m_root3D, "camera_" + side ).GetComponent<Camera>();
			m_txtNames[ side ] = FindChildObject( "txt_name_" + side ).GetComponent<Text>();
			m_sliderGroupHps[ side ] = FindChildObject( "slider_hp_" + side ).GetComponent<Slider>();
		}
		m_txtRound = FindChildObject( "txt_round" ).GetComponent<Text>();
		m_btnSkip = FindChildObject( "btn_skip" ).GetComponent<Button>();
		m_txtSpeed = FindChildObject( "txt_speed" ).GetComponent<Text>();
		m_panDialog = FindChildObject( "pan_dialog" );
		m_panResult = FindChildObject( "pan_result" );

		AddButtonAction( m_btnSkip, OnSkip );
		AddButtonAction( "btn_speed", OnSpeed );

		return RootObject;
	}

	public override void Enter( string option, Dictionary<string, object> data )
	{
		base.Enter( option, data );
		BattleManager manager = BattleManager.Instance;
		m_root3D.SetActive( true );

		m_forceSkip = false;
		m_isSkipped = false;
		// The first battle is the tutorial's and plays to the end.
		m_btnSkip.gameObject.SetActive( manager.CurrentBattleType != BattleManager.BattleType.FirstBattle );
		m_txtSpeed.text = "x" + m_speed;
		m_txtRound.text = string.Empty;
		m_panDialog.SetActive( false );
		m_panResult.SetActive( false );

		AudioManager.Instance.PlayBGM( manager.IsBossBattle ? "boss" : "battle" );
		ScriptObject.StartCoroutine( PlayBattle() );
	}

	public override void Hide()
	{
		// Before base.Hide, which may destroy the scene and its 3D root.
		m_root3D.SetActive( false );
		base.Hide();
	}

	public override void Destroy()
	{
		if ( m_root3D != null )
		{
			GameObject.Destroy( m_root3D );
			m_root3D = null;
		}
		base.Destroy();
	}

	public void SetForceSkip( bool forceSkip )
	{
		m_forceSkip = forceSkip;
	}

	private IEnumerator PlayBattle()
	{
		// The caller sets Star, the campaign level and the skip right after EnterBattle.
		yield return null;

		BattleManager manager = BattleManager.Instance;
		manager.ComputeBattle();
		SetupFighters( manager );

		List<BattleAction> actions = manager.Director.Actions;
		for ( int i = 0; i < actions.Count; ++i )
		{
			// A skip goes straight to the last action, the result.
			if ( m_isSkipped )
			{
				i = actions.Count - 1;
			}
			yield return actions[ i ].Play( this );
		}
		manager.OnPlayEnd();
	}

	private void SetupFighters( BattleManager manager )
	{
		GameObject map = FindChildObject( m_root3D, "map" );
		RemoveAllChildren( map );
		InstantiatePrefab( map, "3d/map/map_" + manager.MapIndex, false );

		for ( int side = 0; side < 2; ++side )
		{
			BattleFighterGroup group = manager.GetBattleFighterGroup( side );
			group.GroupPlayer.Init();
			group.GroupPlayer.SetupFighterMeshes( FindChildObject( m_root3D, "fighter_group_" + side ) );
			for ( int i = 0; i < group.GetFighterCount(); ++i )
			{
				BattleFighter fighter = group.GetBattleFighter( i );
				if ( fighter != null )
				{
					fighter.FighterPlayer.LoadFighterMesh();
					fighter.FighterPlayer.PlayAnimation( "fighter_flying" );
				}
			}
			group.GroupPlayer.SetupFighterUIs();
			for ( int i = 0; i < group.GetFighterCount(); ++i )
			{
				BattleFighter fighter = group.GetBattleFighter( i );
				if ( fighter != null )
				{
					// Fills the HP bar (a bar kept from an earlier fight too).
					fighter.FighterPlayer.UpdateDisplayHp( 0 );
				}
			}
			m_txtNames[ side ].text = group.Nickname;
		}
		UpdateGroupHps();
	}

	/// <summary>
	/// Removes the HP bars and float texts of the fight that ended.
	/// </summary>
	public void ClearSideUIs()
	{
		RemoveAllChildren( SideUIRoots[ 0 ] );
		RemoveAllChildren( SideUIRoots[ 1 ] );
	}

	/// <summary>
	/// A pause in playback, shorter at a higher speed.
	/// </summary>
	public WaitForSeconds Wait( float seconds )
	{
		return new WaitForSeconds( seconds / m_speed );
	}

	public GameObject GetFighterNode( int side, int lineupIndex )
	{
		GameObject groupNode = FindChildObject( m_root3D, "fighter_group_" + side );
		return FindChildObject( groupNode, "fighter_node" + ( lineupIndex + 1 ) );
	}

	/// <summary>
	/// Takes damage off the fighter's shown HP; a fighter brought to 0 explodes.
	/// </summary>
	public void Hurt( BattleFighter fighter, int damage, string text )
	{
		FighterPlayer player = fighter.FighterPlayer;
		player.UpdateDisplayHp( damage );
		ShowFloatText( fighter, text );
		if ( player.HpDisplay == 0 )
		{
			player.PlayAnimation( "fighter_die" );
			player.PlayEffect( "node_d", "eff_explode", 2f, true );
			player.HpBar.SetActive( false );
		}
		UpdateGroupHps();
	}

	public void ShowFloatText( BattleFighter fighter, string text )
	{
		BattleManager manager = BattleManager.Instance;
		GameObject floatText = manager.CreateSideUI( fighter.Side, "UI/Battle/float_text" );
		floatText.AddComponent<FloatText>();
		floatText.GetComponent<Animator>().speed = m_speed;
		floatText.GetComponentInChildren<Text>().text = text;
		manager.PlaceSideUIOnWorld( floatText, fighter.Side, fighter.FighterPlayer.GetAttachNode( "node_d" ).transform.position );
	}

	private void UpdateGroupHps()
	{
		for ( int side = 0; side < 2; ++side )
		{
			FighterGroupPlayer groupPlayer = BattleManager.Instance.GetBattleFighterGroup( side ).GroupPlayer;
			m_sliderGroupHps[ side ].value = ( float )groupPlayer.TotalDisplayHp / groupPlayer.TotalDisplayHpMax;
		}
	}

	public void ShowRound( int roundNumber )
	{
		m_txtRound.text = string.Format( TextData.Instance[ "battle_round" ], roundNumber );
	}

	/// <summary>
	/// Shows the dialog panel with the action's line; null hides it.
	/// </summary>
	public void ShowDialog( DialogAction dialog )
	{
		m_panDialog.SetActive( dialog != null );
		if ( dialog == null )
		{
			return;
		}
		FindChildObject( m_panDialog, "txt_dialog" ).GetComponent<Text>().text = dialog.m_text;
		Image imgAvatar = FindChildObject( m_panDialog, "img_npc_avatar" ).GetComponent<Image>();
		Image imgAvatar2 = FindChildObject( m_panDialog, "img_npc_avatar2" ).GetComponent<Image>();
		imgAvatar.gameObject.SetActive( dialog.m_avatar != null && dialog.m_side == 0 );
		imgAvatar2.gameObject.SetActive( dialog.m_avatar != null && dialog.m_side == 1 );
		if ( dialog.m_avatar != null )
		{
			imgAvatar.sprite = UIUtils.GetAvaterSprite( dialog.m_avatar );
			imgAvatar2.sprite = imgAvatar.sprite;
		}
	}

	/// <summary>
	/// The result panel: win or lose, and the stars the server gave.
	/// </summary>
	public void ShowResult( bool isWin )
	{
		BattleManager manager = BattleManager.Instance;
		manager.GetBattleFighterGroup( 0 ).GroupPlayer.SwitchFighterHpBars( false );
		manager.GetBattleFighterGroup( 1 ).GroupPlayer.SwitchFighterHpBars( false );

		m_panResult.SetActive( true );
		FindChildObject( m_panResult, "img_win" ).SetActive( isWin );
		FindChildObject( m_panResult, "img_lose" ).SetActive( !isWin );
		for ( int i = 0; i < 3; ++i )
		{
			FindChildObject( m_panResult, "img_star_" + ( i + 1 ) ).SetActive( isWin && i < manager.Star );
		}
	}

	private void OnSkip()
	{
		if ( m_forceSkip || CanSkip() )
		{
			m_isSkipped = true;
		}
	}

	/// <summary>
	/// The unlock each kind of fight needs for a skip; a failed check shows what unlocks it.
	/// </summary>
	private bool CanSkip()
	{
		switch ( BattleManager.Instance.CurrentBattleType )
		{
			case BattleManager.BattleType.Campaign:
				return UIUtils.CheckLevelAndVipUnlocked( this, DataMgr.LevelUnlockType.SkipCampaign, DataMgr.VipUnlockType.SkipCampaign );
			case BattleManager.BattleType.BloodWar:
				return UIUtils.CheckLevelAndVipUnlocked( this, DataMgr.LevelUnlockType.SkipBloodWar, DataMgr.VipUnlockType.SkipBloodWar );
			case BattleManager.BattleType.Arena:
				return UIUtils.CheckVipUnlocked( this, DataMgr.VipUnlockType.SkipArena );
			case BattleManager.BattleType.LootOil:
				return UIUtils.CheckVipUnlocked( this, DataMgr.VipUnlockType.SkipLootOil );
			case BattleManager.BattleType.LootFragment:
				return UIUtils.CheckVipUnlocked( this, DataMgr.VipUnlockType.SkipLootFragment );
			default:
				return true;
		}
	}

	/// <summary>
	/// x1, x2, x4 (once unlocked by level or VIP), then x1 again.
	/// </summary>
	private void OnSpeed()
	{
		if ( m_speed == 1 )
		{
			m_speed = 2;
		}
		else if ( m_speed == 2 && UIUtils.CheckLevelAndVipUnlocked( this, DataMgr.LevelUnlockType.SpeedXFour, DataMgr.VipUnlockType.SpeedXFour ) )
		{
			m_speed = 4;
		}
		else
		{
			m_speed = 1;
		}
		m_txtSpeed.text = "x" + m_speed;
	}
}
