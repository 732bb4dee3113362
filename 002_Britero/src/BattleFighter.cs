/*
 * Holds one fighter's fixed data, its missile launchers and the changing battle state that
 * BattleComputer reads and writes during a computation. ResetForCompute restores that state from
 * FighterData before each run. ToJsonData and the JSON constructor use the same keys, so a fighter
 * can be written out and rebuilt. FighterBuf and BFAbilityEffect are small holders of a type or
 * time value with a parameter.
 */
using System;
using System.Collections. Generic;

public class FighterBuf
{
	/// <summary>
	/// Counts the fighter's remaining stage turns; the buf is removed when this reaches 0.
	/// </summary>
	public int Time;
	/// <summary>
	/// The burn damage this buf deals on each tick.
	/// </summary>
	public int Param;
}

public class BattleFighter
{
	// 舰队列表中各项数据（除Side、LineupIndex外）都存放在FighterData对象中
	// 只在计算结果中需要的数据（Side、LineupIndex及战斗状态）放在外面

	//side & index & group
	public int Side{ get; private set; }
	public int LineupIndex{ get; private set; }
	public BattleFighterGroup FighterGroup{ get; private set; }

	public BattleFighterData FighterData{ get; set; }

	//存储当前战斗者的发射器控制数据
	private List<BattleMissileData> m_missleDataList = new List<BattleMissileData>();

	//存储当前战斗者的灼烧Buf控制数据
	public List<FighterBuf> BurnBufs = new List<FighterBuf>();

	public FighterPlayer FighterPlayer { get; private set; }

	public List<BattleMissileData> MissileDatas
	{
		get
		{
			return m_missleDataList;
		}
	}

	/// <summary>
	/// Reset from FighterData.Hp; BattleComputer clamps it to 0 when the fighter dies.
	/// </summary>
	public int Hp{ get; set; } //当前血量

	public int DizzyTime{ get; set; } //状态

	public int AntihurtTime{ get; set; } //状态

	/// <summary>
	/// Set when the fighter fires its innate missile and used up on its next defence.
	/// </summary>
	public bool NextDefenceEvade{ get; set; } //状态

	/// <summary>
	/// Equals 1 during the fighter's first missile attack, which enables the first-missile bonus.
	/// </summary>
	public int MissileAttackCount{ get; set; } //状态

	public int DefenceCount{ get; set; }//状态- 被攻击的次数

	/// <summary>
	/// A percentage added to damage, and reset to 0 before each computation.
	/// </summary>
	public int DamageAddBySameSeries{ get; set; } //修正变量（为了多次叠加）

	/// <summary>
	/// Initializes a new instance of the <see cref="BattleFighter"/> class.
	/// </summary>
	/// <param name="side">Side.</param>
	/// <param name="bfg">Bfg.</param>
	/// <param name="lineupIndex">Lineup index.</param>
	public BattleFighter( int side, BattleFighterGroup bfg, int lineupIndex )
	{
		this.Side = side;
		this.FighterGroup = bfg;
		this.LineupIndex = lineupIndex;

		FighterPlayer = new FighterPlayer( this );
	}


	public BattleFighter( BattleFighterGroup bfg, LitJson.JsonData jsonData )
	{
		this.FighterGroup = bfg;
		FighterPlayer = new FighterPlayer( this );
		this.Side = ( int )jsonData[ "Side" ];
		this.LineupIndex = ( int )jsonData[ "LineupIndex" ];

		BattleFighterData fighterData = new BattleFighterData( jsonData[ "fighterData" ] );
		this.FighterData = fighterData;

		LitJson.JsonData missilesData = jsonData[ "missilesData" ];
		// Missiles are added in JSON order, which decides ties in FindMissileCanEmit.
		for ( int i = 0; i < missilesData.Count; ++i )
		{
			LitJson.JsonData missileData = missilesData[ i ];
			AddMissileData( new BattleMissileData( missileData ) );
		}
	}


	/// <summary>
	/// 录入战斗者的发射器控制数据
	/// </summary>
	/// <param name="missileData">Missile data.</param>
	public void AddMissileData( BattleMissileData missileData )
	{
		m_missleDataList.Add( missileData );
	}

	/// <summary>
	/// 销毁方法
	/// </summary>
	public void Destroy()
	{
		// 内存释放的下一层逻辑
		m_missleDataList.Clear();

		// 清零
		this.Hp = 0;
		FighterPlayer.Destroy();
		// FighterPlayer is null after Destroy, so the fighter cannot be used afterwards.
		FighterPlayer = null;
	}

	/// <summary>
	/// 进行战斗计算前的数据清零
	/// </summary>
	public void ResetForCompute()
	{
		// Must run before every computation, so that recomputing with the same seed starts from
		// the same state.
		Hp = FighterData.Hp;

		NextDefenceEvade = false;
		MissileAttackCount = 0;
		DefenceCount = 0;

		DizzyTime = 0;
		AntihurtTime = 0;
		
		BurnBufs.Clear ();
		DamageAddBySameSeries = 0;
	}

	/// <summary>
	/// 录入为一个json文件所做的准备数据
	/// </summary>
	/// <returns>The json data.</returns>
	public LitJson.JsonData ToJsonData()
	{
		LitJson.JsonData jsonData = new LitJson.JsonData();
		
		jsonData[ "Side" ] = Side;
		jsonData[ "LineupIndex" ] = LineupIndex;
	
		LitJson.JsonData fighterData = FighterData.ToJsonData();
		jsonData[ "fighterData" ] = fighterData;

		// Missiles are written in list order, matching the order the constructor reads them back.
		LitJson.JsonData missiles = new LitJson.JsonData();
		for ( int i = 0; i < MissileDatas.Count; ++i )
		{
			BattleMissileData missileData = MissileDatas[ i ];
			missiles.Add( missileData.ToJsonData() );
		}
		jsonData[ "missilesData" ] = missiles;
		
		return jsonData;
	}
} // end of class



/// <summary>
/// Buff effect.战斗中表示buff生效
/// </summary>
public struct BFAbilityEffect
{
	/// <summary>
	/// The ability type paired with its effect parameter.
	/// </summary>
	public int Type;
	public int Param;

	public BFAbilityEffect( int type, int param )
	{
		this.Type = type;
		this.Param = param;
	}
}
