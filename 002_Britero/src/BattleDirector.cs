using System.Collections.Generic;

/// <summary>
/// The script of one fight: the actions BattleComputer queues, in the order BattleScene plays them.
/// </summary>
public class BattleDirector
{
	public List<BattleAction> Actions = new List<BattleAction>();

	public void AddAttackAction( BattleAction action )
	{
		Actions.Add( action );
	}

	public void AddAttackActionFromMove( BattleMove move, int[] targetLocations )
	{
		Actions.Add( new AttackAction( move, targetLocations ) );
	}
}
