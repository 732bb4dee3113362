/// <summary>
/// The end of a campaign fight: won when the level's victory condition is met.
/// </summary>
public class CampaignResultAction : BattleResultAction
{
	public CampaignResultAction( BattleResult result ) : base( result )
	{
	}

	protected override bool IsWin
	{
		get { return m_result.IsCampaignVictory; }
	}
}
