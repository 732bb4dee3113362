using System.Collections;

/// <summary>
/// A line of dialog shown during the fight: why a campaign fight ends early, or the first battle's
/// script.
/// </summary>
public class DialogAction : BattleAction
{
	public string m_text;
	// Whether the line announces a campaign win (true) or a failure (false).
	public bool m_isVictory;
	// Avatar sprite name and the side it speaks for; null shows no avatar.
	public string m_avatar;
	public int m_side;

	public DialogAction( string text, bool isVictory )
	{
		m_text = text;
		m_isVictory = isVictory;
	}

	public override IEnumerator Play( BattleScene scene )
	{
		scene.ShowDialog( this );
		yield return scene.Wait( 2f );
		scene.ShowDialog( null );
	}
}
