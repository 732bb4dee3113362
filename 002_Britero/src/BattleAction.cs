using System.Collections;

/// <summary>
/// One step of a computed fight. BattleComputer queues the steps in order through
/// BattleManager.Director, and BattleScene plays them one after another.
/// </summary>
public class BattleAction
{
	/// <summary>
	/// Shows the step on the battle scene; the next action starts when this ends.
	/// </summary>
	public virtual IEnumerator Play( BattleScene scene )
	{
		yield break;
	}
}
