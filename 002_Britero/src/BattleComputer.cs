/*
 * Simulates a whole battle between two fighter groups from a fixed random seed and turns each
 * attack, counter-attack, burn, dizzy, shield, round start and final result into actions queued on
 * BattleManager's Director. Init loads the damage constants from config and stores the groups;
 * SetCampaignVictoryCondition must come after Init, because Init clears the campaign flag. Run
 * re-seeds the random sequence, resets both groups, picks the starting side by momentum and starts
 * round 1, then Step drives the battle. Step goes through BattleEndOrNextStep and NextStep back
 * into Step, one fighter turn per call, until EndBattle or EndCampaign reports the result. Each
 * round runs a gun stage and then a missile stage, and the calls share m_actionSide,
 * m_actionFighterIndex, m_currentStage, m_roundNumber and m_campaignResult.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleComputer
{
	/// <summary>
	/// StartNewRound always sets Stage_Gun first; Step switches to Stage_Missile once no fighter is
	/// left to act in the gun stage.
	/// </summary>
	enum RoundStage
	{
		Stage_Gun = 0,
		Stage_Missile = 1
	}

	/// <summary>
	/// Starts at 1 for the first round; it is used both for the round limit and for the missile
	/// fire intervals in FindMissileCanEmit.
	/// </summary>
	private int m_roundNumber; //回合数
	private RoundStage m_currentStage; //某一回合的阶段
	/// <summary>
	/// Chosen once per battle in Run; every stage begins its turn order from this side, because
	/// StartRoundStage resets m_actionSide to -1.
	/// </summary>
	private int m_initActionSide; //本回合中行动的战斗阵营

	// 当前出手者所在的战斗阵营。
	// 每次计算一个参战者出手导致的战斗结果，StartRoundStage里初值设为-1。
	private int m_actionSide;
	/// <summary>
	/// -1 after FindNextActionFighter means neither group has anyone left to act in this stage, so
	/// Step moves on to the next stage or round.
	/// </summary>
	private int m_actionFighterIndex; //行动者在行动阵营中的索引
	/// <summary>
	/// Starts as an enemy win in Init and is overwritten by EndBattle or EndCampaign; the campaign
	/// checker may also change it through a ref.
	/// </summary>
	public BattleResult BattleResult;

	//两个战斗阵营的定义
	private int SideMy;
	private int SideEnemy;

	/// <summary>
	/// Re-applied at the start of every Run, so the same groups and seed replay the same sequence
	/// of random draws.
	/// </summary>
	public long m_randomSeed { get; private set; }

	private BattleFighterGroup[] m_groups = new BattleFighterGroup[ 2 ];

	private CampaignResultChecker m_campaignChecker;
	private bool m_isCampaign = false;
	/// <summary>
	/// Becomes non-null as soon as any campaign check ends the battle; Step checks it after burn
	/// and after each move and then calls EndCampaign.
	/// </summary>
	private BattleResult m_campaignResult = null;

	/// <summary>
	/// 设置为战役战斗。determine what condition the my side can win.
	/// </summary>
	/// <param name="condition">victory condition. value refer to CampaignVictoryCondition</param>
	/// <param name="param1">winning condition param1</param>
	/// <param name="param2">winning condition param2</param>
	public void SetCampaignVictoryCondition( int condition, int param1, int param2 )
	{
		// Init sets this flag back to false, so this method only takes effect when it is called
		// after Init.
		m_isCampaign = true;
		if ( null == m_campaignChecker )
		{
			// The checker is created once and reused; each call re-initialises it with the new
			// condition.
			m_campaignChecker = new CampaignResultChecker();
		}
		m_campaignChecker.Init( this, ( CampaignVictoryCondition )condition, param1, param2 );
	}

	/// <summary>
	/// 初始化战斗对象的数据。
	/// 该方法只初始化战斗对象的一些数据，方法调用后还必须调用Run()才会开始计算出结果。
	/// </summary>
	/// <param name="myGroup">战斗时的我方舰队.</param>
	/// <param name="enemyGroup">战斗时的敌方舰队</param>
	/// <param name="randomSeed">随机数种子</param>
	public void Init( BattleFighterGroup myGroup, BattleFighterGroup enemyGroup, long randomSeed )
	{
		SideMy = 0;
		SideEnemy = 1;

		// These config values act as percentages: damage is multiplied by them and divided by 100.
		// For example, a cridam of 150 would turn a 200-damage crit into 300.
		LitJson.JsonData config = DataMgr.Instance.GameBattleConfig;
		m_cridam = ( int )config[ "cridam" ];
		m_blockdam = ( int )config[ "blockdam" ];
		m_blockcounterdam = ( int )config[ "blockcounterdam" ];
		m_default_cannon_limit_hurt = ( int )config[ "default_cannon_limit_hurt" ];
		m_default_missle_limit_hurt = ( int )config[ "default_missle_limit_hurt" ];
		m_defence_modify = ( int )config[ "defence_modify" ];
		m_burnDamageFactor = ( int )config[ "firedam_param" ];

		m_groups[ SideMy ] = myGroup;
		m_groups[ SideEnemy ] = enemyGroup;
		m_randomSeed = randomSeed;
		//初始判定敌军胜利
		BattleResult = new BattleResult();
		BattleResult.WinSide = SideEnemy;
		BattleResult.AttackSideTotalDamage = 0;
		BattleResult.IsCampaignVictory = false;
		// Clears any campaign state left from an earlier use of this object; m_campaignChecker
		// itself is kept.
		m_isCampaign = false;
		m_campaignResult = null;
	}

	/// <summary>
	/// 计算战斗结果
	/// </summary>
	public void Run()
	{
		//在战斗开始时重置随机数序列，使得所有机器计算出的结果是一致的
		GameUtils.RandomSeed( m_randomSeed );

		// 初始化
		m_groups[ SideMy ].ResetForCompute();
		// Both groups restore HP and status before the battle; the seed was set just before, so
		// every random draw that follows happens in a fixed order.
		m_groups[ SideEnemy ].ResetForCompute();

		// 决定初始行动阵营
		m_initActionSide = m_groups[ SideMy ].MomentumValue >= m_groups[ SideEnemy ].MomentumValue ? SideMy : SideEnemy;

		// 回合数归零
		m_roundNumber = 0;

		// Sets round 1 and the gun stage; Step then plays out the rest of the battle through its
		// recursive calls.
		StartNewRound();
		// 开始战斗。
		Step();
	}

	/// <summary>
	/// battle end or next step
	/// </summary>
	void BattleEndOrNextStep()
	{
		int otherSideNum = GetAnotherSide( m_actionSide );

		// The side that just acted is checked first. If a counter-attack leaves both groups fully
		// dead, the acting side wins.
		if ( m_groups[ otherSideNum ].IsAllDied() )
		{
			EndBattle( m_actionSide );
		}
		else if ( m_groups[ m_actionSide ].IsAllDied() )
		{
			EndBattle( otherSideNum );
		}
		else
		{
			NextStep();
		}
	}

	/// <summary>
	/// 计算当前参与者的出手。
	/// </summary>
	void Step()
	{
		// Updates m_actionSide and m_actionFighterIndex to the fighter whose turn it is.
		FindNextActionFighter();

		if ( m_actionFighterIndex >= 0 )
		{
			BattleFighter attacker = m_groups[ m_actionSide ].GetBattleFighter( m_actionFighterIndex );
			AttackMode attackMode = null;
			BattleMissileData missile = null;
			if ( m_currentStage == RoundStage.Stage_Gun )
			{
				// In the gun stage, an AttackRange of 0 hits a single front target; any other
				// value hits a single back target.
				if ( attacker.FighterData.AttackRange == 0 )
				{
					attackMode = new AttackFrontSingle();
				}
				else
				{
					attackMode = new AttackBackSingle();
				}
			}
			else
			{
				// In the missile stage a fighter attacks only when one of its missiles' FireRound
				// divides the current round; otherwise it still takes burn damage and its timers
				// still tick.
				missile = FindMissileCanEmit( attacker );
				if ( missile != null )
				{
					attackMode = GetAttackModeFromMissile( missile );
					// Firing its innate missile type arms NextDefenceEvade when the fighter has
					// the EvadeAfterTakenMissileAttack ability; ComputeEvadeCriBlock uses that
					// flag up on this fighter's next defence.
					if ( missile.MissileTypeId == attacker.FighterData.InnateMissileType )
					{
						int evadeRate = attacker.FighterData.GetAbilityEffectParam( DataMgr.AbilityEffectType.EvadeAfterTakenMissileAttack );
						if ( evadeRate > 0 )
						{
							attacker.NextDefenceEvade = true;
						}
					}
					// This is incremented before DoMove, so ComputeDamage sees the value 1 on the
					// fighter's first missile attack and can apply FirstMissileAttackDamageAdd.
					++attacker.MissileAttackCount;
				}
				else
				{
					ApplyBufs( attacker );

					// Burn damage or a burn death may have met a campaign condition.
					if ( m_campaignResult != null )
					{
						EndCampaign();
						return;
					}

					// A fighter killed by burn does not tick its dizzy or shield timers.
					if ( attacker.Hp > 0 )
					{
						// 行动者眩晕时间减少一回合.
						if ( attacker.DizzyTime > 0 )
						{
							DecreaseDizzy( attacker );
						}
						if ( attacker.AntihurtTime > 0 )
						{
							DecreaseAntihurt( attacker );
						}
					}
					//结算眩晕时间和护盾时间后，才能判断战斗是否结束
					BattleEndOrNextStep();
					// Returns so that the attack path below does not run for a fighter with no
					// missile to fire.
					return;
				}
			}
			int[] targetLocations = null;
			attackMode.SetRoundNumber( m_roundNumber );
			// GetTargets may also fill targetLocations, which DoMove hands on to the Director.
			BattleFighter[] defenders = attackMode.GetTargets( attacker, ref targetLocations );
			if ( defenders == null )
			{
				// A one-element array holding null makes the loops in DoMove run once and skip
				// that slot, so an attack action is still produced with no damage.
				defenders = new BattleFighter[ 1 ] { null };
			}

			// Burn is applied after targets are chosen but before the attack, so a fighter killed
			// by burn makes no move.
			ApplyBufs( attacker );
			if ( m_campaignResult != null )
			{
				EndCampaign();
				return;
			}

			if ( attacker.Hp > 0 )
			{
				// A dizzy fighter spends its turn decrementing instead of attacking. DizzyTime
				// counts stage turns: DizzyRound 1 becomes DizzyTime 2, which means two skipped
				// turns.
				if ( attacker.DizzyTime > 0 )
				{
					DecreaseDizzy( attacker );
				}
				else
				{
					DoMove( attacker, defenders, missile, false, targetLocations );
				}
				// The shield ticks after the fighter's own move. StartAntihurt adds 1 so that the
				// tick right after the shielding attack does not use up a full turn of protection.
				if ( attacker.AntihurtTime > 0 )
				{
					DecreaseAntihurt( attacker );
				}
			}
			// DoMove may have set a campaign result through a damage or death check.
			if ( m_campaignResult != null )
			{
				EndCampaign();
				return;
			}

			//结算眩晕时间和护盾时间后，才能判断战斗是否结束
			//判断战斗是否结束
			BattleEndOrNextStep();
		}
		else
		{
			// Once the gun stage is used up, the missile stage of the same round begins.
			if ( m_currentStage == RoundStage.Stage_Gun )
			{
				StartRoundStage( RoundStage.Stage_Missile );
				NextStep();
			}
			else
			{
				// A false return means the battle ended at the round limit, where EndBattle has
				// already run, or through a campaign check, which is handled just below.
				if ( StartNewRound() )
				{
					NextStep();
				}
				else // battle end
				{
					if ( m_campaignResult != null )
					{
						EndCampaign();
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// 开始新的回合
	/// </summary>
	private bool StartNewRound()
	{
		//回合上限数值
		int limitRoundVal = 30;

		//回合上限特殊数值-通过关卡配置传递
		if ( BattleManager.Instance.SpecialLimitRound > 0 )
		{
			// A positive level setting replaces the default limit of 30 rounds.
			limitRoundVal = BattleManager.Instance.SpecialLimitRound;
		}

		//递增回合数
		m_roundNumber++;

		GameUtils.Log( "====== round ==" + m_roundNumber );

		// The round banner is queued only for rounds within the limit, so the round past the limit
		// shows no banner.
		if ( m_roundNumber <= limitRoundVal )
		{
			NewRoundAction newRoundAction = new NewRoundAction( m_roundNumber );
			BattleManager.Instance.Director.AddAttackAction( newRoundAction );
		}

		if ( m_isCampaign )
		{
			// The campaign check runs before the limit check, so a campaign result takes priority
			// over the round limit in the same round.
			m_campaignResult = m_campaignChecker.CheckOnRoundStart( m_roundNumber );
			if ( m_campaignResult != null )
			{
				return false;
			}
		}

		// With a limit of 30, reaching round 31 ends the battle. A CashBoss battle then counts as
		// a win for my side, and any other battle as an enemy win.
		if ( m_roundNumber > limitRoundVal ) //超过回合上限
		{
			GameUtils.Log( "battle end for max round" );
			// 专门判定现金boss战斗胜利
			if ( BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.CashBoss )
			{
				EndBattle( SideMy );
			}
			else
			{
				EndBattle( SideEnemy );
			}
			return false;
		}
		//开始回合首先从火炮开始
		StartRoundStage( RoundStage.Stage_Gun );
		return true;
	}

	/// <summary>
	/// 开始回合的某一个阶段
	/// </summary>
	/// <param name="stage">Stage.</param>
	private void StartRoundStage( RoundStage stage )
	{
		GameUtils.Log( "------ stage ---" + stage );

		m_currentStage = stage;

		// 回合各阶段起始初始化
		m_groups[ SideMy ].ResetForRoundStage();
		// Both groups reset their per-stage state before anyone acts in the new stage.
		m_groups[ SideEnemy ].ResetForRoundStage();

		// -1 makes FindNextActionFighter start the stage again from m_initActionSide.
		m_actionSide = -1;
		m_actionFighterIndex = -1;
	}

	/// <summary>
	/// Raises the next step event.
	/// </summary>
	void NextStep()
	{
		// Recurses straight into Step, so the call stack grows with each turn until the battle
		// ends.
		Step();
	}

	/// <summary>
	/// end campaign battle.
	/// </summary>
	void EndCampaign()
	{
		GameUtils.Log( "campaign victory before battle end:" + m_campaignResult.IsCampaignVictory );
		//campaign 战斗中判定结束，是否战斗胜利根据m_isCampaignVictory决定，但依然判定死亡比例。
		BattleResult.IsCampaignVictory = m_campaignResult.IsCampaignVictory;
		BattleResult.FinalRoundNum = m_roundNumber;
		BattleResult.MyLostFighterNum = m_groups[ SideMy ].LostFighterNum;
		// In a campaign, the winner follows only the checker's victory flag, not which group died.
		BattleResult.WinSide = m_campaignResult.IsCampaignVictory ? SideMy : SideEnemy;
		BattleResult.AttackSideTotalDamage = m_groups[ SideMy ].TotalDamage;

		// campaign中可能会在战斗结束之前出feature dialog，但终归是在战斗之中。
		// 如果战斗没开始，则不该出dialog
		if ( m_campaignChecker.FighterAction != null )
		{
			BattleManager.Instance.Director.AddAttackAction( m_campaignChecker.FighterAction );
		}
		if ( m_campaignChecker.DialogAction != null )
		{
			BattleManager.Instance.Director.AddAttackAction( m_campaignChecker.DialogAction );
		}

		CampaignResultAction action = new CampaignResultAction( BattleResult );
		BattleManager.Instance.Director.AddAttackAction( action );

		// The battle manager receives the same winner and damage that were written into
		// BattleResult above.
		BattleManager.Instance.CheckComputeResult( this.BattleResult.WinSide, this.BattleResult.AttackSideTotalDamage );
	}

	/// <summary>
	/// 结束战斗
	/// </summary>
	private void EndBattle( int winSide )
	{
		//设置战斗胜利的阵营
		this.BattleResult.WinSide = winSide;
		// Only my side's damage total is reported as the attacking side's damage.
		this.BattleResult.AttackSideTotalDamage = m_groups[ SideMy ].TotalDamage;
		this.BattleResult.FinalRoundNum = m_roundNumber;
		this.BattleResult.MyLostFighterNum = m_groups[ SideMy ].LostFighterNum;

		GameUtils.Log( "end battle" );
		GameUtils.Log( string.Format( "final round={0}, win side {1}, attack side totoal damage:{2}",
						this.BattleResult.FinalRoundNum, this.BattleResult.WinSide, this.BattleResult.AttackSideTotalDamage ) );


		// In a campaign the checker receives the result by ref and queues its own result handling,
		// so no BattleResultAction is queued here.
		if ( m_isCampaign )
		{
			m_campaignChecker.CheckOnBattleEnd( ref BattleResult );
		}
		else
		{
			BattleResultAction battleResultAction = new BattleResultAction( BattleResult );
			BattleManager.Instance.Director.AddAttackAction( battleResultAction );
		}

		BattleManager.Instance.CheckComputeResult( winSide, this.BattleResult.AttackSideTotalDamage );
	}

	/// <summary>
	/// 模拟战斗者陷入眩晕期
	/// </summary>
	/// <param name="fighter">战斗者.</param>
	/// <param name="time">眩晕时间</param>
	private DizzyStartAction StartDizzy( BattleFighter fighter, int time )
	{
		// Keeps whichever dizzy time is longer: a shorter new dizzy does not cut an existing one
		// short.
		if ( fighter.DizzyTime < time )
		{
			fighter.DizzyTime = time;
		}
		GameUtils.Log( string.Format( "fighter{0}{1} start dizzy, time={2}", fighter.Side, fighter.LineupIndex, time ) );

		// The action is returned instead of queued; DoMove queues it after the attack and any
		// counter-attack.
		DizzyStartAction action = new DizzyStartAction() { m_fighter = fighter };
		return action;
	}

	/// <summary>
	/// 眩晕时间过1回合
	/// </summary>
	private void DecreaseDizzy( BattleFighter fighter )
	{
		fighter.DizzyTime--;
		GameUtils.Log( string.Format( "fighter{0}{1} dizzy decrease. now time={2}", fighter.Side, fighter.LineupIndex, fighter.DizzyTime ) );
		// DizzyEndAction is queued only when the count reaches exactly 0.
		if ( fighter.DizzyTime == 0 )
		{
			DizzyEndAction action = new DizzyEndAction();
			action.m_fighter = fighter;
			BattleManager.Instance.Director.AddAttackAction( action );
			GameUtils.Log( string.Format( "fighter{0}{1} dizzy end", fighter.Side, fighter.LineupIndex ) );
		}
	}

	/// <summary>
	/// 开始护盾
	/// </summary>
	/// <returns>动作指令.</returns>
	/// <param name="fighter">Fighter.</param>
	/// <param name="time">Time.</param>
	private AntihurtStartAction StartAntihurt( BattleFighter fighter, int time )
	{
		GameUtils.Log( string.Format( "fighter{0}{1} start antihurt,time={2}", fighter.Side, fighter.LineupIndex, time ) );
		// Unlike dizzy, a new shield always overwrites the remaining shield time.
		fighter.AntihurtTime = time;
		AntihurtStartAction action = new AntihurtStartAction() { m_fighter = fighter };
		return action;
	}

	/// <summary>
	/// 护盾减少回合.
	/// </summary>
	/// <param name="fighter">Fighter.</param>
	private void DecreaseAntihurt( BattleFighter fighter )
	{
		fighter.AntihurtTime--;
		GameUtils.Log( string.Format( "fighter{0}{1} antihurt decrease. now time={2}", fighter.Side, fighter.LineupIndex, fighter.AntihurtTime ) );
		// AntihurtEndAction is queued when the shield time reaches 0.
		if ( fighter.AntihurtTime == 0 )
		{
			AntihurtEndAction action = new AntihurtEndAction();
			action.m_fighter = fighter;
			BattleManager.Instance.Director.AddAttackAction( action );
		}
	}

	/// <summary>
	/// 增加灼烧buf.
	/// </summary>
	/// <returns>The burn buf.</returns>
	/// <param name="fighter">Fighter.</param>
	/// <param name="time">Time.</param>
	/// <param name="damage">damage.</param>
	private BurnStartAction AddBurnBuf( BattleFighter fighter, int time, int damage )
	{
		// A fighter keeps at most 3 burn bufs; a fourth buf removes the oldest, at index 0, before
		// it is added.
		if ( fighter.BurnBufs.Count == 3 )
		{// 战斗者最多有3个灼烧buf，超过3个时删去最早的那个
			GameUtils.Log( string.Format( "fighter{0}{1} now has {2} burn bufs, remove first buf.", fighter.Side, fighter.LineupIndex, fighter.BurnBufs.Count ) );
			fighter.BurnBufs.RemoveAt( 0 );
		}

		FighterBuf newBuf = new FighterBuf();
		newBuf.Time = time;
		newBuf.Param = damage;
		fighter.BurnBufs.Add( newBuf );
		GameUtils.Log( string.Format( "fighter{0}{1} add burn buff, time={2} param={3}", fighter.Side, fighter.LineupIndex, newBuf.Time, newBuf.Param ) );

		BurnStartAction action = new BurnStartAction() { m_fighter = fighter };
		return action;
	}

	/// <summary>
	/// 获取当前回合由于灼烧伤害.
	/// </summary>
	/// <returns>The burn bufs damage.</returns>
	/// <param name="fighter">Fighter.</param>
	private int GetBurnBufsDamage( BattleFighter fighter )
	{
		int damage = 0;
		if ( fighter.BurnBufs.Count > 0 )
		{
			// All bufs stack: bufs with Param 10, 15 and 20 deal 45 per tick.
			for ( int i = 0; i < fighter.BurnBufs.Count; ++i )
			{
				FighterBuf buf = fighter.BurnBufs[ i ];
				damage += buf.Param;
			}
		}
		return damage;
	}


	/// <summary>
	/// 灼烧buf时间经过一回合.
	/// </summary>
	/// <param name="fighter">Fighter.</param>
	private void DecreaseBurnBufs( BattleFighter fighter )
	{
		// Runs backwards so that RemoveAt does not shift later bufs past the loop index.
		for ( int i = fighter.BurnBufs.Count - 1; i >= 0; --i )
		{
			FighterBuf buf = fighter.BurnBufs[ i ];
			buf.Time--;
			GameUtils.Log( string.Format( "fighter{0}{1} burn buf{2} decrease. now time={3}", fighter.Side, fighter.LineupIndex, i, buf.Time ) );
			if ( buf.Time == 0 )
			{
				fighter.BurnBufs.RemoveAt( i );
				GameUtils.Log( string.Format( "fighter{0}{1} burn buf{2} end", fighter.Side, fighter.LineupIndex, i ) );
			}
		}
		// BurnEndAction is queued once no bufs are left after this tick.
		if ( fighter.BurnBufs.Count == 0 )
		{
			BurnEndAction action = new BurnEndAction();
			action.m_fighter = fighter;
			BattleManager.Instance.Director.AddAttackAction( action );
		}
	}

	/// <summary>
	/// 结算战斗者身上灼烧buf的伤害.
	/// </summary>
	/// <param name="fighter">Fighter.</param>
	private void ApplyBufs( BattleFighter fighter )
	{
		// Burn damage is above 0 only while bufs exist, because ComputeBurnDamage never returns
		// less than 1.
		int burnDamage = GetBurnBufsDamage( fighter );
		if ( burnDamage > 0 )
		{
			fighter.Hp -= burnDamage;
			GameUtils.Log( string.Format( "fighter{0},{1} burn, damage={2}, now hp={3}", fighter.Side, fighter.LineupIndex, burnDamage, fighter.Hp ) );

			// 灼烧伤害计入对方阵营
			int otherSide = GetAnotherSide( fighter.Side );
			// Burn damage counts toward the total of the side opposite the burning fighter.
			m_groups[ otherSide ].TotalDamage += burnDamage;

			if ( m_isCampaign )
			{
				m_campaignResult = m_campaignChecker.CheckOnDamage();
			}

			// 战斗者死亡
			if ( fighter.Hp <= 0 )
			{
				fighter.Hp = 0;
				m_groups[ fighter.Side ].LostFighterNum++;
				// The death check runs only when the damage check has not already ended the
				// campaign.
				if ( m_isCampaign && m_campaignResult == null )
				{
					m_campaignResult = m_campaignChecker.CheckOnFighterDeath( fighter, m_roundNumber );
				}
			}

			BurnAction action = new BurnAction();
			action.m_fighter = fighter;
			action.m_damage = burnDamage;
			BattleManager.Instance.Director.AddAttackAction( action );

			// Bufs tick after dealing damage, so a buf with Time 2 deals damage on two turns.
			DecreaseBurnBufs( fighter );
		}
	}

	/// <summary>
	/// 获取伤害加成.
	/// </summary>
	/// <returns>The damage rate.</returns>
	/// <param name="fa">攻击方船员.</param>
	/// <param name="fd">Fd.</param>
	private int GetAttackSeriesDamageAdd( BattleFighterData fa, BattleFighterData fd )
	{
		// Keyed on the defender's Series, with the bonus read from the attacker's abilities.
		switch ( fd.Series )
		{
			case ( int )FighterCountry.China:
				return fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.AttackChinaDamageAdd );
			case ( int )FighterCountry.USA:
				return fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.AttackUSADamageAdd );
			case ( int )FighterCountry.Russia:
				return fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.AttackRussiaDamageAdd );
			case ( int )FighterCountry.UN:
				return fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.AttackUNDamageAdd );
			default:
				return 0;
		}
	}

	/// <summary>
	/// 获取伤害减伤.
	/// </summary>
	/// <returns>The damage rate.</returns>
	/// <param name="fa">攻击方船员.</param>
	/// <param name="fd">Fd.</param>
	private int GetSeriesDamageSub( BattleFighterData fa, BattleFighterData fd )
	{
		// Keyed on the attacker's Series, with the reduction read from the defender's abilities.
		switch ( fa.Series )
		{
			case ( int )FighterCountry.China:
				return fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.ChinaDamageSub );
			case ( int )FighterCountry.USA:
				return fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.USADamageSub );
			case ( int )FighterCountry.Russia:
				return fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.RussiaDamageSub );
			case ( int )FighterCountry.UN:
				return fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.UNDamageSub );
			default:
				return 0;
		}
	}

	/// <summary>
	/// Gets the series damage rate.
	/// </summary>
	/// <returns>The series damage rate.</returns>
	/// <param name="fa">Fa.</param>
	/// <param name="fd">Fd.</param>
	int GetSeriesDamageRate( BattleFighterData fa, BattleFighterData fd )
	{
		// The rate is a percentage: an attacker bonus of 20 and a defender reduction of 10 give a
		// rate of 110.
		int addByA = GetAttackSeriesDamageAdd( fa, fd );
		int subByD = GetSeriesDamageSub( fa, fd );

		// 纯效果数值
		int damageRate = 100 + addByA - subByD;

		return damageRate;
	}

	int m_cridam;
	int m_blockdam;
	int m_blockcounterdam;
	int m_default_cannon_limit_hurt;
	int m_default_missle_limit_hurt;
	int m_defence_modify;

	int m_burnDamageFactor;

	/// <summary>
	/// 计算伤害
	/// </summary>
	/// <returns>伤害值.</returns>
	/// <param name="attacker">攻击人.</param>
	/// <param name="defender">被攻击人.</param>
	int ComputeDamage( BattleFighter attacker, BattleFighter defender, BattleMissileData missileData, ref bool isCri, bool isBlock, bool isCounterAttack )
	{
		// Damage goes through a chain of integer percentage factors, each truncated by its
		// division by 100. Flat bonuses are applied last, and the result is at least 1.
		BattleFighterData fa = attacker.FighterData;
		BattleFighterData fd = defender.FighterData;
		int damage = 0;
		if ( missileData == null ) // 火炮
		{
			// Gun damage is Attack minus Defence, but never less than Attack * cannon_limit / 100.
			// For example, Attack 100, Defence 95 and a limit of 10 give 5, which is raised to 10.
			// Hitting this floor clears the crit, which also clears move.IsCris through the ref.
			damage = fa.Attack - fd.Defence;

			int cannonLimit = fa.Attack * m_default_cannon_limit_hurt / 100;
			if ( damage < cannonLimit )
			{
				damage = cannonLimit;
				isCri = false;
			}
		}
		else
		{
			// x/100 = (a.e*p-d.df*m)/100
			damage = ( fa.Energy * missileData.Power - fd.Defence * m_defence_modify ) / 100;
			// x/10000 = (a.e*p*m)/10000
			long limit = fa.Energy * missileData.Power * m_default_missle_limit_hurt;
			// The missile floor is Energy * Power * limit / 10000. As with guns, hitting the floor
			// cancels the crit.
			int missileLimit = ( int )( limit / 10000 );
			if ( damage < missileLimit )
			{
				damage = missileLimit;
				isCri = false;
			}
		}
		//gun/missile hurt add/sub rate
		if ( missileData == null )
		{
			// Reductions are percentages taken off 100: a GunDamageSub of 25 keeps 75% of the
			// damage.
			int gunRateSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.GunDamageSub );
			int gunRate = 100 - gunRateSub;
			damage = damage * gunRate / 100;
		}
		else
		{
			int missleRateSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.MissileDamageSub );
			int missleRate = 100 - missleRateSub;
			damage = damage * missleRate / 100;
		}

		// 技能伤害减免
		int allDamageRateSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.AllDamageSub );
		// This reduction applies to both guns and missiles.
		int allDamageRate = 100 - allDamageRateSub;
		// 伤害减免
		damage = damage * allDamageRate / 100;

		// series dam rate
		damage = damage * GetSeriesDamageRate( fa, fd ) / 100;

		// The crit multiplier is the config percentage plus the attacker's
		// CriAttackDamageMultipleAdd.
		if ( isCri )
		{
			int criDamRateAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.CriAttackDamageMultipleAdd );
			damage = damage * ( m_cridam + criDamRateAdd ) / 100;
		}
		if ( isBlock )
		{
			// A blocked hit is scaled by blockdam.
			damage = damage * m_blockdam / 100;
		}

		if ( missileData == null )
		{
			// 反击额外降伤和增伤
			if ( isCounterAttack )
			{
				// Counter-attack damage is scaled by blockcounterdam, and then raised by the
				// attacker's CounterAttackDamageAdd if it has any.
				damage = damage * m_blockcounterdam / 100;

				int counterAttackDamageAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.CounterAttackDamageAdd );
				if ( counterAttackDamageAdd > 0 )
				{
					damage = damage * ( 100 + counterAttackDamageAdd ) / 100;
				}
			}
		}

		if ( missileData == null )
		{
			int firstSecondDamageSub = 0;
			// DoMove increments DefenceCount before this call, so the values 1 and 2 are the
			// defender's first and second counted hits.
			if ( defender.DefenceCount == 1 || defender.DefenceCount == 2 )
			{
				firstSecondDamageSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.FirstSecondDamageSub );
			}
			int firstSecondDamageRate = 100 - firstSecondDamageSub;
			damage = damage * firstSecondDamageRate / 100;
		}
		else
		{
			int firstMissileAttackDamageAdd = 0;
			if ( attacker.MissileAttackCount == 1 )
			{
				firstMissileAttackDamageAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.FirstMissileAttackDamageAdd );
			}
			int firstSecondMissileDamageSub = 0;
			if ( defender.DefenceCount == 1 || defender.DefenceCount == 2 )
			{
				firstSecondMissileDamageSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.FirstSecondDamageSub );
			}
			// The first-missile bonus and the first-hits reduction combine into one rate: +30 and
			// -20 give 110.
			int firstSecondMissileDamageRate = 100 + firstMissileAttackDamageAdd - firstSecondMissileDamageSub;
			damage = damage * firstSecondMissileDamageRate / 100;
		}

		//同国家伤害增加
		int damageAddBySameSeries = attacker.DamageAddBySameSeries;
		// This is a stacked percentage held on the fighter, not read from the ability data.
		if ( damageAddBySameSeries > 0 )
		{
			damage = damage * ( 100 + damageAddBySameSeries ) / 100;
		}

		//攻击灼烧中的战斗者伤害增加
		if ( defender.BurnBufs.Count > 0 )
		{
			// The bonus applies when the target has at least one burn buf.
			int rateBuf = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.AttackBurningFighterDamageAdd );
			if ( rateBuf > 0 )
			{
				damage = damage * ( 100 + rateBuf ) / 100;
			}
		}

		// 护盾减伤
		if ( defender.AntihurtTime > 0 )
		{
			// AntihurtEffect is a percentage: 40 keeps 60% of the damage while the shield lasts.
			damage = damage * ( 100 - fd.AntihurtEffect ) / 100;
		}

		// 效果伤害有效数值
		int damageValueAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.DamageValueAdd );
		int damageValueSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.DamageValueSub );

		// Flat bonuses are added after all the percentage steps, so they are not scaled by them.
		damage = damage + damageValueAdd - damageValueSub;

		//伤害最小值为1
		if ( damage < 1 )
		{
			// Every hit that lands deals at least 1 damage; only an evade records 0.
			damage = 1;
		}

		return damage;
	}

	/// <summary>
	/// 计算灼烧伤害
	/// </summary>
	/// <returns>伤害值.</returns>
	/// <param name="attacker">攻击人.</param>
	/// <param name="defender">被攻击人.</param>
	/// <param name="missileData">missile </param>
	int ComputeBurnDamage( BattleFighter attacker, BattleFighter defender, BattleMissileData missileData )
	{
		BattleFighterData fa = attacker.FighterData;
		BattleFighterData fd = defender.FighterData;
		// burn damage 
		long burnDamageDividend = fa.Energy * missileData.Power * m_burnDamageFactor;
		int damage = ( int )( burnDamageDividend / 10000 );

		// cri burn damage

		int criRateAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.CriRateAdd );
		int antiCriRateAdd = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.AntiCriRateAdd );
		int criRate = fa.Cri + criRateAdd - ( fd.AntiCri + antiCriRateAdd );
		// 检查暴击
		bool isCri = GameUtils.RandomRange( "burn_cri", 0, 100 ) < criRate;
		if ( isCri )
		{
			int criDamRateAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.CriAttackDamageMultipleAdd );
			damage = damage * ( m_cridam + criDamRateAdd ) / 100;
		}
		// 效果伤害有效数值
		int damageValueAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.DamageValueAdd );
		int damageValueSub = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.DamageValueSub );

		// Burn damage skips every percentage reduction and uses only the flat bonuses, again with
		// a minimum of 1.
		damage = damage + damageValueAdd - damageValueSub;

		//伤害最小值为1
		if ( damage < 1 )
		{
			damage = 1;
		}

		return damage;
	}

	/// <summary>
	/// 战斗者出手
	/// </summary>
	/// <param name="attacker">攻击者</param>
	/// <param name="defenders">防御者.</param>
	/// <param name="missile">导弹，火炮时为null.</param>
	/// <param name="isCountAttack">是否是由于反击导致的出手.</param>
	void DoMove( BattleFighter attacker, BattleFighter[] defenders, BattleMissileData missile, bool isCountAttack, int[] targetLocations )
	{
		// 战斗行动
		BattleMove move = new BattleMove();

		// Records each defender's outcome in BattleMove, changes HP and damage totals, queues the
		// attack, runs any counter-attacks recursively, and finally queues the burn, dizzy and
		// shield actions.
		move.Attacker = attacker;
		move.Defenders = defenders;
		move.Missile = missile;
		move.IsCountAttack = isCountAttack;

		// Called after Defenders is set; the per-defender arrays below are indexed by each
		// defender's position in that array.
		move.AllocateArrays();

		int defenderNum = defenders.Length;

		// 改变每个战斗者的状态。
		bool isEvade = false;
		bool isCri = false;
		bool isBlock = false;
		List<BattleAction> burnOrDizzyActions = new List<BattleAction>();

		//如果导弹是自爆导弹，那么自爆导弹这次造成的灼烧和眩晕状态是自爆导弹自己的设置，与其他导弹无关。
		//但还是要合乎发射间隔的条件
		//当需要眩晕且灼烧的时候记录下来
		bool willDizzy = false;
		bool willBurn = false;
		// Only the fighter's innate missile type can cause dizzy or burn, and later a shield; gun
		// attacks and other missiles never do.
		if ( missile != null && missile.MissileTypeId == attacker.FighterData.InnateMissileType )
		{
			//判定是否导致眩晕
			if ( attacker.FighterData.DizzyRound > 0 )
			{
				willDizzy = true;
			}
			//判定是否导致灼烧
			if ( attacker.FighterData.BurnRound > 0 )
			{
				willBurn = true;
			}
		}

		for ( int i = 0; i < defenderNum; i++ )
		{
			BattleFighter defender = defenders[ i ];
			// Skipped slots keep their default array values: no evade, no crit, no block and 0
			// damage.
			if ( defender == null || defender.Hp <= 0 ) // 已经死掉战斗者不算。
			{
				continue;
			}
			// The count goes up even when the hit is then evaded.
			defender.DefenceCount++;

			// Random draws happen in a fixed order: evade, crit and block for each defender, then
			// dizzy, burn and burn_cri. Changing this order changes every result that follows for
			// the same seed.
			ComputeEvadeCriBlock( missile != null, attacker, defender, out isEvade, out isCri, out isBlock );
			move.IsEvades[ i ] = isEvade;
			move.IsCris[ i ] = isCri;
			move.IsBlocks[ i ] = isBlock;

			if ( isEvade )
			{
				move.Damages[ i ] = 0;
			}
			else
			{
				// 伤害
				move.Damages[ i ] = ComputeDamage( attacker, defender, missile, ref move.IsCris[ i ], isBlock, isCountAttack );

				defender.Hp -= move.Damages[ i ];
				// Damage counts toward the attacker's own group total, which for my side is
				// reported as AttackSideTotalDamage.
				attacker.FighterGroup.TotalDamage += move.Damages[ i ];

				if ( m_isCampaign && m_campaignResult == null )
				{
					// A damage check only runs while no earlier check in this move has ended the
					// campaign. A death check only runs when the damage check did not already end
					// the campaign.
					m_campaignResult = m_campaignChecker.CheckOnDamage();
				}

				// 战斗者死亡
				if ( defender.Hp <= 0 )
				{
					// HP is clamped at 0 so that later HP > 0 checks and logs stay consistent.
					defender.Hp = 0;
					m_groups[ defender.Side ].LostFighterNum++;
					if ( m_isCampaign && m_campaignResult == null )
					{
						m_campaignResult = m_campaignChecker.CheckOnFighterDeath( defender, m_roundNumber );
					}
				}
				else // 没死才判定眩晕.
				{
					// 灼烧与眩晕buf的数值说明
					// 攻击者(attacker)中包含的子属性
					//--灼烧，包含属性
					//------触发几率，attacker.FighterData.BurnOdds
					//------持续回合，attacker.FighterData.BurnRound
					//--眩晕，包含属性
					//------触发几率，attacker.FighterData.DizzyOdds
					//------持续回合，attacker.FighterData.DizzyRound
					if ( willDizzy && GameUtils.RandomRange( "dizzy", 0, 100 ) < attacker.FighterData.DizzyOdds )
					{
						// Round counts are doubled because dizzy time is counted in stage turns,
						// two per round.
						DizzyStartAction action = StartDizzy( defender, attacker.FighterData.DizzyRound * 2 );
						burnOrDizzyActions.Add( action );
					}
					if ( willBurn && GameUtils.RandomRange( "burn", 0, 100 ) < attacker.FighterData.BurnOdds )
					{
						int burnDamage = ComputeBurnDamage( attacker, defender, missile );
						// BurnRound 2 gives a buf with Time 4, which deals damage on four of the
						// target's turns.
						BurnStartAction burnAction = AddBurnBuf( defender, attacker.FighterData.BurnRound * 2, burnDamage );
						burnOrDizzyActions.Add( burnAction );
					}
				}
			}
		}

		for ( int i = 0; i < defenderNum; i++ )
		{
			BattleFighter defender = defenders[ i ];
			if ( defender != null )
			{
				GameUtils.Log( string.Format( "({0},{1}) -> ({2},{3}) damage:{4} isMissile:{5} defenderHp:{6} defenderDizzTime:{7} attackerAntihurtTime:{8}", move.Attacker.Side, move.Attacker.LineupIndex, defender.Side, defender.LineupIndex, move.Damages[ i ], missile == null ? 0 : 1, defender.Hp, defender.DizzyTime, attacker.AntihurtTime ) );
			}
		}

		//先生成进攻动作，再生成反击动作
		if ( missile != null && missile.MissileTypeId == attacker.FighterData.InnateMissileType && attacker.FighterData.AntihurtRound > 0 )
		{
			// AntihurtRound 1 gives AntihurtTime 3: the tick right after this attack brings it to
			// 2.
			AntihurtStartAction action = StartAntihurt( attacker, attacker.FighterData.AntihurtRound * 2 + 1 );// 向后偏移一位：让消失动作在攻击之后
			burnOrDizzyActions.Add( action );
		}
		// An attack action is queued only for a missile or for a fighter with Attack above 0; the
		// HP changes above have been applied either way.
		if ( move.Attacker.FighterData.Attack > 0 || move.Missile != null )
		{
			BattleManager.Instance.Director.AddAttackActionFromMove( move, targetLocations );

			// 防守者是否在反击，防守者反击记录到战斗批次中
			for ( int i = 0; i < defenderNum; i++ )
			{
				// Counter-attacks stop as soon as the attacker has been killed, including by an
				// earlier counter in this loop.
				if ( attacker.Hp <= 0 )
				{
					GameUtils.Log( "block & counter-attack: attacker is killed" );
					break;
				}

				// 防守者反击
				BattleFighter defender = defenders[ i ];
				// Only a living defender that blocked a non-counter attack strikes back, as a
				// single-target gun move. The !isCountAttack test stops the recursion at one
				// level.
				if ( defender != null && defender.Hp > 0 && move.IsBlocks[ i ] && !isCountAttack )
				{
					DoMove( defender, new BattleFighter[] { attacker }, null, true, null );
				}
			}
		}

		//最后添加灼烧和眩晕动作
		for ( int i = 0; i < burnOrDizzyActions.Count; ++i )
		{
			BattleAction action = burnOrDizzyActions[ i ];
			BattleManager.Instance.Director.AddAttackAction( action );
		}
	}

	/// <summary>
	/// 查询当前参与者。
	/// </summary>
	void FindNextActionFighter()
	{
		// The first turn of a stage always goes to the side chosen in Run.
		if ( m_actionSide == -1 ) // 第一次使用
		{
			m_actionSide = m_initActionSide;
			m_actionFighterIndex = m_groups[ m_actionSide ].GetNextActionFighterIndex();
			m_groups[ m_actionSide ].SetActionFighterIndex( m_actionFighterIndex );
		}
		else
		{
			// At the end of a row the turn passes to the other side; if that side has no one left
			// (-1), the same side continues.
			if ( m_groups[ m_actionSide ].IsLastFighterOfRow( m_actionFighterIndex ) )
			{
				int changeSide = GetAnotherSide( m_actionSide );
				int fighterIndex = m_groups[ changeSide ].GetNextActionFighterIndex();
				if ( fighterIndex == -1 )
				{
					changeSide = m_actionSide;
					fighterIndex = m_groups[ changeSide ].GetNextActionFighterIndex();
				}
				m_actionSide = changeSide;
				m_actionFighterIndex = fighterIndex;
				m_groups[ m_actionSide ].SetActionFighterIndex( m_actionFighterIndex );
			}
			else
			{
				// Within a row the same side continues; if it has no one left, the other side
				// takes over. If both give -1, the stage is over.
				int changeSide = m_actionSide;
				int fighterIndex = m_groups[ changeSide ].GetNextActionFighterIndex();
				if ( fighterIndex == -1 )
				{
					changeSide = GetAnotherSide( m_actionSide );
					fighterIndex = m_groups[ changeSide ].GetNextActionFighterIndex();
				}
				m_actionSide = changeSide;
				m_actionFighterIndex = fighterIndex;
				m_groups[ m_actionSide ].SetActionFighterIndex( m_actionFighterIndex );
			}
		}
	}

	public int GetAnotherSide( int side )
	{
		return ( side == SideMy ? SideEnemy : SideMy );
	}

	/// <summary>
	/// 炮弹发射限制大的
	/// </summary>
	/// <returns>The missle can emit.</returns>
	/// <param name="attacker">Attacker.</param>
	private BattleMissileData FindMissileCanEmit( BattleFighter attacker )
	{
		// Picks the missile with the largest FireRound that divides the current round, keeping the
		// earlier one on a tie. With FireRounds 1, 2 and 3, round 6 picks 3, round 4 picks 2 and
		// round 5 picks 1. If none divides the round, it returns null.
		List<BattleMissileData> missleDataList = attacker.MissileDatas;
		int roundsMemory = 0;
		BattleMissileData firstMissile = null;
		for ( int i = 0; i < missleDataList.Count; ++i )
		{
			BattleMissileData missileData = missleDataList[ i ];
			int rounds = missileData.FireRound;
			if ( m_roundNumber % rounds == 0 && rounds > roundsMemory ) //最大的数字
			{
				roundsMemory = rounds;
				firstMissile = missileData;
			}
		}
		return firstMissile;
	}

	/// <summary>
	/// 根据炮弹类型确定出手范围
	/// </summary>
	/// <returns>The attack mode from missile.</returns>
	/// <param name="missileData">Missile data.</param>
	private AttackMode GetAttackModeFromMissile( BattleMissileData missileData )
	{
		// Missile types that are not recognised fall back to a single front target.
		int type = missileData.Type;
		switch ( type )
		{
			case ( int )MissleAttakType.FrontSingle:
				return new AttackFrontSingle();
			case ( int )MissleAttakType.BackSingle:
				return new AttackBackSingle();
			case ( int )MissleAttakType.Line:
				return new AttackLine();
			case ( int )MissleAttakType.FrontAll:
				return new AttackFrontAll();
			case ( int )MissleAttakType.FrontRandom:
				return new AttackRandom( ( int )MissleAttakType.FrontRandom );
			case ( int )MissleAttakType.BackAll:
				return new AttackBackAll();
			case ( int )MissleAttakType.BackRandom:
				return new AttackRandom( ( int )MissleAttakType.BackRandom );
			case ( int )MissleAttakType.All:
				return new AttackAll();
			case ( int )MissleAttakType.Area:
				AttackArea attackArea = new AttackArea();
				// Area uses only the first configured area; with no Areas it falls back to "1".
				if ( missileData.Areas != null ) // 若是Area类攻击则选取配置的范围-认为一定有至少一个范围
					attackArea.SetArea( missileData.Areas[ 0 ] );
				else
					attackArea.SetArea( "1" ); // 都不是则默认1范围
				return attackArea;
			case ( int )MissleAttakType.AreaRound:
				AttackAreaRound attackAreaRound = new AttackAreaRound();
				// AreaRound takes every configured area.
				if ( missileData.Areas != null ) // 若是Area类攻击则选取配置的范围-认为一定有至少一个范围
					attackAreaRound.SetAreas( missileData.Areas );
				else
					attackAreaRound.SetAreas( new string[] { "1" } ); // 都不是则默认1范围
				return attackAreaRound;
			default:
				return new AttackFrontSingle();
		}
	}

	/// <summary>
	/// 计算躲避、暴击、格挡
	/// </summary>
	/// <param name="attacker">攻击者.</param>
	/// <param name="defender">防御者.</param>
	/// <param name="isEvade">是否躲避.</param>
	/// <param name="isCri">out parameter in the function whether it damages critically.</param>
	/// <param name="isBlock">out parameter in the function whether it is blocked.</param>
	void ComputeEvadeCriBlock( bool isMissileAttack, BattleFighter attacker, BattleFighter defender,
			out bool isEvade, out bool isCri, out bool isBlock )
	{
		BattleFighterData fa = attacker.FighterData;
		BattleFighterData fd = defender.FighterData;

		// compute hit rate
		int hitRateAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.HitRateAdd );
		int evadeRateAdd = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.EvadeRateAdd );
		//自爆导弹专属的躲避造成
		int evadeRateAfterTakenMissileAttack = 0;
		// The one-shot evade flag is used up by this defence, whether or not it leads to an evade.
		if ( defender.NextDefenceEvade == true )
		{
			defender.NextDefenceEvade = false;
			evadeRateAfterTakenMissileAttack = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.EvadeAfterTakenMissileAttack );
		}
		// For example, Hit 90 against Evade 20 gives a hit rate of 70, so a draw of 70 or more is
		// an evade.
		int tmHitRate = fa.Hit + hitRateAdd - ( fd.Evade + evadeRateAdd + evadeRateAfterTakenMissileAttack );

		// 检查躲避
		isEvade = GameUtils.RandomRange( "evade", 0, 100 ) >= tmHitRate;
		if ( isEvade )
		{
			isCri = false;
			isBlock = false;
		}
		else // 检查暴击，格挡
		{
			// compute cri rate
			int criRateAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.CriRateAdd );
			int antiCriRateAdd = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.AntiCriRateAdd );
			int criRate = fa.Cri + criRateAdd - ( fd.AntiCri + antiCriRateAdd );
			// 检查暴击
			isCri = GameUtils.RandomRange( "cri", 0, 100 ) < criRate;

			// 格挡(为了取GameUtils.RandomRange中true或false的概率，后边表达式没有取反)

			// 导弹攻击导致无法格挡
			if ( isMissileAttack )
			{
				// Missile attacks cannot be blocked, and the block roll is not drawn for them,
				// which changes how many random values are used.
				isBlock = false;
			}
			else
			{
				// compute block rate
				int blockRateAdd = fd.GetAbilityEffectParam( DataMgr.AbilityEffectType.BlockRateAdd );
				int antiBlockRateAdd = fa.GetAbilityEffectParam( DataMgr.AbilityEffectType.AntiBlockRateAdd );
				// The block rate is the defender's Block plus its bonus, minus the attacker's
				// AntiBlock and its bonus.
				int tmBlockRate = fd.Block + blockRateAdd - ( fa.AntiBlock + antiBlockRateAdd );
				// 检查格挡
				isBlock = GameUtils.RandomRange( "block", 0, 100 ) < tmBlockRate;
			}
		}
	}
}
