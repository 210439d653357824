/*
 * Checks the statistics screens against records built in code: the summary of best values, the
 * per-stage table ranked by the chosen stat with this session's rows marked, and the
 * locked-content panel that leads to the shop. The first GameDriver saves three records. The
 * second starts a new session and adds one record, so only that record counts as set this session.
 * The ranked rows are read from StageStatsScreen's private m_stats list by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sce.PlayStation.Core.Input;
using Xunit;

namespace PsmGame.Tests
{
    public class StatsScreenTests
    {
        /// <summary>
        /// The field is read again on each call, so the rows reflect the ranking after the most
        /// recent selection.
        /// </summary>
        private static List<StageStatsRow> TableRows(GameDriver game)
        {
            return (List<StageStatsRow>)typeof(StageStatsScreen)
                .GetField("m_stats", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(game.Context.StageStatsScreen);
        }

        [Fact]
        public void StatisticsShowTheBestAndTheRankedStageTable()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                GameStats stats = game.Context.GameStats;
                stats.AddGame(StageID.Small, 1, 4100, 35, 21, 0, 0, 0, 60);
                stats.AddGame(StageID.Small, 3, 3900, 77, 12, 1, 0, 0, 60);
                stats.AddGame(StageID.Large, 7, 5300, 20, 9, 0, 0, 0, 60);
                GameSaveData.WriteProfile(game.Context.GameTickets, stats);
            }

            using (var game = new GameDriver())
            {
                // An earlier session's records are read back; this session adds one.
                game.Context.GameStats.AddGame(StageID.Medium, 1, 2000, 50, 30, 0, 0, 0, 60);
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter);
                game.Press(GamePadButtons.Enter);
                // The summary shows the best coverage (77, from the second Small game), the best
                // points (5300, Large) and the most moves (30, the Medium game), plus 50%, the
                // coverage of the one game added this session.
                Assert.True(game.WaitFor(": 77%"));
                Assert.Contains(": 5300", game.Screen);
                Assert.Contains(": 30", game.Screen);
                Assert.Contains(": 50%", game.Screen);

                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter, 10);
                Assert.Same(game.Context.StageStatsScreen, game.Task(1));
                // Ranked by coverage the order is 77, 50, 35, 20. Only the Medium row, added this
                // session, has SetThisSession set.
                Assert.Equal(new[] { "77%", "50%", "35%", "20%" }, TableRows(game).Select(row => row.MainStat));
                Assert.Equal(new[] { false, true, false, false }, TableRows(game).Select(row => row.SetThisSession));
                // Every record was stamped today, so the detail panel's yy/MM/dd date must equal
                // today's.
                Assert.Contains(": " + DateTime.Now.ToString("yy/MM/dd"), game.Screen);
                Assert.Contains(": Lights Out, Cave In", game.Screen);

                // Two Rights and Enter switch the ranking to points (5300, 4100, 3900, 2000). One
                // more Right and Enter switch it to moves (30, 21, 12, 9).
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter);
                Assert.Equal(new[] { "5300", "4100", "3900", "2000" }, TableRows(game).Select(row => row.MainStat));
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter);
                Assert.Equal(new[] { "30", "21", "12", "9" }, TableRows(game).Select(row => row.MainStat));

                // Two Backs leave the table and land on MainStatsScreen.
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                Assert.IsType<MainStatsScreen>(game.Task(1));
            }
        }

        [Fact]
        public void TheLockedContentPanelOfALockedStageLeadsToTheShop()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter);
                game.Press(GamePadButtons.Enter);
                // Three Downs select a stage that needs the paid unlock, and its panel explains
                // the purchase. Up and Enter on that panel open the shop, and Back returns to the
                // stage table.
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Enter, 10);
                Assert.True(game.WaitFor("stages require a real money purchase."));
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Enter, 10);
                Assert.Same(game.Context.ShopScreen, game.Task(1));
                game.Press(GamePadButtons.Back, 10);
                Assert.Same(game.Context.StageStatsScreen, game.Task(1));
            }
        }
    }
}
