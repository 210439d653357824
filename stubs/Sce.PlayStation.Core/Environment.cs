// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Environment): system events, language and memory of this process.
using System;
using System.Diagnostics;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
    public enum CommonDialogResult
    {
        OK,
        Canceled,
        Error
    }

    public enum CommonDialogState
    {
        None,
        Finished
    }

    public static class SystemEvents
    {
        /// <summary>
        /// Starts a frame: takes the next input command from standard input (see HostInput).
        /// </summary>
        public static void CheckEvents()
        {
            HostInput.BeginFrame();
        }
    }

    public static class SystemParameters
    {
        /// <summary>
        /// The culture named by the LANG variable: fr_FR.UTF-8 gives "fr-FR"; unset, C or POSIX
        /// gives "en-US".
        /// </summary>
        public static string Language
        {
            get
            {
                string lang = System.Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                int end = lang.IndexOfAny(new char[] { '.', '@' });
                if (end >= 0)
                {
                    lang = lang.Substring(0, end);
                }

                if (lang.Length == 0 || lang == "C" || lang == "POSIX")
                {
                    return "en-US";
                }

                return lang.Replace('_', '-');
            }
        }
    }

    public static class SystemMemory
    {
        /// <summary>
        /// Prints this process's memory use to standard output.
        /// </summary>
        public static void Dump()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                Console.Out.WriteLine(
                    "SystemMemory: working set {0} KiB, private {1} KiB, managed heap {2} KiB",
                    process.WorkingSet64 / 1024,
                    process.PrivateMemorySize64 / 1024,
                    GC.GetTotalMemory(false) / 1024);
            }
        }
    }
}
