// Game-server actions of the account-level screens: the tutorial's progress, renaming, gift codes
// (GiftCodes.json: each code's award, "typeKey:count,..."; one use per player), the mails, and the
// debug and last-battle calls no screen makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameService
    {
        readonly Dictionary<string, HashSet<string>> m_usedGiftCodes = new Dictionary<string, HashSet<string>>();

        [Action("updateClientFlag")]
        Reply UpdateClientFlag(Caller caller, JsonObject command)
        {
            caller.Player["playerInfo"]["clientFlag"] = (int)command["flag"];
            return RefreshPlayerInfo(caller, command);
        }

        [Action("updatePlayerInfoNickName")]
        Reply UpdatePlayerInfoNickName(Caller caller, JsonObject command)
        {
            string nickName = ((string)command["nickName"] ?? "").Trim();
            if (nickName.Length == 0) return Answer(ErrorInvalidNickname, null);
            if (m_playersById.Values.Any(p => p != caller.Player && (string)p["playerInfo"]["nickName"] == nickName)) return Answer(ErrorDuplicateNickname, null);
            var answer = new JsonObject();
            TakeItem(caller.Player, "210027", 1, answer, true); // the rename card: none, a bad request
            caller.Player["playerInfo"]["nickName"] = nickName;
            answer["playerInfo"] = caller.Player["playerInfo"].DeepClone();
            return Ok(answer);
        }

        /// <summary>cmd 0 with the award given (see Give); 1 for a code not in the table, 2 for
        /// one the player has used.</summary>
        [Action("getAwardWithCode")]
        Reply GetAwardWithCode(Caller caller, JsonObject command)
        {
            string code = ((string)command["code"]).Trim();
            var codes = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GiftCodes.json"))).AsObject();
            if (!codes.ContainsKey(code)) return Ok(new JsonObject { ["cmd"] = 1 });
            HashSet<string> used;
            if (!m_usedGiftCodes.TryGetValue(caller.Uid, out used)) m_usedGiftCodes[caller.Uid] = used = new HashSet<string>();
            if (!used.Add(code)) return Ok(new JsonObject { ["cmd"] = 2 });

            string award = (string)codes[code];
            var answer = new JsonObject { ["cmd"] = 0, ["awardStr"] = award };
            GiveAll(caller.Player, award, 1, answer);
            answer["playerInfo"] = caller.Player["playerInfo"].DeepClone();
            return Ok(answer);
        }

        /// <summary>The world boss part of a refresh (HttpClient.RefreshPlayerInfo asks for both):
        /// the boss's hours and hp and the player's part (GameService.WorldBoss).</summary>
        [Action("refreshWorldBossInfo")]
        Reply RefreshWorldBossInfo(Caller caller, JsonObject command)
        {
            return Ok(WorldBossInfo(caller.Player));
        }

        /// <summary>An award mail (type 1) gives its award ("itemKey:count,...") once and goes to
        /// state 2; a system mail or a claimed one is refused.</summary>
        [Action("getMailAward")]
        Reply GetMailAward(Caller caller, JsonObject command)
        {
            JsonObject mail = Find(caller.Player["playerMails"], "id", (string)command["mailId"]);
            if (mail == null || (int)mail["type"] != 1 || (int)mail["state"] == 2) return BadRequest();
            mail["state"] = 2;
            var answer = new JsonObject { ["updatedMails"] = new JsonArray(mail.DeepClone()) };
            GiveAll(caller.Player, (string)mail["award"], 1, answer);
            answer["playerInfo"] = caller.Player["playerInfo"].DeepClone();
            return Ok(answer);
        }

        /// <summary>mailIdList: the mails' ids, comma-separated; unread ones become read (state 1).</summary>
        [Action("setMailReadStatus")]
        Reply SetMailReadStatus(Caller caller, JsonObject command)
        {
            string[] ids = ((string)command["mailIdList"]).Split(',');
            var mails = caller.Player["playerMails"].AsArray().OfType<JsonObject>().Where(m => ids.Contains((string)m["id"])).ToArray();
            if (mails.Length != ids.Length) return BadRequest();
            var updated = new JsonArray();
            foreach (JsonObject mail in mails)
            {
                if ((int)mail["state"] < 1) mail["state"] = 1;
                updated.Add(mail.DeepClone());
            }
            return Ok(new JsonObject { ["updatedMails"] = updated });
        }

        [Action("battleDebug")]
        Reply BattleDebug(Caller caller, JsonObject command)
        {
            Console.WriteLine("battleDebug from " + caller.Uid + ": " + (string)command["debugLog"]);
            return Ok(new JsonObject());
        }

        /// <summary>The player's last fight as its action answered it (see Battle); nothing before
        /// the first.</summary>
        [Action("getLastBattleInfo")]
        Reply GetLastBattleInfo(Caller caller, JsonObject command)
        {
            JsonObject battle;
            if (!m_lastBattles.TryGetValue((string)caller.Player["playerInfo"]["id"], out battle)) return Ok(new JsonObject());
            return Ok(new JsonObject { ["result"] = battle.DeepClone() });
        }
    }
}
