/*
 * Judges a campaign's outcome against one victory condition at three checkpoints: after damage, on
 * a fighter's death and at round start. It judges again when the battle ends. Init sets the
 * condition and params and clears pending actions. Each check returns a BattleResult when the
 * outcome is decided early, or null otherwise, and may store a flee action and a dialog action.
 * CheckOnBattleEnd sets IsCampaignVictory, then queues the stored actions followed by the result
 * action with the director. Group 0 is the player's side and group 1 the enemy's.
 */
using UnityEngine;

public class CampaignResultChecker
{
	private BattleComputer m_computer;

	public CampaignResultChecker ()
	{

	}

	public CampaignVictoryCondition VictoryCondition {
		get;
		private set;
	}

	/// <summary>
	/// Meaning depends on the condition: an HP percent limit, a lost-fighter limit, a 1-based enemy
	/// slot, a round limit or a kill count.
	/// </summary>
	public int Param1 {
		get;
		private set;
	}

	/// <summary>
	/// Used only by KillCentainEnemyWithRoundLimit, as the 1-based enemy slot.
	/// </summary>
	public int Param2 {
		get;
		private set;
	}

	public BattleAction FighterAction {
		get;
		private set;
	}

	public BattleAction DialogAction {
		get;
		private set;
	}

	/// <summary>
	/// Call at the start of each battle so that actions stored in the previous one are not queued
	/// again.
	/// </summary>
	public void Init (BattleComputer computer, CampaignVictoryCondition condition, int param1, int param2)
	{
		m_computer = computer;

		VictoryCondition = condition;

		Param1 = param1;

		Param2 = param2;

		FighterAction = null;

		DialogAction = null;
	}

	/// <summary>
	/// EnemyHpBelowLimit wins, with the enemy fleeing, once the enemy's remaining HP percent drops
	/// below Param1. killAllEnemyWithHpLimit loses once the player's lost percent goes above
	/// Param1.
	/// </summary>
	public BattleResult CheckOnDamage ()
	{
		if (VictoryCondition == CampaignVictoryCondition.EnemyHpBelowLimit) {

			BattleFighterGroup enemyFighterGroup = BattleManager.Instance.GetBattleFighterGroup (1);

			int totalMaxHp = enemyFighterGroup.TotalMaxHp;

			int totalRemainingHp = enemyFighterGroup.GetTotalRemainingHp ();

			// Integer percent relies on TotalMaxHp set by ResetForCompute: 2500 left of 10000 is
			// 25, so a Param1 of 25 is not yet below the limit.
			int remainingHpPercent = totalRemainingHp * 100 / totalMaxHp;

			if (remainingHpPercent < Param1) {

				FighterAction = new CampaignEnemyFleeAction ();

				DialogAction = new DialogAction (TextData.Instance ["campaign_enemy_hp_below"], true);

				return new BattleResult (){
					IsCampaignVictory = true
				};
			}

		} else if (VictoryCondition == CampaignVictoryCondition.killAllEnemyWithHpLimit) {

			BattleFighterGroup myFighterGroup = BattleManager.Instance.GetBattleFighterGroup (0);
			
			int totalMaxHp = myFighterGroup.TotalMaxHp;
			
			int totalRemainingHp = myFighterGroup.GetTotalRemainingHp ();

			int lostHp = totalMaxHp - totalRemainingHp;
			
			// Max 8000 with 5000 left loses 3000, and 300000 / 8000 truncates to 37, so a Param1
			// of 40 has not failed yet.
			int lostHpPercent = lostHp * 100 / totalMaxHp;
			
			if (lostHpPercent > Param1) {

				DialogAction = new DialogAction (TextData.Instance ["campaign_my_hp_below"], false);

				return new BattleResult (){
					IsCampaignVictory = false
				};
			}
		}

		return null;
	}

	public BattleResult CheckOnFighterDeath (BattleFighter fighter, int roundNumber)
	{
		if (VictoryCondition == CampaignVictoryCondition.MyLostFighterNumLimit) {

			BattleFighterGroup myFighterGroup = BattleManager.Instance.GetBattleFighterGroup (0);
			
			// Strictly greater, so with Param1 2 the battle is lost on the third lost fighter.
			if (myFighterGroup.LostFighterNum > Param1) {

				DialogAction = new DialogAction (TextData.Instance ["campaign_my_fighter_lost"], false);

				return new BattleResult (){
					IsCampaignVictory = false
				};
			}

		} else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemy) {

			// Param1 is a 1-based slot and LineupIndex is 0-based, so Param1 3 matches LineupIndex
			// 2.
			if (fighter.Side == 1 && fighter.LineupIndex == Param1 - 1) {

				DialogAction = new DialogAction (TextData.Instance ["campaign_centain_enemy_killed"], true);

				return new BattleResult (){
					IsCampaignVictory = true
				};
			}

		} else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemyWithRoundLimit) {

			// Here Param2 is the slot and Param1 the round limit; a kill made in the limit round
			// itself still counts.
			if (fighter.Side == 1 && fighter.LineupIndex == Param2 - 1 && roundNumber <= Param1) {

				DialogAction = new DialogAction (TextData.Instance ["campaign_centain_enemy_killed"], true);
				
				return new BattleResult (){
					IsCampaignVictory = true
				};
			}

		}  else if (VictoryCondition == CampaignVictoryCondition.KillNEnemy) {

			BattleFighterGroup enemyFighterGroup = BattleManager.Instance.GetBattleFighterGroup (1);

			// KillNEnemy uses >=, so with Param1 3 the third enemy loss wins.
			if (enemyFighterGroup.LostFighterNum >= Param1) {

				FighterAction = new CampaignEnemyFleeAction ();

				DialogAction = new DialogAction (TextData.Instance ["campaign_kill_n_enemy"], true);
				
				return new BattleResult (){
					IsCampaignVictory = true
				};
			}
		}


		return null;
	}

	/// <summary>
	/// roundNumber &gt; Param1 means the limit has passed. With Param1 5, the round-limit
	/// conditions fail and HoldNRound succeeds at the start of round 6.
	/// </summary>
	public BattleResult CheckOnRoundStart (int roundNumber)
	{
		if (VictoryCondition == CampaignVictoryCondition.KillAllEnemyWithRoundLimit) {

			if (roundNumber > Param1) {

				FighterAction = new CampaignEnemyFleeAction ();

				DialogAction = new DialogAction (TextData.Instance ["campaign_killall_round_fail"], false);

				return new BattleResult (){
					IsCampaignVictory = false
				};
			}

		} else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemyWithRoundLimit) {
			
			if (roundNumber > Param1) {

				FighterAction = new CampaignEnemyFleeAction ();
				
				DialogAction = new DialogAction (TextData.Instance ["campaign_kill_center_round_fail"], false);
				
				return new BattleResult (){
					IsCampaignVictory = false
				};
			}
		} else if (VictoryCondition == CampaignVictoryCondition.HoldNRound) {
			
			if (roundNumber > Param1) {

				DialogAction = new DialogAction (TextData.Instance ["campaign_hold_n_round_success"], true);
				
				return new BattleResult (){
					IsCampaignVictory = true
				};
			}
		}

		return null;
	}

	public void CheckOnBattleEnd (ref BattleResult result)
	{
		// An enemy win is a campaign loss whatever the condition.
		if (result.WinSide == 1) {
			
			result.IsCampaignVictory = false;
			
		} else {
			
			// When side 1 did not win, each listed condition decides IsCampaignVictory. Conditions
			// decided by earlier checks count as victory, and any unlisted condition leaves the
			// value as it came in.
			if (VictoryCondition == CampaignVictoryCondition.KillAllEnemy) {
				
				result.IsCampaignVictory = true;
				
			} else if (VictoryCondition == CampaignVictoryCondition.KillAllEnemyWithRoundLimit) {
				
				result.IsCampaignVictory = result.FinalRoundNum <= Param1;
				
			} else if (VictoryCondition == CampaignVictoryCondition.killAllEnemyWithHpLimit) {
				
				BattleFighterGroup myFighterGroup = BattleManager.Instance.GetBattleFighterGroup (0);
				
				int totalMaxHp = myFighterGroup.TotalMaxHp;
				
				int totalRemainingHp = myFighterGroup.GetTotalRemainingHp ();
				
				int lostHp = totalMaxHp - totalRemainingHp;
				
				int lostHpPercent = lostHp * 100 / totalMaxHp;

				result.IsCampaignVictory = lostHpPercent <= Param1;

			} else if (VictoryCondition == CampaignVictoryCondition.MyLostFighterNumLimit) {
				
				result.IsCampaignVictory = true;
				
			} else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemy
			           || VictoryCondition == CampaignVictoryCondition.KillCentainEnemyWithRoundLimit
			           || VictoryCondition == CampaignVictoryCondition.HoldNRound
			           || VictoryCondition == CampaignVictoryCondition.EnemyHpBelowLimit
			           || VictoryCondition == CampaignVictoryCondition.KillNEnemy) {
				
				result.IsCampaignVictory = true;
			}
		}

		GameUtils.Log ("campaign victory:" + result.IsCampaignVictory);

		// Queue order is the stored flee action, then the dialog, then the result action.
		if (FighterAction != null) {

			BattleManager.Instance.Director.AddAttackAction (FighterAction);
		}

		if (DialogAction != null) {

			BattleManager.Instance.Director.AddAttackAction (DialogAction);
		}

		CampaignResultAction attackAction = new CampaignResultAction (result);
		
		BattleManager.Instance.Director.AddAttackAction (attackAction);
	}
}
