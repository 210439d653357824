using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Local;
using PsmGame;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PsmGame.Tests
{
    /// <summary>
    /// Runs the program in this process as AppMain does: BootTask on a graphics context, with each
    /// frame's input set before Update and Render. Keeps what the stand-in prints as the screen.
    /// The host's folders (stubs/host-folders.sh) must exist.
    /// </summary>
    internal sealed class GameDriver : IDisposable
    {
        private readonly TextWriter m_console = Console.Out;
        private readonly StringWriter m_screen = new StringWriter();

        public GameDriver()
        {
            Console.SetOut(m_screen);
            Boot = new BootTask();
            Boot.Initialise(new GraphicsContext());
            Boot.Start();
            Context = (GameContext)typeof(BootTask)
                .GetField("m_gameContext", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Boot);
            Wait(10);
        }

        public BootTask Boot { get; }

        public GameContext Context { get; }

        /// <summary>Everything printed so far.</summary>
        public string Screen => m_screen.ToString();

        /// <summary>Forgets what was printed, so the next check sees only what follows.</summary>
        public void ClearScreen() => m_screen.GetStringBuilder().Clear();

        /// <summary>Removes the save files, so the next start has the defaults.</summary>
        public static void DeleteSaves()
        {
            File.Delete(GameSaveData.SettingsFilename);
            File.Delete(GameSaveData.ProfileFilename);
        }

        public void Frame(GamePadData pad, List<LoTouchData> touches = null)
        {
            LoGlobalInput.GamePadData = pad;
            LoGlobalInput.TouchData = touches ?? new List<LoTouchData>();
            Boot.Update();
            Boot.Render();
        }

        public void Wait(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame(new GamePadData());
            }
        }

        /// <summary>A button down this frame and up the next, then a few frames for what follows.</summary>
        public void Press(GamePadButtons button, int settleFrames = 3)
        {
            Frame(new GamePadData { Buttons = button, ButtonsDown = button });
            Frame(new GamePadData { ButtonsUp = button });
            Wait(settleFrames);
        }

        public void Stick(float x, float y, GamePadButtons buttonDown = 0)
        {
            Frame(new GamePadData { AnalogLeftX = x, AnalogLeftY = y, Buttons = buttonDown, ButtonsDown = buttonDown });
            Frame(new GamePadData { ButtonsUp = buttonDown });
        }

        public void Touch(int x, int y, int settleFrames = 3)
        {
            Frame(new GamePadData(), new List<LoTouchData> { new LoTouchData { X = x, Y = y, Status = TouchStatus.Down } });
            Frame(new GamePadData(), new List<LoTouchData> { new LoTouchData { X = x, Y = y, Status = TouchStatus.Up } });
            Wait(settleFrames);
        }

        /// <summary>Waits up to a few seconds for a text to be printed.</summary>
        public bool WaitFor(string text, int maxFrames = 180)
        {
            for (int i = 0; i < maxFrames && !Screen.Contains(text); i++)
            {
                Wait(1);
            }

            return Screen.Contains(text);
        }

        /// <summary>The screen position of a board cell's centre, from the game task's layout.</summary>
        public (int X, int Y) CellCentre(int cellX, int cellY)
        {
            GameTask game = Context.GameTask;
            int size = Field(game, "m_cellSize");
            int step = size + Field(game, "m_cellSpacing");
            return (Field(game, "m_gridRenderXOffset") + cellX * step + size / 2,
                    Field(game, "m_gridRenderYOffset") + cellY * step + size / 2);
        }

        public void TouchCell(int cellX, int cellY)
        {
            var (x, y) = CellCentre(cellX, cellY);
            Touch(x, y);
        }

        /// <summary>The task running on a layer: 1 main, 2 foreground.</summary>
        public LoTaskInterface Task(int layer)
        {
            object manager = typeof(BootTask).GetField("m_taskManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Boot);
            var contexts = (TaskContext[])typeof(LoTaskManager).GetField("m_contexts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            return contexts[layer].m_task;
        }

        private static int Field(object target, string name)
        {
            return (int)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public void Dispose()
        {
            Console.SetOut(m_console);
        }
    }
}
