using System.Collections;

/// <summary>
/// The fighter raises a shield that cuts the damage it takes.
/// </summary>
public class AntihurtStartAction : BattleAction
{
	public BattleFighter m_fighter;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.PlayEffectLoop( "node_d", "eff_shield" );
		yield return scene.Wait( 0.3f );
	}
}
