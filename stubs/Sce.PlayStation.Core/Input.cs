// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Input): game pad and touch input, taken from commands read on standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Input
{
    [Flags]
    public enum GamePadButtons
    {
        Left = 1 << 0,
        Up = 1 << 1,
        Right = 1 << 2,
        Down = 1 << 3,
        Enter = 1 << 4,
        Back = 1 << 5,
        L = 1 << 6
    }

    public enum TouchStatus
    {
        Down = 1,
        Up = 2
    }

    public struct GamePadData
    {
        public GamePadButtons Buttons { get; set; }

        public GamePadButtons ButtonsDown { get; set; }

        public GamePadButtons ButtonsUp { get; set; }

        public float AnalogLeftX { get; set; }

        public float AnalogLeftY { get; set; }
    }

    /// <summary>
    /// One touch; X and Y run from -0.5 to 0.5 across the screen.
    /// </summary>
    public struct TouchData
    {
        public TouchStatus Status { get; internal set; }

        public bool Skip { get; internal set; }

        public float X { get; internal set; }

        public float Y { get; internal set; }

        public int ID { get; internal set; }
    }

    public static class GamePad
    {
        /// <summary>
        /// This frame's game pad input; only device 0 has any.
        /// </summary>
        public static GamePadData GetData(int deviceIndex)
        {
            return deviceIndex == 0 ? HostInput.CurrentPad : new GamePadData();
        }
    }

    public static class Touch
    {
        /// <summary>
        /// This frame's touches; only device 0 has any.
        /// </summary>
        public static List<TouchData> GetData(int deviceIndex)
        {
            return deviceIndex == 0 ? new List<TouchData>(HostInput.CurrentTouches) : new List<TouchData>();
        }
    }

    /// <summary>
    /// The input commands, read line by line from standard input by a background thread, one
    /// taken per frame (a frame starts at SystemEvents.CheckEvents):
    ///   touch X Y   a touch at screen pixel X, Y: Down this frame, Up the next
    ///   press NAME  a GamePadButtons name: held and down this frame, up the next
    ///   stick X Y [NAME]  the left analog stick (-1..1) this frame, with a button pressed as by
    ///               press, so that a move along the stick and Enter fall in one frame
    ///   wait N      N frames with no input (counting this one)
    ///   quit        the process exits with 0
    /// The frame that releases a touch or press takes no command. Blank lines and lines starting
    /// with '#' are skipped; a line that is not a command is reported on standard error and skipped.
    /// When standard input has ended and nothing is left to do, the process exits with 0.
    /// </summary>
    internal static class HostInput
    {
        private static readonly ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();
        private static readonly ManualResetEventSlim s_firstLineOrEnd = new ManualResetEventSlim(false);
        private static readonly object s_startLock = new object();
        private static Thread s_reader;
        private static volatile bool s_inputEnded;

        private static GamePadButtons s_pressed;
        private static List<TouchData> s_touchesDown = new List<TouchData>();
        private static int s_waitFrames;
        private static int s_nextTouchId;

        internal static GamePadData CurrentPad { get; private set; }

        internal static List<TouchData> CurrentTouches { get; private set; } = new List<TouchData>();

        internal static void BeginFrame()
        {
            StartReader();

            GamePadData pad = new GamePadData();
            List<TouchData> touches = new List<TouchData>();

            // Release what the previous frame pressed or touched.
            pad.ButtonsUp = s_pressed;
            bool releasing = s_pressed != 0 || s_touchesDown.Count > 0;
            foreach (TouchData touch in s_touchesDown)
            {
                TouchData up = touch;
                up.Status = TouchStatus.Up;
                touches.Add(up);
            }

            s_pressed = 0;
            s_touchesDown = new List<TouchData>();

            if (s_waitFrames > 0)
            {
                s_waitFrames--;
            }
            else if (!releasing)
            {
                TakeCommand(ref pad, touches);
            }

            CurrentPad = pad;
            CurrentTouches = touches;
        }

        private static void StartReader()
        {
            lock (s_startLock)
            {
                if (s_reader != null)
                {
                    return;
                }

                s_reader = new Thread(ReadLines);
                s_reader.IsBackground = true;
                s_reader.Name = "stand-in input reader";
                s_reader.Start();
            }

            // Give piped input a moment to arrive, so that the first command lands on the first frame.
            s_firstLineOrEnd.Wait(TimeSpan.FromSeconds(1));
        }

        private static void ReadLines()
        {
            try
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    s_lines.Enqueue(line);
                    s_firstLineOrEnd.Set();
                }
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine("stand-in input: standard input failed: {0}", exc.Message);
            }

            s_inputEnded = true;
            s_firstLineOrEnd.Set();
        }

        private static void TakeCommand(ref GamePadData pad, List<TouchData> touches)
        {
            while (true)
            {
                // Read the end flag first: the reader queues every line before it sets the flag.
                bool ended = s_inputEnded;
                string line;
                if (!s_lines.TryDequeue(out line))
                {
                    if (ended)
                    {
                        Exit();
                    }

                    return;
                }

                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                string error = null;
                switch (words[0].ToLowerInvariant())
                {
                    case "touch":
                        error = TakeTouch(words, touches);
                        break;
                    case "press":
                        error = TakePress(words, ref pad);
                        break;
                    case "stick":
                        error = TakeStick(words, ref pad);
                        break;
                    case "wait":
                        int frames;
                        if (words.Length != 2 || !int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out frames))
                        {
                            error = "expected: wait N (N >= 0)";
                        }
                        else if (frames == 0)
                        {
                            continue;
                        }
                        else
                        {
                            s_waitFrames = frames - 1;
                        }

                        break;
                    case "quit":
                        Exit();
                        break;
                    default:
                        error = "unknown command (touch, press, stick, wait, quit)";
                        break;
                }

                if (error == null)
                {
                    return;
                }

                Console.Error.WriteLine("stand-in input: ignored \"{0}\": {1}", line, error);
            }
        }

        /// <summary>
        /// Screen pixel X, Y becomes (X + 0.5) / width - 0.5, the pixel's centre in the -0.5..0.5
        /// range, so that (x + 0.5) * width truncates back to X.
        /// </summary>
        private static string TakeTouch(string[] words, List<TouchData> touches)
        {
            int x;
            int y;
            if (words.Length != 3
                || !int.TryParse(words[1], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out x)
                || !int.TryParse(words[2], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out y))
            {
                return "expected: touch X Y (screen pixels)";
            }

            if (x < 0 || x >= GraphicsContext.ScreenWidth || y < 0 || y >= GraphicsContext.ScreenHeight)
            {
                return string.Format("outside the {0}x{1} screen", GraphicsContext.ScreenWidth, GraphicsContext.ScreenHeight);
            }

            TouchData touch = new TouchData();
            touch.Status = TouchStatus.Down;
            touch.ID = s_nextTouchId++;
            touch.X = (x + 0.5f) / GraphicsContext.ScreenWidth - 0.5f;
            touch.Y = (y + 0.5f) / GraphicsContext.ScreenHeight - 0.5f;
            touches.Add(touch);
            s_touchesDown.Add(touch);
            return null;
        }

        private static string TakePress(string[] words, ref GamePadData pad)
        {
            GamePadButtons button;
            if (words.Length != 2
                || !IsLetters(words[1])
                || !Enum.TryParse(words[1], true, out button))
            {
                return "expected: press NAME, one of " + string.Join(", ", Enum.GetNames(typeof(GamePadButtons)));
            }

            pad.Buttons |= button;
            pad.ButtonsDown |= button;
            s_pressed |= button;
            return null;
        }

        private static string TakeStick(string[] words, ref GamePadData pad)
        {
            float x;
            float y;
            NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
            if ((words.Length != 3 && words.Length != 4)
                || !float.TryParse(words[1], styles, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(words[2], styles, CultureInfo.InvariantCulture, out y)
                || x < -1.0f || x > 1.0f || y < -1.0f || y > 1.0f)
            {
                return "expected: stick X Y [NAME] (each -1..1)";
            }

            pad.AnalogLeftX = x;
            pad.AnalogLeftY = y;
            return words.Length == 4 ? TakePress(new[] { "press", words[3] }, ref pad) : null;
        }

        private static bool IsLetters(string word)
        {
            foreach (char c in word)
            {
                if (!char.IsLetter(c))
                {
                    return false;
                }
            }

            return word.Length > 0;
        }

        private static void Exit()
        {
            Console.Out.Flush();
            System.Environment.Exit(0);
        }
    }
}
