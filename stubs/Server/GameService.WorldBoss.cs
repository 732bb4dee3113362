// Game-server actions of the world boss: it comes every day (UTC) at WorldBossStart and stays for
// WorldBossLength, one boss for every player: world_boss_enemy_data's first row, its hp the sum of
// its enemies'. An attack takes off the share of its full hp that the player's power holds of the
// boss's (Arena's power rule), at most what is left; each pvp_score_damage of damage earns a PvP
// point (item 210036). The player's damage and attacks count for the current hours only.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        public const int ErrorInstanceNotOpen = 2095;

        /// <summary>The boss's daily hours: from WorldBossStart after midnight (UTC), for WorldBossLength.</summary>
        public TimeSpan WorldBossStart = TimeSpan.FromHours(20);
        public TimeSpan WorldBossLength = TimeSpan.FromHours(1);

        long m_worldBossBegin;
        long m_worldBossHp;

        [Action("preWorldBossInfo")]
        Reply PreWorldBossInfo(Caller caller, JsonObject command)
        {
            return Ok(WorldBossInfo(caller.Player));
        }

        [Action("atkWorldBoss")]
        Reply AtkWorldBoss(Caller caller, JsonObject command)
        {
            JsonObject answer = WorldBossInfo(caller.Player);
            if (Now < (long)answer["beginTime"] || m_worldBossHp == 0) return Answer(ErrorInstanceNotOpen, null);
            long[] boss = WorldBossStats();
            long damage = Math.Min(m_worldBossHp, Math.Max(1, boss[0] * Power(caller.Player, 0, null) / boss[1]));
            m_worldBossHp -= damage;
            JsonObject mine = caller.Player["playerWorldBoss"].AsObject();
            mine["damage"] = (long)mine["damage"] + damage;
            mine["times"] = (int)mine["times"] + 1;
            mine["lastAtkTime"] = Now;
            int pvpAdded = (int)(damage / (int)Table("world_boss_enemy_data")[0]["pvp_score_damage"]);

            answer = WorldBossInfo(caller.Player);
            answer["result"] = Battle(caller.Player, m_worldBossHp == 0 ? 1 : 0, damage);
            answer["pvpAdded"] = pvpAdded;
            answer["updatedItems"] = new JsonArray(AddItem(caller.Player, PvpPointsItem, pvpAdded).DeepClone());
            return Ok(answer);
        }

        /// <summary>The current (or next) hours, the boss's hp and the player's part; a new round of
        /// hours brings a new boss and starts the player's count again.</summary>
        JsonObject WorldBossInfo(JsonObject player)
        {
            DateTime today = DateTime.UtcNow.Date;
            DateTime begin = today + WorldBossStart;
            if (DateTime.UtcNow >= begin + WorldBossLength) begin = begin.AddDays(1);
            long beginTime = new DateTimeOffset(begin).ToUnixTimeMilliseconds();
            long[] boss = WorldBossStats();
            if (m_worldBossBegin != beginTime)
            {
                m_worldBossBegin = beginTime;
                m_worldBossHp = boss[0];
            }
            JsonObject mine = player["playerWorldBoss"].AsObject();
            if ((long?)mine["beginTime"] != beginTime)
            {
                mine["beginTime"] = beginTime;
                mine["damage"] = 0L;
                mine["times"] = 0;
            }
            return new JsonObject
            {
                ["beginTime"] = beginTime,
                ["endTime"] = beginTime + (long)WorldBossLength.TotalMilliseconds,
                ["bossHp"] = m_worldBossHp,
                ["bossMaxHp"] = boss[0],
                ["playerWorldBoss"] = mine.DeepClone(),
            };
        }

        /// <summary>The boss's full hp and its power.</summary>
        long[] WorldBossStats()
        {
            JsonObject row = Table("world_boss_enemy_data")[0];
            return new[] { Enemies(row).Sum(e => e[0]), Enemies(row).Sum(e => e.Sum()) };
        }
    }
}
