/*
 * Drives the game through its buttons to check the shop: the product list, an unpaid buy that ends
 * in an error dialog, the go-to-shop prompt on a locked stage, and purchase tickets that unlock
 * stages or credit an item pack once. Each test deletes saves. Some grant a ticket before a
 * GameDriver starts. Each then presses buttons and asserts on the screen text and on what
 * game.Task(1) and game.Task(2) return. xUnit calls Dispose after every test, so granted tickets
 * and written profiles never reach the next test.
 */
using System;
using Local;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Services;
using Xunit;

namespace PsmGame.Tests
{
    public class ShopTests : IDisposable
    {
        /// <summary>After each test: what it granted is withdrawn, and the saves it made deleted.</summary>
        public void Dispose()
        {
            InAppPurchaseDialog.WithdrawTicketsForTests();
            GameDriver.DeleteSaves();
        }

        /// <summary>Main menu, Stuff, Shop.</summary>
        private static void OpenShopFromStuff(GameDriver game)
        {
            game.Press(GamePadButtons.Right);
            game.Press(GamePadButtons.Enter);
            game.Press(GamePadButtons.Down);
            game.Press(GamePadButtons.Enter, 10);
            // Checking for the context's own ShopScreen instance makes a change in menu order fail
            // here, not in a later assert.
            Assert.Same(game.Context.ShopScreen, game.Task(1));
        }

        [Fact]
        public void TheShopListsTheProductsAndAnUnpaidBuyEndsInTheErrorDialog()
        {
            // Saves are deleted here as well as in Dispose, because StartTests has no Dispose and
            // can leave a profile behind.
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                OpenShopFromStuff(game);
                // Waiting for the item pack text first means the list has been drawn, so the
                // prices and the Lantern entry are checked on that same screen.
                Assert.True(game.WaitFor("Item pack"));
                Assert.Contains("Unlock all stages", game.Screen);
                Assert.Contains(": $1.99", game.Screen);
                Assert.Contains(": $0.99", game.Screen);
                Assert.Contains(": Lantern", game.Screen);

                // No ticket was granted, so buying fails and opens ShopErrorDialog as task 2.
                // Undos staying 0 shows that a failed buy credits nothing.
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("Shop Error"));
                Assert.IsType<ShopErrorDialog>(game.Task(2));
                Assert.Equal(0, game.Context.GameTickets.Undos);

                game.Wait(20);
                // Closing the error dialog leaves the shop as well: task 1 is StuffMenu again and
                // task 2 is gone.
                game.Press(GamePadButtons.Enter, 20);
                Assert.IsType<StuffMenu>(game.Task(1));
                Assert.Null(game.Task(2));
            }
        }

        /// <summary>Main menu, Play, then the stage select's right arrow to Medium and Start.</summary>
        private static void StartMedium(GameDriver game)
        {
            game.Press(GamePadButtons.Enter);
            game.Press(GamePadButtons.Up);
            game.Press(GamePadButtons.Up);
            game.Press(GamePadButtons.Up);
            game.Press(GamePadButtons.Enter);
            game.Press(GamePadButtons.Down);
            game.Press(GamePadButtons.Down);
            game.Press(GamePadButtons.Down);
            game.Press(GamePadButtons.Enter, 20);
        }

        [Fact]
        public void ALockedStageOpensTheGoToShopDialogWhoseYesOpensTheShop()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                StartMedium(game);
                // Without the unlock, Start on Medium opens GoToShopDialog as task 2 instead of
                // starting a game.
                Assert.True(game.WaitFor("Go to the shop now?"));
                Assert.IsType<GoToShopDialog>(game.Task(2));
                // Two Backs close the dialog and leave stage select on task 1 with no task 2.
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back, 20);
                Assert.Null(game.Task(2));
                Assert.Same(game.Context.StageSelectMenu, game.Task(1));

                // Start reopens the dialog and Enter on it opens the shop. Two Backs then return
                // to stage select, not the main menu, so the shop goes back to whichever screen
                // opened it.
                game.Press(GamePadButtons.Enter, 20);
                game.Press(GamePadButtons.Enter, 20);
                Assert.Same(game.Context.ShopScreen, game.Task(1));
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                Assert.Same(game.Context.StageSelectMenu, game.Task(1));
            }
        }

        [Fact]
        public void APaidUnlockOpensMediumAndLarge()
        {
            GameDriver.DeleteSaves();
            // The ticket is granted before the GameDriver is built, so it is already in place when
            // the game starts.
            InAppPurchaseDialog.GrantTicketForTests("MG0001", 0);
            using (var game = new GameDriver())
            {
                OpenShopFromStuff(game);
                // ': Owned' and AllStagesUnlocked together show that the ticket was read into
                // GameTickets.
                Assert.True(game.WaitFor(": Owned"));
                Assert.True(game.Context.GameTickets.AllStagesUnlocked);
                // Four Backs return to the main menu, which is where StartMedium's presses must
                // begin.
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                StartMedium(game);
                Assert.Same(game.Context.GameTask, game.Task(1));
                // Width 12 shows a Medium grid was loaded instead of the go-to-shop dialog.
                Assert.Equal(12, game.Context.GameTask.State.Grid.Width);
            }
        }

        [Fact]
        public void APaidItemPackIsConsumedOnceAndCreditedToTheProfile()
        {
            GameDriver.DeleteSaves();
            InAppPurchaseDialog.GrantTicketForTests("MG0002", 1);
            using (var game = new GameDriver())
            {
                OpenShopFromStuff(game);
                // Opening the shop consumes the granted pack and sets each ticket count to exactly
                // one pack's Globals amount, starting from the zero counts of the deleted saves.
                Assert.True(game.WaitFor("Item was successfully consumed"));
                Assert.Equal(Globals.ItemPackUndos, game.Context.GameTickets.Undos);
                Assert.Equal(Globals.ItemPackDynamite, game.Context.GameTickets.Dynamite);
                Assert.Equal(Globals.ItemPackLights, game.Context.GameTickets.Lights);
                Assert.Contains($": x{Globals.ItemPackUndos}", game.Screen);

                // Leaving the shop and opening it again must not credit the pack a second time, so
                // Undos stays at one pack.
                game.Press(GamePadButtons.Back);
                Assert.IsType<StuffMenu>(game.Task(1));
                game.Press(GamePadButtons.Enter, 20);
                Assert.Same(game.Context.ShopScreen, game.Task(1));
                Assert.Equal(Globals.ItemPackUndos, game.Context.GameTickets.Undos);
            }

            // A new GameDriver reads the saved profile, so the Lights count here proves the credit
            // was written to disk and not only held in memory.
            using (var game = new GameDriver())
            {
                Assert.Equal(Globals.ItemPackLights, game.Context.GameTickets.Lights);
            }
        }
    }
}
