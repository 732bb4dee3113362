using System.Collections;

/// <summary>
/// The fighter takes the damage of its burn buffs at the start of its turn.
/// </summary>
public class BurnAction : BattleAction
{
	public BattleFighter m_fighter;
	public int m_damage;

	public override IEnumerator Play( BattleScene scene )
	{
		m_fighter.FighterPlayer.PlayEffect( "node_d", "eff_burn_hit", 1f );
		scene.Hurt( m_fighter, m_damage, "-" + m_damage );
		yield return scene.Wait( 0.5f );
	}
}
