/*
 * Starts the game from deleted saves and checks the main menu and texture loading, settings that
 * persist across a restart, the Stuff menu, the profile's round trip and its refusal after one
 * changed bit, and the error screen shown when a task throws. A second GameDriver inside one test
 * stands for a restart and reads what the first one saved. Sound volume is checked through private
 * fields read by reflection. The language test resets the static Locale.LanguageID by hand,
 * because that value outlives any GameDriver.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Local;
using Local.Sounds;
using Sce.PlayStation.Core.Input;
using Xunit;

namespace PsmGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsAndShowsTheMainMenu()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                Assert.True(game.WaitFor("Settings"));
                Assert.Contains("Play", game.Screen);
                Assert.Contains("Stuff", game.Screen);
                Assert.NotNull(game.Context.GameResources.GameTexture);
            }
        }

        /// <summary>
        /// If either private field is renamed, GetField returns null and the following GetValue
        /// throws. The cast also throws if m_volume stops being a float.
        /// </summary>
        private static float SoundSystemVolume(GameDriver game)
        {
            object soundSystem = typeof(BootTask).GetField("m_soundSystem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Boot);
            return (float)typeof(SoundSystemPsm).GetField("m_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(soundSystem);
        }

        [Fact]
        public void SettingsSwitchSoundAndLanguageAndAreKeptAfterARestart()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                // Up and Enter open settings. Two more Ups reach the sound row, where Enter
                // switches sound Off and the volume to 0.
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("Language"));
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Up);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor(": Off"));
                Assert.Equal(0.0f, SoundSystemVolume(game));
                // Down and Enter switch the language to Japanese, and the menu is redrawn in
                // Japanese.
                game.Press(GamePadButtons.Down);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("日本語"));
                Assert.Contains("サウンド", game.Screen);
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                Assert.True(game.WaitFor("プレイ"));
            }

            // The restarted game must come up in Japanese with volume 0, so both settings were
            // saved and are applied at start.
            using (var game = new GameDriver())
            {
                Assert.True(game.WaitFor("プレイ"));
                Assert.Equal(LanguageID.Japansese, Locale.LanguageID);
                Assert.Equal(0.0f, SoundSystemVolume(game));
            }

            // Setting English back after deleting saves keeps later tests, which wait for English
            // text, from starting in Japanese.
            GameDriver.DeleteSaves();
            Locale.LanguageID = LanguageID.English;
        }

        [Fact]
        public void StuffMenuOpensAndBackReturnsToTheMainMenu()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                game.Press(GamePadButtons.Right);
                game.Press(GamePadButtons.Enter);
                Assert.True(game.WaitFor("How to Play"));
                Assert.Contains("Statistics", game.Screen);
                // Clearing the screen after the wait drops the text already drawn. The final
                // WaitFor can then pass only if the main menu is redrawn.
                game.Wait(10);
                game.ClearScreen();
                game.Press(GamePadButtons.Back);
                game.Press(GamePadButtons.Back);
                Assert.True(game.WaitFor("Play"));
            }
        }

        [Fact]
        public void TheProfileSurvivesARestartAndIsRefusedWhenAltered()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                // The changes count only once WriteProfile has run. The next driver sees nothing
                // but the saved file.
                game.Context.GameTickets.Undos = 7;
                game.Context.GameStats.AddGame(StageID.Small, 1, 1200, 40, 5, 0, 0, 0, 30);
                GameSaveData.WriteProfile(game.Context.GameTickets, game.Context.GameStats);
            }

            using (var game = new GameDriver())
            {
                Assert.Equal(7, game.Context.GameTickets.Undos);
                GameStatsRecord record = Assert.Single(game.Context.GameStats.Records);
                Assert.Equal((40, 1200, 5), (record.Coverage, record.Points, record.Moves));
                // A SessionID one past the loaded record's shows that each start opens a new
                // session after the stored ones.
                Assert.Equal(record.SessionID + 1, game.Context.GameStats.SessionID);
            }

            byte[] profile = File.ReadAllBytes(GameSaveData.ProfileFilename);
            // Flipping the low bit of the last byte must make the whole profile be refused: no
            // undos, no records, and the game still reaches the main menu.
            profile[profile.Length - 1] ^= 1;
            File.WriteAllBytes(GameSaveData.ProfileFilename, profile);
            using (var game = new GameDriver())
            {
                Assert.Equal(0, game.Context.GameTickets.Undos);
                Assert.Empty(game.Context.GameStats.Records);
                Assert.True(game.WaitFor("Settings"));
            }
        }

        [Fact]
        public void AnExceptionInATaskShowsTheErrorScreen()
        {
            GameDriver.DeleteSaves();
            // A settings file cut short makes the loading screen's read throw.
            File.WriteAllBytes(GameSaveData.SettingsFilename, new byte[] { 10, 0, 0 });
            using (var game = new GameDriver())
            {
                // The error screen shows the exception type and the stored first exception line
                // but no main menu text, so the failed read stops the boot before the menu.
                Assert.True(game.WaitFor("System.IO.EndOfStreamException"));
                Assert.Contains(LoGlobalExceptionStore.LastExceptionLine0, game.Screen);
                Assert.DoesNotContain("Stuff", game.Screen);
            }

            GameDriver.DeleteSaves();
        }
    }
}
