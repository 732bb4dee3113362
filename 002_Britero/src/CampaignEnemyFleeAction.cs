using System.Collections;

/// <summary>
/// The enemy fighters still alive fly off when a campaign fight ends early.
/// </summary>
public class CampaignEnemyFleeAction : BattleAction
{
	public override IEnumerator Play( BattleScene scene )
	{
		BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup( 1 );
		for ( int i = 0; i < group.GetFighterCount(); ++i )
		{
			BattleFighter fighter = group.GetBattleFighter( i );
			if ( fighter != null && fighter.FighterPlayer.HpDisplay > 0 )
			{
				fighter.FighterPlayer.PlayAnimation( "fighter_flee" );
				fighter.FighterPlayer.PlayEngineAndSmokeEffect( 1f );
				fighter.FighterPlayer.HpBar.SetActive( false );
			}
		}
		yield return scene.Wait( 1f );
	}
}
