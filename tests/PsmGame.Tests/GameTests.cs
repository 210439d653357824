/*
 * Plays the game end to end through GameDriver and checks the live GameState, the tickets, the
 * saved settings and stats, and the text printed for each screen. StartGame clears the saves,
 * boots, sets tickets and modifiers on the context, and presses through the menus to a stage.
 * ValidMoves and PickStart ask GameTask.IsValidMove which neighbours of the selected cell can be
 * reached, and the tests then touch or steer toward those cells. The save files on disk are shared
 * by every test, which is why the driver's assembly turns off parallel test runs. The last two
 * tests call IsValidMove and GameScoreFactory directly, without booting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core.Input;
using Xunit;

namespace PsmGame.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Screen points of the side bar buttons, one column at x 928 with 96 pixels between them:
        /// help, undo, dynamite, lantern.
        /// </summary>
        private static readonly (int X, int Y) c_helpButton = (928, 32);
        private static readonly (int X, int Y) c_undoButton = (928, 128);
        private static readonly (int X, int Y) c_dynamiteButton = (928, 224);
        private static readonly (int X, int Y) c_lanternButton = (928, 320);

        /// <summary>
        /// A fresh start with the given tickets and modifiers, then Play and Start from the menus.
        /// </summary>
        private static GameDriver StartGame(int undos = 0, int dynamite = 0, int lights = 0, bool darkness = false, bool rocks = false)
        {
            // Saves are deleted before the driver boots, because booting reads them and a previous
            // test's stage, modifiers or records would otherwise carry over.
            GameDriver.DeleteSaves();
            var game = new GameDriver();
            // Tickets and modifiers are set after boot but before the two Enter presses, so the
            // stage that starts is built with them.
            game.Context.GameTickets.Undos = undos;
            game.Context.GameTickets.Dynamite = dynamite;
            game.Context.GameTickets.Lights = lights;
            game.Context.GameSettings.EnableDarkness = darkness;
            game.Context.GameSettings.EnableRocks = rocks;
            game.Press(GamePadButtons.Enter);
            game.Press(GamePadButtons.Enter);
            // The game screen prints this only once a stage is running, so a failed menu path
            // stops the test here.
            Assert.True(game.WaitFor("COVERAGE 0%"));
            return game;
        }

        /// <summary>
        /// Undo and dynamite swap in another GameState object, so tests read this again after each
        /// action instead of keeping an old reference.
        /// </summary>
        private static GameState State(GameDriver game) => game.Context.GameTask.State;

        /// <summary>The cells a move can be made to from the selected cell.</summary>
        private static List<(int X, int Y)> ValidMoves(GameState state)
        {
            var moves = new List<(int X, int Y)>();
            // Each i gives one neighbour offset; the cell is kept if IsValidMove accepts it, and
            // the direction and number it reports are not used.
            for (int i = 0; i < Globals.SinePrecision; i++)
            {
                int x = state.SelectedCellX + Globals.Sine(i);
                int y = state.SelectedCellY - Globals.Cosine(i);
                int direction = 0, number = 0;
                if (GameTask.IsValidMove(state, x, y, ref direction, ref number))
                {
                    moves.Add((x, y));
                }
            }

            return moves;
        }

        /// <summary>Touches the first cell that is not a rock and has a move.</summary>
        private static void PickStart(GameDriver game)
        {
            // The clone lets the probe's selected cell be moved freely without touching the
            // running game's state.
            GameState probe = State(game).Clone();
            for (int y = 0; y < probe.Grid.Height; y++)
            {
                for (int x = 0; x < probe.Grid.Width; x++)
                {
                    probe.SelectedCellX = x;
                    probe.SelectedCellY = y;
                    // Cells are scanned row by row from the top left, so the first rock-free cell
                    // with a move is chosen; if none exists nothing is touched.
                    if (!probe.Grid.GetCell(x, y).IsRock && ValidMoves(probe).Count > 0)
                    {
                        game.TouchCell(x, y);
                        // Confirms the game itself accepted the touch as a start.
                        Assert.True(State(game).IsSelectedCellValid);
                        return;
                    }
                }
            }
        }

        [Fact]
        public void PlayingByTouchAndStickRecordsTheGameAndOpensTheResults()
        {
            using (var game = StartGame())
            {
                PickStart(game);
                int moves = 0;
                // The loop ends when the selected cell has no valid move, which is also what ends
                // the stage.
                for (List<(int X, int Y)> valid; (valid = ValidMoves(State(game))).Count > 0; moves++)
                {
                    var (x, y) = valid[0];
                    // Even moves go by touch and odd ones by the stick, so both input paths are
                    // exercised in one game.
                    if (moves % 2 == 0)
                    {
                        game.TouchCell(x, y);
                    }
                    else
                    {
                        GameState state = State(game);
                        // The stick is tilted by the cell offset, each axis -1, 0 or 1, with Enter
                        // held in the same frame to confirm the move.
                        game.Stick(x - state.SelectedCellX, y - state.SelectedCellY, GamePadButtons.Enter);
                    }

                    // Each move must raise the count by exactly one, whichever input made it.
                    Assert.Equal(moves + 1, State(game).Score.Moves);
                }

                Assert.True(game.WaitFor("STAGE RESULT"));
                GameScore score = State(game).Score;
                // The results screen prints each value after ": ", so these find the coverage and
                // total points of the final score.
                Assert.Contains($": {score.Coverage}%", game.Screen);
                Assert.Contains($": {score.TotalPoints}", game.Screen);
                // Saves were deleted at the start, so this game must be the only record.
                GameStatsRecord record = Assert.Single(game.Context.GameStats.Records);
                // The default settings give the Small stage; the record must match the final score
                // and the number of moves made here.
                Assert.Equal((StageID.Small, 1, score.Coverage, score.TotalPoints, moves), (record.StageID, record.ModifierBits, record.Coverage, record.Points, record.Moves));
                // Finishing a stage writes the profile to disk.
                Assert.True(File.Exists(GameSaveData.ProfileFilename));
            }
        }

        [Fact]
        public void AStartOnARockOrACellWithNoMoveIsRefused()
        {
            using (var game = StartGame())
            {
                // The grid is the live one the game uses, so changing cells here changes what the
                // next touch sees.
                Grid grid = State(game).Grid;
                GridCell rock = grid.GetCell(0, 0);
                // The rock is also marked taken with a huge number, so the touch can only be
                // refused because of IsRock.
                rock.IsRock = true;
                rock.IsTaken = true;
                rock.Number = int.MaxValue;
                game.TouchCell(0, 0);
                Assert.False(State(game).IsSelectedCellValid);

                // Every neighbour of the corner cell (7, 7) jumps off the board.
                grid.GetCell(6, 7).Number = 8;
                grid.GetCell(6, 6).Number = 8;
                grid.GetCell(7, 6).Number = 8;
                game.TouchCell(7, 7);
                Assert.False(State(game).IsSelectedCellValid);
                // A refused start must not mark the cell as taken.
                Assert.False(grid.GetCell(7, 7).IsTaken);
            }
        }

        [Fact]
        public void UndoIsLimitedByTheSessionAllowanceAndTheTicketsOwned()
        {
            using (var game = StartGame(undos: 2))
            {
                PickStart(game);
                // Kept so that the undo can be checked to restore this very object.
                GameState before = State(game);
                game.TouchCell(ValidMoves(before)[0].X, ValidMoves(before)[0].Y);
                Assert.Equal(1, State(game).Score.Moves);

                // L is the undo button; one undo spends one of the two tickets.
                game.Press(GamePadButtons.L);
                Assert.Same(before, State(game));
                Assert.Equal(1, game.Context.GameTickets.Undos);

                // After the undo, before is the live state again, so its valid moves still apply.
                game.TouchCell(ValidMoves(before)[0].X, ValidMoves(before)[0].Y);
                game.Touch(c_undoButton.X, c_undoButton.Y);
                // The on-screen undo button works like L and spends the last ticket.
                Assert.Equal(0, State(game).Score.Moves);
                Assert.Equal(0, game.Context.GameTickets.Undos);

                // No tickets left: the next undo is refused.
                game.TouchCell(ValidMoves(before)[0].X, ValidMoves(before)[0].Y);
                game.Press(GamePadButtons.L);
                // The move made with no tickets left stays on the board.
                Assert.Equal(1, State(game).Score.Moves);
            }

            using (var game = StartGame(undos: 100))
            {
                PickStart(game);
                // Each pass makes a move and undoes it, one more time than the session allows; it
                // stops early if the start cell runs out of moves.
                for (int i = 0; i < Globals.SessionUndos + 1 && ValidMoves(State(game)).Count > 0; i++)
                {
                    game.TouchCell(ValidMoves(State(game))[0].X, ValidMoves(State(game))[0].Y);
                    game.Press(GamePadButtons.L);
                }

                // The session allows Globals.SessionUndos, however many tickets are owned.
                Assert.Equal(100 - Globals.SessionUndos, game.Context.GameTickets.Undos);
            }
        }

        /// <summary>
        /// Range measure used to check dynamite and the lantern: the longer axis plus half the
        /// shorter, rounded down. For dx 3 and dy 2 this is 3 + 1 = 4; for a diagonal of 2 it is 2
        /// + 1 = 3.
        /// </summary>
        private static int Distance(GameState state, int x, int y)
        {
            int dx = System.Math.Abs(x - state.SelectedCellX), dy = System.Math.Abs(y - state.SelectedCellY);
            return System.Math.Max(dx, dy) + System.Math.Min(dx, dy) / 2;
        }

        [Fact]
        public void DynamiteClearsTheCellsInRangeAfterItsDialogAndCanBeUndone()
        {
            using (var game = StartGame(undos: 1, dynamite: 1, rocks: true))
            {
                PickStart(game);
                GameState before = State(game);
                // The first try is cancelled: the dialog opens, two Back presses leave it, and the
                // state object must be unchanged.
                game.Touch(c_dynamiteButton.X, c_dynamiteButton.Y);
                Assert.True(game.WaitFor("Use Dynamite?"));
                game.Wait(20);
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                game.Wait(20);
                Assert.Same(before, State(game));

                game.Touch(c_dynamiteButton.X, c_dynamiteButton.Y);
                game.Wait(20);
                // Enter confirms, then 20 frames let the blast finish before the state is read.
                game.Press(GamePadButtons.Enter, 20);
                GameState after = State(game);
                // Using dynamite puts a new state object in place, which is what lets the later
                // undo return to before.
                Assert.NotSame(before, after);
                Assert.Equal(0, game.Context.GameTickets.Dynamite);
                int range = game.Context.StageSettings.DynamiteRange;
                for (int y = 0; y < after.Grid.Height; y++)
                {
                    for (int x = 0; x < after.Grid.Width; x++)
                    {
                        GridCell cell = after.Grid.GetCell(x, y);
                        // A cleared cell is free again, not a rock, and holds a number from 1 to
                        // 3.
                        bool cleared = !cell.IsRock && !cell.IsTaken && cell.Number >= 1 && cell.Number <= 3;
                        bool selected = x == after.SelectedCellX && y == after.SelectedCellY;
                        // Every cell within range, except the selected one, must be cleared; cells
                        // beyond range are not checked.
                        Assert.True(selected || Distance(after, x, y) > range || cleared);
                    }
                }

                // The one undo ticket takes the dynamite back, restoring the earlier object.
                game.Press(GamePadButtons.L);
                Assert.Same(before, State(game));
            }
        }

        [Fact]
        public void TheLanternWidensWhatIsSeenAfterItsDialog()
        {
            using (var game = StartGame(lights: 1, darkness: true))
            {
                // With darkness on, no cell is visible before a start is picked.
                Assert.All(Cells(State(game)), cell => Assert.False(cell.IsTunnelVisible));
                PickStart(game);
                StageSettings stage = game.Context.StageSettings;
                GameState state = State(game);
                // After the start only part of the board is seen.
                Assert.True(Cells(state).Count(cell => cell.IsTunnelVisible) < Cells(state).Count());

                game.Touch(c_lanternButton.X, c_lanternButton.Y);
                Assert.True(game.WaitFor("Use Light?"));
                game.Wait(20);
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                game.Wait(20);
                // Cancelling the dialog leaves the light ticket unspent.
                Assert.Equal(1, game.Context.GameTickets.Lights);

                game.Touch(c_lanternButton.X, c_lanternButton.Y);
                game.Wait(20);
                game.Press(GamePadButtons.Enter);
                Assert.Equal(0, game.Context.GameTickets.Lights);
                // This checks the object read before the light, so the lantern is expected to
                // change cells in place rather than replace the state.
                for (int y = 0; y < state.Grid.Height; y++)
                {
                    for (int x = 0; x < state.Grid.Width; x++)
                    {
                        GridCell cell = state.Grid.GetCell(x, y);
                        // Every cell within twice the normal visible range shows both tunnel and
                        // number, and every cell beyond it shows neither.
                        Assert.Equal(Distance(state, x, y) <= stage.TunnelVisibleRange * 2, cell.IsTunnelVisible);
                        Assert.Equal(Distance(state, x, y) <= stage.TunnelVisibleRange * 2, cell.IsNumberVisible);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy row-major walk over all cells; each enumeration reads the grid as it is at that
        /// moment.
        /// </summary>
        private static IEnumerable<GridCell> Cells(GameState state)
        {
            for (int y = 0; y < state.Grid.Height; y++)
            {
                for (int x = 0; x < state.Grid.Width; x++)
                {
                    yield return state.Grid.GetCell(x, y);
                }
            }
        }

        [Fact]
        public void HelpPagesOpenFromTheSideBarAndTheStuffMenu()
        {
            using (var game = StartGame())
            {
                game.Touch(c_helpButton.X, c_helpButton.Y);
                Assert.True(game.WaitFor("The goal is to cover as much of the stage as possible."));
                // Enter turns to the next help page.
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("Move by selecting an adjacent square."));
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                // Two Back presses close help and hand focus back to the game task.
                Assert.True(game.Context.GameTask.HasFocus);
            }

            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                // A fresh boot sits on the main menu, where Right and Enter reach the menu that
                // lists How to Play.
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("How to Play"));
                // Two steps down select How to Play, which opens the same first page.
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("The goal is to cover as much of the stage as possible."));
            }
        }

        /// <summary>
        /// Plays always the first valid move until none is left, then waits for the results screen
        /// to finish appearing.
        /// </summary>
        private static void PlayToTheEnd(GameDriver game)
        {
            PickStart(game);
            for (List<(int X, int Y)> valid; (valid = ValidMoves(State(game))).Count > 0;)
            {
                game.TouchCell(valid[0].X, valid[0].Y);
            }

            Assert.True(game.WaitFor("STAGE RESULT"));
            game.Wait(20);
        }

        [Fact]
        public void ResultsShowTheBreakdownAndGraphThenRetryOrGoBack()
        {
            using (var game = StartGame())
            {
                PlayToTheEnd(game);
                GameScore score = State(game).Score;
                Assert.Contains("SIZE BONUS", game.Screen);
                // The Small stage shows a size bonus of x1.1; no darkness or rock bonus lines
                // appear because both modifiers are off.
                Assert.Contains(": x1.1", game.Screen);
                Assert.Contains($": {score.SizeBonusPoints}", game.Screen);
                Assert.DoesNotContain("LIGHTS OUT BONUS", game.Screen);
                Assert.DoesNotContain("CAVE IN BONUS", game.Screen);

                // Left then Enter opens the stats graph.
                game.Press(GamePadButtons.Left);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("Percent Coverage"));
                Assert.Contains("Number of Games", game.Screen);

                // Right then Enter retries: a fresh state with no moves and no start selected.
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter, 20);
                Assert.Equal(0, State(game).Score.Moves);
                Assert.False(State(game).IsSelectedCellValid);

                // Cleared so that the second game's results are not confused with the first's
                // text.
                game.ClearScreen();
                PlayToTheEnd(game);
                // Each finished game adds its own record.
                Assert.Equal(2, game.Context.GameStats.Records.Count());
                game.Press(GamePadButtons.Back);
                // Two Back presses leave the results for the stage select, which describes the
                // Small stage.
                game.Press(GamePadButtons.Back, 20);
                Assert.True(game.WaitFor("The smallest stage size ideal for beginners"));
            }
        }

        [Fact]
        public void StageSelectBrowsesStagesAndSavesTheChoices()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                // Enter opens the stage select, which starts on the 8x8 stage.
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("8x8"));
                // These presses move through the stage and modifier choices; the larger stages
                // show as locked.
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("(Locked) 12x12"));
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("(Locked) 16x16"));
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Left);
                game.Press(GamePadButtons.Enter);
                // Two Back presses leave the menu, which writes the choices to the settings file.
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                Assert.True(game.WaitFor("Settings"));
            }

            // No DeleteSaves here, so this boot must read back what the first one saved.
            using (var game = new GameDriver())
            {
                Assert.Equal(StageID.Large, game.Context.GameSettings.StageID);
                Assert.True(game.Context.GameSettings.EnableDarkness);
                Assert.False(game.Context.GameSettings.EnableRocks);

                // Shutdown before Stop, an order the menu allows, still writes the choices back.
                game.Press(GamePadButtons.Enter);
                // A change made directly to the stage settings must still reach the game settings
                // through Shutdown.
                game.Context.StageSettings.EnableRocks = true;
                game.Context.StageSelectMenu.Shutdown();
                game.Context.StageSelectMenu.Stop();
                Assert.True(game.Context.GameSettings.EnableRocks);
                // Not dirty means the written-back choices were also saved.
                Assert.False(game.Context.GameSettings.IsDirty);
            }
        }

        [Fact]
        public void AMoveTravelsTheAdjacentNumberOverFreeCellsOnly()
        {
            // A 5x5 board with the centre selected and taken; the move length comes from the
            // number in the neighbour moved to.
            var state = new GameState(5, 5) { IsSelectedCellValid = true, SelectedCellX = 2, SelectedCellY = 2 };
            state.Grid.GetCell(2, 2).IsTaken = true;
            state.Grid.GetCell(3, 2).Number = 2;
            state.Grid.GetCell(2, 1).Number = 3;
            state.Grid.GetCell(1, 3).Number = 1;
            int direction = -1, number = -1;

            // The 2 on the right cell carries the move two cells right, over (3, 2) and (4, 2),
            // both free; the refs report direction 2 and number 2.
            Assert.True(GameTask.IsValidMove(state, 3, 2, ref direction, ref number));
            Assert.Equal((2, 2), (direction, number));
            // The 1 down-left moves one cell, reported as direction 5.
            Assert.True(GameTask.IsValidMove(state, 1, 3, ref direction, ref number));
            Assert.Equal((5, 1), (direction, number));
            // Three cells up from row 2 leaves the board.
            Assert.False(GameTask.IsValidMove(state, 2, 1, ref direction, ref number));
            // Not adjacent.
            Assert.False(GameTask.IsValidMove(state, 4, 4, ref direction, ref number));

            // Taking a cell on the two-cell path to the right makes that move invalid.
            state.Grid.GetCell(4, 2).IsTaken = true;
            Assert.False(GameTask.IsValidMove(state, 3, 2, ref direction, ref number));
        }

        [Fact]
        public void TheScoreCountsCoverageOfTheCellsThatCanBeCoveredWithTheStageBonuses()
        {
            // Two rocks on a 4x4 board leave 14 cells that can be covered.
            var grid = new Grid(4, 4);
            grid.GetCell(0, 0).IsRock = true;
            grid.GetCell(1, 0).IsRock = true;
            // Marks seven free cells as taken: all of row 1 and the first three of row 2.
            for (int i = 0; i < 7; i++)
            {
                grid.GetCell(i % 4, 1 + i / 4).IsTaken = true;
            }

            var stage = new StageSettings();
            StageSettingsHelper.MakeStage(StageID.Medium, stage);
            var factory = new GameScoreFactory();
            factory.Configure(stage);
            var score = new GameScore();
            // Each call adds its last argument to the move count, so two calls give 2 moves.
            factory.UpdateScore(score, grid, 1);
            factory.UpdateScore(score, grid, 1);

            // 7 of 14 cells: 50% is 5000 points, plus 30% for a Medium stage; 2 moves of 200.
            Assert.Equal((50, 5000, 1500, 0, 0, 2, 400, 6900),
                (score.Coverage, score.CoveragePoints, score.SizeBonusPoints, score.DarkBonusPoints, score.RocksBonusPoints, score.Moves, score.MovesPoints, score.TotalPoints));

            stage.EnableDarkness = true;
            stage.EnableRocks = true;
            factory.Configure(stage);
            // Passing 0 keeps the moves at 2 while the bonuses are worked out again for the new
            // modifiers.
            factory.UpdateScore(score, grid, 0);

            // Lights Out adds 50% of 6500, then Cave In 50% of 9750.
            Assert.Equal((3250, 4875, 15025), (score.DarkBonusPoints, score.RocksBonusPoints, score.TotalPoints));
        }
    }
}
