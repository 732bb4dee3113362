using System.Collections;

/// <summary>
/// A gun or missile attack (BattleMove) with its hits, misses and deaths.
/// </summary>
public class AttackAction : BattleAction
{
	public BattleMove m_move;
	// Boss-lock range: enemy lineup slots marked whether or not a fighter is hit there; null if none.
	public int[] m_targetLocations;

	public AttackAction( BattleMove move, int[] targetLocations )
	{
		m_move = move;
		m_targetLocations = targetLocations;
	}

	public override IEnumerator Play( BattleScene scene )
	{
		BattleFighter attacker = m_move.Attacker;
		bool isMissile = m_move.Missile != null;

		attacker.FighterPlayer.PlayAnimation( isMissile ? "fighter_missile_attack" : "fighter_attack" );
		attacker.FighterPlayer.PlayEffect( "node_a1", isMissile ? "eff_missile_fire" : "eff_gun_fire", 1f );
		attacker.FighterPlayer.PlayEffect( "node_a2", isMissile ? "eff_missile_fire" : "eff_gun_fire", 1f );

		if ( m_targetLocations != null )
		{
			int targetSide = 1 - attacker.Side;
			for ( int i = 0; i < m_targetLocations.Length; ++i )
			{
				FighterPlayer.PlayEffect3D( targetSide, scene.GetFighterNode( targetSide, m_targetLocations[ i ] ), "eff_lock", 1f );
			}
		}
		yield return scene.Wait( 0.3f );

		for ( int i = 0; i < m_move.Defenders.Length; ++i )
		{
			BattleFighter defender = m_move.Defenders[ i ];
			// Fighters already dead when the move was computed took no part in it.
			if ( defender == null || defender.FighterPlayer.HpDisplay <= 0 )
			{
				continue;
			}

			if ( m_move.IsEvades[ i ] )
			{
				defender.FighterPlayer.PlayAnimation( "fighter_evade" );
				scene.ShowFloatText( defender, TextData.Instance[ "battle_evade" ] );
				continue;
			}

			defender.FighterPlayer.PlayAnimation( isMissile ? "fighter_missile_hurt" : "fighter_hurt" );
			defender.FighterPlayer.PlayHurtEffect( isMissile ? "eff_missile_hit" : "eff_gun_hit", 1f );

			string text = "-" + m_move.Damages[ i ];
			if ( m_move.IsCris[ i ] )
			{
				text = TextData.Instance[ "battle_cri" ] + text;
			}
			if ( m_move.IsBlocks[ i ] )
			{
				text = TextData.Instance[ "battle_block" ] + text;
			}
			scene.Hurt( defender, m_move.Damages[ i ], text );
		}
		yield return scene.Wait( 0.6f );
	}
}
