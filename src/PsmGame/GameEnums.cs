/*
 * Declares plain enumerations for loading steps, shop states, scoreboard and stat kinds, and stage
 * sizes.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using PsmGame;

namespace PsmGame
{
    /// <summary>
    /// Members take implicit values 0 through 7 in declaration order, so reordering changes their
    /// numbers.
    /// </summary>
    internal enum LoadingState
    {
        LoadingResources,
        LoadingSettings,
        ProcessingSettings,
        LoadingProfile,
        ProcessingProfileTickets,
        ProcessingProfileStatsStart,
        ProcessingProfileStatsNext,
        Done
    }

    internal enum ShopState
    {
        Initial,
        WaitRefreshing,
        WaitConsuming,
        IdleDisplay,
        WaitBuying,
        IdleError,
        Final
    }

    internal enum Scoreboard
    {
        Coverage,
        Points,
        Moves
    }

    /// <summary>
    /// Shares member names with Scoreboard but is a distinct type, needing an explicit cast between
    /// them.
    /// </summary>
    internal enum StatType
    {
        Coverage,
        Points,
        Moves
    }

    internal enum StageID
    {
        Small,
        Medium,
        Large,
    }
}
