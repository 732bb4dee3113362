using System.Collections;

/// <summary>
/// The last burn buff on the fighter has run out.
/// </summary>
public class BurnEndAction : BattleAction
{
	public BattleFighter m_fighter;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.StopEffectLoop( "node_d", "eff_burn" );
		yield break;
	}
}
