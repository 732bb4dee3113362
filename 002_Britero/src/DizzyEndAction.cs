using System.Collections;

/// <summary>
/// The stun on the fighter is over.
/// </summary>
public class DizzyEndAction : BattleAction
{
	public BattleFighter m_fighter;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.StopEffectLoop( "node_f", "eff_dizzy" );
		yield break;
	}
}
