/*
 * Checks battle rules on groups built straight from slot strings: which enemy slots each attack
 * mode picks as fighters die, that dizzy, burn and antihurt each start from the right missile and
 * later end, and how each campaign victory condition sets the result. Group registers each group
 * it builds with BattleManager.Instance, so the attack modes and any computed battle read the last
 * group set for each side. The two fight tests share that singleton state. Each therefore begins
 * with Restart and calls ExitBattle and Restart again in finally, whatever the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>The rules the fights rest on: target choice, burn/dizzy/antihurt, campaign results.</summary>
    public class BattleRuleTests
    {
        /// <summary>A group built as the tutorial builds its own, from a row shaped as
        /// first_battle_data's ("type,hp,atk,def,energy,missile,level" a slot).</summary>
        static BattleFighterGroup Group(int side, params string[] fighters)
        {
            // Slots past the given fighters get "-1", the value the level rows below also use for
            // unfilled slots, so two fighters fill enemy1 and enemy2 and leave enemy3 to enemy8
            // empty. Side 0 gives id first_battle_1 and momentum 100, side 1 gives first_battle_2
            // and 99.
            var row = new JsonData();
            row["id"] = "first_battle_" + (side + 1);
            row["momentum"] = 100 - side;
            for (int i = 0; i < 8; i++)
                row["enemy" + (i + 1)] = i < fighters.Length ? fighters[i] : "-1";
            var group = new BattleFighterGroup();
            group.Init(side);
            group.SetFromFirstBattleData(row);
            // Registering the group is what makes it the side that the attack modes and a later
            // ComputeBattle see; the campaign test relies on a second call for side 0 taking the
            // place of the first.
            BattleManager.Instance.SetFighterGroup(side, group);
            return group;
        }

        static string Targets(AttackMode mode, BattleFighter attacker)
        {
            // The locations array passed by ref starts null and is not read afterwards; only the
            // returned fighters count. A null result becomes "none", otherwise their lineup
            // indexes joined by commas, as in "0,1,2,3".
            int[] locations = null;
            BattleFighter[] targets = mode.GetTargets(attacker, ref locations);
            return targets == null ? "none" : string.Join(",", targets.Select(f => f.LineupIndex));
        }

        static AttackArea Area(string area)
        {
            var mode = new AttackArea();
            mode.SetArea(area);
            return mode;
        }

        [Fact]
        public void AttackModesChooseTheirRowAndFallBackWhenItIsDead()
        {
            Instance.Frame();
            // The attacker is side 0's slot 2, so its column is slot 2 in the front row and slot 6
            // behind it; the enemy fills all eight slots with 1000-hp fighters.
            BattleFighter attacker = Group(0, "12001,1000,100,50,100,20001,1", "12001,1000,100,50,100,20001,1", "12001,1000,100,50,100,20001,1").GetBattleFighter(2);
            BattleFighterGroup enemy = Group(1, Enumerable.Repeat("12001,1000,100,50,100,20001,1", 8).ToArray());
            enemy.ResetForCompute();
            var round = new AttackAreaRound();
            // Round areas: round 1 takes area "1", round 2 takes "2,6", and round 3 goes back to
            // the first, as the byRound check below shows.
            round.SetAreas(new[] { "1", "2,6" });

            // Single modes aim at the attacker's column: slot 2 in front, 2 + 4 = 6 behind. Area
            // numbers are slot numbers counted from one, so "1,2,5,6" means lineup 0,1,4,5.
            Assert.Equal("2", Targets(new AttackFrontSingle(), attacker));
            Assert.Equal("6", Targets(new AttackBackSingle(), attacker));
            Assert.Equal("0,1,2,3", Targets(new AttackFrontAll(), attacker));
            Assert.Equal("4,5,6,7", Targets(new AttackBackAll(), attacker));
            Assert.Equal("0,1,2,3,4,5,6,7", Targets(new AttackAll(), attacker));
            Assert.Equal("0,1,4,5", Targets(Area("1,2,5,6"), attacker));
            var byRound = new List<string>();
            for (int r = 1; r <= 3; r++)
            {
                round.SetRoundNumber(r);
                byRound.Add(Targets(round, attacker));
            }
            // Round 2's "2,6" gives slots 1 and 5; round 3 wraps to area "1", which is slot 0.
            Assert.Equal(new[] { "0", "1,5", "0" }, byRound);

            // The column's own slot dead: the nearest of its row, the lower slot on a tie; an area with no one alive: none.
            enemy.GetBattleFighter(2).Hp = 0;
            enemy.GetBattleFighter(6).Hp = 0;
            // Front: 1 and 3 both lie one slot from dead 2, so 1 is chosen; back: 5 and 7 lie
            // around dead 6, so 5. Area "3,7" is slots 2 and 6, both dead.
            Assert.Equal("1", Targets(new AttackFrontSingle(), attacker));
            Assert.Equal("5", Targets(new AttackBackSingle(), attacker));
            Assert.Equal("none", Targets(Area("3,7"), attacker));

            // A whole row dead: the other row.
            for (int i = 0; i < 4; i++) enemy.GetBattleFighter(i).Hp = 0;
            // With 0 to 3 dead, the front modes move to the back row. The single target follows
            // the same tie rule around dead 6, giving 5, and the whole-row mode leaves 6 out.
            Assert.Equal("5", Targets(new AttackFrontSingle(), attacker));
            Assert.Equal("4,5,7", Targets(new AttackFrontAll(), attacker));
            // With the front restored to 1000 hp and the back killed, the back modes fall to the
            // front row, where column slot 2 is alive again.
            for (int i = 0; i < 4; i++) enemy.GetBattleFighter(i).Hp = 1000;
            for (int i = 4; i < 8; i++) enemy.GetBattleFighter(i).Hp = 0;
            Assert.Equal("2", Targets(new AttackBackSingle(), attacker));
            Assert.Equal("0,1,2,3", Targets(new AttackBackAll(), attacker));
            for (int i = 0; i < 4; i++) enemy.GetBattleFighter(i).Hp = 0;
            // With every slot at 0 hp, AttackAll returns null, shown as none.
            Assert.Equal("none", Targets(new AttackAll(), attacker));
        }

        [Fact]
        public void BurnDizzyAndAntihurtStartOnTheirFighterAndEnd()
        {
            Restart();
            try
            {
                // Dizzy (13001), burn (15032) and antihurt (14001) on their innate missiles, against
                // fighters that last the whole 30 rounds. The antihurt, renewed at each launch, ends
                // when the 14001 is kept from launching by the enemy's dizzy (13001 in its column).
                Group(0, "13001,20000,300,100,300,23001,1", "15032,20000,300,100,300,25001,1", "14001,20000,300,100,300,24001,1");
                Group(1, "12001,20000,300,100,300,20001,1", "12001,20000,300,100,300,20001,1", "13001,20000,300,100,300,23001,1");
                // The seed fixes the computed fight, as BattleTests checks for a seed run twice,
                // so the effects counted below occur on every run.
                BattleManager.Instance.EnterBattle(11, BattleManager.BattleType.Arena);
                BattleManager.Instance.ComputeBattle();

                // Each set holds the fighters under an effect at that point of the walk. An end
                // must remove a fighter that its start added, so an end without a start, or two
                // ends for one start, fails.
                var dizzy = new HashSet<BattleFighter>();
                var burning = new HashSet<BattleFighter>();
                var shielded = new HashSet<BattleFighter>();
                int dizzyEnds = 0, burnEnds = 0, shieldEnds = 0, burnTicks = 0;
                // The last attack seen that is not a counter attack; every effect start is matched
                // against it.
                BattleMove move = null;
                foreach (BattleAction action in BattleManager.Instance.Director.Actions)
                {
                    switch (action)
                    {
                        // Counter attacks are neither taken as the move nor checked against the
                        // dizzy set. Any other attack by a dizzy fighter fails the test, because
                        // being dizzy must keep a fighter from launching.
                        case AttackAction attack when !attack.m_move.IsCountAttack:
                            Assert.DoesNotContain(attack.m_move.Attacker, dizzy);
                            move = attack.m_move;
                            break;
                        case DizzyStartAction start:
                            // Dizzy comes only from missile 23001 and lands on that move's
                            // defenders; burn comes from 25001 in the same way, while antihurt
                            // from 24001 lands on the attacker itself.
                            Assert.Equal("23001", move.Missile?.MissileTypeId);
                            Assert.Contains(start.m_fighter, move.Defenders);
                            dizzy.Add(start.m_fighter);
                            break;
                        case DizzyEndAction end:
                            Assert.True(dizzy.Remove(end.m_fighter));
                            dizzyEnds++;
                            break;
                        case BurnStartAction start:
                            Assert.Equal("25001", move.Missile?.MissileTypeId);
                            Assert.Contains(start.m_fighter, move.Defenders);
                            burning.Add(start.m_fighter);
                            break;
                        case BurnAction tick:
                            // A burn tick must hit a fighter that is burning at that moment and
                            // deal positive damage.
                            Assert.Contains(tick.m_fighter, burning);
                            Assert.True(tick.m_damage > 0);
                            burnTicks++;
                            break;
                        case BurnEndAction end:
                            Assert.True(burning.Remove(end.m_fighter));
                            burnEnds++;
                            break;
                        case AntihurtStartAction start:
                            Assert.Equal("24001", move.Missile?.MissileTypeId);
                            Assert.Same(move.Attacker, start.m_fighter);
                            shielded.Add(start.m_fighter);
                            break;
                        case AntihurtEndAction end:
                            Assert.True(shielded.Remove(end.m_fighter));
                            shieldEnds++;
                            break;
                    }
                }
                // Each effect must have ended at least once and burn must have ticked at least
                // once, so the walk really saw every state change; on failure the message gives
                // the counts.
                Assert.True(dizzyEnds > 0 && burnEnds > 0 && shieldEnds > 0 && burnTicks > 0,
                    "dizzy ends " + dizzyEnds + ", burn ends " + burnEnds + ", shield ends " + shieldEnds + ", burn ticks " + burnTicks);
            }
            finally
            {
                BattleManager.Instance.ExitBattle();
                Restart();
            }
        }

        [Fact]
        public void CampaignConditionsDecideTheResult()
        {
            Restart();
            try
            {
                // My weak slot 0 falls first; the enemy's slot 2 (the third) falls first of theirs.
                Group(0, "12001,100,400,100,300,20001,1", "12001,6000,400,100,300,20001,1", "12001,6000,400,100,300,20001,1");
                // SetFromLevelData reads this row; Outcome writes its victory fields into this
                // same object before each run.
                JsonData level = JsonMapper.ToObject(@"{""enemy_special_skill"":""0,0,0,0,0,0,0,0"",""boss_lock"":""0"",
                    ""enemy1"":""12001,2000,200,50,100,20001,1"",""enemy2"":""12001,2000,200,50,100,20001,1"",""enemy3"":""12001,900,200,50,100,20001,1"",
                    ""enemy4"":""-1"",""enemy5"":""-1"",""enemy6"":""-1"",""enemy7"":""-1"",""enemy8"":""-1""}");
                var enemy = new BattleFighterGroup();
                enemy.Init(1);
                enemy.SetFromLevelData(level, "1-1");
                BattleManager.Instance.SetFighterGroup(1, enemy);
                BattleManager.Instance.EnterBattle(3, BattleManager.BattleType.Campaign);
                // The result is private to BattleResultAction, so it is read by reflection from
                // the m_result field.
                FieldInfo resultField = typeof(BattleResultAction).GetField("m_result", BindingFlags.NonPublic | BindingFlags.Instance);

                // won?, final round, enemies left, the dialog's text key, whether the enemy fled
                string Outcome(int condition, int param1, int param2, int limitRound = 0)
                {
                    // Each call recomputes the battle entered above, with the same groups and
                    // seed, changing only the condition, the two params and SpecialLimitRound.
                    level["victory_condition"] = condition;
                    level["victory_param1"] = param1;
                    level["victory_param2"] = param2;
                    BattleManager.Instance.SetCampaignLevelJsonData(level);
                    BattleManager.Instance.SpecialLimitRound = limitRound;
                    BattleManager.Instance.ComputeBattle();
                    List<BattleAction> actions = BattleManager.Instance.Director.Actions;
                    // The last action is read as a BattleResultAction, so a fight ending on any
                    // other action throws here; SingleOrDefault lets at most one dialog through.
                    var result = (BattleResult)resultField.GetValue(actions.Last());
                    DialogAction dialog = actions.OfType<DialogAction>().SingleOrDefault();
                    // Counts only enemy slots 0 to 2 still alive, the three filled in this level.
                    int left = Enumerable.Range(0, 3).Count(i => enemy.GetBattleFighter(i).Hp > 0);
                    // The dialog's text is turned back into its key by finding the one key whose
                    // Text matches it; no dialog gives "-". A result reads like "lost 2 3
                    // campaign_killall_round_fail fled".
                    string key = dialog == null ? "-" : new[] { "campaign_my_hp_below", "campaign_my_fighter_lost", "campaign_centain_enemy_killed",
                        "campaign_killall_round_fail", "campaign_kill_center_round_fail", "campaign_hold_n_round_success", "campaign_enemy_hp_below",
                        "campaign_kill_n_enemy" }.Single(k => Text(k) == dialog.m_text);
                    // The dialog's win flag must agree with the computed result.
                    if (dialog != null) Assert.Equal(result.IsCampaignVictory, dialog.m_isVictory);
                    return string.Join(" ", result.IsCampaignVictory ? "won" : "lost", result.FinalRoundNum, left, key,
                        actions.Any(a => a is CampaignEnemyFleeAction) ? "fled" : "stayed");
                }

                // Condition 1 with no params is the baseline: a plain win with no enemy left and
                // no dialog, in more than three rounds. Later runs compare their results to this
                // string.
                string all = Outcome(1, 0, 0);
                Assert.StartsWith("won", all);
                Assert.EndsWith(" 0 - stayed", all);
                int rounds = int.Parse(all.Split(' ')[1]);
                Assert.True(rounds > 3, all);
                // The same fight with SpecialLimitRound 1 stops as a loss after round 2, with all
                // three enemies alive.
                Assert.Equal("lost 2 3 - stayed", Outcome(1, 0, 0, 1));
                // Conditions 2, 3 and 4 fail with their dialog when param1 is small. They give the
                // baseline string when param1 is the baseline's round count, 100 or 1
                // respectively.
                Assert.Equal("lost 2 3 campaign_killall_round_fail fled", Outcome(2, 1, 0));
                Assert.Equal(all, Outcome(2, rounds, 0));
                Assert.Equal("lost 1 3 campaign_my_hp_below stayed", Outcome(3, 0, 0));
                Assert.Equal(all, Outcome(3, 100, 0));
                Assert.Matches("^lost \\d+ [1-3] campaign_my_fighter_lost stayed$", Outcome(4, 0, 0));
                Assert.Equal(all, Outcome(4, 1, 0));
                // Condition 5 with param1 3 wins once the third enemy, the 900-hp one, falls,
                // leaving two. Condition 6 names that slot with param2 3 and loses at round 2 when
                // param1 is 1.
                Assert.Matches("^won \\d+ 2 campaign_centain_enemy_killed stayed$", Outcome(5, 3, 0));
                Assert.Equal("lost 2 3 campaign_kill_center_round_fail fled", Outcome(6, 1, 3));
                Assert.Matches("^won \\d+ 2 campaign_centain_enemy_killed stayed$", Outcome(6, rounds, 3));
                // Condition 7 with param1 2 wins at round 3 with all enemies alive; condition 8
                // with 50 and condition 9 with 1 win with the enemy fleeing.
                Assert.Equal("won 3 3 campaign_hold_n_round_success stayed", Outcome(7, 2, 0));
                Assert.Matches("^won \\d+ [1-3] campaign_enemy_hp_below fled$", Outcome(8, 50, 0));
                Assert.Matches("^won \\d+ 2 campaign_kill_n_enemy fled$", Outcome(9, 1, 0));

                // My front-row missile kills the named second slot in round 2 before it hits the
                // third and fourth: their damage checks keep the campaign's end.
                level["enemy2"] = "12001,100,200,50,100,20001,1";
                level["enemy4"] = "12001,2000,200,50,100,20001,1";
                enemy.Init(1);
                enemy.SetFromLevelData(level, "1-1");
                // Side 0 becomes one fighter carrying missile 25001, the burn missile of the test
                // above. Slot 3 is outside Outcome's count, so "2" means slots 0 and 2 alive.
                Group(0, "12001,6000,400,100,300,25001,1");
                Assert.Equal("won 2 2 campaign_centain_enemy_killed stayed", Outcome(5, 2, 0));
            }
            finally
            {
                BattleManager.Instance.ExitBattle();
                Restart();
            }
        }
    }
}
