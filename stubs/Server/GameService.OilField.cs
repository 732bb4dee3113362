// Game-server actions of the oil fields: the fields of oil_field_data are held by one player at a
// time for HoldHours (extending adds HoldHours at the next price of game_server_config's
// oil_field_extend_gold); a hold yields OilPerHour for each size step of the field (type + 1)
// for each hour held, given when it ends (its time is up, it is given up or taken). Taking a held
// field fights its holder (see Fight). Each player keeps reports of its holds and fights. The oil
// price changes every hour (OilPrice); the history is the last day's prices and the next one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        const int HoldHours = 2;
        const int OilPerHour = 100;
        const long HourMs = 3600 * 1000;

        readonly Dictionary<string, JsonObject> m_oilFields = new Dictionary<string, JsonObject>();

        /// <summary>A field's state (OilFieldInfo's keys and the start of the hold), with a hold
        /// whose time is up ended; null for a field not in the table.</summary>
        JsonObject OilField(string id)
        {
            JsonObject field;
            if (!m_oilFields.TryGetValue(id ?? "", out field))
            {
                if (TableRow("oil_field_data", id ?? "") == null) return null;
                m_oilFields[id] = field = new JsonObject { ["typeKey"] = id };
                FreeOilField(field);
            }
            if ((string)field["playerId"] != "-1" && Num(field["endTime"]) <= Now) EndHold(field, Num(field["endTime"]));
            return field;
        }

        static void FreeOilField(JsonObject field)
        {
            field["playerId"] = "-1";
            field["nickName"] = "";
            field["level"] = N(0);
            field["endTime"] = N(0);
            field["buyTimes"] = N(0);
            field["startTime"] = N(0);
        }

        /// <summary>The holder gets the oil of the hold up to `at`, with a report of it; the field is
        /// free again.</summary>
        void EndHold(JsonObject field, long at)
        {
            JsonObject holder = m_playersById[(string)field["playerId"]];
            int type = (int)Num(TableRow("oil_field_data", (string)field["typeKey"])["type"]);
            long oil = (at - Num(field["startTime"])) * OilPerHour * (type + 1) / HourMs;
            AddOil(holder, oil);
            AddOilReport(holder, 1, field, (string)holder["playerInfo"]["nickName"], oil);
            FreeOilField(field);
        }

        static void AddOil(JsonObject player, long oil)
        {
            long total = Num(player["oil"]) + oil;
            player["oil"] = N(total);
            player["playerInfo"]["oil"] = N(total);
        }

        /// <summary>rtype 1 a hold's oil, 2 a fight for the player's field (occupyName: the
        /// attacker who took it, "-1" for one the player held against), 3 an occupation.</summary>
        static void AddOilReport(JsonObject player, int rtype, JsonObject field, string occupyName, long oilNum)
        {
            if (player["oilFieldReports"] == null) player["oilFieldReports"] = new JsonArray();
            player["oilFieldReports"].AsArray().Add(new JsonObject
            {
                ["rtype"] = rtype, ["oilFieldId"] = (string)field["typeKey"], ["occupyName"] = occupyName, ["oilNum"] = oilNum, ["reportTime"] = Now,
            });
        }

        /// <summary>The price of the hour that starts at hourStart.</summary>
        static int OilPrice(long hourStart) { return 10 + (int)(hourStart / HourMs * 7 % 11); }

        [Action("getAllOilField")]
        Reply GetAllOilField(Caller caller, JsonObject command)
        {
            var fields = new JsonArray(Table("oil_field_data").Select(r => (JsonNode)OilField((string)r["id"]).DeepClone()).ToArray());
            return Ok(new JsonObject { ["oilFieldsAll"] = fields, ["oil"] = caller.Player["oil"].DeepClone() });
        }

        /// <summary>ownerId is the holder the caller saw ("-1" for a free field); costCoin is taken
        /// from the coins.</summary>
        [Action("occupyOilField")]
        Reply OccupyOilField(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject field = OilField((string)command["oilFieldId"]);
            int costCoin = (int)Num(command["costCoin"]);
            string me = (string)player["playerInfo"]["id"];
            if (field == null || (string)field["playerId"] == me || (string)field["playerId"] != (string)command["ownerId"] || costCoin < 0) return BadRequest();
            if (!Pay(player, costCoin)) return Answer(ErrorNoEnoughCoins, null);

            var data = new JsonObject();
            bool won = true;
            if ((string)field["playerId"] != "-1")
            {
                JsonObject holder = m_playersById[(string)field["playerId"]];
                JsonObject result = Fight(player, LineupHp(holder), BattleRounds);
                won = (int)result["result"] > 0;
                data["result"] = result;
                data["defender"] = Defender(holder);
                AddOilReport(holder, 2, field, won ? (string)player["playerInfo"]["nickName"] : "-1", 0);
                if (won) EndHold(field, Now);
            }
            if (won)
            {
                field["playerId"] = me;
                field["nickName"] = (string)player["playerInfo"]["nickName"];
                field["level"] = N(Num(player["playerInfo"]["level"]));
                field["startTime"] = N(Now);
                field["endTime"] = N(Now + HoldHours * HourMs);
                AddOilReport(player, 3, field, (string)player["playerInfo"]["nickName"], 0);
            }
            data["updateOilField"] = field.DeepClone();
            data["playerInfo"] = player["playerInfo"].DeepClone();
            data["oil"] = player["oil"].DeepClone();
            return Ok(data);
        }

        [Action("extendOilField")]
        Reply ExtendOilField(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            JsonObject field = OilField((string)command["oilFieldId"]);
            if (field == null || (string)field["playerId"] != (string)player["playerInfo"]["id"]) return BadRequest();
            string[] prices = ((string)Config()["oil_field_extend_gold"]).Split(',');
            int buyTimes = (int)Num(field["buyTimes"]);
            int costCoin = (int)Num(command["costCoin"]);
            if (buyTimes >= prices.Length || costCoin != int.Parse(prices[buyTimes])) return BadRequest();
            if (!Pay(player, costCoin)) return Answer(ErrorNoEnoughCoins, null);
            field["endTime"] = N(Num(field["endTime"]) + HoldHours * HourMs);
            field["buyTimes"] = N(buyTimes + 1);
            return Ok(new JsonObject { ["updateOilField"] = field.DeepClone(), ["playerInfo"] = player["playerInfo"].DeepClone() });
        }

        /// <summary>The holder gives the field up and gets the oil of the hold so far.</summary>
        [Action("cancelOilField")]
        Reply CancelOilField(Caller caller, JsonObject command)
        {
            JsonObject field = OilField((string)command["oilFieldId"]);
            if (field == null || (string)field["playerId"] != (string)caller.Player["playerInfo"]["id"]) return BadRequest();
            EndHold(field, Now);
            return Ok(new JsonObject { ["updateOilField"] = field.DeepClone(), ["oil"] = caller.Player["oil"].DeepClone() });
        }

        [Action("getOilFieldReport")]
        Reply GetOilFieldReport(Caller caller, JsonObject command)
        {
            return Ok(new JsonObject { ["oilFieldReportList"] = caller.Player["oilFieldReports"]?.DeepClone() ?? new JsonArray() });
        }

        [Action("oilPriceHistory")]
        Reply OilPriceHistory(Caller caller, JsonObject command)
        {
            long hour = Now / HourMs * HourMs;
            var prices = new JsonArray();
            for (long t = hour - 23 * HourMs; t <= hour + HourMs; t += HourMs)
                prices.Add(new JsonObject { ["price"] = OilPrice(t), ["priceTime"] = t });
            return Ok(new JsonObject { ["oilHistoryPrice"] = prices });
        }

        /// <summary>All the oil, for cash at the price now; cliPrice is the price the client shows,
        /// refused when the price has changed.</summary>
        [Action("sellOil")]
        Reply SellOil(Caller caller, JsonObject command)
        {
            JsonObject player = caller.Player;
            long oil = Num(player["oil"]);
            if (Num(command["cliPrice"]) != OilPrice(Now / HourMs * HourMs) || oil <= 0) return BadRequest();
            player["playerInfo"]["cash"] = N(Num(player["playerInfo"]["cash"]) + oil * OilPrice(Now / HourMs * HourMs));
            AddOil(player, -oil);
            return Ok(new JsonObject { ["playerInfo"] = player["playerInfo"].DeepClone(), ["oil"] = player["oil"].DeepClone() });
        }
    }
}
