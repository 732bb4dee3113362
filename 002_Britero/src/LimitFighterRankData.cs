/*
 * Parses a ranking response into the player's own rank and an ordered list of nickname and score
 * entries.
 */
using LitJson;
using System.Collections.Generic;

public class LimitFighterRankInfo
{
    public LimitFighterRankInfo()
    {
        PlayerRank = 0;
        PlayerLimitFighterRankList = new List<PlayerLimitFighterRank>();
	}

   
    public int PlayerRank { get; set; }							// 玩家排名 仅10名以外的玩家才会有此属性
	public List<PlayerLimitFighterRank> PlayerLimitFighterRankList { get; set; }



    public void Parse(JsonData data)
    {
        // playerRank may be absent; PlayerRank then keeps its previous value, 0 on a fresh
        // instance.
        if (data.ContainsKey("playerRank"))
            PlayerRank = (int)data["playerRank"];
        // The list is rebuilt in rankList order, discarding entries from any earlier Parse.
        PlayerLimitFighterRankList.Clear();
        for (int i = 0; i < data["rankList"].Count; i++)
        {
            PlayerLimitFighterRank tmp = new PlayerLimitFighterRank();
            tmp.Parse(data["rankList"][i]);
            PlayerLimitFighterRankList.Add(tmp);
        }

    }
}

public class PlayerLimitFighterRank
{
    public PlayerLimitFighterRank()
    {
        Nickname = null;
        Score = 0;

    }
    public string Nickname { get; set; }
    public int Score { get; set; }

    public void Parse(JsonData data)
    {
        Nickname = (string)data["nickname"];
        Score = (int)data["score"];
    }

}
