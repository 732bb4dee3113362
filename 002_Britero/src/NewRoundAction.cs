using System.Collections;
using LitJson;

/// <summary>
/// The start of a round. In the first battle the scripted dialogs of the round follow it.
/// </summary>
public class NewRoundAction : BattleAction
{
	public int m_roundNumber;

	public NewRoundAction( int roundNumber )
	{
		m_roundNumber = roundNumber;
	}

	public override IEnumerator Play( BattleScene scene )
	{
		scene.ShowRound( m_roundNumber );
		yield return scene.Wait( 0.5f );

		if ( BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.FirstBattle )
		{
			JsonData dialogs = BattleDataMgr.Instance.FirstBattleAction;
			for ( int i = 0; i < dialogs.Count; ++i )
			{
				JsonData row = dialogs[ i ];
				if ( ( int )row[ "round" ] == m_roundNumber )
				{
					DialogAction dialog = new DialogAction( TextData.Instance[ ( string )row[ "dialog" ] ], true );
					dialog.m_avatar = ( string )row[ "avatar" ];
					dialog.m_side = ( int )row[ "side" ];
					yield return dialog.Play( scene );
				}
			}
		}
	}
}
