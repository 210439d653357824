/*
 * Checks the Local engine pieces on their own, without booting the game: the task manager's queued
 * task changes and focus, LoFileIO's plain and secure saves, and the resource system's loading.
 * RecordingTask writes each call the manager makes into a shared list, so tests can assert the
 * order of calls across tasks. The file tests write under unique temporary names and delete them
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Local;
using Local.Renderer;
using Local.ResourceSystem;
using Local.Sounds;
using Sce.PlayStation.Core.Graphics;
using Xunit;

namespace PsmGame.Tests
{
    public class LocalTests
    {
        /// <summary>Writes what the manager does to it into a shared log.</summary>
        private sealed class RecordingTask : LoTaskBase
        {
            private readonly string m_name;
            private readonly List<string> m_log;

            public RecordingTask(string name, List<string> log)
            {
                m_name = name;
                m_log = log;
            }

            /// <summary>
            /// Notes whether the manager was attached before Start, so a start before registration
            /// would show in the log.
            /// </summary>
            public override void Start() => m_log.Add(m_name + (TaskManager != null ? " start" : " start without manager"));

            public override void Stop() => m_log.Add(m_name + " stop");

            public override void Update() => m_log.Add(m_name + " update");
        }

        [Fact]
        public void TaskChangesWaitForChangeTasksAndStopTheOldTaskFirst()
        {
            var log = new List<string>();
            var manager = new LoTaskManager();
            manager.RegisterTask(1, new RecordingTask("menu", log));
            manager.RegisterTask(2, new RecordingTask("game", log));

            // A change request is only queued; nothing starts until ChangeTasks.
            manager.ChangeMainTask(1);
            Assert.Empty(log);
            manager.ChangeTasks();
            Assert.Equal(new[] { "menu start" }, log);

            log.Clear();
            manager.ChangeMainTask(2);
            manager.Update();
            manager.ChangeTasks();
            // The old task gets its update, then on ChangeTasks it stops before the new one
            // starts.
            Assert.Equal(new[] { "menu update", "menu stop", "game start" }, log);
        }

        [Fact]
        public void OnlyTheTopmostLayerHasFocusAndNullTaskClearsALayer()
        {
            var log = new List<string>();
            var manager = new LoTaskManager();
            var game = new RecordingTask("game", log);
            var dialog = new RecordingTask("dialog", log);
            manager.RegisterTask(1, game);
            manager.RegisterTask(2, dialog);

            manager.ChangeMainTask(1);
            manager.ChangeForegroundTask(2);
            manager.ChangeTasks();
            // Only the topmost occupied layer has focus.
            Assert.False(game.HasFocus);
            Assert.True(dialog.HasFocus);

            // NullTask empties the foreground layer, so focus falls back to the main task.
            manager.ChangeForegroundTask(LoTaskManager.NullTask);
            manager.ChangeTasks();
            Assert.True(game.HasFocus);

            log.Clear();
            manager.Update();
            // The emptied layer gets no update.
            Assert.Equal(new[] { "game update" }, log);
        }

        [Fact]
        public void UnregisteredTaskIdThrowsWhenRequested()
        {
            var log = new List<string>();
            var manager = new LoTaskManager();
            manager.RegisterTask(1, new RecordingTask("menu", log));
            manager.ChangeMainTask(1);
            manager.ChangeTasks();

            // Assert.Throws needs exactly Exception, not a subtype; the refused request must leave
            // nothing queued.
            Assert.Throws<Exception>(() => manager.ChangeMainTask(7));
            manager.ChangeTasks();
            manager.Update();
            // The menu neither stops nor restarts after the refused change.
            Assert.Equal(new[] { "menu start", "menu update" }, log);
        }

        /// <summary>
        /// Makes a fixed 16-byte key from a seed; seed 1 gives 1, 8, 15, and so on, and other seeds
        /// give other keys.
        /// </summary>
        private static byte[] MakeKey(byte seed)
        {
            var key = new byte[16];
            for (int i = 0; i < key.Length; i++)
            {
                key[i] = (byte)(seed + i * 7);
            }
            return key;
        }

        [Fact]
        public void WrittenFilesReadBackAndSecureOnesAreNotPlainOnDisk()
        {
            byte[] payload = Encoding.UTF8.GetBytes("tickets=12;undos=5;dynamite=3;lights=1");
            string secureFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sav");
            string plainFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sav");
            try
            {
                // The key is held statically by LoFileIO, so each test sets its own before
                // writing.
                LoFileIO.Initialise(MakeKey(1));

                LoFileIO.WriteFile(secureFile, payload, true);
                Assert.Equal(payload, LoFileIO.ReadFile(secureFile, true));
                // The secure file must round-trip yet not hold the payload's text in plain bytes.
                Assert.DoesNotContain("tickets", Encoding.UTF8.GetString(File.ReadAllBytes(secureFile)));

                LoFileIO.WriteFile(plainFile, payload, false);
                // A plain write puts exactly the payload bytes on disk.
                Assert.Equal(payload, File.ReadAllBytes(plainFile));
                Assert.Equal(payload, LoFileIO.ReadFile(plainFile, false));

                // A write that fails is not taken for a save.
                Assert.ThrowsAny<IOException>(() => LoFileIO.WriteFile(Path.Combine(plainFile + ".missing", "save.sav"), payload, false));
            }
            finally
            {
                File.Delete(secureFile);
                File.Delete(plainFile);
            }
        }

        [Fact]
        public void SecureReadGivesNullForAlteredMissingOrOtherKeyFiles()
        {
            // Long enough that the written file exceeds 20 bytes, so the flipped byte below is
            // inside it.
            byte[] payload = Encoding.UTF8.GetBytes("a profile long enough to span several cipher blocks");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sav");
            try
            {
                LoFileIO.Initialise(MakeKey(1));
                LoFileIO.WriteFile(file, payload, true);
                byte[] written = File.ReadAllBytes(file);

                byte[] altered = (byte[])written.Clone();
                // One flipped bit must make the secure read give null instead of altered data.
                altered[20] ^= 0x01;
                File.WriteAllBytes(file, altered);
                Assert.Null(LoFileIO.ReadFile(file, true));

                // The original bytes are restored so that only the key differs in the next check.
                File.WriteAllBytes(file, written);
                LoFileIO.Initialise(MakeKey(2));
                Assert.Null(LoFileIO.ReadFile(file, true));

                File.Delete(file);
                // A missing file also gives null rather than an exception.
                Assert.Null(LoFileIO.ReadFile(file, true));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ResourceSystemLoadsTextureAndSoundAndFlagsMissingFiles()
        {
            LoRendererInterface renderer = LoRendererFactory.CreateRenderer(new LoRendererParamsPsm { Graphics = new GraphicsContext() });
            renderer.Initialise();
            LoSoundSystemInterface soundSystem = LoSoundSystemFactory.CreateSoundSystem(new LoSoundSystemParams { MaxPlaying = 4 });
            IResourceSystem resources = ResourceSystemFactory.CreateResourceSystem(renderer, soundSystem);
            try
            {
                // Requests return at once; loading completes over calls to Update.
                IResource texture = resources.RequestTexture("game.png");
                IResource sound = resources.RequestSound("menu.wav");
                IResource missing = resources.RequestTexture("no_such_texture.png");

                // Update is pumped up to 100 times until neither resource is still loading.
                for (int i = 0; i < 100 && (texture.Status == ResourceStatus.Loading || sound.Status == ResourceStatus.Loading); i++)
                {
                    resources.Update();
                }

                Assert.Equal(ResourceStatus.Loaded, texture.Status);
                Assert.Equal(512, texture.GetResource<LoTexture>().Width);
                Assert.Equal(512, texture.GetResource<LoTexture>().Height);
                Assert.Equal(ResourceStatus.Loaded, sound.Status);
                Assert.NotNull(sound.GetResource<LoSound>());
                // A request for a missing file ends in Error rather than throwing.
                Assert.Equal(ResourceStatus.Error, missing.Status);
            }
            finally
            {
                // Torn down in reverse order of creation, since the resource system was built on
                // the renderer and sound system.
                ResourceSystemFactory.DestroyResourceSystem(resources);
                soundSystem.Shutdown();
                renderer.Shutdown();
            }
        }
    }
}
