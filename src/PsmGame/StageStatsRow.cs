/*
 * Holds one row of per-stage statistics as settable properties: a rank, main-stat, stage, modifier
 * and date text, and a flag for whether it was set this session.
 */
using Local.Renderer;
using Local.UI;
using Local.Sounds;

namespace PsmGame
{
    internal class StageStatsRow
    {
        public int Rank
        {
            get;
            set;
        }

        public string MainStat
        {
            get;
            set;
        }

        public string Stage
        {
            get;
            set;
        }

        public string Modifiers
        {
            get;
            set;
        }

        public string Date
        {
            get;
            set;
        }

        public bool SetThisSession
        {
            get;
            set;
        }
    }
}
