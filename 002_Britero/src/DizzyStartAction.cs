using System.Collections;

/// <summary>
/// The fighter is stunned and skips its attacks until DizzyEndAction.
/// </summary>
public class DizzyStartAction : BattleAction
{
	public BattleFighter m_fighter;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.PlayEffectLoop( "node_f", "eff_dizzy" );
		yield return scene.Wait( 0.3f );
	}
}
