using System.Collections;

/// <summary>
/// The shield of the fighter is gone.
/// </summary>
public class AntihurtEndAction : BattleAction
{
	public BattleFighter m_fighter;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.StopEffectLoop( "node_d", "eff_shield" );
		yield break;
	}
}
