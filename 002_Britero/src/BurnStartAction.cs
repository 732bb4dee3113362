using System.Collections;

/// <summary>
/// A burn buff starts on the fighter (up to three stack).
/// </summary>
public class BurnStartAction : BattleAction
{
	public BattleFighter m_fighter;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.PlayEffectLoop( "node_d", "eff_burn" );
		yield return scene.Wait( 0.3f );
	}
}
