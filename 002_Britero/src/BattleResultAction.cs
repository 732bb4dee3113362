using System.Collections;

/// <summary>
/// The end of a fight: shows whether my side (side 0) won.
/// </summary>
public class BattleResultAction : BattleAction
{
	protected BattleResult m_result;

	public BattleResultAction( BattleResult result )
	{
		m_result = result;
	}

	protected virtual bool IsWin
	{
		get { return m_result.WinSide == 0; }
	}

	public override IEnumerator Play( BattleScene scene )
	{
		// m_result is read only now, so a server result set by CheckComputeResult is what shows.
		scene.ShowResult( IsWin );
		yield return scene.Wait( 2f );
	}
}
